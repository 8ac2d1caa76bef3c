/*
 * Shows the item equipped in one slot (suit, mask or bot) of the character selected in the lobby,
 * with its stats and removal cost, and lists inventory items that fit that slot. OpenPanel maps
 * the PanelState to an item type number and stores both. It then rebuilds the equipped-item card
 * and the inventory table from the manager singletons. ClearItem and ClosePanel read the stored
 * type and the controller found in OpenPanel, so OpenPanel must run first. Closing hands control
 * back to the citizen info panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_EquipItemPanel : MonoBehaviour 
{
	/// <summary>
	/// OpenPanel turns Suit, Mask and Bot into item types 2, 3 and 4.
	/// </summary>
	public enum PanelState
	{
		Suit,
		Mask,
		Bot,
	}
	
	
	//パブリック変数
	//------------------------------------
	//UITable型 장착아이템 리스트 테이블
	public UITable m_pEquipItemListTable;
	
	//GameObject型 아이템 리스트 컨텐트
	public GameObject m_pItemListContent;
	
	//int型 장비 아이템 타입
	[HideInInspector]
	public int m_iItemType;
	
	//PanelState型 아이템 정보 패널 상태
	[HideInInspector]
	public PanelState m_ePanelState;
	//------------------------------------
	
	
	
	//ローカル変数
	//------------------------------------
	//LobbyScene_Controller型 ロビーシーンのコントローラー
	private LobbyScene_Controller m_pLobbyScene;
	//------------------------------------
	
	//-------------------------------------------------------------------
	//--効果　:パネルの状態を獲得する
	//--引数1:なし
	//--戻り値:PanelState型
	//-------------------------------------------------------------------
	public PanelState GetPanelState()
	{
		return m_ePanelState;
	}
	//-------------------------------------------------------------------
	//--効果　:装備アイテムパネルを開く（シーンから呼ぶ）
	//--引数1:panelState
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void OpenPanel(PanelState panelState)
	{
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		
		gameObject.SetActive(true);
		
		m_ePanelState = panelState;

		// These numbers match the ItemData.m_iType values tested further down and in the inventory
		// filter.
		if(m_ePanelState == PanelState.Suit)
		{
			m_iItemType = 2;
		}
		else if(m_ePanelState == PanelState.Mask)
		{
			m_iItemType = 3;
		}
		else if(m_ePanelState == PanelState.Bot)
		{
			m_iItemType = 4;
		}
		
		// Same clearing pattern: the child count is fixed first, then child 0 is destroyed
		// immediately on each pass until the table is empty.
		for(int i = m_pEquipItemListTable.transform.childCount, j =0; j < i; j++)
		{
			Transform tran = m_pEquipItemListTable.transform.GetChild(0);
			DestroyImmediate(tran.gameObject);
		}
		
		// The equipped-item card is filled only when the selected character has something in this
		// slot; otherwise every field is blanked.
		if(m_pLobbyScene.m_pSelectCharacter.isEquipItem(m_iItemType))
		{
			transform.Find("EquipItem/Empty").gameObject.SetActive(false);

			ItemManager.ItemData itemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType);

			// Grade 1, or any grade other than 2 and 3, keeps the plain frames set here; grades 2
			// and 3 overwrite them with the rare and uniq sprites.
			transform.Find("EquipItem").GetComponent<UIButton>().normalSprite = "lobby_content_box_small";
			transform.Find("EquipItem/ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

			if(itemData.m_iGrade == 2)
			{
				transform.Find("EquipItem").GetComponent<UIButton>().normalSprite = "lobby_content_box_small_rare";
				transform.Find("EquipItem/ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
			}
			else if(itemData.m_iGrade == 3)
			{
				transform.Find("EquipItem").GetComponent<UIButton>().normalSprite = "lobby_content_box_small_uniq";
				transform.Find("EquipItem/ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
			}

			// The name comes from a language key built as ITEM_ plus the id; e.g. id 205 looks up
			// ITEM_205.
			transform.Find("EquipItem/Name").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId) + " ]";

			transform.Find("EquipItem/ItemImg").gameObject.SetActive(true);
			
			// The icon sprite name is a per-type prefix followed by the item's resource name.
			if(itemData.m_iType == 2)
			{
				transform.Find("EquipItem/ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
			}
			else if(itemData.m_iType == 3)
			{
				transform.Find("EquipItem/ItemImg").Find("Img").GetComponent<UISprite>().spriteName ="inven_mask_" + itemData.m_strResName;
			}
			else if(itemData.m_iType == 4)
			{
				transform.Find("EquipItem/ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
			}
			
			// Collects label-to-value pairs; each stat is added only when it is non-zero, so a
			// suit with only Con 3 and Luck 1 yields two entries.
			Dictionary<string, string> abilityDic = new Dictionary<string, string>();
			
			if(itemData.m_iType == 2)
			{	
				ItemManager.ItemSuitData suitData = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
				
				if(suitData.m_iPlusRp != 0)
				{
					abilityDic.Add("Rp", suitData.m_iPlusRp + "");
				}
				
				if(suitData.m_iCon != 0)
				{
					abilityDic.Add("Con", suitData.m_iCon + "");
				}
				
				if(suitData.m_iDex != 0)
				{
					abilityDic.Add("Dex", suitData.m_iDex + "");
				}
				
				if(suitData.m_iStr != 0)
				{
					abilityDic.Add("Str", suitData.m_iStr + "");
				}

				if(suitData.m_iLuck != 0)
				{
					abilityDic.Add("Luck", suitData.m_iLuck + "");
				}
				
				if(suitData.m_iPlusSpeed != 0)
				{
					abilityDic.Add("Speed", suitData.m_iPlusSpeed + "");
				}
			}
			else if(itemData.m_iType == 3)
			{	
				ItemManager.ItemMaskData maskData = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);
				
				if(maskData.m_iPlusRp != 0)
				{
					abilityDic.Add("Rp", maskData.m_iPlusRp + "");
				}
				
				if(maskData.m_iCon != 0)
				{
					abilityDic.Add("Con", maskData.m_iCon + "");
				}
				
				if(maskData.m_iDex != 0)
				{
					abilityDic.Add("Dex", maskData.m_iDex + "");
				}
				
				if(maskData.m_iStr != 0)
				{
					abilityDic.Add("Str", maskData.m_iStr + "");
				}
				
				if(maskData.m_iLuck != 0)
				{
					abilityDic.Add("Luck", maskData.m_iLuck + "");
				}
				
				if(maskData.m_iPlusSpeed != 0)
				{
					abilityDic.Add("Speed", maskData.m_iPlusSpeed + "");
				}
			}
			else if(itemData.m_iType == 4)
			{	
				ItemManager.ItemBotData botData = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
				
				// Bot stats use localized labels as keys, not the fixed stat names used for suits
				// and masks.
				if(botData.m_iAttackDamage != 0)
				{
					abilityDic.Add(LanguageManager.GetInst().GetText("ATTACK_DAMAGE"), botData.m_iAttackDamage + "");
				}
				
				if(botData.m_fAttackDelay != 0)
				{
					abilityDic.Add(LanguageManager.GetInst().GetText("ATTACK_DELAY"), botData.m_fAttackDelay + "");
				}
				
				if(botData.m_fDetectRagne != 0)
				{
					abilityDic.Add(LanguageManager.GetInst().GetText("DETECT_RANGE"), botData.m_fDetectRagne + "");
				}
				
				// Missile traits go into a list that is later joined into one ability entry.
				MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData(botData.m_iMissileId);
				
				List<string> missileStrList = new List<string>();

				// Only move types 2 and 3 add a text; any other move type adds nothing.
				if(missileData.m_iMoveType == 2)
				{
					missileStrList.Add(LanguageManager.GetInst().GetText("MISSILE_PASS"));
				}
				else if(missileData.m_iMoveType == 3)
				{
					missileStrList.Add(LanguageManager.GetInst().GetText("MISSILE_GUIDED"));
				}

				if(missileData.m_fExplosionRange > 0)
				{
					missileStrList.Add(LanguageManager.GetInst().GetText("MISSILE_EXPLOSION"));
				}
				if(missileData.m_fKnockbackPower > 0)
				{
					missileStrList.Add(LanguageManager.GetInst().GetText("MISSILE_KNOCKBACK"));
				}
				
				// A slash goes between texts but not after the last; e.g. guided plus knockback
				// gives the two texts joined by one slash.
				if(missileStrList.Count != 0)
				{
					string str = string.Empty;
					for(int i =0; i < missileStrList.Count; i++) 
					{
						str += missileStrList[i];
						if(i < missileStrList.Count -1) 
						{
							str += "/";
						}
					}
					abilityDic.Add(LanguageManager.GetInst().GetText("MISSILE_FEATURE_FEATURE"), str);
				}
			}
			
			// count is 1-based: entries 1 to 3 fill the first column and the rest fill the second.
			int count = 1;
			
			string abilityNameStr_1 = string.Empty;
			string abilityValueStr_1 = string.Empty;
			string abilityNameStr_2 = string.Empty;
			string abilityValueStr_2 = string.Empty;
			
			foreach(KeyValuePair<string, string> ability in abilityDic)
			{
				if(count <= 3)
				{
					abilityNameStr_1 += ability.Key;
					abilityValueStr_1 += ": " + ability.Value;
					// A newline follows an entry only if more entries remain and it is not the
					// third, so neither column ends with a break; e.g. 4 entries give A\nB\nC in
					// column 1 and D in column 2.
					if(abilityDic.Count > count && count != 3)
					{
						abilityNameStr_1 += "\n";
						abilityValueStr_1 += "\n";
					}
				}
				else
				{
					abilityNameStr_2 += ability.Key;
					abilityValueStr_2 += ": " + ability.Value;
					// In column 2, a newline is added while later entries remain.
					if(abilityDic.Count > count)
					{
						abilityNameStr_2 += "\n";
						abilityValueStr_2 += "\n";
					}
				}
				count++;
			}

			transform.Find("EquipItem/AbilityName1").GetComponent<UILabel>().text = abilityNameStr_1;
			transform.Find("EquipItem/AbilityValue1").GetComponent<UILabel>().text = abilityValueStr_1;
			transform.Find("EquipItem/AbilityName2").GetComponent<UILabel>().text = abilityNameStr_2; 
			transform.Find("EquipItem/AbilityValue2").GetComponent<UILabel>().text = abilityValueStr_2;

			//ルビー表示------------------------------
			int itemType = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iType;
			// The shown cost is m_iClearRuby from the grade table entry for the equipped item's
			// type, grade and grade level, the same value ClearItem checks the player's rubies
			// against.
			int itemGrade = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iGrade;
			int itemGradeLevel = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iGradeLevel;
			
			transform.Find("EquipItem/Ruby").GetComponent<UILabel>().text = "" + ItemManager.GetInst().GetItemGrade(itemType, itemGrade, itemGradeLevel).m_iClearRuby;
			//------------------------------------------
		}
		else
		{
			// For an empty slot, the placeholder is shown and every text is cleared, so nothing
			// from a previously shown item remains.
			transform.Find("EquipItem/Empty").gameObject.SetActive(true);
			transform.Find("EquipItem/ItemImg").gameObject.SetActive(false);
			transform.Find("EquipItem/Name").GetComponent<UILabel>().text = string.Empty;
			transform.Find("EquipItem/AbilityName1").GetComponent<UILabel>().text = string.Empty;
			transform.Find("EquipItem/AbilityValue1").GetComponent<UILabel>().text = string.Empty;
			transform.Find("EquipItem/AbilityName2").GetComponent<UILabel>().text = string.Empty;
			transform.Find("EquipItem/AbilityValue2").GetComponent<UILabel>().text = string.Empty;
			transform.Find("EquipItem/Ruby").GetComponent<UILabel>().text = string.Empty;
		}

		int count2 = 0;

		for(int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++)
		{
			// Each inventory entry's id is resolved to its item data to check its slot type and
			// use grade.
			ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(InventoryManager.GetInst().m_lItemInventory[i].m_iId);

			// An item is listed only when its type matches the slot and its use grade equals the
			// selected character's grade.
			if(itemData.m_iType == m_iItemType && itemData.m_iUseGrade == m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade)
			{
				count2++;

				GameObject itemList = NGUITools.AddChild(m_pEquipItemListTable.gameObject, m_pItemListContent);
				itemList.GetComponent<LobbyScene_ItemListContent>().Init(InventoryManager.GetInst().m_lItemInventory[i], LobbyScene_ItemListContent.State.Equip, m_iItemType); 
			}
		}

		// count2 counts the listed rows; when it is zero, the localized empty message is shown
		// instead.
		if(count2 == 0)
		{
			transform.Find("Empty").gameObject.SetActive(true);
			transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EQUIP_ITEM_EMPTY");
		}
		else
		{
			transform.Find("Empty").gameObject.SetActive(false);
		}
		
		// Lays out the new rows and scrolls the list back to its start, using the UIScrollView
		// that must sit on the table's parent.
		m_pEquipItemListTable.GetComponent<UITable>().Reposition();
		m_pEquipItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0.0f, 0.0f, false);
	}
	
	//-------------------------------------------------------------------
	//--効果　:アイテムを外すボタン（인스펙터에서 호출）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void ClearItem()
	{
		// Nothing happens when the slot is empty.
		if(m_pLobbyScene.m_pSelectCharacter.isEquipItem(m_iItemType))
		{
			// Removing needs free inventory space: the current item count must be below the
			// capacity of the current inventory level, e.g. 29 of 30 passes, while 30 of 30 opens
			// the lack-inventory warning.
			if(InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount)
			{
				string charName = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
				
				int itemType = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iType;
				int itemGrade = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iGrade;
				int itemGradeLevel = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iGradeLevel;
				
				int needRuby = ItemManager.GetInst().GetItemGrade(itemType, itemGrade, itemGradeLevel).m_iClearRuby;
				
				// With enough rubies this only opens a confirmation in ClearItem state, filling
				// the CLEAR_ITEM text with character name, cost and item name; the item itself is
				// not removed here.
				if(PlayerManager.GetInst().GetRuby() >= needRuby)
				{
					string itemName = LanguageManager.GetInst().GetText("ITEM_" + m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(m_iItemType).m_iId);
					
					m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CLEAR_ITEM", charName, needRuby + "", itemName), UI_OkCancel.State.ClearItem, true, null);
				}
				else
				{
					// Not enough rubies: only a plain notice is shown.
					m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
				}
			}
			else
			{
				m_pLobbyScene.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
			}
		}
	}
	
	//-------------------------------------------------------------------
	//--効果　:装備アイテムパネルを閉じる（인스펙터에서 호출）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);

		gameObject.SetActive(false);

		// Reopens the citizen info panel, passing the state that panel itself reports.
		m_pLobbyScene.OpenCitizenInfoPanel(m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
	}
}
