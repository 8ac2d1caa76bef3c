/*
 * Fills one auto-explore list row from a theme record and turns a click on its button into the
 * matching action. Init shows the theme's name and thumbnail, then picks a status marker and a
 * button sprite and label from the clear flag, the assigned character serial and that character's
 * state. AutoExploreBtn reads the same stored record and makes the same three-way split. A row
 * with a character sends an update request, a cleared row without one opens the citizen list
 * panel, and an uncleared row shows a message naming the theme's boss map.
 */
using UnityEngine;

public class LobbyScene_AutoExploreListContent : MonoBehaviour
{
	/// <summary>
	/// Set only by Init and read by AutoExploreBtn, so Init must run before the button is pressed.
	/// </summary>
	private MapManager.ThemaData m_pThemaData;

	public void Init(MapManager.ThemaData data)
	{
		m_pThemaData = data;
		// Text and sprite keys are built by appending the theme id, e.g. id 3 gives
		// "MAP_THEMA_NAME_3" and "auto_thumbnail_3".
		transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_pThemaData.m_iId);
		transform.Find("BackGround").GetComponent<UISprite>().spriteName = "auto_thumbnail_" + m_pThemaData.m_iId;
		// All three markers are hidden first, so the branches below only switch on the one they
		// need.
		transform.Find("State/Lock").gameObject.SetActive(false);
		transform.Find("State/Explore").gameObject.SetActive(false);
		transform.Find("State/Die").gameObject.SetActive(false);
		if (m_pThemaData.m_isClear)
		{
			// With a nonzero serial, states other than 1 to 4 show no marker and leave the button
			// label as the prefab had it.
			if (m_pThemaData.m_iAECharacterSrl != 0)
			{
				transform.Find("InfoBtn").GetComponent<UIButton>().normalSprite = "auto_content_yellow_btn";

				// States 1 and 2 share the Explore marker with its lock hidden and differ only in
				// icon and text.
				if ((m_pThemaData.m_iAECharacterState == 1) || (m_pThemaData.m_iAECharacterState == 2))
				{
					transform.Find("State/Explore").gameObject.SetActive(true);
					transform.Find("State/Explore/Lock").gameObject.SetActive(false);

					if (m_pThemaData.m_iAECharacterState == 1)
					{
						transform.Find("State/Explore").GetComponent<UISprite>().spriteName = "auto_content_icon_ing";
						transform.Find("State/Explore/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_ING");
					}
					else if (m_pThemaData.m_iAECharacterState == 2)
					{
						transform.Find("State/Explore").GetComponent<UISprite>().spriteName = "auto_content_icon_return";
						transform.Find("State/Explore/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_RETURN");
					}

					transform.Find("InfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_TRACE");
				}
				else if ((m_pThemaData.m_iAECharacterState == 3) || (m_pThemaData.m_iAECharacterState == 4))
				{
					transform.Find("State/Die").gameObject.SetActive(true);
					transform.Find("InfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_TRACE");
				}
			}
			else
			{
				// With a zero serial the Explore marker is reused with its lock shown and the
				// "nothing" icon.
				transform.Find("State/Explore").gameObject.SetActive(true);
				transform.Find("State/Explore/Lock").gameObject.SetActive(true);
				transform.Find("State/Explore").GetComponent<UISprite>().spriteName = "auto_content_icon_nothing";
				transform.Find("State/Explore/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_NOT_ENTRY");
				transform.Find("InfoBtn").GetComponent<UIButton>().normalSprite = "auto_content_btn";
				transform.Find("InfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_START");
			}
		}
		else
		{
			// An uncleared theme shows only the Lock marker and a red button.
			transform.Find("State/Lock").gameObject.SetActive(true);
			transform.Find("InfoBtn").GetComponent<UIButton>().normalSprite = "auto_content_red_btn";
			transform.Find("InfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_IMPOSSIBLE");
		}
	}

	public void AutoExploreBtn()
	{
		var pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		// The selected theme is set before branching, so the request or panel opened below sees
		// it.
		MapManager.GetInst().SetNowSelectThema(m_pThemaData.m_iId);

		if (m_pThemaData.m_isClear)
		{
			if (m_pThemaData.m_iAECharacterSrl != 0)
			{
				// A one-entry list carries this row's character serial and theme id; the second
				// argument 2 is passed through unchanged.
				var list = new System.Collections.Generic.List<MapManager.AutoExploreInfo>();

				MapManager.AutoExploreInfo info = new MapManager.AutoExploreInfo();
				info.m_iCharacterSrl = m_pThemaData.m_iAECharacterSrl;
				info.m_iThemaId = m_pThemaData.m_iId;

				list.Add(info);

				pSceneController.m_pLobbyWebRequest.AutoExploreUpdate(list, 2);
			}
			else
			{
				pSceneController.CloseAutoExploreListPanel();
				pSceneController.OpenAutoExploreCitizenListPanel(LobbyScene_AutoExploreCitizenListPanel.PanelState.AutoExploreAlram, true);
			}
		}
		else
		{
			// Stays 0 if no map qualifies, which produces the key "MAP_0".
			int bossMapId = 0;

			for (int i = 0; i < MapManager.GetInst().m_lMapDataList.Count; i++)
			{
				// The first map of this theme with a nonzero m_iBossRate wins.
				if ((MapManager.GetInst().m_lMapDataList[i].m_iThemaId == m_pThemaData.m_iId) && (MapManager.GetInst().m_lMapDataList[i].m_iBossRate != 0))
				{
					bossMapId = MapManager.GetInst().m_lMapDataList[i].m_iId;
					break;
				}
			}

			pSceneController.OpenOkPanel(LanguageManager.GetInst().GetText("AUTO_EXPLORE_CONDITION_NOT", LanguageManager.GetInst().GetText("MAP_" + bossMapId), LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_pThemaData.m_iId)), UI_Ok.State.Normal);
		}
	}
}
