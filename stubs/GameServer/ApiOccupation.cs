// Stand-in for the game server's occupation/* APIs: an area capture costs its gold and fuel, a clear pays its rewards, a defeat hurts the listed citizens.
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static void AddOccupation()
    {
        Apis["occupation/captureStart"] = r =>
        {
            var area = T.Row("occupations", "id", r.I("id")) ?? throw new Fail(1);
            // only the area after the last cleared one is open
            if (r.P["fuel"] < area.Int("fuel") || area.Int("id") != r.P.Occupations.Select(o => o.I("areaId")).DefaultIfEmpty(0).Max() + 1) throw new Fail(1);
            r.P.Pay("gold", area.Int("gold"));
            r.P.Pay("fuel", area.Int("fuel"));
            r.P.Occupation = area.Int("id");
            return null;
        };
        Apis["occupation/captureEnd"] = r =>
        {
            var area = T.Row("occupations", "id", r.P.Occupation) ?? throw new Fail(1);
            r.P.Occupation = 0;
            if (!r.B("isClear"))
            {
                foreach (int srl in r.Ints("penaltySrls")) if (r.P.Chars.FirstOrDefault(c => c.I("srl") == srl) is JsonObject c) { c["hp"] = 1; c["rp"] = 0; }
                return null;
            }
            if (!r.P.Occupations.Any(o => o.I("areaId") == area.Int("id"))) r.P.Occupations.Add(Obj(("areaId", area.Int("id"))));
            var rows = JsonNode.Parse(area["rewards"] is string s && s.StartsWith("[") ? s : "[]").AsArray();
            return Obj(("rewards", Rewards(r.P, rows.Select(x => (ToInt(x[0]), ToInt(x[1]), ToInt(x[2]))))));
        };
    }
}
