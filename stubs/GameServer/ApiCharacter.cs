// Stand-in for the game server's character/* APIs: rename, gold level-up, equipment, banish, move inside, rp cure, desires, explore report.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static Dictionary<string, string> ItemGrade(int itemId)
    {
        var it = T.Row("items", "id", itemId);
        return T.Row("item_grades", ("type", it.Int("type")), ("grade", it.Int("grade")), ("gradeLevel", it.Int("gradeLevel")));
    }
    static readonly string[] Slots = { "", "", "itemSuitId", "itemMaskId", "itemBotId" };   // by item type (ItemManager.eTYPE_ITEM_*)
    static int RpCureGold(JsonObject c) => Math.Max(0, MaxRp(c) - c.I("rp")) * T.Row("character_citizen_levels", "level", Level(c)).Int("rpCureGold");
    static int BanishPoint(JsonObject c) => T.Row("character_citizen_rare_types", "rareType", c.I("rareType")).Int("banishPoint")
        + new[] { "con", "dex", "str", "luck" }.Sum(k => T.Row("character_ability_" + k + "s", k, c.I(k)).Int("banishPoint"));

    static void AddCharacter()
    {
        Apis["character/updateName"] = r =>
        {
            string name = r.S("name") ?? "";
            if (name.Trim().Length == 0 || !SubUtill.NickNameCheck(name)) throw new Fail(1);
            r.P.Char(r.I("srl"))["name"] = name;
            return null;
        };
        // Pays the level's levelUpGold; succeeds with LEVEL_UP_BASIC_RATE + failCount * LEVEL_UP_PLUS_RATE percent (exp unchanged on failure).
        Apis["character/lvUpByGold"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            var level = T.Row("character_citizen_levels", "level", Level(c));
            if (T.Row("character_citizen_levels", "level", Level(c) + 1) == null) throw new Fail(1);
            r.P.Pay("gold", level.Int("levelUpGold"));
            if (Rnd.Next(100) < T.Const("LEVEL_UP_BASIC_RATE") + r.I("failCount") * T.Const("LEVEL_UP_PLUS_RATE")) { c["exp"] = level.Int("nextExp"); Refill(c); }
            return Obj(("exp", c.I("exp")));
        };
        // Puts itemId on (from the inventory) or takes the item of itemType off; the old item goes back to the inventory
        // for its grade's clearRuby when isUnequip, otherwise it is discarded.
        Apis["character/equipItem"] = r =>
        {
            var c = r.P.Char(r.I("srl"));
            int itemId = r.I("itemId"), type = itemId != 0 ? T.Row("items", "id", itemId).Int("type") : r.I("itemType");
            if (type < 2 || type > 4) throw new Fail(1);
            int old = c.I(Slots[type]);
            if (itemId != 0 && r.P.Count(0, itemId) < 1) throw new Fail(1);
            if (old != 0 && r.B("isUnequip")) { r.P.Pay("ruby", ItemGrade(old).Int("clearRuby")); r.P.AddItem(0, old, 1); }
            if (itemId != 0) r.P.AddItem(0, itemId, -1);
            c[Slots[type]] = itemId;
            c["rp"] = Math.Min(c.I("rp"), MaxRp(c));
            return Obj(("updateCharacter", Part(c, "rp", "hp", "itemSuitId", "itemMaskId", "itemBotId")));
        };
        // Banishes characters (with what they carry and rescued); each citizen gives its banish points, a mutant none.
        Apis["character/remove"] = r =>
        {
            var srls = r.Ints("srls");
            var gone = r.P.Chars.Where(c => srls.Contains(c.I("srl"))).ToList();
            if (gone.Count != srls.Count) throw new Fail(1);
            r.P["banishPoint"] = Math.Min(Math.Max(T.Const("MAX_BANISH_POINT"), r.P["banishPoint"]), r.P["banishPoint"] + gone.Where(c => c.I("grade") == 2).Sum(BanishPoint));
            r.P.Chars.RemoveAll(c => srls.Contains(c.I("srl")) || srls.Contains(c.I("ownerSrl")));
            r.P.Items.RemoveAll(i => srls.Contains(i.I("characterSrl")));
            return null;
        };
        Apis["character/convertInside"] = r =>
        {
            var c = r.P.Char(r.I("srl"));
            if (c.I("isInside") != 0 || c.I("ownerSrl") != 0) throw new Fail(1);
            c["isInside"] = true;
            return null;
        };
        Apis["character/cureRp"] = r =>
        {
            var c = r.P.Char(r.I("srl"));
            r.P.Pay("gold", RpCureGold(c));
            c["rp"] = MaxRp(c);
            return null;
        };
        // Every citizen inside and not auto-exploring.
        Apis["character/cureAllRp"] = r =>
        {
            var list = r.P.Chars.Where(c => c.I("grade") == 2 && c.I("isInside") != 0 && !r.P.AutoExplores.Any(a => a.I("characterSrl") == c.I("srl"))).ToList();
            r.P.Pay("gold", list.Sum(RpCureGold));
            foreach (var c in list) c["rp"] = MaxRp(c);
            return null;
        };
        Apis["character/desireSets"] = r =>
        {
            foreach (var kv in r.D["idPerSrl"] as JsonObject ?? new JsonObject()) { var c = r.P.Char(int.Parse(kv.Key)); c["desireId"] = ToInt(kv.Value); c["desireCnt"] = 0; }
            r.P["lastDesireTs"] = Now;
            return null;
        };
        // A desire whose count reaches its desireRef is fulfilled and goes away.
        Apis["character/desireIncrs"] = r =>
        {
            foreach (var kv in r.D["desireCntPerSrl"] as JsonObject ?? new JsonObject())
            {
                var c = r.P.Char(int.Parse(kv.Key));
                c["desireCnt"] = ToInt(kv.Value);
                if (c.I("desireCnt") >= T.Row("character_citizen_happiness_desire", "id", c.I("desireId")).Int("desireRef")) { c["desireId"] = 0; c["desireCnt"] = 0; }
            }
            return null;
        };
        // Clearing a desire costs its accelRuby.
        Apis["character/desireReset"] = r =>
        {
            var c = r.P.Char(r.I("srl"));
            if (c.I("desireId") == 0) throw new Fail(1);
            r.P.Pay("ruby", T.Row("character_citizen_happiness_desire", "id", c.I("desireId")).Int("accelRuby"));
            c["desireId"] = 0; c["desireCnt"] = 0;
            return null;
        };
        // Back from exploring: carried items go to the inventory (recipe items, type 5, open their recipes), rescued ones wait outside.
        Apis["character/reportExplore"] = r =>
        {
            var c = r.P.Char(r.I("srl"));
            int srl = c.I("srl");
            bool recipe = false;
            foreach (var it in r.P.Items.Where(i => i.I("characterSrl") == srl).ToList())
            {
                r.P.Items.Remove(it);
                if (T.Row("items", "id", it.I("itemId")).Int("type") != 5) { r.P.AddItem(0, it.I("itemId"), it.I("cnt")); continue; }
                foreach (var rec in T.Rows("item_recipes").Where(x => x.Int("recipeItemId") == it.I("itemId")))
                    if (!r.P.Recipes.Contains(rec.Int("id"))) { r.P.Recipes.Add(rec.Int("id")); recipe = true; }
            }
            foreach (var x in r.P.Chars.Where(x => x.I("ownerSrl") == srl)) { x["ownerSrl"] = 0; x["isInside"] = false; }
            c["isExplore"] = false;
            return recipe ? Obj(("onItemRecipeIds", new JsonArray(r.P.Recipes.Select(i => (JsonNode)i).ToArray()))) : null;
        };
    }
}
