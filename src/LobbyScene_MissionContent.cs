/*
 * One row in the mission list. Init shows the mission text, a map name when m_iQuestId is nonzero
 * and the progress. While the mission is unfinished it shows CloseBtn, and once progress reaches
 * m_iMissionRef it shows CompleteBtn instead. ChangeMission asks to confirm a free or ruby-paid
 * change, or reports a lack of ruby. OnClickComplete, for finished missions only, either grants
 * the reward locally during the tutorial or sends a completion request to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net.Json;

public class LobbyScene_MissionContent : MonoBehaviour {

	[HideInInspector]
	public MissionManager.MissionData m_pMissionData;

	public void Init(MissionManager.MissionData data)
	{
		m_pMissionData = data;
		
		transform.Find("MissionName").GetComponent<UILabel>().text
			= MissionManager.GetInst().GetMissionText(m_pMissionData);

		string mapMissionString = string.Empty;
		if( m_pMissionData.m_iQuestId != 0 )
		{
			mapMissionString = LanguageManager.GetInst().GetText("MAP_" + m_pMissionData.m_iQuestId);
		}

		transform.Find("Place").GetComponent<UILabel>().text
			= mapMissionString;

		// m_iMissionRef is the target. A progress of 3 out of 5 fills the bar to 0.6.
		transform.Find("ProgressBar").Find("Progress").GetComponent<UISlider>().value
			= (float)m_pMissionData.m_iProgress / (float)m_pMissionData.m_iMissionRef;
		
		if( m_pMissionData.m_iProgress < m_pMissionData.m_iMissionRef )
		{
			transform.Find("ProgressBar").Find("Label").GetComponent<UILabel>().text
				= MissionManager.GetInst().GetMissionProgressText(m_pMissionData);

			transform.Find("CloseBtn").gameObject.SetActive(true);
			transform.Find("CompleteBtn").gameObject.SetActive(false);
		}
		else
		{
			transform.Find("ProgressBar").Find("Label").GetComponent<UILabel>().text
				= LanguageManager.GetInst().GetText("COMPLETE");

			transform.Find("CloseBtn").gameObject.SetActive(false);
			transform.Find("CompleteBtn").gameObject.SetActive(true);
		}

		RewardManager.Type type = m_pMissionData.m_eRewardType;
		// Only the Gold reward has a case, and it sets both the row's Reward icon and the icon
		// inside CompleteBtn to the amount m_iRewardRef. Any other type leaves the sprites as they
		// are.
		switch( type ) 
		{
			case RewardManager.Type.Gold :
			{
				transform.Find("Reward").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
				transform.Find("Reward").Find("Label").GetComponent<UILabel>().text
					= m_pMissionData.m_iRewardRef.ToString();

				transform.Find("CompleteBtn").transform.Find("Reward").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
				transform.Find("CompleteBtn").transform.Find("Reward").Find("Label").GetComponent<UILabel>().text
					= m_pMissionData.m_iRewardRef.ToString();
			}
			break;
		}
	}

	public void ChangeMission()
	{
		// The mission is stored as selected on every call, even when only the lack-of-ruby panel
		// opens.
		MissionManager.GetInst().m_pSelectMissionData = m_pMissionData;

		// The cost is parsed from the MISSION_CHANGE_RUBY constant on every call, even when the
		// change is free.
		int rubyRef = int.Parse(GlobalManager.GetInst().GetConstValue("MISSION_CHANGE_RUBY"));

		LobbyScene_Controller lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		if( MissionManager.GetInst().IsFreeChangeMission() == true )
		{
			lobbyController.OpenOkCancelPanel(
				LanguageManager.GetInst().GetText("MISSION_CHANGE_FREE"),
				UI_OkCancel.State.MissionChange,
				true);
		}
		else
		{
			// Equal amounts are enough: a cost of 10 with 10 ruby opens the confirm panel.
			if( rubyRef <= PlayerManager.GetInst().GetRuby() )
			{
				lobbyController.OpenOkCancelPanel(
					LanguageManager.GetInst().GetText("MISSION_CHANGE", rubyRef.ToString()),
					UI_OkCancel.State.MissionChange,
					true);
			}
			else
			{
				lobbyController.OpenOkPanel(
					LanguageManager.GetInst().GetText("LACK_RUBY"),
					UI_Ok.State.Normal);
			}
		}
	}

	public void OnClickComplete()
	{
		// Nothing happens until progress has reached the target.
		if( m_pMissionData.m_iProgress >= m_pMissionData.m_iMissionRef )
		{
			LobbyScene_Controller lobbyController 
				=	GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

			if( TutorialManager.Instance.isEnable )
			{
				// io stays 0 if no entry matches this id, so the first list entry would be removed
				// and replaced.
				int io = 0;
				int count = PlayerManager.GetInst().m_pMissionList.Count;
				for( int i = 0; i < count; ++i )
				{
					if( PlayerManager.GetInst().m_pMissionList[i].m_iId == m_pMissionData.m_iId )
					{
						// The matching entry is taken off both manager lists and its flags and
						// progress are reset. Its reward is then added to gold locally, with no
						// server call.
						MissionManager.GetInst().m_pMissionCompleteList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
						MissionManager.GetInst().m_pMissionProgressList.Remove(PlayerManager.GetInst().m_pMissionList[i]);

						PlayerManager.GetInst().m_pMissionList[i].m_bCheckedComp = false;
						PlayerManager.GetInst().m_pMissionList[i].m_bCheckedProg = false;
						PlayerManager.GetInst().m_pMissionList[i].m_iProgress = 0;

						PlayerManager.GetInst().SetGold(
							PlayerManager.GetInst().GetGold() + PlayerManager.GetInst().m_pMissionList[i].m_iRewardRef);

						io = i;
						break;
					}
				}

				PlayerManager.GetInst().m_pMissionList.RemoveAt(io);

				var nextMissionData = TutorialManager.Instance.PickNextMission(m_pMissionData.m_iId);
				// The next tutorial mission goes in at the same index, so the list order is kept.
				PlayerManager.GetInst().m_pMissionList.Insert(io, TutorialManager.Instance.GetMissionData(nextMissionData.m_iId));

				// Get Reward Effect
				LobbyScene_MissionPanel com = lobbyController.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>();
				
				// The effect starts at the Reward icon of the grid row with the same mission id.
				// Its icon count is read from the player's mission list at that row's index n.
				for(int n = 0; n < com.m_pMissionGrid.transform.childCount; n++)
				{
					LobbyScene_MissionContent content =
						com.m_pMissionGrid.transform.GetChild(n).GetComponent<LobbyScene_MissionContent>();
					if( content.m_pMissionData.m_iId == m_pMissionData.m_iId )
					{
						lobbyController.GettingGoldEffect(
							content.transform.Find("Reward").transform.position, 0f, 360f, 50, 80,
							RoomManager.GetInst().GetGoldIconCnt(PlayerManager.GetInst().m_pMissionList[n].m_iRewardRef)
							);

						break;
					}
				}

				// The order is alarm refresh, then closing the panel, then advancing the tutorial
				// step.
				lobbyController.m_pLobbyAlarm.CompleteMissionCheck();
				lobbyController.CloseMissionPanel();
                TutorialManager.Instance.NextStep();
			}
			else
			{
				// Outside the tutorial, completion only sends a request carrying the next mission
				// id from MissionManager.PickNextMission; no local state changes here.
				lobbyController.m_pLobbyWebRequest.MissionComplete(
					m_pMissionData.m_iId,
					MissionManager.GetInst().PickNextMission(m_pMissionData.m_iId).m_iId);
			}
		}
	}
}
