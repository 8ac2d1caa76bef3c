// Stand-in for the game server's shelterFloor/* APIs: unlock, upgrade, slot entry/exit, cure, training, item factory, gold production, gate repair.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static Dictionary<string, string> FloorRow(int floorId) => T.Row("shelter_floors", "id", floorId) ?? throw new Fail(1);
    static Dictionary<string, string> RoomRow(int floorId) => T.Row("shelter_rooms", "id", FloorRow(floorId).Int("shelterRoomId"));
    static Dictionary<string, string> RoomLevel(int floorId, int level) => T.Row("shelter_room_levels", ("shelterRoomId", FloorRow(floorId).Int("shelterRoomId")), ("level", level));
    static JsonObject Part(JsonObject c, params string[] keys) => Obj(keys.Select(k => (k, c[k]?.DeepClone())).ToArray());
    static int Elapsed(JsonObject c) => Math.Max(0, Now - c.I("shelterRoomTaskStartTs"));

    static void AddShelterFloor()
    {
        // Pays the floor's unlockGold and the items of its type-2 unlock conditions.
        Apis["shelterFloor/unlock"] = r =>
        {
            int id = r.I("id");
            var row = FloorRow(id);
            if (r.P.Floor(id) != null) throw new Fail(1);
            var needs = row.Ints("unlockConditionIds").Select(c => T.Row("shelter_floors_unlock_conditions", "id", c)).Where(c => c.Int("type") == 2).ToList();
            if (needs.Any(c => r.P.Count(0, c.Int("refId")) < c.Int("ref"))) throw new Fail(1);
            r.P.Pay("gold", row.Int("unlockGold"));
            foreach (var c in needs) r.P.AddItem(0, c.Int("refId"), -c.Int("ref"));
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
        Apis["shelterFloor/entry"] = r =>
        {
            int id = r.I("id"), slot = r.I("slot");
            var f = r.P.Floor(id) ?? throw new Fail(1);
            var c = r.P.Char(r.I("characterSrl"));
            if (!RoomLevel(id, f.I("level")).Ints("slots").Contains(slot) || r.P.Chars.Any(x => x.I("shelterFloorId") == id && x.I("shelterRoomSlot") == slot)) throw new Fail(1);
            c["shelterFloorId"] = id; c["shelterRoomSlot"] = slot; c["shelterRoomTaskStartTs"] = Now; c["isInside"] = true; c["isExplore"] = false;
            return Obj(("onEntryCharacter", Obj(("srl", c.I("srl")), ("data", Part(c, "shelterFloorId", "shelterRoomSlot", "shelterRoomTaskStartTs")))));
        };
        // Leaving the rest room cures hp by the time spent (or fully with onAccelIfEffect, for rubies).
        Apis["shelterFloor/exit"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            int floor = c.I("shelterFloorId");
            if (floor == 0) throw new Fail(1);
            if (RoomRow(floor).Int("type") == RoomManager.eROOM_TYPE_HP_CURE)
            {
                if (r.D.ContainsKey("onAccelIfEffect")) { r.P.Pay("ruby", T.Const("HP_CURE_ACCEL_RUBY")); c["hp"] = MaxHp(c); }
                else c["hp"] = Math.Min(MaxHp(c), c.I("hp") + Elapsed(c) / Math.Max(1, T.Const("HP_ONE_CURE_BY_SECOND")));
            }
            c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0; c["itemRecipeId"] = 0;
            return Obj(("onCharacter", Part(c, "shelterRoomTaskStartTs", "hp", "exp")));
        };
        Apis["shelterFloor/procCure"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            if (c.I("grade") != 1) throw new Fail(1);
            if (r.B("isAccel")) r.P.Pay("ruby", T.Const("POLLUTION_CURE_ACCEL_RUBY"));
            c["cureCnt"] = c.I("cureCnt") + 1; c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "cureCnt", "shelterRoomTaskStartTs")));
        };
        // The cured mutant becomes a citizen waiting outside (the client moves it to its wait list).
        Apis["shelterFloor/procCureOkAndExit"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            if (c.I("grade") != 1) throw new Fail(1);
            var g = T.Row("character_citizen_gachas", "id", T.Const("REGIST_CITIZEN_GEN_ID")) ?? T.Rows("character_citizen_gachas").FirstOrDefault();
            ApplyCitizenGen(c, g != null ? g.Pick("genId") : 1);
            c["isInside"] = false; c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0; c["cureCnt"] = 0;
            return Obj(("character", c.DeepClone()));
        };
        Apis["shelterFloor/procExpUp"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            c["exp"] = c.I("exp") + Elapsed(c) / Math.Max(1, T.Const("EXP_UP_BY_SECOND")) * T.Const("EXP_UP_VALUE");
            c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "exp", "hp", "rp", "shelterRoomTaskStartTs")));
        };
        // Takes the recipe's needItems and needGold.
        Apis["shelterFloor/procFactorySetItemRecipe"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            var recipe = T.Row("item_recipes", "id", r.I("itemRecipeId"));
            if (recipe == null || !r.P.Recipes.Contains(recipe.Int("id"))) throw new Fail(1);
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
            var c = r.P.Char(r.I("characterSrl"));
            var recipe = T.Row("item_recipes", "id", r.I("itemRecipeId"));
            if (recipe == null || c.I("itemRecipeId") != recipe.Int("id")) throw new Fail(1);
            if (r.B("isAccel")) r.P.Pay("ruby", T.Const("PRODUCT_ITEM_ACCEL_RUBY"));
            else if (Elapsed(c) < recipe.Int("needSecs")) throw new Fail(1);
            r.P.AddItem(0, recipe.Int("productItemId"), 1);
            c["itemRecipeId"] = 0; c["shelterRoomTaskStartTs"] = Now;
            return Obj(("character", Part(c, "shelterRoomTaskStartTs")));
        };
        // Gold of every production room: its level's productGold plus each worker's ability bonus.
        Apis["shelterFloor/procProduction"] = r =>
        {
            string[] abilities = { "", "con", "dex", "str", "luck" };
            int gold = 0;
            foreach (var f in r.P.Floors.Where(f => RoomRow(f.I("shelterFloorId")).Int("type") == RoomManager.eROOM_TYPE_ITEM_PRODUCTION))
            {
                int id = f.I("shelterFloorId"), ab = RoomRow(id).Int("relationAbilityType");
                gold += RoomLevel(id, f.I("level")).Int("productGold");
                foreach (var c in r.P.Chars.Where(c => c.I("shelterFloorId") == id))
                    gold += ab >= 1 && ab <= 4 ? T.Row("character_ability_" + abilities[ab] + "s", abilities[ab], c.I(abilities[ab])).Int("plusProductGold") : 0;
            }
            r.P["gold"] += gold; r.P["productCnt"]++; r.P["lastProductTs"] = Now;
            r.User.AddRange(new[] { "lastProductTs", "productCnt" });
            return null;
        };
        // The gate is only hurt inside the client's PvP defence, which the server does not see: repairing costs nothing here.
        Apis["shelterFloor/repairGateHp"] = r => null;
    }
}
