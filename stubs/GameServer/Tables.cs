// Stand-in for the game server's data: reads the game's CSV tables (CsvTables/*.csv, ';'-separated, header row) by column name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public static partial class GameServer
{
    public static class Tables
    {
        public static string Dir => Path.Combine(AppContext.BaseDirectory, "CsvTables");
        static readonly Dictionary<string, List<Dictionary<string, string>>> Cache = new Dictionary<string, List<Dictionary<string, string>>>();

        public static List<Dictionary<string, string>> Rows(string table)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue(table, out var rows)) return rows;
                rows = new List<Dictionary<string, string>>();
                string path = Path.Combine(Dir, table + ".csv");
                if (File.Exists(path))
                {
                    var lines = File.ReadAllText(path).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
                    var head = lines[0].Split(';');
                    foreach (var line in lines.Skip(1))
                    {
                        var cells = line.Split(';');
                        if (cells[0].Length == 0) continue;
                        var row = new Dictionary<string, string>();
                        for (int i = 0; i < head.Length; i++) row[head[i]] = i < cells.Length ? cells[i] : "";
                        rows.Add(row);
                    }
                }
                return Cache[table] = rows;
            }
        }

        // First row whose column equals the value, or null.
        public static Dictionary<string, string> Row(string table, string col, object value) => Rows(table).FirstOrDefault(r => r.TryGetValue(col, out var v) && v == value.ToString());
        public static Dictionary<string, string> Row(string table, params (string col, object value)[] keys) => Rows(table).FirstOrDefault(r => keys.All(k => r.TryGetValue(k.col, out var v) && v == k.value.ToString()));
        public static int Const(string key) => Row("global", "key", key).Int("value");
    }

    public static int Int(this Dictionary<string, string> row, string col) => row != null && row.TryGetValue(col, out var v) && int.TryParse(v, out int i) ? i : (row != null && row.TryGetValue(col, out v) && bool.TryParse(v, out bool b) && b ? 1 : 0);
    public static int[] Ints(this Dictionary<string, string> row, string col) => row != null && row.TryGetValue(col, out var v) && v.StartsWith("[") ? JsonNode.Parse(v).AsArray().SelectMany(n => n is JsonArray a ? a.Select(x => (int)x) : new[] { (int)n }).ToArray() : new int[0];
    // [[id, weight], ...] arrays: one id picked by weight.
    public static int Pick(this Dictionary<string, string> row, string col)
    {
        var pairs = JsonNode.Parse(row[col]).AsArray().Select(p => ((int)p[0], (int)p[1])).ToList();
        int roll = Rnd.Next(Math.Max(1, pairs.Sum(p => p.Item2)));
        foreach (var p in pairs) { roll -= p.Item2; if (roll < 0) return p.Item1; }
        return pairs[0].Item1;
    }
}
