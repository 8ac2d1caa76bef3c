/*
 * Exercises the lobby's features end to end: the market, ads, post box, missions, guide, settings,
 * account mapping and the tutorial. Each test starts from Game's helpers, acts through panels or
 * by calling the lobby's web requests directly, and waits with Game.Settle. It then compares the
 * client managers with Game.Saved, the server's record of the player. Many tests change the
 * server's record and call Game.Relaunch so that the client loads the new state. Refusals are
 * checked twice: on the client, where no request is in flight, and on the server, where the pop-up
 * shows the request path, a newline and then the error text or code.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The lobby's other jobs: market, ads, rewards, missions, post box, settings and accounts.
public class LobbyTests
{
    /// <summary>
    /// The label of the OK/Cancel pop-up, or null while that pop-up is hidden.
    /// </summary>
    static string OkCancelText(LobbyScene_Controller l) => l.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf ? l.m_pFeedBackPanel.m_pOkCancelPanel.transform.Find("Label").GetComponent<UILabel>().text : null;
    /// <summary>
    /// Expected texts come from the loaded language table, so the assertions follow whatever
    /// language is active.
    /// </summary>
    static string T(string key) => LanguageManager.GetInst().GetText(key);
    /// <summary>
    /// The argument is passed as its ToString, e.g. T("MISSION_CHANGE", cost).
    /// </summary>
    static string T(string key, object a) => LanguageManager.GetInst().GetText(key, a.ToString());


    [Fact]
    public void NewPlayerIsOfferedTheTutorialAndDecliningIsKept()
    {
        // A brand new player's first OK/Cancel pop-up is the tutorial offer. Cancel is answered
        // with an OK pop-up and stored on the server as tutorialProcType 1, the same value a
        // skipped tutorial leaves.
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Tuto 1");
        Assert.Equal(T("TUTORIAL_FIRST"), OkCancelText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.CancelBtn();
        Game.Settle();
        Assert.Equal(T("TUTORIAL_FIRST_CANCEL"), Game.OkText(lobby));
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.Equal(1, Game.Saved["tutorialProcType"]);
    }

    [Fact]
    public void BuyingGoldWithRubiesPaysAndTheRewardBoxCreditsTheGold()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Buyer 1");
        int gold = PlayerManager.GetInst().GetGold(), ruby = PlayerManager.GetInst().GetRuby();
        // Buy type 2 is paid in ruby, and reward type 1 is gold. The price is parsed from the
        // sale's string price.
        MarketManager.MarketSaleData sale = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 2 && s.m_iRewardType == 1);
        lobby.OpenMarketPanel();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel(sale);
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyFeedBackOkBtn();
        Game.Settle();
        Assert.Null(lobby.m_pMarketPanel);
        // Ruby is taken as soon as the answer arrives. The gold only reaches the player once the
        // reward box is opened, so gold is checked after OpenRewards.
        Assert.Equal(ruby - int.Parse(sale.m_strPrice), PlayerManager.GetInst().GetRuby());
        Game.OpenRewards(lobby);
        Assert.Equal(gold + sale.m_iRewardRef, PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
        Assert.Equal(1, sale.m_iNowBuyCnt);
    }

    [Fact]
    public void BuyingAGachaWithGoldGivesItsRewards()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Buyer 2");
        int gold = PlayerManager.GetInst().GetGold();
        // Buy type 3 is paid in gold. Its rewards are parsed into RewardManager before the box
        // shows them.
        MarketManager.MarketSaleData sale = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 3);
        lobby.OpenMarketPanel();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        Game.Settle();
        Assert.Equal(gold - int.Parse(sale.m_strPrice), PlayerManager.GetInst().GetGold());
        Assert.NotEmpty(RewardManager.GetInst().m_lParseRewardDataList);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }

    [Fact]
    public void AnInAppPurchaseIsUnpaidAndShowsThePurchaseFailed()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Buyer 3");
        int ruby = PlayerManager.GetInst().GetRuby();
        // Buy type 1 is the in-app purchase. Here it ends in an error, with no ruby and no
        // once-only sale recorded on the server.
        MarketManager.MarketSaleData sale = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 1);
        lobby.OpenMarketPanel();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        // Frames run before Settle to give the purchase flow time to report its result.
        Game.RunUntil(() => false, 60);
        Game.Settle();
        // The error text takes an argument. Formatting it with "x" and keeping what comes before
        // the x gives the fixed prefix, so the check holds whatever reason is inserted.
        Assert.StartsWith(T("INAPP_BUY_ERROR", "x").Split('x')[0], Game.OkText(lobby) ?? "");
        Assert.Equal(ruby, PlayerManager.GetInst().GetRuby());
        Assert.Equal(ruby, Game.Saved["ruby"]);
        Assert.Empty(Game.Saved.OnceMarketSales);
    }

    [Fact]
    public void TheLobbyAdBoxFallsAndWithNoAdShowsTheNoAdMessageThenGivesTheBox()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Ads 1");
        // Renewing the ad box makes the server stamp lastLobbyRandomAdTs, and the client copies
        // the same value.
        lobby.m_pLobbyWebRequest.LobbyRandomAdReNew();
        Game.Settle();
        Assert.True(Game.Saved["lastLobbyRandomAdTs"] > 0);
        Assert.Equal(Game.Saved["lastLobbyRandomAdTs"], PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs);
        Assert.NotNull(lobby.m_pLobbyRandomAdBoxObj);
        Game.RunUntil(() => false, 420);   // the box lands
        var box = lobby.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>();
        // The box panel is opened as the random box, and its OK asks for an ad. With none
        // available, AD_LACK shows and lobbyAdCnt stays 0.
        lobby.OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox);
        box.OkBtn();
        Game.Settle();
        Assert.Equal(T("AD_LACK"), Game.OkText(lobby));
        Assert.Equal(0, Game.Saved["lobbyAdCnt"]);

        // OK on the message goes on as if the ad had been watched
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        Game.Settle();
        Assert.Equal(1, Game.Saved["lobbyAdCnt"]);
        // After that OK, the box panel closes, the box object is gone and its rewards wait for
        // OpenRewards.
        Assert.False(lobby.m_pBoxRewardInfoPanel.activeSelf);
        Assert.True(lobby.m_pLobbyRandomAdBoxObj == null);
        Assert.NotEmpty(RewardManager.GetInst().m_lParseRewardDataList);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }

    [Fact]
    public void TheDailyRewardOfTheFirstDayIsShownAndTakenFromThePostBox()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Post 1");
        // On the first day the daily reward panel opens by itself, with DAY1 checked and one post
        // waiting.
        Assert.True(lobby.m_pDailyRewardPanel.activeSelf);
        Transform today = lobby.m_pDailyRewardPanel.GetComponent<LobbyScene_DailyRewardPanel>().m_pDailyRewardGrid.transform.GetChild(0);
        Assert.Equal("DAY1", today.Find("Day").GetComponent<UILabel>().text);
        Assert.True(today.Find("Checker").gameObject.activeSelf);
        Assert.Equal(1, StorageManager.GetInst().m_iNowStorageCount);
        lobby.CloseDailyRewardPanel();

        // Fetching the post box opens its list. The one post is of type 4, and taking it needs
        // both its id and that type.
        lobby.m_pLobbyWebRequest.StorageGet();
        Game.Settle();
        Assert.True(lobby.m_pStorageListPanel.activeSelf);
        StorageManager.StorageData post = StorageManager.GetInst().m_lStorageDataList.Single();
        Assert.Equal(4, post.m_iStorageType);
        // Taking the post closes the list, removes the post on the server and brings the client's
        // post count to 0.
        lobby.m_pLobbyWebRequest.StorageReward(post.m_iId, post.m_iStorageType);
        Game.Settle();
        Assert.False(lobby.m_pStorageListPanel.activeSelf);
        Assert.Empty(Game.Saved.Posts);
        Assert.Equal(0, StorageManager.GetInst().m_iNowStorageCount);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved["ruby"], PlayerManager.GetInst().GetRuby());
    }

    [Fact]
    public void SettingsShowTheNicknameAndMappingRegistersAnIdAndPassword()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Setting 1");
        lobby.OpenSettingPanel();
        // The nickname line is MY_SHELTER_NICKNAME formatted with the nickname.
        Assert.Equal(T("MY_SHELTER_NICKNAME", "Setting 1"), lobby.m_pSettingPanel.transform.Find("MyNickName").GetComponent<UILabel>().text);
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().MappingRegistBtn();
        var reg = lobby.m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>();
        // A seven-letter id and two equal passwords pass the client's checks; the server stores
        // the id as MapId.
        reg.m_pIdInput.value = "tester1"; reg.m_pPw1Input.value = "pass11"; reg.m_pPw2Input.value = "pass11";
        reg.OkBtn();
        Game.Settle();
        Assert.Equal(T("MAPPING_REGIST_SUCCESS"), Game.OkText(lobby));
        Assert.Equal("tester1", Game.Saved.MapId);
    }

    [Fact]
    public void AnIdTooShortOrTakenIsNotMapped()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Setting 2");
        // A second player already holds the id taken1, so the server has a reason to refuse it.
        GameServer.Player other = GameServer.NewPlayer("Other 2", 0, "elsewhere");
        other.MapId = "taken1";
        GameServer.Players.Add(other);
        lobby.OpenMappingRegistPanel();
        var reg = lobby.m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>();
        // A three-letter id fails on the client: the error shows and no request is in flight.
        reg.m_pIdInput.value = "abc"; reg.m_pPw1Input.value = "pass11"; reg.m_pPw2Input.value = "pass11";
        reg.OkBtn();
        Assert.Equal(T("MAPPING_REGIST_ERROR"), Game.OkText(lobby));
        Assert.False(WebServer.Instance.GetIsRequesting());

        // A valid but taken id passes the client and is refused by the server. MapId stays null.
        reg.m_pIdInput.value = "taken1"; reg.m_pPw1Input.value = "pass11"; reg.m_pPw2Input.value = "pass11";
        reg.OkBtn();
        Game.Settle();
        Assert.Equal("user/setIdPw\n" + T("USER_MAPPING_SET_ID_PW_1"), Game.OkText(lobby));
        Assert.Null(Game.Saved.MapId);
    }

    [Fact]
    public void DropOutRemovesThePlayerAndGoesBackToLogin()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Drop 1");
        lobby.OpenSettingPanel();
        // Drop-out goes through an OK/Cancel confirmation. The server then keeps no player, and
        // the game returns to the login scene.
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().DropOutBtn();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LoginScene"), 2000));
        Assert.Empty(GameServer.Players);
    }

    /// <summary>
    /// Opens the mission panel on its mission tab and returns the row for the given mission id.
    /// First throws if no row carries that id.
    /// </summary>
    static LobbyScene_MissionContent MissionRow(LobbyScene_Controller lobby, int id)
    {
        LobbyScene_MissionPanel panel = lobby.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>();
        panel.m_pMissionGrid.transform.GetChild(PlayerManager.GetInst().m_pMissionList.Count - 1);   // the rows the editor drew, one a mission: a placeholder grid makes them on look-up
        lobby.OpenMissionPanel(true);
        panel.MissionUpdate();   // the mission tab, turned on
        return Enumerable.Range(0, panel.m_pMissionGrid.transform.childCount).Select(i => panel.m_pMissionGrid.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>()).First(c => c.m_pMissionData.m_iId == id);
    }

    [Fact]
    public void MissionProgressIsSentAndTheCompletedMissionPaysItsReward()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Mission 2");
        // A gold-production mission, advanced by exactly its target count so that it is complete.
        MissionManager.MissionData m = PlayerManager.GetInst().m_pMissionList.First(x => x.m_eMissionType == MissionManager.MissionType.ProductionGold);
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ProductionGold, 0, m.m_iMissionRef);
        // The game sends the progress without being asked, so the test waits up to 300 frames for
        // the server's record to reach the target.
        Assert.True(Game.RunUntil(() => Game.Saved.Missions.Any(x => x.I("missionId") == m.m_iId && x.I("cnt") == m.m_iMissionRef), 300));
        int gold = Game.Saved["gold"];
        LobbyScene_MissionContent row = MissionRow(lobby, m.m_iId);
        Assert.True(row.transform.Find("CompleteBtn").gameObject.activeSelf);
        // Completing the mission adds its reward to the server's gold and counts one clear. The
        // server drops that mission, and its list still matches the client's mission list.
        row.OnClickComplete();
        Game.Settle();
        Assert.Equal(gold + m.m_iRewardRef, Game.Saved["gold"]);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(1, PlayerManager.GetInst().m_iMissionClearCnt);
        Assert.DoesNotContain(Game.Saved.Missions, x => x.I("missionId") == m.m_iId);
        Assert.Equal(PlayerManager.GetInst().m_pMissionList.Select(x => x.m_iId).OrderBy(x => x), Game.Saved.Missions.Select(x => x.I("missionId")).OrderBy(x => x));
    }

    [Fact]
    public void AMissionChangeIsFreeOnceADayThenCostsRubiesAndNeedsThem()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Mission 3");
        // The day's first change is offered free (MISSION_CHANGE_FREE), and the replaced mission
        // leaves both lists.
        MissionManager.MissionData first = PlayerManager.GetInst().m_pMissionList[0];
        MissionRow(lobby, first.m_iId).ChangeMission();
        Assert.Equal(T("MISSION_CHANGE_FREE"), OkCancelText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.DoesNotContain(PlayerManager.GetInst().m_pMissionList, x => x.m_iId == first.m_iId);
        Assert.Equal(PlayerManager.GetInst().m_pMissionList.Select(x => x.m_iId).OrderBy(x => x), Game.Saved.Missions.Select(x => x.I("missionId")).OrderBy(x => x));
        // The cost of a paid change comes from the MISSION_CHANGE_RUBY constant. With ruby r and
        // cost c, both sides must end at r - c.
        int ruby = PlayerManager.GetInst().GetRuby(), cost = int.Parse(GlobalManager.GetInst().GetConstValue("MISSION_CHANGE_RUBY"));
        MissionManager.MissionData m = PlayerManager.GetInst().m_pMissionList[1];
        MissionRow(lobby, m.m_iId).ChangeMission();
        Assert.Equal(T("MISSION_CHANGE", cost), OkCancelText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(ruby - cost, Game.Saved["ruby"]);
        Assert.Equal(ruby - cost, PlayerManager.GetInst().GetRuby());
        Assert.DoesNotContain(Game.Saved.Missions, x => x.I("missionId") == m.m_iId);

        // a second free change the same day is refused and nothing changes
        var before = Game.Saved.Missions.Select(x => x.I("missionId")).ToList();
        lobby.m_pLobbyWebRequest.MissionChange(before[0], 3, true);
        Game.Settle();
        Assert.Equal(before, Game.Saved.Missions.Select(x => x.I("missionId")));
        Assert.Equal(ruby - cost, Game.Saved["ruby"]);

        // One ruby short of the cost, so the client refuses with LACK_RUBY without asking the
        // server.
        PlayerManager.GetInst().SetRuby(cost - 1);
        MissionRow(lobby, before[0]).ChangeMission();
        Assert.Equal(T("LACK_RUBY"), Game.OkText(lobby));
    }

    [Fact]
    public void MarkedPostsAreRemovedAndAnUnknownPostCannotBeTaken()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Post 2");
        // Post id 999 is not one the player has, so the server refuses and its single post stays.
        lobby.m_pLobbyWebRequest.StorageReward(999, 1);
        Game.Settle();
        Assert.Equal(T("POST_REWARD_ERROR_1"), Game.OkText(lobby));
        Assert.Single(Game.Saved.Posts);

        lobby.m_pLobbyWebRequest.StorageGet();
        Game.Settle();
        // A post is marked for deletion, and closing the panel sends the deletion. Afterwards the
        // mark list is empty, no post remains and the count is 0.
        StorageManager.GetInst().m_lDeleteStorageIdList.Add(StorageManager.GetInst().m_lStorageDataList[0].m_iId);
        lobby.m_pStorageListPanel.GetComponent<LobbyScene_StoragePanel>().ClosePanel();
        Game.Settle();
        Assert.False(lobby.m_pStorageListPanel.activeSelf);
        Assert.Empty(Game.Saved.Posts);
        Assert.Empty(StorageManager.GetInst().m_lDeleteStorageIdList);
        Assert.Equal(0, StorageManager.GetInst().m_iNowStorageCount);
    }

    [Fact]
    public void MarketRefusalsLeaveGoodsAlone()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Buyer 4");
        MarketManager.MarketSaleData gacha = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 3);
        // One gold short of the gacha price, so it is refused on the client with no request sent.
        PlayerManager.GetInst().SetGold(int.Parse(gacha.m_strPrice) - 1);
        lobby.OpenMarketPanel();
        lobby.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(gacha);
        Assert.Equal(T("LACK_GOLD"), Game.OkText(lobby));
        Assert.False(WebServer.Instance.GetIsRequesting());

        // the server refuses a ruby sale the player can't pay
        MarketManager.MarketSaleData gold = MarketManager.GetInst().m_lMarketSaleDataList.First(s => s.m_iBuyType == 2);
        // Only the server's ruby is set one short, so the direct request reaches the server and is
        // refused there. Gold and once-only sales stay as they were.
        Game.Saved["ruby"] = int.Parse(gold.m_strPrice) - 1;
        int serverGold = Game.Saved["gold"];
        lobby.m_pLobbyWebRequest.MarketBuy(gold.m_iId, 0);
        Game.Settle();
        Assert.Equal(T("MARKET_BUY_ERROR_1"), Game.OkText(lobby));
        Assert.Equal(serverGold, Game.Saved["gold"]);
        Assert.Empty(Game.Saved.OnceMarketSales);
    }

    [Fact]
    public void AnAdForAnExplorePickIsMissingAndTheBuffIsGivenAfterOk()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Ads 3");
        var data = new System.Net.Json.JsonObjectCollection();
        data.Add(new System.Net.Json.JsonNumericValue("id", 1));
        // Asks for a video ad for the explore pick with id 1. With no ad, AD_ERROR shows, and its
        // OK still grants the prepare buff: one on the server under key "1" and one on the client.
        AdManager.Instance.PlayAd(AdManager.State.VideoPrepare, data);
        Assert.Equal(T("AD_ERROR"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        Game.Settle();
        Assert.Equal(1, Game.Saved.U["prepareBuffCntPerId"]["1"].GetValue<int>());
        Assert.Equal(1, BuffManager.GetInst().GetPrepareBuffData(1).m_iCount);

        // Pick id 99 is refused; the pop-up shows the request path, a newline and 1.
        lobby.m_pLobbyWebRequest.AdRewardPrepareBuff(99);
        Game.Settle();
        Assert.Equal("lobby/rewardAdPick\n1", Game.OkText(lobby));
    }

    [Fact]
    public void BanishPointsBuyACitizenOnlyWhenThereAreEnough()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Banish 1");
        // need is the GACHA_BANISH_POINT constant. A new player has fewer points than that, so the
        // first request is refused and no character is added.
        int chars = Game.Saved.Chars.Count, need = int.Parse(GlobalManager.GetInst().GetConstValue("GACHA_BANISH_POINT"));
        lobby.m_pLobbyWebRequest.BanishPointGacha();
        Game.Settle();
        Assert.Equal("lobby/rewardBanish\n1", Game.OkText(lobby));
        Assert.Equal(chars, Game.Saved.Chars.Count);

        // With need + 5 points on the server and a relaunch to load them, the gacha spends need,
        // leaves 5 on both sides and adds exactly one character as the only reward.
        Game.Saved["banishPoint"] = need + 5;
        lobby = Game.Relaunch();
        Assert.Equal(need + 5, PlayerManager.GetInst().GetBanishPoint());
        lobby.m_pLobbyWebRequest.BanishPointGacha();
        Game.Settle();
        Assert.Equal(5, Game.Saved["banishPoint"]);
        Assert.Equal(5, PlayerManager.GetInst().GetBanishPoint());
        Assert.Equal(chars + 1, Game.Saved.Chars.Count);
        Assert.Equal(RewardManager.Type.Character, RewardManager.GetInst().m_lParseRewardDataList.Single().m_eType);
        Game.OpenRewards(lobby);
    }

    [Fact]
    public void AChallengeRewardNeedsTheStarsAndIsTakenOnce()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Challenge 1");
        // The first challenge reward of the first thema. Without stars it is refused and gold
        // stays the same.
        MapManager.ThemaData thema = MapManager.GetInst().m_lThemaDataList[0];
        int reward = thema.m_lChallengeRewardData[0].m_iId, gold = Game.Saved["gold"];
        lobby.m_pLobbyWebRequest.ChallengeRewardGet(thema.m_iId, reward);
        Game.Settle();
        Assert.Equal("lobby/rewardChallenge\n1", Game.OkText(lobby));
        Assert.Equal(gold, Game.Saved["gold"]);

        // One saved map of that thema is raised to 3 stars. The map's thema is found by looking up
        // its mapId in the maps table.
        Game.Saved.Maps.First(m => GameServer.Tables.Row("maps", "id", m.I("mapId")).Int("themaId") == thema.m_iId)["star"] = 3;
        lobby = Game.Relaunch();
        lobby.OpenMapSelectPanel();
        lobby.m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().OpenChallengeRewardPanel(thema.m_iId);
        lobby.m_pLobbyWebRequest.ChallengeRewardGet(thema.m_iId, reward);
        Game.Settle();
        Assert.True(MapManager.GetInst().m_lThemaDataList[0].m_lChallengeRewardData[0].m_isGet);
        Game.OpenRewards(lobby);
        Assert.True(Game.Saved["gold"] > gold);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());

        // A second claim of the same reward is refused with the same message.
        lobby.m_pLobbyWebRequest.ChallengeRewardGet(thema.m_iId, reward);
        Game.Settle();
        Assert.Equal("lobby/rewardChallenge\n1", Game.OkText(lobby));
    }

    [Fact]
    public void ACitizensRandomEventPaysGold()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Event 1");
        // The first saved citizen. Asking for its event while it is not in a production room pays
        // nothing.
        int srl = Game.Saved.Chars[0].I("srl"), gold = Game.Saved["gold"];
        lobby.m_pLobbyWebRequest.RandomEvent(srl);            // the lobby gives no event outside a production room
        Game.Settle();
        Assert.Equal(gold, Game.Saved["gold"]);

        // The gold room is opened and the citizen put to work in it on the server. The relaunch
        // then gives the lobby a unit for that citizen.
        ShelterTests.OpenUpTo(Game.Saved, ShelterTests.Gold);
        ShelterTests.Working(Game.Saved.Char(srl), ShelterTests.Gold, 1, 10);
        lobby = Game.Relaunch();
        LobbyScene_CharacterUnit unit = lobby.m_lCharacterUnitList.Single(u => u.m_pCharacterOwn.m_iId == srl);
        // The unit's event flag and the lobby's selected character are set directly before the
        // request is sent.
        unit.m_isRandomEvent = true;
        lobby.m_pSelectCharacter = unit.m_pCharacterOwn;
        lobby.m_pLobbyWebRequest.RandomEvent(srl);
        Game.Settle();
        Assert.Equal(gold + RoomManager.GetInst().GetProductionAmount(RoomManager.GetInst().GetRoomFloorData(ShelterTests.Gold)), Game.Saved["gold"]);   // what the room makes with it
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.False(unit.m_isRandomEvent);
        // The unit's text shows the gain as "+", the amount and "N"; for example, a gain of 40
        // reads "+40N".
        Assert.Equal("+" + (Game.Saved["gold"] - gold) + "N", unit.m_pTextMesh.GetComponent<TextMesh>().text);
    }

    [Fact]
    public void AClearedGuideStepPaysItsRewardAndTheNextStepBegins()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Guide 1");
        // Before the step has been cleared, the guide reward is refused.
        lobby.m_pLobbyWebRequest.GetGuideMissionReward(1);
        Game.Settle();
        Assert.Equal("lobby/rewardTutorial\n1", Game.OkText(lobby));

        // Setting tutorialReward to 1 on the server and relaunching is what makes step 1's reward
        // button show below.
        Game.Saved["tutorialReward"] = 1;
        lobby = Game.Relaunch();
        GuideManager.GuideStepData step = GuideManager.GetInst().GetGuideStepData(1);
        int gold = Game.Saved["gold"];
        lobby.OpenMissionPanel(false);
        lobby.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().GuideUpdate();   // the guide tab, turned on
        LobbyScene_GuideMissionContent row = lobby.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().m_pGuideMissionGrid.transform.GetChild(0).GetComponent<LobbyScene_GuideMissionContent>();
        Assert.True(row.transform.Find("RewardBtn").gameObject.activeSelf);
        // Taking the reward moves the guide to step 2, which is not yet clear, and adds the step's
        // reward value to the server's gold.
        row.GetReward();
        Game.Settle();
        Assert.Equal(2, PlayerManager.GetInst().m_iGuideStep);
        Assert.False(PlayerManager.GetInst().m_isGuideClear);
        Assert.Equal(gold + step.m_iRewardValue, Game.Saved["gold"]);
        Game.OpenRewards(lobby);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
    }

    [Fact]
    public void ItemsBurnIntoFuel()
    {
        Game.LobbyAfterTutorialOffer("Fuel 1");
        // The items are added on the server after the first lobby, and the relaunch loads them
        // into the client.
        Game.Saved.AddItem(0, 101, 3);
        LobbyScene_Controller lobby = Game.Relaunch();
        int fuel = Game.Saved["fuel"];
        // Burning all three of item 101 raises fuel by an amount the test does not fix. Both sides
        // must agree on it, and no item is left.
        lobby.m_pLobbyWebRequest.FuelItmes(new Dictionary<int, int> { { 101, 3 } });
        Game.Settle();
        Assert.True(Game.Saved["fuel"] > fuel);
        Assert.Equal(Game.Saved["fuel"], PlayerManager.GetInst().GetFuel());
        Assert.Equal(0, Game.Saved.Count(0, 101));
        Assert.Equal(0, InventoryManager.GetInst().GetNowItemCount());
    }

    [Fact]
    public void APromoCodeIsTakenOnce()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Promo 1");
        lobby.OpenSettingPanel();
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().PromoBtn();
        // The code is typed into the input. PromoCodeOk sends it and closes the input on success;
        // sending the same code again is refused with PROMO_ERROR_1.
        lobby.m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value = "FRIEND-77";
        lobby.PromoCodeOk();
        Game.Settle();
        Assert.Equal(T("CHEMI_PROMO_COMPLETE"), Game.OkText(lobby));
        Assert.False(lobby.m_pPromoCodeInputPanel.activeSelf);
        lobby.m_pLobbyWebRequest.PromoWithChemi("FRIEND-77");
        Game.Settle();
        Assert.Equal(T("PROMO_ERROR_1"), Game.OkText(lobby));
    }

    [Fact]
    public void TheCountryFlagIsChosenAndKept()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Flag 1");
        lobby.OpenSettingPanel();
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().NationBtn();
        Assert.True(lobby.m_pNationSelectPanel.activeSelf);
        // Child 42 of the flag grid gives country code 42 on both sides, and the current-flag
        // sprite is named after that code.
        lobby.m_pNationSelectPanel.GetComponent<LobbyScene_FlagSelectPanel>().m_pFlagGrid.transform.GetChild(42).GetComponent<LobbyScene_FlagContent>().OnClick();
        Game.Settle();
        Assert.Equal(42, Game.Saved["countryCode"]);
        Assert.Equal(42, PlayerManager.GetInst().m_iNationCode);
        Assert.Equal("42", lobby.m_pNationSelectPanel.transform.Find("NowNation").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void TheLanguageButtonReloadsTheLobbyInThatLanguage()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Lang 1");
        lobby.OpenSettingPanel();
        // The nickname line in English, read before the switch.
        Assert.Equal("Lang 1's shelter", lobby.m_pSettingPanel.transform.Find("MyNickName").GetComponent<UILabel>().text);
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().LanguageBtn();
        Assert.True(lobby.m_pLanguagePanel.activeSelf);
        // German reloads the lobby. The test waits for a new controller, then runs 120 frames
        // before reading its settings.
        lobby.m_pLanguagePanel.GetComponent<LobbyScene_LanguagePanel>().GermanBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 2000));
        lobby = Game.Controller<LobbyScene_Controller>();
        Game.RunUntil(() => false, 120);
        Assert.Equal("German", LanguageManager.GetInst().GetBaseLanguage());
        lobby.OpenSettingPanel();
        Assert.Equal("Deutsch", lobby.m_pSettingPanel.transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text);
        Assert.Equal("Bunker von Lang 1", lobby.m_pSettingPanel.transform.Find("MyNickName").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TheTutorialStartsAndSkippingItIsKept()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Tuto 2");
        // Accepting the offer turns the tutorial on at once.
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Assert.True(TutorialManager.Instance.isEnable);
        // the lobby again, with the tutorial's own shelter; after a pause its first page opens
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 600));
        lobby = Game.Controller<LobbyScene_Controller>();
        Assert.True(Game.RunUntil(() => lobby.m_pTutorialPanel.activeSelf, 30));
        Tutorial_PagePanel page = null;
        Transform pages = GameObject.Find("TutorialPanel").transform;
        Assert.True(Game.RunUntil(() => (page = Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i)).FirstOrDefault(c => c.name.StartsWith("TutorialBack_1"))?.GetComponent<Tutorial_PagePanel>()) != null, 300));
        // The first page is at step 150 with skip hidden. NextContent moves it to step 200, where
        // skip appears.
        Assert.Equal("1 / 1", page.m_pContentNum.text);
        Assert.Equal(150, TutorialManager.Instance.GetNowStep());
        Assert.False(lobby.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.activeSelf);
        page.NextContent();
        Assert.Equal(200, TutorialManager.Instance.GetNowStep());
        Assert.True(lobby.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.activeSelf);
        // Skipping turns the tutorial off and stores tutorialProcType 1, as a decline does. The
        // lobby then reloads with the server's gold and characters.
        lobby.TutorialSkip();
        Assert.True(Game.RunUntil(() => !TutorialManager.Instance.isEnable, 600));
        Assert.Equal(1, Game.Saved["tutorialProcType"]);
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 2000));
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(Game.Saved.Chars.Count, PlayerManager.GetInst().m_lCharacterList.Count);
    }

    [Fact]
    public void GoogleMappingNeedsASignInThenLinksThisAccount()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Google 1");
        lobby.OpenSettingPanel();
        // With no social user id set, the Google sign-in fails and GOOGLE_LOGIN_FAIL shows.
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().MappingBtn();
        Game.RunUntil(() => false, 10);
        Assert.Equal(T("GOOGLE_LOGIN_FAIL"), Game.OkText(lobby));

        // Sets the user id the next sign-in reports. The finally block clears it and signs out, so
        // later tests start signed out.
        System.Environment.SetEnvironmentVariable("STUB_SOCIAL_USER_ID", "g-777");
        try
        {
            lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
            lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().MappingBtn();
            Game.Settle();
            Assert.Equal(T("MAPPING_START"), OkCancelText(lobby));
            lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
            Game.Settle();
            Assert.Equal(T("MAPPING_SUCCESS"), Game.OkText(lobby));
            // channelType and channelRefId are stored on the server, and the client's channel type
            // follows.
            Assert.Equal((int)CHANNEL_TYPE.GOOGLE_PLAY, Game.Saved["channelType"]);
            Assert.Equal("g-777", Game.Saved.U["channelRefId"].ToString());
            Assert.Equal((int)CHANNEL_TYPE.GOOGLE_PLAY, PlayerManager.GetInst().ChannelType);

            // a Google account already linked to another player: its name is shown, and OK links it here instead
            GameServer.Player other = GameServer.NewPlayer("Google 2", (int)CHANNEL_TYPE.GOOGLE_PLAY, "g-888");
            GameServer.Players.Add(other);
            // Signing out makes the next MappingBtn sign in again, this time with the other id.
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            System.Environment.SetEnvironmentVariable("STUB_SOCIAL_USER_ID", "g-888");
            lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
            lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().MappingBtn();
            Game.Settle();
            Assert.Equal(T("MAPPING_ALLREADY", "Google 2"), OkCancelText(lobby));
            lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
            Game.Settle();
            Assert.Equal("g-888", Game.Saved.U["channelRefId"].ToString());
            // The other player's channelRefId is emptied, so the Google id ends up on this player
            // alone.
            Assert.Equal("", other.U["channelRefId"].ToString());
        }
        finally { System.Environment.SetEnvironmentVariable("STUB_SOCIAL_USER_ID", null); GooglePlayGames.PlayGamesPlatform.Instance.SignOut(); }
    }

    [Fact]
    public void AnotherDeviceOpensTheMappedAccountWithItsIdAndPassword()
    {
        LobbyScene_Controller lobby = Game.LobbyAfterTutorialOffer("Other 1");
        // an account mapped to an id and password on another device
        GameServer.Player mapped = GameServer.NewPlayer("Mapped 1", 0, "elsewhere");
        mapped.MapId = "mapped1"; mapped.MapPw = "pass11";
        GameServer.Players.Add(mapped);
        lobby.OpenSettingPanel();
        lobby.m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().MappingLoginBtn();
        var login = lobby.m_pMappingLoginPanel.GetComponent<LobbyScene_MappingLoginPanel>();
        // A wrong password is refused by the server with the request path and its message.
        login.m_pIdInput.value = "mapped1"; login.m_pPwInput.value = "wrong1";
        login.OkBtn();
        Game.Settle();
        Assert.Equal("user/findAccount\n" + T("USER_MAPPING_GET_ACCOUNT_1"), Game.OkText(lobby));

        login.m_pIdInput.value = "mapped1"; login.m_pPwInput.value = "pass11";
        login.OkBtn();
        Game.Settle();
        Assert.Equal(T("MAPPING_GET_SUCCESS", "Mapped 1"), OkCancelText(lobby));
        // Accepting switches accounts. The login is tapped again with no nickname, and the new
        // lobby holds the mapped player's name and character count.
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.True(Game.RunUntil(() => { Player.LoginTaps(null); return Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby; }));
        Assert.Equal("Mapped 1", PlayerManager.GetInst().GetNickName());
        Assert.Equal(mapped.Chars.Count, PlayerManager.GetInst().m_lCharacterList.Count);
    }
}
