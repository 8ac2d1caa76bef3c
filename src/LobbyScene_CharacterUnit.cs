/*
 * Drives one lobby character on screen. It picks the Spine skeleton, keeps the status icons and
 * face in step with the character's data, and moves the unit between floors, work slots and the
 * elevator using DOTween sequences. SetStartState places the unit once: a battle run to the gate,
 * an explore wait by the gate, a random walk, or straight into its work slot. Later moves go
 * through SetNextPos, which starts a move at once only in the Normal or SlotEntry state and
 * otherwise parks the target in m_pRemainPos. A move is a chain of sequence callbacks. MoveStart
 * leads either to the elevator path (MoveNowFloorElevator, ElevatorWait, then the public
 * InElevator and OutElevator steps) or to MoveDestinationPos, whose arrival chooses what comes
 * next. m_pMoveSequence, m_pNextPos and m_eCharacterMoveState are shared by all these steps.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class LobbyScene_CharacterUnit : MonoBehaviour
{
    /// <summary>
    /// The active skeleton. Init points it at either the mutation or the people skeleton, and every
    /// animation, flip and costume call in this class goes through it.
    /// </summary>
    [HideInInspector] public SkeletonAnimation m_pSkeletonAnim;
    public SkeletonAnimation m_pPeopleSkeletonAnim;
    public SkeletonAnimation m_pMutationSkeletonAnim;
    public GameObject m_pCureCompleteIcon;
    public GameObject m_pRandomEventIcon;
    public GameObject m_pHpLackIcon;
    public GameObject m_pDesireIcon;
    public GameObject m_pLevelUpIcon;
    public TextMeshOutLine m_pTextMesh;

    /// <summary>
    /// Base speeds in local units per second. SetMoveSpeed copies them for walking or triples them
    /// for running; the battle run in SetStartState uses double.
    /// </summary>
    public float m_fMoveXBaseSpeed;
    public float m_fMoveYBaseSpeed;
    float m_fMoveXNowSpeed;
    float m_fMoveYNowSpeed;

    /// <summary>
    /// Animation name, "walk" or "run", chosen by SetMoveSpeed and replayed whenever the unit
    /// starts moving again after a pause at the elevator.
    /// </summary>
    string m_strWalkState;

    /// <summary>
    /// Base depth. Positions use m_fBaseZPos + y as z, so depth follows the vertical position: a
    /// walk line at y 0.5 gives z -2.5.
    /// </summary>
    [HideInInspector] public float m_fBaseZPos = -3f;

    LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// Current movement chain. Most move steps replace it with a new sequence, and SetNextPos kills
    /// it before starting a new move.
    /// </summary>
    [HideInInspector] public Sequence m_pMoveSequence;
    /// <summary>
    /// Used only by StartShotAnimation to time a one-off animation before the slot animations are
    /// applied again.
    /// </summary>
    [HideInInspector] public Sequence m_pAnimationSequence;

    /// <summary>
    /// Read by SetNextPos to decide whether a new target starts now or waits. MoveStart, InElevator
    /// and OutElevator also read it to pick their branches.
    /// </summary>
    CharacterMoveState m_eCharacterMoveState;

    /// <summary>
    /// The target being worked toward. Completion callbacks read it when they fire, so replacing it
    /// changes where a running chain ends up.
    /// </summary>
    NextPos m_pNextPos;
    /// <summary>
    /// Holds at most one target while the unit is busy. A later SetRemainPos overwrites an earlier
    /// one, and arrival points consume it through SetRemainNextMove.
    /// </summary>
    NextPos m_pRemainPos;

    /// <summary>
    /// A target floor and local position, plus a destination type that sets the move speed and what
    /// happens on arrival.
    /// </summary>
    public class NextPos
    {
        /// <summary>
        /// FreeMove and BanishMove walk at base speed. The other three types run at triple speed,
        /// as set in SetMoveSpeed.
        /// </summary>
        public enum DestinationType
        {
            FreeMove,
            BanishMove,
            ExploreReturn,
            NormalSlotEntry,
            GateSlotEntry,
        }

        public DestinationType m_eMoveState;

        public int m_iFloor;
        public Vector2 m_vPos;
    }

    /// <summary>
    /// Movement phase of the unit. Only Normal and SlotEntry let SetNextPos start a new move at
    /// once.
    /// </summary>
    public enum CharacterMoveState
    {
        Normal,
        SlotEntry,
        SlotMove,
        ElevatorGateWait,
        ElevatorNormalWait,
        ElevatorMove,
        ElevatorEntry,
    }

    // m_iBattleStep 값. 1: 게이트로 달려가는 중.
    public enum BattleStep
    {
        eGOTO_TARGET = 2,   // 게이트 도착, 공격중
        eEND = 3,
    }

    [HideInInspector] public CharacterManager.CharacterOwn m_pCharacterOwn;

    /// <summary>
    /// Floor number that is passed to GetRoomByNowFloor to find the room the unit stands in.
    /// </summary>
    [HideInInspector] public int m_iNowFloor;

    // BattleEnb
    [HideInInspector] public float m_fBattleTimer;
    /// <summary>
    /// Set to 1 when SetStartState starts the battle run, and to 2 in the callback that begins the
    /// attack animation at the gate.
    /// </summary>
    [HideInInspector] public int m_iBattleStep;

    /// <summary>
    /// While true, UpdateState leaves the level-up icon as it is.
    /// </summary>
    [HideInInspector] public bool m_isRandomEvent;

    /// <summary>
    /// The AudioSource component added to this object in Init; the battle attack sound plays on it.
    /// </summary>
    [HideInInspector] public AudioSource m_pAudioSources;
    [HideInInspector] public string m_strAttackSoundName;

    /// <summary>
    /// Must run before any other method. It creates m_pNextPos, stores the character data and
    /// scene, selects the skeleton, and applies the costumes and status.
    /// </summary>
    public void Init(CharacterManager.CharacterOwn characterOwn, LobbyScene_Controller scene)
    {
        m_pAudioSources = new AudioSource();
        m_pAudioSources = (AudioSource)gameObject.AddComponent(typeof(AudioSource));

        m_pNextPos = new NextPos();

        m_pCharacterOwn = characterOwn;

        // Grade 1 uses the mutation skeleton and every other grade uses the people skeleton; only
        // the chosen object is left active.
        if (m_pCharacterOwn.m_pData.m_iGrade == 1)
        {
            m_pMutationSkeletonAnim.gameObject.SetActive(true);
            m_pPeopleSkeletonAnim.gameObject.SetActive(false);
            m_pSkeletonAnim = m_pMutationSkeletonAnim;
        }
        else
        {
            m_pMutationSkeletonAnim.gameObject.SetActive(false);
            m_pPeopleSkeletonAnim.gameObject.SetActive(true);
            m_pSkeletonAnim = m_pPeopleSkeletonAnim;
        }

        m_pLobbyScene = scene;

        // The base costume is set first, then the equipment costume is applied on the same
        // skeleton.
        CharacterManager.GetInst().SetBaseCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData);
        CharacterManager.GetInst().SetEquipItemCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, m_pCharacterOwn.m_lEquipItem);
        UpdateState();

        // Plus HP is reset to zero every time a unit is created for this character.
        m_pCharacterOwn.m_iPlusHp = 0;
    }

    /// <summary>
    /// Icons are refreshed only in the player view point, but the face costume is set in every
    /// view.
    /// </summary>
    public void UpdateState()
    {
        // Grade 1 units show only the cure icon and always use the happy face.
        if (m_pCharacterOwn.m_pData.m_iGrade == 1)
        {
            if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
            {
                // The cure icon shows when the cure is complete or while a cure is in progress,
                // and is hidden otherwise.
                if (!CharacterManager.GetInst().GetIsCureComplete(m_pCharacterOwn))
                {
                    if (CharacterManager.GetInst().GetIsCure(m_pCharacterOwn))
                    {
                        m_pCureCompleteIcon.SetActive(true);
                    }
                    else
                    {
                        m_pCureCompleteIcon.SetActive(false);
                    }
                }
                else
                {
                    m_pCureCompleteIcon.SetActive(true);
                }
            }

            CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "happy");
        }
        else
        {
            if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
            {
                bool hpIconisActive = false;
                // HP below max shows the HP-lack icon. At full HP the cure icon is cleared first
                // and shown again only if the unit's assigned room has the rest type.
                if (CharacterManager.GetInst().GetNowHp(m_pCharacterOwn) < CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn))
                {
                    hpIconisActive = true;
                    m_pHpLackIcon.SetActive(true);
                }
                else
                {
                    m_pCureCompleteIcon.SetActive(false);

                    if (RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId) != null)
                    {
                        RoomManager.RoomFloorData characterRoom = RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId);

                        if (RoomManager.GetInst().GetRoomData(characterRoom.m_iShelterRoomId).m_iType == (int)RoomManager.ShelterRoomType.eRest)
                        {
                            m_pCureCompleteIcon.SetActive(true);
                        }
                    }

                    m_pHpLackIcon.SetActive(false);
                }

                bool desireIsActive = false;
                if (m_pCharacterOwn.m_iDesireId != 0)
                {
                    desireIsActive = true;
                    m_pDesireIcon.SetActive(true);
                }
                else
                {
                    m_pDesireIcon.SetActive(false);
                }

                // With both icons showing, HP sits at x -0.4 and desire at -0.2, side by side; a
                // single icon is placed at -0.3.
                if (hpIconisActive && desireIsActive)
                {
                    m_pHpLackIcon.transform.localPosition = new Vector3(-0.4f, 0.8f, 0);
                    m_pDesireIcon.transform.localPosition = new Vector3(-0.2f, 0.77f, 0);
                }
                else if (hpIconisActive)
                {
                    m_pHpLackIcon.transform.localPosition = new Vector3(-0.3f, 0.8f, 0);
                }
                else if (desireIsActive)
                {
                    m_pDesireIcon.transform.localPosition = new Vector3(-0.3f, 0.77f, 0);
                }

                // The level-up icon shows only when the unit is below max level and its current
                // exp has reached the threshold of its current level.
                if (!m_isRandomEvent)
                {
                    if (!CharacterManager.GetInst().IsMaxLevel(m_pCharacterOwn.GetExp()))
                    {
                        // The level is derived from total exp, and that level's m_iNextExp is
                        // compared with GetNowExp.
                        if (CharacterManager.GetInst().GetNowExp(m_pCharacterOwn) >= CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_pCharacterOwn.GetExp())).m_iNextExp)
                        {
                            m_pLevelUpIcon.SetActive(true);
                        }
                        else
                        {
                            m_pLevelUpIcon.SetActive(false);
                        }
                    }
                    else
                    {
                        m_pLevelUpIcon.SetActive(false);
                    }
                }
            }

            // Face priority: an active desire gives angry, then happiness at or below the
            // SAD_HAPPINESS constant gives sad, otherwise happy. int.Parse throws if that constant
            // is not an integer string.
            if (m_pCharacterOwn.m_iDesireId != 0)
            {
                CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "angry");
            }
            else if (CharacterManager.GetInst().GetNowHappinessRate(m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
            {
                CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "sad");
            }
            else
            {
                CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pCharacterOwn.m_pData, "happy");
            }
        }
    }

    /// <summary>
    /// Finds the child named HPBar and shows it. The first progress bar child gets the RP ratio and
    /// the second the HP ratio; for example, 30 of 60 HP gives 0.5.
    /// </summary>
    public void RefreshHPBar()
    {
        Transform hpBar = this.transform.Find("HPBar");
        hpBar.gameObject.SetActive(true);

        hpBar.GetChild(0).GetComponent<tk2dUIProgressBar>().Value = (float)m_pCharacterOwn.m_iRp / (float)CharacterManager.GetInst().GetMaxRp(m_pCharacterOwn);
        hpBar.GetChild(1).GetComponent<tk2dUIProgressBar>().Value = (float)m_pCharacterOwn.m_iHp / (float)CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn);
    }

    /// <summary>
    /// Places the unit when it first appears. A battle-enabled unit runs to the gate, a unit with
    /// no assigned room walks or waits by the gate, and an assigned unit goes straight into its
    /// slot.
    /// </summary>
    public void SetStartState()
    {
        UpdateState();

        // Null floor data means the character is not assigned to any room; battle-enabled units
        // take this branch even when assigned.
        if (RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId) == null || m_pCharacterOwn.m_isBattleEnb == true)
        {
            SetUnitState(CharacterMoveState.Normal);

            if (m_pCharacterOwn.m_isBattleEnb == true)
            {
                // Uses the first room whose type is battle. If none exists, m_iNowFloor keeps its
                // previous value.
                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
                {
                    if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == (int)(RoomManager.ShelterRoomType.eBattle))
                    {
                        m_iNowFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
                        break;
                    }
                }
                
                m_iBattleStep = 1;

                // Status icons are hidden and the HP bar is shown while the unit fights.
                m_pHpLackIcon.SetActive(false);
                m_pRandomEventIcon.SetActive(false);
                m_pDesireIcon.SetActive(false);
                m_pCureCompleteIcon.SetActive(false);

                RefreshHPBar();

                // FlipX true is the orientation that SetCharacterDirection uses for moving toward
                // larger x.
                m_pSkeletonAnim.Skeleton.FlipX = true;

                // Battle units line up leftward from x -4 by battle index; index 2 starts at -5.2.
                float xPos = -4 - (m_pCharacterOwn.m_iBattleIndex * 0.6f);
                float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

                m_pSkeletonAnim.AnimationState.SetAnimation(0, "run", true);

                this.transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
                transform.localPosition = new Vector3(xPos, yPos, m_fBaseZPos + yPos);

                // The tweens run in the fixed update loop, and the id ties the sequence to this
                // unit for DOTween lookups by id.
                m_pMoveSequence = DOTween.Sequence().SetUpdate(UpdateType.Fixed);
                m_pMoveSequence.id = this;

                float fGateCenterXPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x;
                // Spreads attackers up to 0.4 on either side of the gate centre.
                float moveXPos = fGateCenterXPos + PvPManager.GetInst().RandomRange(-0.4f, 0.4f);

                // Runs at double base speed, so duration = distance / (2 × base). Going from -5.2
                // to 0.1 at base 1 takes 5.3 / 2 = 2.65 s.
                m_pMoveSequence.Append(transform.DOLocalMoveX(moveXPos, Mathf.Abs(moveXPos - transform.localPosition.x) / (m_fMoveXBaseSpeed * 2f)).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed));

                m_pMoveSequence.AppendCallback(delegate
                {
                    // A unit that stops right of the centre is turned back toward it.
                    if (moveXPos > fGateCenterXPos) m_pSkeletonAnim.Skeleton.FlipX = false;
                });

                // Then steps 0.6 up toward the gate, taking 0.6 / (2 × base) seconds.
                m_pMoveSequence.Append(transform.DOLocalMoveY(yPos + 0.6f, 0.6f / (m_fMoveYBaseSpeed * 2f)).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed));

                m_pMoveSequence.AppendCallback(delegate
                {
                    // One random index picks the matching entry from both tables, so each weapon
                    // animation keeps its own sound.
                    int attackSoundNum = PvPManager.GetInst().RandomRange(0, 2);
                    string[] attackAnimTable = { "attack_bat", "attack_pipewrench", "attack_powersaw" };

                    string[] attackSoundTable = { "a1", "a2", "a3" };

                    m_strAttackSoundName = attackSoundTable[attackSoundNum];
                    SoundManager.Instance.PlayAudioSource(m_pAudioSources, m_strAttackSoundName, true);
                    m_pSkeletonAnim.AnimationState.SetAnimation(0, attackAnimTable[attackSoundNum], true);

                    m_iBattleStep = 2;
                });
            }
            else
            {
                // Elevator-type waiting characters roam a random floor like free walkers.
                if (m_pCharacterOwn.m_iExploreWaitType == (int)MissionManager.ExploreType.Elevator)
                {
                    m_iNowFloor = RoomManager.GetInst().GetRandomFloor();

                    float xPos = Random.Range(-2.8f, 2.8f);
                    float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

                    m_pSkeletonAnim.AnimationState.SetAnimation(0, "walk", true);

                    transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
                    transform.localPosition = new Vector3(xPos, yPos, m_fBaseZPos + yPos);

                    SetRandomNextMove();
                }
                else
                {
                    // The other explore-wait types start on the first battle-room floor.
                    for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
                    {
                        if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == (int)(RoomManager.ShelterRoomType.eBattle))
                        {
                            m_iNowFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
                            break;
                        }
                    }

                    // Idle means the unit is already waiting, so it is placed directly in the
                    // queue left of the gate door.
                    if (m_pCharacterOwn.m_iExploreWaitType == (int)MissionManager.ExploreType.Idle)
                    {
                        m_pSkeletonAnim.Skeleton.FlipX = true;

                        // Queue slot = door x minus 0.634 per character already waiting. With the
                        // door at x 2 and two waiting, x is 0.732; the counter then rises so the
                        // next unit stands further left.
                        float xPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x
                                - m_pLobbyScene.m_iExploreWaitCharacterCnt * 0.634f;
                        float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

                        m_pSkeletonAnim.AnimationState.SetAnimation(0, "idle", true);

                        transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
                        transform.localPosition = new Vector3(xPos, yPos, m_fBaseZPos + yPos);

                        m_pLobbyScene.m_iExploreWaitCharacterCnt++;

                        m_pNextPos.m_eMoveState = NextPos.DestinationType.ExploreReturn;
                        m_pNextPos.m_iFloor = m_iNowFloor;
                        m_pNextPos.m_vPos = new Vector2(xPos, yPos);
                    }
                    else if (m_pCharacterOwn.m_iExploreWaitType == (int)MissionManager.ExploreType.Start)
                    {
                        // Start is changed to Idle so this entrance runs only once; later
                        // SetStartState calls take the Idle branch.
                        m_pCharacterOwn.m_iExploreWaitType = (int)MissionManager.ExploreType.Idle;

                        // Starts offstage to the left, staggered by how many have started; the
                        // second starter begins at -4.634.
                        float xPos = -4 - (m_pLobbyScene.m_iExploreWaitStartCnt * 0.634f);
                        float yPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).GetWalkYPos();

                        transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform);
                        transform.localPosition = new Vector3(xPos, yPos, m_fBaseZPos + yPos);

                        // SetNextPos below kills this sequence straight away. The state was set to
                        // Normal above, so the move to the queue slot starts at once for grade 2
                        // units.
                        m_pMoveSequence = DOTween.Sequence();

                        // The queue slot is computed before the counters rise, using the same
                        // 0.634 spacing as the Idle branch.
                        float moveXPos = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).m_pElevatorDoorAnim.transform.localPosition.x
                                        - m_pLobbyScene.m_iExploreWaitCharacterCnt * 0.634f;

                        m_pLobbyScene.m_iExploreWaitCharacterCnt++;
                        m_pLobbyScene.m_iExploreWaitStartCnt++;

                        NextPos pos = new LobbyScene_CharacterUnit.NextPos();
                        pos.m_eMoveState = NextPos.DestinationType.ExploreReturn;
                        pos.m_iFloor = m_iNowFloor;
                        pos.m_vPos = new Vector2(moveXPos, yPos);

                        SetNextPos(pos);

                        // Runs only the first time, tracked in PlayerPrefs. It hides the basic
                        // panel, locks room scrolling, zooms onto this floor, holds, and then
                        // returns the camera.
                        if (PlayerPrefs.GetInt("FirstExploreReturn", 0) == 0)
                        {
                            PlayerPrefs.SetInt("FirstExploreReturn", 1);

                            m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(false);
                            m_pLobbyScene.SetRoomScrollLock(true);

                            Vector3 originCameraPos = Camera.main.transform.position;
                            float originCameraSize = Camera.main.orthographicSize;

                            Vector3 cameraPos = originCameraPos;
                            // The camera aims 1.3 left of the room's centre, at the room's height.
                            cameraPos.x = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform.position.x - 1.3f;
                            cameraPos.y = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor).transform.position.y;

                            Sequence cameraSeq = DOTween.Sequence();
                            cameraSeq.Append(Camera.main.transform.DOMove(cameraPos, 0.5f));
                            float size = originCameraSize;
                            // orthographicSize is tweened through a local getter and setter. The
                            // same variable carries the zoomed value of 4 into the zoom-out tween,
                            // so that tween starts from 4.
                            cameraSeq.Join(DOTween.To(() => size, (x) => { size = x; Camera.main.orthographicSize = size; }, 4f, 0.5f));
                            // Timeline: 0.5 s move and zoom in, 1.5 s hold, 0.5 s back, for 2.5 s
                            // in total.
                            cameraSeq.AppendInterval(1.5f);
                            cameraSeq.Append(Camera.main.transform.DOMove(originCameraPos, 0.5f));
                            cameraSeq.Join(DOTween.To(() => size, (x) => { size = x; Camera.main.orthographicSize = size; }, originCameraSize, 0.5f));
                            cameraSeq.AppendCallback(delegate
                            {
                                // Restores the saved camera position and size exactly, then
                                // unlocks scrolling and shows the panel again.
                                Camera.main.transform.position = originCameraPos;
                                Camera.main.orthographicSize = originCameraSize;

                                m_pLobbyScene.SetRoomScrollLock(false);
                                m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(true);

                                cameraSeq.Kill();
                            });
                            cameraSeq.Play();
                        }
                    }
                }
            }
        }
        else
        {
            // Assigned units: find the work-slot key held by this character, then the room slot
            // data entry with the same slot number, which gives the position.
            RoomManager.RoomFloorData workingShelterRoom = RoomManager.GetInst().GetIsCharacterFloorData(m_pCharacterOwn.m_iId);
            m_iNowFloor = workingShelterRoom.m_iNowFloor;

            bool isCheckSlot = false;

            foreach (var item in workingShelterRoom.m_dWorkSlotList)
            {
                if (item.Value.m_iId == m_pCharacterOwn.m_iId)
                {
                    for (int j = 0; j < RoomManager.GetInst().GetRoomSlotData(workingShelterRoom.m_iShelterRoomId).Count; j++)
                    {
                        int slotNum = RoomManager.GetInst().GetRoomSlotData(workingShelterRoom.m_iShelterRoomId)[j].m_iSlot;

                        if (item.Key == slotNum)
                        {
                            transform.SetParent(m_pLobbyScene.GetRoomById(workingShelterRoom.m_iId).transform);
                            m_pNextPos.m_iFloor = workingShelterRoom.m_iNowFloor;

                            // In a battle room the unit is placed 0.4 below the elevator door at z
                            // -1.5 and the target becomes GateSlotEntry. Other rooms place it at
                            // the slot position, with depth taken from y.
                            if (RoomManager.GetInst().GetRoomData(workingShelterRoom.m_iShelterRoomId).m_iType == (int)RoomManager.ShelterRoomType.eBattle)
                            {
                                Vector2 doorPos = m_pLobbyScene.GetRoomById(workingShelterRoom.m_iId).m_pElevatorDoorAnim.transform.localPosition;
                                transform.localPosition = new Vector3(doorPos.x, doorPos.y - 0.4f, -1.5f);

                                m_pNextPos.m_eMoveState = NextPos.DestinationType.GateSlotEntry;
                                m_pNextPos.m_vPos = new Vector2(doorPos.x, doorPos.y);
                            }
                            else
                            {
                                float slotX = RoomManager.GetInst().GetRoomSlotData(workingShelterRoom.m_iShelterRoomId)[j].m_aPosition[0];
                                float slotY = RoomManager.GetInst().GetRoomSlotData(workingShelterRoom.m_iShelterRoomId)[j].m_aPosition[1];

                                transform.localPosition = new Vector3(slotX, slotY, m_fBaseZPos + slotY);

                                m_pNextPos.m_eMoveState = NextPos.DestinationType.NormalSlotEntry;
                                m_pNextPos.m_vPos = new Vector2(slotX, slotY);
                            }

                            // The flag lets the outer foreach stop once the slot is found.
                            isCheckSlot = true;
                            break;
                        }
                    }
                }

                if (isCheckSlot)
                {
                    break;
                }
            }

            // Sets the SlotEntry state and plays the slot's work animation.
            SetSlotAnimation(workingShelterRoom);
        }
    }

    /// <summary>
    /// Plays the named animation looped on the given track and kills any running timer first. After
    /// one play of that animation, the slot animations are applied again by passing every floor.
    /// </summary>
    public void StartShotAnimation(int index, string name)
    {
        if (m_pAnimationSequence != null && m_pAnimationSequence.IsPlaying())
        {
            m_pAnimationSequence.Kill();
        }

        m_pAnimationSequence = DOTween.Sequence();

        m_pSkeletonAnim.AnimationState.SetAnimation(index, name, true);

        // The wait lasts one play of the named animation, taken from the skeleton data.
        m_pAnimationSequence.AppendInterval(m_pSkeletonAnim.Skeleton.Data.FindAnimation(name).Duration);

        m_pAnimationSequence.AppendCallback(delegate
        {
            // Only the floor holding this character's slot changes the animation, but each call
            // also sets the state to SlotEntry.
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
            {
                SetSlotAnimation(RoomManager.GetInst().m_lRoomFloorData[i]);
            }
        });
    }

    /// <summary>
    /// Sets the state to SlotEntry before searching, whether or not this floor holds the character.
    /// </summary>
    void SetSlotAnimation(RoomManager.RoomFloorData floorData)
    {
        SetUnitState(CharacterMoveState.SlotEntry);

        foreach (var item in floorData.m_dWorkSlotList)
        {
            if (item.Value.m_iId == m_pCharacterOwn.m_iId)
            {
                for (int i = 0; i < RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId).Count; i++)
                {
                    if (item.Key == RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iSlot)
                    {
                        // A random 0.9–1.1 playback speed per unit keeps units in the same
                        // animation out of lockstep.
                        m_pSkeletonAnim.timeScale = Random.Range(0.9f, 1.1f);

                        // Slot direction 1 gives FlipX true; any other value gives false.
                        if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iDirection == 1)
                        {
                            m_pSkeletonAnim.Skeleton.FlipX = true;
                        }
                        else
                        {
                            m_pSkeletonAnim.Skeleton.FlipX = false;
                        }

                        // Animation types 1–9 map to cure, work, recovery and the work_ variants;
                        // any other type leaves the current animation playing.
                        if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 1)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "cure", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 2)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 3)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "recovery", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 4)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_bag", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 5)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_milk", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 6)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_mine", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 7)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_steamengine", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 8)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_iron", true);
                        }
                        else if (RoomManager.GetInst().GetRoomSlotData(floorData.m_iShelterRoomId)[i].m_iAnimationtype == 9)
                        {
                            m_pSkeletonAnim.AnimationState.SetAnimation(0, "work_pen", true);
                        }
                    }
                }
            }
        }
    }

    void DeleteElevatorWait()
    {
    }

    /// <summary>
    /// In Normal or SlotEntry the running sequence is killed and the new move starts. In any other
    /// state the target is parked in m_pRemainPos and picked up on arrival.
    /// </summary>
    public void SetNextPos(NextPos pos)
    {
        if (m_eCharacterMoveState == CharacterMoveState.Normal || m_eCharacterMoveState == CharacterMoveState.SlotEntry)
        {
            m_pMoveSequence.Kill();

            m_pNextPos = pos;
            NextMove();
        }
        else
        {
            SetRemainPos(pos);
        }
    }

    public void SetRemainPos(NextPos pos)
    {
        m_pRemainPos = pos;
    }

    /// <summary>
    /// Promotes the queued target. Callers in this class check that m_pRemainPos is not null first,
    /// because NextMove reads the target's type.
    /// </summary>
    public void SetRemainNextMove()
    {
        m_pNextPos = m_pRemainPos;
        m_pRemainPos = null;

        NextMove();
    }

    public void SetRandomNextMove()
    {
        // The target x is random within -2.8..2.8 on the chosen floor's walk line.
        float rndXPos = Random.Range(-2.8f, 2.8f);

        LobbyScene_Room nextRoom;
        bool isUsingElevator = false;
        // Integer Random.Range returns 1..100, so the elevator is tried 1 time in 100, and only
        // when no citizen waiting for the elevator is on this floor. A random floor can be the
        // current one, which makes it a plain walk.
        float rndChance = Random.Range(1, 101);

        if (rndChance <= 1f)
        {
            bool isCheckFloor = false;

            for (int i = 0; i < m_pLobbyScene.m_pLobbyElevator.m_lElevatorWaitCitizenList.Count; i++)
            {
                if (m_pLobbyScene.m_pLobbyElevator.m_lElevatorWaitCitizenList[i].m_iNowFloor == m_iNowFloor)
                {
                    isCheckFloor = true;
                    break;
                }
            }

            if (!isCheckFloor)
            {
                isUsingElevator = true;
            }
        }

        if (isUsingElevator)
        {
            nextRoom = m_pLobbyScene.GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
        }
        else
        {
            nextRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);
        }

        NextPos pos = new NextPos();
        pos.m_eMoveState = NextPos.DestinationType.FreeMove;
        // The floor number comes from the room's floor data, and y is that floor's walk line.
        pos.m_iFloor = nextRoom.m_pFloorData.m_iNowFloor;
        pos.m_vPos = new Vector2(rndXPos, m_pLobbyScene.GetRoomByNowFloor(pos.m_iFloor).GetWalkYPos());

        SetNextPos(pos);
    }

    /// <summary>
    /// Sends the unit to x -4 on floor 1 as a BanishMove; MoveDestinationPos destroys it on
    /// arrival.
    /// </summary>
    public void OutShelter()
    {
        float xPos = -4f;
        float yPos = 0;

        // y is the first battle room's walk line plus 0.1, and stays 0 if there is no battle room.
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == (int)RoomManager.ShelterRoomType.eBattle)
            {
                yPos = m_pLobbyScene.GetRoomByNowFloor(RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor).GetWalkYPos() + 0.1f;
                break;
            }
        }

        NextPos pos = new NextPos();
        pos.m_eMoveState = NextPos.DestinationType.BanishMove;
        pos.m_iFloor = 1;
        pos.m_vPos = new Vector2(xPos, yPos);

        SetNextPos(pos);
    }

    /// <summary>
    /// Free and banish moves walk at base speed; the others run at three times base, so base 1
    /// gives 3.
    /// </summary>
    public void SetMoveSpeed()
    {
        if (m_pNextPos.m_eMoveState == NextPos.DestinationType.FreeMove || m_pNextPos.m_eMoveState == NextPos.DestinationType.BanishMove)
        {
            m_strWalkState = "walk";

            m_fMoveXNowSpeed = m_fMoveXBaseSpeed;
            m_fMoveYNowSpeed = m_fMoveYBaseSpeed;
        }
        else
        {
            m_strWalkState = "run";

            m_fMoveXNowSpeed = m_fMoveXBaseSpeed * 3;
            m_fMoveYNowSpeed = m_fMoveYBaseSpeed * 3;
        }
    }

    /// <summary>
    /// The speed is always set, but only grade 2 units actually start moving; other grades keep the
    /// target without moving.
    /// </summary>
    public void NextMove()
    {
        SetMoveSpeed();

        if (m_pCharacterOwn.m_pData.m_iGrade == 2)
        {
            MoveStart();
        }
    }

    /// <summary>
    /// First leg of every move: it sets the walk animation, leaves a slot if needed, and hands off
    /// to the elevator or the destination leg when its sequence completes.
    /// </summary>
    void MoveStart()
    {
        float nowDestinationXPos;

        m_pMoveSequence = DOTween.Sequence();

        // 애니메이션 걷는 도중으로 실행
        m_pSkeletonAnim.AnimationState.SetAnimation(0, m_strWalkState, true);

        LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

        // 엘리베이터 입구로 가는 중간 과정
        if (m_pNextPos.m_iFloor != m_iNowFloor)
        {
            // On a different floor the unit heads for the elevator door first; the X walk itself
            // is built in MoveNowFloorElevator.
            nowDestinationXPos = nowRoom.m_pElevatorDoorAnim.transform.localPosition.x;
        }
        else
        {
            nowDestinationXPos = m_pNextPos.m_vPos.x;
        }

        // 만약 슬롯에서 나온시점이라면 속도를 되돌려준다.
        if (m_eCharacterMoveState == CharacterMoveState.SlotEntry)
        {
            // Clears the random 0.9–1.1 scale set by SetSlotAnimation.
            m_pSkeletonAnim.timeScale = 1f;

            // 이용 중이던 슬롯에서 빠져나오기 전 세팅
            if (RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType != (int)RoomManager.ShelterRoomType.eBattle)
            {
                // OutSlot changes the state to SlotMove, so the gate check in the callback below
                // matches only when leaving a battle-room slot, where this step is skipped.
                OutSlot(nowRoom);
            }
        }

        // The callback reads m_pNextPos and the state when it fires, not when the sequence is
        // built.
        m_pMoveSequence.OnComplete(delegate
        {
            SetCharacterDirection(nowDestinationXPos);

            // 엘리베이터 위치로 이동 -> 엘리베이터로 이동
            if (m_pNextPos.m_iFloor != m_iNowFloor)
            {
                MoveNowFloorElevator();
            }
            // 슬롯에서 관문으로 이동 -> 엘리베이터까지 이동 안하고 관문에서 대기
            else if (m_eCharacterMoveState == CharacterMoveState.SlotEntry
                && RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType == (int)RoomManager.ShelterRoomType.eBattle)
            {
                ElevatorWait(isGateSlot: true);
            }
            // 관문 입구로 가는 중간 과정
            else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.GateSlotEntry)
            {
                MoveNowFloorElevator();
            }
            // 그냥 도착지로 가는 중간 과정
            else
            {
                MoveDestinationPos();
            }
        });
    }

    /// <summary>
    /// FlipX becomes true when the destination is at or right of the unit. At x 1 going to 2, 1 − 2
    /// = −1 ≤ 0, which gives true.
    /// </summary>
    void SetCharacterDirection(float destinationXPos)
    {
        if (transform.localPosition.x - destinationXPos <= 0)
        {
            m_pSkeletonAnim.Skeleton.FlipX = true;
        }
        else
        {
            m_pSkeletonAnim.Skeleton.FlipX = false;
        }
    }

    /// <summary>
    /// Appends the step back to the walk line, with Z joined at the same duration so depth follows
    /// y. A 0.6 distance at speed 3 takes 0.2 s.
    /// </summary>
    void OutSlot(LobbyScene_Room nowRoom)
    {
        SetUnitState(CharacterMoveState.SlotMove);

        m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.GetWalkYPos(), Mathf.Abs(nowRoom.GetWalkYPos() - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
        m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + nowRoom.GetWalkYPos(), Mathf.Abs(nowRoom.GetWalkYPos() - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
    }

    /// <summary>
    /// Builds a fresh sequence that replaces the one from MoveStart.
    /// </summary>
    void MoveNowFloorElevator()
    {
        m_pMoveSequence = DOTween.Sequence();

        LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

        if (m_eCharacterMoveState == CharacterMoveState.SlotEntry
                && RoomManager.GetInst().GetRoomData(nowRoom.m_pFloorData.m_iShelterRoomId).m_iType == (int)RoomManager.ShelterRoomType.eBattle)
        {
            ElevatorWait(isGateSlot: true);
        }
        else
        {
            // Walks to the door's x at the current speed, then waits as a normal elevator
            // passenger.
            m_pMoveSequence.Append(transform.DOLocalMoveX(nowRoom.m_pElevatorDoorAnim.transform.localPosition.x, Mathf.Abs(transform.localPosition.x - nowRoom.m_pElevatorDoorAnim.transform.localPosition.x) / m_fMoveXNowSpeed).SetEase(Ease.Linear));
            m_pMoveSequence.OnComplete(delegate
            {
                ElevatorWait(isGateSlot: false);
            });
        }
    }

    /// <summary>
    /// The wait state records gate or normal, and InElevator branches on it. The unit idles and
    /// registers itself with the lobby elevator.
    /// </summary>
    void ElevatorWait(bool isGateSlot)
    {
        if (isGateSlot)
        {
            SetUnitState(CharacterMoveState.ElevatorGateWait);
        }
        else
        {
            SetUnitState(CharacterMoveState.ElevatorNormalWait);
        }
        

        m_pSkeletonAnim.AnimationState.SetAnimation(0, "idle", true);

        m_pLobbyScene.m_pLobbyElevator.ElevatorWaitBtnPush(this);
    }

    /// <summary>
    /// Gate waiters only switch to ElevatorEntry and refresh the gate room. Other units first tween
    /// to the walk line over delay, then walk up to 0.4 below the door with Z following.
    /// </summary>
    public void InElevator(float delay)
    {
        if (m_eCharacterMoveState == CharacterMoveState.ElevatorGateWait)
        {
            SetUnitState(CharacterMoveState.ElevatorEntry);

            m_pLobbyScene.UpdateGateRoom();
        }
        else
        {
            m_pMoveSequence = DOTween.Sequence();

            LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

            // Boarding point, 0.4 below the door's local y.
            float yPos = nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f;

            SetUnitState(CharacterMoveState.ElevatorMove);

            // 엘베 기다리다가 엘베 탑승지점 Y축으로 이동
            m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.GetWalkYPos(),
                delay).SetEase(Ease.Linear).OnComplete(delegate
                {
                    m_pSkeletonAnim.AnimationState.SetAnimation(0, m_strWalkState, true);
                }));
            // 탑승지점 Y축 이동 후 엘베타러 Y축으로 이동
            m_pMoveSequence.Append(transform.DOLocalMoveY(yPos, Mathf.Abs(nowRoom.GetWalkYPos() - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
            // 엘베를 탑승하기 위해 Z축 이동
            m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + yPos, Mathf.Abs(nowRoom.GetWalkYPos() - yPos) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
            m_pMoveSequence.OnComplete(delegate
            {
                SetUnitState(CharacterMoveState.ElevatorEntry);

                m_pSkeletonAnim.AnimationState.SetAnimation(0, "idle", true);
                // Once aboard, the unit idles at the boarding y with z set to -0.5.
                transform.localPosition = new Vector3(transform.localPosition.x, yPos, -0.5f);
            });
        }
    }

    /// <summary>
    /// Gate-slot destinations go back to SlotEntry, refresh the gate room, and then run any queued
    /// target.
    /// </summary>
    public void OutElevator(float delay)
    {
        LobbyScene_Room nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowFloor);

        if (m_pNextPos.m_eMoveState == NextPos.DestinationType.GateSlotEntry)
        {
            SetUnitState(CharacterMoveState.SlotEntry);
            m_pLobbyScene.UpdateGateRoom();

            if (m_pRemainPos != null)
            {
                SetRemainNextMove();
            }
        }
        else
        {
            m_pMoveSequence = DOTween.Sequence();

            // Destination is the walk line of the current floor.
            float destinationPosY = nowRoom.GetWalkYPos();

            // 탑승문이 열리고 딜레이 후 문쪽으로 내려간다.
            m_pMoveSequence.Append(transform.DOLocalMoveY(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, delay).SetEase(Ease.Linear).OnComplete(delegate
            {
                SetUnitState(CharacterMoveState.ElevatorMove);

                m_pSkeletonAnim.AnimationState.SetAnimation(0, m_strWalkState, true);

                // After the delay the unit snaps to the exact point below the door, with depth
                // computed from it.
                transform.localPosition = new Vector3(transform.localPosition.x, nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, m_fBaseZPos + nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f);
            }));

            // 딜레이 후 입구쪽으로 이동
            m_pMoveSequence.Append(transform.DOLocalMoveY(destinationPosY, Mathf.Abs(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f - destinationPosY) / m_fMoveYNowSpeed).SetEase(Ease.Linear));
            // 입구쪽으로 이동하기 위해 Z축 이동
            m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + destinationPosY, Mathf.Abs(nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f - destinationPosY) / m_fMoveYNowSpeed).SetEase(Ease.Linear));

            // At the end the sequence is killed, and the unit either takes the queued target or
            // continues to m_pNextPos on this floor.
            m_pMoveSequence.AppendCallback(delegate
            {
                m_pMoveSequence.Kill();

                if (m_pRemainPos != null)
                {
                    SetRemainNextMove();
                }
                else
                {
                    MoveDestinationPos();
                }
            });
            m_pMoveSequence.Play();
        }
    }

    /// <summary>
    /// Plays one of five idle animations at random for 5–10 seconds, then picks a new random move.
    /// Because the pause lives in m_pMoveSequence, SetNextPos kills it.
    /// </summary>
    void IdleAnimation()
    {
        m_pMoveSequence = DOTween.Sequence();

        // 애니메이션 랜덤 실행
        string[] anim = { "idel_cat", "idel_cleaning", "idle_bug", "idle_groove", "idle_stretching" };

        m_pSkeletonAnim.AnimationState.SetAnimation(0, anim[Random.Range(0, anim.Length)], true);
        m_pMoveSequence.AppendInterval(Random.Range(5f, 10f));

        // 이후 다시 랜덤 지점으로 이동
        m_pMoveSequence.OnComplete(delegate
        {
            SetRandomNextMove();
        });
    }

    /// <summary>
    /// Final leg: walk along the walk line to the target x, then act on the destination type.
    /// </summary>
    void MoveDestinationPos()
    {
        SetUnitState(CharacterMoveState.Normal);

        // 목적지에 도착하고 이동 방향을 다시 세팅
        SetCharacterDirection(m_pNextPos.m_vPos.x);

        m_pMoveSequence = DOTween.Sequence();

        // Duration = distance / x speed; 2 units at run speed 3 take about 0.67 s.
        m_pMoveSequence.Append(transform.DOLocalMoveX(m_pNextPos.m_vPos.x,
            Mathf.Abs(m_pNextPos.m_vPos.x - transform.localPosition.x) / m_fMoveXNowSpeed).SetEase(Ease.Linear)).OnComplete(delegate
            {
                // 슬롯 입구가 아닌 장소에 도착한 경우
                if (m_pNextPos.m_eMoveState == NextPos.DestinationType.FreeMove)
                {
                    if (m_pRemainPos != null)
                    {
                        SetRemainNextMove();
                    }
                    else
                    {
                        // Integer Random.Range(0, 3) gives 0, 1 or 2, so one arrival in three
                        // pauses with an idle animation and the rest pick a new random move.
                        int rndIdle = Random.Range(0, 3);

                        if (rndIdle == 1)
                        {
                            IdleAnimation();
                        }
                        else
                        {
                            SetRandomNextMove();
                        }
                    }

                }
                else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.BanishMove)
                {
                    // A banished unit's whole game object is destroyed on arrival.
                    Destroy(this.gameObject);
                }
                else if (m_pNextPos.m_eMoveState == NextPos.DestinationType.ExploreReturn)
                {
                    m_pSkeletonAnim.AnimationState.SetAnimation(0, "idle", true);
                }

                // 슬롯 입구인 경우
                if (m_pNextPos.m_eMoveState == NextPos.DestinationType.NormalSlotEntry)
                {
                    SetUnitState(CharacterMoveState.SlotMove);
                }
            });

        // 슬롯 입구로 가는 경우라면 입구 Y좌표로도 이동
        if (m_pNextPos.m_eMoveState == NextPos.DestinationType.NormalSlotEntry)
        {
            // Slot entries add a step after the X walk: Y to the slot position, with Z joined.
            LobbyScene_Room nextRoom = m_pLobbyScene.GetRoomByNowFloor(m_pNextPos.m_iFloor);

            m_pMoveSequence.Append(transform.DOLocalMoveY(m_pNextPos.m_vPos.y,
                Mathf.Abs(m_pNextPos.m_vPos.y - transform.localPosition.y) / m_fMoveYNowSpeed).SetEase(Ease.Linear));

            m_pMoveSequence.Join(transform.DOLocalMoveZ(m_fBaseZPos + m_pNextPos.m_vPos.y,
                Mathf.Abs(m_pNextPos.m_vPos.y - nextRoom.GetWalkYPos()) / m_fMoveYNowSpeed).SetEase(Ease.Linear));

            // Runs after both the X walk and the Y/Z step. It starts the slot's work animation for
            // that floor and then any queued target.
            m_pMoveSequence.OnComplete(delegate
            {
                // 도착한 슬롯에 맞는 일을 시작
                SetSlotAnimation(nextRoom.m_pFloorData);

                if (m_pRemainPos != null)
                {
                    SetRemainNextMove();
                }
            });
        }
    }

    /// <summary>
    /// The state set here is read by SetNextPos, MoveStart, InElevator and OutElevator to choose
    /// what happens next.
    /// </summary>
    public void SetUnitState(CharacterMoveState state)
    {
        m_eCharacterMoveState = state;
    }

    public CharacterMoveState GetUnitState()
    {
        return m_eCharacterMoveState;
    }

    public NextPos GetNextPos()
    {
        return m_pNextPos;
    }
}
