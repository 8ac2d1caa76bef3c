/*
 * Fills one item row from an item id and a count. It writes the localised name in brackets, an "X
 * n" count, the sell price when the item is sellable, a grade-coloured frame and the item image,
 * then up to two columns of stat lines. The price widgets and frame sprites are reset to defaults
 * before being overridden, so a row reused for another item does not keep the earlier item's price
 * or grade frame. Stats come from the suit, mask or bot tables in ItemManager, depending on the
 * item type, and are split three to a column.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayScene_ItemContent : MonoBehaviour
{
	//=============================================================================
	// member
	//=============================================================================
	public UIAtlas m_pInvenAtlas;
	/// <summary>
	/// Image atlases are picked by item type: the item atlas for materials and potions, the lobby
	/// atlas for random boxes, and the inventory atlas for everything else.
	/// </summary>
	public UIAtlas m_pItemAtlas;
	public UIAtlas m_pLobbyAtlas;
	//=============================================================================
	// logic
	//=============================================================================
	public void InitContent(int id, int count)
	{
		// The result is used without a null check, so id must be an item id that ItemManager
		// knows.
		ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);

		// 이름
		transform.Find("Name").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId) + " ]"; 

		// 개수
		transform.Find("Count").GetComponent<UILabel>().text = "X " + count; 

		// 판매
		transform.Find("Sprite").gameObject.SetActive(false);
		// The sale widgets are hidden first and shown only for sellable items, so a row reused for
		// an unsellable item does not keep the old price.
		transform.Find("Gold").gameObject.SetActive(false);
		if(itemData.m_isSell)
		{
			transform.Find("Sprite").gameObject.SetActive(true);
			transform.Find("Gold").gameObject.SetActive(true);
			// The sale price comes from the grade table, keyed by type, grade and grade level, not
			// from the item data itself.
			transform.Find("Gold").GetComponent<UILabel>().text = ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellGold.ToString();
		}

		// 아이템 이미지
		transform.Find("ItemImg").gameObject.SetActive(true);
		// This is the default frame for grades other than 2 and 3. It is set before the grade
		// checks so that a reused row drops a rare or unique frame.
		transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small";
		transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		if(itemData.m_iGrade == 2)
		{
			transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
			transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
  			}
		else if(itemData.m_iGrade == 3)
		{
			transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
			transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
		}

		// 아이템-장비/가면/탈것
		if(itemData.m_iType == (int)ItemManager.Type.Material || itemData.m_iType == (int)ItemManager.Type.Potion)
		{
			// The atlas and the sprite name are chosen in two separate chains, so each type's
			// atlas here must match the prefix chosen below.
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
		}
		// 코스튬
		else if(itemData.m_iType == (int)ItemManager.Type.Box)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
		}
		else
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
		}

		if(itemData.m_iType == (int)ItemManager.Type.Material)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Suit)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Mask)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Bot)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Potion)
		{
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Box)
		{
			// Random boxes share one generic icon instead of using the item's resource name.
			transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
		}



		// 능력치
		Dictionary<string, string> abilityDic = new Dictionary<string, string>();
		// Keys double as the displayed stat names: suits and masks use fixed English labels, and
		// bots use localised texts. Only nonzero stats are added. Dictionary.Add throws if two
		// keys are equal, so the localised texts looked up for a bot must differ.
		if(itemData.m_iType == (int)ItemManager.Type.Suit)
		{
			ItemManager.ItemSuitData suitItem = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
			if(suitItem.m_iPlusRp != 0)
				abilityDic.Add("Rp", suitItem.m_iPlusRp.ToString());

			if(suitItem.m_iCon != 0)
				abilityDic.Add("Con", suitItem.m_iCon.ToString());

			if(suitItem.m_iDex != 0)
				abilityDic.Add("Dex", suitItem.m_iDex.ToString());

			if(suitItem.m_iStr != 0)
				abilityDic.Add("Str", suitItem.m_iStr.ToString());

			if(suitItem.m_iLuck != 0)
				abilityDic.Add("Luck", suitItem.m_iLuck.ToString());

			if(suitItem.m_iPlusSpeed != 0)
				abilityDic.Add("Speed", suitItem.m_iPlusSpeed.ToString());
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Mask)
		{
			ItemManager.ItemMaskData maskItem = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);
			if(maskItem.m_iPlusRp != 0)
				abilityDic.Add("Rp", maskItem.m_iPlusRp.ToString());

			if(maskItem.m_iCon != 0)
				abilityDic.Add("Con", maskItem.m_iCon.ToString());

			if(maskItem.m_iDex != 0)
				abilityDic.Add("Dex", maskItem.m_iDex.ToString());

			if(maskItem.m_iStr != 0)
				abilityDic.Add("Str", maskItem.m_iStr.ToString());

			if(maskItem.m_iLuck != 0)
				abilityDic.Add("Luck", maskItem.m_iLuck.ToString());

			if(maskItem.m_iPlusSpeed != 0)
				abilityDic.Add("Speed", maskItem.m_iPlusSpeed.ToString());
		}
		else if(itemData.m_iType == (int)ItemManager.Type.Bot)
		{
			ItemManager.ItemBotData botItem = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
			if(botItem.m_iAttackDamage != 0)
				abilityDic.Add(LanguageManager.GetInst().GetText("ATTACK_DAMAGE"), botItem.m_iAttackDamage.ToString());

			if(botItem.m_fAttackDelay != 0)
				abilityDic.Add(LanguageManager.GetInst().GetText("ATTACK_DELAY"), botItem.m_fAttackDelay.ToString());

			if(botItem.m_fDetectRagne != 0)
				abilityDic.Add(LanguageManager.GetInst().GetText("DETECT_RANGE"), botItem.m_fDetectRagne.ToString());

			// For missile features, movement adds either Pass or Guided (at most one). Explosion
			// is added when its range is positive, and knockback when its power is positive.
			MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData(botItem.m_iMissileId);
			List<string> missileFeatureList = new List<string>();
			if(missileData.m_iMoveType == (int)BotMissile.MatchType.Pass)
				missileFeatureList.Add(LanguageManager.GetInst().GetText("MISSILE_PASS"));
			else if(missileData.m_iMoveType == (int)BotMissile.MatchType.Guided)
				missileFeatureList.Add(LanguageManager.GetInst().GetText("MISSILE_GUIDED"));

			if(missileData.m_fExplosionRange > 0.0f)
				missileFeatureList.Add(LanguageManager.GetInst().GetText("MISSILE_EXPLOSION"));

			if(missileData.m_fKnockbackPower > 0.0f)
				missileFeatureList.Add(LanguageManager.GetInst().GetText("MISSILE_KNOCKBACK"));

			// Features are joined with a slash only between entries, e.g. two features A and B
			// give "A/B". With no features, no missile row is added.
			if(missileFeatureList.Count != 0)
			{
				string missileFeatureStr = string.Empty;
				for(int i=0; i<missileFeatureList.Count; ++i)
				{
					missileFeatureStr += missileFeatureList[i];
					if(i < missileFeatureList.Count-1)
						missileFeatureStr += "/";
				}

				abilityDic.Add(LanguageManager.GetInst().GetText("MISSILE_FEATURE_FEATURE"), missileFeatureStr);
			}
		}

		// 최대 6개
		int dicCount = 1;
		// dicCount is the 1-based position of the current entry. Entries 1 to 3 go to the left
		// column and the rest go to the right. Suits and masks can yield six entries and bots
		// four.
		string nameLeft = string.Empty;
		string valueLeft = string.Empty;
		string nameRight = string.Empty;
		string valueRight = string.Empty;
		foreach(KeyValuePair<string, string> keyValuePair in abilityDic)
		{
			if(dicCount <= 3)
			{
				nameLeft += keyValuePair.Key;
				valueLeft += ": " + keyValuePair.Value;
				// A newline goes between entries, but not after the left column's third entry or
				// after the last entry overall. For example, with five stats the left column gets
				// 1, 2 and 3 with breaks after 1 and 2, and the right column gets 4 and 5 with a
				// break only after 4.
				if(abilityDic.Count > dicCount && dicCount != 3)
				{
					nameLeft += "\n";
					valueLeft += "\n";
				}
			}
			else
			{
				nameRight += keyValuePair.Key;
				valueRight += ": " + keyValuePair.Value;
				if(abilityDic.Count > dicCount)
				{
					nameRight += "\n";
					valueRight += "\n";
				}
			}
			dicCount ++;
		}

		// 능력치 UI에 입력
		transform.Find("AbilityName1").GetComponent<UILabel>().text = nameLeft;
		// Names and values are in parallel labels with matching line breaks, so line n of each
		// label pairs up. A column with no entries gets empty text.
		transform.Find("AbilityValue1").GetComponent<UILabel>().text = valueLeft;

		transform.Find("AbilityName2").GetComponent<UILabel>().text = nameRight;
		transform.Find("AbilityValue2").GetComponent<UILabel>().text = valueRight;
	}
}
