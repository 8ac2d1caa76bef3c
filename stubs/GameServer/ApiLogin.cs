// Stand-in for the game server's open/auth APIs: client sync (versions), login and regist.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public static partial class GameServer
{
    public const int ClientVer = 48, AssetBundleVer = 1;

    static void AddLogin()
    {
        Apis["getClientSync"] = r => Obj(("clientVer", ClientVer), ("assetBundleVer", AssetBundleVer), ("minClientVer", ClientVer), ("minAssetBundleVer", AssetBundleVer));
        // An unknown channel answers type 1: the client opens its regist panel.
        Apis["login"] = r =>
        {
            var ch = r.A("channel");
            string id = ch.Count > 1 ? ch[1]?.ToString() : null;
            var p = Players.FirstOrDefault(x => !string.IsNullOrEmpty(id) && x.U["channelRefId"].ToString() == id && x.U.I("channelType") == ToInt(ch[0])) ?? throw new Fail(1);
            return SignIn(p);
        };
        // Type 1: the nickname must change (empty, a character SubUtill.NickNameCheck refuses, or taken); type 2: the client is too old.
        Apis["regist"] = r =>
        {
            if (r.D["clientVer"] != null && r.I("clientVer") < ClientVer) throw new Fail(2);
            string name = r.S("name") ?? "";
            if (name.Trim().Length == 0 || !SubUtill.NickNameCheck(name) || Players.Any(x => x.U["name"].ToString() == name)) throw new Fail(1);
            var ch = r.A("channel");
            var p = NewPlayer(name, ch.Count > 0 ? ToInt(ch[0]) : 0, ch.Count > 1 ? ch[1]?.ToString() : null);
            Players.Add(p);
            return SignIn(p);
        };
    }

    static JsonObject SignIn(Player p)
    {
        p.Sess = Guid.NewGuid().ToString("N");
        DailyPost(p);
        return p.LoginData();
    }
}
