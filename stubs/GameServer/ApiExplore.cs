// Stand-in for the game server's explore/* APIs: map unlock, explore start, revival and exit (what the run brought back).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    // map_unlock_conditions: type 1 unlocked floors (of room type refId, 0 = any), 2 shelter upgrades, 3 missions cleared; each at least ref.
    static bool MapCondition(Player p, int id)
    {
        var c = T.Row("map_unlock_conditions", "id", id);
        switch (c.Int("type"))
        {
            case 1: return p.Floors.Count(f => c.Int("refId") == 0 || RoomRow(f.I("shelterFloorId")).Int("type") == c.Int("refId")) >= c.Int("ref");
            case 2: return p["shelterUpgradeCnt"] >= c.Int("ref");
            case 3: return p["missionClearCnt"] >= c.Int("ref");
        }
        return false;
    }

    static void AddExplore()
    {
        Apis["explore/unlockMap"] = r =>
        {
            var map = T.Row("maps", "id", r.I("mapId"));
            if (map == null || r.P.Map(map.Int("id")) != null || !map.Ints("unlockConditionId").All(c => MapCondition(r.P, c))) throw new Fail(1);
            r.P.Pay("gold", map.Int("unlockGold"));
            r.P.UnlockMap(map.Int("id"));
            return null;
        };
        // The character leaves its room and uses one of each chosen prepare buff.
        Apis["explore/start"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            if (r.P.Map(r.I("mapId")) == null || c.I("hp") <= 0 || r.P.AutoExplores.Any(a => a.I("characterSrl") == c.I("srl"))) throw new Fail(1);
            var buffs = r.P.U["prepareBuffCntPerId"] as JsonObject;
            foreach (int id in r.Ints("prepareBuffIds"))
                if (buffs == null || buffs.I(id.ToString()) <= 0) throw new Fail(1); else buffs[id.ToString()] = buffs.I(id.ToString()) - 1;
            c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; c["shelterRoomTaskStartTs"] = 0; c["isExplore"] = true; c["lastExploreMapId"] = r.I("mapId");
            r.User.Add("prepareBuffCntPerId");
            return Obj(("character", Part(c, "hp", "exp", "isExplore", "lastExploreMapId")));
        };
        // Revival for rubies: HP_CURE_ACCEL_RUBY per HP_CURE_ACCEL_SECOND of full cure, plus the stage's revivalRuby.
        Apis["explore/resurrection"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            int secs = MaxHp(c) * T.Const("HP_ONE_CURE_BY_SECOND");
            r.P.Pay("ruby", (secs / Math.Max(1, T.Const("HP_CURE_ACCEL_SECOND")) + 1) * T.Const("HP_CURE_ACCEL_RUBY") + T.Row("map_stages", "id", r.I("stageId")).Int("revivalRuby"));
            Refill(c);
            return null;
        };
        // What the run brought back: hp/rp/exp, gold and rubies picked up, items and rescued characters carried home
        // (until character/reportExplore), monsters met, the map's clear and challenge record.
        Apis["explore/exit"] = r =>
        {
            var c = r.P.Char(r.I("characterSrl"));
            int srl = c.I("srl"), mapId = c.I("lastExploreMapId");
            var ret = new JsonObject();
            c["hp"] = Math.Max(0, Math.Min(MaxHp(c), r.I("hp"))); c["rp"] = Math.Max(0, r.I("rp")); c["exp"] = c.I("exp") + Math.Max(0, r.I("exp"));
            r.P["gold"] += Math.Max(0, r.I("pickupGold")); r.P["ruby"] += Math.Max(0, r.I("pickupRuby"));
            r.P.Items.RemoveAll(i => i.I("characterSrl") == srl);
            foreach (var it in r.A("pickupItems")) r.P.AddItem(srl, it.I("itemId"), it.I("cnt"));
            foreach (int id in r.Ints("killMonsterIds").Distinct())
                if (!r.P.Collections.Any(x => x.I("type") == (int)SubUtill.TYPE_COLLECT.MONSTER && x.I("refId") == id)) r.P.Collections.Add(Obj(("type", (int)SubUtill.TYPE_COLLECT.MONSTER), ("refId", id)));
            var rescued = new JsonArray();
            foreach (JsonObject pick in r.A("pickupCharacters"))
            {
                var n = pick["grade"] != null && pick.I("grade") == 1 ? NewMutant() : NewCitizen(T.Const("REGIST_CITIZEN_GEN_ID"));
                foreach (var kv in pick) n[kv.Key] = kv.Value?.DeepClone();
                n["ownerSrl"] = srl; n["isInside"] = false;
                r.P.Chars.Add(n);
                rescued.Add(n.DeepClone());
            }
            if (rescued.Count > 0) ret["onPickupCharacters"] = rescued;
            var map = r.P.Map(mapId);
            var row = T.Row("maps", "id", mapId);
            // The first clear pays items drawn from the map's firstClearItemCountRate / firstClearItemSetRate.
            if (map != null && r.B("isClear") && c.I("hp") > 0 && map.I("isClear") == 0)
            {
                map["isClear"] = true;
                int n = row["firstClearItemCountRate"].StartsWith("[[") ? row.Pick("firstClearItemCountRate") : 0;
                ret["clearRewards"] = Rewards(r.P, Enumerable.Range(0, n).Select(_ => ((int)RewardManager.Type.Item, row.Pick("firstClearItemSetRate"), 1)));
            }
            // Challenge stars: one for each challengeRecord time the run beat.
            if (map != null && r.D["challengeTime"] != null)
            {
                int time = r.I("challengeTime");
                if (map.I("challengeTime") == 0 || time < map.I("challengeTime")) map["challengeTime"] = time;
                map["star"] = Math.Max(map.I("star"), row.Ints("challengeRecord").Count(t => time <= t));
                ret["challenge"] = Obj(("time", map.I("challengeTime")), ("star", map.I("star")));
            }
            ret["character"] = Part(c, "hp", "rp");
            return ret;
        };
    }
}
