// Stand-in for the game server's item/* APIs (sell, decompose) and lobby/createFuels: items leave the inventory or a character, the tables price them.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    // Removes [[itemId, cnt], ...] from characterSrl's bag (or the inventory) and pays column col of each item's grade.
    static int Trade(Req r, string col)
    {
        int owner = r.I("characterSrl"), total = 0;
        var items = r.A("items").Select(n => (id: ToInt(n[0]), cnt: ToInt(n[1]))).ToList();
        if (items.Any(i => i.cnt <= 0 || T.Row("items", "id", i.id) == null || r.P.Count(owner, i.id) < i.cnt || (col == "sellGold" && T.Row("items", "id", i.id).Int("isSell") == 0))) throw new Fail(1);
        foreach (var i in items) { r.P.AddItem(owner, i.id, -i.cnt); total += ItemGrade(i.id).Int(col) * i.cnt; }
        return total;
    }

    static void AddItem()
    {
        Apis["item/sells"] = r => { r.P["gold"] += Trade(r, "sellGold"); return null; };
        Apis["lobby/createFuels"] = r => { r.P["fuel"] += Trade(r, "fuel"); return null; };
        // One item becomes a number of pieces drawn from its decomposeCountRate / decomposeItemRate weights.
        Apis["item/decompose"] = r =>
        {
            int id = r.I("id");
            var it = T.Row("items", "id", id);
            if (it == null || r.P.Count(0, id) < 1 || !it["decomposeItemRate"].StartsWith("[[")) throw new Fail(1);
            r.P.AddItem(0, id, -1);
            var picks = Enumerable.Range(0, it["decomposeCountRate"].StartsWith("[[") ? it.Pick("decomposeCountRate") : 1).Select(_ => it.Pick("decomposeItemRate")).ToList();
            foreach (var p in picks) r.P.AddItem(0, p, 1);
            return Obj(("pickItemIds", new JsonArray(picks.Select(p => (JsonNode)p).ToArray())));
        };
    }
}
