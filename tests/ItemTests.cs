/*
 * Drives the lobby's inventory through its panel and its web requests, on players that Game seeds
 * on the server and then relaunches. After each step it checks that three views agree: the client
 * managers, the panel's rows and count label, and the server's saved player. Refused requests must
 * leave all three as they were. Game.Settle is called before each check, so the server's answer
 * has already been applied when it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Items in the lobby's inventory: selling, decomposing, a bigger inventory.
public class ItemTests
{
    /// <summary>
    /// Both are read through properties on every use, so each assertion sees whatever instance
    /// GetInst returns at that moment, including after a relaunch.
    /// </summary>
    static PlayerManager Me => PlayerManager.GetInst();
    static InventoryManager Inv => InventoryManager.GetInst();



    // the lobby's inventory button; the scene's Total toggle shows every item and its change calls SelectToggle
    static LobbyScene_InventoryPanel OpenInventory(LobbyScene_Controller lobby)
    {
        LobbyScene_InventoryPanel panel = lobby.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>();
        Transform total = panel.transform.Find("ShowGrid/TotalBtn");
        total.GetComponent<LobbyScene_ItemListShow>().m_eShowType = LobbyScene_ItemListShow.ShowType.All;
        total.GetComponent<UIToggle>().onChange.Add(new EventDelegate(panel.SelectToggle));
        lobby.OpenInventoryPanel();
        Assert.True(panel.gameObject.activeSelf);
        return panel;
    }

    /// <summary>
    /// One content component per child of the item table, in child order. An empty table gives an
    /// empty list, and a child without the component gives a null entry.
    /// </summary>
    static List<LobbyScene_ItemListContent> Rows(LobbyScene_InventoryPanel panel) =>
        Enumerable.Range(0, panel.m_pItemListTable.transform.childCount).Select(i => panel.m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>()).ToList();

    /// <summary>
    /// The "owned/capacity" label. For example, three of item 101 plus one of 102 at inventory
    /// level 1 read 4/20.
    /// </summary>
    static string CountText(LobbyScene_InventoryPanel panel) => panel.transform.Find("Count").GetComponent<UILabel>().text;

    [Fact]
    public void SellingAllItemsPaysTheirPriceAfterTheRareWarning()
    {
        // Two kinds of item are seeded, so two rows are expected. Their counts are three and one,
        // so the panel shows four items in all.
        LobbyScene_Controller lobby = Game.Seeded("Seller", p => { p.AddItem(0, 101, 3); p.AddItem(0, 102, 1); });
        LobbyScene_InventoryPanel panel = OpenInventory(lobby);
        Assert.Equal(2, Rows(panel).Count);
        Assert.Equal("4/20", CountText(panel));
        // Bundle mode, then every row selected. The bundle label shows the summed price, 80 here,
        // and that sum is what turns the starting 3000 gold into 3080.
        panel.BundleSellBtn();
        panel.AllSelectBtn();
        Assert.Equal("80", panel.m_pBundleBack.transform.Find("Label").GetComponent<UILabel>().text);
        panel.BundleOkBtn();
        // The sale is only sent once this warning pop-up is accepted; Settle then waits for the
        // server's answer.
        Assert.True(lobby.m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf);
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Empty(Inv.m_lItemInventory);
        Assert.Empty(Rows(panel));
        Assert.Equal("0/20", CountText(panel));
        Assert.Equal(3080, Me.GetGold());
        Assert.Equal(3080, Game.Saved["gold"]);
        Assert.Empty(Game.Saved.Items);
        // The gold label is read only after 300 more frames, giving the lobby's display time to
        // reach the new total.
        Game.RunUntil(() => false, 300);
        Assert.Equal("3080", lobby.m_pGoldLabel.text);
    }

    [Fact]
    public void SellingItemsNotOwnedIsRefusedAndNothingChanges()
    {
        LobbyScene_Controller lobby = Game.Seeded("Cheat", p => p.AddItem(0, 101, 1));
        // Asks the server directly for two of item 101 while only one is owned. The panel's own
        // checks are bypassed, so it is the server's refusal that is tested.
        lobby.m_pLobbyWebRequest.SellItems(new Dictionary<int, int> { { 101, 2 } });
        Game.Settle();
        Assert.Equal(LanguageManager.GetInst().GetText("SELL_ITEM_ERROR_1"), Game.OkText(lobby));
        Assert.Equal(1, Inv.m_lItemInventory.Single().m_iCount);
        Assert.Equal(3000, Me.GetGold());
        Assert.Equal(1, Game.Saved.Count(0, 101));
        Assert.Equal(3000, Game.Saved["gold"]);
    }

    [Fact]
    public void DecomposingASuitGivesItsPieces()
    {
        LobbyScene_Controller lobby = Game.Seeded("Breaker", p => p.AddItem(0, 201, 1));
        LobbyScene_InventoryPanel panel = OpenInventory(lobby);
        // Decompose wants an OK/Cancel confirmation before anything is sent.
        Rows(panel).Single(r => r.m_pItemOwn.m_iId == 201).DecomposeItem();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.True(lobby.m_pDecomposeItemListPanel.activeSelf);
        Assert.False(lobby.m_pDecomposeItemListPanel.transform.Find("Empty").gameObject.activeSelf);
        Assert.DoesNotContain(Inv.m_lItemInventory, i => i.m_iId == 201);
        // The number of pieces is not fixed, so the test accepts 1 or 2. It then requires the
        // inventory, the decompose result list and the server to agree on that number.
        int pieces = Inv.m_lItemInventory.Single(i => i.m_iId == 101).m_iCount;
        Assert.InRange(pieces, 1, 2);
        Assert.Equal(pieces, Inv.m_lDecomposeItemList.Single(i => i.m_iId == 101).m_iCount);
        Assert.Equal(0, Game.Saved.Count(0, 201));
        Assert.Equal(pieces, Game.Saved.Count(0, 101));
    }

    [Fact]
    public void UpgradingTheInventoryPaysRubyForMoreRoom()
    {
        LobbyScene_Controller lobby = Game.NewPlayerInLobby("Packer");
        LobbyScene_InventoryPanel panel = OpenInventory(lobby);
        // Level 1 goes to 2, and capacity goes from 20 to 30. Ruby drops from 30 to 20; FullPacker
        // below shows that a player who spends nothing keeps 30.
        panel.UpgradeInventory();
        lobby.m_pFeedBackPanel.m_pOkCancelPanel.OkBtn();
        Game.Settle();
        Assert.Equal(2, Inv.m_iNowInventoryLevel);
        Assert.Equal("0/30", CountText(panel));
        Assert.Equal(20, Me.GetRuby());
        Assert.Equal(2, Game.Saved["inventoryLevel"]);
        Assert.Equal(20, Game.Saved["ruby"]);
    }

    [Fact]
    public void NoInventoryUpgradeWithoutRubyOrPastTheLastLevel()
    {
        // Five ruby is not enough, so the client refuses with LACK_RUBY. Settle still runs to
        // confirm the server's level stayed at 1.
        LobbyScene_Controller lobby = Game.Seeded("PoorPacker", p => p["ruby"] = 5);
        OpenInventory(lobby).UpgradeInventory();
        Assert.Equal(LanguageManager.GetInst().GetText("LACK_RUBY"), Game.OkText(lobby));
        Game.Settle();
        Assert.Equal(1, Game.Saved["inventoryLevel"]);

        lobby = Game.Seeded("FullPacker", p => p["inventoryLevel"] = 3);
        LobbyScene_InventoryPanel panel = OpenInventory(lobby);
        Assert.True(panel.transform.Find("UpgradeBtn/Max").gameObject.activeSelf);
        // At level 3 the Max mark shows. The request is sent directly so the server is also
        // tested: level and ruby stay unchanged, and the OK pop-up is up with an empty label.
        lobby.m_pLobbyWebRequest.InventoryLevelUp();
        Game.Settle();
        Assert.Equal("", Game.OkText(lobby));
        Assert.Equal(3, Inv.m_iNowInventoryLevel);
        Assert.Equal(3, Game.Saved["inventoryLevel"]);
        Assert.Equal(30, Game.Saved["ruby"]);
    }
}
