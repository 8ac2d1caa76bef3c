/*
 * Runs a scripted first-play tutorial as a numbered step machine on one MonoBehaviour that
 * survives scene loads. StartTutorial points the player, mission, room, map, inventory and
 * currency data held by other managers at tutorial data, and keeps references to the originals so
 * SkipTutorial can put them back. Each NextStep call makes the queued step current, runs its case,
 * and queues the step after it. A case may lock the UI, open a page panel, place a cursor on the
 * one control left enabled, or build reply-shaped JSON for the managers' parse routines. Steps
 * advance through outside NextStep calls, a two-second delay coroutine, a DOTween sequence
 * callback, or a case calling NextStep on itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Net.Json;

/// <summary>
/// One live instance is held in m_Instance, and Awake overwrites it with whichever component wakes
/// last.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and by the Instance getter, and cleared by Destory. While it is null, the next
    /// Instance read builds a fresh GameObject.
    /// </summary>
    private static TutorialManager m_Instance = null;

    /// <summary>
    /// Backing field for isEnable. StartTutorial sets it true and SkipTutorial sets it false.
    /// </summary>
    private bool                        m_isEnable;

    /// <summary>
    /// m_iNowStep is the step whose case last ran in NextStep. m_iNextStep is the step the next
    /// NextStep call will run, so each case queues its successor by writing m_iNextStep before it
    /// returns.
    /// </summary>
    private int                         m_iNowStep;
    private int                         m_iNextStep;

    /// <summary>
    /// Target and running count for the counting condition. NowStepSetCondisionValue sets the
    /// target and zeroes the count, IncreaseNowStep adds one, and CheckCondition compares the two.
    /// </summary>
    private int                         m_iCondisionValue;
    private int                         m_iNowConditionValue;

    /// <summary>
    /// Holds every cursor made by UnlockUIBtn or SpriteCursor, so DeleteCursor can destroy them all
    /// when a later step begins.
    /// </summary>
    private List<GameObject>            m_pCursorObjList;

    /// <summary>
    /// The m_lTuto lists hold the data swapped into the managers while the tutorial runs. Awake
    /// creates them empty and nothing in this class adds to them, so they must be filled before
    /// StartTutorial reads them.
    /// </summary>
    public List<RoomManager.RoomFloorData>  m_lTutoRoomFloorData;

    public List<MissionManager.MissionData> m_lTutoMissionData;

    public List<MapManager.MapData>         m_lTutoMapData;
    public List<MapManager.ThemaData>       m_lTutoThemaData;

    /// <summary>
    /// The m_lOrigin fields and the two ints hold what the managers held when StartTutorial ran,
    /// and SkipTutorial writes them back. The list fields hold the same list objects the managers
    /// had, not copies.
    /// </summary>
    public List<RoomManager.RoomFloorData>  m_lOriginRoomFloorData;

    public List<CharacterManager.CharacterOwn> m_lOriginCharacterData;
    public List<CharacterManager.CharacterOwn> m_lOriginWaitCharacterData;
    public List<CharacterManager.CharacterOwn> m_lOriginExploreWaitData;

    public List<MissionManager.MissionData> m_lOriginMissionData;
    public List<MissionManager.MissionData> m_lOriginMissionProgressData;
    public List<MissionManager.MissionData> m_lOriginMissionCompleteData;

    public List<MapManager.MapData>         m_lOriginMapData;
    public List<MapManager.ThemaData>       m_lOriginThemaData;

    public List<ItemManager.Item>           m_lOriginInventoryData;
    public int                              m_iOriginGold;
    public int                              m_iOriginRuby;

    /// <summary>
    /// The most recent coroutine started by DelayTutorial, kept so SkipTutorial can stop a pending
    /// delayed step. Once a newer delay replaces it, an earlier coroutine can no longer be reached
    /// from here.
    /// </summary>
    IEnumerator                             m_cDelayNextStepCorutine;

    public bool isEnable   { get { return m_isEnable;   } set { m_isEnable = value; } }

    /// <summary>
    /// Searches the tutorial mission list in order by m_iId and returns the first match. It returns
    /// null when no entry has that id, including when the list is empty.
    /// </summary>
    public MissionManager.MissionData GetMissionData(int id)
    {
        for (int i = 0; i < m_lTutoMissionData.Count; i++)
        {
            if (m_lTutoMissionData[i].m_iId == id)
            {
                return m_lTutoMissionData[i];
            }
        }

        return null;
    }

    /// <summary>
    /// iCloseId has no effect on the result; the pick is the same random draw PickRandomMission
    /// makes.
    /// </summary>
    public MissionManager.MissionData PickNextMission(int iCloseId)
    {
        return PickRandomMission();
    }

    /// <summary>
    /// Builds a candidate list from every open condition that MissionManager reports as met, adding
    /// each listed mission the player does not already hold. An id listed under two met conditions
    /// is added twice, which makes it twice as likely to be drawn. The int form of Random.Range
    /// excludes its upper bound, so the draw returns an index from 0 to Count - 1.
    /// </summary>
    private MissionManager.MissionData PickRandomMission()
    {
        List<MissionManager.MissionData> pPickMissionList = new List<MissionManager.MissionData>();

        foreach (MissionManager.MissionOpenCondition pOpenCondition in MissionManager.GetInst().m_pOpenCondiList)
        {
            if (MissionManager.GetInst().CheckOpenTypeCondition(pOpenCondition.m_eOpenType, pOpenCondition.m_iOpenRef1, pOpenCondition.m_iOpenRef2) == false)
            {
                continue;
            }

            /// 오픈 조건을 충촉한다면 도전 과제 목록에 추가
            foreach (int iIds in pOpenCondition.m_aMissionIds)
            {
                // GetMissionData is called once for the membership test and once for the add, and
                // both calls return the same entry from m_lTutoMissionData.
                if (PlayerManager.GetInst().m_pMissionList.Contains(GetMissionData(iIds)) == false)
                {
                    pPickMissionList.Add(GetMissionData(iIds));
                }
            }
        }

        return pPickMissionList[Random.Range(0, pPickMissionList.Count)];
    }

    /// <summary>
    /// Creates a GameObject named TutorialManager with this component when none exists.
    /// AddComponent runs Awake at once, so the new component is already stored in m_Instance and
    /// marked to survive scene loads before this getter assigns it.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameObject("TutorialManager").AddComponent<TutorialManager>() as TutorialManager;
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Starts with step 0 current and step 100 queued, so the first NextStep call runs case 100.
    /// </summary>
    void Awake()
    {
        m_iNowStep = 0;
        m_iNextStep = 100;

        // Keeps the manager alive across scene loads. NextStep runs in both the lobby and play
        // scenes and looks up their controllers again on every call.
        DontDestroyOnLoad(this);

        // Assigning here, and not only in the Instance getter, also makes a component placed in a
        // scene the singleton.
        m_Instance = this;

        // Creates the cursor list and empty tutorial data lists. The m_lOrigin fields are not
        // assigned until StartTutorial runs.
        m_pCursorObjList        = new List<GameObject>();
        m_lTutoRoomFloorData    = new List<RoomManager.RoomFloorData>();
        m_lTutoMissionData      = new List<MissionManager.MissionData>();

        m_lTutoMapData          = new List<MapManager.MapData>();
        m_lTutoThemaData        = new List<MapManager.ThemaData>();
    }

    /// <summary>
    /// Clears the static reference before destroying, so the next Instance read creates a new
    /// manager instead of returning the destroyed one.
    /// </summary>
    public void Destory()
    {
        m_Instance = null;
        DestroyImmediate(gameObject);
    }

    public int GetNowStep()
    {
        return m_iNowStep;
    }

    /// <summary>
    /// Overrides which case the next NextStep call runs. This is the only way into case 1250,
    /// because no case in NextStep queues it.
    /// </summary>
    public void SetNextStep(int step)
    {
        m_iNextStep = step;
    }

    /// <summary>
    /// Makes the queued step current, runs the matching case, and that case queues the next step. A
    /// step with no case label does nothing. Case 4600 queues nothing, so m_iNextStep stays 4600
    /// and a further call runs that case again.
    /// </summary>
    public void NextStep()
    {
        m_iNowStep = m_iNextStep;

        // Only the controller of the current scene is found, and the other stays null. Cases that
        // read lobbyController need the lobby scene loaded, and cases 1200 and 1750 read
        // playController, so they need the play scene.
        LobbyScene_Controller   lobbyController     = null;
        PlayScene_Controller    playController      = null;

        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        }

        if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            playController = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
        }

        GameObject.Find("TutorialPanel").SetActive(true);

        // Used by the cases that build reply-shaped dictionaries. MiniJSON turns a dictionary into
        // text, and JsonTextParser parses that text back into the JsonObjectCollection the manager
        // parse routines take. dicParam carries the extra keys those routines receive alongside
        // it.
        JsonTextParser              jsonTextParser  = new JsonTextParser();
        Dictionary<string, object>  dicParam        = new Dictionary<string, object>();

        switch(m_iNowStep)
        {
            // Hides the skip button for the opening pause and locks every UI control, then lets
            // the two-second coroutine advance to 150 without input.
            case 100:
                lobbyController.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.SetActive(false);

                LockAllUIBtn();

                DelayTutorial(2.0f);

                m_iNextStep = 150;
                break;
            // Page-panel steps open a prefab and queue the next step without advancing. The
            // following NextStep call comes from outside this method.
            case 150:
                OpenTutorialPagePanel("1");

                m_iNextStep = 200;
                break;
            // The skip button is shown again here and stays usable, because LockChildUIBtn never
            // disables a child named TutorialSkipBtn.
            case 200:
                lobbyController.m_pTutorialPanel.transform.Find("TutorialSkipBtn").gameObject.SetActive(true);

                LockAllUIBtn();

                // The 60 places the cursor 60 units above the button's centre in the button's
                // local space, with no horizontal shift.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/BelowMenus/MenuPopupBtn"), 60.0f);

                m_iNextStep = 300;
                break;
            case 300:
                // The previous step's cursor is removed before the UI is locked again and a new
                // cursor is placed.
                DeleteCursor();
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/BelowMenus/MenuGrid/MapSelectBtn"), 60.0f);

                m_iNextStep = 400;
                break;
            case 400:
                DeleteCursor();

                OpenTutorialPagePanel("2");

                m_iNextStep = 500;
                break;
            case 500:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MapSelectBack/Start/StartBtn"), 60.0f);

                m_iNextStep = 550;
                break;
            // Map 1 is forced as the exploration target so the sample data and the later faked
            // server replies line up.
            case 550:
                MapManager.GetInst().SetNowSelectMap(1);

                // Chains straight into 575 within the same call, so both cases run on one NextStep
                // and m_iNowStep is 575 when this returns.
                m_iNextStep = 575;
                NextStep();
                break;
            case 575:
                DeleteCursor();

                // No LockAllUIBtn runs here, so the start button unlocked at 500 stays enabled
                // alongside the ready button.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MapSelectBack/ExploreTypeSelectPanel/ExploreReadyBtn"), 60.0f);

                m_iNextStep = 600;
                break;
            case 600:
                DeleteCursor();

                OpenTutorialPagePanel("3");

                m_iNextStep = 700;
                break;
            case 700:
                LockAllUIBtn();

                // Targets the first child of the citizen list grid, so the grid needs at least one
                // child at this step. The cursor sits 300 units right of and 85 units below that
                // child's centre.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject, -85.0f, 300.0f);

                m_iNextStep = 800;
                break;
            case 800:
                DeleteCursor();

                OpenTutorialPagePanel("4");

                m_iNextStep = 900;
                break;
            case 900:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenInfoBack/ExploreBack/StartBtn"), 60.0f);

                m_iNextStep = 950;
                break;
            case 950:
                m_iNextStep = 1000;

                // The reply-shaped record carries the selected character's current HP, the explore
                // flag and the selected map's id. ParseExploreStart receives it together with the
                // character id and play type. m_iNextStep is already 1000 while the parse and
                // ExploreStartComplete run.
                dicParam.Add("characterSrl", lobbyController.m_pSelectCharacter.m_iId);
                dicParam.Add("playType", 1);

                Dictionary<string, object> dicExploreChar = new Dictionary<string, object>();
                Dictionary<string, object> dicExploreData = new Dictionary<string, object>();
                dicExploreData.Add("hp", CharacterManager.GetInst().GetNowHp(lobbyController.m_pSelectCharacter));
                dicExploreData.Add("isExplore", true);
                dicExploreData.Add("lastExploreMapId", MapManager.GetInst().GetNowSelectMap().m_iId);
                dicExploreChar.Add("character", dicExploreData);

                JsonObjectCollection exploreStartData = (JsonObjectCollection)jsonTextParser.Parse(MiniJSON.Json.Serialize(dicExploreChar));
                CharacterManager.GetInst().ParseExploreStart(exploreStartData, dicParam);

                lobbyController.m_pLobbyWebRequest.ExploreStartComplete();
                break;
            case 1000:
                LockAllUIBtn();

                // Hides the mission list and lets the two-second delay bring up page 5.
                GameObject.Find("UI Root/BasicPanel/MissionList").SetActive(false);

                DelayTutorial(2.0f);

                m_iNextStep = 1050;
                break;
            case 1050:
                DeleteCursor();

                OpenTutorialPagePanel("5");

                m_iNextStep = 1200;
                break;
            case 1200:
                DeleteCursor();

                // Every control under UI Root is re-enabled for the play scene. SetCursor is then
                // called on every item box and character on every stage.
                UnlockAllUIBtn();

                // Sets a target of three counts. The chained NextStep below makes 1225 current
                // before this case returns, so only IncreaseNowStep(1225) adds to the count, and
                // CheckCondition turns true after the third such call.
                NowStepSetCondisionValue(3);

                // SetCursor belongs to the stage objects. Only this class's private helpers fill
                // m_pCursorObjList, so DeleteCursor does not remove whatever SetCursor creates.
                foreach (KeyValuePair<int, PlayScene_Controller.Stage> pStage in playController.GetStageMap())
                {
                    for (int i = 0; i < pStage.Value.m_pItemBoxObjs.Count; i++ )
                    {
                        pStage.Value.m_pItemBoxObjs[i].SetCursor();
                    }
                }

                foreach (KeyValuePair<int, PlayScene_Controller.Stage> pStage in playController.GetStageMap())
                {
                    for (int i = 0; i < pStage.Value.m_pCharacterObjs.Count; i++)
                    {
                        pStage.Value.m_pCharacterObjs[i].SetCursor();
                    }
                }

                m_iNextStep = 1225;
                NextStep();
                break;
            // Holding state for the play phase. It only queues 1600, so the next NextStep call
            // opens page 6. Case 1275 also returns here after the death page, so both paths meet
            // at 1600.
            case 1225:
                m_iNextStep = 1600;
                break;
            // Reached only through SetNextStep(1250). It shows the death page; 1275 then leaves
            // only the result OK button enabled and drops back to 1225.
            case 1250:
                OpenTutorialPagePanel("dead");

                m_iNextStep = 1275;
                break;
            case 1275:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/ResultPanel/OkBtn"), 60.0f);

                m_iNextStep = 1225;
                NextStep();
                break;
            case 1600:
                DeleteCursor();

                OpenTutorialPagePanel("6");

                m_iNextStep = 1700;
                break;
            case 1700:
                LockAllUIBtn();

                // This time the result OK button leads to 1750, which writes the run's outcome
                // into the player data.
                UnlockUIBtn(GameObject.Find("UI Root/ResultPanel/OkBtn"), 60.0f);

                m_iNextStep = 1750;
                break;
            case 1750:
                // Adds the run's gold and ruby to the current totals and writes HP and RP to the
                // selected character. It then copies the collected items, kills and rescues before
                // the exit completion runs.
                m_iNextStep = 1800;

                PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() + playController.m_iGetGold);
                PlayerManager.GetInst().SetRuby(PlayerManager.GetInst().GetRuby() + playController.m_iGetRuby);

                // HP below 1 is raised to 1 and other values are truncated; for example, 0.4
                // becomes 1 and 37.8 becomes 37.
                if (playController.m_pChar.GetHp() < 1.0f)
                {
                    PlayerManager.GetInst().m_pSelectCharacter.m_iHp = 1;
                }
                else
                {
                    PlayerManager.GetInst().m_pSelectCharacter.m_iHp = (int)playController.m_pChar.GetHp();
                }

                PlayerManager.GetInst().m_pSelectCharacter.m_iRp = (int)playController.m_pChar.GetRp();

                // Rebuilds the carried item list from scratch, one Item per dictionary entry, with
                // the key as the item id and the value as the count. For example, an entry of 5 to
                // 3 gives one Item with id 5 and count 3.
                PlayerManager.GetInst().m_pSelectCharacter.m_lHaveItem.Clear();
                foreach (KeyValuePair<int, int> pGetItem in playController.m_dGetItemList)
                {
                    ItemManager.Item pItem = new ItemManager.Item();
                    pItem.m_iId     = pGetItem.Key;
                    pItem.m_iCount  = pGetItem.Value;
                    PlayerManager.GetInst().m_pSelectCharacter.m_lHaveItem.Add(pItem);
                }

                // Each killed id marks the first monster data entry with that id. Ids with no
                // entry are ignored, and a repeated id sets the same flag again.
                for (int i = 0; i < playController.m_lKillMonsterList.Count; ++i)
                {
                    for (int j = 0; j < MonsterManager.GetInst().m_lMonsterDataList.Count; ++j)
                    {
                        if (MonsterManager.GetInst().m_lMonsterDataList[j].m_iId == playController.m_lKillMonsterList[i])
                        {
                            MonsterManager.GetInst().m_lMonsterDataList[j].m_isKill = true;
                            break;
                        }
                    }
                }

                // Each rescued character becomes a new CharacterOwn with id 1. It takes the temp
                // character's data and equipment and starts with empty item and rescue lists.
                for (int i = 0; i < playController.m_lGetCharacterList.Count; ++i)
                {
                    CharacterManager.TempCharacterOwn pTempCharacter = playController.m_lGetCharacterList[i].m_pTempCharacterOwn;

                    CharacterManager.CharacterOwn pRescueCharacter = new CharacterManager.CharacterOwn();
                    pRescueCharacter.m_iId              = 1;
                    pRescueCharacter.m_pData            = pTempCharacter.m_pData;
                    pRescueCharacter.m_lEquipItem       = pTempCharacter.m_lEquipItem;
                    pRescueCharacter.m_lHaveItem        = new List<ItemManager.Item>();
                    pRescueCharacter.m_lRescueCharacter = new List<CharacterManager.CharacterOwn>();

                    PlayerManager.GetInst().m_pSelectCharacter.m_lRescueCharacter.Add(pRescueCharacter);
                }

                // Mission progress is saved before the play scene's exit completion runs with
                // false.
                MissionManager.GetInst().SaveMissionProgressAfterExplore();

                playController.m_pPlayWebRequest.ExploreExitComplete(false);
                break;
            case 1800:
                LockAllUIBtn();

                DelayTutorial(2.0f);
            
                m_iNextStep = 1850;
                break;
            case 1850:
                DeleteCursor();

                OpenTutorialPagePanel("7");

                m_iNextStep = 1900;
                break;
            case 1900:
                LockAllUIBtn();

                // Searches the alarm grid for the entry whose alarm content id is 4 and unlocks
                // only the first match. If none matches, no cursor is placed and only the controls
                // LockChildUIBtn spares stay usable.
                GameObject target1900 = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
                for (int i = 0; i < target1900.transform.childCount; ++i )
                {
                    if (target1900.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 4)
                    {
                        UnlockUIBtn(target1900.transform.GetChild(i).gameObject, 60.0f);
                        break;
                    }
                }
                m_iNextStep = 1950;
                break;
            case 1950:
                DeleteCursor();

                OpenTutorialPagePanel("8");

                m_iNextStep = 2000;
                break;
            case 2000:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject, -85.0f, 300.0f);

                m_iNextStep = 2100;
                break;
            case 2100:
                DeleteCursor();
                LockAllUIBtn();

                // Removes the cursor left on the citizen list entry and leaves only the return
                // button usable.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/ExploreRetrunBack/ReturnBtn"), 60.0f);

                m_iNextStep = 2150;
                break;
            case 2150:
                // dicReport stays empty, so the report parse gets an empty object plus the
                // character id in dicParam. ExploreReturnComplete receives the same dicParam, and
                // the chained call then opens page 9 at once.
                dicParam.Add("srl", lobbyController.m_pSelectCharacter.m_iId);

                Dictionary<string, object> dicReport = new Dictionary<string, object>();

                JsonObjectCollection reportData = (JsonObjectCollection)jsonTextParser.Parse(MiniJSON.Json.Serialize(dicReport));
                CharacterManager.GetInst().ParseReportExploreData(reportData, dicParam);

                lobbyController.m_pLobbyWebRequest.ExploreReturnComplete(dicParam);

                m_iNextStep = 2200;
                NextStep();
                break;
            case 2200:
                DeleteCursor();

                OpenTutorialPagePanel("9");

                m_iNextStep = 2300;
                break;
            case 2300:
                LockAllUIBtn();

                // Same alarm search as 1900, this time for the entry with id 3.
                GameObject target2300 = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
                for (int i = 0; i < target2300.transform.childCount; ++i)
                {
                    if (target2300.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 3)
                    {
                        UnlockUIBtn(target2300.transform.GetChild(i).gameObject, 60.0f);
                        break;
                    }
                }

                // 탐색 보고서 보기 버튼 클릭
                m_iNextStep = 2400;
                break;
            case 2400:
                DeleteCursor();
                LockAllUIBtn();

                // Finds the mission row for mission 10000, one of the ids StartTutorial gives the
                // player, and unlocks that row's CompleteBtn child. The Debug.Log prints the grid
                // object to the console.
                GameObject target2400 = GameObject.Find("UI Root/BasicPanel/MissionBack/MissionGrid");
                Debug.Log(target2400);
                for (int i = 0; i < target2400.transform.childCount; ++i)
                {
                    if (target2400.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>().m_pMissionData.m_iId == 10000)
                    {
                        UnlockUIBtn(target2400.transform.GetChild(i).Find("CompleteBtn").gameObject, 60.0f);
                        break;
                    }
                }

                m_iNextStep = 2500;
                break;
            case 2500:
                DeleteCursor();

                OpenTutorialPagePanel("10");

                m_iNextStep = 2600;
                break;
            case 2600:
                LockAllUIBtn();

                // 교도소 수용버튼 클릭
                GameObject target2600 = GameObject.Find("UI Root/BasicPanel/BelowMenus/AlarmGrid");
                for (int i = 0; i < target2600.transform.childCount; ++i)
                {
                    if (target2600.transform.GetChild(i).GetComponent<LobbyScene_AlarmContent>().m_iId == 5)
                    {
                        UnlockUIBtn(target2600.transform.GetChild(i).gameObject, 60.0f);
                        break;
                    }
                }

                m_iNextStep = 2650;
                break;
            case 2650:
                DeleteCursor();

                OpenTutorialPagePanel("11");

                m_iNextStep = 2700;
                break;
            case 2700:
                LockAllUIBtn();

                // Targets the InRoomBtn under the first mutation list entry's WaitState, with the
                // cursor 40 units above it.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("WaitState/InRoomBtn").gameObject, 40.0f);

                m_iNextStep = 2800;
                break;
            case 2800:
                DeleteCursor();

                OpenTutorialPagePanel("12");

                m_iNextStep = 2900;
                break;
            case 2900:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/FeedbackPanel/OkBack/OkBtn"), 60.0f);

                m_iNextStep = 3000;
                break;
            case 3000:
                DeleteCursor();
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/CloseBtn"), 60.0f);

                m_iNextStep = 3100;
                break;
            case 3100:
                DeleteCursor();
                LockAllUIBtn();

                // 연구방 표시
                GameObject target3100 = GameObject.Find("Rooms");
                for (int i = 0; i < target3100.transform.childCount; ++i)
                {
                    RoomManager.RoomFloorData pFloorData = target3100.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData;
                    if (RoomManager.GetInst().GetRoomData(pFloorData.m_iShelterRoomId).m_iType == 3)
                    {
                        SpriteCursor(target3100.transform.GetChild(i).gameObject, new Vector3(0.0f, 0.65f, -7.0f));
                        break;
                    }
                }

                m_iNextStep = 3200;
                break;
            case 3200:
                DeleteCursor();
                LockAllUIBtn();

                // Leaves only the room's open button enabled, then page 13 follows.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/UnLockRoomBack/RoomInfo/OpenBtn"), 60.0f);

                m_iNextStep = 3300;
                break;
            case 3300:
                DeleteCursor();

                OpenTutorialPagePanel("13");

                m_iNextStep = 3400;
                break;
            case 3400:
                LockAllUIBtn();

                // Repeats the room search and marker from 3100 after page 13 has been shown.
                GameObject target3400 = GameObject.Find("Rooms");
                for (int i = 0; i < target3400.transform.childCount; ++i)
                {
                    RoomManager.RoomFloorData pFloorData = target3400.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData;
                    if (RoomManager.GetInst().GetRoomData(pFloorData.m_iShelterRoomId).m_iType == 3)
                    {
                        SpriteCursor(target3400.transform.GetChild(i).gameObject, new Vector3(0.0f, 0.65f, -7.0f));
                        break;
                    }
                }

                m_iNextStep = 3500;
                break;
            case 3500:
                DeleteCursor();
                LockAllUIBtn();

                // Targets the first entry of the room's mutation grid, using the same offset as
                // the citizen list entries.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject, -85.0f, 300.0f);

                m_iNextStep = 3600;
                break;
            case 3600:
                DeleteCursor();

                OpenTutorialPagePanel("14");

                m_iNextStep = 3700;
                break;
            case 3700:
                LockAllUIBtn();

                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/MutationListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).gameObject, -85.0f, 300.0f);

                m_iNextStep = 3725;
                break;
            case 3725:
                // Builds an entry record that places the selected character on the selected room's
                // floor in the selected slot, stamped with the current server time. The record
                // goes to the floor slot parser, and then the entry completion runs. The lobby
                // controller must have m_pSelectCharacter, m_pSelectRoom and m_pSelectSlot set.
                Dictionary<string, object> dicChar = new Dictionary<string, object>();
                Dictionary<string, object> dicData = new Dictionary<string, object>();
                dicData.Add("srl", lobbyController.m_pSelectCharacter.m_iId);

                Dictionary<string, object> dicDatadata = new Dictionary<string, object>();
                dicDatadata.Add("shelterFloorId", lobbyController.m_pSelectRoom.m_pFloorData.m_iId);
                dicDatadata.Add("shelterRoomSlot", lobbyController.m_pSelectSlot.m_iSlot);
                dicDatadata.Add("shelterRoomTaskStartTs", SubUtill.GetServerTime());
                dicData.Add("data", dicDatadata);

                dicChar.Add("onEntryCharacter", dicData);

                JsonObjectCollection CANVentryProductData = (JsonObjectCollection)jsonTextParser.Parse(MiniJSON.Json.Serialize(dicChar));
                RoomManager.GetInst().ParseFloorSlotEntry(CANVentryProductData);

                lobbyController.m_pLobbyWebRequest.RoomSlotEntryComplete(false);

                m_iNextStep = 3750;
                NextStep();
                break;
            case 3750:
                DeleteCursor();

                OpenTutorialPagePanel("15");

                m_iNextStep = 3800;
                break;
            case 3800:
                DeleteCursor();
                LockAllUIBtn();

                // Targets the RubyCureBtn under the first room slot entry's SlotState.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("SlotState/RubyCureBtn").gameObject, 40.0f);

                m_iNextStep = 3850;
                break;
            case 3850:
                dicParam.Add("characterSrl", lobbyController.m_pSelectCharacter.m_iId);

                Dictionary<string, object> CANVdicData = new Dictionary<string, object>();
                Dictionary<string, object> CANVdicDatadata = new Dictionary<string, object>();
                // Sends a cure count one higher than the character's current count; for example, a
                // character at 0 is recorded with 1.
                CANVdicDatadata.Add("cureCnt", lobbyController.m_pSelectCharacter.m_iCureCount + 1);
                CANVdicDatadata.Add("shelterRoomTaskStartTs", SubUtill.GetServerTime());
                CANVdicData.Add("character", CANVdicDatadata);

                JsonObjectCollection CANVData = (JsonObjectCollection)jsonTextParser.Parse(MiniJSON.Json.Serialize(CANVdicData));

                CharacterManager.GetInst().ParseCureData(CANVData, dicParam);

                lobbyController.m_pLobbyWebRequest.CureMutationComplete(false);

                m_iNextStep = 3900;
                NextStep();
                break;
            case 3900:
                DeleteCursor();

                OpenTutorialPagePanel("16");

                m_iNextStep = 4000;
                break;
            case 4000:
                LockAllUIBtn();

                // Targets the CitizenChangeBtn on the same slot entry, and 4050 then builds the
                // new citizen.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/RoomBack/Mutation Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("SlotState/CitizenChangeBtn").gameObject, 40.0f);

                m_iNextStep = 4050;
                break;
            case 4050:
                dicParam.Add("characterSrl", lobbyController.m_pSelectCharacter.m_iId);

                // Generates the replacement citizen locally. A gen id is drawn from the data for
                // the character's starting pollution level. Grade 2, the gen's rare type, four
                // potentials, up to three item ids, HP and RP then go into a reply-shaped record.
                CharacterManager.MutationPollutionLevelData pPollutionLevelData = CharacterManager.GetInst().GetPollutionLevelData(lobbyController.m_pSelectCharacter.m_pData.m_iStartPollutionLevel);

                int iIndex  = Random.Range(0, pPollutionLevelData.m_aCitizenGenIds.Length - 1);
                int iGenId  = pPollutionLevelData.m_aCitizenGenIds[iIndex];

                CharacterManager.CitizenGenData         pCitizenGen = CharacterManager.GetInst().GetCitizenGenData(iGenId);

                Dictionary<string, object> CCCIdicData = new Dictionary<string, object>();
                Dictionary<string, object> CCCIdicDatadata = new Dictionary<string, object>();
                CCCIdicDatadata.Add("grade", 2);
                CCCIdicDatadata.Add("rareType", pCitizenGen.m_iRareType);

                // Each potential is drawn between the first and last entries of its range array,
                // and the int Random.Range excludes the upper bound. For example, a range of 3 to
                // 7 yields 3, 4, 5 or 6.
                int iConPotRandom   = Random.Range(pCitizenGen.m_aConPotentialRange[0],  pCitizenGen.m_aConPotentialRange[pCitizenGen.m_aConPotentialRange.Length - 1]);
                int iDexPotRandom   = Random.Range(pCitizenGen.m_aDexPotentialRange[0],  pCitizenGen.m_aDexPotentialRange[pCitizenGen.m_aDexPotentialRange.Length - 1]);
                int iStrPotRandom   = Random.Range(pCitizenGen.m_aStrPotentialRange[0],  pCitizenGen.m_aStrPotentialRange[pCitizenGen.m_aStrPotentialRange.Length - 1]);
                int iLuckPotRandom  = Random.Range(pCitizenGen.m_aLuckPotentialRange[0], pCitizenGen.m_aLuckPotentialRange[pCitizenGen.m_aLuckPotentialRange.Length - 1]);

                CCCIdicDatadata.Add("con",  iConPotRandom);
                CCCIdicDatadata.Add("dex",  iDexPotRandom);
                CCCIdicDatadata.Add("str",  iStrPotRandom);
                CCCIdicDatadata.Add("luck", iLuckPotRandom);

                // 마스크 아이템 ID
                ItemManager.ItemData pMaskItemData = null;
                // An empty mask array leaves pMaskItemData null, so the record gets 0 as the mask
                // id and the mask adds no CON or RP. The suit and bottom slots below follow the
                // same rule.
                if (pCitizenGen.m_aMaskId.Length > 0)
                {
                    pMaskItemData = ItemManager.GetInst().GetItemData(pCitizenGen.m_aMaskId[Random.Range(0, pCitizenGen.m_aMaskId.Length - 1)]);
                }

                CCCIdicDatadata.Add("itemMaskId",   pMaskItemData != null ? pMaskItemData.m_iId : 0);

                // 수트 아이템 ID
                ItemManager.ItemData pSuitItemData = null;
                if (pCitizenGen.m_aSuitId.Length > 0)
                {
                    pSuitItemData = ItemManager.GetInst().GetItemData(pCitizenGen.m_aSuitId[Random.Range(0, pCitizenGen.m_aSuitId.Length - 1)]);
                }

                CCCIdicDatadata.Add("itemSuitId",   pSuitItemData != null ? pSuitItemData.m_iId : 0);

                // 하의 아이템 ID
                ItemManager.ItemData pBotItemData = null;
                if (pCitizenGen.m_aBotId.Length > 0)
                {
                    pBotItemData = ItemManager.GetInst().GetItemData(pCitizenGen.m_aBotId[Random.Range(0, pCitizenGen.m_aBotId.Length - 1)]);
                }

                CCCIdicDatadata.Add("itemBotId",    pBotItemData != null ? pBotItemData.m_iId : 0);

                // Only the mask and suit add CON here; the bottom item adds none. For example, a
                // CON potential of 5 with mask CON 2 and suit CON 1 looks up GetConData(8) for its
                // HP bonus.
                int iMaxConCharacter        = 0;

                if (pMaskItemData != null)
                {
                    iMaxConCharacter += ItemManager.GetInst().GetMaskItemDataByItemId(pMaskItemData.m_iId).m_iCon;
                }

                if (pSuitItemData != null)
                {
                    iMaxConCharacter += ItemManager.GetInst().GetSuitItemDataByItemId(pSuitItemData.m_iId).m_iCon;
                }

                // HP is the DEFAULT_MAX_HP constant plus the level 1 HP bonus plus the CON bonus.
                // For example, a constant of 100, a level bonus of 10 and a CON bonus of 15 give
                // 125.
                int iHp = 
                    int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_HP")) +
                    CharacterManager.GetInst().GetCitizenLevelData(1).m_iPlusHp + /// 기획 초기 레벨 1 고정
                    CharacterManager.GetInst().GetConData(iConPotRandom + iMaxConCharacter).m_iPlusHp; /// 능력치가 붙는 경우는 없기 때문에 고려하지 않음

                CCCIdicDatadata.Add("hp", iHp);

                // RP 의 경우 아이템으로만 적용 받으면 된다.
                int iRpItemMaxOwn           = 0;

                if (pMaskItemData != null)
                {
                    iRpItemMaxOwn += ItemManager.GetInst().GetMaskItemDataByItemId(pMaskItemData.m_iId).m_iPlusRp;
                }

                if (pSuitItemData != null)
                {
                    iRpItemMaxOwn += ItemManager.GetInst().GetSuitItemDataByItemId(pSuitItemData.m_iId).m_iPlusRp;
                }

                // RP is the DEFAULT_MAX_RP constant plus the level 1 RP bonus plus the RP from the
                // mask and suit.
                int iRp = int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_RP")) + CharacterManager.GetInst().GetCitizenLevelData(1).m_iPlusRp + iRpItemMaxOwn;

                CCCIdicDatadata.Add("rp", iRp);

                CCCIdicData.Add("character", CCCIdicDatadata);

                JsonObjectCollection CCCData = (JsonObjectCollection)jsonTextParser.Parse(MiniJSON.Json.Serialize(CCCIdicData));

                // The parse uses the selected character's id from dicParam. The chained NextStep
                // then opens page 17 within this call.
                CharacterManager.GetInst().ParseCitizenChanageData(CCCData, dicParam);

                lobbyController.m_pLobbyWebRequest.ChangeMutationComplete(false);

                m_iNextStep = 4100;
                NextStep();
                break;
            case 4100:
                DeleteCursor();

                OpenTutorialPagePanel("17");

                m_iNextStep = 4200;
                break;
            case 4200:
                LockAllUIBtn();

                // Leaves only the button that moves the cured citizen to the citizen list enabled.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenInfoBack/CureCompleteBack/MoveInCitizenListBtn").gameObject, 60.0f);

                m_iNextStep = 4300;
                break;
            case 4300:
                DeleteCursor();

                OpenTutorialPagePanel("18");

                m_iNextStep = 4400;
                break;
            case 4400:
                LockAllUIBtn();

                // Targets the InRoomBtn on the first citizen list entry, so that list needs at
                // least one child here.
                UnlockUIBtn(GameObject.Find("UI Root/BasicPanel/CitizenListBack/Scroll View Back/Scroll View/Grid").transform.GetChild(0).Find("WaitState/InRoomBtn").gameObject, 40.0f);

                m_iNextStep = 4450;
                break;
            case 4450:
                // Converts the selected character through ParseConvertInside and the matching
                // completion. m_iNextStep is set before the two-second delay starts, so the
                // coroutine runs 4500.
                dicParam.Add("srl", lobbyController.m_pSelectCharacter.m_iId);

                CharacterManager.GetInst().ParseConvertInside(dicParam);

                lobbyController.m_pLobbyWebRequest.CitizenConvertInsideComplete(dicParam);

                m_iNextStep = 4500;
                DelayTutorial(2.0f);
                break;
            case 4500:
                // Sorts the floor list in place by ascending m_iNowFloor, then unlocks each locked
                // floor in that order with one AddNextRoom call per floor. For example, if floors
                // 3, 4 and 5 are locked, AddNextRoom runs three times, for floors 3, 4 and 5 in
                // turn.
                List<RoomManager.RoomFloorData> pFloorDataList = SceneTransManager.GetInst().GetRoomFloorDataList();
                pFloorDataList.Sort(delegate(RoomManager.RoomFloorData A, RoomManager.RoomFloorData B)
                {
                    return A.m_iNowFloor.CompareTo(B.m_iNowFloor);
                });

                for (int i = 0; i < pFloorDataList.Count; ++i)
                {
                    if (pFloorDataList[i].m_isLock == true)
                    {
                        pFloorDataList[i].m_isLock = false;
                        lobbyController.AddNextRoom();
                    }
                }

                // Rooms are refreshed only after all floors are unlocked, so each SetRoom call
                // sees the final lock state.
                lobbyController.FloorUnlockStateCheck();

                for (int i = 0; i < lobbyController.m_pRooms.transform.childCount; ++i)
                {
                    lobbyController.m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetRoom();
                }

                LockAllUIBtn();

                // Input and room scrolling are locked while the camera pass plays.
                lobbyController.SetRoomScrollLock(true);

                m_iNextStep = 4550;

                // The camera rises to the top in 1 second, descends to the bottom over 3 seconds
                // and holds for 1 second, about 5 seconds in total. The callback then runs 4550
                // and kills the sequence.
                Sequence seq = DOTween.Sequence();

                seq.Append(Camera.main.transform.DOLocalMoveY(lobbyController.GetCameraTopY(), 1.0f));
                seq.Append(Camera.main.transform.DOLocalMoveY(lobbyController.GetCameraBottomY(), 3.0f));
                seq.AppendInterval(1.0f);
                seq.AppendCallback(() =>
                {
                    NextStep();
                    seq.Kill();
                });
                seq.Play();
                break;
            case 4550:
                DeleteCursor();

                OpenTutorialPagePanel("19");

                m_iNextStep = 4600;
                break;
            case 4600:
                // Hides the tutorial panel and calls ClearTutorial with false and true. No step is
                // queued after this.
                lobbyController.m_pTutorialPanel.SetActive(false);

                lobbyController.m_pLobbyWebRequest.ClearTutorial(false, true);
                break;
        }
    }

    /// <summary>
    /// Loads the prefab named TutorialBack_ plus the page id, such as TutorialBack_3 or
    /// TutorialBack_dead. It instantiates the prefab under TutorialPanel at the local origin and
    /// calls OpenPanel on it.
    /// </summary>
    private void OpenTutorialPagePanel(string id)
    {
        GameObject target = ResourcesManager.GetInst().GetUIResources("TutorialBack_" + id) as GameObject;
        GameObject clone = Instantiate(target, GameObject.Find("TutorialPanel").transform) as GameObject;
        clone.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        clone.GetComponent<Tutorial_PagePanel>().OpenPanel();
    }

    /// <summary>
    /// Disables input on every descendant of UI Root except the names LockChildUIBtn spares.
    /// Objects outside UI Root are not touched.
    /// </summary>
    private void LockAllUIBtn()
    {
        LockChildUIBtn(GameObject.Find("UI Root").transform);
    }

    /// <summary>
    /// Re-enables every descendant of UI Root with no exclusions; case 1200 uses it for the play
    /// phase.
    /// </summary>
    public void UnlockAllUIBtn()
    {
        UnlockChildUIBtn(GameObject.Find("UI Root").transform);
    }

    /// <summary>
    /// Walks the whole subtree depth first. Each child gets its UIButton enabled if it has one, and
    /// otherwise its BoxCollider; an object with both only has its UIButton changed.
    /// </summary>
    private void UnlockChildUIBtn(Transform trans)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            if (trans.GetChild(i).GetComponent<UIButton>() != null)
            {
                trans.GetChild(i).GetComponent<UIButton>().enabled = true;
            }
            else if (trans.GetChild(i).GetComponent<BoxCollider>() != null)
            {
                trans.GetChild(i).GetComponent<BoxCollider>().enabled = true;
            }

            if (trans.GetChild(i).childCount != 0)
            {
                UnlockChildUIBtn(trans.GetChild(i));
            }
        }
    }

    /// <summary>
    /// Works like UnlockChildUIBtn but disables. Children named MainUIBlackBG or TutorialSkipBtn
    /// keep their state, but their own children are still visited and locked.
    /// </summary>
    private void LockChildUIBtn(Transform trans)
    {
        for (int i = 0; i < trans.childCount; ++i)
        {
            if (trans.GetChild(i).name.Equals("MainUIBlackBG") == false && trans.GetChild(i).name.Equals("TutorialSkipBtn") == false)
            {
                if (trans.GetChild(i).GetComponent<UIButton>() != null)
                {
                    trans.GetChild(i).GetComponent<UIButton>().enabled = false;
                }
                else if (trans.GetChild(i).GetComponent<BoxCollider>() != null)
                {
                    trans.GetChild(i).GetComponent<BoxCollider>().enabled = false;
                }
            }

            if (trans.GetChild(i).childCount != 0)
            {
                LockChildUIBtn(trans.GetChild(i));
            }
        }
    }

    private void UnlockBoxCollider(GameObject target)
    {
        target.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Re-enables one target with the same UIButton-first rule as the tree walkers, then adds a
    /// pulsing cursor as the target's child. The offsets are in the target's local space and
    /// default to its centre.
    /// </summary>
    private void UnlockUIBtn(GameObject target, float yCursorPos = 0.0f, float xCursorPos = 0.0f)
    {
        if (target.GetComponent<UIButton>() != null)
        {
            target.GetComponent<UIButton>().enabled = true;
        }
        else if (target.GetComponent<BoxCollider>() != null)
        {
            target.GetComponent<BoxCollider>().enabled = true;
        }

        // The cursor is created under UI Root and then reparented to the target, so it follows the
        // target at the given offset. TweenScale pulses it between the prefab's scale and 1.5
        // times that scale, and depth 100 sets its NGUI draw order.
        GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"), GameObject.Find("UI Root").transform) as GameObject;
        cursor.transform.parent = target.transform;
        cursor.transform.localPosition = new Vector3(xCursorPos, yCursorPos, 0.0f);
        cursor.GetComponent<TweenScale>().from = cursor.transform.localScale;
        cursor.GetComponent<TweenScale>().to = cursor.transform.localScale * 1.5f;
        cursor.GetComponent<UISprite>().depth = 100;
        m_pCursorObjList.Add(cursor);
    }

    /// <summary>
    /// Variant for scene objects outside UI Root. It has no UI parent, no depth setting and no
    /// input change; it only adds the child cursor with the same pulse.
    /// </summary>
    private void SpriteCursor(GameObject target, Vector3 pos)
    {
        GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
        cursor.transform.parent = target.transform;
        cursor.transform.localPosition = pos;
        cursor.GetComponent<TweenScale>().from = cursor.transform.localScale;
        cursor.GetComponent<TweenScale>().to = cursor.transform.localScale * 1.5f;
        m_pCursorObjList.Add(cursor);
    }

    /// <summary>
    /// Destroys every tracked cursor at once and empties the list. With no cursors tracked, it does
    /// nothing.
    /// </summary>
    private void DeleteCursor()
    {
        if (m_pCursorObjList.Count != 0)
        {
            for (int i = 0; i < m_pCursorObjList.Count; ++i)
            {
                DestroyImmediate(m_pCursorObjList[i]);
            }

            m_pCursorObjList.Clear();
        }
    }

    private void NowStepSetCondisionValue(int value)
    {
        m_iNowConditionValue = 0;
        m_iCondisionValue = value;
    }

    /// <summary>
    /// Counts only while the current step equals step, so calls made at other steps are ignored.
    /// </summary>
    public void IncreaseNowStep(int step)
    {
        if (m_iNowStep == step)
        {
            m_iNowConditionValue += 1;
        }
    }

    /// <summary>
    /// Returns true once the count reaches the target; with a target of 3, that is after the third
    /// counted call. Before NowStepSetCondisionValue is first called, both values are 0, so it
    /// returns true.
    /// </summary>
    public bool CheckCondition()
    {
        if (m_iCondisionValue <= m_iNowConditionValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void DelayTutorial(float delay)
    {
        // The coroutine is stored before it starts, so SkipTutorial can stop this one.
        m_cDelayNextStepCorutine = StartDelayTutorial(delay);
        StartCoroutine(m_cDelayNextStepCorutine);       
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then runs NextStep with whatever step is queued
    /// at that moment.
    /// </summary>
    IEnumerator StartDelayTutorial(float delay)
    {
        yield return new WaitForSeconds(delay);

        NextStep();
    }

    /// <summary>
    /// Resets the step machine, keeps references to the manager data, replaces that data with a
    /// one-citizen tutorial setup and loads the lobby. It runs no step itself; the first NextStep
    /// afterwards runs case 100.
    /// </summary>
    public void StartTutorial()
    {
        isEnable    = true;

        m_iNowStep  = 0;
        m_iNextStep = 100;

        // Only references are kept. The managers' fields are then pointed at other lists rather
        // than cleared, so this method does not empty the kept lists.
        m_lOriginRoomFloorData  = RoomManager.GetInst().m_lRoomFloorData;

        m_lOriginCharacterData  = PlayerManager.GetInst().m_lCharacterList;
        m_lOriginWaitCharacterData      = PlayerManager.GetInst().m_lWaitCharacterList;
        m_lOriginExploreWaitData      = PlayerManager.GetInst().m_lExploreWaitList;

        m_lOriginMissionData    = PlayerManager.GetInst().m_pMissionList;
        m_lOriginMissionProgressData = MissionManager.GetInst().m_pMissionProgressList;
        m_lOriginMissionCompleteData = MissionManager.GetInst().m_pMissionCompleteList;

        m_lOriginMapData   = MapManager.GetInst().m_lMapDataList;
        m_lOriginThemaData = MapManager.GetInst().m_lThemaDataList;

        /// 인벤토리 아이템 백업
        m_lOriginInventoryData = InventoryManager.GetInst().m_lItemInventory;

        /// 골드 루비 백업
        m_iOriginGold = PlayerManager.GetInst().GetGold();
        m_iOriginRuby = PlayerManager.GetInst().GetRuby();

        // 모집 캐릭터 임시생성..
        CharacterManager.CitizenGachaData pCitizenGachaData = CharacterManager.GetInst().GetCitizenGachaData(int.Parse(GlobalManager.GetInst().GetConstValue("REGIST_CITIZEN_GEN_ID")));

        // A default gen id builds the character base, and a citizen gen id from the same gacha
        // entry is then applied on top.
        int defaultGenIDRandom = SubUtill.GetTwoArrayRandomValue(pCitizenGachaData.m_aDefaultGenIds);

        CharacterManager.CharacterOwn pDefaultCitizen = new CharacterManager.CharacterOwn();
        pDefaultCitizen.m_pData = CharacterManager.GetInst().CreateCharacterBase(defaultGenIDRandom);

        int citizenGenIDRandom = SubUtill.GetTwoArrayRandomValue(pCitizenGachaData.m_aCitizenGenIds);
        CharacterManager.GetInst().CreateCitizenGen(pDefaultCitizen, citizenGenIDRandom);

        pDefaultCitizen.m_iId                   = -1;
        // HP and RP start at the maxima computed from the generated data, the remaining state is
        // zeroed, and the item and rescue lists start empty.
        pDefaultCitizen.m_iHp                   = CharacterManager.GetInst().GetMaxHp(pDefaultCitizen);
        pDefaultCitizen.m_iRp                   = CharacterManager.GetInst().GetMaxRp(pDefaultCitizen);
        pDefaultCitizen.m_isSlotStart           = false;
        pDefaultCitizen.m_iSlotStartTime        = 0;
        pDefaultCitizen.m_iExploreWaitType      = 0;
        pDefaultCitizen.m_iProductItemRecipeId  = 0;
        pDefaultCitizen.m_iLastQuestId          = 0;
        pDefaultCitizen.m_iDesireId             = 0;
        pDefaultCitizen.m_iDesireCnt            = 0;
        pDefaultCitizen.m_iNamedId              = 0;             // 변종 네임드 Srl
        pDefaultCitizen.m_lHaveItem             = new List<ItemManager.Item>();
        pDefaultCitizen.m_lRescueCharacter      = new List<CharacterManager.CharacterOwn>();   //  RescueCharacter

        List<CharacterManager.CharacterOwn> lInsideCharList = new List<CharacterManager.CharacterOwn>();
        lInsideCharList.Add(pDefaultCitizen);

        PlayerManager.GetInst().m_lCharacterList    = lInsideCharList;
        PlayerManager.GetInst().m_lWaitCharacterList = new List<CharacterManager.CharacterOwn>();
        PlayerManager.GetInst().m_lExploreWaitList = new List<CharacterManager.CharacterOwn>();

        List<MissionManager.MissionData> lMissionData = new List<MissionManager.MissionData>();
        // The player gets only the five listed mission ids, each with progress reset to 0. They
        // are the same objects held in m_lTutoMissionData, so GetMissionData and PickRandomMission
        // see the same entries.
        for (int i = 0; i < m_lTutoMissionData.Count; ++i )
        {
            if (m_lTutoMissionData[i].m_iId == 10000 ||
                m_lTutoMissionData[i].m_iId == 721   ||
                m_lTutoMissionData[i].m_iId == 722   ||
                m_lTutoMissionData[i].m_iId == 723   ||
                m_lTutoMissionData[i].m_iId == 724)
            {
                m_lTutoMissionData[i].m_iProgress = 0;
                lMissionData.Add(m_lTutoMissionData[i]);
            }
        }

        PlayerManager.GetInst().m_pMissionList   = lMissionData;
        MissionManager.GetInst().m_pMissionProgressList = new List<MissionManager.MissionData>();
        MissionManager.GetInst().m_pMissionCompleteList = new List<MissionManager.MissionData>();

        // 층 초기화
        for (int i = 0; i < m_lTutoRoomFloorData.Count; ++i )
        {
            // Every tutorial floor loses its work slots and returns to level 1. Only floors 1 and
            // 2 start unlocked, and case 4500 later unlocks the rest.
            m_lTutoRoomFloorData[i].m_dWorkSlotList.Clear();
            m_lTutoRoomFloorData[i].m_iLevel = 1;

            if (m_lTutoRoomFloorData[i].m_iNowFloor == 1 ||
                m_lTutoRoomFloorData[i].m_iNowFloor == 2)
            {
                m_lTutoRoomFloorData[i].m_isLock = false;
            }
            else
            {
                m_lTutoRoomFloorData[i].m_isLock = true;
            }
        }

        RoomManager.GetInst().m_lRoomFloorData   = m_lTutoRoomFloorData;

        for (int i = 0; i < m_lTutoMapData.Count; ++i )
        {
            // Every map starts uncleared, and only default maps start unlocked.
            m_lTutoMapData[i].m_isClear = false;

            if (m_lTutoMapData[i].m_isDefault == true)
            {
                m_lTutoMapData[i].m_isLock = false;
            }
            else
            {
                m_lTutoMapData[i].m_isLock = true;
            }
        }
        MapManager.GetInst().m_lMapDataList     = m_lTutoMapData;

        for (int i = 0; i < m_lTutoThemaData.Count; ++i )
        {
            // Zeroes the AE fields on every theme entry.
            m_lTutoThemaData[i].m_iAECharacterSrl           = 0;
            m_lTutoThemaData[i].m_iAECharacterState         = 0;
            m_lTutoThemaData[i].m_iAERefreshTs              = 0;
            m_lTutoThemaData[i].m_iAERetrunCompleteTs       = 0;
            m_lTutoThemaData[i].m_iAEStartTs                = 0;
            m_lTutoThemaData[i].m_iAETotalExploreTs         = 0;
        }

        MapManager.GetInst().m_lThemaDataList   = m_lTutoThemaData;

        // The tutorial starts with no gold, no ruby and an empty inventory. The lobby then loads
        // with the tutorial floors and the one-citizen list.
        PlayerManager.GetInst().SetGold(0);
        PlayerManager.GetInst().SetRuby(0);
        InventoryManager.GetInst().m_lItemInventory = new List<ItemManager.Item>();

        SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
    }

    /// <summary>
    /// Stops any pending delayed step first, so it cannot fire after the data is restored. It then
    /// puts back every kept reference and the saved gold and ruby and reloads the lobby.
    /// </summary>
    public void SkipTutorial()
    {
        isEnable = false;

        if (m_cDelayNextStepCorutine != null)
        {
            StopCoroutine(m_cDelayNextStepCorutine);
            m_cDelayNextStepCorutine = null;
        }

        RoomManager.GetInst().m_lRoomFloorData   = m_lOriginRoomFloorData;

        PlayerManager.GetInst().m_lCharacterList    = m_lOriginCharacterData;
        PlayerManager.GetInst().m_lWaitCharacterList = m_lOriginWaitCharacterData;
        PlayerManager.GetInst().m_lExploreWaitList = m_lOriginExploreWaitData;

        PlayerManager.GetInst().m_pMissionList   = m_lOriginMissionData;
        MissionManager.GetInst().m_pMissionProgressList = m_lOriginMissionProgressData;
        MissionManager.GetInst().m_pMissionCompleteList = m_lOriginMissionCompleteData;

        MapManager.GetInst().m_lMapDataList     = m_lOriginMapData;
        MapManager.GetInst().m_lThemaDataList   = m_lOriginThemaData;

        PlayerManager.GetInst().SetGold(m_iOriginGold);
        PlayerManager.GetInst().SetRuby(m_iOriginRuby);
        InventoryManager.GetInst().m_lItemInventory = m_lOriginInventoryData;

        SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
    }
}
