/*
 * Keeps a row of lobby notification icons, one per numeric alarm id from 1 to 9, in step with
 * state held by the player, room, mission, map and guide managers. Each Check method scans some of
 * that state and calls UpdateAlarm to create or refresh the icon for its id, or RemoveAlarm to
 * shrink and destroy it. Init runs every check once. Update re-runs the create and cure checks
 * about once a second, and re-runs the mission check whenever the mission manager hands back a
 * completed mission. New icons slide in from the right to slot x = -300 + 100·index, and a removal
 * tweens the remaining icons back into adjacent slots.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LobbyScene_Alarm : MonoBehaviour
{

    /// <summary>
    /// Prefab cloned by UpdateAlarm for each new icon; it must carry a LobbyScene_AlarmContent
    /// component, and DeleteAlarm also expects UIButton and UIButtonScale on it.
    /// </summary>
    public GameObject m_pAlarmContent;
    /// <summary>
    /// Parent for spawned icons, so every slot position set here is local to this object.
    /// </summary>
    public GameObject m_pAlarmGrid;
    public LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// Live icons in display order, where list index i maps to slot x = -300 + 100·i. Ids stay
    /// unique because UpdateAlarm reuses an existing entry before it creates one.
    /// </summary>
    private List<LobbyScene_AlarmContent> m_lAlarmList = new List<LobbyScene_AlarmContent>();

    /// <summary>
    /// Accumulates frame time so SecondUpdate fires roughly once a second; it is reset to 0 rather
    /// than reduced by 1, so any time past the second is dropped.
    /// </summary>
    private float m_fSecondTimer = 0;

    public void Init()
    {
        WaitMutationCheck();
        WaitCitizenCheck();
        ExploreWaitCharacterCheck();
        CompleteCreateCheck();
        CompleteCureCheck();
        CompleteMissionCheck();
        AutoExploreCheck();
        GuideStepClearCheck();
        NextMapUnlockCheck();
    }

    private void Update()
    {
        m_fSecondTimer += Time.deltaTime;
        if (m_fSecondTimer >= 1.0f) {
            SecondUpdate();
            m_fSecondTimer = 0;
        }
        
        // Mission timers advance only outside the tutorial.
        if (!TutorialManager.Instance.isEnable)
        {
            MissionManager.GetInst().Update(Time.deltaTime);
        }
        
        // Polled every frame, apart from the one-second timer, so the mission alarm is
        // re-evaluated in the same frame a mission is reported; the returned mission is flagged
        // before the check runs.
        MissionManager.MissionData missionData = MissionManager.GetInst().GetCheckedMissionComplete();
        if (missionData != null)
        {
            missionData.m_bCheckedComp = true;
            CompleteMissionCheck();
        }
    }

    /// <summary>
    /// Only the room-creation check and the cure check are driven by time here; the room check is
    /// skipped while the tutorial is active.
    /// </summary>
    void SecondUpdate()
    {
        if (!TutorialManager.Instance.isEnable)
        {
            CompleteCreateCheck();
        }
        CompleteCureCheck();
    }

    /// <summary>
    /// Linear search by alarm id; returns null when no icon with that id is in the list.
    /// </summary>
    public LobbyScene_AlarmContent GetAlarm(int id)
    {
        for (int i = 0; i < m_lAlarmList.Count; i++)
        {
            if (m_lAlarmList[i].m_iId == id)
            {
                return m_lAlarmList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Slides a freshly added icon into its slot and plays the alarm sound. The icon must already
    /// be appended to m_lAlarmList, so Count - 1 is its index: with two icons already shown, the
    /// third lands at -300 + 2·100 = -100.
    /// </summary>
    public void SetAlarm(Transform alarmContent)
    {
        SoundManager.Instance.PlayShot("uw_alarm");
        float alarmPosX = -300;
        alarmPosX += (m_lAlarmList.Count - 1) * 100;
        alarmContent.DOLocalMoveX(alarmPosX, 1.0f).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// Disables the button and its scale effect first so the icon can't be clicked during the 0.5 s
    /// shrink. Removal from the list, destruction and re-layout all happen in the tween's
    /// completion callback, so until then GetAlarm and UpdateAlarm still find this icon.
    /// </summary>
    public void DeleteAlarm(LobbyScene_AlarmContent alarmContent)
    {
        alarmContent.GetComponent<UIButton>().enabled = false;
        alarmContent.GetComponent<UIButtonScale>().enabled = false;
        alarmContent.transform.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.OutQuad).OnComplete(
            delegate () {
                for (int i = 0; i < m_lAlarmList.Count; i++)
                {
                    // Matches by id rather than by reference.
                    if (m_lAlarmList[i].m_iId == alarmContent.m_iId)
                    {
                        m_lAlarmList.RemoveAt(i);
                        break;
                    }
                }
                GameObject.DestroyImmediate(alarmContent.gameObject);
                // Closes the gap left by the destroyed icon.
                RemainAlarmMove();
            }
         );
    }

    /// <summary>
    /// Re-lays out every icon from index 0. For example, after the first of three icons is removed,
    /// the two survivors move to -300 and -200.
    /// </summary>
    public void RemainAlarmMove()
    {
        float alarmPosX = -300;
        for (int i = 0; i < m_lAlarmList.Count; i++)
        {
            float moveX = alarmPosX + i * 100;
            m_lAlarmList[i].transform.DOLocalMoveX(moveX, 1.0f).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Alarm 1 shows when any grade-1 character has a cure ready: either its cure count equals its
    /// start pollution level, or a started cure has run at least as long as the cure time of the
    /// next step (m_iCureCount + 1). Example: count 2, started 100 s ago, step-3 cure time 90 gives
    /// complete.
    /// </summary>
    public void CompleteCureCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 1)
            {
                CharacterManager.CharacterOwn characterOwn = PlayerManager.GetInst().m_lCharacterList[i];
                if (characterOwn.m_iCureCount == characterOwn.m_pData.m_iStartPollutionLevel) {
                    bComplete = true;
                    continue;
                }
                // A start time of 0 means no cure is running for this character, so it can't
                // complete.
                if (characterOwn.m_iSlotStartTime == 0)
                {
                    continue;
                } else if ((SubUtill.GetServerTime() - characterOwn.m_iSlotStartTime) >= CharacterManager.GetInst().GetMutationCureData((characterOwn.m_iCureCount + 1)).m_iCureTime)
                {
                    bComplete = true;
                }
            }
        }

        if (bComplete)
        {
            UpdateAlarm(1);
        }
        else
        {
            RemoveAlarm(1);
        }
    }

    /// <summary>
    /// Alarm 2 shows once strictly more than the gold-creation interval has passed since the last
    /// creation; that interval is looked up by how many times gold has been created. When
    /// isCreateRoomCheck is false, neither branch runs and any existing icon stays as it is.
    /// </summary>
    public void CompleteCreateCheck()
    {
        if (RoomManager.GetInst().isCreateRoomCheck())
        {
            if (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime 
                > RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount))
            {
                UpdateAlarm(2);
            } else
            {
                RemoveAlarm(2);
            }
        }
    }

    /// <summary>
    /// Alarm 3 shows if any mission's progress has reached its required value; the scan stops at
    /// the first such mission.
    /// </summary>
    public void CompleteMissionCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            if (PlayerManager.GetInst().m_pMissionList[i].m_iProgress >= PlayerManager.GetInst().m_pMissionList[i].m_iMissionRef)
            {
                bComplete = true;
                break;
            }
        }

        if (bComplete)
        {
            UpdateAlarm(3);
        }
        else
        {
            RemoveAlarm(3);
        }
    }

    /// <summary>
    /// Alarm 4 shows for any owned character whose explore wait type is 1 or 2; every other value,
    /// 0 included, doesn't count.
    /// </summary>
    public void ExploreWaitCharacterCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            CharacterManager.CharacterOwn characterOwn = PlayerManager.GetInst().m_lCharacterList[i];
            if (characterOwn.m_iExploreWaitType == 1)
            {
                bComplete = true;
                break;
            } else if (characterOwn.m_iExploreWaitType == 2)
            {
                bComplete = true;
                break;
            }
        }

        if (bComplete)
        {
            UpdateAlarm(4);
        }
        else
        {
            RemoveAlarm(4);
        }
    }

    /// <summary>
    /// Alarm 5 shows while any waiting character has grade 1.
    /// </summary>
    public void WaitMutationCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            CharacterManager.CharacterOwn characterOwn = PlayerManager.GetInst().m_lWaitCharacterList[i];
            if (characterOwn.m_pData.m_iGrade == 1)
            {
                bComplete = true;
                break;
            }
        }

        if (bComplete)
        {
            UpdateAlarm(5);
        }
        else
        {
            RemoveAlarm(5);
        }
    }

    /// <summary>
    /// Alarm 6 is the same test as alarm 5, but for grade 2.
    /// </summary>
    public void WaitCitizenCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            CharacterManager.CharacterOwn characterOwn = PlayerManager.GetInst().m_lWaitCharacterList[i];
            if (characterOwn.m_pData.m_iGrade == 2)
            {
                bComplete = true;
                break;
            }
        }

        if (bComplete)
        {
            UpdateAlarm(6);
        }
        else
        {
            RemoveAlarm(6);
        }
    }

    /// <summary>
    /// Alarm 7 shows while any theme has a non-zero m_iAECharacterSrl.
    /// </summary>
    public void AutoExploreCheck()
    {
        bool bComplete = false;
        for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
        {
            if (MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0)
            {
                bComplete = true;
                break;
            }
        }

        if (bComplete)
        {
            UpdateAlarm(7);
        }
        else
        {
            RemoveAlarm(7);
        }
    }

    /// <summary>
    /// Alarm 8 shows while the player's guide step is at most the number of guide steps. With 5
    /// steps, step 5 shows the alarm and step 6 removes it. During the tutorial the alarm is left
    /// unchanged.
    /// </summary>
    public void GuideStepClearCheck()
    {
        if (!TutorialManager.Instance.isEnable)
        {
            if (PlayerManager.GetInst().m_iGuideStep <= GuideManager.GetInst().m_lGuideStep.Count)
            {
                UpdateAlarm(8);
            }
            else
            {
                RemoveAlarm(8);
            }
        }
    }

    /// <summary>
    /// Alarm 9 shows when the map after the last open one exists, the player's gold covers its
    /// unlock cost, and its unlock conditions pass. A missing next map clears the alarm.
    /// </summary>
    public void NextMapUnlockCheck()
    {
        MapManager.MapData nextMapData = MapManager.GetInst().GetMapData(MapManager.GetInst().GetLastOpenMapData().m_iNextId);

        if (nextMapData != null)
        {
            if (PlayerManager.GetInst().GetGold() >= nextMapData.m_iUnlockGold && MapManager.GetInst().IsUnlockConditionCheck(nextMapData))
            {
                UpdateAlarm(9);
            } else
            {
                RemoveAlarm(9);
            }
        }
        else
        {
            RemoveAlarm(9);
        }
    }

    /// <summary>
    /// Refreshes the icon already shown for this id through its own SetAlarm; otherwise spawns a
    /// new one at (430, -360), off to the right, which SetAlarm then slides into its slot.
    /// </summary>
    void UpdateAlarm(int id)
    {
        bool isCheck = false;
        for (int i = 0; i < m_lAlarmList.Count; i++)
        {
            if (m_lAlarmList[i].m_iId == id)
            {
                m_lAlarmList[i].SetAlarm();
                isCheck = true;
                break;
            }
        }

        if (!isCheck)
        {
            GameObject alarmContent = GameObject.Instantiate(m_pAlarmContent, m_pAlarmGrid.transform);
            alarmContent.transform.localPosition = new Vector2(430, -360);
            alarmContent.GetComponent<LobbyScene_AlarmContent>().m_iId = id;
            m_lAlarmList.Add(alarmContent.GetComponent<LobbyScene_AlarmContent>());
            SetAlarm(alarmContent.transform);
            // Only for newly created alarms 4 and 5 outside the tutorial. The guide focus moves to
            // the icon when the PlayerPrefs guide step is 2 and "ExploreReturn" is unset, or the
            // step is 4 and "MutationGet" is unset; missing keys default to step 1 and unset.
            if (!TutorialManager.Instance.isEnable)
            {
                if (id == 4)
                {
                    if (PlayerPrefs.GetInt("ExploreReturn", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 2)
                    {
                        m_pLobbyScene.GuideFocusOn(alarmContent.transform, true);
                    }
                } else if (id == 5)
                {
                    if (PlayerPrefs.GetInt("MutationGet", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 4)
                    {
                        m_pLobbyScene.GuideFocusOn(alarmContent.transform, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes only the first match. The deletion is animated, so the icon stays in the list for
    /// about 0.5 s more.
    /// </summary>
    void RemoveAlarm(int id)
    {
        for (int i = 0; i < m_lAlarmList.Count; i++)
        {
            if (m_lAlarmList[i].m_iId == id)
            {
                DeleteAlarm(m_lAlarmList[i]);
                break;
            }
        }
    }
}
