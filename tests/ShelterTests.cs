/*
 * Drives the lobby's shelter screens and web requests against an in-process game server, then
 * checks both the client managers and the server's saved player record. Scenarios are built by
 * editing Game.Saved and relaunching, so the client loads the altered state as if earlier play had
 * left it. OpenRoom and Enter replay the taps a player would make, and each action is followed by
 * Game.Settle before any assert. Refusal tests first check that the client sends nothing
 * (GetIsRequesting stays false), then send the request directly and expect the server's error
 * text, with gold, rubies and saved fields unchanged.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The shelter's floors and rooms: unlock, upgrade, slot entry and exit, mutant cure, gold production, the workshop.
public class ShelterTests
{
    /// <summary>
    /// Shorthands for the managers' singletons, read anew on each use so they follow a relaunch.
    /// </summary>
    static RoomManager Rooms => RoomManager.GetInst();
    static PlayerManager Me => PlayerManager.GetInst();

    /// <summary>
    /// SendMessage calls every OnClick method on the components of the tapped object, as a UI click
    /// would; with the default options Unity logs an error when no component has one.
    /// </summary>
    static void Tap(Component c) => c.gameObject.SendMessage("OnClick");

    // the room tapped, its panel open in the room's state (as the controller's room tap does)
    static LobbyScene_RoomPanel OpenRoom(LobbyScene_Controller lobby, int floorId, LobbyScene_RoomPanel.PanelState state)
    {
        // The selection is set before OpenRoomPanel, in the same order a room tap uses.
        lobby.m_pSelectRoom = lobby.GetRoomById(floorId);
        lobby.OpenRoomPanel(state);
        return lobby.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>();
    }

    // the room's empty slot tapped in its panel, then the character picked from the list that opens
    static void Enter(LobbyScene_Controller lobby, int floorId, LobbyScene_RoomPanel.PanelState state, int slot, CharacterManager.CharacterOwn c)
    {
        LobbyScene_RoomPanel panel = OpenRoom(lobby, floorId, state);
        if (state == LobbyScene_RoomPanel.PanelState.Cure)
        {
            // First throws when no slot cell shows this slot number, which fails the test; the ?.
            // makes cells without data compare as unequal rather than throw.
            Tap(panel.m_pMutationReuseGrid.GetComponentsInChildren<LobbyScene_MutationListContent>().First(x => x.GetCellData()?.m_pSlotData.m_iSlot == slot));
            // Picks the character from the mutation list that the slot tap opened; cure rooms list
            // mutants, every other state lists citizens.
            Tap(Cell<LobbyScene_MutationListContent>(lobby.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().m_pReuseGrid, c));
        }
        else
        {
            Tap(panel.m_pCitizenReuseGrid.GetComponentsInChildren<LobbyScene_CitizenListContent>().First(x => x.GetCellData()?.m_pSlotData.m_iSlot == slot));
            Tap(Cell<LobbyScene_CitizenListContent>(lobby.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid, c));
        }
        // Lets the entry request finish before the caller asserts on its result.
        Game.Settle();
    }

    // the player's state as earlier play left it on the server, then the app started again
    static LobbyScene_Controller Relaunch(Action<GameServer.Player> change)
    {
        // The edit runs on the server's record before the restart, so the new launch loads it;
        // tests look characters up with Own only after this returns.
        change(Game.Saved);
        return Game.Relaunch();
    }

    // the floor whose room is of the type (from the floor and room tables)
    internal static int FloorOf(int roomType) => GameServer.Tables.Rows("shelter_floors")
        .First(f => GameServer.Tables.Row("shelter_rooms", "id", f.Int("shelterRoomId")).Int("type") == roomType).Int("id");

    // every floor up to this one open, as unlocking them one by one leaves them
    internal static void OpenUpTo(GameServer.Player p, int floorId)
    {
        // The floor's position comes from its "floor" column, which is distinct from its id.
        int top = GameServer.Tables.Row("shelter_floors", "id", floorId).Int("floor");
        // Adds, at level 1, each floor at or below that position that the player lacks; floors
        // already owned keep their level.
        foreach (var f in GameServer.Tables.Rows("shelter_floors").Where(f => f.Int("floor") <= top && p.Floor(f.Int("id")) == null))
            p.Floors.Add(GameServer.Obj(("shelterFloorId", f.Int("id")), ("level", 1)));
    }

    /// <summary>
    /// Room ids resolved once from the tables when the class loads; the cure room is found by the
    /// Shelter enum value, the others by integer constants.
    /// </summary>
    internal static readonly int Cure = FloorOf((int)RoomManager.RoomType.Shelter), Gold = FloorOf(RoomManager.eROOM_TYPE_ITEM_PRODUCTION), Workshop = FloorOf(RoomManager.eROOM_TYPE_PRODUCT_ITEM),
        Rest = FloorOf(RoomManager.eROOM_TYPE_HP_CURE), Gate = FloorOf(RoomManager.eROOM_TYPE_GATE);

    // a character that has worked in a floor's slot for the given seconds
    internal static void Working(System.Text.Json.Nodes.JsonObject c, int floorId, int slot, int seconds)
    {
        // The task start is set seconds before the server's now, so the server counts that much
        // elapsed work; 0 means just started, and 60 * 150 gives 9000 s.
        c["isInside"] = true; c["shelterFloorId"] = floorId; c["shelterRoomSlot"] = slot; c["shelterRoomTaskStartTs"] = GameServer.Now - seconds;
    }

    // the list cell showing the character
    static T Cell<T>(UIReuseGrid grid, CharacterManager.CharacterOwn c) where T : Component =>
        grid.GetComponentsInChildren<T>().First(x => (x as LobbyScene_CitizenListContent)?.GetCellData()?.m_pCharacterOwn == c || (x as LobbyScene_MutationListContent)?.GetCellData()?.m_pCharacterOwn == c);

    /// <summary>
    /// Searches the inside and waiting lists together; Single throws when the id is in neither list
    /// or appears twice.
    /// </summary>
    static CharacterManager.CharacterOwn Own(int srl) => Me.m_lCharacterList.Concat(Me.m_lWaitCharacterList).Single(x => x.m_iId == srl);

    /// <summary>
    /// Returns the question only while the OK/Cancel panel is shown, else null.
    /// </summary>
    static string AskText(LobbyScene_Controller lobby) =>
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf ? lobby.m_pFeedBackPanel.m_pOkCancelPanel.transform.Find("Label").GetComponent<UILabel>().text : null;

    /// <summary>
    /// Looks up the displayed text for a language key, so asserts compare against what the player
    /// would read.
    /// </summary>
    static string Text(string key) => LanguageManager.GetInst().GetText(key);


    [Fact]
    public void UnlockingTheNextFloorPaysItsGoldAndOpensTheFloorAbove()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Unlocker");
        // Room 3 is selected by id; the asserts below expect 3000 gold to fall to 2900.
        lobby.m_pSelectRoom = lobby.GetRoomById(3);
        lobby.OpenUnLockRoomPanel();
        lobby.m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().UnLockFloorBtn();
        Game.Settle();
        Assert.False(Rooms.GetRoomFloorData(3).m_isLock);
        Assert.Equal(2900, Me.GetGold());
        Assert.False(lobby.m_pUnLockRoomPanel.activeSelf);
        // Unlocking makes the next floor exist in the lobby with its next-open marker shown.
        Assert.NotNull(lobby.GetRoomById(4));
        Assert.True(lobby.GetRoomById(4).m_pNextOpen.activeSelf);
        // The server's record must agree with the client on both gold and the new floor.
        Assert.Equal(2900, Game.Saved["gold"]);
        Assert.NotNull(Game.Saved.Floor(3));
    }

    [Fact]
    public void UpgradingARoomPaysItsLevelsPriceAndRaisesTheLevel()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Upgrader");
        // The price label reads 200 and the gold drops from 3000 to 2800, so the shown price is
        // what is charged.
        LobbyScene_RoomPanel panel = OpenRoom(lobby, Rest, LobbyScene_RoomPanel.PanelState.Live);
        Assert.Equal("200", panel.transform.Find("UpgradeBtn/Upgrade/Gold").GetComponent<UILabel>().text);
        panel.UpgradeFloor();
        Game.Settle();
        Assert.Equal(2, Rooms.GetRoomFloorData(Rest).m_iLevel);
        Assert.Equal(2800, Me.GetGold());
        // A finished upgrade closes the room panel.
        Assert.False(lobby.m_pRoomPanel.activeSelf);
        Assert.Equal(2, Game.Saved.Floor(Rest).I("level"));
        Assert.Equal(2800, Game.Saved["gold"]);
    }

    [Fact]
    public void ACitizenEntersARoomSlot()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Enterer");
        CharacterManager.CharacterOwn c = Me.m_lCharacterList[0];
        // Slot 2 of the gate, through the same taps a player would make.
        Enter(lobby, Gate, LobbyScene_RoomPanel.PanelState.Gate, 2, c);
        Assert.Null(Game.OkText(lobby));
        Assert.Same(c, Rooms.GetRoomFloorData(Gate).m_dWorkSlotList[2]);
        Assert.True(c.m_isSlotStart);
        Assert.False(lobby.m_pCitizenListPanel.activeSelf);
        LobbyScene_CharacterUnit unit = lobby.m_lCharacterUnitList.Single(u => u.m_pCharacterOwn == c);
        // Polls until the unit stands in its slot, failing if the 6000 limit passes first.
        Assert.True(Game.RunUntil(() => unit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry, 6000));   // walked (by the elevator) into the slot
        // The unit must end up on the gate's floor, not merely change state.
        Assert.Equal(lobby.GetRoomById(Gate).m_pFloorData.m_iNowFloor, unit.m_iNowFloor);
        // The server must record both the floor and the slot.
        var saved = Game.Saved.Char(c.m_iId);
        Assert.Equal(Gate, saved.I("shelterFloorId"));
        Assert.Equal(2, saved.I("shelterRoomSlot"));
    }

    [Fact]
    public void AnInjuredCitizenLeavesTheRestRoomWithTheHpItRested()
    {
        Game.NewPlayerInLobby("Leaver");
        int srl = Game.Saved.Chars[0].I("srl");
        LobbyScene_Controller lobby = Relaunch(p => { p.Char(srl)["hp"] = 10; p["tutorialDepth"] = 3; });   // the guide at "heal a citizen"
        CharacterManager.CharacterOwn c = Me.m_lCharacterList.Single(x => x.m_iId == srl);
        // Starting the rest is what clears the guide step set by the relaunch.
        Assert.False(Me.m_isGuideClear);
        Enter(lobby, Rest, LobbyScene_RoomPanel.PanelState.Live, 1, c);
        Assert.True(Me.m_isGuideClear);
        Assert.Same(c, Rooms.GetRoomFloorData(Rest).m_dWorkSlotList[1]);
        LobbyScene_CharacterUnit unit = lobby.m_lCharacterUnitList.Single(u => u.m_pCharacterOwn == c);
        Assert.True(Game.RunUntil(() => unit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry, 6000));
        Assert.Equal(lobby.GetRoomById(Rest).m_pFloorData.m_iNowFloor, unit.m_iNowFloor);
        // Moves only the server's start time back by 60 s; the HP gained is worked out by the
        // server from its own timestamp.
        Game.Saved.Char(srl)["shelterRoomTaskStartTs"] = Game.Saved.Char(srl).I("shelterRoomTaskStartTs") - 60;   // a minute of rest
        // SlotCancel on the resting citizen's cell, in a freshly opened panel.
        Cell<LobbyScene_CitizenListContent>(OpenRoom(lobby, Rest, LobbyScene_RoomPanel.PanelState.Live).m_pCitizenReuseGrid, c).SlotCancel();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.Empty(Rooms.GetRoomFloorData(Rest).m_dWorkSlotList);
        Assert.False(c.m_isSlotStart);
        // 60 s at 6 s per HP gives 10 HP on top of the 10 set before the relaunch, so 20.
        Assert.Equal(20, c.m_iHp);
        // Leaving a slot keeps the room panel open.
        Assert.True(lobby.m_pRoomPanel.activeSelf);
        Assert.Equal(0, Game.Saved.Char(srl).I("shelterFloorId"));
        Assert.Equal(20, Game.Saved.Char(srl).I("hp"));
    }

    [Fact]
    public void AMutantInTheShelterIsCuredOneStepOnceItsTimeHasPassed()
    {
        Game.NewPlayerInLobby("Curer");
        var mutant = GameServer.NewMutant();
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Cure); p.Chars.Add(mutant); });
        CharacterManager.CharacterOwn c = Own(mutant.I("srl"));
        // A mutant enters through the mutation list, and slot 1 is used.
        Enter(lobby, Cure, LobbyScene_RoomPanel.PanelState.Cure, 1, c);
        // While being cured the mutant counts among the characters inside.
        Assert.Contains(c, Me.m_lCharacterList);
        Assert.Same(c, Rooms.GetRoomFloorData(Cure).m_dWorkSlotList[1]);
        c.m_iSlotStartTime -= 61; Game.Saved.Char(c.m_iId)["shelterRoomTaskStartTs"] = c.m_iSlotStartTime;   // the first step's minute, and a second to spare: the client knows the server's clock to the second
        // Cure is asked for once the shifted time has passed.
        Cell<LobbyScene_MutationListContent>(OpenRoom(lobby, Cure, LobbyScene_RoomPanel.PanelState.Cure).m_pMutationReuseGrid, c).Cure();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.Equal(1, c.m_iCureCount);
        Assert.Equal(1, Game.Saved.Char(c.m_iId).I("cureCnt"));
    }

    [Fact]
    public void ACuredMutantBecomesACitizenWaitingOutside()
    {
        Game.NewPlayerInLobby("Changer");
        var mutant = GameServer.NewMutant();
        // Placed in the cure slot on the server before launch, with no time worked.
        Working(mutant, Cure, 1, 0);
        // Setting the cure count to the pollution level marks every step done, so the next Cure
        // turns the mutant into a citizen.
        mutant["cureCnt"] = mutant.I("pollutionLevel");
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Cure); p.Chars.Add(mutant); });
        CharacterManager.CharacterOwn c = Own(mutant.I("srl"));
        Cell<LobbyScene_MutationListContent>(OpenRoom(lobby, Cure, LobbyScene_RoomPanel.PanelState.Cure).m_pMutationReuseGrid, c).Cure();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // The cured character leaves the inside list for the waiting list.
        Assert.Contains(c, Me.m_lWaitCharacterList);
        Assert.DoesNotContain(c, Me.m_lCharacterList);
        // Grade 2 is expected after the change, both in the client and on the server.
        Assert.Equal(2, c.m_pData.m_iGrade);
        Assert.Empty(Rooms.GetRoomFloorData(Cure).m_dWorkSlotList);
        // The change ends with the citizen's info panel shown.
        Assert.True(lobby.m_pCitizenInfoPanel.activeSelf);
        var saved = Game.Saved.Char(c.m_iId);
        Assert.Equal(2, saved.I("grade"));
        Assert.Equal(0, saved.I("shelterFloorId"));
        Assert.False((bool)saved["isInside"]);
    }

    [Fact]
    public void StoppingACureSendsTheMutantAway()
    {
        Game.NewPlayerInLobby("Stopper");
        var mutant = GameServer.NewMutant();
        Working(mutant, Cure, 1, 0);
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Cure); p.Chars.Add(mutant); });
        CharacterManager.CharacterOwn c = Own(mutant.I("srl"));
        // Removing a mutant asks first; nothing is sent before OK.
        Cell<LobbyScene_MutationListContent>(OpenRoom(lobby, Cure, LobbyScene_RoomPanel.PanelState.Cure).m_pMutationReuseGrid, c).RemoveSlotCharacter();
        Assert.Equal(Text("MUTATION_CURE_CANCEL"), AskText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // Stopping a cure removes the mutant entirely: from the list, from the lobby's units, from
        // the slot, and from the server.
        Assert.DoesNotContain(c, Me.m_lCharacterList);
        Assert.DoesNotContain(lobby.m_lCharacterUnitList, u => u.m_pCharacterOwn == c);
        Assert.Empty(Rooms.GetRoomFloorData(Cure).m_dWorkSlotList);
        Assert.True(lobby.m_pRoomPanel.activeSelf);
        Assert.DoesNotContain(Game.Saved.Chars, x => x.I("srl") == c.m_iId);
    }

    [Fact]
    public void CollectingGoldPaysWhatTheProductionRoomsShow()
    {
        Game.NewPlayerInLobby("Producer");
        int srl = Game.Saved.Chars[0].I("srl");
        // The last collection was an hour ago, and one worker has 10 s in the gold room.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Gold); Working(p.Char(srl), Gold, 1, 10); p["lastProductTs"] = GameServer.Now - 3600; });
        int shown = Rooms.GetTotalProductionAmount();
        // The total must equal the gold room's own amount, so no other open room adds to it.
        Assert.Equal(Rooms.GetProductionAmount(Rooms.GetRoomFloorData(Gold)), shown);
        Assert.True(shown > 10);   // the room's 10 and its worker's share
        lobby.CreateGold();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // Gold grows by exactly the amount shown, and the collection count becomes 1.
        Assert.Equal(3000 + shown, Me.GetGold());
        Assert.Equal(1, Me.m_iCreateGoldCount);
        Assert.Equal(3000 + shown, Game.Saved["gold"]);
        Assert.Equal(1, Game.Saved["productCnt"]);
    }

    [Fact]
    public void AWorkerCollectsTheExperienceOfItsTimeInAProductionRoom()
    {
        Game.NewPlayerInLobby("Trainee");
        int srl = Game.Saved.Chars[0].I("srl");
        // 150 minutes of work in the gold room.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Gold); Working(p.Char(srl), Gold, 1, 60 * 150); });
        CharacterManager.CharacterOwn c = Own(srl);
        Assert.True(CharacterManager.GetInst().GetNowExp(c) >= 100);   // the controller's tap check for a level-up
        lobby.m_pLobbyWebRequest.UpdateExp(srl);
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // The stored experience is exactly 100, which the level table turns into level 2.
        Assert.Equal(100, c.GetExp());
        Assert.Equal(2, CharacterManager.GetInst().GetCitizenLevelByExp(c.GetExp()));
        Assert.Equal(100, Game.Saved.Char(srl).I("exp"));
    }

    [Fact]
    public void AWorkshopWorkerStartsARecipeWithItsMaterialsAndGold()
    {
        Game.NewPlayerInLobby("Crafter");
        int srl = Game.Saved.Chars[0].I("srl");
        // Recipe 1 is known, three of item 101 are held, and the worker has just started in the
        // workshop.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Workshop); p.Recipes.Add(1); p.AddItem(0, 101, 3); Working(p.Char(srl), Workshop, 1, 0); });
        CharacterManager.CharacterOwn c = Own(srl);
        Cell<LobbyScene_CitizenListContent>(OpenRoom(lobby, Workshop, LobbyScene_RoomPanel.PanelState.Product).m_pCitizenReuseGrid, c).SelectItemRecipe();
        Assert.True(lobby.m_pItemRecipeListPanel.activeSelf);
        // The recipe list holds exactly one entry, the recipe added above.
        lobby.m_pItemRecipeListTable.GetComponentsInChildren<LobbyScene_ItemRecipeListContent>().Single().SelectRecipe();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.Equal(1, c.m_iProductItemRecipeId);
        Assert.True(c.m_isSlotStart);
        // Starting costs 100 gold and two of item 101, leaving one.
        Assert.Equal(2900, Me.GetGold());
        Assert.Equal(1, InventoryManager.GetInst().m_lItemInventory.Single(i => i.m_iId == 101).m_iCount);
        // Choosing a recipe closes its list and leaves the room panel open.
        Assert.False(lobby.m_pItemRecipeListPanel.activeSelf);
        Assert.True(lobby.m_pRoomPanel.activeSelf);
        Assert.Equal(1, Game.Saved.Char(srl).I("itemRecipeId"));
        Assert.Equal(1, Game.Saved.Count(0, 101));
        Assert.Equal(2900, Game.Saved["gold"]);
    }

    [Fact]
    public void AFinishedRecipeGivesItsItem()
    {
        Game.NewPlayerInLobby("Maker");
        int srl = Game.Saved.Chars[0].I("srl");
        // 61 s into recipe 1, one second past its minute.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Workshop); p.Recipes.Add(1); Working(p.Char(srl), Workshop, 1, 61); p.Char(srl)["itemRecipeId"] = 1; });
        CharacterManager.CharacterOwn c = Own(srl);
        Assert.True(c.m_isSlotStart);
        Cell<LobbyScene_CitizenListContent>(OpenRoom(lobby, Workshop, LobbyScene_RoomPanel.PanelState.Product).m_pCitizenReuseGrid, c).ProductComplete();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // Completion clears the recipe and the slot's running flag, and gives one item 201.
        Assert.Equal(0, c.m_iProductItemRecipeId);
        Assert.False(c.m_isSlotStart);
        Assert.Equal(1, InventoryManager.GetInst().m_lItemInventory.Single(i => i.m_iId == 201).m_iCount);
        Assert.True(lobby.m_pProductItemResultPanel.activeSelf);
        Assert.Equal(1, Game.Saved.Count(0, 201));
        Assert.Equal(0, Game.Saved.Char(srl).I("itemRecipeId"));
    }

    [Fact]
    public void RepairingTheGateReopensTheGatePanel()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Repairer");
        // Repair asks for confirmation first.
        OpenRoom(lobby, Gate, LobbyScene_RoomPanel.PanelState.Gate).RepairGate();
        Assert.True(lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf);
        // The room panel is closed before OK, so the assert below shows the repair reopening it in
        // Gate state.
        lobby.CloseRoomPanel();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        Assert.True(lobby.m_pRoomPanel.activeSelf);
        Assert.Equal(LobbyScene_RoomPanel.PanelState.Gate, lobby.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().GetPanelState());
        // The repair leaves the 3000 gold as it was.
        Assert.Equal(3000, Game.Saved["gold"]);
    }

    [Fact]
    public void AFloorOpensOnlyAsTheNextOneAndWithItsConditionsMet()
    {
        Game.NewPlayerInLobby("Locked");
        // Floors up to id 3 are open and every citizen is given job 2, so no citizen of job 1
        // exists.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, 3); foreach (var c in p.Chars) c["jobId"] = 2; });
        Assert.Equal(1, Rooms.GetFloorUnlockCondition(Rooms.GetRoomFloorData(4).m_aUnlockConditionId[0]).m_iType);   // a citizen of job 1
        lobby.m_pSelectRoom = lobby.GetRoomById(4);
        lobby.OpenUnLockRoomPanel();
        // The lock marker shows the unmet condition, and the unlock button sends nothing.
        Assert.True(lobby.m_pUnLockRoomPanel.transform.Find("RoomInfo/IsLock").gameObject.activeSelf);
        lobby.m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().UnLockFloorBtn();
        Assert.False(WebServer.Instance.GetIsRequesting());
        foreach (int floor in new[] { 4, 5 })   // sent anyway: without the condition, and past the next floor
        {
            lobby.m_pLobbyWebRequest.UnlockFloor(floor);
            Game.Settle();
            Assert.Equal(Text("ROOM_UNLOCK_ERROR_1"), Game.OkText(lobby));
            lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
            // Both refused floors stay locked and are absent from the server.
            Assert.True(Rooms.GetRoomFloorData(floor).m_isLock);
            Assert.Null(Game.Saved.Floor(floor));
        }
        Assert.Equal(3000, Me.GetGold());
        Assert.Equal(3000, Game.Saved["gold"]);
    }

    [Fact]
    public void UpgradingIsRefusedWithoutTheGoldAndAtTheLastLevel()
    {
        Game.NewPlayerInLobby("Poor");
        // 100 gold, and the gate already at level 2.
        LobbyScene_Controller lobby = Relaunch(p => { p["gold"] = 100; p.Floor(Gate)["level"] = 2; });
        LobbyScene_RoomPanel panel = OpenRoom(lobby, Rest, LobbyScene_RoomPanel.PanelState.Live);
        panel.UpgradeFloor();
        // The client asks the player to go to the market instead of sending.
        Assert.Equal(Text("LACK_GOLD_GO_MARKET"), AskText(lobby));
        Assert.False(WebServer.Instance.GetIsRequesting());
        // UpgradeFloor acts on the selected room, Rest here; the server refuses it for lack of
        // gold.
        lobby.m_pLobbyWebRequest.UpgradeFloor();   // sent anyway
        Game.Settle();
        Assert.Equal(Text("ROOM_UPGRADE_ERROR_1"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        panel = OpenRoom(lobby, Gate, LobbyScene_RoomPanel.PanelState.Gate);
        // The gate's Max marker shows that level 2 is its last level.
        Assert.True(panel.transform.Find("UpgradeBtn/Max").gameObject.activeSelf);
        // With the gate now selected, the server refuses the upgrade past the last level.
        lobby.m_pLobbyWebRequest.UpgradeFloor();
        Game.Settle();
        Assert.Equal(Text("ROOM_UPGRADE_ERROR_1"), Game.OkText(lobby));
        Assert.Equal(1, Rooms.GetRoomFloorData(Rest).m_iLevel);
        Assert.Equal(2, Rooms.GetRoomFloorData(Gate).m_iLevel);
        Assert.Equal(100, Me.GetGold());
        Assert.Equal(1, Game.Saved.Floor(Rest).I("level"));
        Assert.Equal(2, Game.Saved.Floor(Gate).I("level"));
        Assert.Equal(100, Game.Saved["gold"]);
    }

    [Fact]
    public void AnOccupiedSlotOrABusyCitizenIsRefused()
    {
        Game.NewPlayerInLobby("Crowded");
        int first = Game.Saved.Chars[0].I("srl"), second = Game.Saved.Chars[1].I("srl");
        // The first citizen already works in the gate's slot 1.
        LobbyScene_Controller lobby = Relaunch(p => Working(p.Char(first), Gate, 1, 0));
        Assert.Equal(LobbyScene_CharacterUnit.NextPos.DestinationType.GateSlotEntry,           // the gate's worker waits at its door
            lobby.m_lCharacterUnitList.Single(u => u.m_pCharacterOwn.m_iId == first).GetNextPos().m_eMoveState);
        lobby.m_pSelectRoom = lobby.GetRoomById(Gate);
        // Two refusals: the second citizen into the occupied slot 1, and the first citizen,
        // already busy, into slot 2.
        foreach (var (srl, slot) in new[] { (second, 1), (first, 2) })
        {
            // Selections are set directly, bypassing the panel's checks, so the server alone
            // decides.
            lobby.m_pSelectSlot = Rooms.GetRoomSlotData(lobby.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).First(x => x.m_iSlot == slot);
            lobby.m_pSelectCharacter = Own(srl);
            lobby.m_pLobbyWebRequest.RoomSlotEntry(true);
            Game.Settle();
            Assert.Equal(Text("SLOT_ENTRY_ERROR_1"), Game.OkText(lobby));
            lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        }
        // Only the first citizen remains in the gate, still in slot 1.
        Assert.Equal(first, Rooms.GetRoomFloorData(Gate).m_dWorkSlotList.Single().Value.m_iId);
        Assert.Equal(0, Game.Saved.Char(second).I("shelterFloorId"));
        Assert.Equal(1, Game.Saved.Char(first).I("shelterRoomSlot"));
    }

    [Fact]
    public void GoldIsCollectedOnlyOnceItsWaitIsOver()
    {
        Game.NewPlayerInLobby("Early");
        int srl = Game.Saved.Chars[0].I("srl");
        // The last collection is now, so the wait has not passed.
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Gold); Working(p.Char(srl), Gold, 1, 10); p["lastProductTs"] = GameServer.Now; });
        // The client call sends nothing while the wait lasts.
        lobby.CreateGold();
        Assert.False(WebServer.Instance.GetIsRequesting());
        lobby.m_pLobbyWebRequest.CreateGold();   // sent anyway
        Game.Settle();
        Assert.Equal(Text("CREATE_GOLD_ERROR_1"), Game.OkText(lobby));
        // Gold and the collection count stay at their starting values on both sides.
        Assert.Equal(3000, Me.GetGold());
        Assert.Equal(0, Me.m_iCreateGoldCount);
        Assert.Equal(3000, Game.Saved["gold"]);
        Assert.Equal(0, Game.Saved["productCnt"]);
    }

    [Fact]
    public void ACureStepWaitsForItsTimeUnlessRubiesSpeedItUp()
    {
        Game.NewPlayerInLobby("Patient");
        var mutant = GameServer.NewMutant();
        Working(mutant, Cure, 1, 0);
        LobbyScene_Controller lobby = Relaunch(p => { OpenUpTo(p, Cure); p.Chars.Add(mutant); });
        CharacterManager.CharacterOwn c = Own(mutant.I("srl"));
        LobbyScene_MutationListContent cell = Cell<LobbyScene_MutationListContent>(OpenRoom(lobby, Cure, LobbyScene_RoomPanel.PanelState.Cure).m_pMutationReuseGrid, c);
        // A cure step started just now: the client declines to send.
        cell.Cure();
        Assert.False(WebServer.Instance.GetIsRequesting());
        // Sent directly, the server refuses the step as too early.
        lobby.m_pLobbyWebRequest.CureMutation(false, false);   // sent anyway
        Game.Settle();
        Assert.Equal(Text("MUTATION_CURE_ERROR_1"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        // Changing to a citizen is refused too, since no step is done.
        lobby.m_pLobbyWebRequest.ChangeMutation(false);   // not cured yet
        Game.Settle();
        Assert.Equal(Text("MUTATION_CHANGE_CITIZEN_ERROR_1"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        Assert.Equal(0, c.m_iCureCount);
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("cureCnt"));
        // Grade 1 before the change, against the grade 2 a completed cure gives.
        Assert.Equal(1, Game.Saved.Char(c.m_iId).I("grade"));

        cell.RubyCure();   // the first step's minute left: one lot of rubies
        // The question names one lot of rubies and the mutant's name.
        Assert.Equal(LanguageManager.GetInst().GetText("MUTATION_POLLUTION_LEVEL_ACCEL_CURE", "1", c.m_pData.m_strName), AskText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(1, c.m_iCureCount);
        // One lot costs one ruby: 30 becomes 29 on both sides.
        Assert.Equal(29, Me.GetRuby());
        Assert.Equal(1, Game.Saved.Char(c.m_iId).I("cureCnt"));
        Assert.Equal(29, Game.Saved["ruby"]);
    }

    [Fact]
    public void SpeedingUpTheRestHealsFullyForTheRubiesShown()
    {
        Game.NewPlayerInLobby("Hurried");
        int srl = Game.Saved.Chars[0].I("srl");
        // HP 1, just entered the rest room, with 5 rubies.
        LobbyScene_Controller lobby = Relaunch(p => { p.Char(srl)["hp"] = 1; Working(p.Char(srl), Rest, 1, 0); p["ruby"] = 5; });
        CharacterManager.CharacterOwn c = Own(srl);
        // Read before the speed-up, to compare with the healed HP.
        int max = CharacterManager.GetInst().GetMaxHp(c);
        Cell<LobbyScene_CitizenListContent>(OpenRoom(lobby, Rest, LobbyScene_RoomPanel.PanelState.Live).m_pCitizenReuseGrid, c).RubyHpCure();
        int price = 2;   // over 600 s of rest left (6 s an hp): two lots of HP_CURE_ACCEL_RUBY
        Assert.Equal(LanguageManager.GetInst().GetText("CITIZEN_HP_ACCEL_CURE", price.ToString(), c.m_pData.m_strName), AskText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Null(Game.OkText(lobby));
        // A paid speed-up heals to full HP and frees the slot.
        Assert.Equal(max, c.m_iHp);
        Assert.Empty(Rooms.GetRoomFloorData(Rest).m_dWorkSlotList);
        // 5 rubies less the 2 asked leaves 3.
        Assert.Equal(5 - price, Me.GetRuby());
        Assert.Equal(max, Game.Saved.Char(srl).I("hp"));
        Assert.Equal(5 - price, Game.Saved["ruby"]);
    }

    [Fact]
    public void TheWorkshopRefusesMissingMaterialsAndUnfinishedItemsUnlessRubiesSpeedThemUp()
    {
        Game.NewPlayerInLobby("Hasty");
        // One idle worker and one already busy on recipe 1, both in the workshop.
        int idle = Game.Saved.Chars[0].I("srl"), busy = Game.Saved.Chars[1].I("srl");
        LobbyScene_Controller lobby = Relaunch(p =>
        {
            OpenUpTo(p, Workshop); p.Recipes.Add(1);
            Working(p.Char(idle), Workshop, 1, 0);
            Working(p.Char(busy), Workshop, 2, 0); p.Char(busy)["itemRecipeId"] = 1;
        });
        lobby.m_pSelectCharacter = Own(idle);
        lobby.m_pLobbyWebRequest.ProductItemStart(1);   // no materials in the inventory
        Game.Settle();
        Assert.Equal(Text("SELECT_PRODUCT_ITEM_ERROR_1"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        lobby.m_pSelectCharacter = Own(busy);
        lobby.m_pLobbyWebRequest.ProductItem(false, 1);   // the minute isn't over
        Game.Settle();
        Assert.Equal(Text("PRODUCT_ITEM_ERROR_1"), Game.OkText(lobby));
        lobby.m_pFeedBackPanel.m_pOkPanel.OkBtn();
        // The refused start leaves no recipe, no gold spent and no item made.
        Assert.Equal(0, Own(idle).m_iProductItemRecipeId);
        Assert.Equal(0, Game.Saved.Char(idle).I("itemRecipeId"));
        Assert.Equal(3000, Game.Saved["gold"]);
        Assert.Equal(0, Game.Saved.Count(0, 201));

        // The busy worker's cell offers the ruby speed-up.
        Cell<LobbyScene_CitizenListContent>(OpenRoom(lobby, Workshop, LobbyScene_RoomPanel.PanelState.Product).m_pCitizenReuseGrid, Own(busy)).RubyProduct();
        // The question names one lot and item 201.
        Assert.Equal(LanguageManager.GetInst().GetText("PRODUCT_ITEM_ACCEL", "1", Text("ITEM_201")), AskText(lobby));
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        // One ruby buys the item: rubies go from 30 to 29 and one item 201 appears on both sides.
        Assert.Equal(1, InventoryManager.GetInst().m_lItemInventory.Single(i => i.m_iId == 201).m_iCount);
        Assert.Equal(29, Me.GetRuby());
        Assert.Equal(1, Game.Saved.Count(0, 201));
        Assert.Equal(29, Game.Saved["ruby"]);
    }
}
