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

    // map select, which opens on the first map (map 1), a normal explore: the citizen list's rows to pick from
    static System.Collections.Generic.List<LobbyScene_CitizenListContent> ExploreRows(LobbyScene_Controller lobby)
    {
        var maps = MapSelect(lobby);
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
        Assert.Equal(1, PlayerManager.GetInst().m_iLastQuestId);
        Assert.False(PlayerManager.GetInst().m_isChallengeExplore);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);
        var saved = Game.Saved.Char(c.m_iId);
        Assert.True(saved["isExplore"].GetValue<bool>());
        Assert.Equal(1, saved.I("lastExploreMapId"));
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

    // map select, and the auto-explore button on the first theme's card
    static void ThemaAutoExploreBtn(LobbyScene_Controller lobby)
    {
        MapSelect(lobby);
        var thema = EngineLoop.CreatePlaceholder("Thema1").AddComponent<LobbyScene_MapThemaContent>();
        thema.m_iMapThemaId = 1;
        thema.InitContent();
        thema.AutoExploreBtn();
    }

    // the theme card's auto-explore button, a citizen picked in the list, and the start button of its info panel
    static CharacterManager.CharacterOwn StartAuto(LobbyScene_Controller lobby)
    {
        ThemaAutoExploreBtn(lobby);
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
        ThemaAutoExploreBtn(lobby);
        Assert.False(lobby.m_pAutoExploreCitizenListPanel.activeSelf);
        Assert.NotNull(Game.OkText(lobby));

        lobby = ThemeCleared();
        PlayerManager.GetInst().SetFuel(10);
        Game.Saved["fuel"] = 10;
        ThemaAutoExploreBtn(lobby);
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
        PickMap(maps, 1);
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

    // a citizen sets out on the first map and PlayScene builds its level from the game's own map pieces
    static PlayScene_Controller InPlay(LobbyScene_Controller lobby)
    {
        ExploreRows(lobby).First().gameObject.SendMessage("OnClick");
        lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GameStartBtn();
        Assert.True(Game.RunUntil(() => Game.InScene("PlayScene") && Game.Controller<PlayScene_Controller>().m_pChar != null, 3000));
        return Game.Controller<PlayScene_Controller>();
    }

    // the thumb on the joystick, steering the explorer cell by cell over the stage's open floor towards a point until done.
    // Where the game has let go of the stick (a cut-scene), the thumb touches it again.
    static bool Walk(PlayScene_Controller play, Func<Vector2> to, Func<bool> done, int frames = 3000)
    {
        var centre = new Vector3(300, 300, 0);
        PlayScene_Controller.Stage stage = null;
        HashSet<(int, int)> floor = null, doors = null;
        Vector2 last = play.m_pChar.transform.position;
        int still = 0;
        bool ok = Game.RunUntil(() =>
        {
            if (done()) return true;
            if (play.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf) play.m_pFeedBackPanel.m_pOkCancelPanel.CancelBtn();
            if (stage != play.GetNowStage()) { floor = Floor(stage = play.GetNowStage()); doors = Floor(stage, true); }
            Vector2 at = play.m_pChar.transform.position, goal = to();
            // out through a door only when the point lies beyond the walls
            bool beyond = !floor.Contains(Cell(goal)) && doors.Contains(Cell(goal));
            Vector2 d = NextStep(beyond ? doors : floor, at, goal) - at;
            // held where it stands (a tile pushing against the way): a moment sideways
            still = d == Vector2.zero || Vector2.Distance(at, last) > 0.002f ? Math.Min(still, 0) : still + 1;
            if (still > 20 && Vector2.Distance(at, goal) > 1f) still = -30;
            if (still < 0) { d = new Vector2(-d.y, d.x); still++; }
            last = at;
            if (play.m_pJoyStick.GetJoyStickVector() == Vector2.zero)
            {
                Input.SetMouse(centre, true);
                play.m_pJoyStick.Press();
            }
            Input.SetMouse(centre + (Vector3)(d.normalized * 120f), true);
            return false;
        }, frames);
        Input.SetMouse(centre, false);
        Game.RunUntil(() => false, 2);
        return ok;
    }

    // the stage's cells that the explorer can cross: inside its walls (or, with doors, in their openings too), no tile pushing it,
    // nothing solid standing there
    static HashSet<(int, int)> Floor(PlayScene_Controller.Stage stage, bool doors = false)
    {
        PlayScene_MapGenerator map = stage.m_pMapGenerator;
        return new HashSet<(int, int)>(from x in Enumerable.Range(doors ? -1 : 0, map.m_iMapWidthSellSzie + (doors ? 2 : 0))
            from y in Enumerable.Range(doors ? -1 : 0, map.m_iMapHeightSellSize + (doors ? 2 : 0))
            let t = map.m_pMap.Tilemaps[0].GetTile(x, y)
            where t != null && t.collData.type == eTileCollider.None && t.paramContainer.GetIntParam("Type", 0) <= 1
            && !Physics2D.OverlapBoxAll(new Vector2(x + 0.5f, y + 0.5f), new Vector2(0.8f, 0.8f), 0).Any(c => !c.isTrigger && c.attachedRigidbody == null)
            select (x, y));
    }

    static (int, int) Cell(Vector2 p) => ((int)Math.Floor(p.x), (int)Math.Floor(p.y));

    // the shortest ways over the floor from a point (up to a goal cell, which may lie off the floor): each cell reached, with
    // the cell it is reached from
    static Dictionary<(int, int), (int, int)> Ways(HashSet<(int, int)> floor, Vector2 from, (int, int)? goal = null)
    {
        var start = Cell(from);
        var came = new Dictionary<(int, int), (int, int)> { [start] = start };
        var open = new Queue<(int, int)>(new[] { start });
        while (open.Count > 0 && !(goal.HasValue && came.ContainsKey(goal.Value)))
        {
            var (x, y) = open.Dequeue();
            foreach (var n in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if ((floor.Contains(n) || n == goal) && came.TryAdd(n, (x, y))) open.Enqueue(n);
        }
        return came;
    }

    // the centre of the next cell on the shortest way over the floor, or the point itself from its own cell or where no way leads
    static Vector2 NextStep(HashSet<(int, int)> floor, Vector2 from, Vector2 to)
    {
        (int, int) start = Cell(from), goal = Cell(to);
        var came = Ways(floor, from, goal);
        if (!came.ContainsKey(goal) || goal == start) return to;
        var step = goal;
        while (came[step] != start) step = came[step];
        return new Vector2(step.Item1 + 0.5f, step.Item2 + 0.5f);
    }

    // onto a thing and held there (against a tile pushing it away) until done: what it does starts as the explorer steps on it,
    // and a stun or a dodge at that moment, or a neighbour's trigger entered in the same step, lets the step go by, so the
    // explorer steps off to one of the three nearest floor cells 1.5 away, in turn, and on again from another side
    static bool StepOn(PlayScene_Controller play, Component thing, Func<bool> done)
    {
        Vector2 to = At(thing);
        var offs = Ways(Floor(play.GetNowStage()), At(play.m_pChar)).Keys.Select(f => new Vector2(f.Item1 + 0.5f, f.Item2 + 0.5f))
            .Where(f => Vector2.Distance(f, to) > 1.5f).OrderBy(f => Vector2.Distance(f, to)).Take(3).ToList();
        for (int i = 0; i < 8 && !done(); i++)
        {
            Vector2 off = offs[i % offs.Count];
            Walk(play, () => off, () => Vector2.Distance(At(play.m_pChar), off) < 0.2f);
            Walk(play, () => to, done, 300);
        }
        return done();
    }

    static Vector2 At(Component c) => c.transform.position;

    // a point kept off the stage's edges, where the doors are
    static Vector2 Inside(PlayScene_MapGenerator map, Vector2 p) =>
        new Vector2(Mathf.Clamp(p.x, 0.5f, map.m_iMapWidthSellSzie - 0.5f), Mathf.Clamp(p.y, 0.5f, map.m_iMapHeightSellSize - 0.5f));

    [Fact]
    public void ExploreRunFromTheEntryDoorToTheLastExitBringsItsHaulHome()
    {
        // the citizen carries the first bot (its only attack, slow enough that the monsters get to strike, as the explorer dodges
        // some strikes) and is strong, its dexterity and luck apart, as earlier play left it
        LobbyScene_Controller lobby = Game.Seeded("Runner", p => { foreach (var ch in p.Chars) { ch["itemBotId"] = 401; ch["con"] = 10; ch["dex"] = 2; ch["luck"] = 5; ch["exp"] = 2000; GameServer.Refill(ch); } });
        PlayScene_Controller play = InPlay(lobby);
        Game.RunUntil(() => false, 30);
        Character ch = play.m_pChar;
        CharacterManager.CharacterOwn c = ch.m_pCharacterOwn;
        int gold = PlayerManager.GetInst().GetGold();
        // the explorer dodges a strike by its dexterity: the avoid rate of its dex row
        Assert.Equal(CharacterManager.GetInst().GetDexData(c.GetDex()).m_iAvoidRate, CharacterManager.GetInst().GetAvoid(c));

        // the level: the map's stages built from map_stages' pieces, the explorer at the entry door, not yet started
        Assert.Equal(MapManager.GetInst().GetNowSelectMap().m_aStageData.Length, play.GetStageMap().Count);
        PlayScene_Controller.Stage stage = play.GetNowStage();
        PlayScene_MapGenerator map = stage.m_pMapGenerator;
        Assert.NotNull(map.m_pStartTile);
        Assert.NotNull(map.m_pEndTile);
        stage.GetStartPos(out float sx, out float sy);
        Assert.Equal(new Vector2(sx, sy), At(ch));
        Assert.False(play.IsStart());

        int buffs = ch.m_lBuffList.Count;
        float hp = ch.GetHp(), lowest = hp;
        // into the map: leaving the entry door starts the run; its timer runs and the air eats RP
        var middle = new Vector2(map.m_iMapWidthSellSzie / 2f, map.m_iMapHeightSellSize / 2f);
        Assert.True(Walk(play, () => middle, () => play.IsStart()));
        float rp = ch.GetRp();
        Game.RunUntil(() => false, 150);
        Assert.True(play.m_fGameTimer > 2f);
        Assert.True(ch.GetRp() < rp);

        // a buff lying in the level is picked up
        BuffObj buff = stage.m_pBuffObjs.First();
        Assert.True(Walk(play, () => At(buff), () => !buff));
        Assert.True(ch.m_lBuffList.Count > buffs);

        // the monsters, those that fire first: they detect the explorer and come or shoot, the HP drops below what it was at the
        // start (some may have hit it on its way to the buff already); the bot's missiles kill them and the stage is cleared
        Assert.True(Walk(play, () => Inside(map, At((Component)stage.m_pMonsters.Where(m => m.GetUnitState() != UnitBase.UnitState.Dead)
                .OrderBy(m => m.m_eDetectionAfterAction == Monster.Action.None).ThenBy(m => Vector2.Distance(At(m), At(ch))).FirstOrDefault() ?? ch)),
            () => { lowest = Math.Min(lowest, ch.GetHp()); return stage.m_isClear && lowest < hp; }, 7200));
        Monster killed = stage.m_pMonsters.First(m => m.GetUnitState() == UnitBase.UnitState.Dead);
        Assert.Contains(killed.GetId(), play.m_lKillMonsterList);
        // the camera shows the exit door opening and hands the stick back
        Assert.True(Game.RunUntil(() => play.m_pJoyStick.gameObject.activeSelf, 600));

        // a side with no door: at its edge the wall stops the explorer half its width from the wall
        var side = new[] { PlayScene_MapGenerator.Direction.Left, PlayScene_MapGenerator.Direction.Right, PlayScene_MapGenerator.Direction.Bottom, PlayScene_MapGenerator.Direction.Top }
            .First(d => d != map.m_ePrevEdgePos && d != map.m_eNextEdgePos);
        Vector2 push = side == PlayScene_MapGenerator.Direction.Left ? Vector2.left : side == PlayScene_MapGenerator.Direction.Right ? Vector2.right
            : side == PlayScene_MapGenerator.Direction.Bottom ? Vector2.down : Vector2.up;
        Vector2 edge = Ways(Floor(stage), At(ch)).Keys.Select(f => new Vector2(f.Item1 + 0.5f, f.Item2 + 0.5f))
            .Where(f => { Vector2 o = f + push; return o.x < 0 || o.y < 0 || o.x > map.m_iMapWidthSellSzie || o.y > map.m_iMapHeightSellSize; })
            .OrderBy(f => Vector2.Distance(f, At(ch))).First();
        Assert.True(Walk(play, () => edge, () => Vector2.Distance(At(ch), edge) < 0.1f));
        Walk(play, () => edge + push * 5, () => false, 120);
        Assert.Equal(0.3f, Vector2.Dot(edge + push * 0.5f - At(ch), push), 0.02f);

        // the box is dug open; what lies on the floor is picked up: gold and items
        BoxObj box = stage.m_pItemBoxObjs.First(b => b.m_eType == BoxObj.Type.Item);
        Assert.True(StepOn(play, box, () => play.m_iGetBoxCnt > 0));
        // the drops fly out for half a second and can't be picked up on the way: the explorer lets them land before it walks
        // to them, rather than chasing them at full tilt (out through the exit door, where the box stands beside it)
        Game.RunUntil(() => false, 40);
        var reach = Ways(Floor(stage), At(ch));
        Func<ItemObj> drop = () => UnityEngine.Object.FindObjectsOfType<ItemObj>().Where(i => reach.ContainsKey(Cell(At(i))))
            .OrderBy(i => Vector2.Distance(At(i), At(ch))).FirstOrDefault();
        Assert.True(Walk(play, () => At(drop()), () => drop() == null));
        Assert.True(play.m_iGetGold > 0);
        Assert.NotEmpty(play.GetItemList());

        // a citizen waiting to be rescued is picked up
        CharacterObj survivor = stage.m_pCharacterObjs.First();
        Assert.True(StepOn(play, survivor, () => play.GetCharacterList().Count > 0));

        // a trap hurts (HP below the highest it has been, as the explorer may heal on its way); a safe tile keeps the air off
        TrapObj trap = map.m_pMap.Tilemaps[1].GetComponentsInChildren<TrapObj>().First();
        hp = ch.GetHp();
        Assert.True(StepOn(play, trap, () => (hp = Math.Max(hp, ch.GetHp())) > ch.GetHp()));
        STETilemap ground = map.m_pMap.Tilemaps[0];
        Vector2 safe = (from x in Enumerable.Range(0, map.m_iMapWidthSellSzie) from y in Enumerable.Range(0, map.m_iMapHeightSellSize)
                        where ground.GetTile(x, y).paramContainer.GetIntParam("Type", 0) == 1 select new Vector2(x + 0.5f, y + 0.5f)).First();
        Assert.True(Walk(play, () => safe, () => ch.GetTileState() == Character.TileState.Safe));

        // the exit door leads to the next stage; the last stage's exit ends the run
        Assert.True(Walk(play, () => At(map.m_pEndTile), () => play.GetNowStageNum() == 2));
        stage = play.GetNowStage();
        Assert.True(Walk(play, () => At(stage.m_pMapGenerator.m_pEndTile), () => play.m_pResultPanel.activeSelf, 4800));
        int pickedGold = play.m_iGetGold;
        var items = new Dictionary<int, int>(play.GetItemList());
        play.ResultOk();
        Assert.True(Game.RunUntil(() => Game.InScene("LobbyScene"), 3000));
        Game.RunUntil(() => false, 60);

        // home: the lobby and the server show the same haul
        Assert.Equal(gold + pickedGold, PlayerManager.GetInst().GetGold());
        Assert.Equal(gold + pickedGold, Game.Saved["gold"]);
        foreach (var kv in items)
        {
            Assert.Equal(kv.Value, c.m_lHaveItem.Single(i => i.m_iId == kv.Key).m_iCount);
            Assert.Equal(kv.Value, Game.Saved.Count(c.m_iId, kv.Key));
        }
        Assert.True(MonsterManager.GetInst().GetMonsterData(killed.GetId()).m_isKill);
        Assert.Contains(Game.Saved.Chars, x => x.I("ownerSrl") == c.m_iId);
        Assert.Contains(c, PlayerManager.GetInst().m_lExploreWaitList);
        Assert.True(PlayerManager.GetInst().m_isEndExplore);

        // the report lists the rescued survivor beside the haul, and the haul is sold from it at its grades' prices
        LobbyScene_Controller home = Game.Controller<LobbyScene_Controller>();
        home.m_pSelectCharacter = c;
        home.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.DirectSelect);
        var report = home.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>();
        Transform rows = report.m_pExploreReturnListTable.transform;
        Assert.Contains(Enumerable.Range(0, rows.childCount), i => rows.GetChild(i).GetComponent<LobbyScene_MutationWaitListContent>() != null);
        int price = items.Sum(kv => kv.Value * ItemManager.GetInst().GetItemGrade(ItemManager.GetInst().GetItemData(kv.Key).m_iType,
            ItemManager.GetInst().GetItemData(kv.Key).m_iGrade, ItemManager.GetInst().GetItemData(kv.Key).m_iGradeLevel).m_iSellGold);
        report.BundleSellBtn();
        report.AllSelectBtn();
        report.BundleOkBtn();
        // a rare item is sold once its warning is confirmed
        if (home.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf) home.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(gold + pickedGold + price, Game.Saved["gold"]);
        Assert.Equal(Game.Saved["gold"], PlayerManager.GetInst().GetGold());
        Assert.DoesNotContain(Game.Saved.Items, i => i.I("characterSrl") == c.m_iId);
    }

    [Fact]
    public void FallenExplorerIsRevivedForRubiesOrComesHomeEmptyHanded()
    {
        PlayScene_Controller play = InPlay(Game.NewPlayerInLobby("Faller"));
        PlayScene_MapGenerator map = play.GetNowStage().m_pMapGenerator;
        Assert.True(Walk(play, () => new Vector2(map.m_iMapWidthSellSzie / 2f, map.m_iMapHeightSellSize / 2f), () => play.IsStart()));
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
