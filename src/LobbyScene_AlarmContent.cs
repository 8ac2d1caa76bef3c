/*
 * A lobby alarm icon whose integer id, from 1 to 9, decides both how it is drawn and what a tap on
 * it does. SetAlarm runs once from Start and can be called again to refresh. It swaps the sprite
 * and the button's normal sprite, shows or hides the child "Label", and for some ids fills that
 * label with a count read from PlayerManager, MapManager or GuideManager. SelectAlarm finds the
 * scene's LobbyScene_Controller and routes the tap to a panel, a web request or a tutorial step.
 * Id 1 uses the same readiness test in both methods, so the number shown matches the character
 * whose room gets opened.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LobbyScene_AlarmContent : MonoBehaviour
{
    [HideInInspector]
    public int													m_iId;

	/// <summary>
	/// Keeps the id 8 pulse tween between refreshes so a later SetAlarm can stop it. It stays null
	/// until the guide-clear case first starts one.
	/// </summary>
	private Sequence	                                        m_pSacleSeq = null;

	public LobbyScene_AlarmContent()
	{
	}

	void Start() 
	{
		// SetAlarm runs only once here, so later changes to the counts appear only when some
		// caller invokes SetAlarm again.
		SetAlarm ();
	}

	public void SetAlarm()
	{
		// 치료
		if (m_iId == 1) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_cure";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_cure";
			transform.Find ("Label").gameObject.SetActive (true);
			// Counts grade 1 owned characters that are ready to cure. A character counts when
			// m_iCureCount already equals its start pollution level. It also counts when its slot
			// timer is running (start time not 0) and the server time elapsed since then reaches
			// the cure time of step m_iCureCount + 1. Example: start 100, now 160, cure time 50
			// gives 60 >= 50, so it is counted.
			int myCount = 0;
			for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++) 
			{
				// 관리 요원 중
				if (PlayerManager.GetInst ().m_lCharacterList [i].m_pData.m_iGrade == 1) 
				{
					CharacterManager.CharacterOwn pCharOwn = PlayerManager.GetInst().m_lCharacterList[i];
					// 반감기 0일차에 치료 가능한 상태
					if (pCharOwn.m_iCureCount == pCharOwn.m_pData.m_iStartPollutionLevel) 
					{
						myCount++;
						continue;
					} 
					else if (pCharOwn.m_iSlotStartTime != 0) 
					{
						if (SubUtill.GetServerTime () - pCharOwn.m_iSlotStartTime >= CharacterManager.GetInst ().GetMutationCureData (pCharOwn.m_iCureCount + 1).m_iCureTime) 
						{
							myCount++;
						}
					}
				}
			}

			// The label shows the count even when it is 0; the icon itself stays visible.
			transform.Find ("Label").GetComponent<UILabel> ().text = myCount.ToString ();
		}
		// 생존에 필요가 모두 충족된 시민
		else if (m_iId == 2) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_goods";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_goods";
			// Ids 2, 3, 4 and 9 only change the picture and hide the number.
			transform.Find ("Label").gameObject.SetActive (false);
		}
		// 완료되지 않은 임무가 있음
		else if (m_iId == 3) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_mission";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_mission";
			transform.Find ("Label").gameObject.SetActive (false);
		}
		// 지상 탐색 대기 돌연변이
		else if (m_iId == 4) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_explore";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_explore";
			transform.Find ("Label").gameObject.SetActive (false);
		}
		// 생존에 필요한 돌연변이 대기
		else if (m_iId == 5) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_mutant";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_mutant";
			transform.Find ("Label").gameObject.SetActive (true);

			int myCount = 0;
			// Counts waiting characters of grade 1; id 6 runs the same loop for grade 2.
			for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
			{
				if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
				{
					myCount++;
				}
			}

			transform.Find ("Label").GetComponent<UILabel> ().text = myCount.ToString ();
		}
		// 생존에 필요한 시민 대기
		else if (m_iId == 6) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_citizen";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_citizen";
			transform.Find ("Label").gameObject.SetActive (true);

			int myCount = 0;
			for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
			{
				if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
				{
					myCount++;
				}
			}

			transform.Find ("Label").GetComponent<UILabel> ().text = myCount.ToString ();
		}
		// 자동 탐색중
		else if (m_iId == 7) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_auto";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_auto";

			int myCount = 0;
			// A theme counts as auto-exploring whenever its m_iAECharacterSrl is nonzero.
			for(int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
			{
				if(MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0){

					myCount += 1;
				}
			}

			transform.Find ("Label").gameObject.SetActive (true);
			transform.Find ("Label").GetComponent<UILabel> ().text = myCount.ToString();
		}
		// 안내 요원
		else if (m_iId == 8) 
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_guide";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_guide";
			transform.Find ("Label").gameObject.SetActive (true);
			// Remaining steps are the total guide steps minus those already passed (m_iGuideStep -
			// 1). Example: 10 steps with m_iGuideStep 4 gives 10 - 3 = 7.
			transform.Find ("Label").GetComponent<UILabel> ().text = (GuideManager.GetInst().m_lGuideStep.Count - (PlayerManager.GetInst().m_iGuideStep - 1)).ToString ();	// 이미 끝난 가이드가 들어올수있으니 ☆★☆★
			// The old infinite tween is stopped first, so repeated refreshes don't stack pulses.
			// The scale is reset because the tween may stop mid-pulse.
			if(null != m_pSacleSeq && m_pSacleSeq.IsPlaying())
			{
				m_pSacleSeq.Kill();

				transform.localScale = new Vector3(1f, 1f, 1f);
			}

			if(true == PlayerManager.GetInst().m_isGuideClear)
			{
				m_pSacleSeq = DOTween.Sequence();

				// Loops forever, scaling between 1 and 1.1 every half second, and only while
				// m_isGuideClear is true.
				m_pSacleSeq.Append(transform.DOScale(1.1f, 0.5f)).SetLoops(-1, LoopType.Yoyo);
			}
		} 
		// 지구상 돌연변이 선택 가능
		else if (m_iId == 9)
		{
			gameObject.GetComponent<UISprite> ().spriteName = "lobby_alarm_open";
			gameObject.GetComponent<UIButton> ().normalSprite = "lobby_alarm_open";
			transform.Find ("Label").gameObject.SetActive (false);
		}
	}

	public void SelectAlarm()
	{
		// The scene must contain an object named "SceneController" that carries
		// LobbyScene_Controller.
		LobbyScene_Controller pLobbyController = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
		if (m_iId == 1) 
		{
			// Takes the first character that passes the same readiness test SetAlarm counts with.
			// If none passes, the tap does nothing.
			CharacterManager.CharacterOwn pOwn = null;
			for (int i = 0; i < PlayerManager.GetInst ().m_lCharacterList.Count; i++) 
			{
				CharacterManager.CharacterOwn pCharOwn = PlayerManager.GetInst().m_lCharacterList[i];
				if (pCharOwn.m_pData.m_iGrade != 1)
					continue;

				if (pCharOwn.m_iCureCount == pCharOwn.m_pData.m_iStartPollutionLevel) 
				{
					pOwn = pCharOwn;
					break;
				} 
				else if (pCharOwn.m_iSlotStartTime != 0) 
				{
					if (SubUtill.GetServerTime () - pCharOwn.m_iSlotStartTime >= CharacterManager.GetInst ().GetMutationCureData (pCharOwn.m_iCureCount + 1).m_iCureTime) 
					{
						pOwn = pCharOwn;
						break;
					}
				}
			}

			if (null != pOwn) 
			{
				// Selects the room whose id comes from the floor data holding this character, then
				// opens it in cure mode.
				pLobbyController.m_pSelectRoom = pLobbyController.GetRoomById (RoomManager.GetInst ().GetIsCharacterFloorData (pOwn.m_iId).m_iId);
				pLobbyController.OpenRoomPanel (LobbyScene_RoomPanel.PanelState.Cure);
			}
		}
		// 생존에 필요가 모두 충족된 시민
		else if (m_iId == 2) 
		{
			pLobbyController.CreateGold ();
		}
		// 완료되지 않은 임무가 있음
		else if (m_iId == 3) 
		{
			pLobbyController.OpenMissionPanel(true);
		}
		// 지상 탐색 대기 돌연변이
		else if (m_iId == 4) 
		{
			pLobbyController.OpenCitizenListPanel (LobbyScene_CitizenListPanel.PanelState.ExploreWait, true);

			// The tutorial advances only after the panel has been opened and only while the
			// tutorial is enabled.
			if(TutorialManager.Instance.isEnable)
			{
				TutorialManager.Instance.NextStep();
			}
		}
		// 생존에 필요한 돌연변이 대기
		else if (m_iId == 5) 
		{
			pLobbyController.OpenMutationListPanel (LobbyScene_MutationListPanel.PanelState.InComeWait, true);

			if(TutorialManager.Instance.isEnable)
			{
				TutorialManager.Instance.NextStep();
			}
		}
		// 생존에 필요한 시민 대기
		else if (m_iId == 6) 
		{
			pLobbyController.OpenCitizenListPanel (LobbyScene_CitizenListPanel.PanelState.InComeWait, true);
		}
		// 자동 탐색중
		else if (m_iId == 7) 
		{
			// Collects one entry, pairing the character serial with the theme id, for each theme
			// that is auto-exploring.
			List<MapManager.AutoExploreInfo> pList = new List<MapManager.AutoExploreInfo>();
			
			for(int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
			{
				if(MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0){
					
					MapManager.AutoExploreInfo pInfo = new MapManager.AutoExploreInfo();
					pInfo.m_iCharacterSrl = MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl;
					pInfo.m_iThemaId = MapManager.GetInst().m_lThemaDataList[i].m_iId;
					
					pList.Add(pInfo);
				}
			}
			
			// With at least one active auto-explore, the entries go to AutoExploreUpdate instead
			// of opening the list panel directly.
			if (0 != pList.Count) {
				
				pLobbyController.m_pLobbyWebRequest.AutoExploreUpdate (pList, 5);
			} 
			else 
			{
				pLobbyController.OpenAutoExploreListPanel ();
			}
		}
		// 안내 요원
		else if (m_iId == 8) 
		{
			pLobbyController.OpenMissionPanel(false);
		}
		// 지구상 돌연변이 선택 가능
		else if (m_iId == 9) 
		{
			// 선택한 맵 수동 이동
			PlayerPrefs.SetInt ("LastSelectMapId", MapManager.GetInst ().GetLastOpenMapData ().m_iNextId);	// 다음 맵은 있기 때문에 문제 될 수 없을겁니다.
			// Runs after the LastSelectMapId write above, so the key already holds the id after
			// the last open map when the panel opens.
			pLobbyController.OpenMapSelectPanel();
		}
	}
}
