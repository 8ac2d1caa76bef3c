/*
 * Fills one citizen entry in the occupation citizen list from a CharacterManager.CharacterOwn, and
 * on click hands that citizen to the lobby controller for selection. Init stores the character and
 * must run before OnClick, which reads it back. Init looks up child objects by fixed path ("Ap",
 * "Dp", "Auto", "Name", "Level", "Hp/Slider", "Rp/Slider", "CitizenImg/..."), so the prefab must
 * contain all of them. The portrait is assembled in layers: a rarity frame, then body, hair, suit,
 * mask and face sprites whose names are built from the character data. Characters that MapManager
 * reports as auto-exploring show an auto badge instead of AP/DP and ignore clicks.
 */
using UnityEngine;

public class LobbyScene_OccuaptionCitizenContent : MonoBehaviour {

	/// <summary>
	/// Character shown by this entry; set only by Init and read by OnClick.
	/// </summary>
	private CharacterManager.CharacterOwn m_pCharacterOwn;

	public void Init(CharacterManager.CharacterOwn characterOwn)
	{
		m_pCharacterOwn = characterOwn;

		// All three are hidden first so that only the branch below decides which of them end up
		// visible.
		transform.Find("Ap").gameObject.SetActive(false);
		transform.Find("Dp").gameObject.SetActive(false);
		transform.Find("Auto").gameObject.SetActive(false);

		if(MapManager.GetInst().IsAutoExploreCharacter(m_pCharacterOwn.m_iId))
		{
            GetComponent<UISprite>().spriteName = "invasion_chabox_auto";
			transform.Find("Auto").gameObject.SetActive(true);
		}
		else
		{
			GetComponent<UISprite>().spriteName = "invasion_chabox";
			transform.Find("Ap").gameObject.SetActive(true);
			transform.Find("Dp").gameObject.SetActive(true);
			
			transform.Find("Ap").GetComponent<UILabel>().text = "AP " + CharacterManager.GetInst().GetCharacterAp(m_pCharacterOwn); 
			transform.Find("Dp").GetComponent<UILabel>().text = "DP " + CharacterManager.GetInst().GetCharacterNowDp(m_pCharacterOwn);
		}

		transform.Find("Name").GetComponent<UILabel>().text = m_pCharacterOwn.m_pData.m_strName;

		// Drops one trailing character at a time, re-measuring the label on each pass, until its
		// width is 70 or less. The "..." is appended after the loop, so it is not counted against
		// the 70 limit. Names that already fit are left unchanged.
		if(transform.Find("Name").GetComponent<UILabel>().width > 70) {
			while(transform.Find("Name").GetComponent<UILabel>().width > 70) {
				transform.Find("Name").GetComponent<UILabel>().text = transform.Find("Name").GetComponent<UILabel>().text.Substring(0, transform.Find("Name").GetComponent<UILabel>().text.Length - 1);
			}
			
			transform.Find("Name").GetComponent<UILabel>().text =  transform.Find("Name").GetComponent<UILabel>().text + "...";
		}

		// The level is computed from accumulated experience each time, not read from a stored
		// field.
		transform.Find("Level").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pCharacterOwn.GetExp());

		// Each slider gets current over maximum as a float fraction, e.g. 30 HP of 120 gives 0.25.
		transform.Find("Hp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowHp(m_pCharacterOwn) / (float)CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn);
		transform.Find("Rp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowRp(m_pCharacterOwn) / (float)CharacterManager.GetInst().GetMaxRp(m_pCharacterOwn);
		
		// The default frame stays for any rare type other than 2 (rare frame) or 3 (unique frame).
		transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
		
		if(m_pCharacterOwn.m_pData.m_iRareType == 2) {
			transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
		}
		else if(m_pCharacterOwn.m_pData.m_iRareType == 3) {
			transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
		}
		
		// The suffix is "_w" only for sex type 2 and empty otherwise; it is appended to body and
		// non-shared suit sprites, e.g. skin 2 with sex 2 gives "thumbnail_asian_w". A skin id
		// outside 1 to 3 leaves the body sprite as it was.
		string strPostEix = string.Empty;
		if(m_pCharacterOwn.m_pData.m_iSexType == 2) {
			strPostEix = "_w";
		}
		
		if(m_pCharacterOwn.m_pData.m_iSkinColorId == 1) {
			transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + strPostEix;
		}
		else if(m_pCharacterOwn.m_pData.m_iSkinColorId == 2) {
			transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + strPostEix;
		}
		else if(m_pCharacterOwn.m_pData.m_iSkinColorId == 3) {
			transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + strPostEix;
		}
		
		// Hair stays hidden when the hair id is 0; otherwise its sprite comes from the hair data's
		// citizen resource name.
		transform.Find("CitizenImg/Hair").gameObject.SetActive(false);
		
		if(m_pCharacterOwn.m_pData.m_iHairId != 0) {
			transform.Find("CitizenImg/Hair").gameObject.SetActive(true);
			transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(m_pCharacterOwn.m_pData.m_iHairId).m_strCitizenResName;
		}
		
		// Suit and mask start hidden and are shown only by an equipped item of item type 2 (suit)
		// or 3 (mask). If several items share a type, the last one in the list sets the sprite.
		transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
		transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
		
		for(int i=0;i<m_pCharacterOwn.m_lEquipItem.Count;i++) {
			if(ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 2) {
				transform.Find("CitizenImg/Suit").gameObject.SetActive(true);
				
				// Sex-shared suits use the bare resource name; others get the same "_w" suffix as
				// the body.
				if(ItemManager.GetInst().GetSuitItemDataByItemId(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing == false) {
					transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + strPostEix;
				}
				else {
					transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
				}
			}
			else if(ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 3) {
				transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
				transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
			}
		}
		
		// A nonzero desire id always gives the "_angry" face. Otherwise the happiness rate is
		// compared with the "SAD_HAPPINESS" constant, parsed as an int: at or below it gives
		// "_sad", above it "_happy"; e.g. a constant of 30 and a rate of 30 shows sad.
		if(m_pCharacterOwn.m_iDesireId != 0) {
			transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_angry";
		}
		else {
			if(CharacterManager.GetInst().GetNowHappinessRate(m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS"))) {
				transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_sad";
			}
			else {
				transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_happy";
			}
		}
	}

	/// <summary>
	/// Auto-exploring characters do nothing on click. Otherwise the list panel is closed, the
	/// controller's selected character is assigned, and only then is the info panel opened in
	/// InvasionSelect state.
	/// </summary>
	public void OnClick() {
		if(MapManager.GetInst().IsAutoExploreCharacter(m_pCharacterOwn.m_iId) == false) {
			LobbyScene_Controller pController = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
			pController.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().OnlyClosePanel();
			pController.m_pSelectCharacter = m_pCharacterOwn;
			pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.InvasionSelect);
		}
	}
}
