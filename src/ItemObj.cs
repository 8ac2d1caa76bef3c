/*
 * A dropped pickup described by an Item. Init must run first to store the data and choose the
 * sprite. When a character target touches the pickup, its type selects one Get method, which hands
 * the contents to the character and sets m_isDestroy. The pickup is removed only when that flag is
 * true, so an item refused because the inventory is full stays on the ground and can be picked up
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemObj : MonoBehaviour
{
	public enum Type
	{
		Items,
		Gold,
		Ruby,
		AdBox,
		MasterKey
	}

	private Item		m_pItemData;
	/// <summary>
	/// Written by every Get method before it is read; false only when GetItem refuses the item.
	/// </summary>
	private bool		m_isDestroy;

	public tk2dSprite	m_pItemImg;

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.CompareTag("Character_Target"))
		{
			Character character = col.transform.parent.GetComponent<Character>();
			switch(m_pItemData.m_iType)
			{
				case Type.Items: GetItem(character); break;
				case Type.Gold: GetGold(character); break;
				case Type.Ruby: GetRuby(character); break;
				case Type.AdBox: GetAdBox(character); break;
				case Type.MasterKey: GetMasterKey(character); break;
			}
			if(m_isDestroy == true)
			{
				SoundManager.Instance.PlayShot("uw_getitem");
				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}
	}

	public void Init(Item item)
	{
		m_pItemData = item;

		if(m_pItemData.m_iType == Type.AdBox)
		{
			m_pItemImg.SetSprite("AdBox");
		}
		else if(m_pItemData.m_iType == Type.Items)
		{
			// For Items, the item table's type selects a sprite prefix joined to the resource
			// name; a type not listed here keeps the current sprite.
			var itemData = ItemManager.GetInst().GetItemData(m_pItemData.m_iRefId);
			if(itemData.m_iType == (int)ItemManager.Type.Material)
			{
				m_pItemImg.SetSprite("Material_" + itemData.m_strResName);
			}
			else if(itemData.m_iType == (int)ItemManager.Type.Suit)
			{
				m_pItemImg.SetSprite("Equip_Suit_" + itemData.m_strResName);
			}
			else if(itemData.m_iType == (int)ItemManager.Type.Mask)
			{
				m_pItemImg.SetSprite("Equip_Mask_" + itemData.m_strResName);
			}
			else if(itemData.m_iType == (int)ItemManager.Type.Bot)
			{
				m_pItemImg.SetSprite("Equip_Bot_" + itemData.m_strResName);
			}
			else if(itemData.m_iType == (int)ItemManager.Type.ProductPrint)
			{
				m_pItemImg.SetSprite("ProductPrint_" + itemData.m_strResName);
			}
		}
		else if(m_pItemData.m_iType == Type.Gold)
		{
			m_pItemImg.SetSprite("Gold");
		}
		else if(m_pItemData.m_iType == Type.Ruby)
		{
			m_pItemImg.SetSprite("Ruby");
		}
	}

	void GetItem(Character character)
	{
		int cnt = 0;
		// Sums the counts in the play scene's item list: counts of 3 and 2 with a maximum of 5
		// make 5, so the pickup is refused.
		foreach(KeyValuePair<int, int> kv in character.m_pPlayScene.GetItemList())
		{
			cnt += kv.Value;
		}
		if(cnt >= character.GetItemMaxCount())
		{
			string txt = "";
			txt = LanguageManager.GetInst().GetText("STR_LACK") + "...";

			var data	= new PlayScene_Controller.ShowUpMessage();
			data.m_str	= txt;
			data.m_eType = PlayScene_Controller.ShowUpMessageType.ItemMax;
			character.m_pPlayScene.ShowUpStringEffect(character.transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f),
														data, new Color(1.0f, 1.0f, 1.0f), new Color(0.067f, 0.067f, 0.067f));
			// Kept false so the same item can be tried again on the next touch.
			m_isDestroy = false;
		}
		else
		{
			character.GetItem(m_pItemData.m_iRefId, m_pItemData.m_iRef);
			m_isDestroy = true;
		}
	}

	void GetGold(Character character)
	{
		character.GetGold(m_pItemData.m_iRef);
		m_isDestroy = true;
	}

	void GetRuby(Character character)
	{
		character.GetRuby(m_pItemData.m_iRef);
		m_isDestroy = true;
	}

	void GetAdBox(Character character)
	{
		var data	= new PlayScene_Controller.ShowUpMessage();
		data.m_str	= LanguageManager.GetInst().GetText("GET_AD_BOX");
		data.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
		character.m_pPlayScene.ShowUpStringEffect(character.transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f),
														data, new Color(1.0f, 1.0f, 1.0f), new Color(0.067f, 0.067f, 0.067f));
		// Only sets the play scene flag; nothing is given to the character directly.
		character.m_pPlayScene.m_isGetAdBox = true;
		m_isDestroy = true;
	}

	void GetMasterKey(Character character)
	{
		var data	= new PlayScene_Controller.ShowUpMessage();
		data.m_str	= LanguageManager.GetInst().GetText("GET_MASTER_KEY");
		data.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
		character.m_pPlayScene.ShowUpStringEffect(character.transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f),
														data, new Color(1.0f, 1.0f, 1.0f), new Color(0.067f, 0.067f, 0.067f));
		// EndTileObj spends this key through MinusMasterKey when a locked door is touched.
		character.m_pPlayScene.AddMasterKey();
		m_isDestroy = true;
	}

	/// <summary>
	/// Data filled in by whatever spawns the pickup: m_iRefId is the item table id for Items, and
	/// m_iRef is the value passed to GetItem, GetGold or GetRuby.
	/// </summary>
	public class Item
	{
		public Type		m_iType;
		public int		m_iRefId;
		public int		m_iRef;
	}
}
