// Stand-in for the game server's user/* APIs: country code, tutorial, channel link, id/password mapping, drop-out.
using System.Linq;
using System.Text.Json.Nodes;

public static partial class GameServer
{
    static Player ByChannel(JsonArray ch) => Players.FirstOrDefault(x => ch.Count > 1 && x.U.I("channelType") == ToInt(ch[0]) && x.U["channelRefId"].ToString() == ch[1]?.ToString());

    static void AddUser()
    {
        Apis["user/updateCountryCode"] = r => { r.P.U["countryCode"] = r.I("countryCode"); r.User.Add("countryCode"); return null; };
        Apis["user/updateTutorialProcType"] = r => { r.P["tutorialProcType"] = r.I("tutorialProcType"); r.User.Add("tutorialProcType"); return null; };
        // Type 1: no account on that channel yet (the client offers to link this one).
        Apis["user/getNameByChannel"] = r => Obj(("userName", (ByChannel(r.A("channel")) is Player p && p != r.P ? p : throw new Fail(1)).U["name"].ToString()));
        // The channel account moves to this player; a player it was linked to keeps only its id/password mapping.
        Apis["user/updateChannel"] = r =>
        {
            var ch = r.A("channel");
            if (ByChannel(ch) is Player old && old != r.P) old.U["channelRefId"] = "";
            r.P["channelType"] = ToInt(ch[0]); r.P.U["channelRefId"] = ch[1]?.ToString();
            return null;
        };
        Apis["user/setIdPw"] = r =>
        {
            if (string.IsNullOrEmpty(r.S("id")) || string.IsNullOrEmpty(r.S("pw")) || !SubUtill.MappingIdCheck(r.S("id")) || Players.Any(x => x != r.P && x.MapId == r.S("id"))) throw new Fail(1);
            r.P.MapId = r.S("id"); r.P.MapPw = r.S("pw");
            return null;
        };
        Apis["user/findAccount"] = r => Obj(("nickName", Mapped(r).U["name"].ToString()));
        // This device's channel moves to the mapped account, so the next login (the client goes back to LoginScene) opens it.
        Apis["user/changeAccount"] = r =>
        {
            var p = Mapped(r);
            if (p == r.P) return null;
            p["channelType"] = r.P["channelType"]; p.U["channelRefId"] = r.P.U["channelRefId"].ToString();
            r.P.U["channelRefId"] = "";
            return null;
        };
        Apis["user/dropout"] = r => { Players.Remove(r.P); r.P.Sess = null; return null; };
    }

    // Type 1: no account with that id and password.
    static Player Mapped(Req r) => Players.FirstOrDefault(x => x.MapId != null && x.MapId == r.S("id") && x.MapPw == r.S("pw")) ?? throw new Fail(1);
}
