/*
 * Drives the lobby's citizen screens end to end. Each test starts a fresh player in the lobby,
 * either with Game.NewPlayerInLobby or with Game.Seeded, whose callback edits the player's record
 * first. It then acts through the panels' buttons, or by calling the lobby's web request methods
 * directly. Game.Settle is called before the outcome is checked, both in the managers' in-memory
 * state and in the saved record read through Game.Saved. Refusals are checked by the ok panel's
 * text, read with Game.OkText, and by the state staying as it was. The fixed numbers (3000 gold,
 * 30 ruby, three citizens) are a new player's starting values as these tests expect them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Citizens in the lobby: rename, gold level-up, equipment, banish, moving in, rp cure, desires.
public class CitizenTests
{
    /// <summary>
    /// The property calls GetInst() on every use, not once.
    /// </summary>
    static PlayerManager Me => PlayerManager.GetInst();



    /// <summary>
    /// Opens the citizen list in the given state and returns the row components of the grid's
    /// active children, in child order. Inactive children, and children without a
    /// LobbyScene_CitizenListContent, are dropped, so the count matches the rows on show.
    /// </summary>
    static List<LobbyScene_CitizenListContent> Rows(LobbyScene_Controller lobby, LobbyScene_CitizenListPanel.PanelState state)
    {
        lobby.OpenCitizenListPanel(state, true);
        Transform grid = lobby.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid.transform;
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).gameObject).Where(g => g.activeSelf)
            .Select(g => g.GetComponent<LobbyScene_CitizenListContent>()).Where(c => c != null).ToList();
    }

    // the citizen list's first row tapped: the info panel opens on that citizen
    static LobbyScene_CitizenInfoPanel OpenFirstCitizen(LobbyScene_Controller lobby)
    {
        // SendMessage calls the first row's OnClick by name, in place of a tap; the info panel
        // must be active afterwards or the helper fails.
        Rows(lobby, LobbyScene_CitizenListPanel.PanelState.AllShow).First().gameObject.SendMessage("OnClick");
        LobbyScene_CitizenInfoPanel info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        Assert.True(info.gameObject.activeSelf);
        return info;
    }

    [Fact]
    public void RenamingACitizenKeepsTheNewName()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Namer");
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        info.OpenChangeName();
        // The new name goes into the UIInput under the change-name panel, where a player would
        // type it.
        info.m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>().value = "Bob Smith";
        info.ChangeNameBtn();
        Game.Settle();
        // The name must change both in memory and in the saved record, and the change-name panel
        // must close.
        Assert.Equal("Bob Smith", c.m_pData.m_strName);
        Assert.False(info.m_pChangeNameBack.activeSelf);
        Assert.Equal("Bob Smith", Game.Saved.Char(c.m_iId)["name"].ToString());
    }

    [Fact]
    public void AnInvalidNameIsRefusedAndNothingChanges()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Namer2");
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        string before = c.m_pData.m_strName;
        // Two refused inputs: one with an underscore and punctuation, one of spaces only. Each
        // round reopens the panel and expects the same CHANGE_NAME_ERROR_1 text, with the old name
        // kept in memory and in the save.
        foreach (string bad in new[] { "Bad_Name!", "  " })
        {
            info.OpenChangeName();
            info.m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>().value = bad;
            info.ChangeNameBtn();
            Game.Settle();
            Assert.Equal(LanguageManager.GetInst().GetText("CHANGE_NAME_ERROR_1"), Game.OkText(lobby));
            Assert.Equal(before, c.m_pData.m_strName);
            Assert.Equal(before, Game.Saved.Char(c.m_iId)["name"].ToString());
        }
    }

    [Fact]
    public void GoldLevelUpPaysEachTryUntilTheCitizenRises()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Leveler");
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        Assert.True(info.m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.activeSelf);
        info.OpenLevelUp();
        // cost is the gold price of one level-1 try, read before the loop.
        int tries = 0, cost = CharacterManager.GetInst().GetCitizenLevelData(1).m_iLevelUpGold;
        // Capped at 10 tries, so a level-up that never succeeds ends the loop and fails at the
        // level check below instead of hanging.
        while (CharacterManager.GetInst().GetCitizenLevelByExp(c.GetExp()) == 1 && tries < 10)
        {
            info.LevelUpBtn();
            Game.Settle();
            tries++;
            // While the citizen stays at level 1, the fail counter must equal the tries so far. It
            // is checked only after failed tries, because a success resets it to 0, as asserted
            // after the loop.
            if (CharacterManager.GetInst().GetCitizenLevelByExp(c.GetExp()) == 1)
                Assert.Equal(tries, Me.m_iLevelUpFailCount);
        }
        Assert.Equal(2, CharacterManager.GetInst().GetCitizenLevelByExp(c.GetExp()));
        Assert.Equal(0, Me.m_iLevelUpFailCount);
        // Every try is paid, failed or not. With a cost of 100 and success on the third try, gold
        // must be 3000 - 3 * 100 = 2700.
        Assert.Equal(3000 - tries * cost, Me.GetGold());
        Assert.Equal("Lv.2", info.m_pLevelUpBack.transform.Find("Result/NowLevel").GetComponent<UILabel>().text);
        // Rising a level also refills rp to the citizen's maximum, and exp, rp and gold must all
        // match the save.
        Assert.Equal(CharacterManager.GetInst().GetMaxRp(c), c.m_iRp);
        var saved = Game.Saved.Char(c.m_iId);
        Assert.Equal(c.GetExp(), saved.I("exp"));
        Assert.Equal(c.m_iRp, saved.I("rp"));
        Assert.Equal(Me.GetGold(), Game.Saved["gold"]);
    }

    [Fact]
    public void GoldLevelUpNeedsTheGoldAndStopsAtTheLastLevel()
    {
        // Gold 50 and exp 1000 on the first citizen. Single then requires that citizen to be the
        // only one with exactly 1000 exp.
        LobbyScene_Controller lobby = Game.Seeded("Capped", p => { p["gold"] = 50; p.Chars[0]["exp"] = 1000; });
        CharacterManager.CharacterOwn top = Me.m_lCharacterList.Single(x => x.GetExp() == 1000);
        lobby.m_pSelectCharacter = top;
        lobby.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ListSelect);
        LobbyScene_CitizenInfoPanel info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        // At this level the info panel hides the level-up button, so the request is sent straight
        // through the web request object to check the refusal.
        Assert.False(info.m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.activeSelf);
        lobby.m_pLobbyWebRequest.GoldLevelUp(top.m_iId, 0);
        Game.Settle();
        // The refusal must show in the ok panel as exactly this text, and the saved exp must stay
        // 1000.
        Assert.Equal("character/lvUpByGold\n1", Game.OkText(lobby));
        Assert.Equal(1000, Game.Saved.Char(top.m_iId).I("exp"));

        // Second case: another citizen, not at the top level, but with only 50 gold.
        lobby.m_pSelectCharacter = Me.m_lCharacterList.First(x => x != top);
        lobby.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ListSelect);
        info.OpenLevelUp();
        info.LevelUpBtn();
        // An ok/cancel panel is already up before Game.Settle. Afterwards nothing has been paid or
        // gained: saved exp 0 and gold still 50.
        Assert.True(lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf);
        Game.Settle();
        Assert.Equal(0, Game.Saved.Char(lobby.m_pSelectCharacter.m_iId).I("exp"));
        Assert.Equal(50, Game.Saved["gold"]);
    }

    [Fact]
    public void EquippingAMaskFromTheInventoryPutsItOn()
    {
        // The player gets item 301 and every citizen starts without a mask.
        LobbyScene_Controller lobby = Game.Seeded("Equipper", p => { p.AddItem(0, 301, 1); foreach (var ch in p.Chars) ch["itemMaskId"] = 0; });
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        info.OpenCharacterInfoMask();
        LobbyScene_EquipItemPanel equip = lobby.m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>();
        Assert.True(equip.gameObject.activeSelf);
        // The inventory row for item 301 is tapped through OnClick and the confirmation accepted.
        equip.m_pEquipItemListTable.GetComponentsInChildren<LobbyScene_ItemListContent>().Single(r => r.m_pItemOwn.m_iId == 301).SendMessage("OnClick");
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        // Slot 3 is the slot the saved itemMaskId follows in these tests. The item must leave the
        // inventory (saved Count(0, 301) is 0), and the equip panel must close back to the info
        // panel.
        Assert.Equal(301, c.GetEquipItemData(3).m_iId);
        Assert.DoesNotContain(InventoryManager.GetInst().m_lItemInventory, i => i.m_iId == 301);
        Assert.False(equip.gameObject.activeSelf);
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal(301, Game.Saved.Char(c.m_iId).I("itemMaskId"));
        Assert.Equal(0, Game.Saved.Count(0, 301));
    }

    [Fact]
    public void TakingAnItemOffPaysItsClearRubyAndReturnsItToTheInventory()
    {
        // Every citizen starts wearing item 302.
        LobbyScene_Controller lobby = Game.Seeded("Unequipper", p => { foreach (var ch in p.Chars) ch["itemMaskId"] = 302; });
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        info.OpenCharacterInfoMask();
        LobbyScene_EquipItemPanel equip = lobby.m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>();
        // ClearItem asks for confirmation. After OK, item 302 is back in the inventory with count
        // 1, and ruby falls from 30 to 20, a clear price of 10.
        equip.ClearItem();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Null(c.GetEquipItemData(3));
        Assert.Equal(1, InventoryManager.GetInst().m_lItemInventory.Single(i => i.m_iId == 302).m_iCount);
        Assert.Equal(30 - 10, Me.GetRuby());
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("itemMaskId"));
        Assert.Equal(1, Game.Saved.Count(0, 302));
        Assert.Equal(20, Game.Saved["ruby"]);
    }

    [Fact]
    public void EquippingAnItemNotInTheInventoryIsRefused()
    {
        LobbyScene_Controller lobby = Game.Seeded("NoMask", p => { foreach (var ch in p.Chars) ch["itemMaskId"] = 0; });
        CharacterManager.CharacterOwn c = Me.m_lCharacterList[0];
        // Sent directly with item 301 for slot 3, since the player holds no 301 to pick from the
        // panels.
        lobby.m_pLobbyWebRequest.EquipItem(c.m_iId, 3, 301, false);
        Game.Settle();
        Assert.Equal(LanguageManager.GetInst().GetText("EQUIP_ITEM_ERROR_1"), Game.OkText(lobby));
        Assert.Null(c.GetEquipItemData(3));
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("itemMaskId"));
    }

    [Fact]
    public void BanishingACitizenRemovesItAndGivesBanishPoints()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Banisher");
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        // Read before banishing, while the citizen is still on the list.
        int points = CharacterManager.GetInst().GetCharacterBanishPoint(c);
        info.KickBtn();
        // KickBtn only opens the banish confirmation; the banish itself follows its OkBtn.
        Assert.True(lobby.m_pFeedBackPanel.m_pBanishOkCancelPanel.gameObject.activeSelf);
        lobby.m_pFeedBackPanel.m_pBanishOkCancelPanel.OkBtn();
        Game.Settle();
        // The citizen must be gone from the player's list, the save and the lobby's unit list;
        // null entries in the unit list are skipped by the check.
        Assert.DoesNotContain(c, Me.m_lCharacterList);
        Assert.Equal(points, Me.GetBanishPoint());
        Assert.DoesNotContain(Game.Saved.Chars, x => x.I("srl") == c.m_iId);
        Assert.Equal(points, Game.Saved["banishPoint"]);
        Assert.DoesNotContain(lobby.m_lCharacterUnitList, u => u != null && u.m_pCharacterOwn == c);
    }

    [Fact]
    public void ALockedOrTheLastCitizenIsNotBanished()
    {
        // Only the first citizen is kept, so banishing it would leave none.
        LobbyScene_Controller lobby = Game.Seeded("Keeper", p => p.Chars.RemoveRange(1, p.Chars.Count - 1));
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        info.KickBtn();
        // Checked without Game.Settle: the refusal shows at once.
        Assert.Equal(LanguageManager.GetInst().GetText("CITIZEN_MINIMUM"), Game.OkText(lobby));

        lobby = Game.NewPlayerInLobby("Locker");
        info = OpenFirstCitizen(lobby);
        // Second case: a locked citizen of a fresh player. LOCK_CHARACTER shows, the banish
        // confirmation never opens, and after settling the save still holds three citizens.
        info.LockBtn();
        info.KickBtn();
        Assert.Equal(LanguageManager.GetInst().GetText("LOCK_CHARACTER"), Game.OkText(lobby));
        Assert.False(lobby.m_pFeedBackPanel.m_pBanishOkCancelPanel.gameObject.activeSelf);
        Game.Settle();
        Assert.Equal(3, Game.Saved.Chars.Count);
    }

    [Fact]
    public void BanishingAllWaitingCitizensGivesTheirPointsAfterTheRareWarning()
    {
        // Adds two waiting citizens with rareType 1 and 2 to the player's own.
        LobbyScene_Controller lobby = Game.Seeded("Sender", p => { for (int i = 1; i <= 2; i++) { var c = GameServer.NewCitizen(1); c["rareType"] = i; p.Chars.Add(c); } });
        Assert.Equal(2, Rows(lobby, LobbyScene_CitizenListPanel.PanelState.InComeWait).Count);
        // Expected points are summed over the waiting list before it empties.
        int points = Me.m_lWaitCharacterList.Sum(x => CharacterManager.GetInst().GetCharacterBanishPoint(x));
        lobby.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().AllRemoveBtn();
        lobby.m_pFeedBackPanel.m_pBanishOkCancelPanel.OkBtn();
        // After the banish OK both are still waiting, because a second confirmation, the rare
        // warning, must first be accepted in the ok/cancel panel.
        Assert.Equal(2, Me.m_lWaitCharacterList.Count);
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Empty(Me.m_lWaitCharacterList);
        Assert.Equal(points, Me.GetBanishPoint());
        // Afterwards the banish point panel shows, and the save is back to the three citizens
        // inside.
        Assert.True(lobby.m_pBanishPointPanel.activeSelf);
        Assert.Equal(3, Game.Saved.Chars.Count);
        Assert.Equal(points, Game.Saved["banishPoint"]);
    }

    [Fact]
    public void BanishingAWaitingMutantGivesNoPoints()
    {
        // Two mutants wait; the first active row of the mutation grid is the one removed.
        LobbyScene_Controller lobby = Game.Seeded("Guard", p => { p.Chars.Add(GameServer.NewMutant()); p.Chars.Add(GameServer.NewMutant()); });
        lobby.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.InComeWait, true);
        Transform grid = lobby.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().m_pReuseGrid.transform;
        LobbyScene_MutationListContent row = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<LobbyScene_MutationListContent>()).First(r => r.gameObject.activeSelf);
        CharacterManager.CharacterOwn m = row.GetCharacterOwn();
        row.RemoveWaitCharacter();
        lobby.m_pFeedBackPanel.m_pBanishOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.DoesNotContain(m, Me.m_lWaitCharacterList);
        // One mutant stays in the grid's data, and the removed one gives 0 banish points in memory
        // and in the save.
        Assert.Single(lobby.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().m_pReuseGrid.DataList);
        Assert.Equal(0, Me.GetBanishPoint());
        Assert.DoesNotContain(Game.Saved.Chars, x => x.I("srl") == m.m_iId);
        Assert.Equal(0, Game.Saved["banishPoint"]);
    }

    [Fact]
    public void AWaitingCitizenMovesInside()
    {
        int srl = 0;
        // srl is set inside the seed callback and read after Seeded returns, so the test relies on
        // the callback having run by then.
        LobbyScene_Controller lobby = Game.Seeded("Host", p => { var c = GameServer.NewCitizen(1); srl = c.I("srl"); p.Chars.Add(c); });
        Assert.Contains(Me.m_lWaitCharacterList, x => x.m_iId == srl);
        // InComeRoom on the waiting row must move the citizen from the waiting list to the citizen
        // list and save it with isInside true.
        Rows(lobby, LobbyScene_CitizenListPanel.PanelState.InComeWait).Single(r => r.GetCharacterOwn().m_iId == srl).InComeRoom();
        Game.Settle();
        Assert.Contains(Me.m_lCharacterList, x => x.m_iId == srl);
        Assert.DoesNotContain(Me.m_lWaitCharacterList, x => x.m_iId == srl);
        Assert.True(Game.Saved.Char(srl)["isInside"].GetValue<bool>());
    }

    [Fact]
    public void RpCureFromTheInfoPanelAndTheListPaysGoldPerMissingPoint()
    {
        // All citizens start at rp 0.
        LobbyScene_Controller lobby = Game.Seeded("Healer", p => { foreach (var ch in p.Chars) ch["rp"] = 0; });
        LobbyScene_CitizenInfoPanel info = OpenFirstCitizen(lobby);
        CharacterManager.CharacterOwn c = lobby.m_pSelectCharacter;
        // Full price at level 1 is the maximum rp times the per-point gold. With a maximum of 10
        // and 5 gold a point, that is 50, leaving 3000 - 50 = 2950.
        int cost = CharacterManager.GetInst().GetMaxRp(c) * CharacterManager.GetInst().GetCitizenLevelData(1).m_iRpCureGold;
        info.RpCureBtn();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(CharacterManager.GetInst().GetMaxRp(c), c.m_iRp);
        Assert.Equal(3000 - cost, Me.GetGold());
        Assert.Equal(c.m_iRp, Game.Saved.Char(c.m_iId).I("rp"));

        // The list-row cure picks a citizen still at rp 0, so it cannot be c, which was just
        // cured. Gold must then fall by both prices.
        LobbyScene_CitizenListContent row = Rows(lobby, LobbyScene_CitizenListPanel.PanelState.AllShow).First(r => r.GetCharacterOwn().m_iRp == 0);
        CharacterManager.CharacterOwn d = row.GetCharacterOwn();
        row.RpCureBtn();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(CharacterManager.GetInst().GetMaxRp(d), d.m_iRp);
        Assert.Equal(3000 - cost - CharacterManager.GetInst().GetMaxRp(d) * CharacterManager.GetInst().GetCitizenLevelData(1).m_iRpCureGold, Me.GetGold());
        Assert.Equal(Me.GetGold(), Game.Saved["gold"]);
    }

    [Fact]
    public void CuringAllRpPaysForEveryCitizenInside()
    {
        // Gold 10000 and rp 1 for every citizen, so each misses its maximum minus 1.
        LobbyScene_Controller lobby = Game.Seeded("AllHealer", p => { p["gold"] = 10000; foreach (var ch in p.Chars) ch["rp"] = 1; });
        // Expected price: over the citizens inside, the sum of (max rp - 1) times the level-1
        // per-point gold.
        int cost = Me.m_lCharacterList.Sum(x => (CharacterManager.GetInst().GetMaxRp(x) - 1) * CharacterManager.GetInst().GetCitizenLevelData(1).m_iRpCureGold);
        lobby.m_pLobbyWebRequest.AllCitizenRpCure(1);
        Game.Settle();
        Assert.All(Me.m_lCharacterList, x => Assert.Equal(CharacterManager.GetInst().GetMaxRp(x), x.m_iRp));
        Assert.Equal(10000 - cost, Me.GetGold());
        // Each saved citizen, matched by srl, must carry the rp of its in-memory counterpart.
        Assert.All(Game.Saved.Chars, x => Assert.Equal(Me.m_lCharacterList.Single(y => y.m_iId == x.I("srl")).m_iRp, x.I("rp")));
        Assert.Equal(Me.GetGold(), Game.Saved["gold"]);
    }

    [Fact]
    public void RpCureWithoutEnoughGoldIsRefusedByTheServer()
    {
        // Gold 1 against citizens at rp 0: the refusal is CURE_RP_ERROR_1, and rp and gold must
        // stay as seeded.
        LobbyScene_Controller lobby = Game.Seeded("PoorHealer", p => { p["gold"] = 1; foreach (var ch in p.Chars) ch["rp"] = 0; });
        CharacterManager.CharacterOwn c = Me.m_lCharacterList[0];
        lobby.m_pLobbyWebRequest.RpCure(c.m_iId, 1);
        Game.Settle();
        Assert.Equal(LanguageManager.GetInst().GetText("CURE_RP_ERROR_1"), Game.OkText(lobby));
        Assert.Equal(0, c.m_iRp);
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("rp"));
        Assert.Equal(1, Game.Saved["gold"]);
    }

    [Fact]
    public void DesiresComeWithTimeAndAreSaved()
    {
        // The last desire time is set 3600 before GameServer.Now. RunUntil then waits, up to its
        // limit of 300, until some citizen has a desire.
        Game.Seeded("Wisher", p => p["lastDesireTs"] = GameServer.Now - 3600);
        Assert.True(Game.RunUntil(() => Me.m_lCharacterList.Any(x => x.m_iDesireId != 0), 300));
        Game.Settle();
        Assert.All(Me.m_lCharacterList, x => Assert.Equal(x.m_iDesireId, Game.Saved.Char(x.m_iId).I("desireId")));
        // The saved desire time must have moved to within 60 of GameServer.Now.
        Assert.True(Game.Saved["lastDesireTs"] > GameServer.Now - 60);
    }

    [Fact]
    public void ADesireIsFulfilledOrClearedWithRuby()
    {
        // Desires 4 and 1 are seeded on the first two citizens.
        LobbyScene_Controller lobby = Game.Seeded("Wisher2", p => { p.Chars[0]["desireId"] = 4; p.Chars[1]["desireId"] = 1; });
        CharacterManager.CharacterOwn c = Me.m_lCharacterList.Single(x => x.m_iDesireId == 4);
        // Counting a mutant rescue must fulfil desire 4, clearing it in memory and in the save.
        c.IncreaseDesireCondition(CharacterManager.DesireType.eRescueMutant);
        Game.Settle();
        Assert.Equal(0, c.m_iDesireId);
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("desireId"));

        c = Me.m_lCharacterList.Single(x => x.m_iDesireId == 1);
        lobby.m_pSelectCharacter = c;
        lobby.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ListSelect);
        LobbyScene_CitizenInfoPanel info = lobby.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        Assert.True(info.m_pDesireBack.activeSelf);
        // This is the clear price in ruby, read from desire 1. After OK, ruby must be 30 minus it
        // in memory and in the save, and the desire panel must be hidden.
        int ruby = CharacterManager.GetInst().GetDesire(1).m_iAccelRuby;
        info.DesireClearBtn();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(0, c.m_iDesireId);
        Assert.False(info.m_pDesireBack.activeSelf);
        Assert.Equal(30 - ruby, Me.GetRuby());
        Assert.Equal(0, Game.Saved.Char(c.m_iId).I("desireId"));
        Assert.Equal(30 - ruby, Game.Saved["ruby"]);
    }
}
