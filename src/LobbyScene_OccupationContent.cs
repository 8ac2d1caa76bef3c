/*
 * One node on the occupation map, identified by an integer id. InitContent labels the node and
 * picks its sprite by comparing the id with InvasionManager's current active occupation: lower ids
 * show as cleared, the equal id as open and higher ids as locked, with "maph" variants when the
 * data's m_isUniq is set. OnClick always records the occupation as InvasionManager's current
 * selection. It then opens the info panel for the active node or fills a reward preview for a
 * locked one, while a cleared node only updates the selection. Reward rows come from the selected
 * occupation's two-dimensional m_aRewards, whose columns are type, gacha id and count.
 */
using UnityEngine;

public class LobbyScene_OccupationContent : MonoBehaviour {

	/// <summary>
	/// Id passed to InitContent; OnClick uses it for lookups and for the comparison with the active
	/// occupation.
	/// </summary>
	[HideInInspector]
	public int m_iId;

	public UILabel m_pLabel;

	public void InitContent(int id)
	{
		m_iId = id;

		m_pLabel.text = m_iId.ToString();

		InvasionManager.OccupationData pData = InvasionManager.GetInst().GetOccupationData(m_iId);

		// Example: with active occupation 3, nodes 1 and 2 show cleared, 3 shows open and 4 onward
		// show locked.
		if(pData.m_iId < InvasionManager.GetInst().GetNowActiveOccupation()) {
			GetComponent<UISprite>().spriteName = "invasion_map_clear";
		}
		else if(pData.m_iId == InvasionManager.GetInst().GetNowActiveOccupation()) {
			if(!pData.m_isUniq) {
				GetComponent<UISprite>().spriteName = "invasion_map_open";
			}
			else {
				GetComponent<UISprite>().spriteName = "invasion_maph_open";
			}
		}
		else {
			if(!pData.m_isUniq) {
				GetComponent<UISprite>().spriteName = "invasion_map_lock";
			}
			else {
				GetComponent<UISprite>().spriteName = "invasion_maph_lock";
			}
		}
	}

	public void OnClick()
	{
		// The selection is stored before branching, so it changes for every node clicked,
		// including cleared ones.
		InvasionManager.GetInst().m_pNowSelectOccupation = InvasionManager.GetInst().GetOccupationData(m_iId);

		// The active node swaps the occupation selection panel for the occupation info panel.
		if(m_iId == InvasionManager.GetInst().GetNowActiveOccupation()) {
			LobbyScene_Controller pController = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
			pController.CloseOccupationPanel();
			pController.OpenOccupationInfoPanel();
		}
		else if(m_iId > InvasionManager.GetInst().GetNowActiveOccupation()) {
			LobbyScene_Controller pController = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
			// For a locked node, the reward backdrop on the selection panel and the feedback
			// panel's black background are both switched on.
			GameObject pBack = pController.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pInvasionRewardBack;
			pBack.SetActive(true);
			pController.m_pFeedBackPanel.m_pBlackBack.SetActive(true);

			// The title is the localized "INVASION_NAME_<id>" text followed by the localized
			// "INVASION_REWARD" text.
			pBack.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_NAME_" + m_iId) + " " + LanguageManager.GetInst().GetText("INVASION_REWARD");
			// Every slot under "Rewards" is hidden first and re-shown only when a reward row
			// exists for its index. Example: 4 slots and 2 rows show slots 0 and 1 and hide 2 and
			// 3; rows beyond the slot count are not displayed.
			for(int i=0;i<pBack.transform.Find("Rewards").childCount;i++) {
				pBack.transform.Find("Rewards").GetChild(i).gameObject.SetActive(false);
				if(i < InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards.GetLength(0)) {
					pBack.transform.Find("Rewards").GetChild(i).gameObject.SetActive(true);
					
					// Each row reads column 0 as reward type, 1 as gacha id and 2 as count.
					int iType = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 0];
					int iGachaId = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 1];
					int iCount = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 2];
					
					// Types 1 and 2 show the gold or ruby icon with "X <count>". Type 5 picks a
					// box icon by gacha id and a "REWARD_GACHA_NAME_<id>" label, with no count
					// shown. Any other type keeps whatever sprite and text the slot already had.
					if(iType == 1) {
                        pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
				        pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = "X " + iCount.ToString(); 
					}
					else if(iType == 2) {
                        pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
				        pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = "X " + iCount.ToString(); 
					}
					else if(iType == 5) {
						if(iGachaId == 1) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_adbox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 5) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_citizenbox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 7) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_namedcitizenbox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 11) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 25) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_equipmentbox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 26) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_mubox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else if(iGachaId == 27 || iGachaId == 28 || iGachaId == 29 || iGachaId == 30) {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_materialbox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iGachaId); 
						}
						else {
                            pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
							pBack.transform.Find("Rewards").GetChild(i).Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANDOM_BOX");
						}
					}
					
					// Runs for every visible slot whatever its type, resizing the sprite to the
					// native size of its current image.
					pBack.transform.Find("Rewards").GetChild(i).Find("Sprite").GetComponent<UISprite>().MakePixelPerfect();
				}
			
			}
		}
	}

}
