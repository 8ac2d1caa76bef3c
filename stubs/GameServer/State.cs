// Stand-in for the game server's database: the players' state in memory (user, floors, characters, items, missions, posts...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    /// <summary>
    /// Players live only in this list, so every account and its state is lost when the process
    /// ends, unlike the database this stands in for.
    /// </summary>
    public static readonly List<Player> Players = new List<Player>();
    static int s_iNextSrl = 1;
    public static int NextSrl() => s_iNextSrl++;

    public class Player
    {
        public string Sess, MapId, MapPw;
        public JsonObject U;                       // the "user" object of login, same keys
        public List<JsonObject> Floors = new List<JsonObject>();        // {shelterFloorId, level}
        public List<JsonObject> Chars = new List<JsonObject>();         // the character objects the client reads
        public List<JsonObject> Items = new List<JsonObject>();         // {itemId, cnt, characterSrl}
        public List<JsonObject> Missions = new List<JsonObject>();      // {missionId, cnt}
        public List<JsonObject> Maps = new List<JsonObject>();          // {mapId, isClear, challengeTime, star}
        public List<JsonObject> AutoExplores = new List<JsonObject>();  // per theme
        public List<JsonObject> Challenge = new List<JsonObject>();     // {themaId, challengeReward:[ids]}
        public List<JsonObject> Posts = new List<JsonObject>();
        public List<JsonObject> Collections = new List<JsonObject>();   // {type, refId}
        public List<JsonObject> Occupations = new List<JsonObject>();   // {areaId}
        public List<JsonObject> OnceMarketSales = new List<JsonObject>(); // {marketSaleId, cnt, regTs}
        public List<int> Recipes = new List<int>();
        public JsonObject Pvp;                     // the matched opponent
        public int Occupation, DailyDay, DailyNew; // the occupation being captured; the day of the last daily reward; its reward day, not yet announced

        public int this[string key] { get => U.I(key); set => U[key] = value; }

        // Spends a currency (gold, ruby, fuel, banishPoint); not enough answers err type 1.
        public void Pay(string cur, int n)
        {
            if (n < 0 || this[cur] < n) throw new Fail(1);
            this[cur] -= n;
        }

        public JsonObject Char(int srl) => Chars.FirstOrDefault(c => c.I("srl") == srl) ?? throw new Fail(1);
        public int Count(int owner, int itemId) => Items.Where(i => i.I("characterSrl") == owner && i.I("itemId") == itemId).Sum(i => i.I("cnt"));
        // Adds (or with a negative count removes) items held by a character (owner srl) or the inventory (0).
        public void AddItem(int owner, int itemId, int n)
        {
            if (n < 0 && Count(owner, itemId) < -n) throw new Fail(1);
            var it = Items.FirstOrDefault(i => i.I("characterSrl") == owner && i.I("itemId") == itemId);
            if (it == null) Items.Add(it = Obj(("itemId", itemId), ("cnt", 0), ("characterSrl", owner)));
            it["cnt"] = it.I("cnt") + n;
            if (it.I("cnt") <= 0) Items.Remove(it);
            if (n > 0 && !Collections.Any(c => c.I("type") == (int)SubUtill.TYPE_COLLECT.ITEM && c.I("refId") == itemId))
                Collections.Add(Obj(("type", (int)SubUtill.TYPE_COLLECT.ITEM), ("refId", itemId)));
        }
        public JsonObject Floor(int id) => Floors.FirstOrDefault(f => f.I("shelterFloorId") == id);
        public JsonObject Map(int id) => Maps.FirstOrDefault(m => m.I("mapId") == id);
        public void UnlockMap(int id)
        {
            if (Map(id) == null) Maps.Add(Obj(("mapId", id), ("isClear", false), ("challengeTime", 0), ("star", 0)));
            if (id == T.Const("INVASION_UNLOCK_MAP_ID")) U["isMatchAllow"] = true;   // invasion and PvP open with this map
        }

        // Everything login and regist answer (PlayerManager.ParseLoginData).
        public JsonObject LoginData() => Obj(("serverTime", (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()), ("sessId", Sess), ("user", U.DeepClone()),
            ("challenge", Arr(Challenge)), ("shelterFloors", Arr(Floors)), ("autoExplores", Arr(AutoExplores)), ("characters", Arr(Chars)),
            ("missions", Arr(Missions)), ("maps", Arr(Maps)), ("items", Arr(Items)), ("itemRecipeIds", new JsonArray(Recipes.Select(i => (JsonNode)i).ToArray())),
            ("collections", Arr(Collections)), ("occupations", Arr(Occupations)), ("onceMarketSales", Arr(OnceMarketSales)));
    }

    public static Player NewPlayer(string name, int channelType, string channelId)
    {
        var p = new Player();
        int srl = NextSrl();
        p.U = Obj(("srl", srl), ("channelType", channelType), ("channelRefId", string.IsNullOrEmpty(channelId) ? "guest" + srl : channelId), ("name", name),
            ("gold", 3000), ("ruby", 30), ("fuel", 10), ("banishPoint", 0), ("inventoryLevel", 1), ("productCnt", 0),
            ("lastProductTs", Now), ("lastDesireTs", Now), ("lastRefreshMissionTs", 0), ("isSkipAdMovie", false),
            ("tutorialDepth", 1), ("tutorialReward", 0), ("tutorialProcType", 0), ("lobbyAdCnt", 0), ("lastLobbyAdTs", 0),
            ("isMatchAllow", false), ("pvpWinCnt", 0), ("pvpLoseCnt", 0), ("bp", 0), ("expireProtectTs", 0), ("missionClearCnt", 0),
            ("shelterUpgradeCnt", 0), ("lastProcDailyRewardDay", 0), ("countryCode", null), ("prepareBuffCntPerId", null), ("lastLobbyRandomAdTs", 0));
        // Floors that cost nothing to unlock are open from the start.
        foreach (var f in T.Rows("shelter_floors").Where(f => f.Int("unlockGold") == 0 && f.Ints("unlockConditionIds").Length == 0))
            p.Floors.Add(Obj(("shelterFloorId", f.Int("id")), ("level", 1)));
        foreach (var m in T.Rows("missions").Where(m => m.Int("isDefault") != 0)) p.Missions.Add(Obj(("missionId", m.Int("id")), ("cnt", 0)));
        foreach (var m in T.Rows("maps").Where(m => m.Int("isDefaultUnlock") != 0)) p.UnlockMap(m.Int("id"));
        int gacha = T.Const("REGIST_CITIZEN_GEN_ID");
        for (int i = 0; i < 3; i++) { var c = NewCitizen(gacha); c["isInside"] = true; p.Chars.Add(c); }
        return p;
    }

    static T2 OneOf<T2>(IList<T2> l) => l.Count == 0 ? default : l[Rnd.Next(l.Count)];

    // A character as the client reads it (CharacterManager.CreateCharacterOwn), made from the default-gen tables.
    public static JsonObject NewChar(int defaultGenId, int grade)
    {
        var gen = T.Row("character_default_gens", "id", defaultGenId) ?? T.Rows("character_default_gens").FirstOrDefault();
        int sex = OneOf(gen.Ints("sexType")), job = OneOf(gen.Ints("jobId"));
        string first = OneOf(T.Rows("character_first_names"))?["name"], last = OneOf(T.Rows("character_last_names"))?["name"];
        JsonObject c = Obj(("srl", NextSrl()), ("ownerSrl", 0), ("name", (first + " " + last).Trim()), ("rareType", 1), ("sexType", sex),
            ("skinColorId", OneOf(gen.Ints("skinColorId"))), ("jobId", job), ("grade", grade),
            ("hairId", OneOf(T.Rows("character_hairs").Where(h => h.Int("sexType") == sex || h.Int("sexType") == 3).ToList()).Int("id")),
            ("faceId", OneOf(T.Rows("character_faces").Where(h => h.Int("sexType") == sex || h.Int("sexType") == 3).ToList()).Int("id")),
            ("con", 1), ("dex", 1), ("str", 1), ("luck", 1), ("pollutionLevel", 0), ("cureCnt", 0), ("exp", 0), ("hp", 0), ("rp", 0),
            ("itemSuitId", 0), ("itemMaskId", 0), ("itemBotId", 0), ("shelterFloorId", 0), ("shelterRoomSlot", 0), ("shelterRoomTaskStartTs", 0),
            ("itemRecipeId", 0), ("isInside", false), ("isExplore", false), ("desireId", 0), ("desireCnt", 0), ("lastExploreMapId", 0), ("citizenNamedId", 0));
        return c;
    }

    // A citizen (grade 2) from a citizen gacha row (defaultGenId / genId weights).
    public static JsonObject NewCitizen(int gachaId)
    {
        var g = T.Row("character_citizen_gachas", "id", gachaId) ?? T.Rows("character_citizen_gachas").FirstOrDefault();
        var c = NewChar(g != null ? g.Pick("defaultGenId") : 1, 2);
        ApplyCitizenGen(c, g != null ? g.Pick("genId") : 1);
        return c;
    }

    public static void ApplyCitizenGen(JsonObject c, int genId)
    {
        var cg = T.Row("character_citizen_gens", "id", genId) ?? T.Rows("character_citizen_gens").FirstOrDefault();
        // abilities are drawn from the gen's [min,max] potential range, the gear from its id lists
        c["rareType"] = cg.Int("rareType");
        foreach (var k in new[] { "con", "dex", "str", "luck" }) { int[] r = cg.Ints(k); c[k] = r.Length == 2 ? Rnd.Next(r[0], r[1] + 1) : Math.Max(1, cg.Int(k)); }
        foreach (var k in new[] { "itemMaskId", "itemSuitId", "itemBotId" }) c[k] = OneOf(cg.Ints(k));
        c["grade"] = 2; c["pollutionLevel"] = 0;
        Refill(c);
    }

    // A mutant (grade 1) from the mutation-gen table.
    public static JsonObject NewMutant()
    {
        var c = NewChar(OneOf(T.Rows("character_default_gens"))?.Int("id") ?? 1, 1);
        var mg = OneOf(T.Rows("character_mutation_gens"));
        c["pollutionLevel"] = Math.Max(1, mg.Int("pollutionLevel")); c["itemMaskId"] = mg.Int("itemMaskId"); c["itemSuitId"] = mg.Int("itemSuitId");
        Refill(c);
        return c;
    }

    public static int Level(JsonObject c)
    {
        var rows = T.Rows("character_citizen_levels");
        return (rows.FirstOrDefault(r => r.Int("nextExp") > c.I("exp")) ?? rows.LastOrDefault()).Int("level");
    }
    static Dictionary<string, string> LevelRow(JsonObject c) => T.Row("character_citizen_levels", "level", Level(c));
    // an ability with the worn suit's and mask's bonus (CharacterOwn.GetCon/GetDex/GetStr/GetLuck)
    public static int Ability(JsonObject c, string k) => c.I(k) + T.Row("item_suits", "suitItemId", c.I("itemSuitId")).Int(k) + T.Row("item_masks", "maskItemId", c.I("itemMaskId")).Int(k);
    public static int MaxHp(JsonObject c) => T.Const("DEFAULT_MAX_HP") + LevelRow(c).Int("plusHp") + T.Row("character_ability_cons", "con", Ability(c, "con")).Int("plusHp");
    public static int MaxRp(JsonObject c) => T.Const("DEFAULT_MAX_RP") + LevelRow(c).Int("plusRp")
        + T.Row("item_suits", "suitItemId", c.I("itemSuitId")).Int("plusRp") + T.Row("item_masks", "maskItemId", c.I("itemMaskId")).Int("plusRp");
    public static void Refill(JsonObject c) { c["hp"] = MaxHp(c); c["rp"] = MaxRp(c); }

    // Applies one reward of the tables (RewardManager.Type) and returns what the client reads: [{type, refId, ref}].
    public static IEnumerable<JsonObject> Grant(Player p, int type, int refId, int amount)
    {
        switch ((RewardManager.Type)type)
        {
            case RewardManager.Type.Gold: p["gold"] += amount; break;
            case RewardManager.Type.Ruby: p["ruby"] += amount; break;
            case RewardManager.Type.Fuel: p["fuel"] += amount; break;
            case RewardManager.Type.Item: p.AddItem(0, refId, amount); break;
            case RewardManager.Type.PrepareBuff:
                var buffs = p.U["prepareBuffCntPerId"] as JsonObject ?? new JsonObject();
                buffs[refId.ToString()] = buffs.I(refId.ToString()) + amount;
                p.U["prepareBuffCntPerId"] = buffs;
                break;
            case RewardManager.Type.Package:
                return T.Rows("reward_packages").Where(r => r.Int("id") == refId).SelectMany(r => Grant(p, r.Int("type"), r.Int("refId"), r.Int("ref"))).ToList();
            case RewardManager.Type.Gacha:
                var pack = OneOf(T.Rows("reward_packages").Select(r => r.Int("id")).Distinct().ToList());
                return Grant(p, (int)RewardManager.Type.Package, pack, 1);
            case RewardManager.Type.CitizenGacha: case RewardManager.Type.MutationGacha: case RewardManager.Type.NamedCitizenGacha: case RewardManager.Type.Character:
                var c = (RewardManager.Type)type == RewardManager.Type.MutationGacha ? NewMutant() : NewCitizen(refId);
                if ((RewardManager.Type)type == RewardManager.Type.NamedCitizenGacha) Named(c);
                p.Chars.Add(c);
                return new[] { Obj(("type", (int)RewardManager.Type.Character), ("refId", c.I("srl")), ("ref", c.DeepClone())) };
        }
        return new[] { Obj(("type", type), ("refId", refId), ("ref", amount)) };
    }

    // Makes a citizen one of the named citizens of the tables.
    static void Named(JsonObject c)
    {
        var n = OneOf(T.Rows("character_citizen_nameds"));
        if (n == null) return;
        c["citizenNamedId"] = n.Int("id"); c["name"] = n["name"];
        foreach (var k in new[] { "sexType", "skinColorId", "jobId", "rareType", "faceId", "hairId", "con", "dex", "str", "luck", "itemSuitId", "itemMaskId", "itemBotId" }) c[k] = n.Int(k);
        Refill(c);
    }

    public static JsonArray Rewards(Player p, IEnumerable<(int type, int refId, int amount)> list) => new JsonArray(list.SelectMany(x => Grant(p, x.type, x.refId, x.amount)).ToArray());
}
