/*
 * Drives one theme card on the map-select screen. InitContent loads the theme for m_iMapThemaId,
 * which must be set beforehand, and colours the auto-explore button by state. The two button
 * handlers act on that loaded data.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_MapThemaContent : MonoBehaviour
{
    public int m_iMapThemaId;
    private MapManager.ThemaData m_pThemaData;

    public void InitContent()
    {
	m_pThemaData =MapManager.GetInst().GetMapThemaData(m_iMapThemaId);
	
	this.GetComponent<UISprite>().spriteName = "mapselect_t"+ m_pThemaData.m_iId+"_bg";

	this.transform.Find("NameBack/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_"+m_pThemaData.m_iId);

	// There are three button states: red when the theme is not cleared, yellow with "trace" text
	// when a character is already assigned to auto-explore it, and green otherwise.
	if (m_pThemaData.m_isClear)
	{
	    if (m_pThemaData.m_iAECharacterSrl != 0)
	    {
		this.transform.Find("AutoExploreBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_autoyellow";
		this.transform.Find("AutoExploreBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_TRACE");
	    }
	    else
	    {
		this.transform.Find("AutoExploreBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_autogreen";
		this.transform.Find("AutoExploreBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_START");
	    }
	}
	else
	{
	    this.transform.Find("AutoExploreBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_autored";
	    this.transform.Find("AutoExploreBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_IMPOSSIBLE");
	}
    }

    public void AutoExploreBtn()
    {
	LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

	// Recorded as the current theme on every path, even when auto-explore is refused.
	MapManager.GetInst().SetNowSelectThema(m_pThemaData.m_iId);

	if (m_pThemaData.m_isClear)
	{
	    if (m_pThemaData.m_iAECharacterSrl != 0)
	    {
		// With a character already assigned, a one-entry update for that character and theme is
		// sent with 1 as the second argument.
		List<MapManager.AutoExploreInfo> pAutoExploreInfoList = new List<MapManager.AutoExploreInfo>();

		MapManager.AutoExploreInfo info = new MapManager.AutoExploreInfo();
		info.m_iCharacterSrl = m_pThemaData.m_iAECharacterSrl;
		info.m_iThemaId = m_pThemaData.m_iId;

		pAutoExploreInfoList.Add(info);
		controller.m_pLobbyWebRequest.AutoExploreUpdate(pAutoExploreInfoList, 1);
		
	    }
	    else
	    {
		// With no character assigned, the map panel closes and the citizen list opens in
		// map-select mode.
		controller.CloseMapSelectPanel();

		controller.OpenAutoExploreCitizenListPanel(LobbyScene_AutoExploreCitizenListPanel.PanelState.AutoExploreMapSelect, true);
	    }
	}
	else
	{
	    // For an uncleared theme, the message names the first map in m_lMapDataList with this
	    // theme id and a nonzero boss rate. If there is none, bossMapId stays 0 and the key
	    // becomes "MAP_0".
	    int bossMapId = 0;

	    for (int i = 0; i < MapManager.GetInst().m_lMapDataList.Count; i++)
	    {
		if (MapManager.GetInst().m_lMapDataList[i].m_iThemaId == m_pThemaData.m_iId)
		{
		    if (MapManager.GetInst().m_lMapDataList[i].m_iBossRate != 0)
		    {
			bossMapId = MapManager.GetInst().m_lMapDataList[i].m_iId;
			break;
		    }
		}
	    }
              
	    controller.OpenOkPanel(LanguageManager.GetInst().GetText("AUTO_EXPLORE_CONDITION_NOT", LanguageManager.GetInst().GetText("MAP_"+ bossMapId), LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_pThemaData.m_iId)), UI_Ok.State.Normal);    
	}

    }

    /// <summary>
    /// Forwards this theme's id to the map-select panel's challenge reward view; InitContent must
    /// have run first to load the theme.
    /// </summary>
    public void ChallengeRewardBtn()
    {
	LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

	controller.m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().OpenChallengeRewardPanel(m_pThemaData.m_iId);
    }
}
