/*
 * Tests for PvP raids, the weekly and total rankings, invasions of occupation areas, the ending
 * and raid reports in the post box, all run frame by frame through the Game helper. Most tests
 * change the server record in Game.Saved or GameServer.Players and then call Game.Relaunch so that
 * the client loads the changed state. PlayerWithPvP unlocks the invasion map so that PvP and
 * occupation are open. Attack runs a whole raid through to the server's result. FightInvasion and
 * OpenFirstArea do the same for an invasion and for the area map's first entry.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PvpTests
{
    /// <summary>
    /// Reads the text of the UILabel on the child at the given path under a panel.
    /// </summary>
    static string Text(GameObject panel, string path) => panel.transform.Find(path).GetComponent<UILabel>().text;
    /// <summary>
    /// Without an argument the key's text is returned as it is; with one, the argument is passed to
    /// GetText with the key.
    /// </summary>
    static string Lang(string key, string arg = null) => arg == null ? LanguageManager.GetInst().GetText(key) : LanguageManager.GetInst().GetText(key, arg);

    // a player who has opened the invasion map (INVASION_UNLOCK_MAP_ID), which opens PvP and occupation
    static LobbyScene_Controller PlayerWithPvP(string nick)
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby(nick);
        lobby.m_pLobbyWebRequest.UnlockMap(int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID")));
        Game.Settle();
        // Unlocking the map must turn on the client's PvP match flag.
        Assert.True(PlayerManager.GetInst().m_isPvPMatch);
        return lobby;
    }

    // search, pick every citizen in the PvP list, attack, and run the battle until the server has its end
    static void Attack(LobbyScene_PvPControl pvp)
    {
        LobbyScene_Controller lobby = pvp.m_pLobbyScene;
        pvp.SearchingPvP();
        Assert.True(Game.RunUntil(() => pvp.m_pPvPTargetPanel.activeSelf, 600));
        pvp.PvPTargetAttack();
        // Every citizen cell in the list is clicked through NGUI's OnClick message so that all of
        // them join the raid.
        foreach (var cell in lobby.m_pCitizenListPanel.GetComponentsInChildren<LobbyScene_CitizenListContent>()) cell.SendMessage("OnClick");
        pvp.PvPGoToTarget();
        // A LobbyScene controller that differs from the old one shows that the lobby was reloaded,
        // here in the attacker's view.
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 600));
        Assert.Equal(SceneTransManager.ViewPoint.eAttackerView, SceneTransManager.GetInst().GetLobbyViewPoint());
        // The raid counts as over once the server's win and lose counts add up to 1, so this only
        // works for a player with no earlier battles.
        Assert.True(Game.RunUntil(() => Game.Saved["pvpWinCnt"] + Game.Saved["pvpLoseCnt"] == 1, 20000));
        Game.Settle();
    }

    [Fact]
    public void PvPPanelShowsTheWeeklyRankingFromTheServer()
    {
        LobbyScene_PvPControl pvp = PlayerWithPvP("Ranker").m_pLobbyPvP;
        pvp.OpenPvPPanel();
        // The panel is read only after both the rank data and the open panel are there, which can
        // take up to 600 frames.
        Assert.True(Game.RunUntil(() => PvPManager.GetInst().m_pNowSeasonMyRank != null && pvp.m_pPvPPanel.activeSelf, 600));
        Assert.True(PvPManager.GetInst().m_iNowSeasonEndTs > SubUtill.GetServerTime());
        // The new player is the only ranked player, so the top-five list has one entry.
        Assert.Equal("Ranker", PvPManager.GetInst().m_lNowSeasonTop5RankList.Single().m_strName);
        Assert.Equal("1", Text(pvp.m_pPvPPanel, "MyRankInfo/Rank"));
        Assert.Equal("Ranker", Text(pvp.m_pPvPPanel, "MyRankInfo/Name"));
        Assert.Equal("0", Text(pvp.m_pPvPPanel, "MyRankInfo/BattlePoint"));
        Assert.Equal(Lang("RANK") + " : 1", Text(pvp.m_pPvPPanel, "NowReward/Rank"));
        Assert.Equal("300", Text(pvp.m_pPvPPanel, "SearchBtn/Gold"));   // PVP_MATCHING_BASE_PRICE a citizen, 3 citizens
    }

    [Fact]
    public void StrongCitizensBreakTheMatchedGateAndWinGoldAndBattlePoints()
    {
        LobbyScene_Controller lobby = PlayerWithPvP("Raider");
        // Only the citizens already saved get strength 10; the citizen added on the next line
        // keeps its own stats.
        foreach (var c in Game.Saved.Chars) c["str"] = 10;
        Game.Saved.Chars.Add(GameServer.NewCitizen(1));          // waiting outside: no part of the fee
        // Relaunching makes the client load the changed server record.
        lobby = Game.Relaunch();
        LobbyScene_PvPControl pvp = lobby.m_pLobbyPvP;
        int gold = PlayerManager.GetInst().GetGold();

        Attack(pvp);
        Assert.True(PvPManager.GetInst().m_isWin);
        Assert.Equal(1, Game.Saved["pvpWinCnt"]);
        Assert.Equal(10, Game.Saved["bp"]);
        Assert.Equal(10, PlayerManager.GetInst().m_iPvPBP);
        int reward = PvPManager.GetInst().m_isRewardGold;
        // The expected reward is worked out from the player's own gold after the 300 fee, using
        // integer division: 1300 gold gives (1300 - 300) / 10 = 100, and the server then holds
        // 1000 + 100.
        Assert.Equal((gold - 300) / 10, reward);                 // a tenth of the matched shelter's gold
        Assert.Equal(gold - 300 + reward, Game.Saved["gold"]);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());

        // the banner, then the reward panel; its button takes the player home with the raiders back outside
        pvp = Game.Controller<LobbyScene_Controller>().m_pLobbyPvP;
        Assert.True(Game.RunUntil(() => pvp.m_pPvPResultPanel.activeSelf, 600));
        Assert.Equal(Lang("PVP_WIN_REWARD"), Text(pvp.m_pPvPResultPanel, "Title"));
        Assert.Equal(Lang("PVP_GOLD_REWARD", reward.ToString()), Text(pvp.m_pPvPResultPanel, "Body"));
        pvp.OkPvPResultBtn();
        Assert.True(Game.RunUntil(() => SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView && Game.InScene("LobbyScene"), 600));
        // Three citizens come back to the wait list, and every saved citizen, including the extra
        // one, ends with shelter floor 0.
        Assert.Equal(3, PlayerManager.GetInst().m_lExploreWaitList.Count);
        Assert.All(Game.Saved.Chars, c => Assert.Equal(0, c.I("shelterFloorId")));
    }

    [Fact]
    public void WeakCitizensLoseWithoutRewardAndComeStraightHome()
    {
        PlayerWithPvP("Loser");
        foreach (var c in Game.Saved.Chars)
        {
            // Every stat is set to 1 and every item is removed so that the raid is lost.
            foreach (var k in new[] { "con", "dex", "str", "luck" }) c[k] = 1;
            foreach (var k in new[] { "itemMaskId", "itemSuitId", "itemBotId" }) c[k] = 0;
            GameServer.Refill(c);
        }
        LobbyScene_PvPControl pvp = Game.Relaunch().m_pLobbyPvP;
        int gold = PlayerManager.GetInst().GetGold();
        Attack(pvp);
        Assert.False(PvPManager.GetInst().m_isWin);
        Assert.Equal(1, Game.Saved["pvpLoseCnt"]);
        Assert.Equal(0, Game.Saved["bp"]);                     // battle points never go below zero
        // Losing costs only the 300 search fee.
        Assert.Equal(gold - 300, Game.Saved["gold"]);
        Assert.True(Game.RunUntil(() => SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView && Game.InScene("LobbyScene"), 600));
        // After a loss the lobby returns to the player's view without a result panel.
        Assert.False(Game.Controller<LobbyScene_Controller>().m_pLobbyPvP.m_pPvPResultPanel.activeSelf);
        Assert.Equal(1, PlayerManager.GetInst().m_iPvPLose);
        // the citizens come back hurt but alive, as the client reported them
        Assert.All(Game.Saved.Chars, c => Assert.Equal(1, c.I("hp")));
    }

    [Fact]
    public void PvPRefusesWhenLockedPoorOrWithoutCitizensAndTheServerRefusesASearchThePlayerCannotPay()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Novice");
        LobbyScene_PvPControl pvp = lobby.m_pLobbyPvP;
        pvp.OpenPvPPanel();
        // A player without the invasion map gets a warning that names that map, and the PvP panel
        // stays closed.
        Assert.False(pvp.m_pPvPPanel.activeSelf);
        Assert.Equal(Lang("PVP_UNLOCK_WARNING", Lang("MAP_101")), lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);

        PlayerWithPvP("Pauper");
        // 299 gold is one below the 300 search price.
        Game.Saved["gold"] = 299;
        lobby = Game.Relaunch();
        pvp = lobby.m_pLobbyPvP;
        pvp.SearchingPvP();
        Game.RunUntil(() => false, 120);
        Assert.False(pvp.m_pPvPTargetPanel.activeSelf);
        Assert.Equal(Lang("LACK_GOLD"), lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);
        // The client refuses before any request is sent, so the server keeps no PvP record.
        Assert.Null(Game.Saved.Pvp);

        // Going to the target with no citizen picked gives its own message.
        pvp.PvPGoToTarget();
        Assert.Equal(Lang("PVP_BATTLE_NOT_SELECT_CHAR"), lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);

        // The search request is sent straight to the server, without the client's gold check.
        lobby.m_pLobbyWebRequest.PvPMatching();                     // the server refuses the search too, and nothing is spent
        Game.Settle();
        // The refusal message is the error text followed by the request path on a new line.
        Assert.Equal(Lang("WEB_SERVER_ERROR_101") + "\npvp/match", Game.OkText(lobby));
        Assert.Equal(299, Game.Saved["gold"]);
        Assert.Null(Game.Saved.Pvp);
    }

    // the invasion is fought out: run frames until the result shows, then the player presses its button
    static InvasionScene_Controller FightInvasion()
    {
        Assert.True(Game.RunUntil(() => Game.InScene("InvasionScene"), 600));
        InvasionScene_Controller invasion = Game.Controller<InvasionScene_Controller>();
        // The wait ends when the result sprite's name begins with lobby_pvp_result; callers then
        // check whether it is the win or the lose sprite.
        Assert.True(Game.RunUntil(() => invasion.m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName.StartsWith("lobby_pvp_result"), 20000));
        return invasion;
    }

    // the area map, a tap on the first area: its information panel
    static LobbyScene_OccupationInfoPanel OpenFirstArea(LobbyScene_Controller lobby)
    {
        lobby.OpenOccupationPanelBtn();
        // The first cell of the area grid is tapped through its OnClick message.
        lobby.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pOccupationGrid.GetComponentsInChildren<LobbyScene_OccupationContent>()[0].SendMessage("OnClick");
        return lobby.m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>();
    }

    [Fact]
    public void InvasionOfTheOpenAreaClearsItPaysItsRewardAndReturnsToTheLobby()
    {
        LobbyScene_Controller lobby = PlayerWithPvP("Invader");
        foreach (var c in Game.Saved.Chars) c["str"] = 10;
        lobby = Game.Relaunch();
        int gold = PlayerManager.GetInst().GetGold();

        // the area map: area 1 is open, area 2 locked
        lobby.OpenOccupationPanelBtn();
        Assert.True(lobby.m_pOccupationSelectPanel.activeSelf);
        var areas = lobby.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pOccupationGrid.GetComponentsInChildren<LobbyScene_OccupationContent>();
        // The area cells are expected in order: the open area's sprite first, then the locked one.
        Assert.Equal(new[] { "invasion_map_open", "invasion_maph_lock" }, areas.Select(a => a.GetComponent<UISprite>().spriteName));

        // the open area's information, then the raid
        areas[0].SendMessage("OnClick");
        Assert.False(lobby.m_pOccupationSelectPanel.activeSelf);
        var info = lobby.m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>();
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal("30", info.m_pEnemyAp.text);                  // ap 10 x 3 units
        Assert.Equal("100", info.m_pEnemyDp.text);
        Assert.Equal("10", info.m_pNeedFuel.text);
        info.InvasionStartBtn();
        InvasionScene_Controller invasion = FightInvasion();
        // Starting the raid spends the 10 fuel and 100 gold.
        Assert.Equal(0, Game.Saved["fuel"]);
        Assert.Equal(gold - 100, Game.Saved["gold"]);
        Assert.Equal("lobby_pvp_result_win", invasion.m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName);
        // The first reward entry shows the 500 gold.
        Assert.Equal("X 500", invasion.m_pRewardGrid.transform.GetChild(0).Find("Name").GetComponent<UILabel>().text);

        invasion.InvasionEndBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 600));
        // The 500 gold is added to the server record once the end button is pressed.
        Assert.Equal(gold - 100 + 500, Game.Saved["gold"]);
        Assert.Equal(1, Game.Saved.Occupations.Single().I("areaId"));
        Assert.True(InvasionManager.GetInst().GetOccupationData(1).m_isClear);
        // Once area 1 is cleared, area 2 becomes the active one.
        Assert.Equal(2, InvasionManager.GetInst().GetNowActiveOccupation());
        // the lobby offers the reward box; opening it hands over the gold
        lobby = Game.Controller<LobbyScene_Controller>();
        Assert.True(Game.RunUntil(() => lobby.m_pBoxRewardInfoPanel.activeSelf, 600));
        lobby.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OkBtn();
        // The reward result is updated directly, then the test waits for the client's gold to
        // match the server.
        lobby.m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
        Assert.True(Game.RunUntil(() => PlayerManager.GetInst().GetGold() == Game.Saved["gold"], 600));

        // area 2 the next day: its supply box is drawn among the rewards
        Game.Saved["fuel"] = 20;
        lobby = Game.Relaunch();
        lobby.OpenOccupationPanelBtn();
        lobby.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pOccupationGrid.GetComponentsInChildren<LobbyScene_OccupationContent>()[1].SendMessage("OnClick");
        lobby.m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>().InvasionStartBtn();
        invasion = FightInvasion();
        Assert.Equal("lobby_pvp_result_win", invasion.m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName);
        // The second reward entry is named after the supply box.
        Assert.Equal(Lang("REWARD_GACHA_NAME_1"), invasion.m_pRewardGrid.transform.GetChild(1).Find("Name").GetComponent<UILabel>().text);
    }

    [Fact]
    public void LostInvasionPaysNothingAndLeavesTheAreaOpen()
    {
        LobbyScene_Controller lobby = PlayerWithPvP("Beaten");
        Game.Saved.Chars.Add(GameServer.NewCitizen(1));               // more citizens than INVASION_PENALTY_MAX_CNT
        // Every citizen is left at zero HP and RP, weak, without a bottom item and inside, so that
        // the invasion is lost.
        foreach (var c in Game.Saved.Chars) { c["hp"] = 0; c["rp"] = 0; c["str"] = 1; c["con"] = 1; c["itemBotId"] = 0; c["isInside"] = true; }
        lobby = Game.Relaunch();
        OpenFirstArea(lobby).InvasionStartBtn();
        InvasionScene_Controller invasion = FightInvasion();
        Assert.Equal("lobby_pvp_result_lose", invasion.m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName);
        var penalised = invasion.m_pPaneltyCitizenGrid.GetComponentsInChildren<InvasionScene_PaneltyCitizenContent>();
        Assert.Equal(penalised.Length == 1, invasion.m_pGameResultImg.transform.Find("Label").gameObject.activeSelf);   // INVASION_PENALTY_CNT_RATE draws 0 or 1 of them; none hides the notice

        invasion.InvasionEndBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 600));
        // No occupation is recorded, and the fuel is spent even though the invasion was lost.
        Assert.Empty(Game.Saved.Occupations);
        Assert.Equal(penalised.Length, Game.Saved.Chars.Count(c => c.I("hp") == 1));   // the drawn citizen is left at 1 HP
        Assert.Equal(0, Game.Saved["fuel"]);
        Assert.False(InvasionManager.GetInst().GetOccupationData(1).m_isClear);
        Assert.Equal(1, InvasionManager.GetInst().GetNowActiveOccupation());
        // After 300 frames back in the lobby, there is still no reward box.
        Game.RunUntil(() => false, 300);
        Assert.False(Game.Controller<LobbyScene_Controller>().m_pBoxRewardInfoPanel.activeSelf);
    }

    [Fact]
    public void InvasionNeedsFuelAndTheServerRefusesItWithoutFuelToo()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Early");
        lobby.OpenOccupationPanelBtn();
        Assert.False(lobby.m_pOccupationSelectPanel.activeSelf);
        Assert.Equal(Lang("INVASION_UNLOCK_WARNING", Lang("MAP_101")), lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);

        PlayerWithPvP("Dry");
        // 9 fuel is one below the 10 the area needs.
        Game.Saved["fuel"] = 9;
        lobby = Game.Relaunch();
        OpenFirstArea(lobby).InvasionStartBtn();
        Assert.Equal(Lang("LACK_FUEL"), lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);
        // The client refuses on its own, so no request is in flight.
        Assert.False(WebServer.Instance.GetIsRequesting());

        // the server refuses the same as the client would, and nothing is spent
        lobby.m_pLobbyWebRequest.InvasionStart(1);
        Game.Settle();
        // The server's refusal is shown as the request path and the area id.
        Assert.Equal("occupation/captureStart\n1", lobby.m_pFeedBackPanel.m_pOkPanel.transform.Find("Label").GetComponent<UILabel>().text);
        Assert.True(Game.InScene("LobbyScene"));
        Assert.Equal(9, Game.Saved["fuel"]);
    }

    [Fact]
    public void EndingPlaysItsCreditsThenItsCloseButtonLeadsBackToTheLobby()
    {
        Game.NewPlayerInLobby("Hero");
        // the last boss map's exit answer sends an all-clear player to the ending (PlayScene_WebRequest.ExploreExitComplete)
        PlayerManager.GetInst().m_isAllClear = true;
        AutoFade.LoadLevel("EndingScene");
        Assert.True(Game.RunUntil(() => Game.InScene("EndingScene"), 600));
        GameObject panel = Game.Controller<EndingScene_Controller>().m_pEndingPanel;
        Transform close = panel.transform.Find("CloseBtn");
        Game.RunUntil(() => false, 150);                               // 2.5 s in: the comment is in, the credits fading
        Assert.Equal(1f, panel.transform.Find("Comment").GetComponent<UILabel>().alpha);
        Assert.True(panel.transform.Find("Label").gameObject.activeSelf);
        Assert.False(close.gameObject.activeSelf);
        // The close button must appear within 300 more frames, and the credits are fully shown
        // again by then.
        Assert.True(Game.RunUntil(() => close.gameObject.activeSelf, 300));
        Assert.Equal(1f, panel.transform.Find("Label").GetComponent<UILabel>().alpha);

        Game.Controller<EndingScene_Controller>().OkBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 600));
        // Closing the ending clears the all-clear flag and returns to the player's view.
        Assert.False(PlayerManager.GetInst().m_isAllClear);
        Assert.Equal(SceneTransManager.ViewPoint.ePlayerView, SceneTransManager.GetInst().GetLobbyViewPoint());
    }

    [Fact]
    public void TotalRankingAsksAGuestToLinkGoogleAndOpensForASignedInUser()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Climber");
        lobby.MenuLeaderBoardRankBtn();
        // A guest is asked to link Google and the ranking stays closed.
        Assert.Equal(Lang("GOOGLE_MAPPING_QUESTION"), lobby.m_pFeedBackPanel.m_pOkCancelPanel.transform.Find("Label").GetComponent<UILabel>().text);
        Assert.False(lobby.m_pTotalRankPanel.activeSelf);

        // This user id makes the sign-in below succeed; the finally block clears it and signs out
        // so that later tests start as a guest.
        System.Environment.SetEnvironmentVariable("STUB_SOCIAL_USER_ID", "g-climber");
        try
        {
            Social.localUser.Authenticate((bool ok) => Assert.True(ok));
            AutoFade.LoadLevel("LobbyScene");                          // the lobby entered signed in reports the total AP and DP
            Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 600));
            Game.RunUntil(() => false, 120);
            lobby = Game.Controller<LobbyScene_Controller>();
            LobbyScene_TotalRankTypeContent tab = lobby.m_pTotalRankPanel.transform.Find("FilterTypeListPanel/Ap").GetComponent<LobbyScene_TotalRankTypeContent>();
            // The tab's type is set before the click so that the AP ranking is asked for.
            tab.m_eTotalRankType = LobbyScene_TotalRankTypeContent.Type.Ap;
            tab.SendMessage("OnClick");                                // the AP tab of the ranking
            Assert.True(Game.RunUntil(() => lobby.m_pTotalRankPanel.activeSelf, 300));
            LobbyScene_TotalRankPanel rank = lobby.m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>();
            Assert.Equal(Lang("TOP_ALL_AP_POINT"), rank.transform.Find("NowFilterType").GetComponent<UILabel>().text);
            Assert.Equal(PlayerManager.GetInst().GetTotalAp().ToString(), rank.m_pTopRankGrid.transform.GetChild(0).Find("Value").GetComponent<UILabel>().text);
            // The no-rank background shows exactly when the player's rank is 0.
            Assert.Equal(PlayerManager.GetInst().m_pMyRankData.m_iRank == 0, rank.transform.Find("NoneMyRankBack").gameObject.activeSelf);
            rank.ClosePanel();
            Assert.False(lobby.m_pTotalRankPanel.activeSelf);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("STUB_SOCIAL_USER_ID", null);
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    [Fact]
    public void RaidedPlayerFindsTheReportInThePostBoxAndReplaysTheDefence()
    {
        LobbyScene_Controller lobby = PlayerWithPvP("Raider");
        foreach (var c in Game.Saved.Chars) c["str"] = 10;
        // another player on the server, open to PvP
        GameServer.Player keeper = GameServer.NewPlayer("Keeper", 0, null);
        // isMatchAllow lets the keeper be matched.
        keeper.U["isMatchAllow"] = true;
        GameServer.Players.Add(keeper);
        int keeperGold = keeper["gold"];
        lobby = Game.Relaunch();

        Attack(lobby.m_pLobbyPvP);
        Assert.True(PvPManager.GetInst().m_isWin);
        int stolen = PvPManager.GetInst().m_isRewardGold;
        // Gold is taken from the keeper, not the raider: keeper gold 2000 means 200 taken, leaving
        // 1800.
        Assert.Equal(keeperGold / 10, stolen);
        Assert.Equal(keeperGold - stolen, keeper["gold"]);
        Assert.Equal(1, keeper["pvpLoseCnt"]);
        int shield = int.Parse(GlobalManager.GetInst().GetConstValue("PVP_PROTECT_SECOND"));   // the raided keeper is shielded
        // A 5-second window allows for the time that passes between the raid and this check.
        Assert.InRange(keeper["expireProtectTs"], GameServer.Now + shield - 5, GameServer.Now + shield);

        // the keeper signs in on this device and opens the post box
        PlayerPrefs.SetString("GuestLoginID", keeper.U["channelRefId"].ToString());
        PlayerPrefs.Save();
        lobby = Game.Relaunch();
        Assert.Equal("Keeper", PlayerManager.GetInst().GetNickName());
        Assert.Equal(keeper["expireProtectTs"], PlayerManager.GetInst().m_iProtectTime);   // the PvP panel shows the shield's time left
        lobby.m_pLobbyWebRequest.StorageGet();
        Assert.True(Game.RunUntil(() => lobby.m_pStorageListPanel.activeSelf, 600));
        LobbyScene_StorageContent report = lobby.m_pStorageListPanel.GetComponentsInChildren<LobbyScene_StorageContent>()
            .Single(x => x.m_pStorageData.m_iStorageType == (int)StorageManager.Type.PvPResult);
        Assert.Equal("Raider", report.m_pStorageData.m_strSendUserName);

        // the replay: the raiders at the keeper's gate, the loss, what was taken, then home
        report.OkBtn();
        // Opening the report switches to the defender's view at once, before the lobby reloads.
        Assert.Equal(SceneTransManager.ViewPoint.eDefenderView, SceneTransManager.GetInst().GetLobbyViewPoint());
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene") && Game.Controller<LobbyScene_Controller>() != lobby, 600));
        Game.RunUntil(() => false, 2);
        LobbyScene_PvPControl pvp = Game.Controller<LobbyScene_Controller>().m_pLobbyPvP;
        Assert.Equal("Raider", pvp.m_pPvPInfo.transform.GetChild(0).GetComponent<UILabel>().text);
        Assert.Equal("Keeper", pvp.m_pPvPInfo.transform.GetChild(1).GetComponent<UILabel>().text);
        // The wait also stops on a return to the player's view, so a replay that ends without its
        // result panel fails at the next line.
        Assert.True(Game.RunUntil(() => pvp.m_pPvPResultPanel.activeSelf || SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView, 20000));
        Assert.True(pvp.m_pPvPResultPanel.activeSelf);
        Assert.Equal(Lang("PVP_LOSE_STOLEN"), Text(pvp.m_pPvPResultPanel, "Title"));
        Assert.Equal(Lang("PVP_GOLD_STOLEN", stolen.ToString()), Text(pvp.m_pPvPResultPanel, "Body"));
        pvp.OkPvPResultBtn();
        Assert.True(Game.RunUntil(() => SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView && Game.InScene("LobbyScene"), 600));
        // The keeper's client gold matches the server after the raid.
        Assert.Equal(keeper["gold"], PlayerManager.GetInst().GetGold());
    }
}
