using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Xunit;

public class ExploreTests
{
    static System.Collections.Generic.List<LobbyScene_CitizenListContent> Rows(UIReuseGrid grid) =>
        Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).gameObject)
            .Where(g => g.activeSelf).Select(g => g.GetComponent<LobbyScene_CitizenListContent>()).Where(c => c != null).ToList();

    // map select, the first map, a normal explore: the citizen list's rows to pick from
    static System.Collections.Generic.List<LobbyScene_CitizenListContent> ExploreRows(LobbyScene_Controller lobby)
    {
        var maps = MapSelect(lobby);
        PickMap(maps, 100);
        maps.NormalExploreBtn();
        return Rows(lobby.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid);
    }

    static LobbyScene_MapSelectPanel MapSelect(LobbyScene_Controller lobby)
    {
        lobby.OpenMapSelectBtn();
        Game.Settle();
        return lobby.m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>();
    }

    // the user taps a map in the map list (its toggle calls the panel's SelectToggle)
    static void PickMap(LobbyScene_MapSelectPanel panel, int mapId)
    {
        var go = new GameObject("Map" + mapId);
        go.AddComponent<LobbyScene_MapSelectContent>().m_iMapId = mapId;
        UIToggle t = go.AddComponent<UIToggle>();
        t.onChange.Add(new EventDelegate(panel.SelectToggle));
        t.value = true;
    }


    static string Text(string key) => LanguageManager.GetInst().GetText(key);

    [Fact]
    public void ExploreStartsFromMapSelectAndHeadsToPlayScene()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Explorer");
        ExploreRows(lobby).First().gameObject.SendMessage("OnClick");
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        var info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        Assert.True(info.m_pExploreBack.activeSelf);
        int calls = IgaworksUnityAOS.IgaworksUnityPluginAOS.Calls.Count;
        info.GameStartBtn();
        Assert.True(Game.RunUntil(() => AutoFade.m_strNextScene == "PlayScene", 2000));
        Assert.Same(c, PlayerManager.GetInst().m_pSelectCharacter);
        Assert.Equal(100, PlayerManager.GetInst().m_iLastQuestId);
        Assert.False(PlayerManager.GetInst().m_isChallengeExplore);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);
        var saved = Game.Saved.Char(c.m_iId);
        Assert.True(saved["isExplore"].GetValue<bool>());
        Assert.Equal(100, saved.I("lastExploreMapId"));
        Assert.Equal(0, saved.I("shelterFloorId"));
        // the guide's first step, start an exploration, is cleared
        Assert.True(PlayerManager.GetInst().m_isGuideClear);
        Assert.Contains("Adbrix.firstTimeExperience(SurvivalGuide1Complete)", IgaworksUnityAOS.IgaworksUnityPluginAOS.Calls.Skip(calls));
    }

    [Fact]
    public void CitizenBelowHalfHpIsWarnedAndUnknownMapIsRefused()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Weak");
        var row = ExploreRows(lobby).First();
        CharacterManager.CharacterOwn c = row.GetCharacterOwn();
        int hp = c.m_iHp;
        c.m_iHp = CharacterManager.GetInst().GetMaxHp(c) / 2 - 1;
        row.gameObject.SendMessage("OnClick");
        Assert.True(lobby.m_pFeedBackPanel.m_pImgOkCancelPanel.gameObject.activeSelf);
        Assert.False(lobby.m_pCitizenInfoPanel.activeSelf);
        c.m_iHp = hp;

        // a map the player hasn't opened: the server refuses and the client shows its start error
        MapManager.GetInst().SetNowSelectMap(201);
        lobby.m_pSelectCharacter = c;
        lobby.m_pLobbyWebRequest.ExploreStart(1);
        Game.Settle();
        Assert.Equal(Text("EXPLORE_START_ERROR_1"), Game.OkText(lobby));
        Assert.False(Game.Saved.Char(c.m_iId)["isExplore"].GetValue<bool>());
        Assert.NotEqual("PlayScene", AutoFade.m_strNextScene);
    }

    [Fact]
    public void UnlockNextMapPaysGoldAndOpensIt()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Opener");
        var maps = MapSelect(lobby);
        Assert.True(MapManager.GetInst().GetMapData(101).m_isLock);
        int gold = PlayerManager.GetInst().GetGold();
        PickMap(maps, 101);
        maps.UnlockMap();
        Game.Settle();
        Assert.False(MapManager.GetInst().GetMapData(101).m_isLock);
        Assert.Equal(gold - 100, PlayerManager.GetInst().GetGold());
        Assert.Equal(gold - 100, Game.Saved["gold"]);
        Assert.NotNull(Game.Saved.Map(101));
        Assert.Equal(101, MapManager.GetInst().GetLastOpenMapData().m_iId);
    }

    [Fact]
    public void UnlockMapNeedsItsTurnItsConditionsAndGold()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Poor");
        var maps = MapSelect(lobby);
        // not the next map in order: nothing is sent
        PickMap(maps, 200);
        maps.UnlockMap();
        Game.Settle();
        Assert.Null(Game.Saved.Map(200));
        // short of gold: the market is offered instead
        PlayerManager.GetInst().SetGold(50);
        PickMap(maps, 101);
        maps.UnlockMap();
        Game.Settle();
        Assert.True(lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf);
        Assert.Null(Game.Saved.Map(101));
        // the server checks the gold too and answers the unlock error
        Game.Saved["gold"] = 50;
        lobby.m_pLobbyWebRequest.UnlockMap(101);
        Game.Settle();
        Assert.Equal(Text("MAP_UNLOCK_ERROR_1"), Game.OkText(lobby));
        Assert.True(MapManager.GetInst().GetMapData(101).m_isLock);
        Assert.Equal(50, Game.Saved["gold"]);
    }

    // theme 1's boss map cleared earlier, fuel and gold to spare: the game starts again
    static LobbyScene_Controller ThemeCleared()
    {
        Game.NewPlayerInLobby("Auto");
        Game.Saved.UnlockMap(101);
        Game.Saved.Map(101)["isClear"] = true;
        Game.Saved["fuel"] = 5000; Game.Saved["gold"] = 50000;
        foreach (var ch in Game.Saved.Chars) ch["jobId"] = 1;
        return NoPet(Game.Relaunch());
    }

    // the authored auto-explore panel has no pet skeleton until the code makes one (a blank placeholder there would be taken for a pet and its grandparent destroyed)
    static LobbyScene_Controller NoPet(LobbyScene_Controller lobby)
    {
        lobby.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().m_pPetSkeleton = null;
        return lobby;
    }

    // the theme card's auto-explore button, a citizen picked in the list, and the start button of its info panel
    static CharacterManager.CharacterOwn StartAuto(LobbyScene_Controller lobby)
    {
        MapSelect(lobby);
        GameObject card = EngineLoop.CreatePlaceholder("Thema1");
        var thema = card.AddComponent<LobbyScene_MapThemaContent>();
        thema.m_iMapThemaId = 1;
        thema.InitContent();
        thema.AutoExploreBtn();
        var list = lobby.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>();
        Rows(list.m_pReuseGrid).First().gameObject.SendMessage("OnClick");
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().AutoExploreStart();
        Game.Settle();
        return c;
    }

    static MapManager.ThemaData Thema1 => MapManager.GetInst().GetMapThemaData(1);

    [Fact]
    public void AutoExploreStartsChecksReturnsEndsAndReports()
    {
        LobbyScene_Controller lobby = ThemeCleared();
        int fuel = PlayerManager.GetInst().GetFuel();
        CharacterManager.CharacterOwn c = StartAuto(lobby);
        int units = (int)Math.Ceiling((double)(CharacterManager.GetInst().GetMaxHp(c) + CharacterManager.GetInst().GetMaxRp(c)) / 5);
        Assert.Equal(fuel - 10 * units, PlayerManager.GetInst().GetFuel());
        Assert.Equal(Game.Saved["fuel"], PlayerManager.GetInst().GetFuel());
        Assert.Equal(c.m_iId, Thema1.m_iAECharacterSrl);
        Assert.Equal((int)AppDefine.CharacterAutoExploreState.Ready, Thema1.m_iAECharacterState);
        var panel = lobby.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>();
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(panel.m_pButtonState.transform.Find("Normal").gameObject.activeSelf);
        Assert.DoesNotContain(lobby.m_lCharacterUnitList, u => u.m_pCharacterOwn == c);

        // two minutes on the way: the check costs rp and brings exp
        var ae = Game.Saved.AutoExplores.Single();
        ae["autoExploreRefreshTs"] = ae.I("autoExploreRefreshTs") - 120;
        int rp = c.m_iRp;
        lobby.AutoExploreListBtn();
        Game.Settle();
        Assert.Equal(rp - 10, c.m_iRp);
        Assert.Equal(2, c.GetExp());
        Assert.Equal(120, Thema1.m_iAETotalExploreTs);
        Assert.True(lobby.m_pAutoExploreListPanel.activeSelf);

        lobby.OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState.List, 1);
        panel.RetrunStartBtn();
        Game.Settle();
        Assert.Equal((int)AppDefine.CharacterAutoExploreState.Return, Thema1.m_iAECharacterState);
        Assert.True(panel.m_pButtonState.transform.Find("Return").gameObject.activeSelf);
        Assert.Equal(Thema1.m_iAERetrunCompleteTs, Game.Saved.AutoExplores.Single().I("autoExploreReturnCompleteTs"));

        Game.Saved.AutoExplores.Single()["autoExploreReturnCompleteTs"] = GameServer.Now - 1;
        lobby.m_pLobbyWebRequest.AutoExploreReturnEnd(c.m_iId, 1);
        Game.Settle();
        Assert.Equal(0, Thema1.m_iAECharacterSrl);
        Assert.Empty(Game.Saved.AutoExplores);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Contains(lobby.m_lCharacterUnitList, u => u.m_pCharacterOwn == c);

        // home: the citizen reports what it carries
        int carried = Game.Saved.Items.Where(i => i.I("characterSrl") == c.m_iId).Sum(i => i.I("cnt"));
        Assert.Equal(carried, c.m_lHaveItem.Sum(i => i.m_iCount));
        lobby.m_pSelectCharacter = c;
        lobby.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.ListSelect);
        lobby.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().ExploreReturnBtn();
        Game.Settle();
        Assert.DoesNotContain(c, PlayerManager.GetInst().m_lExploreWaitList);
        Assert.DoesNotContain(Game.Saved.Items, i => i.I("characterSrl") == c.m_iId);
        Assert.Equal(carried, InventoryManager.GetInst().GetNowItemCount());
    }

    [Fact]
    public void AutoExploreReExploreFastReturnRevivalAndGiveUp()
    {
        LobbyScene_Controller lobby = ThemeCleared();
        CharacterManager.CharacterOwn c = StartAuto(lobby);
        var panel = lobby.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>();
        panel.RetrunStartBtn();
        Game.Settle();
        panel.ReExploreBtn();
        Game.Settle();
        Assert.Equal((int)AppDefine.CharacterAutoExploreState.Ready, Thema1.m_iAECharacterState);

        // ten minutes spent, then back: the way home (5 min) is paid with rubies
        var ae = Game.Saved.AutoExplores.Single();
        ae["autoExploreTotalTs"] = 600;
        panel.RetrunStartBtn();
        Game.Settle();
        int ruby = PlayerManager.GetInst().GetRuby();
        panel.RetrunRubyStartBtn();
        Game.Settle();
        Assert.Equal(ruby - 5, PlayerManager.GetInst().GetRuby());
        Assert.Equal(ruby - 5, Game.Saved["ruby"]);
        Assert.Equal(0, Thema1.m_iAECharacterSrl);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);

        // out again until the hp is gone: the citizen falls, is revived, then given up
        lobby = NoPet(Game.Relaunch());
        c = StartAuto(lobby);
        panel = lobby.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>();
        ae = Game.Saved.AutoExplores.Single();
        ae["autoExploreRefreshTs"] = ae.I("autoExploreRefreshTs") - 60 * 100;
        Game.Saved.AddItem(c.m_iId, 101, 1);
        lobby.m_pLobbyWebRequest.AutoExploreUpdate(new System.Collections.Generic.List<MapManager.AutoExploreInfo> { new MapManager.AutoExploreInfo { m_iCharacterSrl = c.m_iId, m_iThemaId = 1 } }, 3);
        Game.Settle();
        Assert.Equal(0, c.m_iHp);
        Assert.Equal((int)AppDefine.CharacterAutoExploreState.Rival, Thema1.m_iAECharacterState);
        Assert.True(panel.m_pButtonState.transform.Find("Rivaval").gameObject.activeSelf);
        ruby = Game.Saved["ruby"];
        IronSource.TestMakeAdAvailable();
        panel.RevivalAdBtn();                                             // revived after a watched ad, for nothing
        Game.Settle();
        Assert.Equal(CharacterManager.GetInst().GetMaxHp(c), c.m_iHp);
        Assert.Equal(ruby, Game.Saved["ruby"]);
        Assert.Equal((int)AppDefine.CharacterAutoExploreState.Ready, Thema1.m_iAECharacterState);

        panel.GirveUpBtn();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(1, c.m_iHp);
        Assert.Empty(c.m_lHaveItem);
        Assert.Equal(0, Thema1.m_iAECharacterSrl);
        Assert.Empty(Game.Saved.AutoExplores);
        Assert.DoesNotContain(Game.Saved.Items, i => i.I("characterSrl") == c.m_iId);
        Assert.Equal(1, Game.Saved.Char(c.m_iId).I("hp"));
    }

    [Fact]
    public void AutoExploreNeedsClearedThemeFullHpAndFuel()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Early");
        MapSelect(lobby);
        GameObject card = EngineLoop.CreatePlaceholder("Thema1");
        var thema = card.AddComponent<LobbyScene_MapThemaContent>();
        thema.m_iMapThemaId = 1;
        thema.InitContent();
        thema.AutoExploreBtn();
        Assert.False(lobby.m_pAutoExploreCitizenListPanel.activeSelf);
        Assert.NotNull(Game.OkText(lobby));

        lobby = ThemeCleared();
        PlayerManager.GetInst().SetFuel(10);
        Game.Saved["fuel"] = 10;
        MapSelect(lobby);
        thema = EngineLoop.CreatePlaceholder("Thema1").AddComponent<LobbyScene_MapThemaContent>();
        thema.m_iMapThemaId = 1;
        thema.InitContent();
        thema.AutoExploreBtn();
        Rows(lobby.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().m_pReuseGrid).First().gameObject.SendMessage("OnClick");
        lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().AutoExploreStart();
        Game.Settle();
        Assert.Equal(Text("LACK_FUEL"), Game.OkText(lobby));
        Assert.Equal(0, Thema1.m_iAECharacterSrl);
        // the server refuses too: the start error shows and nothing is spent
        lobby.m_pLobbyWebRequest.AutoExploreStart(lobby.m_pSelectCharacter.m_iId, 1, 1);
        Game.Settle();
        Assert.Equal("autoExplore/start\n1", Game.OkText(lobby));
        Assert.Empty(Game.Saved.AutoExplores);
        Assert.Equal(10, Game.Saved["fuel"]);
    }

    [Fact]
    public void ChallengeStartsOnlyWithTheMapsItems()
    {
        Game.NewPlayerInLobby("Challenger");
        Game.Saved.UnlockMap(101);
        foreach (var ch in Game.Saved.Chars) { ch["jobId"] = 1; ch["itemMaskId"] = 0; ch["itemSuitId"] = 0; ch["itemBotId"] = 0; }
        var geared = Game.Saved.Chars[0];
        geared["itemMaskId"] = 301; geared["itemSuitId"] = 201; geared["itemBotId"] = 401;
        LobbyScene_Controller lobby = Game.Relaunch();
        var maps = MapSelect(lobby);
        PickMap(maps, 100);
        maps.OpenExploreTypeSelectPanel();
        Assert.True(maps.m_pExploreTypeSelectPanel.transform.Find("ChallengeReadyBtn").gameObject.activeSelf);
        maps.ChallengeExploreBtn();
        var rows = Rows(lobby.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().m_pReuseGrid);
        Assert.Equal(3, rows.Count);
        var info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        rows.First(r => r.GetCharacterOwn().m_iId != geared.I("srl")).gameObject.SendMessage("OnClick");
        info.GameStartBtn();
        Game.Settle();
        Assert.True(info.m_pChallengeItemConditionBack.activeSelf);
        Assert.All(Game.Saved.Chars, ch => Assert.False(ch["isExplore"].GetValue<bool>()));

        rows.First(r => r.GetCharacterOwn().m_iId == geared.I("srl")).gameObject.SendMessage("OnClick");
        info.GameStartBtn();
        Assert.True(Game.RunUntil(() => AutoFade.m_strNextScene == "PlayScene", 2000));
        Assert.True(PlayerManager.GetInst().m_isChallengeExplore);
        Assert.Equal(geared.I("srl"), PlayerManager.GetInst().m_pSelectCharacter.m_iId);
        Assert.True(geared["isExplore"].GetValue<bool>());
    }

    [Fact]
    public void ChosenPrepareBuffIsUsedOnceForTheRun()
    {
        Game.NewPlayerInLobby("Buffed");
        Game.Saved.U["prepareBuffCntPerId"] = GameServer.Obj(("1", 2), ("2", 1));
        LobbyScene_Controller lobby = Game.Relaunch();
        var info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        // in the authored panel the buff grid field is the explore section's Grid that the code also finds by path
        Transform grid = info.m_pExploreBack.transform.Find("Grid");
        info.m_pPrepareBuffGrid = grid.GetComponent<UIGrid>();
        ExploreRows(lobby).First().gameObject.SendMessage("OnClick");
        var buff1 = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<LobbyScene_PrepareBuffContent>()).Single(b => b.m_pPrepareBuff.m_iId == 1);
        Assert.Equal("X 2", buff1.transform.Find("Count").GetComponent<UILabel>().text);
        buff1.Select();
        info.GameStartBtn();
        Game.Settle();
        Assert.Equal(1, BuffManager.GetInst().GetPrepareBuffData(1).m_iCount);
        Assert.Equal(1, BuffManager.GetInst().GetPrepareBuffData(2).m_iCount);
        Assert.Equal("X 1", buff1.transform.Find("Count").GetComponent<UILabel>().text);
        Assert.Equal(1, Game.Saved.U["prepareBuffCntPerId"].I("1"));
        Assert.Equal(new[] { 1 }, BuffManager.GetInst().m_lSelectPrepareBuffIds);
        Assert.True(Game.RunUntil(() => AutoFade.m_strNextScene == "PlayScene", 200));
    }

    // Test data in place of the authored level (the theme's map prefab and its map pieces, which the project does not
    // write; blank pieces never settle in PlayScene_MapGenerator.MakeMap): a wall tile, a floor tile, whole 6x6 blocks.
    static TilemapGroup Piece(string name, int w, int h, uint tile, Tileset ts)
    {
        var go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        for (int l = 0; l < 3; l++)
        {
            var layer = new GameObject(l == 1 ? "Object" : "Layer" + l);
            layer.transform.SetParent(go.transform, false);
            var map = layer.AddComponent<STETilemap>();
            map.Tileset = ts;
            for (int x = 0; x < w && l == 0; x++) for (int y = 0; y < h; y++) map.SetTileData(x, y, tile);
        }
        return go.AddComponent<TilemapGroup>();
    }

    static void TestLevel()
    {
        var ts = ScriptableObject.CreateInstance<Tileset>();
        ts.Tiles.Add(new Tile { collData = new TileColliderData { type = eTileCollider.Full } });
        ts.Tiles.Add(new Tile());
        TilemapGroup map = Piece("Map", 0, 0, 0, ts), wall = Piece("Wall", 1, 1, 0, ts), door = Piece("Door", 2, 2, 1, ts);
        var gen = map.gameObject.AddComponent<PlayScene_MapGenerator>();
        gen.m_pEmpty = Piece("Empty", 6, 6, 1, ts);
        gen.m_lEdgeBottomWall = gen.m_lEdgeTopWall = gen.m_lEdgeLeftWall = gen.m_lEdgeRightWall = new List<TilemapGroup> { wall };
        gen.m_pEdgeBottomLeftWall = gen.m_pEdgeBottomRightWall = gen.m_pEdgeTopLeftWall = gen.m_pEdgeTopRightWall = wall;
        gen.m_pNextLockBottomTile = gen.m_pNextLockLeftTile = gen.m_pNextLockRightTile = gen.m_pNextLockTopTile = door;
        gen.m_pPrevBottomTile = gen.m_pPrevLeftTile = gen.m_pPrevRightTile = gen.m_pPrevTopTile = door;
        foreach (var thema in MapManager.GetInst().m_lThemaDataList) ResourcesManager.GetInst().GetMapMap()[thema.m_strName] = map.gameObject;
        ResourcesManager.GetInst().GetMapPieceMap()["MapPiece_1"] = Piece("Piece1", 6, 6, 1, ts).gameObject;
        ResourcesManager.GetInst().GetMapPieceMap()["MapPiece_2"] = Piece("Piece2", 12, 6, 1, ts).gameObject;
    }

    // a new player's first citizen sets out on map 100 and the play scene is running
    static PlayScene_Controller InPlay(string nick)
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby(nick);
        TestLevel();
        ExploreRows(lobby).First().gameObject.SendMessage("OnClick");
        lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GameStartBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("PlayScene") && Game.Controller<PlayScene_Controller>().m_pChar != null, 3000));
        Game.RunUntil(() => false, 60);
        return Game.Controller<PlayScene_Controller>();
    }

    [Fact]
    public void ExploreRunEndsAndBringsItsHaulBackToTheLobby()
    {
        PlayScene_Controller play = InPlay("Runner");
        CharacterManager.CharacterOwn c = play.m_pChar.m_pCharacterOwn;
        Assert.Same(PlayerManager.GetInst().m_pSelectCharacter, c);
        Assert.Equal(2, play.GetStageMap().Count);
        Assert.Equal(1, play.GetNowStageNum());
        int gold = PlayerManager.GetInst().GetGold();
        play.GetGold(30);
        play.GetItemList()[101] = 2;
        play.KillMonster(1);
        play.ResultOk();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 3000));
        Game.RunUntil(() => false, 60);
        Assert.Equal(gold + 30, PlayerManager.GetInst().GetGold());
        Assert.Equal(gold + 30, Game.Saved["gold"]);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);
        Assert.Equal(2, c.m_lHaveItem.Single(i => i.m_iId == 101).m_iCount);
        Assert.Equal(2, Game.Saved.Count(c.m_iId, 101));
        Assert.True(MonsterManager.GetInst().GetMonsterData(1).m_isKill);
        Assert.True(PlayerManager.GetInst().m_isEndExplore);

        // with a survivor it rescued on the report too, the haul is sold from the report
        var survivor = GameServer.NewCitizen(1);
        survivor["ownerSrl"] = c.m_iId;
        Game.Saved.Chars.Add(survivor);
        LobbyScene_Controller lobby = Game.Relaunch();
        lobby.m_pSelectCharacter = PlayerManager.GetInst().m_lExploreWaitList.Single(x => x.m_iId == c.m_iId);
        lobby.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.DirectSelect);
        var report = lobby.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>();
        Assert.NotNull(report.m_pExploreReturnListTable.transform.GetChild(1).GetComponent<LobbyScene_MutationWaitListContent>());
        report.BundleSellBtn();
        report.AllSelectBtn();
        report.BundleOkBtn();
        Game.Settle();
        Assert.Equal(gold + 30 + 2 * 10, Game.Saved["gold"]);        // item 101 sells for its grade's 10 gold
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.Equal(0, Game.Saved.Count(c.m_iId, 101));
    }

    [Fact]
    public void FallenExplorerIsRevivedForRubiesOrComesHomeEmptyHanded()
    {
        PlayScene_Controller play = InPlay("Faller");
        CharacterManager.CharacterOwn c = play.m_pChar.m_pCharacterOwn;
        play.GetItemList()[101] = 1;
        play.m_pChar.SetHp(0);
        Assert.True(Game.RunUntil(() => play.m_pResultPanel.activeSelf, 1200));
        int cost = (CharacterManager.GetInst().GetMaxHp(c) * 6 / 600 + 1) * 1 + StageManager.GetInst().GetStageById(play.GetNowStage().m_iId).m_iRevivalRuby;
        int ruby = Game.Saved["ruby"];
        play.ResultOk();
        Assert.True(play.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf);
        play.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(ruby - cost, Game.Saved["ruby"]);
        Assert.Equal(ruby - cost, PlayerManager.GetInst().GetRuby());
        Assert.NotEqual(UnitBase.UnitState.Dead, play.m_pChar.GetUnitState());
        Assert.Equal(play.m_pChar.GetMaxHp(), play.m_pChar.GetHp());

        // falling again, the player declines: the run ends with nothing carried home
        play.m_pChar.SetHp(0);
        Assert.True(Game.RunUntil(() => play.m_pResultPanel.activeSelf, 1200));
        play.ResultCancel();
        play.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 3000));
        Assert.Equal(0, c.m_iHp);
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("hp"));
        Assert.Empty(c.m_lHaveItem);
        Assert.Equal(0, Game.Saved.Count(c.m_iId, 101));
    }
}
