/*
 * Shows newly gained item recipes one at a time from ItemManager's m_lNewItemRecipeDataList, which
 * is handled as a queue. OpenPanel reads the head entry, fills in the name, grade frame, icon and
 * stat labels for the item it produces, then removes that entry. ClosePanel opens the next entry,
 * or hides the panel once the queue is empty. The queue must hold at least one entry whenever
 * OpenPanel runs.
 */
using UnityEngine;

public class LobbyScene_ItemRecipeGetPanel : MonoBehaviour 
{
	private LobbyScene_Controller m_pLobbyScene;
	
	public void OpenPanel()
	{
		m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		this.gameObject.SetActive(true);
		
		ItemManager.ItemData tItemData = ItemManager.GetInst().GetItemData(ItemManager.GetInst().m_lNewItemRecipeDataList[0].m_iProductItemId);
		
		this.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_RECIPE_GET", LanguageManager.GetInst().GetText("ITEM_"+tItemData.m_iId));
		this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		// Grades 2 and 3 pick their own frames; any other grade keeps the default frame set just
		// above.
		if(tItemData.m_iGrade == 2)
		{
			this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
		}
		else if(tItemData.m_iGrade == 3)
		{
			this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";	
		}
		
		// Type 1 icons come from the item atlas with the item_ prefix. Types 2, 3 and 4 use the
		// inventory atlas with their own prefixes, and any other type gets the inventory atlas
		// with no new sprite name.
		if(tItemData.m_iType == 1)
		{
			this.transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pItemAtlas;
			this.transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "item_" + tItemData.m_strResName;
		}
		else
		{
			this.transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pLobbyScene.m_pInvenAtlas;
			if(tItemData.m_iType == 2)
			{
				this.transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_" + tItemData.m_strResName;
			}
			else if(tItemData.m_iType == 3)
			{
				this.transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + tItemData.m_strResName;
			}
			else if(tItemData.m_iType == 4)
			{
				this.transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + tItemData.m_strResName;
			}
		}
		
		//스텟
		string strName = string.Empty;
		string strValue = string.Empty;
		
		if(tItemData.m_iType == 2)
		{
			ItemManager.ItemSuitData tItemSuitData = ItemManager.GetInst().GetSuitItemDataByItemId(tItemData.m_iId);
			if(tItemSuitData.m_iCon != 0)
			{
				strName += "Con\n";
				strValue += ": "+tItemSuitData.m_iCon+"\n";
			}
			if(tItemSuitData.m_iDex != 0)
			{
				strName += "Dex\n";
				strValue += ": "+tItemSuitData.m_iDex+"\n";
			}
			if(tItemSuitData.m_iStr != 0)
			{
				strName += "Str\n";
				strValue += ": "+tItemSuitData.m_iStr+"\n";
			}
			if(tItemSuitData.m_iLuck != 0)
			{
				strName += "Luck\n";
				strValue += ": "+tItemSuitData.m_iLuck+"\n";
			}
			if(tItemSuitData.m_iPlusSpeed != 0)
			{
				strName += "Speed\n";
				strValue += ": "+tItemSuitData.m_iPlusSpeed+"\n";
			}
			if(tItemSuitData.m_iPlusRp != 0)
			{
				strName += "Rp\n";
				strValue += ": "+tItemSuitData.m_iPlusRp+"\n";
			}
		}
		else if(tItemData.m_iType == 3)
		{
			ItemManager.ItemMaskData tItemMaskData = ItemManager.GetInst().GetMaskItemDataByItemId(tItemData.m_iId);
			if(tItemMaskData.m_iCon != 0)
			{
				strName += "Con\n";
				strValue += ": "+tItemMaskData.m_iCon+"\n";
			}
			if(tItemMaskData.m_iDex != 0)
			{
				strName += "Dex\n";
				strValue += ": "+tItemMaskData.m_iDex+"\n";
			}
			if(tItemMaskData.m_iStr != 0)
			{
				strName += "Str\n";
				strValue += ": "+tItemMaskData.m_iStr+"\n";
			}
			if(tItemMaskData.m_iLuck != 0)
			{
				strName += "Luck\n";
				strValue += ": "+tItemMaskData.m_iLuck+"\n";
			}
			if(tItemMaskData.m_iPlusSpeed != 0)
			{
				strName += "Speed\n";
				strValue += ": "+tItemMaskData.m_iPlusSpeed+"\n";
			}
			if(tItemMaskData.m_iPlusRp != 0)
			{
				strName += "Rp\n";
				strValue += ": "+tItemMaskData.m_iPlusRp+"\n";
			}
		}
		else if(tItemData.m_iType == 4)
		{
			ItemManager.ItemBotData tItemBotData = ItemManager.GetInst().GetBotItemDataByItemId(tItemData.m_iId);
			if(tItemBotData.m_iAttackDamage != 0)
			{
				// Bot stat names come from localized text, unlike the fixed English names used for
				// suits and masks.
				strName += LanguageManager.GetInst().GetText("ATTACK_DAMAGE")+"\n";
				strValue += ": "+tItemBotData.m_iAttackDamage+"\n";
			}
			if(tItemBotData.m_fAttackDelay != 0)
			{
				strName += LanguageManager.GetInst().GetText("ATTACK_DELAY")+"\n";
				strValue += ": "+tItemBotData.m_fAttackDelay+"\n";
			}
			if(tItemBotData.m_fDetectRagne != 0)
			{
				strName += LanguageManager.GetInst().GetText("DETECT_RANGE")+"\n";
				strValue += ": "+tItemBotData.m_fDetectRagne+"\n";
			}
		}
		this.transform.Find("AbilityName").GetComponent<UILabel>().text = strName;	
		this.transform.Find("AbilityValue").GetComponent<UILabel>().text = strValue;
		
		// The entry is removed only after display, so ClosePanel's count check sees just the
		// entries still waiting.
		ItemManager.GetInst().m_lNewItemRecipeDataList.RemoveAt(0);
	}
	
	public void ClosePanel()
	{
		//계속
		if(ItemManager.GetInst().m_lNewItemRecipeDataList.Count == 0)
		{
			m_pLobbyScene.m_pBlackBG.SetActive(false);
			this.gameObject.SetActive(false);
		}
		else
		{
			OpenPanel();
		}
	}	
}
