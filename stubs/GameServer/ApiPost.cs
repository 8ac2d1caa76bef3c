// Stand-in for the game server's post/* APIs: the storage box (daily rewards are posted at login), rewards taken, posts removed.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    // The daily reward of the next day (daily_rewards), posted once a day as a type-4 post.
    static void DailyPost(Player p)
    {
        int today = Now / 86400, days = T.Rows("daily_rewards").Count;
        if (p.DailyDay == today || days == 0) return;
        p.DailyDay = today;
        int day = p["lastProcDailyRewardDay"] % days + 1;
        var row = T.Row("daily_rewards", "day", day);
        p["lastProcDailyRewardDay"] = p.DailyNew = day;
        p.Posts.Add(Obj(("srl", NextSrl()), ("type", 4), ("sendUserSrl", 0), ("sendUserName", null), ("memo", null),
            ("reward", Obj(("type", row.Int("rewardType")), ("refId", row.Int("rewardRefId")), ("ref", row.Int("rewardRef")))), ("ref", day), ("regTs", Now)));
    }

    static void AddPost()
    {
        Apis["post/gets"] = r => Obj(("posts", Arr(r.P.Posts)));
        Apis["post/reward"] = r =>
        {
            var post = r.P.Posts.FirstOrDefault(x => x.I("srl") == r.I("srl")) ?? throw new Fail(1);
            r.P.Posts.Remove(post);
            var rw = post["reward"];
            return Obj(("rewards", rw == null ? new JsonArray() : Rewards(r.P, new[] { (rw.I("type"), rw.I("refId"), rw.I("ref")) })));
        };
        Apis["post/removes"] = r => { var srls = r.Ints("srls"); r.P.Posts.RemoveAll(x => srls.Contains(x.I("srl"))); return null; };
    }
}
