// Stand-in for the game server's shelterFloor/* APIs: unlock, upgrade, slot entry/exit, cure, training, item factory, gold production, gate repair.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static Dictionary<string, string> FloorRow(int floorId) => T.Row("shelter_floors", "id", floorId) ?? throw new Fail(1);
    static Dictionary<string, string> RoomRow(int floorId) => T.Row("shelter_rooms", "id", FloorRow(floorId).Int("shelterRoomId"));
    static Dictionary<string, string> RoomLevel(int floorId, int level) => T.Row("shelter_room_levels", ("shelterRoomId", FloorRow(floorId).Int("shelterRoomId")), ("level", level));
    static JsonObject Part(JsonObject c, params string[] keys) => Obj(keys.Select(k => (k, c[k]?.DeepClone())).ToArray());
    static int Elapsed(JsonObject c) => Math.Max(0, Now - c.I("shelterRoomTaskStartTs"));
    static bool Is(JsonObject c, string k) => c[k]?.GetValueKind() == JsonValueKind.True;
    static int RoomType(JsonObject c) => c.I("shelterFloorId") == 0 ? 0 : RoomRow(c.I("shelterFloorId")).Int("type");
    // The character working in a room of the type; anyone else answers err 1.
    static JsonObject Worker(Req r, int type) { var c = r.P.Char(r.I("characterSrl")); return RoomType(c) == type ? c : throw new Fail(1); }
    // What speeding up costs, as the client prices it: one unit of rubies per started accelSecond of the time left.
    static int AccelRuby(int secsLeft, string key) => (Math.Max(0, secsLeft) / Math.Max(1, T.Const(key + "_ACCEL_SECOND")) + 1) * T.Const(key + "_ACCEL_RUBY");
    static int CureSecs(JsonObject c) => T.Row("character_mutation_cure_cnts", "cnt", c.I("cureCnt") + 1).Int("waitSecs");
    // Last row whose threshold column is at or below the value (the client's descending scans).
    static int Step(string table, string col, double value, string result) => T.Rows(table).LastOrDefault(r => r.Int(col) <= value).Int(result);

    // Experience a worker of a production room has gathered (LobbyScene_Controller.CharacterSlotCheck), up to its level's nextExp.
    static int ExpNow(JsonObject c)
    {
        var room = RoomRow(c.I("shelterFloorId"));
        int per = T.Const("EXP_UP_VALUE") + (room.Int("relationJobId") == c.I("jobId") ? room.Int("plusExp") : 0);
        int exp = c.I("exp") + Elapsed(c) / Math.Max(1, T.Const("EXP_UP_BY_SECOND")) * per;
        return Math.Min(exp, Math.Max(c.I("exp"), LevelRow(c).Int("nextExp")));
    }

    // A worker's gold (RoomManager.GetProductionAmount): the room's ability bonus, its happiness bonus and its level bonus.
    static int WorkerGold(JsonObject c, Dictionary<string, string> room, Dictionary<string, string> level)
    {
        string[] abilities = { "", "con", "dex", "str", "luck" };
        int ab = room.Int("relationAbilityType");
        int gold = ab >= 1 && ab <= 4 ? T.Row("character_ability_" + abilities[ab] + "s", abilities[ab], Ability(c, abilities[ab])).Int("plusProductGold") : 0;
        int happy = T.Const("BASIC_HAPPINESS") + (room.Int("relationJobId") == c.I("jobId") ? room.Int("plusHappiness") : 0) + level.Int("plusHappiness")
            + Step("character_citizen_hp_plus_happiness", "hpRate", c.I("hp") * 100.0 / MaxHp(c), "plusHappiness")
            + (c.I("desireId") != 0 ? T.Row("character_citizen_happiness_desire", "id", c.I("desireId")).Int("plusHappiness") : 0);
        int max = T.Const("MAX_HAPPINESS");
        int rate = c.I("grade") == 1 ? 0 : (int)Math.Round(Math.Clamp(happy, 0, max) * 100.0 / max);
        return gold + Step("character_citizen_happiness_product", "happinessRate", rate, "gold") + LevelRow(c).Int("plusProductGold");
    }

    static void AddShelterFloor()
    {
        // The floor above the highest open one: pays its unlockGold; its conditions are citizens of a job (type 1) and items it takes (type 2).
        Apis["shelterFloor/unlock"] = r =>
        {
            int id = r.I("id");
            var row = FloorRow(id);
            if (r.P.Floor(id) != null || row.Int("floor") != r.P.Floors.Max(f => FloorRow(f.I("shelterFloorId")).Int("floor")) + 1) throw new Fail(1);
            var conds = row.Ints("unlockConditionIds").Select(c => T.Row("shelter_floors_unlock_conditions", "id", c)).ToList();
            foreach (var c in conds)
                if (c.Int("type") == 1 ? r.P.Chars.Count(x => x.I("grade") == 2 && Is(x, "isInside") && x.I("jobId") == c.Int("refId")) < c.Int("ref")
                    : c.Int("type") == 2 && r.P.Count(0, c.Int("refId")) < c.Int("ref")) throw new Fail(1);
            r.P.Pay("gold", row.Int("unlockGold"));
            foreach (var c in conds.Where(c => c.Int("type") == 2)) r.P.AddItem(0, c.Int("refId"), -c.Int("ref"));
            r.P.Floors.Add(Obj(("shelterFloorId", id), ("level", 1)));
            return Obj(("unlockId", id));
        };
        // Pays the upgradeGold of the current level; the last level can't be upgraded.
        Apis["shelterFloor/upgrade"] = r =>
        {
            var f = r.P.Floor(r.I("id")) ?? throw new Fail(1);
            int level = f.I("level");
            if (RoomLevel(f.I("shelterFloorId"), level + 1) == null) throw new Fail(1);
            r.P.Pay("gold", RoomLevel(f.I("shelterFloorId"), level).Int("upgradeGold"));
            f["level"] = level + 1;
            r.P["shelterUpgradeCnt"]++;
            r.User.Add("shelterUpgradeCnt");
            return Obj(("level", level + 1));
        };
        // A free slot of the floor's level takes a citizen of the shelter with no slot, or in the mutant shelter (type 3) a mutant waiting outside.
        Apis["shelterFloor/entry"] = r =>
        {
            int id = r.I("id"), slot = r.I("slot");
            var f = r.P.Floor(id) ?? throw new Fail(1);
            var c = r.P.Char(r.I("characterSrl"));
            bool shelter = RoomRow(id).Int("type") == (int)RoomManager.RoomType.Shelter;
            if (!RoomLevel(id, f.I("level")).Ints("slots").Contains(slot) || r.P.Chars.Any(x => x.I("shelterFloorId") == id && x.I("shelterRoomSlot") == slot)
                || c.I("shelterFloorId") != 0 || Is(c, "isExplore") || c.I("grade") != (shelter ? 1 : 2) || Is(c, "isInside") == shelter) throw new Fail(1);
            c["shelterFloorId"] = id; c["shelterRoomSlot"] = slot; c["shelterRoomTaskStartTs"] = Now; c["isInside"] = true;
            GuideAction(r, "shelterFloor/entry:" + RoomRow(id).Int("type"));
            return Obj(("onEntryCharacter", Obj(("srl", c.I("srl")), ("data", Part(c, "shelterFloorId", "shelterRoomSlot", "shelterRoomTaskStartTs")))));
        };
        // Leaving the rest room cures hp by the time spent (or fully with onAccelIfEffect, for rubies); a production room gives its experience;
        // a mutant taken out of its cure is sent away.
        Apis["shelterFloor/exit"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            int type = RoomType(c);
            if (type == 0) throw new Fail(1);
            if (type == (int)RoomManager.RoomType.Shelter) { r.P.Chars.Remove(c); return Obj(("onRemoveCharacterSrl", c.I("srl"))); }
            if (type == RoomManager.eROOM_TYPE_HP_CURE)
            {
                int per = Math.Max(1, T.Const("HP_ONE_CURE_BY_SECOND"));
                if (r.D.ContainsKey("onAccelIfEffect")) { r.P.Pay("ruby", AccelRuby((MaxHp(c) - c.I("hp")) * per - Elapsed(c), "HP_CURE")); c["hp"] = MaxHp(c); }
                else c["hp"] = Math.Min(MaxHp(c), c.I("hp") + Elapsed(c) / per);
            }
            if (type == RoomManager.eROOM_TYPE_ITEM_PRODUCTION) c["exp"] = ExpNow(c);
            c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0; c["itemRecipeId"] = 0;
            return Obj(("onCharacter", Part(c, "shelterRoomTaskStartTs", "hp", "exp")));
        };
        // One step of a mutant's cure, when the step's waitSecs have passed (or at once with isAccel, for rubies).
        Apis["shelterFloor/procCure"] = r =>
        {
            var c = Worker(r, (int)RoomManager.RoomType.Shelter);
            if (c.I("cureCnt") >= c.I("pollutionLevel")) throw new Fail(1);
            if (r.B("isAccel")) r.P.Pay("ruby", AccelRuby(CureSecs(c) - Elapsed(c), "POLLUTION_CURE"));
            else if (Elapsed(c) < CureSecs(c)) throw new Fail(1);
            c["cureCnt"] = c.I("cureCnt") + 1; c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "cureCnt", "shelterRoomTaskStartTs")));
        };
        // The fully cured mutant becomes a citizen waiting outside (the client moves it to its wait list).
        Apis["shelterFloor/procCureOkAndExit"] = r =>
        {
            var c = Worker(r, (int)RoomManager.RoomType.Shelter);
            if (c.I("cureCnt") < c.I("pollutionLevel")) throw new Fail(1);
            var g = T.Row("character_citizen_gachas", "id", T.Const("REGIST_CITIZEN_GEN_ID")) ?? T.Rows("character_citizen_gachas").FirstOrDefault();
            ApplyCitizenGen(c, g != null ? g.Pick("genId") : 1);
            c["isInside"] = false; c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0; c["cureCnt"] = 0;
            return Obj(("character", c.DeepClone()));
        };
        // A production room's worker takes the experience gathered so far.
        Apis["shelterFloor/procExpUp"] = r =>
        {
            var c = Worker(r, RoomManager.eROOM_TYPE_ITEM_PRODUCTION);
            c["exp"] = ExpNow(c);
            c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "exp", "hp", "rp", "shelterRoomTaskStartTs")));
        };
        // A workshop worker with no recipe running starts a known recipe: takes its needItems and needGold.
        Apis["shelterFloor/procFactorySetItemRecipe"] = r =>
        {
            var c = Worker(r, RoomManager.eROOM_TYPE_PRODUCT_ITEM);
            var recipe = T.Row("item_recipes", "id", r.I("itemRecipeId"));
            if (recipe == null || c.I("itemRecipeId") != 0 || !r.P.Recipes.Contains(recipe.Int("id"))) throw new Fail(1);
            var needs = JsonNode.Parse(recipe["needItems"] is string s && s.StartsWith("[") ? s : "[]").AsArray().Select(n => (id: ToInt(n[0]), cnt: ToInt(n[1]))).ToList();
            if (needs.Any(n => r.P.Count(0, n.id) < n.cnt)) throw new Fail(1);
            r.P.Pay("gold", recipe.Int("needGold"));
            foreach (var n in needs) r.P.AddItem(0, n.id, -n.cnt);
            c["itemRecipeId"] = recipe.Int("id"); c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "shelterRoomTaskStartTs", "itemRecipeId")));
        };
        // The item is made when needSecs have passed, or at once with isAccel (rubies).
        Apis["shelterFloor/procFactoryCreateItem"] = r =>
        {
            var c = Worker(r, RoomManager.eROOM_TYPE_PRODUCT_ITEM);
            var recipe = T.Row("item_recipes", "id", r.I("itemRecipeId"));
            if (recipe == null || c.I("itemRecipeId") != recipe.Int("id")) throw new Fail(1);
            if (r.B("isAccel")) r.P.Pay("ruby", AccelRuby(recipe.Int("needSecs") - Elapsed(c), "PRODUCT_ITEM"));
            else if (Elapsed(c) < recipe.Int("needSecs")) throw new Fail(1);
            r.P.AddItem(0, recipe.Int("productItemId"), 1);
            c["itemRecipeId"] = 0; c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "shelterRoomTaskStartTs")));
        };
        // Once the wait of this collection (product_cnts by productCnt, else its last row) is over: the gold of every production room.
        Apis["shelterFloor/procProduction"] = r =>
        {
            var wait = T.Row("product_cnts", "count", r.P["productCnt"]) ?? T.Rows("product_cnts").Last();
            var rooms = r.P.Floors.Where(f => RoomRow(f.I("shelterFloorId")).Int("type") == RoomManager.eROOM_TYPE_ITEM_PRODUCTION).ToList();
            if (rooms.Count == 0 || Now - r.P["lastProductTs"] < wait.Int("second")) throw new Fail(1);
            int gold = 0;
            foreach (var f in rooms)
            {
                int id = f.I("shelterFloorId");
                var level = RoomLevel(id, f.I("level"));
                gold += level.Int("productGold") + r.P.Chars.Where(c => c.I("shelterFloorId") == id).Sum(c => WorkerGold(c, RoomRow(id), level));
            }
            r.P["gold"] += gold; r.P["productCnt"]++; r.P["lastProductTs"] = Now;
            r.User.AddRange(new[] { "lastProductTs", "productCnt" });
            return null;
        };
        // The gate is only hurt inside the client's PvP defence, whose gate hp the server does not keep: repairing costs nothing here.
        Apis["shelterFloor/repairGateHp"] = r => null;
    }
}
