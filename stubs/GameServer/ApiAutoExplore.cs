// Stand-in for the game server's autoExplore/* APIs: a citizen explores a theme on its own, loses rp/hp and finds items as time passes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    const int AeExplore = 1, AeReturn = 2, AeDead = 3, AeTick = 60;   // characterState values the lobby shows; one step a minute

    static JsonObject Ae(Req r) => r.P.AutoExplores.FirstOrDefault(a => a.I("themaId") == r.I("themaId") && a.I("characterSrl") == r.I("characterSrl")) ?? throw new Fail(1);
    static JsonObject AeReply(Player p, JsonObject ae, JsonObject c) => Obj(("character", Part(c, "hp", "rp", "exp")), ("autoExplore", ae.DeepClone()));
    static void AeEnd(Player p, JsonObject ae) { p.AutoExplores.Remove(ae); p.Char(ae.I("characterSrl"))["isExplore"] = true; }

    // Runs the explore up to now: each step costs the theme's damageValue (rp first, then hp) and may find one material.
    static JsonObject AeAdvance(Player p, JsonObject ae)
    {
        var c = p.Char(ae.I("characterSrl"));
        var thema = T.Row("map_themas", "id", ae.I("themaId"));
        int steps = ae.I("characterState") == AeExplore ? Math.Max(0, Now - ae.I("autoExploreRefreshTs")) / AeTick : 0;
        int max = T.Const("AUTO_DEFAULT_MAX_ITEM") + T.Row("character_ability_strs", "str", Ability(c, "str")).Int("autoPlusGetItemMaxCnt");
        var found = new Dictionary<int, int>();
        var materials = T.Rows("items").Where(i => i.Int("type") == 1).ToList();
        for (int s = 0; s < steps && c.I("hp") > 0; s++)
        {
            int dmg = Math.Max(1, thema.Int("damageValue")), rp = Math.Min(dmg, c.I("rp"));
            c["rp"] = c.I("rp") - rp; c["hp"] = Math.Max(0, c.I("hp") - (dmg - rp)); c["exp"] = c.I("exp") + 1;
            if (materials.Count > 0 && p.Items.Where(i => i.I("characterSrl") == c.I("srl")).Sum(i => i.I("cnt")) < max && Rnd.Next(2) == 0)
            {
                int id = materials[Rnd.Next(materials.Count)].Int("id");
                p.AddItem(c.I("srl"), id, 1);
                found[id] = found.GetValueOrDefault(id) + 1;
            }
        }
        ae["autoExploreRefreshTs"] = ae.I("autoExploreRefreshTs") + steps * AeTick;
        ae["autoExploreTotalTs"] = ae.I("autoExploreTotalTs") + steps * AeTick;
        if (c.I("hp") <= 0 && ae.I("characterState") == AeExplore) ae["characterState"] = AeDead;
        var reply = AeReply(p, ae, c);
        reply["character"]["items"] = new JsonArray(found.Select(kv => (JsonNode)Obj(("id", kv.Key), ("cnt", kv.Value))).ToArray());
        return reply;
    }

    static void AddAutoExplore()
    {
        // Costs the theme's fuel and gold per damageValue of the citizen's hp + rp.
        Apis["autoExplore/start"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            var thema = T.Row("map_themas", "id", r.I("themaId")) ?? throw new Fail(1);
            if (r.P.AutoExplores.Any(a => a.I("themaId") == r.I("themaId") || a.I("characterSrl") == c.I("srl")) || c.I("grade") != 2) throw new Fail(1);
            int units = (int)Math.Ceiling((c.I("hp") + c.I("rp")) / (double)Math.Max(1, thema.Int("damageValue")));
            if (r.P["fuel"] < thema.Int("fuel") * units) throw new Fail(1);
            r.P.Pay("gold", thema.Int("gold") * units);
            r.P.Pay("fuel", thema.Int("fuel") * units);
            c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0;
            var ae = Obj(("themaId", r.I("themaId")), ("characterSrl", c.I("srl")), ("characterState", AeExplore), ("autoExploreStartTs", Now),
                ("autoExploreRefreshTs", Now), ("autoExploreReturnCompleteTs", 0), ("autoExploreTotalTs", 0));
            r.P.AutoExplores.Add(ae);
            return AeReply(r.P, ae, c);
        };
        Apis["autoExplore/check"] = r =>
        {
            var list = new JsonArray();
            foreach (var d in r.A("autoExploreDatas"))
            {
                var ae = r.P.AutoExplores.FirstOrDefault(a => a.I("themaId") == d.I("themaId") && a.I("characterSrl") == d.I("characterSrl"));
                if (ae != null) list.Add(AeAdvance(r.P, ae));
            }
            return Obj(("autoExplores", list));
        };
        // The way back takes half the time spent exploring.
        Apis["autoExplore/return"] = r =>
        {
            var ae = Ae(r);
            AeAdvance(r.P, ae);
            if (ae.I("characterState") != AeExplore) throw new Fail(1);
            ae["characterState"] = AeReturn; ae["autoExploreReturnCompleteTs"] = Now + ae.I("autoExploreTotalTs") / 2;
            return AeReply(r.P, ae, r.P.Char(ae.I("characterSrl")));
        };
        Apis["autoExplore/reExplore"] = r =>
        {
            var ae = Ae(r);
            if (ae.I("characterState") != AeReturn) throw new Fail(1);
            ae["characterState"] = AeExplore; ae["autoExploreRefreshTs"] = Now; ae["autoExploreReturnCompleteTs"] = 0;
            return AeReply(r.P, ae, r.P.Char(ae.I("characterSrl")));
        };
        // Home: the citizen waits to report what it carries (character/reportExplore).
        Apis["autoExplore/end"] = r =>
        {
            var ae = Ae(r);
            if (ae.I("characterState") != AeReturn || Now < ae.I("autoExploreReturnCompleteTs")) throw new Fail(1);
            AeEnd(r.P, ae);
            return null;
        };
        // AUTO_FASE_RETURN_RUBY for each started AUTO_FASE_RETURN_SECOND of the way left, as the panel shows it.
        Apis["autoExplore/fastReturn"] = r =>
        {
            var ae = Ae(r);
            if (ae.I("characterState") != AeReturn) throw new Fail(1);
            int left = ae.I("autoExploreReturnCompleteTs") - Now;
            r.P.Pay("ruby", Math.Max(0, (left / Math.Max(1, T.Const("AUTO_FASE_RETURN_SECOND")) + 1) * T.Const("AUTO_FASE_RETURN_RUBY")));
            AeEnd(r.P, ae);
            return null;
        };
        // A fallen citizen is revived after a watched ad (its only caller), for nothing, and explores on.
        Apis["autoExplore/resurrection"] = r =>
        {
            var ae = Ae(r);
            if (ae.I("characterState") != AeDead) throw new Fail(1);
            var c = r.P.Char(ae.I("characterSrl"));
            Refill(c);
            ae["characterState"] = AeExplore; ae["autoExploreRefreshTs"] = Now;
            return AeReply(r.P, ae, c);
        };
        // Giving up: the citizen comes home with 1 hp and nothing it found.
        Apis["autoExplore/giveup"] = r =>
        {
            var ae = Ae(r);
            var c = r.P.Char(ae.I("characterSrl"));
            c["hp"] = 1;
            r.P.Items.RemoveAll(i => i.I("characterSrl") == c.I("srl"));
            AeEnd(r.P, ae);
            return null;
        };
    }
}
