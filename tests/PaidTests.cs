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
        MarketManager.MarketSaleData sale = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 1 && s.m_iRewardType == 2);
        lobby.OpenMarketPanel();
        UnityEngine.Purchasing.StandardPurchasingModule.TestPayNext();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        Game.RunUntil(() => false, 60);
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.Null(lobby.m_pMarketPanel);
        Assert.Equal(1, Game.Saved.OnceMarketSales.Single()["cnt"].GetValue<int>());
        Game.OpenRewards(lobby);
        Assert.Equal(ruby + sale.m_iRewardRef, PlayerManager.GetInst().GetRuby());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
        Assert.Equal(1, sale.m_iNowBuyCnt);
    }

    [Fact]
    public void AWatchedLobbyAdBoxVideoGivesTheBoxRewardWithoutTheNoAdMessage()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Paid 2");
        lobby.m_pLobbyWebRequest.LobbyRandomAdReNew();
        Game.Settle();
        Game.RunUntil(() => false, 420);   // the box lands
        IronSource.TestMakeAdAvailable();
        lobby.OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox);
        lobby.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OkBtn();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.False(IronSource.Agent.isRewardedVideoAvailable());
        Assert.Equal(1, Game.Saved["lobbyAdCnt"]);
        Assert.True(lobby.m_pLobbyRandomAdBoxObj == null);
        Assert.NotEmpty(RewardManager.GetInst().m_lParseRewardDataList);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }
}
