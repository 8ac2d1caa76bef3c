/*
 * Tests for the two paid reward paths, each starting from a player who has reached the lobby after
 * the tutorial offer. Game.Saved holds the server's record of that player, and Game.OpenRewards
 * collects the rewards that are waiting. The purchase test first buys a ruby pack while the server
 * can be reached, then buys it again while it cannot, and follows the resend on the next start
 * through to the post box. The ad test makes a rewarded video available before the box is opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The paid paths: a market purchase the store answers paid, and a rewarded video that is there to watch.
public class PaidTests
{

    [Fact]
    public void APaidInAppPurchaseIsSentWithItsReceiptAndCreditsTheRubies()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Paid 1");
        int ruby = PlayerManager.GetInst().GetRuby();
        // The first sale with buy type 1 and reward type 2 is used; the test treats it as a ruby
        // pack because the ruby count rises by m_iRewardRef.
        MarketManager.MarketSaleData sale = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 1 && s.m_iRewardType == 2);
        lobby.OpenMarketPanel();
        // TestPayNext is called before BuyProduct so that the store answers this purchase as paid.
        UnityEngine.Purchasing.StandardPurchasingModule.TestPayNext();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        Game.RunUntil(() => false, 60);
        Game.Settle();
        // No OK message may appear, and the market panel must be destroyed.
        Assert.Null(Game.OkText(lobby));
        Assert.Null(lobby.m_pMarketPanel);
        Assert.Equal(1, Game.Saved.OnceMarketSales.Single()["cnt"].GetValue<int>());
        Game.OpenRewards(lobby);
        // Rubies are counted only after OpenRewards, and client and server must then agree.
        Assert.Equal(ruby + sale.m_iRewardRef, PlayerManager.GetInst().GetRuby());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
        Assert.Equal(1, sale.m_iNowBuyCnt);

        // paid again while the server can't be reached: the next start re-sends it, and it is booked into the post box
        string hosts = System.Environment.GetEnvironmentVariable("STUB_HOSTS");
        // The hosts variable is emptied only for this purchase and is put back before the
        // relaunch.
        System.Environment.SetEnvironmentVariable("STUB_HOSTS", "");
        lobby.OpenMarketPanel();
        UnityEngine.Purchasing.StandardPurchasingModule.TestPayNext();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        Game.RunUntil(() => false, 60);
        Game.Settle();
        System.Environment.SetEnvironmentVariable("STUB_HOSTS", hosts);
        // The server's count for the sale is still 1, so the second purchase never reached it.
        Assert.Equal(1, Game.Saved.OnceMarketSales.Single()["cnt"].GetValue<int>());
        lobby = Game.Relaunch();
        Assert.Equal(LanguageManager.GetInst().GetText("INAPP_FAIL_ITEM_STORAGE_GET"), Game.OkText(lobby));
        // After the relaunch the receipt has been resent: the server count and the client's buy
        // count are now both 2.
        Assert.Equal(2, Game.Saved.OnceMarketSales.Single()["cnt"].GetValue<int>());
        Assert.Equal(2, MarketManager.GetInst().GetMarketSaleData(sale.m_iId).m_iNowBuyCnt);
        lobby.m_pLobbyWebRequest.StorageGet();
        Game.Settle();
        lobby.m_pStorageListPanel.GetComponentsInChildren<LobbyScene_StorageContent>().Single(x => x.m_pStorageData.m_iStorageType == (int)StorageManager.Type.ItemBuyFail).OkBtn();
        Game.Settle();
        Game.OpenRewards(lobby);
        // With 50 rubies before the first purchase and m_iRewardRef 100, the player ends with 250:
        // one pack from the first purchase and one from the booked retry.
        Assert.Equal(ruby + 2 * sale.m_iRewardRef, PlayerManager.GetInst().GetRuby());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }

    [Fact]
    public void AWatchedLobbyAdBoxVideoGivesTheBoxRewardWithoutTheNoAdMessage()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Paid 2");
        // The server is asked for a new random ad box, which takes 420 frames to land in the
        // lobby.
        lobby.m_pLobbyWebRequest.LobbyRandomAdReNew();
        Game.Settle();
        Game.RunUntil(() => false, 420);   // the box lands
        // A video is made available before the OK press, so the no-ad message does not appear.
        IronSource.TestMakeAdAvailable();
        lobby.OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox);
        lobby.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OkBtn();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // Watching the video uses it up, and the server counts one lobby ad.
        Assert.False(IronSource.Agent.isRewardedVideoAvailable());
        Assert.Equal(1, Game.Saved["lobbyAdCnt"]);
        // The operator == is used instead of Assert.Null because a destroyed Unity object only
        // compares equal to null through Unity's overloaded operator.
        Assert.True(lobby.m_pLobbyRandomAdBoxObj == null);
        Assert.NotEmpty(RewardManager.GetInst().m_lParseRewardDataList);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }
}
