// Stand-in for the game server's protocol: routes /open|auth|play/<api> (SubUtill AES, hex), the CSV asset bundle and the country look-up.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static partial class GameServer
{
    public static readonly Random Rnd = new Random();
    public static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly object Lock = new object();

    // An answer {"err":{"type":n}}; the client shows the message of its handler for that type.
    public class Fail : Exception { public int Type; public string Msg; public Fail(int type, string msg = null) { Type = type; Msg = msg; } }
    public static int Restart => (int)Constants.WEB_SERVER_ERROR_TYPE.RESTART;
    public static int Normal => (int)Constants.WEB_SERVER_ERROR_TYPE.NORMAL;

    public class Req
    {
        public JsonObject D;
        public Player P;
        public List<string> User = new List<string> { "gold", "ruby", "fuel", "banishPoint" };
        public int I(string k) => ToInt(D[k]);
        public bool B(string k) => D[k] != null && D[k].GetValueKind() == JsonValueKind.True;
        public string S(string k) => D[k]?.ToString();
        public JsonArray A(string k) => D[k] as JsonArray ?? new JsonArray();
        public List<int> Ints(string k) => A(k).Select(ToInt).ToList();
    }

    public static int ToInt(JsonNode n)
    {
        if (n is not JsonValue v) return 0;
        if (v.TryGetValue(out int i)) return i;
        if (v.TryGetValue(out double d)) return (int)d;
        if (v.TryGetValue(out bool b)) return b ? 1 : 0;
        return int.TryParse(v.ToString(), out i) ? i : 0;
    }
    public static int I(this JsonNode o, string k) => ToInt(o[k]);
    public static JsonObject Obj(params (string k, JsonNode v)[] kv) { var o = new JsonObject(); foreach (var (k, v) in kv) o[k] = v; return o; }
    public static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.Select(n => n?.DeepClone()).ToArray());

    static readonly Dictionary<string, Func<Req, JsonObject>> Apis = new Dictionary<string, Func<Req, JsonObject>>();
    static GameServer() { AddLogin(); AddUser(); AddShelterFloor(); AddCharacter(); AddItem(); AddLobby(); AddExplore(); AddAutoExplore(); AddMission(); AddPost(); AddPvp(); AddOccupation(); }

    static (string, string, byte[]) Route(string path, Dictionary<string, string> form)
    {
        path = path.Split('?')[0];
        if (path.EndsWith(".underworld")) return ("200 OK", "application/octet-stream", Bundle());
        // Every caller gets the same fixed country and query address here, whatever address it
        // calls from; a real country look-up answers for the address that asks.
        if (path.StartsWith("/json")) return ("200 OK", "application/json", Encoding.UTF8.GetBytes("{\"status\":\"success\",\"country\":\"South Korea\",\"countryCode\":\"KR\",\"query\":\"127.0.0.1\"}"));
        foreach (var kind in new[] { "/open/", "/auth/", "/play/" })
        {
            if (!path.StartsWith(kind) || !form.TryGetValue("p", out var p)) continue;
            string text = SubUtill.DecryptStringFromBytes(Convert.FromHexString(p));
            string answer = Answer(path.Substring(kind.Length), text, kind == "/play/" ? form.GetValueOrDefault("sessId") ?? "" : null);
            return ("200 OK", "text/plain", Encoding.ASCII.GetBytes(Convert.ToHexString(SubUtill.EncryptStringToBytes(answer)).ToLowerInvariant()));
        }
        return ("404 Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"));
    }

    // Answers one API call: {"ret":{...},"global":{...}} or {"err":{"type":n}}.
    public static string Answer(string api, string text, string sessId)
    {
        lock (Lock)
        {
            var r = new Req { D = JsonNode.Parse(text) as JsonObject ?? new JsonObject() };
            try
            {
                if (!Apis.TryGetValue(api, out var handler)) throw new Fail(Normal, "unknown api " + api);
                if (sessId != null) r.P = Players.FirstOrDefault(x => x.Sess == sessId) ?? throw new Fail(Restart);
                var ret = handler(r) ?? new JsonObject();
                if (r.P != null) GuideAction(r, api);
                var answer = Obj(("ret", ret));
                var gp = r.P ?? Players.FirstOrDefault(x => x.Sess != null && x.Sess == ret["sessId"]?.ToString());   // login/regist: the player signed in
                if (gp != null)
                    answer["global"] = Obj(("postCnt", gp.Posts.Count), ("isMatchAllow", gp.U["isMatchAllow"]?.DeepClone()), ("onUser", Obj(r.User.Distinct().Select(k => (k, gp.U[k]?.DeepClone())).ToArray())));
                if (gp != null && gp.DailyNew > 0) { answer["global"]["onProcDailyRewardDay"] = gp.DailyNew; gp.DailyNew = 0; }
                return answer.ToJsonString(Opts);
            }
            catch (Fail f) { return Obj(("err", f.Msg == null ? Obj(("type", f.Type)) : Obj(("type", f.Type), ("msg", f.Msg)))).ToJsonString(Opts); }
            catch (Exception e) { Console.Error.WriteLine("server " + api + ": " + e); return Obj(("err", Obj(("type", Normal), ("msg", api + ": " + e.Message)))).ToJsonString(Opts); }
        }
    }

    // The CSV asset bundle: a zip of the data tables, entry names = file names.
    static byte[] Bundle()
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var f in Directory.Exists(Tables.Dir) ? Directory.GetFiles(Tables.Dir, "*.csv") : new string[0])
                using (var e = zip.CreateEntry(Path.GetFileName(f)).Open()) e.Write(File.ReadAllBytes(f));
        return ms.ToArray();
    }
}
