/*
 * Builds a collection screen that lists items, named citizens or monsters, depending on which tab
 * toggle is active, and shows a collected-over-total count. OpenPanel makes the panel visible and
 * makes sure the named-citizen tab is selected. SelectToggle records whichever toggle switched on
 * and calls UpdatePanel. UpdatePanel clears the table and gathers entries from the item, character
 * or monster manager singletons. It then sorts them, creates one content row per entry, lays the
 * table out and scrolls it back. m_pCurrentToggle must be set before UpdatePanel runs, and
 * ClosePanel relies on the scene controller that OpenPanel finds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_CollectionPanel : MonoBehaviour 
{
	//ローカル変数
	//------------------------------------
	//LobbyScene_Controller型 メニューシーンコントローラ
	private LobbyScene_Controller m_pLobbyScene;

	// UIToggle型 現在のトグル
	private UIToggle m_pCurrentToggle;
	//------------------------------------



	//パブリック変数
	//------------------------------------
	//UITable型 コレクションリストのテーブル
	public UITable m_pCollectionListTable;
	
	//GameObject型 コレクションコンテント
	public GameObject m_pCollectionContent;
	//------------------------------------

	//-------------------------------------------------------------------
	//--効果　:コレクションパネルを開く（シーンから呼ぶ）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void OpenPanel()
	{
		// Looked up again on every open, so the controller used later by ClosePanel is always the
		// one present in the scene at that moment.
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		gameObject.SetActive(true);

		// When the named-citizen tab is already on, the toggle is stored and the list is rebuilt
		// directly here.
		if(transform.Find("ShowGrid").Find("NamedCitizenBtn").GetComponent<UIToggle>().value)
		{
			m_pCurrentToggle = transform.Find("ShowGrid").Find("NamedCitizenBtn").GetComponent<UIToggle>();
			
			UpdatePanel();
		}
		else
		{
			// Otherwise only the toggle is switched on; m_pCurrentToggle and the list are updated
			// only if that state change reaches SelectToggle.
			transform.Find("ShowGrid").Find("NamedCitizenBtn").GetComponent<UIToggle>().value = true;
		}
	}

	//-------------------------------------------------------------------
	//--効果　:コレクションパネルを更新する
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void UpdatePanel()
	{
		// The child count is captured in i before the loop because DestroyImmediate removes a
		// child at once and shrinks childCount; always taking child 0 therefore removes every row,
		// e.g. 5 rows give 5 passes, each deleting the current first child.
		for(int i = m_pCollectionListTable.transform.childCount, j =0; j < i; j++)
		{
			Transform tran = m_pCollectionListTable.transform.GetChild(0);
			DestroyImmediate(tran.gameObject);
		}

		// Counts shown entries marked collected (or killed, for monsters) and becomes the left
		// number of the Count label.
		int collectCount = 0;
		
		// Material, Suit, Mask and Bot share one path: filter from ItemManager, split by grade,
		// sort, then create rows with category 1.
		if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Material
		  	|| m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Suit
           	|| m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Mask
		   	|| m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Bot)
		{
			// One list per grade, so rows come out grade 1 first, then 2, then 3, each block
			// ordered by id.
			List<ItemManager.ItemData> itemList_1 = new List<ItemManager.ItemData>();
			List<ItemManager.ItemData> itemList_2 = new List<ItemManager.ItemData>();
			List<ItemManager.ItemData> itemList_3 = new List<ItemManager.ItemData>();	
			
			if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Material)
			{
				for(int i =0; i < ItemManager.GetInst().m_lItemDataList.Count; i++)
				{
					// Materials are type 1 items flagged for the collection; unlike the other
					// three item tabs, no use grade is checked.
					if(ItemManager.GetInst().m_lItemDataList[i].m_iType == 1
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow)
					{
						if(ItemManager.GetInst().m_lItemDataList[i].m_isCollect)
						{
							collectCount++;
						}

						if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1)
						{
							itemList_1.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if (ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2)
						{
							itemList_2.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3)
						{
							itemList_3.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
					}
				}
			}
			else if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Suit)
			{
				for(int i =0; i < ItemManager.GetInst().m_lItemDataList.Count; i++)
				{
					// Suits are type 2 items with use grade 2 that are flagged for the collection.
					if(ItemManager.GetInst().m_lItemDataList[i].m_iType == 2
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow)
					{
						if(ItemManager.GetInst().m_lItemDataList[i].m_isCollect)
						{
							collectCount++;
						}

						if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1)
						{
							itemList_1.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if (ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2)
						{
							itemList_2.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3)
						{
							itemList_3.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
					}
				}

			}
			else if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Mask)
			{
				for(int i =0; i < ItemManager.GetInst().m_lItemDataList.Count; i++)
				{
					// Masks are filtered like suits but with item type 3.
					if(ItemManager.GetInst().m_lItemDataList[i].m_iType == 3
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow)
					{
						if(ItemManager.GetInst().m_lItemDataList[i].m_isCollect)
						{
							collectCount++;
						}

						if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1)
						{
							itemList_1.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if (ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2)
						{
							itemList_2.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3)
						{
							itemList_3.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
					}
				}
			}
			else if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Bot)
			{
				for(int i =0; i < ItemManager.GetInst().m_lItemDataList.Count; i++)
				{
					// Bots are filtered like suits but with item type 4.
					if(ItemManager.GetInst().m_lItemDataList[i].m_iType == 4
					   	&& ItemManager.GetInst().m_lItemDataList[i].m_iUseGrade == 2
						&& ItemManager.GetInst().m_lItemDataList[i].m_isCollectionShow)
					{
						if(ItemManager.GetInst().m_lItemDataList[i].m_isCollect)
						{
							collectCount++;
						}
						
						if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 1)
						{
							itemList_1.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if (ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 2)
						{
							itemList_2.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
						else if(ItemManager.GetInst().m_lItemDataList[i].m_iGrade == 3)
						{
							itemList_3.Add(ItemManager.GetInst().m_lItemDataList[i]);
						}
					}
				}	
			}

			// Ascending id within each grade; e.g. grade 1 ids 12, 3, 7 become 3, 7, 12.
			itemList_1.Sort(delegate(ItemManager.ItemData A, ItemManager.ItemData B)
			                {
				return A.m_iId.CompareTo(B.m_iId);
			});
			itemList_2.Sort(delegate(ItemManager.ItemData A, ItemManager.ItemData B)
			                {
				return A.m_iId.CompareTo(B.m_iId);
			});
			itemList_3.Sort(delegate(ItemManager.ItemData A, ItemManager.ItemData B)
			                {
				return A.m_iId.CompareTo(B.m_iId);
			});
			
			// Rows are appended grade by grade, so the table's child order follows grade, then id;
			// every item row passes category 1 with its item id.
			for(int i = 0; i < itemList_1.Count; i++)
			{
				GameObject content = NGUITools.AddChild(m_pCollectionListTable.gameObject, m_pCollectionContent);
				content.GetComponent<LobbyScene_CollectionContent>().Init(1, itemList_1[i].m_iId);
			}

			for(int i = 0; i < itemList_2.Count; i++)
			{
				GameObject content = NGUITools.AddChild(m_pCollectionListTable.gameObject, m_pCollectionContent);

				content.GetComponent<LobbyScene_CollectionContent>().Init(1, itemList_2[i].m_iId);
			}

			for(int i = 0; i < itemList_3.Count; i++)
			{
				GameObject content = NGUITools.AddChild(m_pCollectionListTable.gameObject, m_pCollectionContent);
				
				content.GetComponent<LobbyScene_CollectionContent>().Init(1, itemList_3[i].m_iId);
			}

		
			// The total is the sum of the three grade lists; e.g. 4 collected out of 2+5+3 listed
			// items shows "4 / 10".
			transform.Find("Count").GetComponent<UILabel>().text = collectCount + " / " + (itemList_1.Count + itemList_2.Count + itemList_3.Count);
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.NamedCitizen)
		{
			List<CharacterManager.CitizenNamedData> citizenList = new List<CharacterManager.CitizenNamedData>();

			for(int i =0; i < CharacterManager.GetInst().m_lCitizenNamedDataList.Count; i++)
			{
				// Only citizens flagged for the collection are listed and counted.
				if(CharacterManager.GetInst().m_lCitizenNamedDataList[i].m_isShowCollect)
				{
					if(CharacterManager.GetInst().m_lCitizenNamedDataList[i].m_isCollect)
					{
						collectCount++;
					}

					citizenList.Add(CharacterManager.GetInst().m_lCitizenNamedDataList[i]);
				}
			}
			// Ordered by rare type ascending; List.Sort is not stable, so citizens with equal rare
			// type can appear in any order.
			citizenList.Sort(delegate(CharacterManager.CitizenNamedData A, CharacterManager.CitizenNamedData B)
			                 {
				return A.m_iRareType.CompareTo(B.m_iRareType);
			});
			for(int i = 0; i < citizenList.Count; i++)
			{
				GameObject content = NGUITools.AddChild(m_pCollectionListTable.gameObject, m_pCollectionContent);
				// Citizen rows use category 2 with the citizen id.
				content.GetComponent<LobbyScene_CollectionContent>().Init(2, citizenList[i].m_iId);
			}

			transform.Find("Count").GetComponent<UILabel>().text = collectCount + " / " + citizenList.Count;
		}
		else if(m_pCurrentToggle.GetComponent<LobbyScene_CollectionShow>().m_eShowType == LobbyScene_CollectionShow.ShowType.Monster)
		{
			List<MonsterManager.MonsterData> monsterList = new List<MonsterManager.MonsterData>();

			// Every monster entry is listed without a filter; the collected number is how many are
			// flagged as killed.
			for(int i =0; i < MonsterManager.GetInst().m_lMonsterDataList.Count; i++)
			{
				if(MonsterManager.GetInst().m_lMonsterDataList[i].m_isKill)
				{
					collectCount++;
				}

				monsterList.Add(MonsterManager.GetInst().m_lMonsterDataList[i]);
			}
			// Ascending by grade; ties have no guaranteed order.
			monsterList.Sort(delegate(MonsterManager.MonsterData A, MonsterManager.MonsterData B)
			                 {
				return A.m_iGrade.CompareTo(B.m_iGrade);
			});
			for(int i = 0; i < monsterList.Count; i++)
			{
				GameObject content = NGUITools.AddChild(m_pCollectionListTable.gameObject, m_pCollectionContent);
				// Monster rows use category 3 with the monster id.
				content.GetComponent<LobbyScene_CollectionContent>().Init(3, monsterList[i].m_iId);
			}

			transform.Find("Count").GetComponent<UILabel>().text = collectCount + " / " + monsterList.Count;
		}

		// Reposition lays out the newly added rows; the table's parent must carry a UIScrollView,
		// which is reset to drag amount 0,0 so a new list starts at its starting position.
		m_pCollectionListTable.GetComponent<UITable>().Reposition();
		m_pCollectionListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0.0f, 0.0f, false);
	}

	//-------------------------------------------------------------------
	//--効果　:コレクションパネルのトグルを選択する（인스펙터에서 호출）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void SelectToggle()
	{
		// UIToggle.current is the toggle whose change is being reported; changes that turn a
		// toggle off are ignored, so only a toggle switched on becomes current and rebuilds the
		// list.
		UIToggle toggle = UIToggle.current;

		if(toggle.value)
		{
			m_pCurrentToggle = toggle;
			
			UpdatePanel();
		}
	}
	//-------------------------------------------------------------------
	//--効果　:コレクションパネルを閉じる（인스펙터에서 호출）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void ClosePanel()
	{
		// Needs OpenPanel to have run first, because m_pLobbyScene is only assigned there.
		m_pLobbyScene.m_pBlackBG.SetActive(false);

		gameObject.SetActive(false);
	}
}
