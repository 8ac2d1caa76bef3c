/*
 * Shows one PvP reward entry. Init takes a reward type, a reference id and an amount: type 1 shows
 * gold, 2 ruby, 5 a gacha box chosen by the reference id, and 7 the item with that id, with the
 * amount shown after " x ". Currency and boxes use the "Sprite" child, while items use "ItemImg",
 * which has a grade frame and an inner image. Both children are hidden first, so any other type
 * shows neither and leaves the label unchanged.
 */
using UnityEngine;

public class LobbyScene_PvPRewardContent : MonoBehaviour {


	/// <summary>
	/// Item types 1 and 5 draw their image from m_pItemAtlas; every other item type uses
	/// m_pInvenAtlas.
	/// </summary>
	public UIAtlas m_pItemAtlas;
	public UIAtlas m_pInvenAtlas;


	public void Init(int iType, int iRefId, int iRef)
	{
		transform.Find("Sprite").gameObject.SetActive(false);
		transform.Find("ItemImg").gameObject.SetActive(false);

		if(iType == 1) {
			transform.Find("Sprite").gameObject.SetActive(true);
			transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NORMAL_GOODS") + " x " + iRef.ToString();
			// Currency icons are drawn at full scale, while gacha box icons are set to half scale
			// further down.
			transform.Find("Sprite").transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else if(iType == 2) {
			transform.Find("Sprite").gameObject.SetActive(true);
			transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS") + " x " + iRef.ToString();	
			transform.Find("Sprite").transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else if(iType == 5) {
			transform.Find("Sprite").gameObject.SetActive(true);
			string strName = string.Empty;

			// The gacha id picks both icon and label; the label key is "REWARD_GACHA_NAME_<id>".
			if(iRefId == 1) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_adbox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 5) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_citizenbox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 7) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_namedcitizenbox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 11) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 25) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_equipmentbox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 26) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_mubox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else if(iRefId == 27 || iRefId == 28 || iRefId == 29 || iRefId == 30) {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_materialbox";
				strName = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
			}
			else {
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
				strName = LanguageManager.GetInst().GetText("RANDOM_BOX");
			}

			transform.Find("Sprite").transform.localScale = new Vector3(.5f, .5f, 1f);
			transform.Find("Label").GetComponent<UILabel>().text =  strName + " x " + iRef;
		}
		else if(iType == 7) {
			transform.Find("ItemImg").gameObject.SetActive(true);
 
			ItemManager.ItemData pData = ItemManager.GetInst().GetItemData(iRefId);

			// Grades 1 to 3 pick normal, rare or unique frames; any other grade keeps the frame
			// already set.
			if(pData.m_iGrade == 1) {
				transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
			}
			else if(pData.m_iGrade == 2) {
				transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
			}
			else if(pData.m_iGrade == 3) {
				transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
			}
			
			// The atlas is switched before the sprite name is set below.
			if(pData.m_iType == 1 || pData.m_iType == 5) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
			}
			else {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
			}

			// The prefix depends on item type: "item_" for 1 and 5, "inven_" for 2, "inven_mask_"
			// for 3 and "inven_pet_" for 4. Other types keep the previous image.
			if(pData.m_iType == 1) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "item_" + pData.m_strResName;
			}
			else if(pData.m_iType == 2) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_" + pData.m_strResName;
			}
			else if(pData.m_iType == 3) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + pData.m_strResName;
			}
			else if(pData.m_iType == 4) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + pData.m_strResName;
			}
			else if(pData.m_iType == 5) {
				transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "item_" + pData.m_strResName;
			}

			// The item name is the localized "ITEM_<id>" text, followed by " x " and the amount.
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("ITEM_" + pData.m_iId) + " x " + iRef;
		}
	}
}
