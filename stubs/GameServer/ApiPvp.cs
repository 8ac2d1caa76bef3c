// Stand-in for the game server's pvp/* APIs: another player open to PvP is matched if there is one, else a shelter made from the tables; the defender gets the battle's report as a post.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    // Another player open to PvP and not protected, as the attacker sees the shelter.
    static JsonObject RealOpponent(Player p)
    {
        var d = Players.FirstOrDefault(x => x != p && x.U["isMatchAllow"]?.GetValue<bool>() == true && x["expireProtectTs"] <= Now);
        if (d == null) return null;
        var gate = d.Floors.FirstOrDefault(f => RoomRow(f.I("shelterFloorId")).Int("type") == 4);
        var inside = d.Chars.Where(c => c.I("grade") == 2 && c.I("isInside") != 0).ToList();
        return Obj(("user", Obj(("srl", d["srl"]), ("name", d.U["name"].ToString()), ("gold", d["gold"]), ("bp", d["bp"]), ("insideCharacterCnt", inside.Count))),
            ("shelterRoomGateLevel", gate?.I("level") ?? 0), ("shelterRoomGateEntryCharacterCnt", inside.Count(c => gate != null && c.I("shelterFloorId") == gate.I("shelterFloorId"))),
            ("roomCnt", d.Floors.Count), ("shelterFloors", Arr(d.Floors)), ("characters", Arr(inside)));
    }

    // A shelter of the player's size and wealth: the first floors of the table at level 1 and as many fresh citizens inside.
    static JsonObject Opponent(Player p)
    {
        if (RealOpponent(p) is JsonObject real) return real;
        var floors = T.Rows("shelter_floors").Take(Math.Max(1, p.Floors.Count)).Select(f => (JsonNode)Obj(("shelterFloorId", f.Int("id")), ("level", 1))).ToArray();
        var chars = Enumerable.Range(0, Math.Max(1, p.Chars.Count(c => c.I("grade") == 2 && c.I("isInside") != 0)))
            .Select(_ => { var c = NewCitizen(T.Const("REGIST_CITIZEN_GEN_ID")); c["isInside"] = true; return (JsonNode)c; }).ToArray();
        string name = chars[0]["name"].ToString();
        int gold = p["gold"];   // about as rich as the player
        return Obj(("user", Obj(("srl", 0), ("name", name), ("gold", gold), ("bp", Math.Max(0, p["bp"] + Rnd.Next(-20, 21))), ("insideCharacterCnt", chars.Length))),
            ("shelterRoomGateLevel", 1), ("shelterRoomGateEntryCharacterCnt", 0), ("roomCnt", floors.Length),
            ("shelterFloors", new JsonArray(floors)), ("characters", new JsonArray(chars)));
    }

    static int WeekEnd()
    {
        var d = DateTime.UtcNow.Date;
        int days = ((int)DayOfWeek.Monday - (int)d.DayOfWeek + 7) % 7;
        return (int)new DateTimeOffset(d.AddDays(days == 0 ? 7 : days)).ToUnixTimeSeconds();
    }

    static void AddPvp()
    {
        // Costs PVP_MATCHING_BASE_PRICE gold per citizen inside; not enough gold answers a message.
        Apis["pvp/match"] = r =>
        {
            int price = T.Const("PVP_MATCHING_BASE_PRICE") * r.P.Chars.Count(c => c.I("grade") == 2 && c.I("isInside") != 0);
            if (!r.P.U["isMatchAllow"].GetValue<bool>() || r.P["gold"] < price) throw new Fail(Normal, "pvp/match");
            r.P.Pay("gold", price);
            r.P.Pvp = Opponent(r.P);
            var matched = (JsonObject)r.P.Pvp.DeepClone();
            matched.Remove("shelterFloors"); matched.Remove("characters");
            return Obj(("matched", matched));
        };
        Apis["pvp/battleStart"] = r =>
        {
            if (r.P.Pvp == null) throw new Fail(1);
            // the strikers leave their rooms
            if (r.Ints("characterSrls").Count == 0) throw new Fail(1);
            foreach (var c in r.Ints("characterSrls").Select(r.P.Char).ToList()) { c["shelterFloorId"] = 0; c["shelterRoomSlot"] = 0; }
            return Obj(("updateCharacters", new JsonArray()), ("enemy", Obj(("shelterFloors", r.P.Pvp["shelterFloors"].DeepClone()), ("characters", r.P.Pvp["characters"].DeepClone()))));
        };
        // A win takes a tenth of the opponent's gold and 10 bp; a loss costs 5 bp.
        Apis["pvp/battleEnd"] = r =>
        {
            var enemy = r.P.Pvp ?? throw new Fail(1);
            foreach (var kv in r.D["characterPerSrl"] as JsonObject ?? new JsonObject())
                if (r.P.Chars.FirstOrDefault(c => c.I("srl") == int.Parse(kv.Key)) is JsonObject c) { c["hp"] = kv.Value.I("hp"); c["rp"] = kv.Value.I("rp"); }
            bool win = r.B("isWin");
            int delta = win ? 10 : -Math.Min(5, r.P["bp"]), gold = win ? enemy["user"].I("gold") / 10 : 0;
            r.P["bp"] += delta; r.P["gold"] += gold; r.P[win ? "pvpWinCnt" : "pvpLoseCnt"]++;
            r.P.Pvp = null;
            // a real defender pays the gold, its battle points move the other way, it is shielded for PVP_PROTECT_SECOND, and it gets the report to replay
            if (Players.FirstOrDefault(x => x != r.P && x["srl"] == enemy["user"].I("srl")) is Player d)
            {
                int bp = d["bp"], lost = Math.Min(gold, d["gold"]);
                d["gold"] -= lost; d["bp"] = Math.Max(0, bp - delta); d[win ? "pvpLoseCnt" : "pvpWinCnt"]++; d["expireProtectTs"] = Now + T.Const("PVP_PROTECT_SECOND");
                var report = r.D["report"] as JsonObject ?? new JsonObject();
                report = (JsonObject)report.DeepClone(); report["rewardGold"] = lost; report["deltaBP"] = d["bp"] - bp;
                d.Posts.Add(Obj(("srl", NextSrl()), ("type", 3), ("sendUserSrl", r.P["srl"]), ("sendUserName", r.P.U["name"].ToString()), ("memo", null),
                    ("reward", null), ("ref", report), ("regTs", Now)));
            }
            r.User.AddRange(new[] { "bp", "pvpWinCnt", "pvpLoseCnt" });
            return Obj(("isWin", win), ("deltaBP", delta), ("rewardGold", gold));
        };
        Apis["pvp/getWeeklyRank"] = r =>
        {
            var ranked = Players.OrderByDescending(x => x["bp"]).ToList();
            JsonObject Rank(Player x) => Obj(("userSrl", x["srl"]), ("rank", ranked.IndexOf(x) + 1), ("bp", x["bp"]), ("name", x.U["name"].ToString()), ("countryCode", x.U["countryCode"]?.DeepClone()));
            var mine = Rank(r.P);
            mine["bestBp"] = r.P["bp"];
            return Obj(("endTs", WeekEnd()), ("top5Ranks", new JsonArray(ranked.Take(5).Select(x => (JsonNode)Rank(x)).ToArray())), ("myRanks", mine));
        };
    }
}
