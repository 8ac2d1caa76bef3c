// Stand-in for the game server's lobby/* APIs: market, inventory upgrade, ad/banish/challenge/event/tutorial rewards, re-payment, promo code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using T = GameServer.Tables;

public static partial class GameServer
{
    static readonly HashSet<string> s_PromoCodes = new HashSet<string>();

    // Counts one purchase of a sale: its {marketSaleId, cnt, regTs}.
    static JsonObject CountSale(Player p, int id)
    {
        var once = p.OnceMarketSales.FirstOrDefault(o => o.I("marketSaleId") == id);
        if (once == null) p.OnceMarketSales.Add(once = Obj(("marketSaleId", id), ("cnt", 0), ("regTs", Now)));
        once["cnt"] = once.I("cnt") + 1;
        return once;
    }
    static (int, int, int) SaleReward(Dictionary<string, string> sale) => (sale.Int("rewardType"), sale.Int("rewardRefId"), sale.Int("rewardRef") + sale.Int("bonus"));

    // The player did an action (an api answered; a room's entry adds ':' and the room type): it clears the current guide step whose clearAction it is.
    static void GuideAction(Req r, string action)
    {
        if (r.P["tutorialReward"] == 0 && T.Row("guide_steps", "id", r.P["tutorialDepth"])?["clearAction"] == action) { r.P["tutorialReward"] = 1; r.User.Add("tutorialReward"); }
    }

