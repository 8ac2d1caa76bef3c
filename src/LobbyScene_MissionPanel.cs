/*
 * Shows a panel with two toggled views: a fixed set of mission rows and a rebuilt list of guide
 * steps. OpenPanel selects a view by turning its toggle on, or refreshes it directly when that
 * toggle is already on. The toggle callbacks rebuild a view only when their toggle turns on.
 * OpenPanel caches the lobby controller, so it must run before ClosePanel.
 */
using UnityEngine;

public class LobbyScene_MissionPanel : MonoBehaviour 
{
	public GameObject		m_pMissionGrid;
	public UIGrid			m_pGuideMissionGrid;
	public GameObject		m_pGuideMissionContent;

	private LobbyScene_Controller	m_pLobbyScene;

	public void				OpenPanel(bool isMission)
	{
		// Cached for ClosePanel, which uses the controller's black background.
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		gameObject.SetActive(true);
		
		// Both views are hidden first; whichever update runs next turns its own view back on.
		this.transform.Find("GuideMission").gameObject.SetActive(false);
		this.transform.Find("MissionGrid").gameObject.SetActive(false);

		if (isMission)
		{
			// An already-on toggle raises no change when set, so the view is refreshed directly;
			// otherwise turning it on leaves the refresh to the toggle's change callbacks.
			if (this.transform.Find("ShowGrid/MissionBtn").GetComponent<UIToggle>().value) 
			{
				MissionUpdate();
			}
			else
			{
				this.transform.Find("ShowGrid/MissionBtn").GetComponent<UIToggle>().value = true;
			}
		}
		else
		{
			if (this.transform.Find("ShowGrid/GuideBtn").GetComponent<UIToggle>().value) 
			{
				GuideUpdate();
			}
			else
			{
				this.transform.Find("ShowGrid/GuideBtn").GetComponent<UIToggle>().value = true;
			}
		}
	}

	public void				MissionUpdate()
	{
		this.transform.Find("GuideMission").gameObject.SetActive(false);
		this.transform.Find("MissionGrid").gameObject.SetActive(true);
		
		// Rows are reused, not rebuilt: row i shows mission i, so the grid must not have more rows
		// than the player's mission list has entries.
		for (int i=0; i<m_pMissionGrid.transform.childCount; i++)
		{
			m_pMissionGrid.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>().Init(PlayerManager.GetInst().m_pMissionList[i]);
		}

		if (TutorialManager.Instance.isEnable)
		{
			TutorialManager.Instance.NextStep();
		}
	}

	public void				GuideUpdate()
	{
		this.transform.Find("GuideMission").gameObject.SetActive(true);
		this.transform.Find("MissionGrid").gameObject.SetActive(false);
		
		// The child count is read once and index 0 is always removed, because DestroyImmediate
		// shifts the remaining children down at once.
		for (int i = 0, size = m_pGuideMissionGrid.transform.childCount; i < size; i++)
		{
			Transform tempChild = m_pGuideMissionGrid.transform.GetChild(0);
			DestroyImmediate(tempChild.gameObject);
		}
		
		// The player's current step is placed first, then later steps, then earlier ones. Example:
		// current step 5 with steps 1 to 7 gives 5, 6, 7, 1, 2, 3, 4; if no step matches, only the
		// other two groups appear.
		for (int i = 0; i < GuideManager.GetInst().m_lGuideStep.Count; i++)
		{
			if (GuideManager.GetInst().m_lGuideStep[i].m_iId == PlayerManager.GetInst().m_iGuideStep)
			{
				GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pGuideMissionGrid.gameObject, m_pGuideMissionContent) as GameObject;

				alignChildObjectGameObject.GetComponent<LobbyScene_GuideMissionContent>().Init(GuideManager.GetInst().m_lGuideStep[i]);
				break;
			}
		}
		
		for (int i = 0; i < GuideManager.GetInst().m_lGuideStep.Count; i++)
		{
			if (GuideManager.GetInst().m_lGuideStep[i].m_iId > PlayerManager.GetInst().m_iGuideStep)
			{
				GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pGuideMissionGrid.gameObject, m_pGuideMissionContent) as GameObject;

                alignChildObjectGameObject.GetComponent<LobbyScene_GuideMissionContent>().Init(GuideManager.GetInst().m_lGuideStep[i]);
            }
        }
		
		for (int i = 0; i < GuideManager.GetInst().m_lGuideStep.Count; i++)
		{
			if (GuideManager.GetInst().m_lGuideStep[i].m_iId < PlayerManager.GetInst().m_iGuideStep)
			{
				GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pGuideMissionGrid.gameObject, m_pGuideMissionContent) as GameObject;

                alignChildObjectGameObject.GetComponent<LobbyScene_GuideMissionContent>().Init(GuideManager.GetInst().m_lGuideStep[i]);
            }
        }

		m_pGuideMissionGrid.Reposition();
	}

	public void				ClosePanel()
	{
		// Relies on m_pLobbyScene set by OpenPanel; unlike the market panel this one is only
		// hidden, so its rows survive for the next open.
		this.m_pLobbyScene.m_pBlackBG.SetActive(false);

		gameObject.SetActive(false);
	}

	public void				SelectMissionToggle()
	{
		UIToggle selectToggle = UIToggle.current;
		
		// Toggle callbacks also fire when a toggle turns off, so only the one turning on rebuilds
		// its view.
		if (selectToggle.value == true)
		{
			MissionUpdate();
		}
	}
	
	public void				SelectGuideToggle()
	{
		UIToggle selectToggle = UIToggle.current;
		
		if (selectToggle.value == true)
		{
			GuideUpdate();
		}
	}
}
