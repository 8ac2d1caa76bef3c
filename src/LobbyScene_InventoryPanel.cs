/*
 * Shows the player's inventory as a filtered list of item rows and runs bulk sell or fuel
 * conversion over chosen counts. OpenPanel records the mode and the caller's panel state.
 * UpdatePanel then rebuilds the capacity labels and the row list, and ends in PanelStateUpdate,
 * which sets the bundle bar and every row's counter to match m_eType. In Sell and Fuel modes
 * UpdateBundleTotal sums the chosen rows. BundleOkBtn turns them into m_dBundleList and either
 * sends it at once or asks for confirmation, after which BundleOk sends the same list. ClosePanel
 * reopens whichever panel m_ePanelState names.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_InventoryPanel : MonoBehaviour {

	/// <summary>
	/// Looked up in OpenPanel and used by the upgrade, bundle and close handlers, so OpenPanel must
	/// run before them.
	/// </summary>
	private LobbyScene_Controller m_pLobbyScene;
	
	//필터링용
	private UIToggle m_pCurrentToggle;
	
	//리스트
	public UITable m_pItemListTable;
	public GameObject m_pItemListContent;
	
	/// <summary>
	/// m_pBundleBtn and m_pBundleBack are shown one at a time: the button in Normal mode, and the
	/// bar with the total and OK in Sell and Fuel modes.
	/// </summary>
	public GameObject m_pBundleBtn;
	public GameObject m_pBundleBack;
	
	/// <summary>
	/// Gold or fuel for the current selection, rebuilt from zero on every UpdateBundleTotal call.
	/// </summary>
	private int m_iBundleTotalValue;
	
	/// <summary>
	/// Chooses Normal, Sell or Fuel behaviour. It survives list rebuilds because UpdatePanel
	/// finishes by reapplying it.
	/// </summary>
	private Type m_eType;
	public enum Type
	{
		Sell,
		Fuel,
		Normal,
	}
	
	/// <summary>
	/// Set by the opener and read only by ClosePanel to pick the panel to return to.
	/// </summary>
	public PanelState m_ePanelState;
	public enum PanelState
	{
		Normal,
		ExploreRetrun,	//탐사 보상 바꿀시 정보
		EquipItem,	//장착할 아이템
		ProductItem,
		OccupationCitizenList,	//배치할 시민 리스트
		OccupationList,
	}

	/// <summary>
	/// isFirst resets the filter to TotalBtn. Otherwise the current filter is kept and the list is
	/// rebuilt without scrolling to the top.
	/// </summary>
	public void OpenPanel(bool isFirst, Type type, PanelState state)
	{
		m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		this.gameObject.SetActive(true);
		m_eType = type;
		m_ePanelState = state;
		if(isFirst)
		{
			// If TotalBtn is already on, it is recorded and the list is built here. Otherwise this
			// branch only switches it on and neither sets m_pCurrentToggle nor rebuilds;
			// SelectToggle does both for whichever toggle reports being switched on.
			if(this.transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>().value)
			{
				m_pCurrentToggle = this.transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>();
				UpdatePanel(true);
			}
			else
			{
				this.transform.Find("ShowGrid").Find("TotalBtn").GetComponent<UIToggle>().value = true;
			}
		}
		else
		{
			UpdatePanel(false);
		}
	}
	
	/// <summary>
	/// Rebuilds all panel content. isTopUp scrolls the list back to the top, as is done when the
	/// filter changes.
	/// </summary>
	public void UpdatePanel(bool isTopUp)
	{
		// Resets to the Normal layout first; PanelStateUpdate at the end switches it again for
		// Sell or Fuel.
		m_pBundleBtn.SetActive(true);
		m_pBundleBack.SetActive(false);
		
		//인벤토리 버튼 정보
		if(InventoryManager.GetInst().m_iNowInventoryLevel < InventoryManager.GetInst().GetMaxLevel())
		{
			this.transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(true);
			this.transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(false);
			
			// Shows the current capacity, the capacity at the next level, and the ruby price
			// stored with the current level, which is the same price UpgradeInventory charges.
			this.transform.Find("UpgradeBtn").Find("Upgrade").Find("NowCount").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount.ToString();
			this.transform.Find("UpgradeBtn").Find("Upgrade").Find("NextCount").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel+1).m_iCount.ToString();
			this.transform.Find("UpgradeBtn").Find("Upgrade").Find("Ruby").GetComponent<UILabel>().text = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iUpgrade.ToString();
		}
		else
		{
			this.transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(false);
			this.transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(true);
		}
		
		// Shown as held/capacity, e.g. 52/50. The label turns red only when held exceeds capacity,
		// so 50/50 stays light.
		this.transform.Find("Count").GetComponent<UILabel>().text = InventoryManager.GetInst().GetNowItemCount() + "/" + InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount;
		if(InventoryManager.GetInst().GetNowItemCount() > InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount)
		{
			//초과
			this.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
		}
		else
		{
			//여유
			this.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
		}
		
		
		
		//이건 리스트
		int iChildCount = m_pItemListTable.transform.childCount;
		// The count is taken before the loop and child 0 is destroyed on each pass.
		// DestroyImmediate removes it at once, so the next child moves to index 0: with 3 rows,
		// three passes each remove index 0. Because removal is immediate, old rows are also kept
		// out of Reposition and the childCount loops that follow.
		for(int i = 0; i < iChildCount; i++)
		{
			Transform tTemp = m_pItemListTable.transform.GetChild(0);
			DestroyImmediate(tTemp.gameObject);
		}
		
		// Item types 1 to 4 match the Material, Suit, Mask and Bot filters. All copies the whole
		// inventory, and any other show type leaves the list empty.
		List<ItemManager.Item> lTempItemList = new List<ItemManager.Item>();
		if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.All)
		{
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
			{
				lTempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Material)
		{
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
			{
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(tItemData.m_iType == 1)
				{
					lTempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Suit)
		{
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
			{
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(tItemData.m_iType == 2)
				{
					lTempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Mask)
		{
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
			{
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(tItemData.m_iType == 3)
				{
					lTempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_ItemListShow>().m_eShowType == LobbyScene_ItemListShow.ShowType.Bot)
		{
			for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
			{
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);
				if(tItemData.m_iType == 4)
				{
					lTempItemList.Add(InventoryManager.GetInst().m_lItemInventory[i]);
				}
			}
		}
		
		// Each row is created from m_pItemListContent under the table in Inventory state, and the
		// table then lays them all out once.
		for (int i = 0; i < lTempItemList.Count; i++) {
			GameObject tItem = NGUITools.AddChild(m_pItemListTable.gameObject, m_pItemListContent);
			tItem.GetComponent<LobbyScene_ItemListContent>().Init(lTempItemList[i], LobbyScene_ItemListContent.State.Inventory, 0);
		}
		m_pItemListTable.GetComponent<UITable>().Reposition();
		
		if(isTopUp)
		{
			// A drag amount of 0,0 puts the scroll view at its start.
			m_pItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
		}
		
		// Reapplies the current mode so new rows get the Sell or Fuel counters and a fresh total.
		PanelStateUpdate();
	}
	
	/// <summary>
	/// Toggles also report being switched off. Only the one turning on becomes the filter, so each
	/// change causes a single rebuild.
	/// </summary>
	public void SelectToggle()
	{
		UIToggle tCurrentToggle = UIToggle.current;
		if(tCurrentToggle.value)
		{
			m_pCurrentToggle = tCurrentToggle;
			UpdatePanel(true);
		}
	}
	
	public void UpgradeInventory()
	{
		// Does nothing at max level. A player short of rubies gets a warning; otherwise a
		// confirmation with the cost opens in InventoryUp state, and the upgrade itself is not
		// done here.
		if(InventoryManager.GetInst().m_iNowInventoryLevel < InventoryManager.GetInst().GetMaxLevel())
		{
			int iCost = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iUpgrade;
			if(PlayerManager.GetInst().GetRuby() < iCost)
			{
				m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
			}
			else
			{
				m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("INVENTORY_UP", iCost.ToString()), UI_OkCancel.State.InventoryUp, true, null);
			}	
		}
	}
	
	public void UpdateBundleTotal()
	{
		m_iBundleTotalValue = 0;
		// Rows with count 0 are skipped. Example: 3 of an item selling for 10 gold plus 2 of one
		// at 25 gives 80. Fuel mode, and any other mode that is not Sell, reads m_iSellFuel.
		for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
			LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
			if(tItem.GetCount() != 0)
			{
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(tItem.m_pItemOwn.m_iId);
				
				int iValue = 0;
				if(m_eType == Type.Sell)
				{
					// The value comes from the grade table keyed by type, grade and grade level,
					// not from the item itself.
					iValue = ItemManager.GetInst().GetItemGrade(tItemData.m_iType, tItemData.m_iGrade, tItemData.m_iGradeLevel).m_iSellGold;
				}
				else
				{
					iValue = ItemManager.GetInst().GetItemGrade(tItemData.m_iType, tItemData.m_iGrade, tItemData.m_iGradeLevel).m_iSellFuel;
				}
				
				m_iBundleTotalValue += iValue * tItem.GetCount();
			}
		}
		
		m_pBundleBack.transform.Find("Label").GetComponent<UILabel>().text = m_iBundleTotalValue.ToString();
	}
	
	/// <summary>
	/// Normal closes every row counter. Sell and Fuel open the matching counter, set the OK label
	/// and icon, and recompute the total.
	/// </summary>
	private void PanelStateUpdate()
	{
		if(m_eType == Type.Normal)
		{
			m_pBundleBtn.SetActive(true);
			m_pBundleBack.SetActive(false);
			for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
				tItem.CountClose();
			}
		}
		else if(m_eType == Type.Sell)
		{
			m_pBundleBtn.SetActive(false);
			m_pBundleBack.SetActive(true);
			m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SELL");
			m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
			for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
				tItem.SellCountOpen();
			}
			UpdateBundleTotal();
		}
		else if(m_eType == Type.Fuel)
		{
			m_pBundleBtn.SetActive(false);
			m_pBundleBack.SetActive(true);
			m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARGE");
			m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_fuel";
			
			for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
				LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
				tItem.FuelCountOpen();
			}
			UpdateBundleTotal();
		}
	}
	
	public void BundleSellBtn()
	{
		m_eType = Type.Sell;
		PanelStateUpdate();
	}
	
	public void BundleFuelBtn()
	{
		// Fuel mode unlocks with a map named by a constant; int.Parse throws if that constant is
		// not a whole number. While the map is locked the mode stays unchanged, and the warning
		// names the map through its MAP_ text key.
		int iOpenMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));	//mapid로부터 열림
		bool isLock = MapManager.GetInst().GetMapData(iOpenMapId).m_isLock;
		if(!isLock)
		{
			m_eType = Type.Fuel;
			PanelStateUpdate();
		}
		else
		{
			m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("FUEL_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + iOpenMapId)), UI_Ok.State.Normal);
		}
	}
	
	/// <summary>
	/// Kept as a field so BundleOk, run after a confirmation, sends the same selection that
	/// BundleOkBtn built.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, int> m_dBundleList;
	/// <summary>
	/// Keys are item ids and values are the chosen counts, so two rows with the same id would make
	/// Add throw. An empty selection does nothing.
	/// </summary>
	public void BundleOkBtn()
	{
		m_dBundleList = new Dictionary<int, int>();
		for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
			LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
			if(tItem.GetCount() != 0)
			{
				m_dBundleList.Add(tItem.m_pItemOwn.m_iId, tItem.GetCount());
			}
		}
		
		if(m_dBundleList.Count != 0)
		{
			bool isRareItem = false;
			foreach (KeyValuePair<int, int> pair in m_dBundleList)
			{
				//장비 타입은 고유, 희귀 체크
				ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(pair.Key);
				// Any item above grade 1 routes the request through a confirmation panel;
				// otherwise the request is sent at once.
				if(tItemData.m_iGrade > 1)
				{
					isRareItem = true;
					break;
				}
			}
			
			if(m_eType == Type.Sell)
			{
				//알럿창
				if(isRareItem)
				{
					m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RARE_ITEM_SELL_WARNING"), UI_OkCancel.State.RareSell, true, null);
				}
				else
				{
					//바로 판매
					m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleList, 0);
				}
			}
			else if(m_eType == Type.Fuel)
			{
				//알럿창
				if(isRareItem)
				{
					m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RARE_ITEM_FUEL_WARNING"), UI_OkCancel.State.RareFuel, true, null);
				}
				else
				{
					//바로 연료 전환
					m_pLobbyScene.m_pLobbyWebRequest.FuelItmes(m_dBundleList, 0);
				}
			}
		}
	}
	
	/// <summary>
	/// Sends m_dBundleList as last built by BundleOkBtn, so that method must have run first. In
	/// Normal mode nothing is sent.
	/// </summary>
	public void BundleOk()
	{
		if(m_eType == Type.Sell)
		{
			m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleList, 0);
		}
		else if(m_eType == Type.Fuel)
		{
			m_pLobbyScene.m_pLobbyWebRequest.FuelItmes(m_dBundleList, 0);
		}
	}
	
	/// <summary>
	/// Sets every row except type 5 items to its full owned count. UpdateBundleTotal runs once per
	/// such row and each call rescans all rows, so the last call leaves the final total.
	/// </summary>
	public void AllSelectBtn()
	{
		for (int i = 0; i < m_pItemListTable.transform.childCount; i++) {
			if(ItemManager.GetInst().GetItemData(m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().m_pItemOwn.m_iId).m_iType != 5)
			{
				LobbyScene_ItemListContent tItem = m_pItemListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
				tItem.SetCount(tItem.m_pItemOwn.m_iCount);
				tItem.BundleItemCountUpdate();
				
				tItem.CountColorUpdate();
				
				UpdateBundleTotal();
			}
		}
	}
	
	/// <summary>
	/// Returns to Normal, which closes the row counters and hides the bundle bar.
	/// </summary>
	public void BundleCancelBtn()
	{
		m_eType = Type.Normal;
		PanelStateUpdate();
	}

	/// <summary>
	/// Hides the panel and the black background without reopening a previous panel, unlike
	/// ClosePanel.
	/// </summary>
	public void CloseOnlyPanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reopens the panel recorded in m_ePanelState with that panel's own current state. Normal
	/// reopens nothing.
	/// </summary>
	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		this.gameObject.SetActive(false);
		
		if(m_ePanelState == PanelState.OccupationCitizenList)
		{
			m_pLobbyScene.OpenOccuatpionCitizenListPanel(m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.OccupationList)
		{
			m_pLobbyScene.OpenOccupationPanel();	
		}
		else if(m_ePanelState == PanelState.ExploreRetrun)
		{
			m_pLobbyScene.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.EquipItem)
		{
			m_pLobbyScene.OpenEquipItemListPanel(m_pLobbyScene.m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().GetPanelState());
		}
		else if(m_ePanelState == PanelState.ProductItem)
		{
			m_pLobbyScene.OpenRoomPanel(m_pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().GetPanelState());
		}
	}
}
