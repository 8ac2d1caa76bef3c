/*
 * Runs one exploration run in the play scene: it builds every stage map up front, fills each one
 * with randomly placed boxes, buffs, citizens and monsters, and then drives the player character,
 * the follow camera and the HUD each frame and each physics step. GameStart creates the Stage
 * objects keyed 1..N, and the MapInit coroutine populates them by activating one map at a time.
 * NextMap and PrevMap swap the active map and move the character to the right edge. Update handles
 * pause, shield drain, HP warnings, timers and mission pop-ups, while FixedUpdate moves units;
 * both are gated by m_isUpdate, and the timed gameplay is also gated by m_isStart. At the end of a
 * run, the result, revival and challenge panels read the loot totals and m_fGameTimer gathered
 * during play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Units receive this controller through SetPlayScene when the placement methods create them. It
/// owns the stage dictionary, the loot totals and all HUD references for the run.
/// </summary>
public class PlayScene_Controller : MonoBehaviour
{
    /// <summary>
    /// Master switch for the gameplay work in Update and FixedUpdate. SetUpdate turns it off, and
    /// MoveCameraEndTile turns it back on when its camera pan ends. The UnitUpdate calls at the end
    /// of FixedUpdate still run while it is false.
    /// </summary>
    private bool m_isUpdate;
    
    //메세지 리스트
    private List<MissionStateView> m_pMissionStateList;
    /// <summary>
    /// Mission progress views that found no free label slot. UpdateMissionStateView retries the
    /// oldest one each frame and removes it once it is shown.
    /// </summary>
    private List<MissionStateView> m_pMissionStateRVList;

    //튜토리얼 포커스 대상들
    private List<LobbyScene_Controller.GuideFocus> m_lGuideTransList;

    /// <summary>
    /// Player character, created by RandomSituateMyCharacter inside MapInit. It is null before
    /// then, which is why FixedUpdate checks it before moving or updating it.
    /// </summary>
    [HideInInspector]
    public Character m_pChar;  //캐릭터
    /// <summary>
    /// Companion unit, created only when the character has an equipped item of item type 4. NextMap
    /// and PrevMap move it with the character whenever it is not null.
    /// </summary>
    private Bot m_pBot;

    public GameObject m_pCharRes;
    public GameObject m_pBuffContent;
    public UIGrid m_pBuffGrid;

    /// <summary>
    /// Its m_vOffset is added to the character position whenever the camera snaps to the character
    /// or returns to it.
    /// </summary>
    public FollowCam m_pFollowCamera;
    public Camera m_pMainCamera;
    public Camera m_pUICamera;
    /// <summary>
    /// Carries the DynamicLight2D whose LightRadius is tweened to 3 while a stage is uncleared and
    /// to 6 once it is cleared.
    /// </summary>
    public GameObject m_pSight;
    public GameObject m_pBlackBack;
    /// <summary>
    /// Shows the straight-line distance from the stage start with one decimal place, for example
    /// "12.3 M".
    /// </summary>
    public UILabel m_pNavigatorDistance;    
    /// <summary>
    /// Rotated each physics step to point back toward m_vStartPos.
    /// </summary>
    public GameObject m_pNavigatorStick;
    public JoyStick m_pJoyStick;
    public UISlider m_pHpBar;
    public UISlider m_pShieldBar;
    public UISlider m_pExpBar;

    /// <summary>
    /// Accumulates seconds. When it exceeds the stage's m_fSufferDamageTime, the shield (Rp) takes
    /// pollution damage and the timer resets to 0.
    /// </summary>
    private float m_fShieldTimer;   //페널티 실험용 타이머
    public GameObject m_pResultItemRes;
    public GameObject m_pResultCharacterRes;

    //패널들
    public GameObject m_pInGamePanel;
    public GameObject m_pResultPanel;
    public GameObject m_pChallengePanel;
    public GameObject m_pChallengeStarContent;

    public GameObject m_pMarketPanel;
    public GameObject m_pRewardResultPanel;
    public GameObject m_pTutorialPanel;

    public GameObject m_pUIBlackBack;

    public GameObject m_pRewardBackPanel;
    public GameObject m_pMarketBackPanel;

    /// <summary>
    /// Its child rows form the rolling log that UpdateExploreInfo shifts and ClearExploreInfo
    /// blanks.
    /// </summary>
    public UIGrid m_pMessageGrid;   //0921 로그 그리드

    public Transform m_pBasicPanel;   //기본 인벤토리 상자
    public GameObject m_pMasterKey;
    /// <summary>
    /// Raised by prepare buff 4 and by AddMasterKey, lowered by MinusMasterKey, and shown through
    /// MasterKeyCountUpdate.
    /// </summary>
    private int m_iMasterKeyCount;
    public UI_FeedbackPanel m_pFeedBackPanel;

    /// <summary>
    /// Elapsed run seconds, advanced only while the current stage is uncleared. It feeds the
    /// challenge timer, the BestTime mission, the result time and the challenge star rating.
    /// </summary>
    [HideInInspector]
    public float m_fGameTimer;
    [HideInInspector]
    public float m_fSecondTimer;                           //1초에 한번씩 실행하는 타이머    

    [HideInInspector]
    public int m_iGetBoxCnt;        //열어본 상자 갯수
    [HideInInspector]
    public int m_iRescueCnt;        //구조한 주민 갯수

    /// <summary>
    /// Set to false whenever a stage is entered (GameStart, NextMap, PrevMap). While false, Update
    /// skips the timers, shield drain, warnings and mission checks.
    /// </summary>
    private bool m_isStart;
    /// <summary>
    /// Summed in MapInit from each stage's configured m_iItemBoxCnt.
    /// </summary>
    private int m_iBoxTotalCnt;                             //스테이지의 총 상자 갯수
    /// <summary>
    /// Accumulated by RandomSituateCharacter as the mutation count plus the citizen count for each
    /// stage.
    /// </summary>
    private int m_iRescueTotalCnt;                          //스테이지의 총 구조 시민 갯수
    private Vector3 m_vBlackBackPos;
    private Vector3 m_vSightPos;
    /// <summary>
    /// Set to the current stage's entry point. MoveCharacter measures both the distance and the
    /// compass angle from it.
    /// </summary>
    private Vector2 m_vStartPos;        //시즈 컴퍼스를 위한 시작지점
    /// <summary>
    /// Moved to the character's position each time the character gets at least 1 unit away from it.
    /// Each such move counts one AccDistance step.
    /// </summary>
    private Vector2 m_kLastMovedPos;    //이동거리 NDB 체크용 임시 좌표

    /// <summary>
    /// Keyed by item id, with the collected count as the value. SetItemCntLabel and ShowResultUI
    /// read it.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, int> m_dGetItemList;             //얻은 아이템 <Index, count>
    [HideInInspector]
    public List<CharacterObj> m_lGetCharacterList;          //캐릭터
    [HideInInspector]
    public int m_iGetGold;                                  //획득 골드
    [HideInInspector]
    public int m_iGetRuby;                                  //획득 루비
    [HideInInspector]
    public int m_iGetExp;                                  //획득 경험치
    [HideInInspector]
    public List<int> m_lKillMonsterList;                      //처치한 몬스터

    /// <summary>
    /// Stages keyed from 1 up to the map's stage count, in the order of m_aStageData: key j+1 holds
    /// m_aStageData[j]. NextMap and PrevMap index it directly.
    /// </summary>
    private Dictionary<int, Stage> m_dStageMap;
    /// <summary>
    /// 1-based key into m_dStageMap. m_pNowStage is kept equal to m_dStageMap[m_iNowStage] by
    /// GameStart, NextMap and PrevMap.
    /// </summary>
    private int m_iNowStage;
    private Stage m_pNowStage;

    /// <summary>
    /// Mission list panel, which doubles as the pause screen: StartBtn shows before play and
    /// ResumeBtn while paused.
    /// </summary>
    public Transform m_pMissionList;
    public UITable m_pMissionStateTable;

    //미션 진행도 UI
    MissionStateView m_pDeletingMSView;

    //거리 계산 미션을 위한 임시 변수
    private float m_fDistanceFromStart;

    public Transform m_pMissionCompleteLabel;
    /// <summary>
    /// True while a completion banner sequence runs (2.5 s). Texts queued in m_pMSCompleteLabelList
    /// wait until it clears.
    /// </summary>
    private bool m_bMissionCompAning;
    private List<string> m_pMSCompleteLabelList;

    public UISprite m_pHPEffect;
    /// <summary>
    /// Queue of experience gains. UpdateExpAddEffect takes one entry at a time, and only while
    /// m_bExpAning is false.
    /// </summary>
    private List<int> m_pExpAddList;
    public GameObject m_pLoadingBack;

    public UILabel m_pChallengeTimer;

    /// <summary>
    /// Floating messages currently on screen. ShowUpMessageCheck scans this list so that only one
    /// ItemMax or LockDoor message shows at a time.
    /// </summary>
    [HideInInspector]
    public List<ShowUpMessage> m_lShowUpMessageList;

    /// <summary>
    /// True while an experience bar tween runs. It is cleared in the tween's final callback so the
    /// next queued gain can start.
    /// </summary>
    private bool m_bExpAning;

    /// <summary>
    /// These flags are set when a placement loop gives up after more than 1000 tries. The box flag
    /// is shared by item boxes, buff boxes and the ad box.
    /// </summary>
    private bool m_isBuffBreak;
    private bool m_isBoxBreak;
    private bool m_isMonsterBreak;
    private bool m_isMutationBreak;
    private bool m_isCitizenBreak;

    [HideInInspector]
    public bool m_isGetAdBox;

    private bool m_isClear;
    public PlayScene_WebRequest m_pPlayWebRequest;
    [HideInInspector]
    public bool m_isFixedUpdate = true;
    private List<Buff> m_lBuffList;
    /// <summary>
    /// When true, the dead result screen offers an ad revival instead of the ruby cost.
    /// </summary>
    [HideInInspector]
    public bool m_isAdRevival;
    public GameObject m_pDebuffIcon;

    //튜토리얼 
    public GameObject m_pFirstNavigator;
    public GameObject m_pHpWarning;
    public GameObject m_pStageClearLabel;
    public GameObject m_pStageClearEffect;
    private GameObject m_pJoyStickGuide;
    private List<GameObject> m_lGuideCursor;
    /// <summary>
    /// True when the run starts with zero experience and full HP. Together with the FirstExplore
    /// preference being 0, it enables the first-run cursors, the navigator and the joystick hint.
    /// </summary>
    private bool m_isFirstExplore;
    private bool m_isHpWarning;

    /// <summary>
    /// Edge trigger for the HP warning. It is cleared while HP is under half and set again once HP
    /// recovers, so the warning coroutine starts once per dip.
    /// </summary>
    private bool m_isHpWarningAble;
    private bool m_isRpWarningAble;

    /// <summary>
    /// Ensures the first-run start-tile cursors are created only once per run.
    /// </summary>
    private bool m_isGuideCursor;

    public GameObject m_pStageNum;

    public GameObject m_pTextMesh;

    private Sequence m_pClearLabelSeq;                            //스테이지 클리어 라벨 연출
    private Sequence m_pClearBlackBackOutSeq;                     //스테이지 클리어 시 캐릭터 위치로 이동하며 붉은 배경이 없어짐

    public GameObject m_pInGameItem;
    public GameObject m_pInGameBuff;

    /// <summary>
    /// Set by prepare buff 5. It enables the remaining-monster radar and the arrows managed by
    /// RemainMonsterCheck.
    /// </summary>
    private bool m_isRemainMonsterGuide;
    private List<RemainMonsterArrow> m_lRemainMonsterList;

    public GameObject m_pRemainMonsterArrow;
    public GameObject m_pRemainMonsterArrowGrid;

    public GameObject m_pRemainMonsterRader;
    public GameObject m_pRemainMonsterRaderPoint;

    /// <summary>
    /// Radar sweep angle in degrees, advanced by 1 each frame and wrapped back to 0 after passing
    /// 360.
    /// </summary>
    private float m_fRemainMonsterRaderZRotation = 0;

    public GameObject m_pUIRoot;

    /// <summary>
    /// One generated map of the run together with every object placed on it. GetStartPos and
    /// GetEndPos turn the generator's edge directions into world coordinates.
    /// </summary>
    public class Stage
    {
        public GameObject m_pMap;
        public int m_iId;
        /// <summary>
        /// Set the first time the player leaves the stage through NextMap. After that,
        /// MoveCharacter no longer raises m_fBestDistance.
        /// </summary>
        public bool m_isCheck;
        public bool m_isClear;
        /// <summary>
        /// Farthest straight-line distance from the start reached on this stage. Update sums these
        /// over all stages for the BestDistance mission.
        /// </summary>
        public float m_fBestDistance;
        public ItemObj m_pAdBoxObj;
        public List<Monster> m_pMonsters;
        /// <summary>
        /// Holds both item boxes and buff boxes, because RandomSituateBuffBox appends to this list
        /// too.
        /// </summary>
        public List<BoxObj> m_pItemBoxObjs;
        public List<BuffObj> m_pBuffObjs;
        public List<CharacterObj> m_pCharacterObjs;
        public List<MissileObj> m_pMissileObjs;

        public PlayScene_MapGenerator m_pMapGenerator;

        public Stage()
        {

        }

        /// <summary>
        /// Returns the centre of the cell just outside the edge named by m_eNextEdgePos, halfway
        /// along that edge. For example, with a 10x8 cell map and 1x1 cells, Top gives (5, 8.5),
        /// Bottom (5, -0.5), Left (-0.5, 4) and Right (10.5, 4). Any other value, such as None,
        /// leaves (0, 0).
        /// </summary>
        public void GetEndPos(out float xPos, out float yPos)
        {
            int x = 0;
            int y = 0;

            xPos = 0;
            yPos = 0;

            if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Top)
            {
                // Integer division picks the lower middle column for odd widths; for example, a
                // width of 11 gives column 5.
                x = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                y = m_pMapGenerator.m_iMapHeightSellSize;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Bottom)
            {
                x = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                y = -1;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Left)
            {
                x = -1;
                y = m_pMapGenerator.m_iMapHeightSellSize / 2;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Right)
            {
                x = m_pMapGenerator.m_iMapWidthSellSzie;
                y = m_pMapGenerator.m_iMapHeightSellSize / 2;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
        }

        /// <summary>
        /// Same edge-midpoint calculation as GetEndPos, but driven by m_ePrevEdgePos, the edge the
        /// player enters from. The character spawns here, and the compass origin is taken from
        /// here.
        /// </summary>
        public void GetStartPos(out float xPos, out float yPos)
        {
            int x = 0;
            int y = 0;

            xPos = 0;
            yPos = 0;

            if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Top)
            {
                x = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                y = m_pMapGenerator.m_iMapHeightSellSize;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Bottom)
            {
                x = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                y = -1;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Left)
            {
                x = -1;
                y = m_pMapGenerator.m_iMapHeightSellSize / 2;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Right)
            {
                x = m_pMapGenerator.m_iMapWidthSellSzie;
                y = m_pMapGenerator.m_iMapHeightSellSize / 2;

                xPos = x * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = y * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
        }
    }

    /// <summary>
    /// One row in the on-screen mission progress table. m_fViewTime counts down from 4 seconds and
    /// goes back to 4 whenever the same mission type reports progress again.
    /// </summary>
    public class MissionStateView
    {
        public MissionManager.MissionData m_pMData;
        public float m_fViewTime;
        public bool m_bCompleted;
    }

    //로그 타입 0920
    public enum ShowUpMessageType
    {
        Normal = 0,
        ItemMax,
        LockDoor,
        Avoid,
        Buff
    };

    public class ShowUpMessage
    {
        public string m_str;                    //내용

        public ShowUpMessageType m_eType;       //메세지 타입 
    }

    /// <summary>
    /// Pairs a monster with the UI arrow that points at it while it is 3 or more units from the
    /// camera.
    /// </summary>
    public class RemainMonsterArrow
    {
        public GameObject m_pArrow;
        public Monster m_pMonster;
    }

    /// <summary>
    /// Allocates every collection before Start runs GameStart, because the start-up coroutine and
    /// the UI setters read them. It also arms both warning flags and enables updates.
    /// </summary>
    private void Awake()
    {
        m_dGetItemList = new Dictionary<int, int>();
        m_lGetCharacterList = new List<CharacterObj>();
        m_lBuffList = new List<Buff>();
        m_iGetGold = 0;
        m_iGetExp = 0;

        m_lKillMonsterList = new List<int>();

        m_pMissionStateList = new List<MissionStateView>();
        m_pMissionStateRVList = new List<MissionStateView>();
        m_pExpAddList = new List<int>();
        m_lShowUpMessageList = new List<ShowUpMessage>();
        m_pMSCompleteLabelList = new List<string>();
        m_dStageMap = new Dictionary<int, Stage>();

        m_vBlackBackPos = Vector3.zero;
        m_vSightPos = Vector3.zero;

        m_isGetAdBox = false;
        m_isClear = false;
        m_lGuideCursor = new List<GameObject>();

        //튜토리얼
        m_lGuideTransList = new List<LobbyScene_Controller.GuideFocus>();
        m_isUpdate = true;

        m_isHpWarningAble = true;
        m_isRpWarningAble = true;

        m_lRemainMonsterList = new List<RemainMonsterArrow>();
    }

    /// <summary>
    /// Changes the key count and redraws the key icon. IsMasterKey reports true for any non-zero
    /// count.
    /// </summary>
    public void AddMasterKey()
    {
        m_iMasterKeyCount++;
        MasterKeyCountUpdate();
    }

    public void MinusMasterKey()
    {
        m_iMasterKeyCount--;
        MasterKeyCountUpdate();
    }

    public bool IsMasterKey()
    {
        if(m_iMasterKeyCount != 0)
        {
            return true;
        }

        return false;
    }

    public Dictionary<int, int> GetItemList()
    {
        return m_dGetItemList;
    }

    public bool GetClear()
    {
        return m_isClear;
    }

    public void SetClear(bool clear)
    {
        m_isClear = clear;
    }

    /// <summary>
    /// Adds to the run's ruby total and redraws its label.
    /// </summary>
    public void GetRuby(int ruby)
    {
        m_iGetRuby += ruby;
        SetRubyLabel();
    }

    /// <summary>
    /// Adds to the run's gold, redraws the label and passes the gold amount to the ExploreGetGold
    /// mission for the last quest id.
    /// </summary>
    public void GetGold(int gold)
    {
        m_iGetGold += gold;
        SetGoldLabel();

        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ExploreGetGold, 0, gold, PlayerManager.GetInst().m_iLastQuestId);
    }

    public List<CharacterObj> GetCharacterList()
    {
        return m_lGetCharacterList;
    }

    /// <summary>
    /// Records each monster id once; repeated kills of the same id add nothing.
    /// </summary>
    public void KillMonster(int id)
    {
        if(!m_lKillMonsterList.Contains(id))
            m_lKillMonsterList.Add(id);
    }

    private void Start()
    {
        GameStart();        
    }

    /// <summary>
    /// Toggles pause through the time scale, but only after the run has started. Pausing shows the
    /// mission list with the resume button; resuming hides it. Tweens and WaitForSeconds that use
    /// scaled time freeze while the scale is 0.
    /// </summary>
    public void StopGame()
    {
        if(m_isStart)
        {
            if (Time.timeScale != 0)
            {
                m_pMissionList.gameObject.SetActive(true);
                m_pMissionList.transform.Find("StartBtn").gameObject.SetActive(false);
                m_pMissionList.transform.Find("ResumeBtn").gameObject.SetActive(true);

                Time.timeScale = 0;
            }
            else
            {
                m_pMissionList.gameObject.SetActive(false);
                Time.timeScale = 1;
            }
        }
    }

    public void SetStart(bool start)
    {
        m_isStart = start;
    }

    public bool IsStart()
    {
        return m_isStart;
    }

    /// <summary>
    /// Applies the prepare buffs chosen before the run. Ids 1 to 3 add that buff data to the
    /// character, 4 adds one master key and 5 enables the remaining-monster guide. The key icon is
    /// not redrawn here; InitUI, which MapInit calls right after, refreshes it.
    /// </summary>
    private void PrepareBuffCheck()
    {
        m_isRemainMonsterGuide = false;

        for (int i = 0; i < BuffManager.GetInst().m_lSelectPrepareBuffIds.Count; i++)
        {
            if(BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 1)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(1), 0);
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 2)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(2), 0);
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 3)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(3), 0);
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 4)
            {
                m_iMasterKeyCount++;
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 5)
            {
                m_isRemainMonsterGuide = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the arrow list for the current stage when the guide is on. Old arrows are destroyed
    /// and living monsters are collected. Arrows and the radar appear only when 1 to 5 monsters
    /// remain. With 0 or more than 5, the radar is hidden and the list stays empty, so
    /// RemainMonsterArrowUpdate does nothing. It runs on every stage change and when the mission
    /// list closes.
    /// </summary>
    public void RemainMonsterCheck()
    {
        if(m_isRemainMonsterGuide)
        {
            for (int i = 0; i < m_lRemainMonsterList.Count; i++)
            {
                m_lRemainMonsterList[i].m_pArrow.SetActive(false);
                Destroy(m_lRemainMonsterList[i].m_pArrow.gameObject);
            }

            m_lRemainMonsterList.Clear();

            List<Monster> lMonsterList = new List<Monster>();

            for (int i = 0; i < GetNowStage().m_pMonsters.Count; i++)
            {
                if (GetNowStage().m_pMonsters[i].GetUnitState() != UnitBase.UnitState.Dead)
                {
                    lMonsterList.Add(GetNowStage().m_pMonsters[i]);
                }
            }

            bool isSetMonster = false;

            if (lMonsterList.Count > 0 && lMonsterList.Count <= 5)
            {
                isSetMonster = true;

                for (int i = 0; i < lMonsterList.Count; i++)
                {
                    RemainMonsterArrow pRMA = new RemainMonsterArrow();
                    pRMA.m_pMonster = lMonsterList[i];
                    // Arrows are created hidden at depth 10. RemainMonsterArrowUpdate shows each
                    // one once its monster is far enough away.
                    pRMA.m_pArrow = Instantiate(m_pRemainMonsterArrow, m_pRemainMonsterArrowGrid.transform);
                    pRMA.m_pArrow.GetComponent<UISprite>().depth = 10;
                    pRMA.m_pArrow.SetActive(false);

                    m_lRemainMonsterList.Add(pRMA);
                }
            }

            if(isSetMonster)
            {
                // Seeds the sweep angle from the radar point's current rotation before the radar
                // is shown.
                m_fRemainMonsterRaderZRotation = m_pRemainMonsterRaderPoint.transform.localRotation.z;
                m_pRemainMonsterRader.SetActive(true);
                RemainMonsterArrowUpdate();
            }
            else
            {
                m_pRemainMonsterRader.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spins the radar point one degree per frame while the radar is visible, so the sweep speed
    /// follows the frame rate.
    /// </summary>
    private void RemainMonsterRaderUpdate()
    {
        if(m_pRemainMonsterRader.activeSelf)
        {   
            m_pRemainMonsterRaderPoint.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_fRemainMonsterRaderZRotation);
            m_fRemainMonsterRaderZRotation++;

            if (m_fRemainMonsterRaderZRotation > 360f)
            {
                m_fRemainMonsterRaderZRotation = 0f;
            }
        }
    }

    /// <summary>
    /// For each tracked monster, measures from the camera's xy position to the monster position
    /// plus its target collider offset. At 3 units or more, the arrow sits 1.4 world units from the
    /// camera toward the monster. That point is mapped through the main camera's viewport into UI
    /// camera space and divided by the UI root scale to get a local position. The arrow is then
    /// rotated to the signed angle from +x; a monster straight above gives 90 degrees. Nearer
    /// monsters hide their arrow.
    /// </summary>
    private void RemainMonsterArrowUpdate()
    {
        for (int i = 0; i < m_lRemainMonsterList.Count; i++)
        {
            Monster pCurMonster = m_lRemainMonsterList[i].m_pMonster;
            GameObject pArrowObj = m_lRemainMonsterList[i].m_pArrow;

            Vector2 vMonsterTargetPos = (Vector2)pCurMonster.transform.position + pCurMonster.m_pTargetCollider.offset;
            float fDistance = Vector2.Distance((Vector2)m_pMainCamera.transform.position, vMonsterTargetPos);

            if(fDistance >= 3)
            {
                Vector2 vDir = (vMonsterTargetPos - (Vector2)m_pMainCamera.transform.position).normalized;
                Vector2 vPos = (Vector2)m_pMainCamera.transform.position + vDir * 1.4f;
                vPos = m_pMainCamera.WorldToViewportPoint(vPos);
                vPos = m_pUICamera.ViewportToWorldPoint(vPos);
                vPos /= m_pUIRoot.transform.localScale.x;

                pArrowObj.transform.localPosition = vPos;
                pArrowObj.transform.rotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, vDir));
                pArrowObj.SetActive(true);
            }
            else
            {
                pArrowObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Asks each missile stored on the given stage to destroy itself.
    /// </summary>
    public void AllMissileDestory(Stage stage)
    {
        for (int i = 0; i < stage.m_pMissileObjs.Count; i++)
        {
            stage.m_pMissileObjs[i].MissileDestory();
        }
    }

    /// <summary>
    /// The key icon is visible for one key or more and hidden at zero or below.
    /// </summary>
    private void MasterKeyCountUpdate()
    {
        if(m_iMasterKeyCount >= 1)
        {
            m_pMasterKey.gameObject.SetActive(true);
        }
        else
        {
            m_pMasterKey.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The label is the localised map name followed by "[current - total]"; for example, the second
    /// of five stages reads "[2 - 5]".
    /// </summary>
    private void StageNumUpdate()
    {
        m_pStageNum.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_" + MapManager.GetInst().GetNowSelectMap().m_iId) + " [" + m_iNowStage + " - " + m_dStageMap.Count + "]";
    }

    /// <summary>
    /// Walks every stage of the selected map and gathers distinct ids from column 0 of its
    /// buff-box, item-box and monster-item rate tables. When the boss rate is non-zero, it also
    /// gathers ids from the map's first and second clear tables. GetLength(0) is the row count of
    /// each two-dimensional table.
    /// </summary>
    private void ResourcesLoad()
    {
        List<int> lItemList = new List<int>();
        List<int> lEffectList = new List<int>();

        MapManager.MapData pMap = MapManager.GetInst().GetNowSelectMap();

        for (int j = 0; j < pMap.m_aStageData.Length; j++)
        {
            for (int k = 0; k < StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aBoxBuffSetRate.GetLength(0); k++)
            {
                int id = StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aBoxBuffSetRate[k, 0];

                if (!lEffectList.Contains(id))
                {
                    lEffectList.Add(id);
                }
            }

            for (int k = 0; k < StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aBoxItemSetRate.GetLength(0); k++)
            {
                int id = StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aBoxItemSetRate[k, 0];

                if (!lItemList.Contains(id))
                {
                    lItemList.Add(id);
                }
            }

            for (int k = 0; k < StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aMonsterItemSetRate.GetLength(0); k++)
            {
                int id = StageManager.GetInst().GetStageById(pMap.m_aStageData[j]).m_aMonsterItemSetRate[k, 0];

                if (!lItemList.Contains(id))
                {
                    lItemList.Add(id);
                }
            }

            if (pMap.m_iBossRate != 0)
            {
                for (int k = 0; k < pMap.m_aFirstClearItemSetRate.GetLength(0); k++)
                {
                    int id = pMap.m_aFirstClearItemSetRate[k, 0];

                    if (!lItemList.Contains(id))
                    {
                        lItemList.Add(id);
                    }
                }

                for (int k = 0; k < pMap.m_aSecondClearItemSetRate.GetLength(0); k++)
                {
                    int id = pMap.m_aSecondClearItemSetRate[k, 0];

                    if (!lItemList.Contains(id))
                    {
                        lItemList.Add(id);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Builds the run. It resets the counters and sets the challenge timer's visibility. For each
    /// stage id of the selected map, it instantiates the theme's map prefab at z 10 and links its
    /// entry edge to the previous stage's exit edge. Stages are keyed 1..N, the first stage is made
    /// current, and MapInit then runs as a coroutine to populate them.
    /// </summary>
    void GameStart()
    {
        ResourcesLoad();
        m_fGameTimer = 0;
        m_iGetBoxCnt = 0;
        m_iRescueCnt = 0;
        SetStart(false);

        if (PlayerManager.GetInst().m_isChallengeExplore)
        {
            m_pChallengeTimer.gameObject.SetActive(true);
        }   
        else
        {
            m_pChallengeTimer.gameObject.SetActive(false);
        }

        ChallengeTimerUpdate();
        MasterKeyCountUpdate();

        for (int j = 0; j < MapManager.GetInst().GetNowSelectMap().m_aStageData.Length; j++)
        {
            // Only the first theme whose id matches creates a stage for this index; the break at
            // the end of the block stops the search.
            for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
            {
                if(MapManager.GetInst().GetNowSelectMap().m_iThemaId == MapManager.GetInst().m_lThemaDataList[i].m_iId)
                {
                    Stage pStage = new Stage();
                    Object mapRes = ResourcesManager.GetInst().GetMapResources(MapManager.GetInst().m_lThemaDataList[i].m_strName);

                    pStage.m_pMap = Instantiate(mapRes, new Vector3(0, 0, 10), Quaternion.identity) as GameObject;
                    pStage.m_pAdBoxObj = null;
                    pStage.m_pItemBoxObjs = new List<BoxObj>();
                    pStage.m_pBuffObjs = new List<BuffObj>();
                    pStage.m_pMonsters = new List<Monster>();
                    pStage.m_pCharacterObjs = new List<CharacterObj>();
                    pStage.m_pMissileObjs = new List<MissileObj>();

                    pStage.m_pMapGenerator = pStage.m_pMap.GetComponent<PlayScene_MapGenerator>();               
                    PlayScene_MapGenerator.Direction prevDir;

                    // j+1 == 1 is the first stage, which gets a random entry edge. Random.Range
                    // with int bounds excludes the maximum, so the +1 makes Right selectable.
                    if (j+1 == 1)
                    {
                        prevDir = (PlayScene_MapGenerator.Direction)Random.Range((int)PlayScene_MapGenerator.Direction.Top, (int)PlayScene_MapGenerator.Direction.Right+1);
                    }
                    else
                    {
                        // m_dStageMap[j] is the previous stage, because this one will be stored at
                        // j+1. Entering from the side opposite its exit keeps consecutive maps
                        // joined; for example, a previous exit on Top gives this stage an entry on
                        // Bottom.
                        if(m_dStageMap[j].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Top)
                        {
                            prevDir = PlayScene_MapGenerator.Direction.Bottom;
                        }
                        else if (m_dStageMap[j].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Bottom)
                        {
                            prevDir = PlayScene_MapGenerator.Direction.Top;
                        }
                        else if (m_dStageMap[j].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Left)
                        {
                            prevDir = PlayScene_MapGenerator.Direction.Right;
                        }
                        else
                        {
                            prevDir = PlayScene_MapGenerator.Direction.Left;
                        }
                    }

                    // Stays None while the tutorial is enabled, so tutorial stages get no exit
                    // direction. Otherwise a random edge is drawn repeatedly until it differs from
                    // the entry edge.
                    PlayScene_MapGenerator.Direction nextDir = PlayScene_MapGenerator.Direction.None;

                    bool playTutorial = true;
                    if (TutorialManager.Instance.isEnable)
                    {
                        playTutorial = false;
                    }

                    if (playTutorial)
                    {
                        while (true)
                        {
                            nextDir = (PlayScene_MapGenerator.Direction)Random.Range((int)PlayScene_MapGenerator.Direction.Top, (int)PlayScene_MapGenerator.Direction.Right + 1);

                            if (prevDir != nextDir) break;
                        }
                    }

                    pStage.m_pMapGenerator.m_ePrevEdgePos = prevDir;
                    pStage.m_pMapGenerator.m_eNextEdgePos = nextDir;

                    pStage.m_isClear = false;
                    pStage.m_isCheck = false;
                    pStage.m_fBestDistance = 0;
                    pStage.m_iId = MapManager.GetInst().GetNowSelectMap().m_aStageData[j];

                    // The generator is initialised only after both edges are set, with the stage
                    // data and the 1-based stage number.
                    pStage.m_pMapGenerator.Init(StageManager.GetInst().GetStageById(pStage.m_iId), j+1);
                    m_dStageMap.Add(j+1, pStage);                    
                    break;
                }
            }
        }
        // Clears the resource manager's map caches once every stage has been instantiated.
        ResourcesManager.GetInst().GetMapMap().Clear();
        ResourcesManager.GetInst().GetMapPieceMap().Clear();

        m_iNowStage = 1;
        m_pNowStage = m_dStageMap[m_iNowStage];

        // Population is deferred to a coroutine that first waits for the end of the frame.
        StartCoroutine(MapInit());

        SoundManager.Instance.Play("explore", 0, true);
    }
    /// <summary>
    /// Populates all stages. It hides every map and decides which stage gets the ad box. It then
    /// activates each map in turn while placing buffs, boxes, monsters, citizens and, on the last
    /// stage, possibly the boss, so the physics overlap checks only see that map's colliders.
    /// Afterwards it preloads the missile and explosion resources used by firing monsters and the
    /// bot, shows only the current stage, spawns the player and sets up the HUD and the first-run
    /// guides.
    /// </summary>
    IEnumerator MapInit()
    {
        yield return new WaitForEndOfFrame();

        foreach (KeyValuePair<int, Stage> items in m_dStageMap)
        {
            items.Value.m_pMap.SetActive(false);
        }

        // Counts monsters with m_isPollutionMove across all stages; the liquid pool is later sized
        // from this count.
        int pollutionMonsterCnt = 0;

        List<string> lMissileList = new List<string>();
        List<string> lExplosionList = new List<string>();

        ObjPoolManager.GetInst().UnLoadObj();

        //홍보 박스 결정
        int adBoxStage = 0;

        List<int> adBoxAbleStage = new List<int>();
        // The ad box appears when a roll in [1, 100) is at or below m_iAdBoxRate; for example, a
        // rate of 30 succeeds on rolls up to 30. It can land on any stage from 2 to the last,
        // never the first, and adBoxStage stays 0 when the roll fails.
        if(MapManager.GetInst().GetNowSelectMap().m_iAdBoxRate >= Random.Range(1f,100f))
        {
            for (int i = 2; i <= m_dStageMap.Count; i++)
            {
                adBoxAbleStage.Add(i);
            }
        }

        if (adBoxAbleStage.Count != 0)
        {
            adBoxStage = adBoxAbleStage[Random.Range(0, adBoxAbleStage.Count)];
        }

        foreach (KeyValuePair<int, Stage> items in m_dStageMap)
        {
            // Activating the map makes its colliders visible to the Physics2D overlap queries that
            // the placement routines use.
            items.Value.m_pMap.SetActive(true);

            //버프
            RandomSituateBuff(items.Value, StageManager.GetInst().GetStageById(items.Value.m_iId));

            ////아템 랜덤 배치
            RandomSituateItemBox(items.Value, StageManager.GetInst().GetStageById(items.Value.m_iId));

            //버프박스 랜덤 배치
            RandomSituateBuffBox(items.Value, StageManager.GetInst().GetStageById(items.Value.m_iId));

            //홍보 박스 랜덤 배치
            if (adBoxStage == items.Key)
            {
                RandomSituateAdBox(items.Value);
            }

            ////몬스터 랜덤 배치
            RandomSituateMonster(items.Value, StageManager.GetInst().GetStageById(items.Value.m_iId));

            ////주민 랜덤 배치
            RandomSituateCharacter(items.Value, StageManager.GetInst().GetStageById(items.Value.m_iId));

            //보스 배치
            if (items.Key == m_dStageMap.Count)
            {
                if (MapManager.GetInst().GetNowSelectMap().m_iBossRate >= Random.Range(1f, 100f))
                {
                    RandomSituateBossMonster(items.Value, MapManager.GetInst().GetNowSelectMap().m_iBossId);
                }
            }

            // Adds the configured box quantity rather than the number actually placed, since a
            // placement can give up after 1000 tries.
            m_iBoxTotalCnt += StageManager.GetInst().GetStageById(items.Value.m_iId).m_iItemBoxCnt;

            for (int i = 0; i < items.Value.m_pMonsters.Count; i++)
            {
                if(items.Value.m_pMonsters[i].m_isPollutionMove)
                {
                    pollutionMonsterCnt += 1;
                }

                // A monster whose standby action or post-detection action is any of the six fire
                // actions needs its long-attack missile and that missile's explosion preloaded.
                // The name lists keep each resource only once.
                if (items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.RandomFire || items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.TargetFire
                    || items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.LeftFire || items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.RightFire
                    || items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.BottomFire || items.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.TopFire
                    || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.RandomFire || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.TargetFire
                    || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.LeftFire || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.RightFire
                    || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.BottomFire || items.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.TopFire)
                {

                    int id = MonsterManager.GetInst().GetMonsterData(items.Value.m_pMonsters[i].GetId()).m_iLongAttackMissileId;

                    if (!lMissileList.Contains(MissileManager.GetInst().GetMissileData(id).m_strResName))
                    {
                        lMissileList.Add(MissileManager.GetInst().GetMissileData(id).m_strResName);
                    }

                    if (!lExplosionList.Contains(MissileManager.GetInst().GetMissileData(id).m_iExplosionId.ToString()))
                    {
                        lExplosionList.Add(MissileManager.GetInst().GetMissileData(id).m_iExplosionId.ToString());
                    }
                }
            }

            // Deactivated again so the next map's placement checks do not see this map's objects.
            items.Value.m_pMap.SetActive(false);
            //복제한 맵 비활성화
        }  

        ResourcesManager.GetInst().GetBoxMap().Clear();
        ResourcesManager.GetInst().GetMonsterMap().Clear();
        ResourcesManager.GetInst().GetCharacterMap().Clear();
        ResourcesManager.GetInst().GetEtcResources("LevelUpEft");

        // Sizes the pollution liquid pool at ten per pollution-moving monster; for example, 3 such
        // monsters give 30.
        ObjPoolManager.GetInst().LoadPollutionLiquidPool(pollutionMonsterCnt * 10);

        //봇을 낄 경우 사용 리스트 추가
        if (PlayerManager.GetInst().m_pSelectCharacter.GetEquipItemData(4) != null)
        {
            int missileId = ItemManager.GetInst().GetBotItemDataByItemId(PlayerManager.GetInst().m_pSelectCharacter.GetEquipItemData(4).m_iId).m_iMissileId;
            
            if (!lMissileList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_strResName))
            {
                lMissileList.Add(MissileManager.GetInst().GetMissileData(missileId).m_strResName);
            }

            if (!lExplosionList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString()))
            {
                lExplosionList.Add(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString());
            }
        }

        for (int i = 0; i < lMissileList.Count; i++)
        {
            ResourcesManager.GetInst().GetMissileResources(lMissileList[i]);
        }

        for (int i = 0; i < lExplosionList.Count; i++)
        {
            ResourcesManager.GetInst().GetExplosionResources(lExplosionList[i]);
        }


        // Only the current stage stays active; the others are shown later by NextMap or PrevMap.
        foreach (KeyValuePair<int, Stage> items in m_dStageMap)
        {            
            if (items.Key == m_iNowStage)
            {
                items.Value.m_pMap.SetActive(true);
            }
            else
            {
                items.Value.m_pMap.SetActive(false);
            }
        }

        // The character must exist before PrepareBuffCheck adds buffs to it and before the camera
        // can follow it.
        RandomSituateMyCharacter(m_pNowStage);
        PrepareBuffCheck();
        m_pFollowCamera.SetTarget(m_pChar.transform);

        // First-run test: zero experience and HP equal to the computed maximum.
        m_isFirstExplore = m_pChar.m_pCharacterOwn.GetExp() == 0 && m_pChar.m_pCharacterOwn.m_iHp == CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn);
        InitUI();

        if (TutorialManager.Instance.isEnable)
        {
            m_pTutorialPanel.SetActive(true);
            TutorialManager.Instance.NextStep();
        }
        else
        {
            // On a first exploration outside the tutorial, every item box (buff boxes included,
            // since they share m_pItemBoxObjs) and every citizen gets a bobbing cursor 0.8 above
            // it, tweened up by 0.2. The cursors are kept so that Update can hide them later.
            if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
            {
                foreach (KeyValuePair<int, Stage> stageItems in m_dStageMap)
                {
                    for (int j = 0; j < stageItems.Value.m_pItemBoxObjs.Count; j++)
                    {
                        GameObject pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
                        pCursor.transform.parent = stageItems.Value.m_pItemBoxObjs[j].transform;
                        pCursor.transform.localPosition = new Vector3(0.0f, 0.8f, -0.7f);
                        pCursor.layer = stageItems.Value.m_pItemBoxObjs[j].gameObject.layer;
                        pCursor.GetComponent<TweenPosition>().from = pCursor.transform.localPosition;
                        Vector3 vTarget = pCursor.transform.localPosition;
                        vTarget.y += 0.2f;
                        pCursor.GetComponent<TweenPosition>().to = vTarget;
                        m_lGuideCursor.Add(pCursor);
                    }

                    for (int j = 0; j < stageItems.Value.m_pCharacterObjs.Count; j++)
                    {
                        GameObject pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
                        pCursor.transform.parent = stageItems.Value.m_pCharacterObjs[j].transform;
                        pCursor.transform.localPosition = new Vector3(0.0f, 0.8f, -0.7f);
                        pCursor.layer = stageItems.Value.m_pCharacterObjs[j].gameObject.layer;
                        pCursor.GetComponent<TweenPosition>().from = pCursor.transform.localPosition;
                        Vector3 vTarget = pCursor.transform.localPosition;
                        vTarget.y += 0.2f;
                        pCursor.GetComponent<TweenPosition>().to = vTarget;
                        m_lGuideCursor.Add(pCursor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the joystick hint for 2 seconds of scaled time and then hides it.
    /// </summary>
    IEnumerator FirstJoyStickGuide()
    {
        m_pJoyStickGuide.SetActive(true);
        yield return new WaitForSeconds(2f);
        m_pJoyStickGuide.SetActive(false);
    }

    /// <summary>
    /// Lays out the in-game HUD for one of two sides, chosen by the InGameUI preference. The
    /// default value 1 puts the info panel at x -230; any other value mirrors it to x 230 and flips
    /// the background. It also picks the matching joystick hint, then refreshes every bar and
    /// label.
    /// </summary>
    private void InitUI()
    {
        //첫 조이스틱 가이드 활성화
        m_pJoyStick.transform.Find("JoyStick/RightMove").gameObject.SetActive(false);
        m_pJoyStick.transform.Find("JoyStick/LeftMove").gameObject.SetActive(false);
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pJoyStickGuide = m_pJoyStick.transform.Find("JoyStick/RightMove").gameObject;

            m_pInGamePanel.transform.Find("ExploreInfo").localPosition = new Vector3(-230f, 0f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/InfoGrid").localPosition = new Vector3(-110f, -530f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").localPosition = new Vector3(60f, -420f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").localPosition = new Vector3(-45f, -420f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster").localPosition = new Vector3(-110f, -230f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").localPosition = new Vector3(55f, -2f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowGold").localPosition = new Vector3(-110f, -280f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").localPosition = new Vector3(55f, -2f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby").localPosition = new Vector3(-110f, -330f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").localPosition = new Vector3(55f, -2f, 0f);

            m_pInGamePanel.transform.Find("StageNum").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("StageNum").localPosition = new Vector3(350f, -615f, 0f);
        }
        else
        {
            m_pJoyStickGuide = m_pJoyStick.transform.Find("JoyStick/LeftMove").gameObject;

            m_pInGamePanel.transform.Find("ExploreInfo").localPosition = new Vector3(230f, 0f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/BackGround").Rotate(new Vector3(0f, 180f, 0f));

            m_pInGamePanel.transform.Find("ExploreInfo/InfoGrid").localPosition = new Vector3(-75f, -530f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").localPosition = new Vector3(-55f, -420f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").localPosition = new Vector3(45f, -420f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster").localPosition = new Vector3(80f, -230f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").localPosition = new Vector3(-5f, -2f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowGold").localPosition = new Vector3(80f, -280f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").localPosition = new Vector3(-5f, -2f, 0f);

            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby").localPosition = new Vector3(80f, -330f, 0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").localPosition = new Vector3(-5f, -2f, 0f);

            m_pInGamePanel.transform.Find("StageNum").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("StageNum").localPosition = new Vector3(-350f, -615f, 0f);
        }
        
        // The hint starts hidden; FirstJoyStickGuide shows it briefly later.
        m_pJoyStickGuide.SetActive(false);

        // These refreshes read m_pChar and m_pNowStage, so InitUI must run after the character is
        // spawned and the current stage is set.
        SetHpBar();
        SetShieldBar();
        UpdateCurrentExpBar();
        SetMissionList();
        SetPollutionLabel();
        SetGoldLabel();
        SetRubyLabel();
        SetMonsterLabel();
        SetItemCntLabel();
        ClearExploreInfo();
        MasterKeyCountUpdate();
        StageNumUpdate();

        m_pFirstNavigator.SetActive(false);
        m_pHpWarning.SetActive(false);
    }

    //시민 레벨 & EXP바 UI 업데이트
    private void UpdateCurrentExpBar()
    {
        // Computes progress inside the current level. Level L spans from the previous level's
        // m_iNextExp (0 when no lower-level data exists) to level L's m_iNextExp. With thresholds
        // 100 and 250 and 160 experience, the bar is (160-100)/(250-100) = 0.4 and the label reads
        // "60 / 150".
        int iLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());

        int iPrevExp = CharacterManager.GetInst().GetCitizenLevelData(iLevel - 1) == null ? 0 : 
            CharacterManager.GetInst().GetCitizenLevelData(iLevel - 1).m_iNextExp;

        float fExp = (float)(m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) / 
                     (float)(CharacterManager.GetInst().GetCitizenLevelData(iLevel).m_iNextExp - iPrevExp);

        // At maximum level, both the level label and the experience label show MAX instead of
        // numbers.
        if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
        {
            m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text = "MAX";
            m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text = "MAX";
        }
        else
        {
            m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text = iLevel.ToString();
            m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text = (m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) + " / " + (CharacterManager.GetInst().GetCitizenLevelData(iLevel).m_iNextExp - iPrevExp);
        }
        m_pExpBar.value = fExp;
    }
    //경험치 UI 업데이트
    private void UpdateExpAddEffect()
    {
        // Animates one queued experience gain at a time. The gain is written to the character's
        // stored experience immediately, and the bar then tweens toward the new fraction of the
        // old level, capped at 1.
        if (m_pExpAddList.Count > 0 && !m_bExpAning)
        {
            int iAddExp = m_pExpAddList[0];
            m_pExpAddList.RemoveAt(0);

            m_bExpAning = true;

            int iOldLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());

            m_pChar.m_pCharacterOwn.SetExp(m_pChar.m_pCharacterOwn.GetExp() + iAddExp);

            int iCurLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());

            // At maximum level, experience is pinned to that level's threshold so it cannot grow
            // past it.
            if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
            {
                m_pChar.m_pCharacterOwn.SetExp(CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp);
            }

            // The fraction is measured within the old level, so a level-up tween fills the bar to
            // the end before it restarts.
            int iPrevExp = CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1) == null ? 0 :
                CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1).m_iNextExp;

            float fTargetExp = (float)(m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) /
                (float)(CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp - iPrevExp);

            fTargetExp = Mathf.Min(1f, fTargetExp);

            Sequence pSeq = DOTween.Sequence();
            // A level-up shortens the first tween to 0.15 s because a second 0.15 s tween follows
            // for the new level.
            float totalDur = (iCurLevel > iOldLevel) ? 0.15f : 0.3f;
            pSeq.Append(DOTween.To(() => m_pExpBar.value, x => m_pExpBar.value = x, fTargetExp, totalDur).SetEase(Ease.OutQuad));
            // Runs after the bar tween. On reaching maximum level or gaining a level, HP and Rp
            // are refilled to the new maximums, the bars are redrawn, the level-up effect plays,
            // and both the level-up mission and the level-up desire condition go up by one.
            pSeq.AppendCallback(() =>
            {
                if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
                {
                    m_pChar.SetMaxHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetMaxRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));

                    SetHpBar();
                    SetShieldBar();

                    LevelUpEffect();

                    //레벨 상승 업적 갱신 (누적 미션)
                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalCitizenLvUp, 0, 1, 0);
                    m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);

                }
                else if (iCurLevel > iOldLevel)
                {
                    // For a level-up, the bar restarts at 0 and fills to the part earned beyond
                    // the old level's threshold. For example, with an old threshold of 250, a
                    // new-level threshold of 450 and 300 experience, the bar goes to
                    // (300-250)/(450-250) = 0.25.
                    iPrevExp = CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1) == null ? 0 :
                    CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1).m_iNextExp;

                    m_pExpBar.value = 0f;

                    float fRestTargetExp = (float)(m_pChar.m_pCharacterOwn.GetExp() - CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp) /
                        (float)(CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp);

                    DOTween.To(() => m_pExpBar.value, x => m_pExpBar.value = x, fRestTargetExp, 0.15f).SetEase(Ease.OutQuad);

                    SoundManager.Instance.PlayShot("uw_snd_levelup");
                    m_pChar.SetMaxHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetMaxRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));

                    SetHpBar();
                    SetShieldBar();

                    LevelUpEffect();
                    //레벨 상승 업적 갱신 (누적 미션)
                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalCitizenLvUp, 0, 1, 0);
                    m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);
                }

                // Labels are set from the new level. iPrevExp was recomputed for that level only
                // in the level-up branch.
                if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
                {
                    m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text = "MAX";
                    m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text = "MAX";
                }
                else
                {
                    m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text = iCurLevel.ToString();
                    m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text = (m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) + " / " + (CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - iPrevExp);
                }

                // Clearing the flag lets the next queued gain start on a later frame.
                m_bExpAning = false;

                pSeq.Kill(false);
            });

            pSeq.Play();
        }
    }

    /// <summary>
    /// Ignores gains once the character is at maximum level. Otherwise it floats a yellow "EXP +n"
    /// above the character, adds the gain to the run's experience total and queues it for the bar
    /// animation.
    /// </summary>
    public void AddExpBar(int iAddExp)
    {
        if (!CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
        {
            ShowUpMessage pMessage = new ShowUpMessage();

            pMessage.m_str = "EXP +" + iAddExp;
            pMessage.m_eType = ShowUpMessageType.Normal;

            ShowUpStringEffect(m_pChar.transform, new Vector2(0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), pMessage,
                                new Color(1.0f, 0.929f, 0.0f, 1.0f),
                                new Color(0.157f, 0.157f, 0.0f, 1.0f));

            m_iGetExp += iAddExp;
            m_pExpAddList.Add(iAddExp);
        }
    }

    /// <summary>
    /// ItemMax and LockDoor messages pass only when no message of the same type is on screen; every
    /// other type always passes.
    /// </summary>
    private bool ShowUpMessageCheck(ShowUpMessageType type)
    {
        bool isShowUp = true;

        if(type == ShowUpMessageType.ItemMax || type == ShowUpMessageType.LockDoor)
        {
            for (int i = 0; i < m_lShowUpMessageList.Count; i++)
            {
                if(m_lShowUpMessageList[i].m_eType == type)
                {
                    isShowUp = false;
                    break;
                }
            }
        }

        return isShowUp;
    }

    /// <summary>
    /// Spawns a floating text mesh as a child of trans, on its layer, which drifts 0.5 units along
    /// one of four slots over 1 s, fades over 0.5 s and is then destroyed. The message stays in
    /// m_lShowUpMessageList until then. The chosen slot is stored on the Character or Monster so
    /// the next message on that unit takes a different one.
    /// </summary>
    public void ShowUpStringEffect(Transform trans, Vector2 localPos, Vector3 localScale, ShowUpMessage message, Color textColor, Color outlineColor)
    {
        if (ShowUpMessageCheck(message.m_eType))
        {
            m_lShowUpMessageList.Add(message);
            GameObject pShowUpMessage = Instantiate(m_pTextMesh); 
            int prevIndex = 0;
            if(trans.gameObject.GetComponent<Character>() != null)
            {
                prevIndex = trans.gameObject.GetComponent<Character>().m_iNowShowUpMessageIndex;
            }
            else if (trans.gameObject.GetComponent<Monster>() != null)
            {
                prevIndex = trans.gameObject.GetComponent<Monster>().m_iNowShowUpMessageIndex;
            }

            // The candidate slots are 1 to 4 minus the last one used; for example, a previous slot
            // of 2 leaves 1, 3 and 4. A transform with neither component keeps 0, so all four stay
            // available.
            List<int> lTmp = new List<int>();

            lTmp.Add(1);
            lTmp.Add(2);
            lTmp.Add(3);
            lTmp.Add(4);

            for (int i = 0; i < lTmp.Count; i++)
            {
                if(lTmp[i] == prevIndex)
                {
                    lTmp.RemoveAt(i);
                    break;
                }
            }

            pShowUpMessage.transform.localScale = localScale;
            pShowUpMessage.transform.parent = trans;
            pShowUpMessage.transform.localPosition = localPos;
            pShowUpMessage.layer = trans.gameObject.layer;
            pShowUpMessage.GetComponent<TextMesh>().text = message.m_str;
            pShowUpMessage.GetComponent<TextMeshOutLine>().Init();
            pShowUpMessage.GetComponent<TextMeshOutLine>().SetTextColor(textColor);
            pShowUpMessage.GetComponent<TextMeshOutLine>().SetOutLineColor(outlineColor);

            for (int i = 0; i < pShowUpMessage.transform.childCount; i++)
            {
                pShowUpMessage.transform.GetChild(i).gameObject.layer = trans.gameObject.layer;
            }

            Sequence pSeq = DOTween.Sequence();

            prevIndex = lTmp[Random.Range(0, lTmp.Count)];

            if (trans.gameObject.GetComponent<Character>() != null)
            {
                trans.gameObject.GetComponent<Character>().m_iNowShowUpMessageIndex = prevIndex;
            }
            else if (trans.gameObject.GetComponent<Monster>() != null)
            {
                trans.gameObject.GetComponent<Monster>().m_iNowShowUpMessageIndex = prevIndex;
            }

            Vector3 vTarget = Vector3.zero;
            // The slots rotate the up vector by -60, -20, 20 or 60 degrees about z, so slots 1 and
            // 2 lean right and slots 3 and 4 lean left.
            if(prevIndex == 1)
            {
                vTarget = pShowUpMessage.transform.localPosition + Quaternion.Euler(0f, 0f, -60f) * Vector2.up * 0.5f;
            }
            else if(prevIndex == 2)
            {
                vTarget = pShowUpMessage.transform.localPosition + Quaternion.Euler(0f, 0f, -20f) * Vector2.up * 0.5f;
            }
            else if(prevIndex == 3)
            {
                vTarget = pShowUpMessage.transform.localPosition + Quaternion.Euler(0f, 0f, 20f) * Vector2.up * 0.5f;
            }
            else if(prevIndex == 4)
            {
                vTarget = pShowUpMessage.transform.localPosition + Quaternion.Euler(0f, 0f, 60f) * Vector2.up * 0.5f;
            }

            vTarget.z = 0.1f;

            pSeq.Append(pShowUpMessage.transform.DOLocalMove(vTarget, 1f).SetEase(Ease.OutQuad));

            float alpha = 1.0f;

            Color messageColor = pShowUpMessage.GetComponent<TextMeshOutLine>().GetTextColor();
            Color outTextColor = pShowUpMessage.GetComponent<TextMeshOutLine>().GetOutTextColor();

            // Alpha fades linearly from 1 to 0 over 0.5 s and is applied to both the text colour
            // and the outline colour captured after Init.
            pSeq.Append(DOTween.To(() => alpha,
                                   x => { alpha = x;
                                         messageColor.a = alpha;
                                         outTextColor.a = alpha;
                                         pShowUpMessage.GetComponent<TextMeshOutLine>().SetTextColor(messageColor);
                                         pShowUpMessage.GetComponent<TextMeshOutLine>().SetOutLineColor(outTextColor);
                                   }, 0f, 0.5f).SetEase(Ease.Linear));

            // The final callback destroys the text and frees its message type for
            // ShowUpMessageCheck.
            pSeq.AppendCallback(() =>
            {
                Destroy(pShowUpMessage);
                m_lShowUpMessageList.Remove(message);

                pSeq.Kill(false);
            });

            pSeq.Play();
        }
    }

    /// <summary>
    /// Reports the new level to analytics and punches the level label from double size back to
    /// normal over 0.5 s. It also spawns a level-up effect on the character that sways sideways,
    /// rises to y 1.5 over 2 s, shrinks away over 0.5 s and is then destroyed.
    /// </summary>
    private void LevelUpEffect()
    {
        int iLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());
        AnalyticsManager.GetInst().RetentionCitizenLevelUp("Explore", iLevel);

        m_pExpBar.transform.GetChild(0).localScale = Vector3.one * 2f;
        m_pExpBar.transform.GetChild(0).DOScale(1f, 0.5f).SetEase(Ease.InQuad);

        GameObject pLevelUpEft = Instantiate(ResourcesManager.GetInst().GetEtcResources("LevelUpEft")) as GameObject;
        pLevelUpEft.transform.parent = m_pChar.transform;
        pLevelUpEft.transform.localPosition = new Vector3(0.4f, 1f, 0f);

        Sequence pSeq = DOTween.Sequence();

        pLevelUpEft.transform.DOLocalMoveX(0.8f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        pSeq.Append(pLevelUpEft.transform.DOLocalMoveY(1.5f, 2f).SetEase(Ease.Linear));
        pSeq.Append(pLevelUpEft.transform.DOScale(0f, 0.5f).SetEase(Ease.OutQuad));
        pSeq.AppendCallback(() =>
        {
            Destroy(pLevelUpEft);
            pSeq.Kill(false);
        });

        pSeq.Play();

    }

    /// <summary>
    /// The bar value is current Rp over maximum Rp; the label truncates both to integers. For
    /// example, 37.8 of 50 gives a value of 0.756 and the text "37 / 50".
    /// </summary>
    public void SetShieldBar()
    {
        m_pShieldBar.value = m_pChar.GetRp() / m_pChar.GetMaxRp();
        m_pShieldBar.transform.GetChild(0).GetComponent<UILabel>().text = (int)m_pChar.GetRp() + " / " + (int)m_pChar.GetMaxRp();
    }

    /// <summary>
    /// Same scheme for HP: the value is HP over maximum HP, and the label shows both values
    /// truncated to integers.
    /// </summary>
    public void SetHpBar()
    {
        m_pHpBar.value = m_pChar.GetHp() / m_pChar.GetMaxHp();
        m_pHpBar.transform.GetChild(0).GetComponent<UILabel>().text = (int)m_pChar.GetHp() + " / " + (int)m_pChar.GetMaxHp();
    }

    /// <summary>
    /// Shows the shield damage per second from pollution: the stage's damage per tick divided by
    /// its tick time, reduced by the summed PollutionStimulant buff values read as a percentage
    /// clamped to 0..100. For example, 2 damage every 0.5 s with buffs totalling 25 gives 2 x (2 -
    /// 0.5) = 3. A cleared stage shows 0.
    /// </summary>
    public void SetPollutionLabel()
    {
        StageManager.StageData pSData = StageManager.GetInst().GetStageById(m_pNowStage.m_iId);

        List<Buff> pList = m_pChar.GetBuffList(BuffManager.Type.PollutionStimulant);

        float fValue = 0f;

        for (int i = 0; i < pList.Count; i++)
        {
            fValue += pList[i].m_fValue;
        }

        float fPollutionValue;

        if(m_pNowStage.m_isClear)
        {
            fPollutionValue = 0;
        }
        else
        {
            fPollutionValue = ((1.0f / pSData.m_fSufferDamageTime) * (pSData.m_fSufferDamage - (pSData.m_fSufferDamage * Mathf.Clamp01(fValue / 100f))));
        }

        m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").GetComponent<UILabel>().text = "" + fPollutionValue;
    }

    /// <summary>
    /// The shown number sums the counts of every collected item, while the switch to MAX compares
    /// the number of distinct item ids with the character's item limit. For example, {101:3, 205:1}
    /// with a limit of 5 shows "4 / 5"; five distinct ids show MAX.
    /// </summary>
    public void SetItemCntLabel()
    {
        int iCnt = 0;

        var e = GetItemList().GetEnumerator();
        while (e.MoveNext())
        {
            iCnt += e.Current.Value;
        }

        if (m_dGetItemList.Count < CharacterManager.GetInst().GetItemMaxCount(m_pChar.m_pCharacterOwn))
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").GetComponent<UILabel>().text = "" + iCnt + " / " + CharacterManager.GetInst().GetItemMaxCount(m_pChar.m_pCharacterOwn);
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").GetComponent<UILabel>().text = "MAX";
        }
    }

    /// <summary>
    /// The text order follows the HUD side chosen in InitUI: ": n" for the default layout and "n :"
    /// for the mirrored one.
    /// </summary>
    public void SetGoldLabel()
    {
        if(PlayerPrefs.GetInt("InGameUI",1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().text = ": " + m_iGetGold;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().text = m_iGetGold + " :";
        }
    }

    public void SetRubyLabel()
    {
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().text = ": " + m_iGetRuby;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().text = m_iGetRuby + " :";
        }
    }

    /// <summary>
    /// Counts dead monsters in the current stage only, shown as killed over total; for example, ":
    /// 2 / 7" in the default layout.
    /// </summary>
    public void SetMonsterLabel()
    {
        int killCount = 0;

        for (int i = 0; i < m_pNowStage.m_pMonsters.Count; i++)
        {
            if (m_pNowStage.m_pMonsters[i].GetUnitState() == UnitBase.UnitState.Dead )
                killCount++;
        }

        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().text = ": " + killCount + " / " + m_pNowStage.m_pMonsters.Count;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().text = killCount + " / " + m_pNowStage.m_pMonsters.Count + " :";
        }
    }

    //0921 로그 메세지 생성 제어
    private void ClearExploreInfo()
    {
        // Blanks every log row of the message grid, working from the last row to the first.
        for (int i = m_pMessageGrid.GetChildList().Count - 1; i >= 0; i--)
        {
            m_pMessageGrid.GetChild(i).GetComponent<PlayScene_ExploreInfoContent>().Init(string.Empty, PlayScene_ExploreInfoContent.Type.Normal, 0);
        }
    }

    //0921 로그 메세지 생성 제어
    public void UpdateExploreInfo(string strMsg, PlayScene_ExploreInfoContent.Type type, int ItemId = 0)
    {
        // Rolling log: each row copies the row after it, so the first row's content drops off, and
        // the new message goes into the last row. With rows A, B, C, adding D leaves B, C, D.
        for (int i = 0; i < m_pMessageGrid.GetChildList().Count - 1; i++)
        {
            PlayScene_ExploreInfoContent preObj = m_pMessageGrid.GetChild(i).GetComponent<PlayScene_ExploreInfoContent>();
            PlayScene_ExploreInfoContent nextObj = m_pMessageGrid.GetChild(i + 1).GetComponent<PlayScene_ExploreInfoContent>();

            preObj.Init(nextObj.m_strMessage, nextObj.m_eType, nextObj.m_iItemId);
        }

        m_pMessageGrid.GetChild(m_pMessageGrid.GetChildList().Count - 1).GetComponent<PlayScene_ExploreInfoContent>().Init(strMsg, type, ItemId);
    }

    /// <summary>
    /// Plays one queued completion banner at a time. It slides to y 1020 with a bounce in 0.5 s,
    /// holds for 1 s, slides to y 1130 in 0.5 s and waits 0.5 s, so each banner takes 2.5 s before
    /// the next can start.
    /// </summary>
    private void UpdateMissionCompleteLabel()
    {
        if (m_bMissionCompAning)
        {
            return;
        }

        if(m_pMSCompleteLabelList.Count > 0)
        {
            //미션 완료 UI 연출, 연출 시간 2초.
            m_bMissionCompAning = true;

            string compStr = m_pMSCompleteLabelList[0];
            m_pMSCompleteLabelList.RemoveAt(0);

            m_pMissionCompleteLabel.GetChild(0).GetComponent<UILabel>().text = compStr;
            Sequence seq1 = DOTween.Sequence();
            seq1.Append(m_pMissionCompleteLabel.DOLocalMoveY(1020, 0.5f).SetEase(Ease.OutBounce));
            seq1.AppendInterval(1f);
            seq1.Append(m_pMissionCompleteLabel.DOLocalMoveY(1130, 0.5f).SetEase(Ease.OutBounce));
            seq1.AppendInterval(0.5f);
            seq1.AppendCallback(() =>
            {
                m_bMissionCompAning = false;
                seq1.Kill(false);
            });
            seq1.Play();
        }
    }

    /// <summary>
    /// Polls the mission manager once per frame for a mission with unseen progress and marks it as
    /// seen, and as seen-complete once progress reaches the reference value. BestDistance progress,
    /// which Update reports every second, is only put on screen once it is complete.
    /// </summary>
    private void CheckMissionProgress()
    {
        MissionManager.MissionData pMData = MissionManager.GetInst().GetCheckedMissionProgress();
        if(pMData != null)
        {
            MissionStateView pState = new MissionStateView();
            bool isCompleted = pMData.m_iProgress >= pMData.m_iMissionRef;
            pState.m_bCompleted = isCompleted;
            pState.m_fViewTime = 4.0f;
            pState.m_pMData = pMData;
            pMData.m_bCheckedProg = true;

            if (isCompleted)
            {
                pMData.m_bCheckedComp = true;
            }

            //거리 미션 같은 경우엔 블록 밖 탈출 했을 때 열람하도록 변경
            if (pMData.m_eMissionType != MissionManager.MissionType.BestDistance || isCompleted)
                AddMissionStateView(pState, true);

        }
    }

    /// <summary>
    /// Resets every label slot (stops its tweens, hides it, restores its scale) and restacks the
    /// slots from the top. Each row takes its widget height plus twice the table's vertical
    /// padding; for example, a height of 30 and padding of 5 give h = 40 and centres at y -20, -60
    /// and -100. The first slots are then shown with the listed missions' texts in order, so the
    /// list index matches the child index.
    /// </summary>
    private void RefreshMissionStatePosition()
    {
        for (int i = 0; i < m_pMissionStateTable.transform.childCount; i++)
        {
            GameObject pLabel = m_pMissionStateTable.transform.GetChild(i).gameObject;
            pLabel.transform.DOKill(false);
            pLabel.SetActive(false);
            pLabel.transform.localScale = Vector3.one;
            Vector3 vPos = pLabel.transform.localPosition;
            float h = pLabel.GetComponent<UIWidget>().localSize.y + m_pMissionStateTable.padding.y * 2f;
            vPos.y = -h/2f - i * h;
            pLabel.transform.localPosition = vPos;
        }

        int labelIndex = 0;
        foreach (MissionStateView pState in m_pMissionStateList)
        {
            UILabel pLabel = m_pMissionStateTable.transform.GetChild(labelIndex).GetComponent<UILabel>();
            pLabel.gameObject.SetActive(true);
            pLabel.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);
            labelIndex++;
        }
    }

    /// <summary>
    /// Counts down each shown mission's view time. The first expired entry starts a removal
    /// sequence, and no other removal starts until it finishes, tracked by m_pDeletingMSView. The
    /// sequence shrinks the label over 0.5 s, slides later labels up one slot, waits 0.6 s, then
    /// removes the entry and restacks the table. The oldest reserved view is also retried each
    /// frame.
    /// </summary>
    private void UpdateMissionStateView()
    {
        if(m_pDeletingMSView != null)
        {
            return;
        }

        for (int i = 0; i < m_pMissionStateList.Count; i++)
        {
            MissionStateView pState = m_pMissionStateList[i];
            pState.m_fViewTime -= Time.deltaTime;

            if(pState.m_fViewTime <= 0)
            {
                //하나가 지워지는동안에 다른 아이템이 지워지지 않도록 함.
                m_pDeletingMSView = pState;
                UILabel pLabel = m_pMissionStateTable.transform.GetChild(i).GetComponent<UILabel>();
                Sequence mySequence = DOTween.Sequence();
                // The id lets AddMissionStateView kill this removal if the same mission type
                // updates while it runs.
                mySequence.SetId("MSStateView");
                mySequence.Append(pLabel.transform.DOScale(0f, 0.5f).SetEase(Ease.OutQuad));
                mySequence.AppendCallback(() =>
                {
                    for (int j = i + 1; j < m_pMissionStateTable.transform.childCount; j++)
                    {
                        UILabel pLabel2 = m_pMissionStateTable.transform.GetChild(j).GetComponent<UILabel>();
                        pLabel2.transform.DOLocalMoveY(m_pMissionStateTable.transform.GetChild(j-1).localPosition.y, 0.5f).SetEase(Ease.OutQuad);
                    }
                });
                mySequence.AppendInterval(0.6f);
                mySequence.AppendCallback(() =>
                {
                    // The closure captures the loop variable i, and the break after Play keeps it
                    // at the expired entry's index.
                    m_pMissionStateList.RemoveAt(i);
                    RefreshMissionStatePosition();
                    m_pDeletingMSView = null;
                    mySequence.Kill(false);
                });

                mySequence.Play();
                break;
            }
        }

        if (m_pMissionStateRVList.Count > 0)
        {
            if (AddMissionStateView(m_pMissionStateRVList[0], false))
            {
                m_pMissionStateRVList.Remove(m_pMissionStateRVList[0]);
            }
        }
    }

    /// <summary>
    /// Shows or refreshes a mission row and reports whether it is now on screen. A row with the
    /// same mission type is refreshed: its timer goes back to 4 s, its text updates and it pops
    /// from 0.8 scale to full, and any removal in progress is cancelled. Otherwise a new row is
    /// appended when a label slot is free, or the view is reserved when bReserv is true. A
    /// completion banner is queued only for a view that got shown.
    /// </summary>
    private bool AddMissionStateView(MissionStateView pState, bool bReserv = true)
    {
        bool isAdded = false;

        foreach (MissionStateView pItemState in m_pMissionStateList)
        {
            if (pItemState.m_pMData.m_eMissionType == pState.m_pMData.m_eMissionType)
            {
                if (m_pDeletingMSView == pItemState)
                {
                    DOTween.Kill("MSStateView", false);
                    RefreshMissionStatePosition();
                    m_pDeletingMSView = null;
                }
                pItemState.m_fViewTime = 4.0f;
                UILabel pLabel = m_pMissionStateTable.transform.GetChild(m_pMissionStateList.IndexOf(pItemState)).GetComponent<UILabel>();
                pLabel.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);
                pLabel.transform.localScale = Vector3.one * 0.8f;
                pLabel.transform.DOKill(false);
                pLabel.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic);
                isAdded = true;
            }
        }

        if (!isAdded && m_pMissionStateList.Count < m_pMissionStateTable.transform.childCount)
        {
            m_pMissionStateList.Add(pState);
            int labelIndex = m_pMissionStateList.IndexOf(pState);

            UILabel pLabel = m_pMissionStateTable.transform.GetChild(labelIndex).GetComponent<UILabel>();
            pLabel.gameObject.SetActive(true);
            pLabel.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);
            pLabel.transform.localScale = Vector3.one * 0.8f;
            pLabel.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic);
            isAdded = true;
        }
        else if (bReserv && !isAdded)
        {
            m_pMissionStateRVList.Add(pState);
        }
        if (pState.m_bCompleted && isAdded)
        {
            m_pMSCompleteLabelList.Add(MissionManager.GetInst().GetMissionText(pState.m_pMData) + " " + LanguageManager.GetInst().GetText("COMPLETE"));
        }
        return isAdded;
    }

    /// <summary>
    /// Fills up to three rows with missions that belong to the selected map and are not lobby
    /// missions, showing the mission text and gold reward. Empty shows when none match. The start
    /// button is shown and the resume button hidden, the reverse of StopGame's pause layout.
    /// </summary>
    public void SetMissionList()
    {
        m_pMissionList.gameObject.SetActive(true);
        m_pMissionList.transform.Find("Empty").gameObject.SetActive(false);
        m_pMissionList.transform.Find("StartBtn").gameObject.SetActive(true);
        m_pMissionList.transform.Find("ResumeBtn").gameObject.SetActive(false);

        UIGrid grid = m_pMissionList.Find("MissionGrid").GetComponent<UIGrid>();

        int index = 0;

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            if (index == 3)
                break;

            MissionManager.MissionData pMData = PlayerManager.GetInst().m_pMissionList[i];

            if (pMData.m_iQuestId == MapManager.GetInst().GetNowSelectMap().m_iId && !pMData.m_isLobbyMission)
            {
                grid.transform.GetChild(index).gameObject.SetActive(true);
                grid.transform.GetChild(index).Find("MissionLabel").GetComponent<UILabel>().text =
                    MissionManager.GetInst().GetMissionText(pMData);
                grid.transform.GetChild(index).Find("Gold").GetComponent<UILabel>().text =
                    pMData.m_iRewardRef.ToString();

                index++;
            }
        }

        grid.Reposition();

        if(index == 0)
        {
            m_pMissionList.transform.Find("Empty").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the mission list. Before that, it shows the joystick hint on a first exploration
    /// outside the tutorial, tweens the light radius to 3 over 1.5 s and rebuilds the
    /// remaining-monster guide.
    /// </summary>
    public void OkCheckMission()
    {
        if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
        {
            StartCoroutine(FirstJoyStickGuide());
        }

        // A light tween still running is killed first, so two tweens never write LightRadius at
        // once.
        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        m_pClearBlackBackOutSeq = DOTween.Sequence();

        float radius = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

        m_pClearBlackBackOutSeq.Append
        (

            DOTween.To(()=>
            {
                return radius;
            },(x)=>
            {
                radius = x;
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = radius;
            },3f,1.5f)
        );

        m_pClearBlackBackOutSeq.AppendCallback(() =>
        {
            m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = 3f;
            m_pClearBlackBackOutSeq.Kill(false);
        });

        m_pClearBlackBackOutSeq.Play();

        RemainMonsterCheck();

        m_pMissionList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches the screen glow between a red warning state, which pulses every 0.5 s with a
    /// looping heartbeat sound, and a green state at 1 s without the sound. The sprite-name check
    /// means the sound starts or stops only on an actual change, even though Update calls this
    /// every second.
    /// </summary>
    private void UpdateHpEffect(bool bWarning)
    {
        if (bWarning)
        {
            if (m_pHPEffect.spriteName != "ingame_gloweffect_red")
            {
                m_pHPEffect.GetComponent<UITweener>().duration = 0.5f;
                m_pHPEffect.spriteName = "ingame_gloweffect_red";

                SoundManager.Instance.Play("uw_snd_heartbeat", 3, true);
            }
        }
        else
        {
            if (m_pHPEffect.spriteName != "ingame_gloweffect_green")
            {
                m_pHPEffect.GetComponent<UITweener>().duration = 1.0f;
                m_pHPEffect.spriteName = "ingame_gloweffect_green";

                SoundManager.Instance.Stop("uw_snd_heartbeat");
            }
        }
    }

    //캐릭터 HP 20% 이하 일 경우 경고
    private IEnumerator HpWarning()
    {
        // Blinks the warning 10 times (0.2 s on, 0.2 s off, 4 s in total), playing a second
        // warning sound after the sixth blink, then holds it on for 3 s. m_isHpWarning stays true
        // the whole time, so Update does not start another copy.
        m_isHpWarning = true;
        SoundManager.Instance.PlayShot("warning");

        for (int i = 0; i < 10; i++)
        {
            m_pHpWarning.SetActive(true);
            yield return new WaitForSeconds(0.2f);

            m_pHpWarning.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            if(i == 5)
            {
                SoundManager.Instance.PlayShot("warning");
            }
        }

        m_pHpWarning.SetActive(true);
        yield return new WaitForSeconds(3f);

        m_pHpWarning.SetActive(false);
        m_isHpWarning = false;
    }

    /// <summary>
    /// Formats the elapsed run seconds through SubUtill for the challenge timer label.
    /// </summary>
    private void ChallengeTimerUpdate()
    {
        m_pChallengeTimer.text = SubUtill.GetMinLimitTimeBySecond(m_fGameTimer);
    }

    /// <summary>
    /// Per-frame driver. Escape, ignored during the tutorial and during web requests, closes the
    /// market panel first, else advances the reward result panel, else toggles pause. With updates
    /// enabled and the run started, it advances the timers, applies pollution damage to the shield,
    /// manages HP warnings and first-run guides, reports missions every second, and refreshes the
    /// mission UI and buffs. The radar, arrows, experience animation and non-fixed camera run
    /// whenever updates are enabled.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !TutorialManager.Instance.isEnable && !WebServer.Instance.GetIsRequesting())
        {
            // Under Unity's object equality a destroyed panel also compares equal to null, so only
            // a live panel takes this branch.
            if (m_pMarketPanel != null)
            {
                CloseMarketPanel();
            }
            else if (m_pRewardResultPanel != null)
            {
                m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
            }
            else
            {
                StopGame();
            }
        }

        if (m_isUpdate)
        {
            if (m_isStart)
            {
                float fTimer = Time.deltaTime;
                m_fShieldTimer += fTimer;

                // The run timer stops while the current stage is cleared.
                if (!m_pNowStage.m_isClear)
                {
                    m_fGameTimer += fTimer;
                    ChallengeTimerUpdate();
                }
                
                // Pollution tick: every m_fSufferDamageTime seconds, unless the character stands
                // on a Safe tile, the shield loses the stage damage minus each PollutionStimulant
                // buff's percentage of it, floored at 0. For example, damage 5 with buffs of 20
                // and 30 loses 5 - 1 - 1.5 = 2.5, and buffs summing to 100 or more remove all of
                // it. The timer resets even on a Safe tile.
                if (m_fShieldTimer > StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fSufferDamageTime)
                {
                    if(m_pChar.GetTileState() != Character.TileState.Safe)
                    {
                        float fSufferDamage;
                        if (m_pNowStage.m_isClear)
                        {
                            fSufferDamage = 0;
                        }
                        else
                        {
                            fSufferDamage = StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fSufferDamage;
                        }
                        float fPollubtionDmg = 0;

                        List<Buff> lDeBuff = m_pChar.GetBuffList(BuffManager.Type.PollutionStimulant);
                        for (int i = 0; i < lDeBuff.Count; i++)
                        {
                            Buff pCurBuff = lDeBuff[i];
                            fPollubtionDmg += fSufferDamage * (pCurBuff.m_fValue / 100f);
                        }

                        m_pChar.SufferRp(fSufferDamage - fPollubtionDmg <= 0 ? 0 : fSufferDamage - fPollubtionDmg);   //버프에 의한 차감
                    }

                    m_fShieldTimer = 0;
                }

                // Below half of maximum HP, the warning starts once per dip, and first-run players
                // get start-tile cursors and the navigator.
                if(m_pChar.GetHp() < (m_pChar.GetMaxHp() / 2))
                {
                    if(m_isHpWarningAble && !m_isHpWarning)
                    {
                        StartCoroutine(HpWarning());
                    }

                    if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
                    {
                        // Hides the box and citizen cursors and puts one cursor on each stage's
                        // start tile, bobbing 0.5 upward. This happens once per run.
                        if (!m_isGuideCursor)
                        {
                            m_isGuideCursor = true;
                            for (int i = 0; i < m_lGuideCursor.Count; i++)
                            {
                                m_lGuideCursor[i].SetActive(false);
                            }

                            foreach (KeyValuePair<int, Stage> items in m_dStageMap)
                            {
                                GameObject pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
                                pCursor.transform.parent = items.Value.m_pMapGenerator.m_pStartTile.transform;
                                pCursor.transform.localPosition = items.Value.m_pMapGenerator.m_pStartTile.transform.GetChild(0).localPosition + new Vector3(0.0f, 0.0f, -0.7f);
                                pCursor.layer = items.Value.m_pMapGenerator.m_pStartTile.gameObject.layer;
                                pCursor.GetComponent<TweenPosition>().from = pCursor.transform.localPosition;
                                Vector3 vTarget = pCursor.transform.localPosition;
                                vTarget.y += 0.5f;
                                pCursor.GetComponent<TweenPosition>().to = vTarget;
                            }
                        }

                        m_pFirstNavigator.SetActive(true);
                    }

                    if(m_isHpWarningAble)
                    {
                        m_isHpWarningAble = false;
                    }
                }
                else
                {
                    // Recovering to half HP or more re-arms the warning and hides the first-run
                    // navigator.
                    if(!m_isHpWarningAble)
                    {
                        m_isHpWarningAble = true;
                    }

                    if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
                    {
                        m_pFirstNavigator.SetActive(false);
                    }
                }

                m_fSecondTimer += fTimer;

                // Once per second, the sum of every stage's best distance feeds BestDistance.
                // While the stage is uncleared, BestTime gets the whole seconds elapsed and
                // AccExploreTime gets one more second. The glow turns red when the shield is
                // exactly 0.
                if(m_fSecondTimer >= 1)
                {
                    float totalDistance = 0;
                    foreach (KeyValuePair<int, Stage> items in m_dStageMap)
                    {
                        totalDistance += items.Value.m_fBestDistance;
                    }

                    if (!m_pNowStage.m_isClear)
                    {
                        MissionManager.GetInst().SetActiveMissionData(MissionManager.MissionType.BestTime, (int)m_fGameTimer, 0, PlayerManager.GetInst().m_iLastQuestId, false);
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccExploreTime, 0, 1, PlayerManager.GetInst().m_iLastQuestId);
                        m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eExploreTime);
                    }
                    MissionManager.GetInst().SetActiveMissionData(MissionManager.MissionType.BestDistance, (int)totalDistance, 0, PlayerManager.GetInst().m_iLastQuestId, false);

                    UpdateHpEffect(m_pChar.GetRp() == 0);

                    m_fSecondTimer = 0;

                }

                // These mission UI steps run each frame in this order, so a progress view can be
                // added, counted down and have its banner started in the same frame.
                CheckMissionProgress();
                UpdateMissionStateView();
                UpdateMissionCompleteLabel();

                m_pChar.UpdateBuff();
                
                for (int i = 0; i < m_pNowStage.m_pMonsters.Count; i++)
                {
                    m_pNowStage.m_pMonsters[i].UpdateBuff();
                }
            }

            // Outside the m_isStart gate, so the radar and arrows keep moving before play starts
            // and while it is stopped.
            RemainMonsterRaderUpdate();
            RemainMonsterArrowUpdate();

            UpdateExpAddEffect();

            // The camera updates in exactly one of the two loops, chosen by m_isFixedUpdate.
            if (!m_isFixedUpdate)
            {
                m_pFollowCamera.CameraUpdate();
            }
        }
    }

    /// <summary>
    /// Physics-step driver. With updates enabled, it moves the camera in fixed mode, moves the
    /// character from the joystick, sets each current-stage monster's depth and moves it along its
    /// current direction, and ticks the mission manager by the fixed step. UnitUpdate for the
    /// character and the current-stage monsters runs every step even when updates are off.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_isUpdate)
        {
            if (m_isFixedUpdate)
            {
                m_pFollowCamera.CameraUpdate();
            }

            if (m_pChar != null)
            {
                MoveCharacter();
            }

            for (int i = 0; i < m_pNowStage.m_pMonsters.Count; i++)
            {
                m_pNowStage.m_pMonsters[i].SetZPos();
                m_pNowStage.m_pMonsters[i].Move(m_pNowStage.m_pMonsters[i].GetMoveDir());
            }
            
            MissionManager.GetInst().Update(Time.fixedDeltaTime);
        }

        if (m_pChar != null)
        {
            m_pChar.UnitUpdate();
        }
        for (int i = 0; i < m_pNowStage.m_pMonsters.Count; i++)
        {
            m_pNowStage.m_pMonsters[i].UnitUpdate();
        }
    }


    /// <summary>
    /// Tweens the sight light radius over 1.5 s to 6 on a cleared stage or to 3 otherwise. It
    /// replaces the stored sequence and snaps to the exact target when the tween ends.
    /// </summary>
    private void UpdateBlackBack()
    {
        if(m_pNowStage.m_isClear)
        {
            //clear.
            m_pClearBlackBackOutSeq = DOTween.Sequence();

            float radius = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

            m_pClearBlackBackOutSeq.Append
            (

                DOTween.To(() =>
                {
                    return radius;
                }, (x) =>
                {
                    radius = x;
                    m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = radius;
                }, 6f, 1.5f)
            );

            m_pClearBlackBackOutSeq.AppendCallback(() =>
            {
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = 6f;
                m_pClearBlackBackOutSeq.Kill(false);
            });

            m_pClearBlackBackOutSeq.Play();
        }
        else
        {
            m_pClearBlackBackOutSeq = DOTween.Sequence();

            float radius = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

            m_pClearBlackBackOutSeq.Append
            (

                DOTween.To(() =>
                {
                    return radius;
                }, (x) =>
                {
                    radius = x;
                    m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = radius;
                }, 3f, 1.5f)
            );

            m_pClearBlackBackOutSeq.AppendCallback(() =>
            {
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = 3f;
                m_pClearBlackBackOutSeq.Kill(false);
            });

            m_pClearBlackBackOutSeq.Play();
        }
    }

    /// <summary>
    /// Camera cut-scene to the exit. It moves the main camera over 1 s to the end tile plus its
    /// first child's offset, 150 units toward -z, and opens the door. It waits the unlock
    /// animation's length plus 0.5 s, returns to the character plus the follow offset over 1 s,
    /// then plays the clear effect, shows the joystick and re-enables updates.
    /// </summary>
    public void MoveCameraEndTile()
    {
        Sequence seq = DOTween.Sequence();

        seq.Append(m_pMainCamera.transform.DOMove(m_pNowStage.m_pMapGenerator.m_pEndTile.transform.position + m_pNowStage.m_pMapGenerator.m_pEndTile.transform.GetChild(0).localPosition +
            new Vector3(0, 0, -150), 1f));

        seq.AppendCallback(()=> 
        {
            m_pNowStage.m_pMapGenerator.m_pEndTile.OpenDoor();
        });

        seq.AppendInterval(m_pNowStage.m_pMapGenerator.m_pEndTile.m_pSkeletonAnim.Skeleton.Data.FindAnimation("unlock").Duration + 0.5f);
        seq.Append(m_pMainCamera.transform.DOMove(m_pChar.transform.position + m_pFollowCamera.m_vOffset, 1f));
        seq.AppendCallback(() =>
        {
            StageClearEffect();
            m_pJoyStick.gameObject.SetActive(true);
            m_isUpdate = true;
            seq.Kill(false);
        });

        seq.Play();
    }

    /// <summary>
    /// Pops the clear label in over 0.5 s, holds it for 1.5 s and shrinks it away over 0.5 s while
    /// the Spine effect plays once, then hides both. Meanwhile the light radius tweens to 6 over
    /// 1.5 s and finishes through UpdateBlackBack, which picks 6 or 3 from the stage's clear flag.
    /// </summary>
    public void StageClearEffect()
    {
        m_pStageClearLabel.SetActive(true);
        m_pStageClearLabel.transform.localScale = new Vector3(0f, 0f, 0f);

        m_pClearLabelSeq = DOTween.Sequence();
        m_pStageClearEffect.SetActive(true);
        m_pStageClearEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "animation", false);
        m_pClearLabelSeq.Append(m_pStageClearLabel.transform.DOScale(1f, 0.5f));
        m_pClearLabelSeq.AppendInterval(1.5f);
        m_pClearLabelSeq.Append(m_pStageClearLabel.transform.DOScale(0f, 0.5f));
        m_pClearLabelSeq.AppendCallback(() =>
        {
            m_pStageClearEffect.SetActive(false);
            m_pStageClearLabel.SetActive(false);
            m_pClearLabelSeq.Kill(false);
        });

        m_pClearLabelSeq.Play();

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        m_pClearBlackBackOutSeq = DOTween.Sequence();

        float radius = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

        m_pClearBlackBackOutSeq.Append
        (

            DOTween.To(() =>
            {
                return radius;
            }, (x) =>
            {
                radius = x;
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = radius;
            }, 6f, 1.5f)
        );

        m_pClearBlackBackOutSeq.AppendCallback(() =>
        {
            UpdateBlackBack();
            m_pClearBlackBackOutSeq.Kill(false);
        });

        m_pClearBlackBackOutSeq.Play();
    }

    public void SetUpdate(bool isUpdate)
    {
        m_isUpdate = isUpdate;
    }

    public bool GetUpdate()
    {
        return m_isUpdate;
    }

    /// <summary>
    /// Stores the first-run preference as done only when this run was the first one; the web
    /// request then handles leaving the scene.
    /// </summary>
    public void GoToLobbyScene()
    {
        if(PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
        {
            PlayerPrefs.SetInt("FirstExplore", 1);
        }
        m_pPlayWebRequest.ExploreExit();
    }

    /// <summary>
    /// Records the current stage's entry point as the compass origin for distance and angle.
    /// </summary>
    private void SetDirectionCompass()
    {
        float xPos = 0;
        float yPos = 0;
        m_pNowStage.GetStartPos(out xPos, out yPos);
        float xTarget = xPos;
        float yTarget = yPos;
        m_vStartPos = new Vector2(xTarget, yTarget);
    }

    public void DelayNextMapStart(float delay, EndTileObj endTileObj)
    {
        StartCoroutine(DelayNextMap(delay, endTileObj));
    }

    /// <summary>
    /// After the delay, restores move speed and the character's collider and loops the end tile's
    /// open-idle animation. If more stages remain, it unlocks movement and loads the next map; on
    /// the last stage it calls MoveEnd instead.
    /// </summary>
    public IEnumerator DelayNextMap(float delay, EndTileObj endTileObj)
    {
        yield return new WaitForSeconds(delay);
        
        //이동 락 해제 후 종료
        m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
        m_pChar.GetComponent<CapsuleCollider2D>().enabled = true;
        endTileObj.m_pSkeletonAnim.loop = true;
        endTileObj.m_pSkeletonAnim.AnimationName = "idel_open";
        
        if (m_iNowStage != m_dStageMap.Count)
        {
            m_pChar.SetMoveLock(false);
            NextMap(); //Go to a next map!
        }
        else
        {
            m_pChar.MoveEnd();
        }
    }

    //맵 넘어가기 스테이지 하나 끝나면
    public void NextMap()
    {
        // Best distance is fixed on the first exit as the straight-line distance from the start to
        // the exit point. Later visits cannot change it, because m_isCheck also stops
        // MoveCharacter from raising it.
        if(!m_pNowStage.m_isCheck)
        {
            m_pNowStage.m_isCheck = true;
            m_pNowStage.m_fBestDistance = Vector2.Distance(m_vStartPos, m_pChar.transform.position);
        }
        m_pNowStage.m_pMap.SetActive(false);

        //0921 이동 시 스테이지 타일 Type 초기화 필요(아니면 이전 맵을 보고 움직임)
        for (int i = 0; i < m_pNowStage.m_pMap.transform.Find("Object").childCount; i++)
        {
            // Income counts on pass tiles are reset so they start from zero the next time this map
            // is shown.
            if (m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>() != null)
            {
                m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>().SetIncomeCount(0);
            }
        }

        // m_dStageMap throws for a missing key, so this must not run on the last stage;
        // DelayNextMap checks that before calling.
        m_iNowStage += 1;
        m_pNowStage = m_dStageMap[m_iNowStage];

        float xPos = 0;
        float yPos = 0;

        m_pNowStage.GetStartPos(out xPos, out yPos);

        SetDirectionCompass();

        // Uses the same y-to-z rule (z = y * 0.1) as every placement in this class.
        m_pChar.transform.position = new Vector3(xPos, yPos, yPos * 0.1f);

        if (m_pBot != null)
        {
            m_pBot.transform.position = new Vector3(xPos, yPos, yPos * 0.1f);
        }

        // The camera snaps to the character with the follow offset instead of easing there.
        m_pMainCamera.transform.position = m_pChar.transform.position + m_pFollowCamera.m_vOffset;

        // A map change stops the started state, so the timers and shield damage pause until
        // SetStart(true) is called again.
        SetStart(false);
        
        m_pNowStage.m_pMap.SetActive(true);

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        // Only NextMap cancels a running clear label; PrevMap leaves it playing.
        if (m_pClearLabelSeq != null && m_pClearLabelSeq.IsPlaying())
        {
            m_pClearLabelSeq.Kill(false);
            m_pStageClearLabel.SetActive(false);
        }

        UpdateBlackBack();

        RemainMonsterCheck();
        SetPollutionLabel();
        SetMonsterLabel();
        StageNumUpdate();
    }

    /// <summary>
    /// Mirror of NextMap for going back. The character is placed at the previous stage's exit point
    /// (GetEndPos), while the compass origin is still set to that stage's start. Best distance is
    /// not recorded on this path.
    /// </summary>
    public void PrevMap()
    {
        m_pNowStage.m_pMap.SetActive(false);

        //0921 이동 시 스테이지 타일 Type 초기화 필요(아니면 이전 맵을 보고 움직임)
        for (int i = 0; i < m_pNowStage.m_pMap.transform.Find("Object").childCount; i++)
        {
            if (m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>() != null)
            {
                m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>().SetIncomeCount(0);
            }
        }

        m_iNowStage -= 1;
        m_pNowStage = m_dStageMap[m_iNowStage];

        float xPos = 0;
        float yPos = 0;

        m_pNowStage.GetEndPos(out xPos, out yPos);

        SetDirectionCompass();

        m_pChar.transform.position = new Vector3(xPos, yPos, yPos * 0.1f);

        if (m_pBot != null)
        {
            m_pBot.transform.position = new Vector3(xPos, yPos, yPos * 0.1f);
        }

        m_pMainCamera.transform.position = m_pChar.transform.position + m_pFollowCamera.m_vOffset;

        SetStart(false);

        m_pNowStage.m_pMap.SetActive(true);

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        UpdateBlackBack();

        RemainMonsterCheck();
        SetPollutionLabel();
        SetMonsterLabel();
        StageNumUpdate();
    }

    /// <summary>
    /// Resumes control after a revival with 1 s of invincibility, marks the run as started and
    /// shows the joystick.
    /// </summary>
    public void RevivalStart()
    {
        ResumeGame();

        m_pChar.SetSkeletonAnimationLoop(true);
        m_pChar.StartInvincible(1f);
        SetStart(true);
        m_pJoyStick.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the UI dim background and, only for an inactive panel, places it at y -750 and slides
    /// it to -50 over 0.2 s.
    /// </summary>
    public void OpenPanelAnimation(GameObject pPanel)
    {
        m_pUIBlackBack.SetActive(true);

        if(!pPanel.activeSelf)
        {
            pPanel.transform.localPosition = new Vector3(0, -750f, 0);
            pPanel.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Creates a reward result panel under its backdrop, slides it in when the new instance is
    /// inactive, and keeps the reference so that Escape and CloseRewardResultPanel can reach it.
    /// </summary>
    public void OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState panelType, LobbyScene_RewardResultPanel.BoxType boxType )
    {
        GameObject pPanelObj = Instantiate(ResourcesManager.GetInst().GetUIResources("RewardResultBack") as GameObject, m_pRewardBackPanel.transform) as GameObject;

        if (!pPanelObj.activeSelf)
        {
            pPanelObj.transform.localPosition = new Vector3(0, -750f, 0);
            pPanelObj.transform.DOLocalMoveY(-50f, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pRewardBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);
        pPanelObj.GetComponent<LobbyScene_RewardResultPanel>().OpenPanel(panelType, boxType);

        m_pRewardResultPanel = pPanelObj;
    }

    public void CloseRewardResultPanel()
    {
        m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().ClosePanel();
    }

    /// <summary>
    /// Same pattern for the market list: it is created under its backdrop, opened in the play-scene
    /// state and stored for CloseMarketPanel and Escape.
    /// </summary>
    public void OpenMarketPanel()
    {
        GameObject pPanelObj = Instantiate(ResourcesManager.GetInst().GetUIResources("MarketListBack") as GameObject, m_pMarketBackPanel.transform) as GameObject;

        if (!pPanelObj.activeSelf)
        {
            pPanelObj.transform.localPosition = new Vector3(0, -750f, 0);
            pPanelObj.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);
        pPanelObj.GetComponent<LobbyScene_MarketPanel>().OpenPanel(LobbyScene_MarketPanel.PanelState.PlayScene);

        m_pMarketPanel = pPanelObj;
    }

    public void CloseMarketPanel()
    {
        m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().ClosePanel();
    }

    /// <summary>
    /// Ok on the result screen. If dead: the tutorial revives for free at full HP and Rp; otherwise
    /// it plays a revival ad, or offers a ruby revival, or suggests the market when the player
    /// lacks rubies. If alive: the tutorial advances at step 1700; otherwise challenge runs show
    /// the challenge result and normal runs return to the lobby.
    /// </summary>
    public void ResultOk()
    {
        if(m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            if (TutorialManager.Instance.isEnable)
            {
                m_pResultPanel.SetActive(false);
                m_pChar.StartRevival((int)m_pChar.GetMaxHp(), (int)m_pChar.GetMaxRp());
                TutorialManager.Instance.UnlockAllUIBtn();
            }
            else
            {
                if (m_isAdRevival)
                {
                    AdManager.Instance.PlayAd(AdManager.State.AdRevival);
                }
                else
                {
                    // Ruby cost: full-HP cure seconds divided by the acceleration step (integer
                    // division, plus 1), times the rubies per step, plus the stage's revival
                    // rubies. For example, max HP 100, 6 s per HP, 60 s steps, 2 rubies per step
                    // and 5 stage rubies give 600/60 + 1 = 11, then 11 x 2 + 5 = 27. int.Parse
                    // throws if a constant is not an integer.
                    int cureSecTime = CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
                    int rubyCost = (cureSecTime / int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY"))
                        + StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iRevivalRuby;

                    if (PlayerManager.GetInst().GetRuby() >= rubyCost)
                    {
                        OpenOkCancelPanel(LanguageManager.GetInst().GetText("RUBY_REVIVAL", rubyCost.ToString()), UI_OkCancel.State.Revival, true);
                    }
                    else
                    {
                        OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_RUBY_GO_MARKET"), UI_OkCancel.State.GoMarket, true);
                    }
                }   
            }
        }
        else
        {
            if (TutorialManager.Instance.isEnable)
            {
                if(TutorialManager.Instance.GetNowStep() == 1700)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else
            {
                if (PlayerManager.GetInst().m_isChallengeExplore)
                {
                    ShowChallengeResult();
                }
                else
                {
                    GoToLobbyScene();
                }
            }
        }
    }

    /// <summary>
    /// Clears the star grid and shows Success only when the character is alive on the last stage,
    /// otherwise Fail. Stars come from m_aChallengeRecordData: the first entry at or above the run
    /// time, at index i, gives (n + 1 - i) half-stars, and no match gives a single half-star. The
    /// grid has ceil((n + 1) / 2) slots.
    /// </summary>
    public void ShowChallengeResult()
    {
        m_pChallengePanel.SetActive(true);
        m_pChallengePanel.transform.Find("Success").gameObject.SetActive(false);
        m_pChallengePanel.transform.Find("Fail").gameObject.SetActive(false);

        UIGrid grid = m_pChallengePanel.transform.Find("Grid").GetComponent<UIGrid>();
        int iCnt = grid.transform.childCount;
        // Always takes child 0, because DestroyImmediate removes it at once and shifts the rest
        // down.
        for (int i = 0; i < iCnt; i++)
        {
            Transform pTrans = grid.transform.GetChild(0);
            DestroyImmediate(pTrans.gameObject);
        }


        MapManager.MapData pData = MapManager.GetInst().GetNowSelectMap();

        // For example, five records give ceil(6 / 2) = 3 star slots.
        float iStarCnt = Mathf.CeilToInt((pData.m_aChallengeRecordData.Length + 1) / 2f);
        float iStar = 0;

        if (m_pChar.GetUnitState() != UnitBase.UnitState.Dead && m_iNowStage == m_dStageMap.Count)
        {
            // With records 60, 90, 120, 150, 180 and a time of 100, the first match is index 2,
            // giving 4 half-stars, which is 2 stars. A time of 50 gives 6 half-stars (3 stars),
            // and 200 matches nothing and gets 0.5.
            for (int i = 0; i < pData.m_aChallengeRecordData.Length; i++)
            {
                if(pData.m_aChallengeRecordData[i] >= m_fGameTimer)
                {
                    iStar = pData.m_aChallengeRecordData.Length + 1 - i;
                    break;
                }
            }

            if(iStar == 0)
            {
                iStar = 0.5f;
            }
            else
            {
                iStar /= 2f;
            }

            m_pChallengePanel.transform.Find("Success").gameObject.SetActive(true);

            float fBestRecord = 0;
            // A stored record of 0 means there is no record yet, so the current time becomes the
            // best; otherwise the smaller time wins.
            if(pData.m_iNowChallengeRecord == 0)
            {
                fBestRecord = m_fGameTimer;
            }
            else if(pData.m_iNowChallengeRecord > m_fGameTimer)
            {
                fBestRecord = m_fGameTimer;
            }
            else
            {
                fBestRecord = pData.m_iNowChallengeRecord;
            }

            // The best time turns yellow when it is at or under the first record entry, which is
            // also shown as the goal score.
            if (fBestRecord <= MapManager.GetInst().GetNowSelectMap().m_aChallengeRecordData[0])
            {
                m_pChallengePanel.transform.Find("Success/BestScore").GetComponent<UILabel>().color = new Color(1, 1, 0);
                m_pChallengePanel.transform.Find("Success/BestScore/Sprite").GetComponent<UISprite>().color = new Color(1, 1, 0);
            }
            else
            {
                m_pChallengePanel.transform.Find("Success/BestScore").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
                m_pChallengePanel.transform.Find("Success/BestScore/Sprite").GetComponent<UISprite>().color = new Color(0.94f, 0.94f, 0.94f);
            }

            m_pChallengePanel.transform.Find("Success/GoalScore").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(MapManager.GetInst().GetNowSelectMap().m_aChallengeRecordData[0]);

            m_pChallengePanel.transform.Find("Success/BestScore").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(fBestRecord);
            m_pChallengePanel.transform.Find("Success/NowScore").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(m_fGameTimer);
        }
        else
        {
            m_pChallengePanel.transform.Find("Fail").gameObject.SetActive(true);
        }

        // Each slot uses up one star: 1 or more shows a full star, a fraction shows a half star,
        // and 0 or less hides the sprite. For example, 2.5 stars over three slots give full, full,
        // half.
        for (int i = 0; i < iStarCnt; i++)
        {
            GameObject pItemObj = NGUITools.AddChild(grid.gameObject, m_pChallengeStarContent);
            pItemObj.transform.Find("Sprite").gameObject.SetActive(true);

            if(iStar >= 1)
            {
                pItemObj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_full";
            }
            else if(iStar > 0 && iStar < 1)
            {
                pItemObj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_half";
            }
            else
            {
                pItemObj.transform.Find("Sprite").gameObject.SetActive(false);
            }

            iStar -= 1;
        }

        grid.Reposition();
    }

    public void ChallengeResultOkBtn()
    {
        GoToLobbyScene();
    }

    /// <summary>
    /// Cancel on the result screen. If dead: challenge runs show the challenge result, and others
    /// get the no-revival dialog. If alive: play resumes with movement unlocked and the joystick
    /// shown, and the tutorial advances. The result panel closes in every case.
    /// </summary>
    public void ResultCancel()
    {
        if(m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            if(PlayerManager.GetInst().m_isChallengeExplore)
            {
                ShowChallengeResult();
            }
            else
            {
                OpenOkCancelPanel(LanguageManager.GetInst().GetText("DEAD_NOT_RIVIVAL"), UI_OkCancel.State.Dead, true);
            }
        }
        else
        {
            ResumeGame();
            m_pChar.SetMoveLock(false);
            m_pJoyStick.gameObject.SetActive(true);

            if (TutorialManager.Instance.isEnable)
            {
                TutorialManager.Instance.NextStep();
            }
        }

        m_pResultPanel.SetActive(false);
    }

    public void GameOver(float delay)
    {
        StartCoroutine(RevivalCheck(delay));
    }

    /// <summary>
    /// After the delay, a dead character holding an HpRevival or RpRevival buff is revived in place
    /// and the result screen is skipped; otherwise the result screen opens. HpRevival adds its
    /// percentage of max HP, capped at the maximum; for example, 30% of 200 adds 60. RpRevival sets
    /// HP to 0.1 and adds its percentage of max Rp, capped. The Rp branch runs second, so with both
    /// buffs HP ends at 0.1.
    /// </summary>
    public IEnumerator RevivalCheck(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            Buff hpRevivalBuff = m_pChar.GetBuff(BuffManager.Type.HpRevival);
            Buff rpRevivalBuff = m_pChar.GetBuff(BuffManager.Type.RpRevival);

            if(hpRevivalBuff != null || rpRevivalBuff != null)
            {
                float fHp = m_pChar.GetHp();
                float fRp = m_pChar.GetRp();

                if(hpRevivalBuff != null)
                {
                    fHp += CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) * (hpRevivalBuff.m_fValue / 100f);
                    if (fHp >= m_pChar.GetMaxHp())
                    {
                        fHp = m_pChar.GetMaxHp();
                    }

                    hpRevivalBuff.CountBuff(1f);
                }

                if(rpRevivalBuff != null)
                {
                    fHp = 0.1f;
                    fRp += CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn) * (rpRevivalBuff.m_fValue / 100f);
                    if (fRp >= m_pChar.GetMaxRp())
                    {
                        fRp = m_pChar.GetMaxRp();
                    }

                    rpRevivalBuff.CountBuff(1f);
                }

                m_pChar.UpdateBuff();

                m_pChar.StartRevival(fHp, fRp);
                yield break;
            }
        }

        ShowResultUI();
    }

    /// <summary>
    /// Releases the joystick, restores move speed and re-applies the current move direction.
    /// </summary>
    public void ResumeGame()
    {
        m_pJoyStick.Release();
        m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
        m_pChar.Move(m_pChar.GetMoveDir());
    }

    /// <summary>
    /// Attaches one pulsing tutorial cursor to trans and skips targets that already have one. NGUI
    /// targets get the NGUI cursor at the given depth, 60 units above; other targets get the sprite
    /// cursor 7 units toward -z. The cursor scales between its own size and 1.5 times that size,
    /// and GuideFocusOff removes it.
    /// </summary>
    public void GuideFocusOn(Transform trans, bool isNgui, int depth = 0)
    {
        bool isTarget = false;
        for (int i = 0; i < m_lGuideTransList.Count; i++)
        {
            if(m_lGuideTransList[i].m_pTrans == trans)
            {
                isTarget = true;
            }
        }

        if (!isTarget)
        {
            LobbyScene_Controller.GuideFocus pFocus = new LobbyScene_Controller.GuideFocus();

            GameObject pCursor;
            if (isNgui)
            {
                // Instantiated under the UI Root first and then reparented to the target.
                pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"), GameObject.Find("UI Root").transform) as GameObject;
            }
            else
            {
                pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
            }
            pCursor.transform.parent = trans.transform;
            if (isNgui)
            {
                pCursor.GetComponent<UISprite>().depth = depth;
                pCursor.transform.localPosition = new Vector3(0.0f, 60f, 0.0f);
            }
            else
            {
                pCursor.transform.localPosition = new Vector3(0.0f, 0.0f, -7.0f);
            }
            pCursor.GetComponent<TweenScale>().from = pCursor.transform.localScale;
            pCursor.GetComponent<TweenScale>().to = pCursor.transform.localScale * 1.5f;

            pFocus.m_pTrans = trans;
            pFocus.m_pCursorObj = pCursor;

            m_lGuideTransList.Add(pFocus);
        }
    }

    /// <summary>
    /// Destroys the cursor of the first matching focus and forgets that focus; targets with no
    /// focus are ignored.
    /// </summary>
    public void GuideFocusOff(Transform trans)
    {
        for (int i = 0; i < m_lGuideTransList.Count; i++)
        {
            if(m_lGuideTransList[i].m_pTrans == trans)
            {
                DestroyImmediate(m_lGuideTransList[i].m_pCursorObj);
                m_lGuideTransList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Opens and fills the result panel. In the tutorial at step 1225, a character with HP above 0
    /// advances if the tutorial condition holds; if not, it gets an error dialog and play resumes
    /// without the panel. A character with HP 0 jumps from step 1225 to 1250 and always advances.
    /// The panel then shows the time, costume, dead or alive state, gold and rubies earned and
    /// owned, and one row per rescued character and per collected item.
    /// </summary>
    public void ShowResultUI()
    {
        if (TutorialManager.Instance.isEnable)
        {
            if (m_pChar.GetHp() != 0f)
            {
                if (TutorialManager.Instance.GetNowStep() == 1225)
                {
                    if (TutorialManager.Instance.CheckCondition())
                    {
                        TutorialManager.Instance.NextStep();
                    }
                    else
                    {
                        OpenOkPanel(LanguageManager.GetInst().GetText("TUTORIAL_CONDISION_ERROR_12"), UI_Ok.State.Normal);
                        ResumeGame();
                        m_pChar.SetMoveLock(false);
                        m_pJoyStick.gameObject.SetActive(true);
                        return;
                    }

                }
            }
            else
            {
                if (TutorialManager.Instance.GetNowStep() == 1225)
                {
                    TutorialManager.Instance.SetNextStep(1250);
                }

                TutorialManager.Instance.NextStep();
            }
        }

        m_pJoyStick.gameObject.SetActive(false);
        m_pResultPanel.SetActive(true);

        m_pResultPanel.transform.Find("Time").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_TIME") + " : " + SubUtill.GetStringTimeBySecond(m_fGameTimer);

        CharacterManager.GetInst().SetBaseCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData);
        CharacterManager.GetInst().SetEquipItemCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, m_pChar.m_pCharacterOwn.m_lEquipItem);

        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            CharacterManager.GetInst().SetFaceCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, "sad");
            m_pResultPanel.transform.Find("GameState").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_END_REVIVAL");
            m_pResultPanel.transform.Find("OkBtn").Find("Alive").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("OkBtn").Find("Dead").gameObject.SetActive(true);

            m_pResultPanel.transform.Find("OkBtn").Find("Dead/Ruby").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("OkBtn").Find("Dead/Ad").gameObject.SetActive(false);

            if (TutorialManager.Instance.isEnable)
            {
                m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").gameObject.SetActive(true);
                m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").GetComponent<UILabel>().text = "0";
            }
            else
            {
                if (m_isAdRevival)
                {
                    m_pResultPanel.transform.Find("OkBtn").Find("Dead/Ad").gameObject.SetActive(true);
                }
                else
                {
                    m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").gameObject.SetActive(true);

                    int cureSecTime = CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
                    int rubyCost = (cureSecTime / int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY"))
                        + StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iRevivalRuby;
                    m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").GetComponent<UILabel>().text = rubyCost.ToString();
                }

                // The dead guide dialog appears only the first time, remembered through the Dead
                // preference.
                if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("Dead", 0) == 0)
                {
                    PlayerPrefs.SetInt("Dead", 1);
                    OpenOkPanel(LanguageManager.GetInst().GetText("DEAD_GUIDE"), UI_Ok.State.Normal);
                }
            }

            m_pResultPanel.transform.Find("CharacterAnimation").localPosition = new Vector3(160, 218, 0);
            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().loop = false;
            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "dead";
        }
        else
        {
            CharacterManager.GetInst().SetFaceCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, "happy");    
            m_pResultPanel.transform.Find("OkBtn").Find("Alive").gameObject.SetActive(true);
            m_pResultPanel.transform.Find("OkBtn").Find("Dead").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("CharacterAnimation").localPosition = new Vector3(205, 218, 0);
            m_pResultPanel.transform.Find("GameState").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_END");

            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "run";

            GuideFocusOff(m_pResultPanel.transform.Find("OkBtn"));
            GuideFocusOff(m_pResultPanel.transform.Find("CancelBtn"));

            if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
            {
                // The first-run guide points to Ok when HP is below half of maximum or any item
                // was collected, and to Cancel otherwise.
                if (m_pChar.GetHp() < CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) / 2 || m_dGetItemList.Count != 0)
                {
                    GuideFocusOn(m_pResultPanel.transform.Find("OkBtn"), true, 8);
                }
                else
                {
                    GuideFocusOn(m_pResultPanel.transform.Find("CancelBtn"), true, 8);
                }
            }
        }

        m_pResultPanel.transform.Find("GetGold").GetComponent<UILabel>().text = m_iGetGold.ToString();
        m_pResultPanel.transform.Find("GetRuby").GetComponent<UILabel>().text = m_iGetRuby.ToString();
        m_pResultPanel.transform.Find("NowGoods/GoldLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetGold().ToString();
        m_pResultPanel.transform.Find("NowGoods/RubyLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetRuby().ToString();

        // Old rows are destroyed from child 0 for the same index-shift reason as the star grid.
        int count = m_pResultPanel.transform.Find("Scroll View").Find("Table").transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform trans = m_pResultPanel.transform.Find("Scroll View").Find("Table").transform.GetChild(0);
            DestroyImmediate(trans.gameObject);
        }

        int allCnt = 0;

        for (int i = 0; i < m_lGetCharacterList.Count; i++)
        {
            allCnt++;
            GameObject pItemObj = NGUITools.AddChild(m_pResultPanel.transform.Find("Scroll View").Find("Table").gameObject, m_pResultCharacterRes);
            pItemObj.GetComponent<PlayScene_CharacterContent>().Init(m_lGetCharacterList[i].m_pTempCharacterOwn);
        }

        var e = m_dGetItemList.GetEnumerator();
        while (e.MoveNext())
        {
            allCnt++;
            GameObject pItemObj = NGUITools.AddChild(m_pResultPanel.transform.Find("Scroll View").Find("Table").gameObject, m_pResultItemRes);
            pItemObj.GetComponent<PlayScene_ItemContent>().InitContent(e.Current.Key, e.Current.Value);
        }

        // The empty text appears only when no characters and no items were gained.
        if(allCnt == 0)
        {
            m_pResultPanel.transform.Find("Empty").gameObject.SetActive(true);
            m_pResultPanel.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_RETURN_EMPTY");
        }
        else
        {
            m_pResultPanel.transform.Find("Empty").gameObject.SetActive(false);
        }

        m_pResultPanel.transform.Find("Scroll View").Find("Table").GetComponent<UITable>().Reposition();
        // Resets the scroll to its start position.
        m_pResultPanel.transform.Find("Scroll View").GetComponent<UIScrollView>().SetDragAmount(0,0,false);
    }

    //캐릭터 이동
    private void MoveCharacter()
    {
        // Runs each physics step for a living, unlocked character. Speed is the move speed only
        // with joystick input and no stun; otherwise it is 0. ControllReverse negates the input.
        // While moving and not stunned, it updates the distance missions, the best distance, the
        // distance label and the compass.
        if (m_pChar.GetUnitState() != UnitBase.UnitState.Dead && !m_pChar.IsMoveLock())
        {
            if (m_pJoyStick.GetJoyStickVector() != Vector2.zero)
            {
                if(m_pChar.GetUnitState() != UnitBase.UnitState.Stun)
                {
                    m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
                }
                else
                {
                    m_pChar.SetNowSpeed(0f);
                }
            }
            else
            {
                m_pChar.SetNowSpeed(0f);
            }
            m_pChar.SetZPos();

            if(m_pChar.GetBuff(BuffManager.Type.ControllReverse) != null)
            {
                m_pChar.Move(-m_pJoyStick.GetJoyStickVector());
            }
            else
            {
                m_pChar.Move(m_pJoyStick.GetJoyStickVector());
            }

            if(m_pChar.GetMoveDir() != Vector2.zero && m_pChar.GetUnitState() != UnitBase.UnitState.Stun)
            {
                float fDistance = Vector2.Distance(m_vStartPos, (Vector2)m_pChar.transform.position);

                float fLastMovedDist = Vector2.Distance(m_kLastMovedPos, (Vector2)m_pChar.transform.position);

                //누적 거리 체크
                if (!m_pNowStage.m_isClear && fLastMovedDist >= 1.0f)
                {
                    // Each full unit away from the last checkpoint counts one AccDistance step and
                    // moves the checkpoint, so a 2.3-unit move in one step still counts once.
                    m_kLastMovedPos = (Vector2)m_pChar.transform.position;
                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccDistance, 0, 1, PlayerManager.GetInst().m_iLastQuestId);
                }
                
                if (!m_pNowStage.m_isCheck && m_pNowStage.m_fBestDistance < fDistance)
                {
                    m_pNowStage.m_fBestDistance = fDistance;
                }

                m_fDistanceFromStart = fDistance;

                string distanceText = string.Format("{0:0.0} M", fDistance);

                m_pNavigatorDistance.text = distanceText;
                //3차원상 지평선의 우측방향을 기준으로 각도 계산
                Vector2 vCharPos = (Vector2)m_pChar.transform.position;
                // Angle from +x to the direction back to the start, in the range 0..360: the
                // arccosine of the dot product gives 0..180, and a negative cross z flips it. With
                // the start at (0,0) and the character at (3,0), the direction is (-1,0) and the
                // angle is 180. At (0,3), the direction is (0,-1), the dot gives 90 and the cross
                // z of -1 turns it into 270.
                float fDot = Vector3.Dot((Vector3)Vector2.right, (Vector3)(m_vStartPos - vCharPos).normalized);
                Vector3 vCross = Vector3.Cross((Vector3)Vector2.right, (Vector3)(m_vStartPos - vCharPos).normalized);

                float angle = Mathf.Acos(fDot) * Mathf.Rad2Deg;

                if (vCross.z < 0)
                {
                    angle = 360 - angle;
                }
                m_pNavigatorStick.transform.rotation = Quaternion.Euler(0, 0, angle);

                //처음 탐험 나침반
                if(PlayerPrefs.GetInt("FirstExplore",0) == 0 && m_isFirstExplore && m_pFirstNavigator.activeSelf)
                {
                    m_pFirstNavigator.transform.Find("Stick").rotation = Quaternion.Euler(0, 0, angle);
                }
            }
        }
    }

    //캐릭터 랜덤 위치
    private void RandomSituateMyCharacter(Stage stage)
    {
        // Replaces any existing character and spawns the prefab at the stage's entry point,
        // resetting the compass origin and the distance checkpoint there.
        if (m_pChar != null)
        {
            DestroyImmediate(m_pChar);
        }

        float xPos = 0;
        float yPos = 0;
        stage.GetStartPos(out xPos, out yPos);
        GameObject charObj = Instantiate(m_pCharRes, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity);

        m_vStartPos = new Vector2(xPos, yPos);
        m_kLastMovedPos = m_vStartPos;

        m_pChar = charObj.GetComponent<Character>();
        
        m_pChar.m_lBuffList = new List<Buff>();
        m_pChar.SetPlayScene(this);
        m_pChar.m_pCharacterOwn = PlayerManager.GetInst().m_pSelectCharacter;

        // A named citizen adds each of its named buffs with a second argument of 0.
        if (PlayerManager.GetInst().m_pSelectCharacter.m_iNamedId != 0)
        {
            CharacterManager.CitizenNamedData pData = CharacterManager.GetInst().GetCitizenNamedData(PlayerManager.GetInst().m_pSelectCharacter.m_iNamedId);

            for (int j = 0; j < pData.m_aBuffIds.Length; j++)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(pData.m_aBuffIds[j]), 0);
            }
        }

        // The first equipped item of type 4 spawns a bot at the same spot, initialised with the
        // character and its bot data; the break ensures only one bot is made.
        for (int i = 0; i < m_pChar.m_pCharacterOwn.m_lEquipItem.Count; i++)
        {
            if (ItemManager.GetInst().GetItemData(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 4)
            {
                ItemManager.ItemData iData = ItemManager.GetInst().GetItemData(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId);
                GameObject botObj = ResourcesManager.GetInst().GetBotResources(iData.m_strResName) as GameObject;
                GameObject charObj2 = Instantiate(botObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity);

                m_pBot = charObj2.GetComponent<Bot>();
                ItemManager.ItemBotData pBotData = ItemManager.GetInst().GetBotItemDataByItemId(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId);
                m_pBot.Init(m_pChar, pBotData);
                break;
            }
        }
    }

    //시민 생성
    void RandomSituateCharacter(Stage stage, StageManager.StageData stageData)
    {
        //캐릭터 존재시 폐기
        for (int i = 0; i < stage.m_pCharacterObjs.Count; i++)
        {
            // Removes this stage's earlier citizens before placing new ones.
            DestroyImmediate(stage.m_pCharacterObjs[i]);
        }
        stage.m_pCharacterObjs.Clear();
        
        // The prefab's box collider sets the footprint and offset used by the overlap test.
        Object characterObj = ResourcesManager.GetInst().GetCharacterResources("CharacterObj");
        BoxCollider2D bc = (characterObj as GameObject).GetComponent<BoxCollider2D>();

        //갯수
        int mutationCnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationCntRate);
        // Each mutation uses rejection sampling: pick a random cell centre, reject it if a
        // collidable tile lies there on any of the three tilemap layers or if the footprint
        // overlaps any collider, then retry with a new cell. After more than 1000 tries the flag
        // is set and this mutation is skipped. With 1x1 cells, cell (3, 4) gives the centre (3.5,
        // 4.5).
        for (int i = 0; i < mutationCnt; i++)
        {
            //기형체 생성 
            int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
            float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

            Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

            int j = 0;
            while (true)
            {
                if(j > 1000)
                {
                    m_isMutationBreak = true;
                    break;
                }
                j++;

                bool pass = false;

                // A cell is blocked when a layer has a tile there with a non-zero collision type;
                // empty cells and type-0 tiles pass.
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }
                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                Collider2D[] collisions;
                if (!pass)
                {
                    // Every collider counts here, triggers included, unlike buff and monster
                    // placement, which ignore triggers.
                    collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);
                    if (collisions.Length > 0)
                    {
                        pass = true;
                    }
                }

                if (pass)
                {
                    w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                    yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                    tempSituatePos.x = xPos + bc.offset.x;
                    tempSituatePos.y = yPos + bc.offset.y;
                }
                else
                {
                    GameObject obj = Instantiate(characterObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                    obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                    // Mutations start at grade 1, with a default id and a gen id drawn from the
                    // stage's rate tables. The matching gen data may add a mask and a suit (id 0
                    // adds nothing) and sets the starting pollution level.
                    int defaultId = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationDefault);
                    int genId = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationSetRate);
                    CharacterManager.TempCharacterOwn tempchar = CharacterManager.GetInst().CreateTempCharacterOwn(defaultId);

                    tempchar.m_pData.m_iGrade = 1;

                    for (int k = 0; k < CharacterManager.GetInst().m_lMutationGenDataList.Count; k++)
                    {
                        if (CharacterManager.GetInst().m_lMutationGenDataList[k].m_iId == genId)
                        {
                            CharacterManager.MutationGenData data = CharacterManager.GetInst().m_lMutationGenDataList[k];

                            if (data.m_aMaskId.Length != 0)
                            {
                                int index = data.m_aMaskId[Random.Range(0, data.m_aMaskId.Length - 1)];
                                if (index != 0)
                                {
                                    ItemManager.Item item = new ItemManager.Item();
                                    item.m_iId = index;
                                    item.m_iCount = 1;
                                    tempchar.m_lEquipItem.Add(item);
                                }
                            }

                            if (data.m_aSuitId.Length != 0)
                            {
                                int index = data.m_aSuitId[Random.Range(0, data.m_aSuitId.Length - 1)];
                                if (index != 0)
                                {
                                    ItemManager.Item item = new ItemManager.Item();
                                    item.m_iId = index;
                                    item.m_iCount = 1;
                                    tempchar.m_lEquipItem.Add(item);
                                }
                            }

                            tempchar.m_pData.m_iStartPollutionLevel = SubUtill.GetTwoArrayRandomValue(data.m_aStartPollutionLevel);
                            break;
                        }
                    }

                    obj.GetComponent<CharacterObj>().m_pTempCharacterOwn = tempchar;

                    // Every rescuable character gets the stage's rescue time.
                    obj.GetComponent<CharacterObj>().SetRescueTime(stageData.m_fRescueTime);
                    stage.m_pCharacterObjs.Add(obj.GetComponent<CharacterObj>());

                    break;
                }
            }
        }

        // Citizens use the same rejection loop but start at grade 2, and their gen data sets no
        // pollution level.
        int citizenCnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenCntRate);
        for (int i = 0; i < citizenCnt; i++)
        {
            int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
            float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

            Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);
            
            int j = 0;
            while (true)
            {
                if (j > 1000)
                {
                    m_isCitizenBreak = true;
                    break;
                }
                j++;

                bool pass = false;

                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }
                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                Collider2D[] collisions;
                if (!pass)
                {
                    collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);
                    if (collisions.Length > 0)
                    {
                        pass = true;
                    }
                }

                if (pass)
                {
                    w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                    yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                    tempSituatePos.x = xPos + bc.offset.x;
                    tempSituatePos.y = yPos + bc.offset.y;
                }
                else
                {
                    GameObject obj = Instantiate(characterObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                    obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                    int defaultId = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenDefault);
                    int genId = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenSetRate);
                    CharacterManager.TempCharacterOwn tempchar = CharacterManager.GetInst().CreateTempCharacterOwn(defaultId);
                    tempchar.m_pData.m_iGrade = 2;

                    for (int k = 0; k < CharacterManager.GetInst().m_lCitizenGenDataList.Count; k++)
                    {
                        if (CharacterManager.GetInst().m_lCitizenGenDataList[k].m_iId == genId)
                        {
                            CharacterManager.CitizenGenData data = CharacterManager.GetInst().m_lCitizenGenDataList[k];

                            if (data.m_aMaskId.Length != 0)
                            {
                                int index = data.m_aMaskId[Random.Range(0, data.m_aMaskId.Length - 1)];
                                if (index != 0)
                                {
                                    ItemManager.Item item = new ItemManager.Item();
                                    item.m_iId = index;
                                    item.m_iCount = 1;
                                    tempchar.m_lEquipItem.Add(item);
                                }
                            }
                            if(data.m_aSuitId.Length != 0)
                            {
                                int index = data.m_aSuitId[Random.Range(0, data.m_aSuitId.Length - 1)];
                                if (index != 0)
                                {
                                    ItemManager.Item item = new ItemManager.Item();
                                    item.m_iId = index;
                                    item.m_iCount = 1;
                                    tempchar.m_lEquipItem.Add(item);
                                }
                            }
                            break;
                        }
                    }

                    obj.GetComponent<CharacterObj>().m_pTempCharacterOwn = tempchar;

                    obj.GetComponent<CharacterObj>().SetRescueTime(stageData.m_fRescueTime);
                    stage.m_pCharacterObjs.Add(obj.GetComponent<CharacterObj>());

                    break;
                }
            }
        }

        // Adds the requested counts rather than the number actually placed.
        m_iRescueTotalCnt += (mutationCnt + citizenCnt);
    }

    //아이템 박스 랜덤 생성
    void RandomSituateItemBox(Stage stage, StageManager.StageData stageData)
    {
        // Clears this stage's boxes before refilling; buff boxes placed afterwards join the same
        // list.
        for (int i = 0; i < stage.m_pItemBoxObjs.Count; i++)
        {
            DestroyImmediate(stage.m_pItemBoxObjs[i]);
        }
        stage.m_pItemBoxObjs.Clear();

        for (int i = 0; i < stageData.m_iItemBoxCnt; i++)
        {
            // Each box picks a random prefab id from the theme's item box list, so its collider
            // footprint can differ from box to box.
            MapManager.ThemaData pData = MapManager.GetInst().GetMapThemaData(MapManager.GetInst().GetNowSelectMap().m_iThemaId);
            int index = pData.m_aItemBoxIds[Random.Range(0, pData.m_aItemBoxIds.Length)];

            Object boxObj = ResourcesManager.GetInst().GetItemBoxResources(index.ToString());
            BoxCollider2D bc = (boxObj as GameObject).GetComponent<BoxCollider2D>();

            int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
            float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

            Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

            int j = 0;
            while (true)
            {
                if(j > 1000)
                {
                    m_isBoxBreak = true;
                    break;
                }
                j++;

                bool pass = false;

                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }
                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                Collider2D[] collisions;
                if (!pass)
                {
                    // As with citizens, any collider, triggers included, blocks the spot.
                    collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);
                    if (collisions.Length > 0)
                    {
                        pass = true;
                    }
                }

                if (pass)
                {
                    w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                    yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                    tempSituatePos.x = xPos + bc.offset.x;
                    tempSituatePos.y = yPos + bc.offset.y;
                }
                else
                {
                    GameObject obj = Instantiate(boxObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                    obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
                    // The box opening time comes from the stage data.
                    obj.GetComponent<BoxObj>().SetOpenTime(stageData.m_fItemBoxOpenTime);
                    stage.m_pItemBoxObjs.Add(obj.GetComponent<BoxObj>());
                    break;
                }
            }
        }
    }

    //홍보 상자 랜덤 배치
    void RandomSituateAdBox(Stage stage)
    {
        // Picks an ad box type from the map's rate table and places one with the same rejection
        // loop; a failure sets the shared box flag. The instance is initialised with its ad box
        // data but is not stored in the stage's lists.
        int index = SubUtill.GetTwoArrayRandomValue(MapManager.GetInst().GetNowSelectMap().m_aAdBoxSetRate);
        MapManager.InGameAdBoxData pData = MapManager.GetInst().GetInGameAdBoxData(index);

        Object boxObj = ResourcesManager.GetInst().GetAdBoxResources(pData.m_strResName);
        BoxCollider2D bc = (boxObj as GameObject).GetComponent<BoxCollider2D>();

        int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
        int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

        float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
        float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

        Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

        int j = 0;
        while (true)
        {
            if (j > 1000)
            {
                m_isBoxBreak = true;
                break;
            }
            j++;

            bool pass = false;

            if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                {
                    pass = true;
                }
            }

            if (!pass)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }
            }
            if (!pass)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }
            }

            Collider2D[] collisions;
            if (!pass)
            {
                collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);
                if (collisions.Length > 0)
                {
                    pass = true;
                }
            }

            if (pass)
            {
                w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                tempSituatePos.x = xPos + bc.offset.x;
                tempSituatePos.y = yPos + bc.offset.y;
            }
            else
            {
                GameObject obj = Instantiate(boxObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
                obj.GetComponent<AdBoxObj>().Init(pData);
                break;
            }
        }
    }

    //버프 박스 랜덤 배치
    void RandomSituateBuffBox(Stage stage, StageManager.StageData stageData)
    {
        // Buff boxes use the theme's buff box ids and the stage's buff box open time, and are
        // added to m_pItemBoxObjs alongside item boxes. The list is not cleared here;
        // RandomSituateItemBox, which MapInit calls just before, clears it.
        for (int i = 0; i < stageData.m_iBuffBoxCnt; i++)
        {
            MapManager.ThemaData pData = MapManager.GetInst().GetMapThemaData(MapManager.GetInst().GetNowSelectMap().m_iThemaId);
            int index = pData.m_aBuffBoxIds[Random.Range(0, pData.m_aBuffBoxIds.Length)];

            Object boxObj = ResourcesManager.GetInst().GetBuffBoxResources(index.ToString());

            BoxCollider2D bc = (boxObj as GameObject).GetComponent<BoxCollider2D>();

            int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
            float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

            Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

            int j = 0;
            while (true)
            {
                if (j > 1000)
                {
                    m_isBoxBreak = true;
                    break;
                }
                j++;

                bool pass = false;

                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }
                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                Collider2D[] collisions;
                if (!pass)
                {
                    collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);
                    if (collisions.Length > 0)
                    {
                        pass = true;
                    }
                }

                if (pass)
                {
                    w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                    yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                    tempSituatePos.x = xPos + bc.offset.x;
                    tempSituatePos.y = yPos + bc.offset.y;
                }
                else
                {
                    GameObject obj = Instantiate(boxObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                    obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
                    obj.GetComponent<BoxObj>().SetOpenTime(stageData.m_fBuffBoxOpenTime);
                    stage.m_pItemBoxObjs.Add(obj.GetComponent<BoxObj>());
                    break;
                }
            }
        }
    }

    //버프 랜덤 배치
    void RandomSituateBuff(Stage stage, StageManager.StageData stageData)
    {
        // Clears earlier floating buffs, then places a count drawn from m_aBuffCntRate, each with
        // an id drawn from m_aBuffSetRate.
        for (int i = 0; i < stage.m_pBuffObjs.Count; i++)
        {
            DestroyImmediate(stage.m_pBuffObjs[i]);
        }
        stage.m_pBuffObjs.Clear();

        int buffCnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aBuffCntRate);

        for (int i = 0; i < buffCnt; i++)
        {
            int index = SubUtill.GetTwoArrayRandomValue(stageData.m_aBuffSetRate);

            BoxCollider2D bc = m_pInGameBuff.GetComponent<BoxCollider2D>();

            int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
            float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

            Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

            int j = 0;
            while (true)
            {
                if (j > 1000)
                {
                    m_isBuffBreak = true;
                    break;
                }

                j++;

                bool pass = false;

                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                if (!pass)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }
                }

                Collider2D[] collisions;
                if (!pass)
                {
                    // Only non-trigger colliders block a buff, so a buff may sit inside a trigger
                    // zone.
                    collisions = Physics2D.OverlapBoxAll(tempSituatePos, bc.size, 0);

                    for (int k = 0; k < collisions.Length; k++)
                    {
                        if (!collisions[k].isTrigger)
                        {
                            pass = true;
                            break;
                        }
                    }
                }

                if (pass)
                {
                    w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                    yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                    tempSituatePos.x = xPos + bc.offset.x;
                    tempSituatePos.y = yPos + bc.offset.y;
                }
                else
                {
                    // Buffs are parented to the map root rather than its Object child, at 0.9
                    // scale.
                    GameObject obj = Instantiate(m_pInGameBuff, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                    obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform);
                    obj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    obj.GetComponent<BuffObj>().Init(index);
                    stage.m_pBuffObjs.Add(obj.GetComponent<BuffObj>());
                    break;
                }
            }
        }
    }

    //몬스터 랜덤 배치
    void RandomSituateMonster(Stage stage, StageManager.StageData stageData)
    {
        // Clears the stage's monsters and picks one monster set from the stage's rate table. For
        // each row of that set, it spawns the monster id in column 0 as many times as column 1
        // gives.
        for (int i = 0; i < stage.m_pMonsters.Count; i++)
        {
            DestroyImmediate(stage.m_pMonsters[i]);
        }
        stage.m_pMonsters.Clear();

        int index = SubUtill.GetTwoArrayRandomValue(stageData.m_aMonsterSetRate);

        for (int k = 0; k < MonsterManager.GetInst().GetMonsterSetData(index).m_aSet.GetLength(0); k++)
        {
            int cntTemp = MonsterManager.GetInst().GetMonsterSetData(index).m_aSet[k, 0];

            for (int i = 0; i < MonsterManager.GetInst().GetMonsterSetData(index).m_aSet[k, 1]; i++)
            {
                GameObject monsterObj = ResourcesManager.GetInst().GetMonsterResources(MonsterManager.GetInst().GetMonsterData(cntTemp).m_strResName) as GameObject;

                // The capsule is checked as a box for the middle plus a circle at each end. A
                // capsule 2 wide and 1 high gives a 1x1 box and circles of radius 0.5 at x offsets
                // of -0.5 and +0.5.
                CapsuleCollider2D bc = monsterObj.GetComponent<CapsuleCollider2D>();

                int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

                int j = 0;
                while (true)
                {
                    if(j > 1000)
                    {
                        m_isMonsterBreak = true;
                        break;
                    }

                    j++;

                    bool pass = false;

                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                        {
                            pass = true;
                        }
                    }

                    if (!pass)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                        {
                            if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                            {
                                pass = true;
                            }
                        }
                    }
                    if (!pass)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                        {
                            if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                            {
                                pass = true;
                            }
                        }
                    }

                    //몸통
                    Collider2D[] collisions;
                    if (!pass)
                    {
                        collisions = Physics2D.OverlapBoxAll(tempSituatePos, new Vector2(bc.size.x - bc.size.y, bc.size.y), 0);
                        for (int kk = 0; kk < collisions.Length; kk++)
                        {
                            if (!collisions[kk].isTrigger)
                            {
                                pass = true;
                                break;
                            }
                        }
                    }
                    //머리
                    if (!pass)
                    {
                        collisions = Physics2D.OverlapCircleAll(new Vector2(tempSituatePos.x - (bc.size.x * 0.5f - bc.size.y * 0.5f), tempSituatePos.y), bc.size.y * 0.5f);
                        for (int kk = 0; kk < collisions.Length; kk++)
                        {
                            if (!collisions[kk].isTrigger)
                            {
                                pass = true;
                                break;
                            }
                        }
                    }
                    //엉덩이
                    if (!pass)
                    {
                        collisions = Physics2D.OverlapCircleAll(new Vector2(tempSituatePos.x + (bc.size.x * 0.5f - bc.size.y * 0.5f), tempSituatePos.y), bc.size.y * 0.5f);
                        for (int kk = 0; kk < collisions.Length; kk++)
                        {
                            if (!collisions[kk].isTrigger)
                            {
                                pass = true;
                                break;
                            }
                        }
                    }

                    if (pass)
                    {
                        w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                        h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                        xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                        yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                        tempSituatePos.x = xPos + bc.offset.x;
                        tempSituatePos.y = yPos + bc.offset.y;
                    }
                    else
                    {
                        // Each monster gets its id, this controller, a fresh buff list and its
                        // TargetCollider child, which RemainMonsterArrowUpdate aims at.
                        GameObject obj = Instantiate(monsterObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                        obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                        obj.GetComponent<Monster>().SetId(cntTemp);
                        obj.GetComponent<Monster>().SetPlayScene(this);
                        obj.GetComponent<Monster>().m_isBoss = false;
                        obj.GetComponent<Monster>().m_lBuffList = new List<Buff>();
                        obj.GetComponent<Monster>().m_pTargetCollider = obj.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>();
                        stage.m_pMonsters.Add(obj.GetComponent<Monster>());
                        break;
                    }
                }                
            }
        }
    }

    //보스 몬스터 생성
    void RandomSituateBossMonster(Stage stage, int monsterId)
    {
        // Uses the same capsule placement as regular monsters, for a single boss with m_isBoss
        // set. After more than 1000 tries the monster flag is set and no boss appears.
        GameObject monsterObj = ResourcesManager.GetInst().GetMonsterResources(MonsterManager.GetInst().GetMonsterData(monsterId).m_strResName) as GameObject;

        CapsuleCollider2D bc = monsterObj.GetComponent<CapsuleCollider2D>();

        int w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
        int h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

        float xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
        float yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

        Vector2 tempSituatePos = new Vector2(xPos + bc.offset.x, yPos + bc.offset.y);

        int i = 0;
        while (true)
        {
            if(i > 1000)
            {
                m_isMonsterBreak = true;
                break;
            }
            i++;

            bool pass = false;

            if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(w, h).collData.type != 0)
                {
                    pass = true;
                }
            }

            if (!pass)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }
            }
            if (!pass)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(w, h) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(w, h).collData.type != 0)
                    {
                        pass = true;
                    }
                }
            }

            //몸통
            Collider2D[] collisions;
            if (!pass)
            {
                collisions = Physics2D.OverlapBoxAll(tempSituatePos, new Vector2(bc.size.x - bc.size.y, bc.size.y), 0);
                for (int j = 0; j < collisions.Length; j++)
                {
                    if (!collisions[j].isTrigger)
                    {
                        pass = true;
                        break;
                    }
                }
            }
            //머리
            if (!pass)
            {
                collisions = Physics2D.OverlapCircleAll(new Vector2(tempSituatePos.x - (bc.size.x * 0.5f - bc.size.y * 0.5f), tempSituatePos.y), bc.size.y * 0.5f);
                for (int j = 0; j < collisions.Length; j++)
                {
                    if (!collisions[j].isTrigger)
                    {
                        pass = true;
                        break;
                    }
                }
            }
            //엉덩이
            if (!pass)
            {
                collisions = Physics2D.OverlapCircleAll(new Vector2(tempSituatePos.x + (bc.size.x * 0.5f - bc.size.y * 0.5f), tempSituatePos.y), bc.size.y * 0.5f);
                for (int j = 0; j < collisions.Length; j++)
                {
                    if (!collisions[j].isTrigger)
                    {
                        pass = true;
                        break;
                    }
                }
            }

            if (pass)
            {
                w = Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                h = Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                xPos = (w * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f);
                yPos = (h * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y) + (stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f);

                tempSituatePos.x = xPos + bc.offset.x;
                tempSituatePos.y = yPos + bc.offset.y;
            }
            else
            {
                GameObject obj = Instantiate(monsterObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity) as GameObject;
                obj.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                obj.GetComponent<Monster>().SetId(monsterId);
                obj.GetComponent<Monster>().SetPlayScene(this);
                obj.GetComponent<Monster>().m_isBoss = true;
                obj.GetComponent<Monster>().m_lBuffList = new List<Buff>();
                obj.GetComponent<Monster>().m_pTargetCollider = obj.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>();

                stage.m_pMonsters.Add(obj.GetComponent<Monster>());
                break;
            }
        }
    }

    //루비 생성
    public void DropRuby(Transform trans)
    {
        //몇 개 드랍할 것인지 판단
        float fRandomResult = Random.Range(0.1f, 100f);

        // Each level the character is above the map's level lowers the stage ruby rate by
        // EXPLORE_RUBY_MINUS_RATE, parsed culture-invariant, with the result floored at 0. For
        // example, a rate of 20, character level 7, map level 5 and a step of 2.5 give 15; the
        // roll in [0.1, 100) must then be at or below 15.
        int iLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp()) - MapManager.GetInst().GetNowSelectMap().m_iLevel;
        float fMinusRate = 0;

        if(iLevel > 0)
        {
            fMinusRate = iLevel * float.Parse(GlobalManager.GetInst().GetConstValue("EXPLORE_RUBY_MINUS_RATE"), System.Globalization.CultureInfo.InvariantCulture);
        }

        float fRudyRate = StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fRubyRate - fMinusRate;
        if (fRudyRate < 0f)
        {
            fRudyRate = 0f;
        }

        if (fRandomResult <= fRudyRate)
        {
            // Int Random.Range excludes the maximum, so amounts run from m_iMinRuby to m_iMaxRuby
            // - 1.
            int randRubyAmount = Random.Range(StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMinRuby, StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMaxRuby);

            int iCnt = 0;
            // Tries up to 101 random directions 0.8 to 1 unit away. A direction is rejected when
            // the ray from the drop point hits an Untagged, NextPos or PrevPos collider; isOk set
            // to true marks such a rejected direction. If all tries fail, no ruby drops.
            while (true)
            {
                if(iCnt > 100)
                {
                    SubUtill.ShowLog("drop ruby break");
                    break;
                }

                iCnt++;

                Ray2D ray = new Ray2D(trans.position, Vector2.zero);

                Vector2 pos = trans.position;
                Vector2 targetPos = pos + SubUtill.GetRandomMoveDir() * Random.Range(0.8f, 1f);
                Vector3 dis = (Vector3)targetPos - trans.position;
                // The z offset is y times 0.1, which keeps the y-to-z depth rule after the
                // relative move.
                dis.z = dis.y * 0.1f;

                RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetPos - pos, Vector2.Distance(targetPos, pos));
                bool isOk = false;
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.CompareTag("Untagged") || hits[i].collider.CompareTag("NextPos") || hits[i].collider.CompareTag("PrevPos"))
                    {
                        isOk = true;
                        break;
                    }
                }

                if (!isOk)
                {
                    GameObject rubyObj = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                    // The pickup's collider stays off while it scales from 0.5 to 1 and moves over
                    // 0.5 s, and is enabled when the move completes.
                    rubyObj.GetComponent<BoxCollider2D>().enabled = false;
                    rubyObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                    rubyObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    rubyObj.transform.DOScale(Vector3.one, 0.5f);
                    rubyObj.transform.DOMove(dis, 0.5f).SetRelative().OnComplete(() =>
                    {
                        rubyObj.GetComponent<BoxCollider2D>().enabled = true;
                    });

                    ItemObj itemObj = rubyObj.GetComponent<ItemObj>();
                    ItemObj.Item item = new ItemObj.Item();
                    item.m_iType = ItemObj.Type.Ruby;
                    item.m_iRefId = 0;
                    item.m_iRef = randRubyAmount;
                    itemObj.Init(item);

                    break;
                }
            }
        }
    }

    //골드 생성
    public void DropGold(Transform trans)
    {
        // The roll is 1..100 inclusive, and gold drops at or below m_iGoldRate; for example, a
        // rate of 30 drops on 30 of the 100 values.
        int iDropGold = Random.Range(1, 101);

        if (iDropGold <= StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iGoldRate)
        {
            int randGoldAmount = Random.Range(StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMinGold, StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMaxGold);

            // Same direction search as DropRuby, with isCont true meaning the direction is
            // rejected and retried.
            bool isCont = true;
            Vector2 pos;
            Vector2 targetPos = Vector2.zero;
            Vector3 dis = Vector3.zero;
            int iCnt = 0;
            while (isCont)
            {
                if(iCnt > 100)
                {
                    SubUtill.ShowLog("drop gold break");
                    break;
                }

                iCnt++;

                Ray2D ray = new Ray2D(trans.position, Vector2.zero);

                pos = trans.position;
                targetPos = pos + SubUtill.GetRandomMoveDir() * Random.Range(0.8f, 1f);
                dis = (Vector3)targetPos - trans.position;
                dis.z = dis.y * 0.1f;

                RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetPos - pos, Vector2.Distance(targetPos, pos));
                isCont = false;
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].collider.CompareTag("Untagged") || hits[i].collider.CompareTag("NextPos") || hits[i].collider.CompareTag("PrevPos"))
                    {
                        isCont = true;
                        break;
                    }
                }

                if (!isCont)
                {
                    GameObject goldObj = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                    goldObj.GetComponent<BoxCollider2D>().enabled = false;
                    goldObj.transform.SetParent(m_pNowStage.m_pMap.transform);

                    goldObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    goldObj.transform.DOScale(Vector3.one, 0.5f);
                    goldObj.transform.DOMove(dis, 0.5f).SetRelative().OnComplete(() =>
                    {
                        goldObj.GetComponent<BoxCollider2D>().enabled = true;
                    });

                    ItemObj itemObj = goldObj.GetComponent<ItemObj>();
                    ItemObj.Item item = new ItemObj.Item();
                    item.m_iType = ItemObj.Type.Gold;
                    item.m_iRefId = 0;
                    item.m_iRef = randGoldAmount;
                    itemObj.Init(item);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Draws a count from cntRate, then one item id from setRate for each drop, so ids can repeat.
    /// </summary>
    public void DropItemSet(Transform trans, int[,] cntRate, int[,] setRate)
    {
        int cnt = SubUtill.GetTwoArrayRandomValue(cntRate);

        for (int i = 0; i < cnt; i++)
        {
            int id = SubUtill.GetTwoArrayRandomValue(setRate);

            DropItem(trans, id);
        }
    }

    //아이템 드랍
    public void DropItem(Transform trans, int id)
    {
        // Drops one unit of the given item id using the same direction search; after 101
        // rejections nothing drops.
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(id);

        bool isCont = true;
        Vector2 pos;
        Vector2 targetPos = Vector2.zero;
        Vector3 dis = Vector3.zero;

        int j = 0;
        while (isCont)
        {
            if(j > 100)
            {
                SubUtill.ShowLog("drop item break");
                break;
            }
            j++;
            Ray2D ray = new Ray2D(trans.position, Vector2.zero);

            pos = trans.position;
            targetPos = pos + SubUtill.GetRandomMoveDir() * Random.Range(0.8f, 1f);
            dis = (Vector3)targetPos - trans.position;
            dis.z = dis.y * 0.1f;

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetPos - pos, Vector2.Distance(targetPos, pos));

            isCont = false;

            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.CompareTag("Untagged") || hits[i].collider.CompareTag("NextPos") || hits[i].collider.CompareTag("PrevPos"))
                {
                    isCont = true;
                    break;
                }
            }

            if (!isCont)
            {
                GameObject itemObj = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                itemObj.GetComponent<BoxCollider2D>().enabled = false;
                itemObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                itemObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                itemObj.transform.DOScale(Vector3.one, 0.5f);
                itemObj.transform.DOMove(dis, 0.5f).SetRelative().OnComplete(() =>
                {
                    itemObj.GetComponent<BoxCollider2D>().enabled = true;
                });

                ItemObj item = itemObj.GetComponent<ItemObj>();
                ItemObj.Item i = new ItemObj.Item();
                i.m_iType = ItemObj.Type.Items;
                i.m_iRefId = itemData.m_iId;
                i.m_iRef = 1;
                item.Init(i);

                break;
            }
        }
    }

    public void DropBuffSet(Transform trans, int[,] cntRate, int[,] setRate)
    {
        int cnt = SubUtill.GetTwoArrayRandomValue(cntRate);

        for (int i = 0; i < cnt; i++)
        {
            int id = SubUtill.GetTwoArrayRandomValue(setRate);

            DropBuff(trans, id);
        }
    }

    public void DropBuff(Transform trans, int id)
    {
        // Same search for a buff pickup, which grows to 0.9 scale instead of 1 and is initialised
        // with the buff set id.
        BuffManager.BuffSetData data = BuffManager.GetInst().GetBuffPackData(id);
        bool isCont = true;
        Vector2 pos;
        Vector2 targetPos = Vector2.zero;
        Vector3 dis = Vector3.zero;

        int j = 0;
        while (isCont)
        {
            if(j > 100)
            {
                SubUtill.ShowLog("drop buff break");
                break;
            }
            j++;

            Ray2D ray = new Ray2D(trans.position, Vector2.zero);

            pos = trans.position;
            targetPos = pos + SubUtill.GetRandomMoveDir() * Random.Range(0.8f, 1f);
            dis = (Vector3)targetPos - trans.position;
            dis.z = dis.y * 0.1f;

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetPos - pos, Vector2.Distance(targetPos, pos));

            isCont = false;

            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.CompareTag("Untagged") || hits[i].collider.CompareTag("NextPos") || hits[i].collider.CompareTag("PrevPos"))
                {
                    isCont = true;
                    break;
                }
            }

            if (!isCont)
            {
                GameObject BuffObj = Instantiate(m_pInGameBuff, trans.position, Quaternion.identity);

                BuffObj.GetComponent<BoxCollider2D>().enabled = false;
                BuffObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                BuffObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                BuffObj.transform.DOScale(Vector3.one * 0.9f, 0.5f);
                BuffObj.transform.DOMove(dis, 0.5f).SetRelative().OnComplete(() =>
                {
                    BuffObj.GetComponent<BoxCollider2D>().enabled = true;
                });
                BuffObj.GetComponent<global::BuffObj>().Init(id);

                break;
            }
        }
    }
    /// <summary>
    /// The feedback panel is activated first and then asked to show the dialog; the two wrappers
    /// below follow the same order.
    /// </summary>
    public void OpenOkPanel(string str, UI_Ok.State state)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkPanel(str, state);
    }

    public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, System.Net.Json.JsonObjectCollection jsonData = null)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkCancelPanel(str, state, isImg, jsonData);
    }

    public void OpenLoadingPanel(string str)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenLoadingPanel(str);
    }

    public void CloseLoadingPanel()
    {
        m_pFeedBackPanel.CloseLoadingPanel();
    }

    /// <summary>
    /// Skips the tutorial directly when the player has already cleared it; otherwise the clear is
    /// first sent through the web request with a true flag.
    /// </summary>
    public void TutorialSkip()
    {
        if (PlayerManager.GetInst().m_isClearTutorial)
        {
            TutorialManager.Instance.SkipTutorial();
        }
        else
        {
            m_pPlayWebRequest.ClearTutorial(true);
        }
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes made by callers affect this run.
    /// </summary>
    public Dictionary<int, Stage> GetStageMap()
    {
        return m_dStageMap;
    }

    /// <summary>
    /// Always the same object as m_dStageMap[GetNowStageNum()].
    /// </summary>
    public Stage GetNowStage()
    {
        return m_pNowStage;
    }

    public int GetNowStageNum()
    {
        return m_iNowStage;
    }
}