    static void AddLobby()
    {
        // buyType 2 pays rubies, 3 gold (the price column); in-app sales (1) need the receipt the billing stand-in gives.
        Apis["lobby/buyMarketSale"] = r =>
        {
            var sale = T.Row("market_sales", "id", r.I("id")) ?? throw new Fail(1);
            int price = int.TryParse(sale["price"], out int p) ? p : 0;
            if (sale.Int("buyType") == 2) r.P.Pay("ruby", price);
            else if (sale.Int("buyType") == 3) r.P.Pay("gold", price);
            else if (string.IsNullOrEmpty(r.S("inAppPaidObj"))) throw new Fail(1);
            var once = CountSale(r.P, sale.Int("id"));
            return Obj(("rewards", Rewards(r.P, new[] { SaleReward(sale) })), ("changed", Obj(("cnt", once.I("cnt")), ("regTs", once.I("regTs")))));
        };
        // Paid purchases that could not be booked, with their receipts: each is counted and its reward posted (type 5, ref the sale id).
        Apis["lobby/rePayment"] = r =>
        {
            var changed = new JsonArray();
            foreach (var x in r.A("products"))
            {
                var sale = T.Row("market_sales", "id", x.I("id")) ?? throw new Fail(1);
                if (string.IsNullOrEmpty(x["inAppPaidObj"]?.ToString())) throw new Fail(1);
                var (type, refId, amount) = SaleReward(sale);
                r.P.Posts.Add(Obj(("srl", NextSrl()), ("type", (int)StorageManager.Type.ItemBuyFail), ("sendUserSrl", 0), ("sendUserName", null), ("memo", null),
                    ("reward", Obj(("type", type), ("refId", refId), ("ref", amount))), ("ref", sale.Int("id")), ("regTs", Now)));
                var once = CountSale(r.P, sale.Int("id"));
                changed.Add(Obj(("id", sale.Int("id")), ("cnt", once.I("cnt")), ("regTs", once.I("regTs"))));
            }
            return Obj(("changed", changed));
        };
        Apis["lobby/refreshRandomAdTs"] = r => { r.P["lastLobbyRandomAdTs"] = Now; r.User.Add("lastLobbyRandomAdTs"); return null; };
        // An ad watched: one draw of the reward gacha.
        Apis["lobby/rewardAd"] = r =>
        {
            r.P["lobbyAdCnt"]++; r.P["lastLobbyAdTs"] = Now; r.P["lastLobbyRandomAdTs"] = Now;
            r.User.Add("lastLobbyRandomAdTs");
            return Obj(("rewards", Rewards(r.P, new[] { ((int)RewardManager.Type.Gacha, 0, 1) })));
        };
        Apis["lobby/rewardAdPick"] = r =>
        {
            if (T.Row("prepare_buffs", "id", r.I("id")) == null) throw new Fail(1);
            Grant(r.P, (int)RewardManager.Type.PrepareBuff, r.I("id"), 1).ToList();
            r.User.Add("prepareBuffCntPerId");
            return null;
        };
        // GACHA_BANISH_POINT banish points buy one citizen.
        Apis["lobby/rewardBanish"] = r =>
        {
            r.P.Pay("banishPoint", T.Const("GACHA_BANISH_POINT"));
            return Obj(("rewards", Rewards(r.P, new[] { ((int)RewardManager.Type.CitizenGacha, T.Const("REGIST_CITIZEN_GEN_ID"), 1) })));
        };
        // A theme's challenge reward [id, star, type, refId, ref] once the theme's maps have that many stars.
        Apis["lobby/rewardChallenge"] = r =>
        {
            int thema = r.I("themaId"), id = r.I("challengeReward");
            var row = T.Row("map_themas", "id", thema) ?? throw new Fail(1);
            var reward = JsonNode.Parse(row["challengeReward"]).AsArray().FirstOrDefault(x => ToInt(x[0]) == id) ?? throw new Fail(1);
            var got = r.P.Challenge.FirstOrDefault(c => c.I("themaId") == thema);
            int stars = r.P.Maps.Where(m => T.Row("maps", "id", m.I("mapId")).Int("themaId") == thema).Sum(m => m.I("star"));
            if (stars < ToInt(reward[1]) || (got != null && got["challengeReward"].AsArray().Any(x => ToInt(x) == id))) throw new Fail(1);
            if (got == null) r.P.Challenge.Add(got = Obj(("themaId", thema), ("challengeReward", new JsonArray())));
            got["challengeReward"].AsArray().Add(id);
            return Obj(("rewards", Rewards(r.P, new[] { (ToInt(reward[2]), ToInt(reward[3]), ToInt(reward[4])) })));
        };
        // A random event, which the lobby gives only to a worker of a production room (type 2) with experience still to gather:
        // the gold the room makes with it at its level.
        Apis["lobby/rewardRandomEvent"] = r =>
        {
            var c = Worker(r, RoomManager.eROOM_TYPE_ITEM_PRODUCTION);
            if (ExpNow(c) >= LevelRow(c).Int("nextExp")) throw new Fail(1);
            var f = r.P.Floor(c.I("shelterFloorId"));
            var level = RoomLevel(f.I("shelterFloorId"), f.I("level"));
            int gold = level.Int("productGold") + WorkerGold(c, RoomRow(f.I("shelterFloorId")), level);
            r.P["gold"] += gold;
            return Obj(("rewardGold", gold));
        };
        // The cleared guide step's reward (guide_steps rewardType / rewardValue); the next step begins.
        Apis["lobby/rewardTutorial"] = r =>
        {
            int depth = r.I("tutorialDepth");
            var step = T.Row("guide_steps", "id", depth);
            if (step == null || depth != r.P["tutorialDepth"] || r.P["tutorialReward"] == 0) throw new Fail(1);
            var rewards = Rewards(r.P, new[] { (step.Int("rewardType"), 0, step.Int("rewardValue")) });
            r.P["tutorialDepth"] = depth + 1; r.P["tutorialReward"] = 0;
            r.User.AddRange(new[] { "tutorialDepth", "tutorialReward" });
            return Obj(("reward", rewards));
        };
        Apis["lobby/upgradeInventory"] = r =>
        {
            int level = r.P["inventoryLevel"];
            if (T.Row("inventory_levels", "level", level + 1) == null) throw new Fail(1);
            r.P.Pay("ruby", T.Row("inventory_levels", "level", level).Int("upgradeRuby"));
            r.P["inventoryLevel"] = level + 1;
            r.User.Add("inventoryLevel");
            return null;
        };
        // A partner's user code can't be checked here: any code is taken once.
        Apis["event/promoUwOpenWithChemi"] = r =>
        {
            if (string.IsNullOrWhiteSpace(r.S("userCode")) || !s_PromoCodes.Add(r.S("userCode"))) throw new Fail(1);
            return null;
        };
    }
}
