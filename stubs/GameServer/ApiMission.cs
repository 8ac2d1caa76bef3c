// Stand-in for the game server's mission/* APIs: progress, change (free once a day or MISSION_CHANGE_RUBY), completion with the mission's reward.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static JsonObject Mission(Player p, int id) => p.Missions.FirstOrDefault(m => m.I("missionId") == id) ?? throw new Fail(1);
    static void Swap(Player p, int close, int open)
    {
        if (T.Row("missions", "id", open) == null || p.Missions.Any(m => m.I("missionId") == open)) throw new Fail(1);
        var m = Mission(p, close);
        m["missionId"] = open; m["cnt"] = 0;
    }

    static void AddMission()
    {
        Apis["mission/progress"] = r =>
        {
            foreach (var kv in r.D["cntPerId"] as JsonObject ?? new JsonObject())
                if (r.P.Missions.FirstOrDefault(m => m.I("missionId") == int.Parse(kv.Key)) is JsonObject m) m["cnt"] = ToInt(kv.Value);
            return null;
        };
        Apis["mission/change"] = r =>
        {
            if (r.B("isFree"))
            {
                if (Now - r.P["lastRefreshMissionTs"] < 86400) throw new Fail(1);
                r.P["lastRefreshMissionTs"] = Now;
                r.User.Add("lastRefreshMissionTs");
            }
            else r.P.Pay("ruby", T.Const("MISSION_CHANGE_RUBY"));
            Swap(r.P, r.I("closeId"), r.I("openId"));
            return null;
        };
        // Each completed mission (progress at its missionRef) pays its reward and is replaced by the open one.
        Apis["mission/updates"] = r =>
        {
            var close = r.Ints("completeIds"); var open = r.Ints("openIds");
            var rewards = new JsonArray();
            for (int i = 0; i < close.Count; i++)
            {
                var row = T.Row("missions", "id", close[i]);
                if (row == null || Mission(r.P, close[i]).I("cnt") < row.Int("missionRef")) throw new Fail(1);
                foreach (var g in Grant(r.P, row.Int("rewardType"), row.Int("rewardRefId"), row.Int("rewardRef"))) rewards.Add(g);
                if (i < open.Count) Swap(r.P, close[i], open[i]); else r.P.Missions.Remove(Mission(r.P, close[i]));
                r.P["missionClearCnt"]++;
            }
            r.User.Add("missionClearCnt");
            return Obj(("rewards", rewards));
        };
    }
}
