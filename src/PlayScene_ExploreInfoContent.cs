/*
 * Fills in one line of the exploration info list. Init stores its arguments, writes the message
 * into the UILabel on this object, and sets up the child named "Sprite" as an icon. Normal lines
 * hide the icon, Gold and Ruby get fixed lobby icons at normal scale, and Item looks the id up in
 * ItemManager. For Item, the item's type picks the atlas and the sprite-name prefix, and the icon
 * is drawn 1.3 times larger. Both branches set the icon's active state, so Init can be called
 * again on the same row.
 */
using UnityEngine;
using System;

public class PlayScene_ExploreInfoContent : MonoBehaviour
{
	//=============================================================================
	// enum
	//=============================================================================
	public enum Type
	{
		/// <summary>
		/// Normal rows show text only; the other three values show an icon next to the message.
		/// </summary>
		Normal,
		Gold,
		Ruby,
		Item,
	};

	//=============================================================================
	// member
	//=============================================================================
	[HideInInspector]
	public Type            m_eType;

	/// <summary>
	/// These hold copies of the last Init arguments and are hidden from the Inspector because Init
	/// sets them at runtime.
	/// </summary>
	[HideInInspector]
	public string          m_strMessage;

	[HideInInspector]
	public int             m_iItemId;

	/// <summary>
	/// These atlases are assigned in the Inspector. The lobby one holds the gold and ruby icons,
	/// the thumbnail one holds material and potion images, and the inventory one holds suit, mask
	/// and bot images.
	/// </summary>
	public UIAtlas         m_pInvenAtlas;
	public UIAtlas         m_pLobbyAtlas;
	public UIAtlas         m_pThumbnailAtlas;
	//=============================================================================
	// logic
	//=============================================================================
	public void Init(string str, Type type, int id = 0)
	{
		m_strMessage = str;
		m_eType = type;
		// The id is only looked up for Type.Item; for other types the default 0 is stored as
		// given.
		m_iItemId = id;

		// 보여줄 메시지 설정
		transform.GetComponent<UILabel>().text = str;

		if(type == Type.Normal)
		{
			transform.Find("Sprite").gameObject.SetActive(false);
		}
		else
		{
			transform.Find("Sprite").gameObject.SetActive(true);
			if(type == Type.Gold)
			{
				transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
				transform.Find("Sprite").transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			else if(type == Type.Ruby)
			{	
				transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
				transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
				transform.Find("Sprite").transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			else if(type == Type.Item)
			{
				// The sprite name is a type-specific prefix plus the item's resource name, e.g. a
				// Mask whose resource name is x becomes "inven_mask_x".
				ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);

				// 아이템-장비/가면/탈것
				if(itemData.m_iType == (int)ItemManager.Type.Material)
				{
					transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pThumbnailAtlas;
					transform.Find("Sprite").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
				}
				// 코스튬
				else
				{
					transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pInvenAtlas;
					if(itemData.m_iType == (int)ItemManager.Type.Suit)
						transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
					else if(itemData.m_iType == (int)ItemManager.Type.Mask)
						transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
					else if(itemData.m_iType == (int)ItemManager.Type.Bot)
						transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
					else if(itemData.m_iType == (int)ItemManager.Type.Potion)
					{
						// Potions sit in the thumbnail atlas, so this replaces the inventory atlas
						// set just above for every non-material type. It must stay after that
						// assignment.
						transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pThumbnailAtlas;
						transform.Find("Sprite").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
					}
				}
				// Item icons are enlarged to 1.3 on x and y, while gold and ruby icons are set
				// back to 1.0, so switching a reused row between kinds restores the matching size.
				transform.Find("Sprite").transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
			}
		}
	}
}
