/*
 * Runs the lobby scene: builds the room stack and citizen units, keeps the gold, ruby and citizen
 * labels current, and routes taps on rooms, citizens and the ad box to the matching panel or
 * server request. Start loads everything in a fixed order, then starts a step chain
 * (LobbySceneStepCheck) that shows pending rewards one at a time. Update sends Escape to the
 * topmost open panel, drives touch scrolling of the main camera, and once per second refreshes
 * slot gains, the gold-production timer, auto-explore returns and citizen desires. The selected
 * room, slot and character fields hold state that panels and later movement calls read.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_Controller : MonoBehaviour
{
    /// <summary>
    /// Vertical limits for the main camera. The top is set to 0 and the bottom is computed from the
    /// room count in RoomsInit and AddNextRoom. Dragging clamps to them, and inertial scrolling
    /// stops at them.
    /// </summary>
    private float m_fScrollTopY;
    private float m_fScrollBottomY;
    /// <summary>
    /// Per-frame camera step after a fling. TouchScrollTranslating subtracts it from the camera
    /// position and then shrinks it by 5% each frame.
    /// </summary>
    private Vector3 m_vScrollDelta;
    /// <summary>
    /// True while an inertial scroll is running. A new touch clears it, as does reaching a scroll
    /// limit or the delta decaying below 0.01.
    /// </summary>
    private bool m_isScrollTranslating;
    /// <summary>
    /// Set on touch-down only when the touch is not over NGUI. Move and release handling depend on
    /// it, so a touch that starts on UI neither drags the camera nor selects a room.
    /// </summary>
    private bool m_isScroll;

    public GameObject m_pRoomPanel;
    public GameObject m_pMissionPanel;
    public GameObject m_pDailyRewardPanel;
    public GameObject m_pMapSelectPanel;
    public GameObject m_pCitizenListPanel;
    public GameObject m_pMutationListPanel;
    public GameObject m_pCitizenInfoPanel;
    public GameObject m_pUnLockRoomPanel;
    public GameObject m_pItemListPanel;
    public GameObject m_pExploreReturnPanel;
    public GameObject m_pDecomposeItemListPanel;
    public GameObject m_pEquipItemListPanel;
    public GameObject m_pItemRecipeListPanel;
    public GameObject m_pStorageListPanel;
    public GameObject m_pBoxRewardInfoPanel;
    public GameObject m_pCollectionPanel;
    /// <summary>
    /// Reassigned in OpenRewardResultPanel to the newly instantiated result panel. Update sends
    /// Escape to it while this reference is not null.
    /// </summary>
    public GameObject m_pRewardResultPanel;
    /// <summary>
    /// Reassigned in OpenMarketPanel to each new market instance. Update checks it for null to
    /// decide whether Escape closes the market.
    /// </summary>
    public GameObject m_pMarketPanel;
    public GameObject m_pSettingPanel;
    public GameObject m_pProductItemResultPanel;
    public GameObject m_pItemRecipeGetPanel;
    public GameObject m_pPromoCodeInputPanel;
    public GameObject m_pCreditsPanel;
    public GameObject m_pGuideListPanel;
    public GameObject m_pGuidePanel;
    public GameObject m_pLanguagePanel;
    public GameObject m_pOccupationSelectPanel;
    public GameObject m_pOccupationInfoPanel;
    public GameObject m_pOccupationCitizenListPanel;
    public GameObject m_pOccupationRewardBack;
    public GameObject m_pTotalRankPanel;
    public GameObject m_pMappingRegistPanel;
    public GameObject m_pMappingLoginPanel;
    public GameObject m_pBanishPointPanel;
    public GameObject m_pAutoExplorePanel;
    public GameObject m_pAutoExploreListPanel;
    public GameObject m_pAutoExploreCitizenListPanel;
    public GameObject m_pNationSelectPanel;
    /// <summary>
    /// Holds the popups (OkBack, OkCancelBack, ImgOkBack and others). Update finds them by child
    /// name to decide what Escape closes.
    /// </summary>
    public UI_FeedbackPanel m_pFeedBackPanel;
    public GameObject m_pRewardBackPanel;
    public GameObject m_pMarketBackPanel;
    public GameObject m_pTutorialPanel;

    public UILabel m_pGoldLabel;
    public UILabel m_pRubyLabel;
    public UILabel m_pCitizenCountLabel;

    /// <summary>
    /// Its RemainTime, RemainTime/Label, Create and Create/Gold children are switched and filled by
    /// CreateTimeCheck every second.
    /// </summary>
    public GameObject m_pCreateBtn;
    public UITable m_pDecomposeItemListTable;
    public UITable m_pItemRecipeListTable;
    public GameObject m_pItemRecipeListContent;
    public GameObject m_pItemListContent;
    /// <summary>
    /// Prefab for one lobby citizen. Every entry in m_lCharacterUnitList is an instance of it.
    /// </summary>
    public GameObject m_pCharacterUnitRes;
    /// <summary>
    /// RoomsInit places Back1 behind each built room except the last, which gets Back2. AddNextRoom
    /// places one of each when a floor is appended.
    /// </summary>
    public GameObject m_pShelterBack1;
    public GameObject m_pShelterBack2;
    public GameObject m_pBlackBG;
    /// <summary>
    /// Prefab for a single flying coin, used by CreateGoldEffect and GettingGoldEffect.
    /// </summary>
    public GameObject m_pGoldIcon;
    /// <summary>
    /// TextMesh prefab for the floating "+ amount" shown over a room during ShelterCreateGold.
    /// </summary>
    public GameObject m_pGoldCount;
    /// <summary>
    /// Parent of all LobbyScene_Room instances. GetRoomByNowFloor, GetRoomById, CitizenHpCheck and
    /// MakeLobbyRandomAdBox all scan its children, so only room objects should sit under it.
    /// </summary>
    public GameObject m_pRooms;
    public GameObject m_pBackGround;
    public GameObject m_pStorageBtn;

    /// <summary>
    /// Camera position at touch-down. Drag offsets are added to this value, not to the current
    /// position, so the drag never accumulates rounding.
    /// </summary>
    private Vector3 m_vOldPos;

    /// <summary>
    /// Touch-down and touch-up times give the fling duration in TouchScrollEnded. The move time is
    /// only recorded.
    /// </summary>
    private float m_fInputDownTime;
    private float m_fInputMoveTime;
    private float m_fInputUpTime;

    /// <summary>
    /// Positions are in viewport coordinates (0–1 across the screen), so the 0.05 tap threshold and
    /// the ×10 drag factor do not depend on resolution.
    /// </summary>
    private Vector3 m_vInputDownPos;
    private Vector3 m_vInputMovePos;
    private Vector3 m_vInputUpPos;

    /// <summary>
    /// Units currently walking in the lobby. CharactersInit fills it. MutationSlotDelete and
    /// CitizenExitShelterMove remove from it, and most per-unit lookups scan it by character id.
    /// </summary>
    [HideInInspector] public List<LobbyScene_CharacterUnit> m_lCharacterUnitList;
    /// <summary>
    /// Selection shared with panels and server callbacks. SelectRoom and SelectCharacter set the
    /// room and character. CitizenSlotEntryMove, CitizenSlotExitMove, ExploreReturnMove,
    /// MutationSlotDelete and RandomCreateGold read the selected character, room or slot, so these
    /// must be set before those calls.
    /// </summary>
    [HideInInspector] public ItemManager.ItemData m_pSelectItem;
    [HideInInspector] public LobbyScene_Room m_pSelectRoom;
    [HideInInspector] public CharacterManager.CharacterOwn m_pSelectCharacter;
    [HideInInspector] public RoomManager.RoomSlotData m_pSelectSlot;
    [HideInInspector] public List<CharacterManager.CharacterOwn> m_pSelectCharacterList;

    public Transform m_pBasicPanel;

    /// <summary>
    /// Queue of unlocked production rooms (type 2), sorted highest floor first. ShelterCreateGold
    /// animates and removes its head one at a time.
    /// </summary>
    [HideInInspector] private List<LobbyScene_Room> m_lCreateRoomList;
    /// <summary>
    /// True while the ShelterCreateGold chain runs. InputUpdateAndoird ignores touches while it is
    /// set, so the camera tween is not fought by dragging.
    /// </summary>
    private bool m_isControllLock;
    /// <summary>
    /// Coins still in flight from the latest CreateGoldEffect. The coin that brings it to zero
    /// refreshes the goods labels and may show the review prompt.
    /// </summary>
    private int m_iCreateGoldIconCnt;
    /// <summary>
    /// Accumulates frame time. Update runs SecondUpdate when it reaches 1 and resets it to 0.
    /// </summary>
    private float m_fSecondTimer;

    private bool m_bBelowMenusOpen;

    /// <summary>
    /// Values currently shown on the labels. SetGoodsUI tweens them toward the player's real gold
    /// and ruby, so they lag behind for up to one second after a change.
    /// </summary>
    private int m_iLobbyGold;
    private int m_iLobbyRuby;

    /// <summary>
    /// ExploreReturnMove decrements the wait count for each returning citizen. CharactersInit
    /// resets the start count to 0 in the player view.
    /// </summary>
    [HideInInspector] public int m_iExploreWaitCharacterCnt;
    [HideInInspector] public int m_iExploreWaitStartCnt;

    public LobbyScene_WebRequest m_pLobbyWebRequest;
    public LobbyScene_PvPControl m_pLobbyPvP;
    public LobbyScene_Alarm m_pLobbyAlarm;
    public LobbyScene_Elevator m_pLobbyElevator;

    public GameObject m_pBelowMenus;
    public GameObject m_pTopMenu;

    /// <summary>
    /// Position in the startup step chain. Start sets it to 0, and each LobbySceneStepCheck call
    /// increments it before choosing what to do.
    /// </summary>
    [HideInInspector] public int m_iLobbySceneStep;

    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;

    /// <summary>
    /// Set when gold is produced for the first time (create count 0). The last landing coin in
    /// CreateGoldEffect then shows the review prompt once and clears it.
    /// </summary>
    private bool m_isReviewShow;
    /// <summary>
    /// Local Y where the next room goes. It starts at 2.3 and moves down by 2.28 for a normal room
    /// or 3.8 for a type-4 room, so after RoomsInit it points just below the lowest room for
    /// AddNextRoom.
    /// </summary>
    private float m_fNowRoomYPos;
    /// <summary>
    /// Active pulse tweens and guide cursors, each keyed by its target transform. The On methods
    /// skip a transform already listed, and the Off methods remove only the first match.
    /// </summary>
    private List<FocusObj> m_lFocusTransList;
    private List<GuideFocus> m_lGuideTransList;

    /// <summary>
    /// When true, touch begin, move, end and inertial scrolling all do nothing, so the camera stays
    /// put.
    /// </summary>
    private bool m_isRoomScrollLock;

    public GameObject m_pLobbyRandomAdBox;
    /// <summary>
    /// The spawned ad box instance from MakeLobbyRandomAdBox. Taps on it reach SelectAdBox through
    /// its "AdBox" tag.
    /// </summary>
    [HideInInspector] public GameObject m_pLobbyRandomAdBoxObj;

    /// <summary>
    /// Start sets it to true. AutoExploreReturnEndCheck clears it when it sends a return-end
    /// request, after which no further checks run until other code sets it back.
    /// </summary>
    [HideInInspector] public bool m_isAutoExploreReturnEndCheck;

    /// <summary>
    /// Blocks or unblocks camera scrolling. See m_isRoomScrollLock.
    /// </summary>
    public void SetRoomScrollLock(bool isLock)
    {
        m_isRoomScrollLock = isLock;
    }

    public float GetCameraTopY()
    {
        return m_fScrollTopY;
    }

    public float GetCameraBottomY()
    {
        return m_fScrollBottomY;
    }

    /// <summary>
    /// Sets up the lobby in dependency order: resources are released first, then rooms are built,
    /// then citizens are placed on those rooms, then per-slot gains, the elevator and the
    /// production timer are computed, and only then does the player-view logic (scores, random
    /// events, guides, the step chain or the tutorial) run.
    /// </summary>
    void Start()
    {
        // The cross-banner popup is shown once; clearing the flag keeps it from showing again on a
        // later lobby load.
        if (PlayerManager.GetInst().m_isShowIgaworksPopup)
        {
            AdbrixManager.Instance.m_iStep = 2;
            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("crossbanner");
            PlayerManager.GetInst().m_isShowIgaworksPopup = false;
        }

        // Starting at 1 makes the first Update call SecondUpdate right away instead of after a
        // full second.
        m_fSecondTimer = 1f;

        // The player's own lobby plays the main theme. Any other view point plays the battle
        // track.
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            SoundManager.Instance.Play("uw_main", 0, true);
        }
        else
        {
            SoundManager.Instance.Play("battle", 0, true);
        }

        // These lists must exist before RoomsInit, CharactersInit and the guide calls below,
        // because all of them add to or scan them.
        m_lCharacterUnitList = new List<LobbyScene_CharacterUnit>();
        m_lCreateRoomList = new List<LobbyScene_Room>();
        m_pSelectCharacterList = new List<CharacterManager.CharacterOwn>();
        m_lFocusTransList = new List<FocusObj>();
        m_lGuideTransList = new List<GuideFocus>();

        m_isAutoExploreReturnEndCheck = true;

        // Seeding the shown values with the real ones makes the first SetGoodsUI write the labels
        // directly instead of tweening from zero.
        m_iLobbyGold = PlayerManager.GetInst().GetGold();
        m_iLobbyRuby = PlayerManager.GetInst().GetRuby();

        SetGoodsUI();

        SetCitizenCount();

        // Pooled objects, the resource map and unused assets are released before RoomsInit and
        // CharactersInit instantiate the lobby objects again.
        ObjPoolManager.GetInst().UnLoadObj();
        ResourcesManager.GetInst().ClearResourcesMap();
        Resources.UnloadUnusedAssets();

        SetRoomScrollLock(false);

        // Rooms must exist before citizens. CharacterSlotCheck and later guide checks look rooms
        // up through m_pRooms.
        RoomsInit();
        CharactersInit();

        CharacterSlotCheck();

        m_pLobbyElevator.Init();

        CreateTimeCheck();

        // The banish panel keeps its own copy of the banish point, taken once here.
        m_pBanishPointPanel.GetComponent<LobbyScene_BanishPointPanel>().m_iBanishPoint = PlayerManager.GetInst().GetBanishPoint();

        // 86400 seconds is one day, so the three reminders fire after 86400, 259200 and 604800
        // seconds.
        long cycleTime = 86400;
        LocalPushManager.Instance.SetNotification(LocalPushManager.NotificationType.OneDay, "Underworld", LanguageManager.GetInst().GetText("PUSH_ONE_DAY"), cycleTime); // 1 day
        LocalPushManager.Instance.SetNotification(LocalPushManager.NotificationType.ThreeDay, "Underworld", LanguageManager.GetInst().GetText("PUSH_THREE_DAY"), cycleTime * 3); // 3 day
        LocalPushManager.Instance.SetNotification(LocalPushManager.NotificationType.Week, "Underworld", LanguageManager.GetInst().GetText("PUSH_WEEK"), cycleTime * 7); // 1 week

        m_pLobbyPvP.BattleCreation();

        // Run now that rooms exist, so unlock markers and guide cursors can find their rooms.
        FloorUnlockStateCheck();
        StorageCountUpdate();

        // Everything below applies only to the player's own lobby; other view points only see the
        // rooms and citizens.
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            // The player's total attack and defense values are reported to two leaderboards, with
            // no completion callback.
            SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
            SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);

            RandomEventCheck();
            CitizenHpCheck();

            m_pLobbyAlarm.Init();

            if (!TutorialManager.Instance.isEnable)
            {
                m_pBasicPanel.transform.Find("TopMenu/CitizenTouchAbleBtn").gameObject.SetActive(true);

                // On the first guide step, before any exploration has started, the cursor moves
                // off the map button and onto the menu popup button. MenuShowToggle then swaps it
                // back when the menu opens.
                if (PlayerPrefs.GetInt("ExploreStart", 0) == 0)
                    if (PlayerPrefs.GetInt("GuideStep", 1) == 1)
                    {
                        GuideFocusOff(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"));
                        GuideFocusOn(m_pBelowMenus.transform.Find("MenuPopupBtn"), true);
                    }

                CitizenTouchAbleUpdate();

                m_pTutorialPanel.SetActive(false);

                // Resetting to 0 lets LobbySceneStepCheck start the chain at step 1.
                m_iLobbySceneStep = 0;
                LobbySceneStepCheck();

                // Outside the tutorial, a player who has not cleared it is offered to start it.
                if (!PlayerManager.GetInst().m_isClearTutorial)
                {
                    OpenOkCancelPanel(LanguageManager.GetInst().GetText("TUTORIAL_FIRST"), UI_OkCancel.State.StartTutorial, true);
                }
            }
            else
            {
                // In tutorial mode the citizen visibility button is hidden and the tutorial panel
                // drives the next step.
                m_pBasicPanel.transform.Find("TopMenu/CitizenTouchAbleBtn").gameObject.SetActive(false);

                m_pTutorialPanel.SetActive(true);
                TutorialManager.Instance.NextStep();
            }
        }
    }

    /// <summary>
    /// Plays an ad in test mode with no completion callback.
    /// </summary>
    public void TestBtn()
    {
        AdManager.Instance.PlayAd(AdManager.State.Test, null);
    }

    /// <summary>
    /// Channel 1 shows the total rank if the social user is signed in and an error popup if not.
    /// Channel 0 asks whether to map the account first. Any other channel value does nothing.
    /// </summary>
    public void MenuLeaderBoardRankBtn()
    {
        if (PlayerManager.GetInst().ChannelType == 1)
        {
            if (Social.localUser.authenticated)
            {
                ShowLeaderBoardRank("LEADERBOARD_ID_CREATE_GOLD_POINT");
            }
            else
            {
                OpenOkCancelPanel(LanguageManager.GetInst().GetText("SOCIAL_GOOGLE_LOING_ERROR"), UI_OkCancel.State.GoogleLoginError, true);
            }
        }
        else if (PlayerManager.GetInst().ChannelType == 0)
        {
            OpenOkCancelPanel(LanguageManager.GetInst().GetText("GOOGLE_MAPPING_QUESTION"), UI_OkCancel.State.GoogleMappingQuestion, true);
        }
    }

    /// <summary>
    /// Runs after ShowLeaderBoardRank has filled m_lTopRankList. Entries that got no nickname from
    /// score metadata have their user ids looked up through Social.LoadUsers, and the resulting
    /// name and id pairs are stored for the rank panel. The loading panel closes and the rank panel
    /// opens on both paths, after the lookup when there are ids and at once when there are none.
    /// </summary>
    private void CheckTotalRank(string leaderBoardId)
    {
        List<string> userIdList = new List<string>();

        for (int i = 0; i < PlayerManager.GetInst().m_lTopRankList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lTopRankList[i].m_strNickName.Equals(string.Empty))
            {
                userIdList.Add(PlayerManager.GetInst().m_lTopRankList[i].m_strUserId);
            }
        }

        // Cleared before any lookup, so the panel only ever sees names from this request.
        SocialManager.GetInst().m_lLeaderBoardChannelData.Clear();

        SubUtill.ShowLog("userCount : " + userIdList.Count);

        if (userIdList.Count != 0)
        {
            // LoadUsers is asynchronous. Closing the loading panel and opening the rank panel
            // happen inside its callback.
            Social.LoadUsers(userIdList.ToArray(), (users) =>
            {
                CloseLoadingPanel();

                for (int i = 0; i < users.Length; i++)
                {
                    SocialManager.LeaderBoardNameData data = new SocialManager.LeaderBoardNameData();
                    data.m_strName = users[i].userName;
                    data.m_strChannelId = users[i].id;

                    SocialManager.GetInst().m_lLeaderBoardChannelData.Add(data);
                }

                OpenTotalRankPanel(leaderBoardId);
            });
        }
        else
        {
            CloseLoadingPanel();
            OpenTotalRankPanel(leaderBoardId);
        }
    }

    /// <summary>
    /// Fetches the top 25 all-time public scores for the given board when the social user is signed
    /// in, and does nothing otherwise. The callback turns each score into a TopRankData, records
    /// the player's own score, and hands off to CheckTotalRank.
    /// </summary>
    public void ShowLeaderBoardRank(string leaderBoardId)
    {
        if (Social.localUser.authenticated)
        {
            OpenLoadingPanel(LanguageManager.GetInst().GetText("GET_TOTAL_RANK"));
            // Cleared before the request, so the list reflects only this board.
            PlayerManager.GetInst().m_lTopRankList.Clear();

            GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(
                leaderBoardId,
                GooglePlayGames.BasicApi.LeaderboardStart.TopScores,
                25,
                GooglePlayGames.BasicApi.LeaderboardCollection.Public,
                GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime,
                (GooglePlayGames.BasicApi.LeaderboardScoreData data) =>
                {
                    // An invalid result closes the loading panel and shows a message popup without
                    // touching the rank data.
                    if (!data.Valid)
                    {
                        CloseLoadingPanel();
                        OpenOkPanel(LanguageManager.GetInst().GetText(string.Empty), UI_Ok.State.Normal);
                        return;
                    }

                    foreach (GooglePlayGames.PlayGamesScore score in data.Scores)
                    {
                        SubUtill.ShowLog("leaderboard : [" + score.rank + "] [" + score.userID + "] [" + score.value + "] [" + score.metaData + "]");

                        PlayerManager.TopRankData rankData = new PlayerManager.TopRankData();
                        rankData.m_iRank = score.rank;
                        rankData.m_strUserId = score.userID;
                        // The score's long value is cast to int for storage.
                        rankData.m_iValue = (int)score.value;
                        rankData.m_strNickName = string.Empty;
                        rankData.m_iNationCode = 0;

                        // Score metadata is Base64 text holding JSON with "name" (itself Base64)
                        // and "nationCode". Without metadata, the nickname stays empty and the
                        // nation stays 0, which is what makes CheckTotalRank look the user up by
                        // id.
                        if (!string.IsNullOrEmpty(score.metaData))
                        {
                            string jsonTemp = SubUtill.Base64Decoding(score.metaData);

                            if (!jsonTemp.Equals(string.Empty))
                            {
                                System.Net.Json.JsonTextParser jsonParser = new System.Net.Json.JsonTextParser();
                                System.Net.Json.JsonObjectCollection jsonObject = (System.Net.Json.JsonObjectCollection)jsonParser.Parse(jsonTemp);

                                rankData.m_strNickName = SubUtill.Base64Decoding(jsonObject["name"].GetValue().ToString());
                                rankData.m_iNationCode = int.Parse(jsonObject["nationCode"].GetValue().ToString());
                            }
                        }

                        PlayerManager.GetInst().m_lTopRankList.Add(rankData);
                    }

                    // Only rank, id and value are filled for the player's own entry. Nickname and
                    // nation keep their default values.
                    PlayerManager.TopRankData myRankData = new PlayerManager.TopRankData();

                    SubUtill.ShowLog("my leaderboard : [" + data.PlayerScore.rank + "] [" + data.PlayerScore.userID + "] [" + data.PlayerScore.value + "]");

                    myRankData.m_iRank = data.PlayerScore.rank;
                    myRankData.m_strUserId = data.PlayerScore.userID;
                    myRankData.m_iValue = (int)data.PlayerScore.value;

                    PlayerManager.GetInst().m_pMyRankData = myRankData;

                    CheckTotalRank(leaderBoardId);
                });
        }
    }

    /// <summary>
    /// Flips the "TopMenu/CitizenTouchAble" preference between 0 and 1 and reapplies it to all
    /// units.
    /// </summary>
    public void CitizenTouchAbleBtn()
    {
        if (PlayerPrefs.GetInt("TopMenu/CitizenTouchAble", 0) == 0)
        {
            PlayerPrefs.SetInt("TopMenu/CitizenTouchAble", 1);
        }
        else
        {
            PlayerPrefs.SetInt("TopMenu/CitizenTouchAble", 0);
        }

        CitizenTouchAbleUpdate();
    }

    /// <summary>
    /// Preference 0 shows the eye-on icon and leaves free-walking citizens fully visible and
    /// tappable. Preference 1 shows eye-off and makes them half transparent, with colliders off so
    /// taps pass through to rooms. Citizens sitting in a room slot stay opaque and tappable either
    /// way, and units on auto-explore are not touched.
    /// </summary>
    public void CitizenTouchAbleUpdate()
    {
        float alpha;

        if (PlayerPrefs.GetInt("TopMenu/CitizenTouchAble", 0) == 0)
        {
            m_pBasicPanel.transform.Find("TopMenu/CitizenTouchAbleBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_eye_on";
            alpha = 1.0f;
        }
        else
        {
            m_pBasicPanel.transform.Find("TopMenu/CitizenTouchAbleBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_eye_off";
            alpha = 0.5f;
        }

        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (!MapManager.GetInst().IsAutoExploreCharacter(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId))
            {
                if (RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId) == null)
                {
                    m_lCharacterUnitList[i].m_pSkeletonAnim.Skeleton.A = alpha;

                    // The 0.5 compared here is the same literal assigned above, so the exact float
                    // comparison holds.
                    if (alpha == 0.5f)
                        m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = false;
                    else
                        m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = true;
                }
                else
                {
                    m_lCharacterUnitList[i].m_pSkeletonAnim.Skeleton.A = 1.0f;
                    m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// A guide hint that runs only outside the tutorial, before the HpCure preference is set, and
    /// on guide step 3. It finds the first citizen (grade 2) that is not waiting to explore and has
    /// HP below max. It then takes the first room of type 1 under m_pRooms and puts a cursor on it
    /// only if that room still has a free work slot.
    /// </summary>
    public void CitizenHpCheck()
    {
        if (!TutorialManager.Instance.isEnable)
        {
            if (PlayerPrefs.GetInt("HpCure", 0) == 0)
            {
                if (PlayerPrefs.GetInt("GuideStep", 1) == 3)
                {
                    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
                    {
                        if (m_lCharacterUnitList[i].m_pCharacterOwn.m_pData.m_iGrade == 2)
                        {
                            if (!PlayerManager.GetInst().m_lExploreWaitList.Contains(m_lCharacterUnitList[i].m_pCharacterOwn))
                            {
                                if (CharacterManager.GetInst().GetMaxHp(m_lCharacterUnitList[i].m_pCharacterOwn) > CharacterManager.GetInst().GetNowHp(m_lCharacterUnitList[i].m_pCharacterOwn))
                                {
                                    for (int j = 0; j < m_pRooms.transform.childCount; j++)
                                    {
                                        LobbyScene_Room room = m_pRooms.transform.GetChild(j).GetComponent<LobbyScene_Room>();

                                        if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 1)
                                        {
                                            // A free slot means fewer occupied work slots than the
                                            // slot array length for the room's current level.
                                            if (room.m_pFloorData.m_dWorkSlotList.Count < RoomManager.GetInst().GetRoomLevelDataByLevel(room.m_pFloorData.m_iShelterRoomId, room.m_pFloorData.m_iLevel).m_aSlot.Length)
                                            {
                                                GuideFocusOn(room.transform, false);
                                            }

                                            // Only the first type-1 room is considered, whether or
                                            // not it had space.
                                            break;
                                        }
                                    }

                                    // Only the first injured citizen matters; one hint is enough.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the room stack: it clears m_pRooms, sorts floor data by floor, builds every floor
    /// up to the highest unlocked one plus one locked floor when data for it exists, places
    /// backgrounds, and sets the scroll limits.
    /// </summary>
    private void RoomsInit()
    {
        // In tutorial mode, every floor's room resource is requested up front, not only the floors
        // built below.
        if (TutorialManager.Instance.isEnable)
        {
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
            {
                RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId);
                ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + roomData.m_iType + "_" + roomData.m_iTypeKind);
            }
        }

        m_fNowRoomYPos = 2.3f;
        float gap = 0;

        // iMax is read once, and index 0 is always taken because DestroyImmediate detaches the
        // child at once, so the next child moves into index 0.
        for (int i = 0, iMax = m_pRooms.transform.childCount; i < iMax; i++)
        {
            Transform trans = m_pRooms.transform.GetChild(0);
            DestroyImmediate(trans.gameObject);
        }

        List<RoomManager.RoomFloorData> list = SceneTransManager.GetInst().GetRoomFloorDataList();

        list.Sort(delegate (RoomManager.RoomFloorData A, RoomManager.RoomFloorData B)
        {
            return A.m_iNowFloor.CompareTo(B.m_iNowFloor);
        });

        // After the ascending sort, the last unlocked entry wins, so this is the highest unlocked
        // floor, or 0 when every floor is locked.
        int openFloor = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].m_isLock)
            {
                openFloor = list[i].m_iNowFloor;
            }
        }

        // One locked floor beyond the highest unlocked one is shown when it exists. For example,
        // floors 1–5 with 1–3 unlocked give openFloor 3 and createFloor 4, so four rooms are
        // built.
        int createFloor;
        if (RoomManager.GetInst().GetRoomFloorDataByFloor(openFloor + 1) != null)
        {
            createFloor = openFloor + 1;
        }
        else
        {
            createFloor = openFloor;
        }

        // list[i] is used as floor i+1, so this depends on the sorted list starting at floor 1
        // with no gaps.
        for (int i = 0; i < createFloor; i++)
        {
            GameObject room = null;

            int type = RoomManager.GetInst().GetRoomData(list[i].m_iShelterRoomId).m_iType;
            int subType = RoomManager.GetInst().GetRoomData(list[i].m_iShelterRoomId).m_iTypeKind;

            room = Instantiate(ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + type + "_" + subType) as GameObject);

            // Type-4 rooms are taller, so the next room sits 3.8 units lower instead of 2.28.
            if (type == 4)
            {
                gap = -3.8f;
            }
            else
            {
                gap = -2.28f;
            }

            room.transform.SetParent(m_pRooms.transform);
            room.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 0);
            room.GetComponent<LobbyScene_Room>().Init(list[i]);

            // The gap is applied after placement, so each room sits below the previous one and
            // m_fNowRoomYPos ends just under the lowest room.
            m_fNowRoomYPos += gap;

            GameObject shelterBack;

            // The lowest built room gets the Back2 background, and every other room gets Back1.
            // Each is placed at the Y just below its room.
            if (i == createFloor - 1)
                shelterBack = Instantiate(m_pShelterBack2);
            else
                shelterBack = Instantiate(m_pShelterBack1);

            shelterBack.transform.SetParent(m_pBackGround.transform);
            shelterBack.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);
        }

        // With n rooms and n ≥ 3, the bottom limit is -2 - 2.28×(n-3). For example, 5 rooms give
        // -6.56. With fewer than 3 rooms the camera cannot scroll. The step is 2.28 even when a
        // type-4 room is present.
        m_fScrollTopY = 0;

        if (m_pRooms.transform.childCount >= 3)
        {
            m_fScrollBottomY = -2 + (-2.28f * (m_pRooms.transform.childCount - 3));
        }
        else
        {
            m_fScrollBottomY = 0;
        }
        // The cached shelter room map is emptied once the room instances exist.
        ResourcesManager.GetInst().GetShelterRoomMap().Clear();
    }

    /// <summary>
    /// Appends the floor after the highest unlocked one, if data for it exists, at m_fNowRoomYPos
    /// below the current lowest room. It then swaps in new backgrounds and recomputes the scroll
    /// limits. The limits are recomputed even when no room is added.
    /// </summary>
    public void AddNextRoom()
    {
        float gap = 0;

        List<RoomManager.RoomFloorData> list = SceneTransManager.GetInst().GetRoomFloorDataList();

        list.Sort(delegate (RoomManager.RoomFloorData A, RoomManager.RoomFloorData B)
        {
            return A.m_iNowFloor.CompareTo(B.m_iNowFloor);
        });

        int openFloor = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].m_isLock)
            {
                openFloor = list[i].m_iNowFloor;
            }
        }

        if (RoomManager.GetInst().GetRoomFloorDataByFloor(openFloor + 1) != null)
        {
            GameObject room = null;

            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetRoomFloorDataByFloor(openFloor + 1).m_iShelterRoomId);
            room = Instantiate(ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + roomData.m_iType + "_" + roomData.m_iTypeKind) as GameObject);

            if (roomData.m_iType == 4)
            {
                gap = -3.8f;
            }
            else
            {
                gap = -2.28f;
            }

            room.transform.SetParent(m_pRooms.transform);
            room.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 0);
            room.GetComponent<LobbyScene_Room>().Init(RoomManager.GetInst().GetRoomFloorDataByFloor(openFloor + 1));


            // The first background clone with this name is removed before new ones are added at
            // the current bottom.
            for (int i = 0; i < m_pBackGround.transform.childCount; i++)
            {
                Transform obj = m_pBackGround.transform.GetChild(i);

                if (obj.name.Equals("lobby_back_1(Clone)"))
                {
                    DestroyImmediate(obj.gameObject);
                    break;
                }
            }

            // Back1 goes at the current bottom Y, where RoomsInit or a previous call placed the
            // last background. Back2 goes one gap lower, under the new room.
            GameObject shelterBack = Instantiate(m_pShelterBack1);
            shelterBack.transform.SetParent(m_pBackGround.transform);
            shelterBack.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);

            m_fNowRoomYPos += gap;

            shelterBack = Instantiate(m_pShelterBack2);
            shelterBack.transform.SetParent(m_pBackGround.transform);
            shelterBack.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);
        }

        m_fScrollTopY = 0;

        if (m_pRooms.transform.childCount >= 3)
        {
            m_fScrollBottomY = -2 + (-2.28f * (m_pRooms.transform.childCount - 3));
        }
        else
        {
            m_fScrollBottomY = 0;
        }
        // Outside the tutorial the room map is cleared here, as RoomsInit does; in tutorial mode
        // it is kept.
        if (!TutorialManager.Instance.isEnable)
        {
            ResourcesManager.GetInst().GetShelterRoomMap().Clear();
        }
    }

    /// <summary>
    /// Creates a unit for each character whose explore wait type is 0 and that is not on
    /// auto-explore. In the player's own lobby it also adds a unit for every character in the
    /// explore wait list. Each unit is initialised with this controller and its start state before
    /// being listed.
    /// </summary>
    private void CharactersInit()
    {
        m_lCharacterUnitList.Clear();

        List<CharacterManager.CharacterOwn> list = SceneTransManager.GetInst().GetCharacterOwnList();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_iExploreWaitType == 0)
            {
                if (!MapManager.GetInst().IsAutoExploreCharacter(list[i].m_iId))
                {
                    GameObject character = Instantiate(m_pCharacterUnitRes);
                    character.GetComponent<LobbyScene_CharacterUnit>().Init(list[i], this);
                    character.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
                    m_lCharacterUnitList.Add(character.GetComponent<LobbyScene_CharacterUnit>());
                }
            }
        }

        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
            {
                GameObject character = Instantiate(m_pCharacterUnitRes);
                character.GetComponent<LobbyScene_CharacterUnit>().Init(PlayerManager.GetInst().m_lExploreWaitList[i], this);
                character.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
                m_lCharacterUnitList.Add(character.GetComponent<LobbyScene_CharacterUnit>());
            }

            m_iExploreWaitStartCnt = 0;
        }
    }

    /// <summary>
    /// Hides the invasion reward backdrop on the occupation panel and the feedback panel's black
    /// backing. The controller is looked up by the "SceneController" object name.
    /// </summary>
    public void OccupationRewardClose()
    {
        LobbyScene_Controller control = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        GameObject back = control.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pInvasionRewardBack;
        back.SetActive(false);

        control.m_pFeedBackPanel.m_pBlackBack.SetActive(false);
    }

    /// <summary>
    /// Each call instantiates a fresh market panel under m_pMarketBackPanel. It is deactivated so
    /// the activeSelf check passes and the panel slides from Y -750 to -50 in 0.2 s. BlackBack is
    /// shown, and the reference is kept so Escape and CloseMarketPanel reach this instance.
    /// </summary>
    public void OpenMarketPanel()
    {
        GameObject go = Instantiate(ResourcesManager.GetInst().GetUIResources("MarketListBack") as GameObject, m_pMarketBackPanel.transform);
        go.SetActive(false);

        if (!go.activeSelf)
        {
            go.transform.localPosition = new Vector3(0, -750, 0);
            go.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);

        go.GetComponent<LobbyScene_MarketPanel>().OpenPanel(LobbyScene_MarketPanel.PanelState.LobbyScene);
        m_pMarketPanel = go;
    }

    /// <summary>
    /// Closing is left to the market panel's own ClosePanel.
    /// </summary>
    public void CloseMarketPanel()
    {
        m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().ClosePanel();
    }

    /// <summary>
    /// Slides the panel in and opens it with the given state and theme id. The black background is
    /// turned on by OpenPanelAnimation.
    /// </summary>
    public void OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState state, int themaId)
    {
        OpenPanelAnimation(m_pAutoExplorePanel);
        m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().OpenPanel(state, themaId);
    }

    public void CloseAutoExplorePanel()
    {
        m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().ClosePanel();
    }

    /// <summary>
    /// Gathers every theme with a citizen on auto-explore (non-zero serial). If there are any, it
    /// sends them to the server with code 5 and leaves opening the list to that request path. With
    /// none, it opens the list panel directly.
    /// </summary>
    public void AutoExploreListBtn()
    {
        List<MapManager.AutoExploreInfo> aeDataList = new List<MapManager.AutoExploreInfo>();

        for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
        {
            if (MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0)
            {
                MapManager.AutoExploreInfo aeData = new MapManager.AutoExploreInfo();
                aeData.m_iCharacterSrl = MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl;
                aeData.m_iThemaId = MapManager.GetInst().m_lThemaDataList[i].m_iId;
                aeDataList.Add(aeData);
            }
        }

        if (aeDataList.Count != 0)
        {
            m_pLobbyWebRequest.AutoExploreUpdate(aeDataList, 5);
        }
        else
        {
            OpenAutoExploreListPanel();
        }
    }

    public void OpenAutoExploreListPanel()
    {
        OpenPanelAnimation(m_pAutoExploreListPanel);
        m_pAutoExploreListPanel.GetComponent<LobbyScene_AutoExploreListPanel>().OpenPanel();
    }

    public void CloseAutoExploreListPanel()
    {
        m_pAutoExploreListPanel.GetComponent<LobbyScene_AutoExploreListPanel>().ClosePanel();
    }

    public void OpenAutoExploreCitizenListPanel(LobbyScene_AutoExploreCitizenListPanel.PanelState state, bool isInit)
    {
        OpenPanelAnimation(m_pAutoExploreCitizenListPanel);
        m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().OpenPanel(state, isInit);
    }

    public void CloseAutoExploreCitizenListPanel()
    {
        m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().ClosePanel();
    }

    /// <summary>
    /// The banish panel is opened with a state. OpenMenuBanishPointPanel below uses the Menu state.
    /// </summary>
    public void OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState state)
    {
        OpenPanelAnimation(m_pBanishPointPanel);
        m_pBanishPointPanel.GetComponent<LobbyScene_BanishPointPanel>().OpenPanel(state);
    }

    public void CloseBanishPointPanel()
    {
        m_pBanishPointPanel.GetComponent<LobbyScene_BanishPointPanel>().ClosePanel();
    }

    public void OpenMenuBanishPointPanel()
    {
        OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.Menu);
    }

    public void OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState state)
    {
        OpenPanelAnimation(m_pBoxRewardInfoPanel);
        m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OpenPanel(state);
    }

    public void CloseBoxRewardInfoPanel()
    {
        m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().ClosePanel();
    }

    /// <summary>
    /// Works like OpenMarketPanel: each call creates a new result panel under m_pRewardBackPanel,
    /// slides it in, shows BlackBack and keeps the reference for Escape and CloseRewardResultPanel.
    /// </summary>
    public void OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState panelType, LobbyScene_RewardResultPanel.BoxType boxType)
    {
        GameObject go = Instantiate(ResourcesManager.GetInst().GetUIResources("RewardResultBack") as GameObject, m_pRewardBackPanel.transform);
        go.SetActive(false);

        if (!go.activeSelf)
        {
            go.transform.localPosition = new Vector3(0, -750, 0);
            go.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pRewardBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);

        go.GetComponent<LobbyScene_RewardResultPanel>().OpenPanel(panelType, boxType);
        m_pRewardResultPanel = go;
    }

    public void CloseRewardResultPanel()
    {
        m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().ClosePanel();
    }

    public void OpenNationSelectPanel()
    {
        OpenPanelAnimation(m_pNationSelectPanel);
        m_pNationSelectPanel.GetComponent<LobbyScene_FlagSelectPanel>().OpenPanel();
    }

    public void CloseNationSelectPanel()
    {
        m_pNationSelectPanel.GetComponent<LobbyScene_FlagSelectPanel>().ClosePanel();
    }

    public void OpenMappingRegistPanel()
    {
        OpenPanelAnimation(m_pMappingRegistPanel);
        m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>().OpenPanel();
    }

    public void CloseMappingRegistPanel()
    {
        m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>().ClosePanel();
    }

    public void OpenMappingLoginPanel()
    {
        OpenPanelAnimation(m_pMappingLoginPanel);
        m_pMappingLoginPanel.GetComponent<LobbyScene_MappingLoginPanel>().OpenPanel();
    }

    public void CloseMappingLoginPanel()
    {
        m_pMappingLoginPanel.GetComponent<LobbyScene_MappingLoginPanel>().ClosePanel();
    }

    public void OpenColletionPanel()
    {
        OpenPanelAnimation(m_pCollectionPanel);
        m_pCollectionPanel.GetComponent<LobbyScene_CollectionPanel>().OpenPanel();
    }

    public void CloseCollectionPanel()
    {
        m_pCollectionPanel.GetComponent<LobbyScene_CollectionPanel>().ClosePanel();
    }

    public void OpenStorageListPanel()
    {
        OpenPanelAnimation(m_pStorageListPanel);
        m_pStorageListPanel.GetComponent<LobbyScene_StoragePanel>().OpenPanel();
    }

    public void CloseStorageListPanel()
    {
        m_pStorageListPanel.GetComponent<LobbyScene_StoragePanel>().ClosePanel();
    }

    /// <summary>
    /// Used for tapped citizens with the DirectSelect state, among other callers.
    /// </summary>
    public void OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState state)
    {

        OpenPanelAnimation(m_pCitizenInfoPanel);
        m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().OpenPanel(state);
    }

    public void CloseCitizenInfoPanel()
    {
        m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().ClosePanel();
    }

    public void OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState state)
    {
        OpenPanelAnimation(m_pEquipItemListPanel);
        m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().OpenPanel(state);
    }

    public void CloseEquipItemListPanel()
    {
        m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().ClosePanel();
    }

    /// <summary>
    /// Opens the inventory as a first open with Normal type and state.
    /// </summary>
    public void OpenInventoryPanel()
    {
        OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.Normal);
    }

    public void OpenItemListPanel(bool isFirst, LobbyScene_InventoryPanel.Type type, LobbyScene_InventoryPanel.PanelState state)
    {
        OpenPanelAnimation(m_pItemListPanel);
        m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().OpenPanel(isFirst, type, state);
    }

    public void CloseItemListPanel()
    {
        m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().ClosePanel();
    }

    public void OpenExploreFindListPanel(bool isTopUp, LobbyScene_ExploreReturnPanel.Type type, LobbyScene_ExploreReturnPanel.PanelState state)
    {
        OpenPanelAnimation(m_pExploreReturnPanel);
        m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().OpenPanel(isTopUp, type, state);
    }

    public void CloseExploreFindListPanel()
    {
        m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().ClosePanel();
    }

    public void OpenRoomPanel(LobbyScene_RoomPanel.PanelState state)
    {
        OpenPanelAnimation(m_pRoomPanel);
        m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().OpenPanel(state);
    }

    public void CloseRoomPanel()
    {
        m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().ClosePanel();
    }

    public void OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState state, bool isInit)
    {
        OpenPanelAnimation(m_pMutationListPanel);
        m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().OpenPanel(state, isInit);
    }

    public void CloseMutationListPanel()
    {
        m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().ClosePanel();
    }

    public void OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState state, bool isInit)
    {
        OpenPanelAnimation(m_pCitizenListPanel);
        m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().OpenPanel(state, isInit);
    }

    public void CloseCitizenListPanel()
    {
        m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().ClosePanel();
    }

    /// <summary>
    /// In the tutorial, the map panel opens at once. Otherwise it works like AutoExploreListBtn but
    /// sends code 4, so auto-explore states are refreshed before the map opens.
    /// </summary>
    public void OpenMapSelectBtn()
    {
        if (TutorialManager.Instance.isEnable)
        {
            OpenMapSelectPanel();
        }
        else
        {
            List<MapManager.AutoExploreInfo> aeDataList = new List<MapManager.AutoExploreInfo>();

            for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
            {
                if (MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0)
                {
                    MapManager.AutoExploreInfo aeData = new MapManager.AutoExploreInfo();
                    aeData.m_iCharacterSrl = MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl;
                    aeData.m_iThemaId = MapManager.GetInst().m_lThemaDataList[i].m_iId;
                    aeDataList.Add(aeData);
                }
            }

            if (aeDataList.Count != 0)
            {
                m_pLobbyWebRequest.AutoExploreUpdate(aeDataList, 4);
            }
            else
            {
                OpenMapSelectPanel();
            }
        }
    }

    /// <summary>
    /// Opening the map panel advances the tutorial when it is running.
    /// </summary>
    public void OpenMapSelectPanel()
    {
        OpenPanelAnimation(m_pMapSelectPanel);
        m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().OpenPanel();

        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
    }

    public void CloseMapSelectPanel()
    {
        m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().ClosePanel();
    }

    /// <summary>
    /// The map id comes from the INVASION_UNLOCK_MAP_ID constant and is parsed with int.Parse.
    /// While that map is locked, a warning naming the map (text key "MAP_" + id) is shown instead
    /// of the panel.
    /// </summary>
    public void OpenOccupationPanelBtn()
    {
        int occupationMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));

        if (!MapManager.GetInst().GetMapData(occupationMapId).m_isLock)
        {
            OpenOccupationPanel();
        }
        else
        {
            OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + occupationMapId)), UI_Ok.State.Normal);
        }
    }

    public void OpenOccupationPanel()
    {
        OpenPanelAnimation(m_pOccupationSelectPanel);
        m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().OpenPanel();
    }

    public void CloseOccupationPanel()
    {
        m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().ClosePanel();
    }

    /// <summary>
    /// Opens the mission panel in mission mode (true).
    /// </summary>
    public void OpenMissionPanelBtn()
    {
        OpenMissionPanel(true);
    }

    public void OpenMissionPanel(bool isMission)
    {
        OpenPanelAnimation(m_pMissionPanel);
        m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().OpenPanel(isMission);
    }

    public void CloseMissionPanel()
    {
        m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().ClosePanel();
    }

    public void OpenDailyRewardPanel(bool isSettingOpen)
    {
        OpenPanelAnimation(m_pDailyRewardPanel);
        m_pDailyRewardPanel.GetComponent<LobbyScene_DailyRewardPanel>().OpenPanel(isSettingOpen);
    }

    public void CloseDailyRewardPanel()
    {
        m_pDailyRewardPanel.GetComponent<LobbyScene_DailyRewardPanel>().ClosePanel();
    }

    public void OpenSettingPanel()
    {
        OpenPanelAnimation(m_pSettingPanel);
        m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().OpenPanel();
    }

    public void CloseSettingPanel()
    {
        m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().ClosePanel();
    }

    public void OpenProductItemResultPanel(int itemId)
    {
        OpenPanelAnimation(m_pProductItemResultPanel);
        m_pProductItemResultPanel.GetComponent<LobbyScene_ProductItemResultPanel>().OpenPanel(itemId);
    }

    public void CloseProductItemResultPanel()
    {
        m_pProductItemResultPanel.GetComponent<LobbyScene_ProductItemResultPanel>().ClosePanel();
    }

    public void OpenItemRecipeGetPanel()
    {
        OpenPanelAnimation(m_pItemRecipeGetPanel);
        m_pItemRecipeGetPanel.GetComponent<LobbyScene_ItemRecipeGetPanel>().OpenPanel();
    }

    public void CloseItemRecipeGetPanel()
    {
        m_pItemRecipeGetPanel.GetComponent<LobbyScene_ItemRecipeGetPanel>().ClosePanel();
    }

    public void OpenUnLockRoomPanel()
    {
        OpenPanelAnimation(m_pUnLockRoomPanel);
        m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().OpenPanel();
    }

    public void CloseUnLockRoomPanel()
    {
        m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().ClosePanel();
    }

    public void OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState state)
    {
        OpenPanelAnimation(m_pGuideListPanel);
        m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().OpenPanel(state);
    }

    public void CloseGuideListPanel()
    {
        m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().ClosePanel();
    }

    public void OpenGuidePanel(GuideManager.GuideData data, LobbyScene_GuidePanel.PanelState state)
    {
        OpenPanelAnimation(m_pGuidePanel);
        m_pGuidePanel.GetComponent<LobbyScene_GuidePanel>().OpenPanel(data, state);
    }

    public void CloseGuidePanel()
    {
        m_pGuidePanel.GetComponent<LobbyScene_GuidePanel>().ClosePanel();
    }

    public void OpenOccupationInfoPanel()
    {
        OpenPanelAnimation(m_pOccupationInfoPanel);
        m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>().OpenPanel();
    }

    public void CloseOccupationInfoPanel()
    {
        m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>().ClosePanel();
    }

    /// <summary>
    /// Applies the same INVASION_UNLOCK_MAP_ID lock check as OpenOccupationPanelBtn before opening
    /// the occupation citizen list.
    /// </summary>
    public void OpenOccupationCitizenListPanelBtn()
    {
        int occupationMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));

        if (!MapManager.GetInst().GetMapData(occupationMapId).m_isLock)
        {
            OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState.Normal);
        }
        else
        {
            OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + occupationMapId)), UI_Ok.State.Normal);
        }
    }

    public void OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState state)
    {
        OpenPanelAnimation(m_pOccupationCitizenListPanel);
        m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().OpenPanel(state);
    }

    public void CloseOccupationCitizenListPanel()
    {
        m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().ClosePanel();
    }

    /// <summary>
    /// This panel is activated directly rather than through a panel component, and its input is
    /// cleared on every open.
    /// </summary>
    public void OpenPromoCodeInputPanel()
    {
        OpenPanelAnimation(m_pPromoCodeInputPanel);
        m_pPromoCodeInputPanel.SetActive(true);
        m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value = string.Empty;
    }

    /// <summary>
    /// Closing returns to the settings panel.
    /// </summary>
    public void ClosePromoCodeInputPanel()
    {
        m_pBlackBG.SetActive(false);
        m_pPromoCodeInputPanel.SetActive(false);
        OpenSettingPanel();
    }

    /// <summary>
    /// Submits only when the input is neither empty nor equal to the localized INPUT_PROMO_CODE
    /// text.
    /// </summary>
    public void PromoCodeOk()
    {
        if (!m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value.Equals(string.Empty) &&
            !m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value.Equals(LanguageManager.GetInst().GetText("INPUT_PROMO_CODE")))
        {
            m_pLobbyWebRequest.PromoWithChemi(m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value);
        }
    }

    public void OpenCreditsPanel()
    {

        OpenPanelAnimation(m_pCreditsPanel);
        m_pCreditsPanel.SetActive(true);
    }

    /// <summary>
    /// Like the promo panel, closing credits reopens settings.
    /// </summary>
    public void CloseCreditsPanel()
    {
        m_pBlackBG.SetActive(false);
        m_pCreditsPanel.SetActive(false);
        OpenSettingPanel();
    }

    public void OpenLanguagePanel()
    {
        OpenPanelAnimation(m_pLanguagePanel);
        m_pLanguagePanel.GetComponent<LobbyScene_LanguagePanel>().OpenPanel();
    }

    public void CloseLanguagePanel()
    {
        m_pLanguagePanel.GetComponent<LobbyScene_LanguagePanel>().ClosePanel();
    }

    public void OpenTotalRankPanel(string leaderBoardId)
    {
        OpenPanelAnimation(m_pTotalRankPanel);
        m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().OpenPanel(leaderBoardId);
    }

    public void CloseTotalRankPanel()
    {
        m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().ClosePanel();
    }

    /// <summary>
    /// Recomputes the unlock marker of every built floor. Each marker is cleared first, then set
    /// when RoomManager says the floor can unlock and the player holds at least its unlock gold.
    /// Floors without a built room are skipped.
    /// </summary>
    public void FloorUnlockStateCheck()
    {
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            RoomManager.RoomFloorData floorData = RoomManager.GetInst().m_lRoomFloorData[i];

            if (GetRoomById(floorData.m_iId) != null)
            {
                GetRoomById(floorData.m_iId).SetUnlockCondition(false);

                if (RoomManager.GetInst().IsFloorUnlock(floorData) && PlayerManager.GetInst().GetGold() >= floorData.m_iUnlockGold)
                {
                    if (!TutorialManager.Instance.isEnable)
                    {
                        // Guide step 5 hint: before the CreateGold preference is set and outside
                        // the tutorial, floor id 4 gets a cursor when it becomes affordable.
                        if (floorData.m_iId == 4)
                        {
                            if (PlayerPrefs.GetInt("CreateGold", 0) == 0)
                            {
                                if (PlayerPrefs.GetInt("GuideStep", 1) == 5)
                                { 
                                    GuideFocusOn(GetRoomById(floorData.m_iId).transform, false);
                                }
                            }
                        }
                    }

                    GetRoomById(floorData.m_iId).SetUnlockCondition(true);
                }
            }
        }
    }

    /// <summary>
    /// When the real gold or ruby differs from what is shown, both labels tween over one second. On
    /// completion each label is set to the player's value at that moment, covering changes made
    /// during the tween. Otherwise the labels are written directly. The unlock markers are then
    /// refreshed because they depend on gold.
    /// </summary>
    public void SetGoodsUI()
    {
        int gold = PlayerManager.GetInst().GetGold();
        int ruby = PlayerManager.GetInst().GetRuby();

        if (gold != m_iLobbyGold || ruby != m_iLobbyRuby)
        {
            DOTween.To(() => m_iLobbyGold, x => { m_iLobbyGold = x; m_pGoldLabel.text = m_iLobbyGold.ToString(); }, gold, 1).SetEase(Ease.OutQuad).
                OnComplete(delegate { m_pGoldLabel.text = PlayerManager.GetInst().GetGold().ToString(); });

            DOTween.To(() => m_iLobbyRuby, x => { m_iLobbyRuby = x; m_pRubyLabel.text = m_iLobbyRuby.ToString(); }, ruby, 1).SetEase(Ease.OutQuad).
                OnComplete(delegate { m_pRubyLabel.text = PlayerManager.GetInst().GetRuby().ToString(); });
        }
        else
        {
            m_pGoldLabel.text = m_iLobbyGold.ToString();
            m_pRubyLabel.text = m_iLobbyRuby.ToString();
        }

        // Gold turns red at or above the LIMITED_GOLD constant and is light grey otherwise.
        if (PlayerManager.GetInst().GetGold() >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")))
            m_pGoldLabel.color = new Color(0.93f, 0, 0);
        else
            m_pGoldLabel.color = new Color(0.93f, 0.93f, 0.93f);

        FloorUnlockStateCheck();
    }

    /// <summary>
    /// Counts only grade-2 characters and shows the count over RoomManager's citizen cap, for
    /// example "7 / 10".
    /// </summary>
    public void SetCitizenCount()
    {
        int count = 0;

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                count++;
            }
        }

        m_pCitizenCountLabel.text = count + " / " + RoomManager.GetInst().GetCitizenMaxCount();
    }

    /// <summary>
    /// A non-zero storage count starts the storage button pulse, and zero stops it. The count label
    /// is updated either way.
    /// </summary>
    public void StorageCountUpdate()
    {
        if (StorageManager.GetInst().m_iNowStorageCount != 0)
        {
            StorageNewUpdate(true);
        }
        else
        {
            StorageNewUpdate(false);
        }

        m_pStorageBtn.transform.Find("Count").GetComponent<UILabel>().text = StorageManager.GetInst().m_iNowStorageCount.ToString();
    }

    /// <summary>
    /// Adds a scaling cursor under the given transform unless one is already there. NGUI targets
    /// get an NGUI cursor one depth above the target's UIWidget, 60 units above it, so the target
    /// must have a UIWidget. World targets get a sprite cursor pushed 7 units toward the camera.
    /// The cursor's TweenScale runs from its scale to 1.5×.
    /// </summary>
    public void GuideFocusOn(Transform trans, bool isNgui)
    {
        bool isContain = false;
        for (int i = 0; i < m_lGuideTransList.Count; i++)
        {
            if (m_lGuideTransList[i].m_pTrans == trans)
            {
                isContain = true;
            }
        }

        if (!isContain)
        {
            GuideFocus focus = new GuideFocus();

            GameObject pCursorObj = null;

            if (isNgui)
            {
                pCursorObj = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"), GameObject.Find("UI Root").transform) as GameObject;
            }
            else
            {
                pCursorObj = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
            }

            pCursorObj.transform.parent = trans.transform;

            if (isNgui)
            {
                pCursorObj.GetComponent<UISprite>().depth = trans.GetComponent<UIWidget>().depth + 1;
                pCursorObj.transform.localPosition = new Vector3(0, 60, 0);
            }
            else
            {
                pCursorObj.transform.localPosition = new Vector3(0, 0, -7f);
            }

            pCursorObj.GetComponent<TweenScale>().from = pCursorObj.transform.localScale;
            pCursorObj.GetComponent<TweenScale>().to = pCursorObj.transform.localScale * 1.5f;

            focus.m_pTrans = trans;
            focus.m_pCursorObj = pCursorObj;

            m_lGuideTransList.Add(focus);
        }
    }

    /// <summary>
    /// Destroys and forgets the cursor on the first matching entry. A transform without a cursor is
    /// ignored.
    /// </summary>
    public void GuideFocusOff(Transform trans)
    {
        for (int i = 0; i < m_lGuideTransList.Count; i++)
        {
            if (m_lGuideTransList[i].m_pTrans == trans)
            {
                DestroyImmediate(m_lGuideTransList[i].m_pCursorObj);

                m_lGuideTransList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Starts an endless yo-yo scale tween on the transform toward endValue, half a second per leg,
    /// unless one is already running on it.
    /// </summary>
    public void TransFormFocusOn(Transform trans, float endValue)
    {
        bool isContain = false;
        for (int i = 0; i < m_lFocusTransList.Count; i++)
        {
            if (m_lFocusTransList[i].m_pTrans == trans)
            {
                isContain = true;
            }
        }

        if (!isContain)
        {
            FocusObj focus = new FocusObj();
            Sequence seq = DOTween.Sequence();

            seq.Append(trans.DOScale(endValue, 0.5f)).SetLoops(-1, LoopType.Yoyo);

            focus.m_pTrans = trans;
            focus.m_pSeq = seq;

            m_lFocusTransList.Add(focus);
        }
    }

    /// <summary>
    /// Kills the pulse and snaps the transform to a uniform scale of value, so it does not stay at
    /// a mid-tween size.
    /// </summary>
    public void TransFormFocusOff(Transform trans, float value)
    {
        for (int i = 0; i < m_lFocusTransList.Count; i++)
        {
            if (m_lFocusTransList[i].m_pTrans == trans)
            {
                m_lFocusTransList[i].m_pSeq.Kill();

                m_lFocusTransList[i].m_pTrans.localScale = new Vector3(value, value, value);
                m_lFocusTransList.RemoveAt(i);

                break;
            }
        }
    }

    /// <summary>
    /// Pulses the storage button between its scale and 0.9, or stops the pulse and restores it to
    /// 1.
    /// </summary>
    public void StorageNewUpdate(bool isNew)
    {
        if (isNew)
        {
            TransFormFocusOn(m_pStorageBtn.transform, 0.9f);
        }
        else
        {
            TransFormFocusOff(m_pStorageBtn.transform, 1.0f);
        }
    }

    /// <summary>
    /// Opening slides the bottom menu up to Y 100 and turns its arrow to 0°. Closing slides it to Y
    /// -137 and turns the arrow to 180°. On guide step 1, before any exploration, the cursor
    /// follows: the map button when the menu is open and the popup button when it is closed. The
    /// open flag flips after the branch, and the tutorial advances when it is running.
    /// </summary>
    public void MenuShowToggle()
    {
        if (!m_bBelowMenusOpen)
        {
            m_pBelowMenus.transform.DOLocalMoveY(100, 0.2f).SetEase(Ease.OutQuad);
            m_pBelowMenus.transform.GetChild(1).GetChild(1).DOLocalRotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuad);

            if (!TutorialManager.Instance.isEnable)
                if (PlayerPrefs.GetInt("ExploreStart", 0) == 0)
                    if (PlayerPrefs.GetInt("GuideStep", 1) == 1)
                    {
                        GuideFocusOff(m_pBelowMenus.transform.Find("MenuPopupBtn"));
                        GuideFocusOn(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"), true);
                    }
        }
        else
        {
            m_pBelowMenus.transform.DOLocalMoveY(-137, 0.2f).SetEase(Ease.OutQuad);
            m_pBelowMenus.transform.GetChild(1).GetChild(1).DOLocalRotate(new Vector3(0, 0, 180), 0.2f).SetEase(Ease.OutQuad);

            if (!TutorialManager.Instance.isEnable)
                if (PlayerPrefs.GetInt("ExploreStart", 0) == 0)
                    if (PlayerPrefs.GetInt("GuideStep", 1) == 1)
                    {
                        GuideFocusOff(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"));
                        GuideFocusOn(m_pBelowMenus.transform.Find("MenuPopupBtn"), true);
                    }
        }

        m_bBelowMenusOpen = !m_bBelowMenusOpen;

        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
    }

    /// <summary>
    /// Startup chain for the player's own lobby outside the tutorial. Each call moves to the next
    /// step and either shows something or recurses to the following step. Steps: 1 rolls for the ad
    /// box, 2 boss-clear reward, 3 ad box request, 4 invasion reward, 5 pending in-app products, 6
    /// daily reward. When a step opens a panel or sends a request, the chain stops until this
    /// method is called again. After step 6, calls only increment the counter.
    /// </summary>
    public void LobbySceneStepCheck()
    {
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            if (!TutorialManager.Instance.isEnable)
            {
                m_iLobbySceneStep++;

                if (m_iLobbySceneStep == 1)
                {
                    // Step 1 never stops the chain. It only decides whether step 3 sets up an ad
                    // box.
                    if (PlayerManager.GetInst().m_isEndExplore)
                    {
                        LobbyRandomAdBoxCheck();
                    }

                    LobbySceneStepCheck();
                }
                else if (m_iLobbySceneStep == 2)
                {
                    if (PlayerManager.GetInst().m_isClear)
                    {
                        // The flag is cleared before the panel opens, so the boss reward is shown
                        // once.
                        PlayerManager.GetInst().m_isClear = false;
                        OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.BossClear);
                    }
                    else
                    {
                        LobbySceneStepCheck();
                    }
                }
                else if (m_iLobbySceneStep == 3)
                {
                    if (PlayerManager.GetInst().m_isLobbyRandomAdBox)
                    {
                        PlayerManager.GetInst().m_isLobbyRandomAdBox = false;
                        m_pLobbyWebRequest.LobbyRandomAdReNew();
                    }
                    else
                    {
                        LobbySceneStepCheck();
                    }
                }
                else if (m_iLobbySceneStep == 4)
                {
                    if (InvasionManager.GetInst().m_isInvasionGetReward)
                    {
                        InvasionManager.GetInst().m_isInvasionGetReward = false;
                        OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.OccupationClear);
                    }
                    else
                    {
                        LobbySceneStepCheck();
                    }
                }
                else if (m_iLobbySceneStep == 5)
                {
                    if (InAppManager.Instance.m_lBuyProductData.Count != 0)
                    {
                        m_pLobbyWebRequest.RemainInAppProductGet();
                    }
                    else
                    {
                        LobbySceneStepCheck();
                    }
                }
                else if (m_iLobbySceneStep == 6)
                {
                    if (PlayerManager.GetInst().m_isGetDailyReward)
                    {
                        OpenDailyRewardPanel(false);
                    }
                    else
                    {
                        LobbySceneStepCheck();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the ad-box flag read at step 3. The next eligible time is the last box time plus
    /// RANDOM_AD_GACHA_NEXT_TIME minutes. Once server time reaches it, a 0–100 roll below
    /// RANDOM_AD_GACHA_RATE grants the box. For example, with a rate of 30, a roll of 42.7 gives
    /// nothing.
    /// </summary>
    private void LobbyRandomAdBoxCheck()
    {
        PlayerManager.GetInst().m_isLobbyRandomAdBox = false;

        int minute = int.Parse(GlobalManager.GetInst().GetConstValue("RANDOM_AD_GACHA_NEXT_TIME"));
        int sec = SubUtill.DateTimeToSecondTime(SubUtill.SecondTimeToDateTime(PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs).AddMinutes(minute));

        if (sec <= SubUtill.GetServerTime())
        {
            float randomValue = Random.Range(0f, 100f);

            if (randomValue < int.Parse(GlobalManager.GetInst().GetConstValue("RANDOM_AD_GACHA_RATE")))
            {
                PlayerManager.GetInst().m_isLobbyRandomAdBox = true;
            }
        }
    }

    /// <summary>
    /// Spawns the ad box in the first type-4 room at a random X within ±2.3, Y 4.4 and 10 units
    /// toward the camera. It plays "fall" while dropping linearly to Y -2.2 over 5 seconds, then
    /// "drop" once, and after that clip's length it loops "idle". The step chain continues right
    /// away, without waiting for the animation.
    /// </summary>
    public void MakeLobbyRandomAdBox()
    {
        m_pLobbyRandomAdBoxObj = Instantiate(m_pLobbyRandomAdBox);

        for (int i = 0; i < m_pRooms.transform.childCount; i++)
        {
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iShelterRoomId);

            if (roomData.m_iType == 4)
            {
                m_pLobbyRandomAdBoxObj.transform.parent = m_pRooms.transform.GetChild(i);
                m_pLobbyRandomAdBoxObj.transform.localPosition = new Vector3(Random.Range(-2.3f, 2.3f), 4.4f, -10f);

                m_pLobbyRandomAdBoxObj.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "fall", true);

                Sequence seq = DOTween.Sequence();

                seq.Append(m_pLobbyRandomAdBoxObj.transform.DOLocalMoveY(-2.2f, 5.0f).SetEase(Ease.Linear))
                    .AppendCallback(delegate
                    {
                        m_pLobbyRandomAdBoxObj.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "drop", false);

                        Sequence seq2 = DOTween.Sequence();

                        seq2.AppendInterval(m_pLobbyRandomAdBoxObj.GetComponent<Spine.Unity.SkeletonAnimation>().Skeleton.Data.FindAnimation("drop").Duration)
                        .AppendCallback(delegate
                        {
                            m_pLobbyRandomAdBoxObj.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "idle", true);

                            seq2.Kill();
                        });

                        seq2.Play();

                        seq.Kill();
                    });

                seq.Play();
                break;
            }
        }

        LobbySceneStepCheck();
    }

    /// <summary>
    /// Outside the tutorial, the first lobby entry of a session only sets the check flag. Later
    /// entries reroll every unit: units in a type-2 room whose experience is still below the next
    /// level's requirement get an event when their luck rate is at least a 1–100 roll. For example,
    /// a rate of 20 hits 20% of the time.
    /// </summary>
    private void RandomEventCheck()
    {
        if (TutorialManager.Instance.isEnable)
            return;

        if (!PlayerManager.GetInst().m_isLobbySceneRandomEventCheck)
        {
            PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = true;
        }
        else
        {
            for (int i = 0; i < m_lCharacterUnitList.Count; i++)
            {
                m_lCharacterUnitList[i].m_isRandomEvent = false;

                if (RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId) != null)
                {
                    RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId);
                    RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId);

                    if (roomData.m_iType == 2)
                    {
                        if (CharacterManager.GetInst().GetNowExp(m_lCharacterUnitList[i].m_pCharacterOwn) < CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_lCharacterUnitList[i].m_pCharacterOwn.GetExp())).m_iNextExp)
                        {
                            if (CharacterManager.GetInst().GetLuckData(m_lCharacterUnitList[i].m_pCharacterOwn.GetLuck()).m_iRandomEventRate >= Random.Range(1, 101))
                            {
                                m_lCharacterUnitList[i].m_isRandomEvent = true;
                                m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        // Escape is ignored during the tutorial and while a web request is in flight. Otherwise it
        // acts on the first open layer in the order below: feedback popups, then market and reward
        // results, then panels, with their inner sub-panels before the panels themselves. When
        // nothing is open, it asks to exit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!TutorialManager.Instance.isEnable)
            {
                if (!WebServer.Instance.GetIsRequesting())
                {
                    // Ok-style popups are confirmed and ok/cancel popups are cancelled.
                    if (m_pFeedBackPanel.transform.Find("OkBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.transform.Find("OkBack").GetComponent<UI_Ok>().OkBtn();
                    }
                    else if (m_pFeedBackPanel.transform.Find("OkCancelBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.transform.Find("OkCancelBack").GetComponent<UI_OkCancel>().CancelBtn();
                    }
                    else if (m_pFeedBackPanel.transform.Find("ImgOkBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.transform.Find("ImgOkBack").GetComponent<UI_ImgOk>().OkBtn();
                    }
                    else if (m_pFeedBackPanel.transform.Find("ImgOkCancelBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.transform.Find("ImgOkCancelBack").GetComponent<UI_ImgOkCanel>().CancelBtn();
                    }
                    else if (m_pFeedBackPanel.transform.Find("BanishOkCancelBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.transform.Find("BanishOkCancelBack").GetComponent<UI_BanishOkCancel>().CancelBtn();
                    }
                    else if (m_pFeedBackPanel.transform.Find("StarterPackagePopupBack").gameObject.activeSelf)
                    {
                        m_pFeedBackPanel.GetComponent<UI_FeedbackPanel>().CloseStarerPackage();
                    }
                    else if (m_pMarketPanel != null)
                    {
                        CloseMarketPanel();
                    }
                    else if (m_pRewardResultPanel != null)
                    {
                        // A pending reward result is advanced through UpdateRewardResult rather
                        // than closed.
                        m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
                    }
                    else if (m_pMapSelectPanel.activeSelf)
                    {
                        if (m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().m_pChallengeRewardPanel.activeSelf)
                        {
                            m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().CloseChallengeRewardPanel();
                        }
                        else if (m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().m_pExploreTypeSelectPanel.activeSelf)
                        {
                            m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().CloseExploreTypeSelectPanel();
                        }
                        else
                        {
                            CloseMapSelectPanel();
                        }
                    }
                    else if (m_pOccupationSelectPanel.activeSelf)
                    {
                        if (m_pOccupationRewardBack.activeSelf)
                        {
                            OccupationRewardClose();
                        }
                        else
                        {
                            CloseOccupationPanel();
                        }
                    }
                    else if (m_pProductItemResultPanel.activeSelf)
                    {
                        CloseProductItemResultPanel();
                    }
                    else if (m_pItemRecipeGetPanel.activeSelf)
                    {
                        CloseItemRecipeGetPanel();
                    }
                    else if (m_pRoomPanel.activeSelf)
                    {
                        if (m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().m_pProductGoldInfoBack.activeSelf)
                        {
                            m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().CloseProductGoldInfo();
                        }
                        else
                        {
                            CloseRoomPanel();
                        }
                    }
                    else if (m_pCitizenListPanel.activeSelf)
                    {
                        CloseCitizenListPanel();
                    }
                    else if (m_pMutationListPanel.activeSelf)
                    {
                        CloseMutationListPanel();
                    }
                    else if (m_pUnLockRoomPanel.activeSelf)
                    {
                        if (m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().m_pItemConditionExplainPanel.activeSelf)
                        {
                            m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().CloseItemExplain();
                        }
                        else if (m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().m_pJobConditionExplainPanel.activeSelf)
                        {
                            m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().CloseJobExplain();
                        }
                        else
                        {
                            CloseUnLockRoomPanel();
                        }
                    }
                    else if (m_pCitizenInfoPanel.activeSelf)
                    {
                        if (m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pHappinessInfoBack.activeSelf)
                        {
                            m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().CloseHappinessInfo();
                        }
                        else if (m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pChangeNameBack.activeSelf)
                        {
                            m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().CloseChangeName();
                        }
                        else
                        {
                            CloseCitizenInfoPanel();
                        }
                    }
                    else if (m_pMissionPanel.activeSelf)
                    {
                        CloseMissionPanel();
                    }
                    else if (m_pDailyRewardPanel.activeSelf)
                    {
                        CloseDailyRewardPanel();
                    }
                    else if (m_pItemListPanel.activeSelf)
                    {
                        CloseItemListPanel();
                    }
                    else if (m_pExploreReturnPanel.activeSelf)
                    {
                        CloseExploreFindListPanel();
                    }
                    else if (m_pDecomposeItemListPanel.activeSelf)
                    {
                        CloseDecomposeItemListPanel();
                    }
                    else if (m_pEquipItemListPanel.activeSelf)
                    {
                        CloseEquipItemListPanel();
                    }
                    else if (m_pItemRecipeListPanel.activeSelf)
                    {
                        CloseItemRecipeListPanel();
                    }
                    else if (m_pLobbyPvP.CloseAllPanel())
                    {

                    }
                    else if (m_pStorageListPanel.activeSelf)
                    {
                        CloseStorageListPanel();
                    }
                    else if (m_pCollectionPanel.activeSelf)
                    {
                        CloseCollectionPanel();
                    }
                    else if (m_pBoxRewardInfoPanel.activeSelf)
                    {
                        // Only the BossClear and LobbyRandomBox states respond. BossClear confirms
                        // and the random box closes; any other state consumes the key with no
                        // effect.
                        if (m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().GetPanelState() == LobbyScene_BoxRewardInfoPanel.PanelState.BossClear)
                        {
                            m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OkBtn();
                        }
                        else if (m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().GetPanelState() == LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox)
                        {
                            CloseBoxRewardInfoPanel();
                        }
                    }
                    else if (m_pSettingPanel.activeSelf)
                    {
                        CloseSettingPanel();
                    }
                    else if (m_pPromoCodeInputPanel.activeSelf)
                    {
                        ClosePromoCodeInputPanel();
                    }
                    else if (m_pCreditsPanel.activeSelf)
                    {
                        CloseCreditsPanel();
                    }
                    else if (m_pGuideListPanel.activeSelf)
                    {
                        CloseGuideListPanel();
                    }
                    else if (m_pGuidePanel.activeSelf)
                    {
                        CloseGuidePanel();
                    }
                    else if (m_pOccupationInfoPanel.activeSelf)
                    {
                        CloseOccupationInfoPanel();
                    }
                    else if (m_pOccupationCitizenListPanel.activeSelf)
                    {
                        CloseOccupationCitizenListPanel();
                    }
                    else if (m_pLanguagePanel.activeSelf)
                    {
                        CloseLanguagePanel();
                    }
                    else if (m_pMappingRegistPanel.activeSelf)
                    {
                        CloseMappingRegistPanel();
                    }
                    else if (m_pMappingLoginPanel.activeSelf)
                    {
                        CloseMappingLoginPanel();
                    }
                    else if (m_pTotalRankPanel.activeSelf)
                    {
                        CloseTotalRankPanel();
                    }
                    else if (m_pBanishPointPanel.activeSelf)
                    {
                        CloseBanishPointPanel();
                    }
                    else if (m_pAutoExplorePanel.activeSelf)
                    {
                        CloseAutoExplorePanel();
                    }
                    else if (m_pAutoExploreListPanel.activeSelf)
                    {
                        CloseAutoExploreListPanel();
                    }
                    else if (m_pAutoExploreCitizenListPanel.activeSelf)
                    {
                        CloseAutoExploreCitizenListPanel();
                    }
                    else
                    {
                        OpenOkCancelPanel(LanguageManager.GetInst().GetText("EXIT"), UI_OkCancel.State.Exit, true);
                    }
                }
            }
        }

        // Touch input and inertial scrolling run every frame, whether or not Escape was pressed.
        InputUpdateAndoird();

        m_fSecondTimer += Time.deltaTime;

        if (m_fSecondTimer >= 1.0f)
        {
            SecondUpdate();
            // The timer resets to 0 rather than subtracting 1, so any time past the full second is
            // dropped.
            m_fSecondTimer = 0;
        }
    }

    /// <summary>
    /// Once-per-second work: slot gains, the production timer, auto-explore return checks, and
    /// citizen desires (outside the tutorial).
    /// </summary>
    private void SecondUpdate()
    {
        CharacterSlotCheck();
        CreateTimeCheck();

        AutoExploreReturnEndCheck();

        if (!TutorialManager.Instance.isEnable)
            DesireTimeCheck();
    }

    /// <summary>
    /// For every theme whose auto-explore citizen is in state 2 and whose return time has passed,
    /// it sends a return-end request. The flag is checked only before the loop, so every qualifying
    /// theme in the same tick gets a request.
    /// </summary>
    private void AutoExploreReturnEndCheck()
    {
        if (m_isAutoExploreReturnEndCheck)
        {
            for (int i = 0; i < MapManager.GetInst().m_lThemaDataList.Count; i++)
            {
                if (MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl != 0)
                {
                    if (MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterState == 2)
                    {
                        if (MapManager.GetInst().m_lThemaDataList[i].m_iAERetrunCompleteTs < SubUtill.GetServerTime())
                        {
                            m_isAutoExploreReturnEndCheck = false;
                            m_pLobbyWebRequest.AutoExploreReturnEnd(MapManager.GetInst().m_lThemaDataList[i].m_iAECharacterSrl, MapManager.GetInst().m_lThemaDataList[i].m_iId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends all desires assigned in one check as a single request, mapping each character id
    /// string to its desire id under "idPerSrl".
    /// </summary>
    private void WebRequestCreateDesire(Dictionary<string, object> pCharacterDesireList)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("idPerSrl", pCharacterDesireList);

        WebServer.Instance.StartWebRequest(@"character/desireSets", parameters, false, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// Catches up on missed desire intervals (DESIRE_INTERVAL minutes each), at most 10 per call,
    /// and snaps the timestamp to now on the tenth round. For example, with a 30-minute interval
    /// and 4000 seconds elapsed, two rounds run and 400 seconds carry over. All desires assigned
    /// across the rounds are sent in one request.
    /// </summary>
    private void DesireTimeCheck()
    {
        int cnt = 0;
        Dictionary<string, object> pCharacterDesireList = new Dictionary<string, object>();

        while (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastDesireTime > int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_INTERVAL")) * 60 && cnt < 10)
        {
            cnt++;

            PlayerManager.GetInst().m_iLastDesireTime += int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_INTERVAL")) * 60;

            if (cnt == 10)
            {
                PlayerManager.GetInst().m_iLastDesireTime = SubUtill.GetServerTime();
            }

            // The cap is 1 + all characters × DESIRE_MAX_CITIZEN_RATE_PER / 100, truncated. For
            // example, 20 characters at a rate of 25 give 6. Only grade-2 citizens count toward
            // the current value.
            int desireMaxValue = (int)(1 + PlayerManager.GetInst().m_lCharacterList.Count * (int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_MAX_CITIZEN_RATE_PER")) / 100.0f));

            int nowDesireValue = 0;
            int desireEventValue = 0;

            // Each round assigns at most a random 1..DESIRE_EVENT_CITIZEN_RANGE new desires.
            int desireMaxEventValue = Random.Range(1, int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_EVENT_CITIZEN_RANGE")) + 1);

            foreach (CharacterManager.CharacterOwn charOwn in PlayerManager.GetInst().m_lCharacterList)
            {
                if (charOwn.m_iDesireId != 0)
                {
                    if (charOwn.m_pData.m_iGrade == 2)
                    {
                        nowDesireValue++;
                    }
                }
            }

            int tryCount = 0;

            while (nowDesireValue < desireMaxValue)
            {
                if (desireEventValue >= desireMaxEventValue)
                {
                    break;
                }

                // Random picks can land on ineligible characters, so tries are capped at ten per
                // character to end the loop.
                if (++tryCount > PlayerManager.GetInst().m_lCharacterList.Count * 10)
                {
                    break;
                }

                int randIdx = Random.Range(0, PlayerManager.GetInst().m_lCharacterList.Count);
                CharacterManager.CharacterOwn charOwn = PlayerManager.GetInst().m_lCharacterList[randIdx];

                if (charOwn.m_iDesireId == 0
                    && !PlayerManager.GetInst().m_lWaitCharacterList.Contains(charOwn)
                    && charOwn.m_pData.m_iGrade == 2)
                {
                    int randDesireIdx = Random.Range(0, CharacterManager.GetInst().m_lHappinessDesire.Count);
                    CharacterManager.HappinessDesire desireData = CharacterManager.GetInst().m_lHappinessDesire[randDesireIdx];

                    // A level-up desire is never given to a max-level character. That pick is
                    // skipped and another is tried.
                    if (!(CharacterManager.GetInst().IsMaxLevel(charOwn.GetExp())
                        && desireData.m_eDesireType == CharacterManager.DesireType.eLevelUp))
                    {
                        charOwn.m_iDesireId = desireData.m_iId;
                        nowDesireValue++;
                        desireEventValue++;

                        // Eligible characters have desire id 0, and the assignment above sets it
                        // at once, so one character cannot be added twice across rounds.
                        pCharacterDesireList.Add(charOwn.m_iId.ToString(), desireData.m_iId);
                        // This returns null if the character has no unit in the lobby. The icon
                        // is updated only when a unit exists.
                        LobbyScene_CharacterUnit desireUnit = GetCharacterUnitByCharOwn(charOwn);
                        if (desireUnit != null)
                        {
                            desireUnit.m_pDesireIcon.SetActive(true);
                        }
                    }
                }
            }
        }

        if (pCharacterDesireList.Count > 0)
        {
            WebRequestCreateDesire(pCharacterDesireList);
        }
    }

    /// <summary>
    /// Finds the lobby unit for a character by id. Returns null when the character has no unit.
    /// </summary>
    LobbyScene_CharacterUnit GetCharacterUnitByCharOwn(CharacterManager.CharacterOwn pCharOwn)
    {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == pCharOwn.m_iId)
            {
                return m_lCharacterUnitList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Every second, each unit updates its state. For a citizen sitting in a started room slot, the
    /// pending gain is recomputed from the slot start time, not accumulated, so repeated calls do
    /// not double count. In type-1 rooms HP is elapsed / HP_ONE_CURE_BY_SECOND, for example 650 s
    /// at 60 gives 10. In type-2 rooms experience is (elapsed / EXP_UP_BY_SECOND) × EXP_UP_VALUE,
    /// plus the room bonus when the job matches. For example, 650 s, 60, base 2 and bonus 1 give
    /// 30.
    /// </summary>
    private void CharacterSlotCheck()
    {
        //roomslot->gettingtime->increase
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            CharacterManager.CharacterOwn pCharOwn = m_lCharacterUnitList[i].m_pCharacterOwn;
            m_lCharacterUnitList[i].UpdateState();

            if (RoomManager.GetInst().GetIsCharacterFloorData(pCharOwn.m_iId) != null && pCharOwn.m_isSlotStart)
            {
                RoomManager.RoomsData cRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(pCharOwn.m_iId).m_iShelterRoomId);

                if (cRoomData.m_iType == 1)
                {
                    pCharOwn.m_iPlusHp = (SubUtill.GetServerTime() - pCharOwn.m_iSlotStartTime) / int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
                }
                else if (cRoomData.m_iType == 2)
                {
                    int gap = SubUtill.GetServerTime() - pCharOwn.m_iSlotStartTime;
                    int plusValue = int.Parse(GlobalManager.GetInst().GetConstValue("EXP_UP_VALUE"));

                    if (cRoomData.m_iRelationJobId == pCharOwn.m_pData.m_iJobId)
                    {
                        plusValue += cRoomData.m_iPlusExp;
                    }

                    pCharOwn.m_iPlusExp = (gap / int.Parse(GlobalManager.GetInst().GetConstValue("EXP_UP_BY_SECOND"))) * plusValue;
                }
            }
        }
    }

    /// <summary>
    /// Remaining time is the production time for the current create count minus the time since the
    /// last creation. Below zero, the button shows Create with the summed output of unlocked type-2
    /// floors. Otherwise it shows the remaining time, for example 3600 − 3000 = 600 seconds. At
    /// exactly zero the timer view is still shown. Without a production room it shows the
    /// CREATE_ROOM_NOT_EXIST text.
    /// </summary>
    public void CreateTimeCheck()
    {
        if (RoomManager.GetInst().isCreateRoomCheck())
        {
            int createGoldTimeDay = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) - (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime);

            if (createGoldTimeDay < 0)
            {
                m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(false);
                m_pCreateBtn.transform.Find("Create").gameObject.SetActive(true);

                int productGold = 0;

                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
                {
                    RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId);

                    if (roomData.m_iType == 2 && !RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
                    {
                        productGold += RoomManager.GetInst().GetProductionAmount(RoomManager.GetInst().m_lRoomFloorData[i]);
                    }
                }

                m_pCreateBtn.transform.Find("Create/Gold").GetComponent<UILabel>().text = productGold.ToString();
            }
            else
            {
                m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(true);
                m_pCreateBtn.transform.Find("Create").gameObject.SetActive(false);
                m_pCreateBtn.transform.Find("RemainTime/Label").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(createGoldTimeDay);
            }
        }
        else
        {
            m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(true);
            m_pCreateBtn.transform.Find("Create").gameObject.SetActive(false);
            m_pCreateBtn.transform.Find("RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CREATE_ROOM_NOT_EXIST");
        }
    }

    /// <summary>
    /// Uses the same readiness test as CreateTimeCheck before asking the server to produce. The
    /// very first production (count 0) also arms the review prompt shown after the coins land.
    /// </summary>
    public void CreateGold()
    {
        if (RoomManager.GetInst().isCreateRoomCheck())
        {
            int createGoldTimeDay = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) - (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime);

            if (createGoldTimeDay < 0)
            {
                if (PlayerManager.GetInst().m_iCreateGoldCount == 0)
                {
                    m_isReviewShow = true;
                }

                m_pLobbyWebRequest.CreateGold();
            }
        }
    }

    /// <summary>
    /// Locks touch input, queues every unlocked type-2 room from the highest floor down, and starts
    /// the per-room animation chain that unlocks input when the queue empties.
    /// </summary>
    public void ShelterCreateGoldRoomCheck()
    {
        m_isControllLock = true;
        m_lCreateRoomList.Clear();

        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 2 && !RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
            {
                m_lCreateRoomList.Add(GetRoomById(RoomManager.GetInst().m_lRoomFloorData[i].m_iId));
            }
        }

        m_lCreateRoomList.Sort(delegate (LobbyScene_Room A, LobbyScene_Room B)
        {
            return B.m_pFloorData.m_iNowFloor.CompareTo(A.m_pFloorData.m_iNowFloor);
        });

        ShelterCreateGold();
    }

    /// <summary>
    /// Animates the head room: the camera moves to its Y in 0.25 s, its working citizens in
    /// SlotEntry jump, and coins burst from its screen position. A "+ amount" text fades and rises
    /// for 2 s, then is destroyed. After a further 0.2 s the head is removed and the method
    /// recurses. An empty queue releases the input lock.
    /// </summary>
    public void ShelterCreateGold()
    {
        if (m_lCreateRoomList.Count != 0)
        {
            Sequence seq = DOTween.Sequence();

            seq.Append(Camera.main.transform.DOLocalMoveY(m_lCreateRoomList[0].transform.localPosition.y, 0.25f))
                .AppendCallback(delegate
                {
                    foreach (KeyValuePair<int, CharacterManager.CharacterOwn> sTemp in m_lCreateRoomList[0].m_pFloorData.m_dWorkSlotList)
                    {
                        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
                        {
                            if (sTemp.Value.m_iId == m_lCharacterUnitList[i].m_pCharacterOwn.m_iId)
                            {
                                if (m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
                                {
                                    m_lCharacterUnitList[i].StartShotAnimation(0, "jump");
                                }
                            }
                        }
                    }

                    // The room's world position goes through the main camera's viewport into the
                    // NGUI camera's world space, so the coins start over the room on screen.
                    Vector3 pos = Camera.main.WorldToViewportPoint(m_lCreateRoomList[0].transform.position);
                    pos = UICamera.mainCamera.ViewportToWorldPoint(pos);
                    // The coin count comes from RoomManager based on the room's production amount,
                    // and the burst radius is 100.
                    int cnt = RoomManager.GetInst().GetGoldIconCnt(RoomManager.GetInst().GetProductionAmount(m_lCreateRoomList[0].m_pFloorData));
                    CreateGoldEffect(cnt, pos, 100);

                    GameObject goldCount = Instantiate(m_pGoldCount, m_lCreateRoomList[0].transform);
                    goldCount.GetComponent<TextMesh>().text = "+ " + RoomManager.GetInst().GetProductionAmount(m_lCreateRoomList[0].m_pFloorData);
                    goldCount.transform.localPosition = new Vector3(0, 0, -5);
                    goldCount.transform.localScale = new Vector3(5, 5, 5);


                    Sequence seq2 = DOTween.Sequence();
                    float alpha = 1f;

                    seq2.Append(DOTween.To(() => alpha, x =>
                    {
                        alpha = x;
                        Color color = goldCount.GetComponent<TextMesh>().color;
                        color.a = alpha;
                        goldCount.GetComponent<TextMesh>().color = color;
                    }, 0, 2).SetEase(Ease.OutQuad));
                    seq2.Join(goldCount.transform.DOLocalMoveY(1, 2).SetEase(Ease.OutQuad));

                    seq2.OnComplete(delegate
                    {
                        Destroy(goldCount);
                    });
                });

            seq.AppendInterval(0.2f);

            seq.AppendCallback(delegate
            {
                seq.Kill();
                m_lCreateRoomList.RemoveAt(0);
                ShelterCreateGold();
            });

            seq.Play();
        }
        else
        {
            m_isControllLock = false;
        }
    }

    /// <summary>
    /// Bursts random-event coins from the selected character's unit, with a smaller radius of 50.
    /// Nothing happens if that character has no unit.
    /// </summary>
    public void RandomCreateGold()
    {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_pSelectCharacter.m_iId == m_lCharacterUnitList[i].m_pCharacterOwn.m_iId)
            {
                Vector3 pos = Camera.main.WorldToViewportPoint(m_lCharacterUnitList[i].transform.position);
                pos = UICamera.mainCamera.ViewportToWorldPoint(pos);

                int cnt = RoomManager.GetInst().GetGoldIconCnt(CharacterManager.GetInst().m_iRandomEventGold);
                CreateGoldEffect(cnt, pos, 50);

                break;
            }
        }
    }

    /// <summary>
    /// Sets the in-flight count to iconCnt and launches that many coins under the feedback panel.
    /// Each coin jumps outward by 0.5–1 × power in a random direction within 0.15–0.3 s, pauses
    /// 0.1–0.3 s, then flies to the "GoldIcon" object in 0.7 s and is destroyed. The coin that
    /// brings the count to zero shows the armed review prompt and refreshes the labels. With
    /// iconCnt 0, no coin launches, so this never refreshes the labels.
    /// </summary>
    public void CreateGoldEffect(int iconCnt, Vector2 destiniPos, int power)
    {
        SoundManager.Instance.PlayShot("uw_snd_coin");

        m_iCreateGoldIconCnt = iconCnt;

        for (int i = 0; i < iconCnt; i++)
        {
            GameObject goldIcon = Instantiate(m_pGoldIcon, m_pFeedBackPanel.transform);
            goldIcon.transform.localScale = Vector3.one;
            goldIcon.transform.position = destiniPos;
            goldIcon.GetComponent<UISprite>().depth = 20;

            Vector3 dir = Random.Range(0.5f, 1) * SubUtill.GetRandomMoveDir();

            Sequence pSeq = DOTween.Sequence();

            pSeq.Append(goldIcon.transform.DOLocalMove(goldIcon.transform.localPosition + dir * power, Random.Range(0.15f, 0.3f)).SetEase(Ease.OutQuad));
            pSeq.AppendInterval(Random.Range(0.1f, 0.3f));
            pSeq.Append(goldIcon.transform.DOMove(GameObject.Find("GoldIcon").transform.position, 0.7f).SetEase(Ease.InQuad));
            pSeq.AppendCallback(delegate
            {
                m_iCreateGoldIconCnt--;

                if (m_iCreateGoldIconCnt == 0)
                {
                    if (m_isReviewShow)
                    {
                        m_isReviewShow = false;
                        OpenOkCancelPanel(LanguageManager.GetInst().GetText("REVIEW_ENJOY"), UI_OkCancel.State.Enjoy, true);
                    }

                    SetGoodsUI();
                }

                Destroy(goldIcon);
                pSeq.Kill();
            }
            );

            pSeq.Play();
        }
    }

    /// <summary>
    /// Scatters iCreateCount coins from kStartPos. Each uses a random angle between fStartAngle and
    /// fEndAngle, measured clockwise from up, and a random distance between fStartDis and fEndDis,
    /// then flies to the gold icon. Positions are divided by the UI Root's x scale before being
    /// used as local positions. The labels refresh once, on a separate 1.2-second timer rather than
    /// when each coin lands.
    /// </summary>
    public void GettingGoldEffect(Vector3 kStartPos, float fStartAngle, float fEndAngle, float fStartDis, float fEndDis, int iCreateCount = 10)
    {
        SoundManager.Instance.PlayShot("uw_snd_coin");

        Transform goldTrans = GameObject.Find("GoldIcon").transform;
        float uiScale = GameObject.Find("UI Root").transform.localScale.x;

        kStartPos /= uiScale;

        for (int i = 0; i < iCreateCount; ++i)
        {
            Vector3 kPosDir = Vector3.up;
            kPosDir = Quaternion.AngleAxis(Random.Range(fStartAngle, fEndAngle), -Vector3.forward) * kPosDir;

            float fLen = Random.Range(fStartDis, fEndDis);


            GameObject pGolds = Instantiate(m_pGoldIcon);
            pGolds.transform.parent = m_pFeedBackPanel.transform;
            pGolds.transform.localScale = Vector3.one;
            pGolds.transform.localPosition = kStartPos;
            pGolds.GetComponent<UISprite>().depth = 20;

            Sequence pSeq = DOTween.Sequence();

            pSeq.Append(pGolds.transform.DOLocalMove(kStartPos + kPosDir * fLen, Random.Range(0.15f, 0.3f)).SetEase(Ease.OutQuad));
            pSeq.AppendInterval(Random.Range(0.1f, 0.3f));
            pSeq.Append(pGolds.transform.DOLocalMove(goldTrans.position / uiScale, 0.7f).SetEase(Ease.InQuad));
            pSeq.AppendCallback(delegate
            {
                Destroy(pGolds);
                pSeq.Kill();
            });
            pSeq.Play();
        }

        Sequence pSeq2 = DOTween.Sequence();
        pSeq2.AppendInterval(1.2f);
        pSeq2.AppendCallback(delegate
        {
            SetGoodsUI();
            pSeq2.Kill();
        });
        pSeq2.Play();
    }

    /// <summary>
    /// Only the first touch's Began, Moved and Ended phases reach the scroll handlers, and only
    /// while controls are unlocked. Other phases are ignored. The handlers read
    /// Input.mousePosition. Inertial scrolling continues even while controls are locked.
    /// </summary>
    void InputUpdateAndoird()
    {
        if (Input.touchCount > 0)
        {
            if (!m_isControllLock)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    TouchScrollBegan();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    TouchScrollMoved();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    TouchScrollEnded();
                }
            }
        }

        if (m_isScrollTranslating)
        {
            TouchScrollTranslating();
        }
    }

    /// <summary>
    /// Mouse-driven version of InputUpdateAndoird, using the same scroll handlers.
    /// </summary>
    void InputUpdateTemp()
    {
        if (!m_isControllLock)
        {
            if (Input.GetMouseButtonDown(0))
            {
                TouchScrollBegan();
            }
            else if (Input.GetMouseButton(0))
            {
                TouchScrollMoved();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                TouchScrollEnded();
            }
        }

        if (m_isScrollTranslating)
        {
            TouchScrollTranslating();
        }
    }

    /// <summary>
    /// A touch that starts over NGUI does not arm scrolling, but it still stops any fling and
    /// records the start position and time.
    /// </summary>
    private void TouchScrollBegan()
    {
        if (!m_isRoomScrollLock)
        {
            if (!UICamera.isOverUI)
            {
                m_isScroll = true;
            }

            m_isScrollTranslating = false;

            m_vOldPos = Camera.main.transform.position;

            m_fInputDownTime = Time.time;
            m_vInputDownPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        }
    }

    /// <summary>
    /// The camera Y follows the finger at 10 world units per full screen height, in the opposite
    /// direction, measured from the touch-down position and clamped to the limits. For example, a
    /// finger moving up 0.1 of the screen moves the camera down 1 unit. X and Z are kept.
    /// </summary>
    private void TouchScrollMoved()
    {
        if (!m_isRoomScrollLock)
        {
            if (m_isScroll)
            {
                m_fInputMoveTime = Time.time;

                m_vInputMovePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

                m_vInputMovePos.x = Camera.main.transform.position.x;
                m_vInputMovePos.y = Mathf.Clamp(m_vOldPos.y + (-(m_vInputMovePos.y - m_vInputDownPos.y) * 10), m_fScrollBottomY, m_fScrollTopY);
                m_vInputMovePos.z = Camera.main.transform.position.z;

                Camera.main.transform.position = m_vInputMovePos;
            }
        }
    }

    /// <summary>
    /// A release within 0.05 viewport units of the press is a tap. A zero-length 2D raycast at that
    /// world point picks a Room, Character or AdBox by tag. A longer release starts a fling.
    /// </summary>
    private void TouchScrollEnded()
    {
        if (!m_isRoomScrollLock)
        {
            if (m_isScroll)
            {
                m_fInputUpTime = Time.time;
                m_vInputUpPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

                if (Vector2.Distance(m_vInputDownPos, m_vInputUpPos) < 0.05f)
                {
                    RaycastHit2D rayHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0);

                    if (rayHit.collider != null)
                    {
                        if (rayHit.collider.CompareTag("Room"))
                        {
                            SelectRoom(rayHit.collider.GetComponent<LobbyScene_Room>());
                        }
                        else if (rayHit.collider.CompareTag("Character"))
                        {
                            SelectCharacter(rayHit.collider.GetComponent<LobbyScene_CharacterUnit>());
                        }
                        else if (rayHit.collider.CompareTag("AdBox"))
                        {
                            SelectAdBox();
                        }
                    }
                }
                else
                {
                    m_isScrollTranslating = true;

                    // Fling speed is the vertical viewport distance over the press duration, times
                    // 0.2. For example, 0.3 over 0.25 s gives 0.24 units per frame, which decays
                    // below 0.01 after about 62 frames.
                    float mDelta = (m_vInputUpPos.y - m_vInputDownPos.y) / (m_fInputUpTime - m_fInputDownTime) * 0.2f;
                    m_vScrollDelta = new Vector3(0, mDelta, 0);
                }

                m_isScroll = false;
            }
        }
    }

    /// <summary>
    /// Applied once per frame, not scaled by frame time. The step shrinks by 5% each frame, and the
    /// fling stops at either limit with the camera snapped onto it.
    /// </summary>
    private void TouchScrollTranslating()
    {
        if (!m_isRoomScrollLock)
        {
            Camera.main.transform.position -= m_vScrollDelta;

            m_vScrollDelta *= 0.95f;

            if (m_vScrollDelta.magnitude < 0.01f)
            {
                m_isScrollTranslating = false;
            }

            if (Camera.main.transform.position.y <= m_fScrollBottomY)
            {
                m_isScrollTranslating = false;
                Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, m_fScrollBottomY, Camera.main.transform.position.z);
            }

            if (Camera.main.transform.position.y >= m_fScrollTopY)
            {
                m_isScrollTranslating = false;
                Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, m_fScrollTopY, Camera.main.transform.position.z);
            }
        }
    }

    /// <summary>
    /// Gives the selected character's unit a free-walk target at a random X within ±2.8 on some
    /// floor. When its planned floor is its current floor, it stays there, except for about a 4%
    /// chance of a random floor when no elevator waiter is on that floor, or always when it sits in
    /// a gate (type 4) room slot. A planned floor that is a gate room also sends it to a random
    /// floor. Normal, SlotMove and SlotEntry units otherwise stay on the current floor, and others
    /// keep their planned floor.
    /// </summary>
    public void CitizenSlotExitMove()
    {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
            {
                float randomX = Random.Range(-2.8f, 2.8f);
                LobbyScene_Room nextRoom;

                RoomManager.RoomFloorData cRoomData = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor).m_pFloorData;

                if (m_lCharacterUnitList[i].GetNextPos().m_iFloor == m_lCharacterUnitList[i].m_iNowFloor)
                {
                    bool isRandomMove = false;

                    // Random.Range with ints excludes the upper bound, so rolls are 1–99 and 1–4
                    // pass: 4 in 99.
                    if (Random.Range(1, 100) < 5)
                    {
                        bool isContain = false;

                        for (int j = 0; j < m_pLobbyElevator.m_lElevatorWaitCitizenList.Count; j++)
                        {
                            if (m_pLobbyElevator.m_lElevatorWaitCitizenList[j].m_iNowFloor == m_lCharacterUnitList[i].m_iNowFloor)
                            {
                                isContain = true;
                                break;
                            }
                        }

                        if (!isContain)
                        {
                            isRandomMove = true;
                        }
                    }

                    if (m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry
                        && RoomManager.GetInst().GetRoomData(cRoomData.m_iShelterRoomId).m_iType == 4)
                    {
                        isRandomMove = true;
                    }

                    if (isRandomMove)
                    {
                        nextRoom = GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
                    }
                    else
                    {
                        nextRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor);
                    }
                }
                else if (RoomManager.GetInst().GetRoomData(GetRoomByNowFloor(m_lCharacterUnitList[i].GetNextPos().m_iFloor).m_pFloorData.m_iShelterRoomId).m_iType == 4)
                {
                    nextRoom = GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
                }
                else if (m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.Normal
                    || m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotMove
                    || m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
                {
                    nextRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor);
                }
                else
                {
                    nextRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].GetNextPos().m_iFloor);
                }

                LobbyScene_CharacterUnit.NextPos beforePos = new LobbyScene_CharacterUnit.NextPos();
                beforePos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
                beforePos.m_iFloor = nextRoom.m_pFloorData.m_iNowFloor;
                beforePos.m_vPos = new Vector2(randomX, GetRoomByNowFloor(beforePos.m_iFloor).GetWalkYPos());
                m_lCharacterUnitList[i].SetNextPos(beforePos);
                break;
            }
        }
    }

    /// <summary>
    /// Sends the selected character to the selected slot, using the slot position from the room's
    /// slot data. Gate rooms use the gate entry type. If no slot number matches, the unit keeps its
    /// current target.
    /// </summary>
    public void CitizenSlotEntryMove()
    {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
            {
                LobbyScene_CharacterUnit.NextPos beforePos = new LobbyScene_CharacterUnit.NextPos();


                if (RoomManager.GetInst().GetRoomData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iType == 4)
                {
                    beforePos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.GateSlotEntry; // 게이트
                }
                else
                {
                    beforePos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.NormalSlotEntry; // 게이트 X
                }

                beforePos.m_iFloor = m_pSelectRoom.m_pFloorData.m_iNowFloor;

                for (int j = 0; j < RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId).Count; j++)
                {
                    if (RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_iSlot == m_pSelectSlot.m_iSlot)
                    {
                        float x = RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_aPosition[0];
                        float y = RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_aPosition[1];

                        beforePos.m_vPos = new Vector2(x, y);
                        m_lCharacterUnitList[i].SetNextPos(beforePos);
                        break;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Destroys the selected character's unit at once and drops it from the list.
    /// </summary>
    public void MutationSlotDelete()
    {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
            {
                DestroyImmediate(m_lCharacterUnitList[i].gameObject);
                m_lCharacterUnitList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// First, every explore-wait entry of type 2 walks to the gate floor's elevator door and is
    /// marked type 1. Each one is offset 0.634 left per wait-list index, so a door at X 1.0 puts
    /// index 2 at -0.268. Then each unit whose id is in srls has its status icons hidden, leaves
    /// the shelter with a sad face, and is removed from the unit list.
    /// </summary>
    public void CitizenExitShelterMove(List<int> srls)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType == 2)
            {
                for (int j = 0; j < m_lCharacterUnitList.Count; j++)
                {
                    if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == PlayerManager.GetInst().m_lExploreWaitList[i].m_iId)
                    {
                        LobbyScene_CharacterUnit.NextPos nextPos = new LobbyScene_CharacterUnit.NextPos();
                        int floor = 0;

                        for (int k = 0; k < RoomManager.GetInst().m_lRoomFloorData.Count; k++)
                        {
                            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[k].m_iShelterRoomId);

                            if (roomData.m_iType == 4)
                            {
                                floor = RoomManager.GetInst().m_lRoomFloorData[k].m_iNowFloor;
                                break;
                            }
                        }

                        float nextX = GetRoomByNowFloor(floor).m_pElevatorDoorAnim.transform.localPosition.x - (i * 0.634f);

                        float y = GetRoomByNowFloor(floor).GetWalkYPos();

                        nextPos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.ExploreReturn;
                        nextPos.m_vPos = new Vector2(nextX, y);
                        nextPos.m_iFloor = floor;
                        m_lCharacterUnitList[j].SetNextPos(nextPos);

                        break;
                    }
                }

                // The wait type moves to 1 even when no unit was found for that character.
                PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType = 1;
            }
        }

        for (int i = 0; i < srls.Count; i++)
        {
            for (int j = 0; j < m_lCharacterUnitList.Count; j++)
            {
                if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == srls[i])
                {
                    m_lCharacterUnitList[j].m_pHpLackIcon.SetActive(false);
                    m_lCharacterUnitList[j].m_pCureCompleteIcon.SetActive(false);
                    m_lCharacterUnitList[j].m_pDesireIcon.SetActive(false);
                    m_lCharacterUnitList[j].m_pRandomEventIcon.SetActive(false);

                    m_lCharacterUnitList[j].OutShelter();

                    CharacterManager.GetInst().SetFaceCostume(m_lCharacterUnitList[j].m_pSkeletonAnim, m_lCharacterUnitList[j].m_pCharacterOwn.m_pData, "sad");

                    m_lCharacterUnitList.RemoveAt(j);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Queues type-2 explore waiters at the gate door as CitizenExitShelterMove does. Then it
    /// returns the selected character to free walking on the first type-1 floor, sets its wait type
    /// to 0 and decrements the waiting count.
    /// </summary>
    public void ExploreReturnMove()
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType == 2)
            {
                for (int j = 0; j < m_lCharacterUnitList.Count; j++)
                {
                    if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == PlayerManager.GetInst().m_lExploreWaitList[i].m_iId)
                    {
                        LobbyScene_CharacterUnit.NextPos nextPos = new LobbyScene_CharacterUnit.NextPos();
                        int floor = 0;

                        for (int k = 0; k < RoomManager.GetInst().m_lRoomFloorData.Count; k++)
                        {
                            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[k].m_iShelterRoomId);

                            if (roomData.m_iType == 4)
                            {
                                floor = RoomManager.GetInst().m_lRoomFloorData[k].m_iNowFloor;
                                break;
                            }
                        }

                        float nextX = GetRoomByNowFloor(floor).m_pElevatorDoorAnim.transform.localPosition.x - (i * 0.634f);

                        float y = GetRoomByNowFloor(floor).GetWalkYPos();

                        nextPos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.ExploreReturn;
                        nextPos.m_vPos = new Vector2(nextX, y);
                        nextPos.m_iFloor = floor;
                        m_lCharacterUnitList[j].SetNextPos(nextPos);
                        break;
                    }
                }

                PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType = 1;
            }
        }

        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
            if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
            {
                m_pSelectCharacter.m_iExploreWaitType = 0;

                LobbyScene_CharacterUnit.NextPos nextPos = new LobbyScene_CharacterUnit.NextPos();
                int floor = 0;

                for (int j = 0; j < RoomManager.GetInst().m_lRoomFloorData.Count; j++)
                {
                    RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[j].m_iShelterRoomId);

                    if (roomData.m_iType == 1)
                    {
                        floor = RoomManager.GetInst().m_lRoomFloorData[j].m_iNowFloor;
                        break;
                    }
                }

                float nextX = Random.Range(-2.8f, 2.8f);
                float y = GetRoomByNowFloor(floor).GetWalkYPos();

                nextPos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
                nextPos.m_vPos = new Vector2(nextX, y);
                nextPos.m_iFloor = floor;
                m_lCharacterUnitList[i].SetNextPos(nextPos);

                m_iExploreWaitCharacterCnt--;

                break;
            }
        }
    }

    /// <summary>
    /// An empty storage does nothing. A count that changed since the last fetch reloads from the
    /// server. An unchanged count opens the panel with what is already loaded.
    /// </summary>
    public void GetStorage()
    {
        if (StorageManager.GetInst().m_iNowStorageCount != 0)
        {
            if (StorageManager.GetInst().m_iOldStorageCount != StorageManager.GetInst().m_iNowStorageCount)
            {
                m_pLobbyWebRequest.StorageGet();
            }
            else
            {
                OpenStorageListPanel();
            }
        }
    }

    /// <summary>
    /// Ignored while the citizen list is open in PvP mode, so the all-show view does not replace a
    /// PvP selection.
    /// </summary>
    public void CitizenAllShowBtn()
    {
        if (m_pCitizenListPanel.activeSelf && m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().GetPanelState() == LobbyScene_CitizenListPanel.PanelState.PvP)
        {
            return;
        }
        else
        {
            OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.AllShow, true);
        }
    }

    /// <summary>
    /// Clears the NewRecipe preference, rebuilds the table with one row per unlocked recipe, shows
    /// the RECIPE_EMPTY text when there are none, and scrolls back to the top.
    /// </summary>
    public void OpenItemRecipeList(bool isProduct)
    {
        OpenPanelAnimation(m_pItemRecipeListPanel);

        m_pItemRecipeListPanel.SetActive(true);

        PlayerPrefs.SetInt("NewRecipe", 0);

        for (int i = 0, iMax = m_pItemRecipeListTable.transform.childCount; i < iMax; i++)
        {
            Transform trans = m_pItemRecipeListTable.transform.GetChild(0);
            DestroyImmediate(trans.gameObject);
        }

        int cnt = 0;

        for (int i = 0; i < ItemManager.GetInst().m_lItemRecipeDataList.Count; i++)
        {
            if (!ItemManager.GetInst().m_lItemRecipeDataList[i].m_isLock)
            {
                cnt++;

                GameObject go = NGUITools.AddChild(m_pItemRecipeListTable.gameObject, m_pItemRecipeListContent);
                go.GetComponent<LobbyScene_ItemRecipeListContent>().Init(ItemManager.GetInst().m_lItemRecipeDataList[i], isProduct);
            }
        }

        if (cnt == 0)
        {
            m_pItemRecipeListPanel.transform.Find("Empty").gameObject.SetActive(true);
            m_pItemRecipeListPanel.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RECIPE_EMPTY");
        }
        else
        {
            m_pItemRecipeListPanel.transform.Find("Empty").gameObject.SetActive(false);
        }

        m_pItemRecipeListTable.GetComponent<UITable>().Reposition();
        m_pItemRecipeListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Hides the inventory without its close flow, then rebuilds the decompose list from
    /// InventoryManager. The Empty label is updated only on a first open, so later refreshes keep
    /// its previous state. Scrolling resets to the top only when isTopUp is set.
    /// </summary>
    public void OpenDecomposeItemList(bool isFirst, bool isTopUp)
    {
        m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().CloseOnlyPanel();

        OpenPanelAnimation(m_pDecomposeItemListPanel);
        m_pDecomposeItemListPanel.SetActive(true);

        for (int i = 0, iMax = m_pDecomposeItemListTable.transform.childCount; i < iMax; i++)
        {
            Transform trans = m_pDecomposeItemListTable.transform.GetChild(0);
            DestroyImmediate(trans.gameObject);
        }

        if (isFirst)
        {
            if (InventoryManager.GetInst().m_lDecomposeItemList.Count != 0)
            {
                m_pDecomposeItemListPanel.transform.Find("Empty").gameObject.SetActive(false);
            }
            else
            {
                m_pDecomposeItemListPanel.transform.Find("Empty").gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < InventoryManager.GetInst().m_lDecomposeItemList.Count; i++)
        {
            GameObject go = NGUITools.AddChild(m_pDecomposeItemListTable.gameObject, m_pItemListContent);
            go.GetComponent<LobbyScene_ItemListContent>().Init(InventoryManager.GetInst().m_lDecomposeItemList[i], LobbyScene_ItemListContent.State.Decompose, 0);
        }

        m_pDecomposeItemListTable.GetComponent<UITable>().Reposition();

        if (isTopUp)
            m_pDecomposeItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Returns to the inventory as a non-first open, keeping the inventory's current panel state.
    /// </summary>
    public void CloseDecomposeItemListPanel()
    {
        m_pBlackBG.SetActive(false);
        m_pDecomposeItemListPanel.SetActive(false);
        OpenItemListPanel(false, LobbyScene_InventoryPanel.Type.Normal, m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().m_ePanelState);
    }

    /// <summary>
    /// Shows the black backdrop. Only a panel that is not yet active is moved to Y -750 and slid to
    /// -50 over 0.2 s, so reopening an active panel does not replay the slide. Activating the panel
    /// is left to the caller.
    /// </summary>
    public void OpenPanelAnimation(GameObject pPanel)
    {
        m_pBlackBG.SetActive(true);

        if (!pPanel.activeSelf)
        {
            pPanel.transform.localPosition = new Vector3(0, -750, 0);
            pPanel.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
        }
    }

    public void GoldPlus()
    {
        OpenMarketPanel();
        SoundManager.Instance.PlayShot("uw_button");
    }

    /// <summary>
    /// Both currency buttons open the same market panel.
    /// </summary>
    public void RubyPlus()
    {
        OpenMarketPanel();
        SoundManager.Instance.PlayShot("uw_button");
    }

    /// <summary>
    /// Handles a room tap only in the player's own lobby. A locked room responds only when it is
    /// the next floor to unlock. In the tutorial that is allowed only at step 3100, after which the
    /// tutorial advances. Unlocked rooms open the room panel by type: 1 Live, 2 Create, 3 Cure, 4
    /// Gate, 5 Product. Type 6 opens nothing. The tutorial allows only Cure, and only at step 3400.
    /// The tapped room is stored even when nothing opens.
    /// </summary>
    private void SelectRoom(LobbyScene_Room room)
    {
        if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
        {
            return;
        }

        SoundManager.Instance.PlayShot("uw_button");
        m_pSelectRoom = room;

        if (room.m_pFloorData.m_isLock)
        {
            if (room.m_pFloorData.m_iNowFloor == RoomManager.GetInst().GetLastOpenFloor() + 1)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    if (TutorialManager.Instance.GetNowStep() != 3100)
                    {
                        return;
                    }
                }

                OpenUnLockRoomPanel();

                if (TutorialManager.Instance.isEnable)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
        }
        else
        {
            if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 1)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    return;
                }

                OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
            }
            else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 2)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    return;
                }

                OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
            }
            else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 3)
            {
                if (TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() != 3400)
                {
                    return;
                }

                OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);

                if (TutorialManager.Instance.isEnable)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 4)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    return;
                }

                OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
            }
            else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 5)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    return;
                }

                OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
            }
            else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 6)
            {
                if (TutorialManager.Instance.isEnable)
                {
                    return;
                }
            }
        }
    }

    private void SelectAdBox()
    {
        OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox);
    }

    /// <summary>
    /// Ignored during the tutorial, for characters not owned by the player, and outside the
    /// player's view. Gate-room units that are entering a slot or waiting for the elevator gate
    /// also cannot be selected.
    /// </summary>
    private void SelectCharacter(LobbyScene_CharacterUnit character)
    {
        if (TutorialManager.Instance.isEnable)
        {
            return;
        }

        if (!PlayerManager.GetInst().m_lCharacterList.Contains(character.m_pCharacterOwn))
        {
            return;
        }

        if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
        {
            return;
        }

        LobbyScene_CharacterUnit cUnit = GetCharacterUnitByCharOwn(character.m_pCharacterOwn);

        if (RoomManager.GetInst().GetRoomData(GetRoomByNowFloor(cUnit.m_iNowFloor).m_pFloorData.m_iShelterRoomId).m_iType == 4)
        {
            if (cUnit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry || cUnit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.ElevatorGateWait)
            {
                return;
            }
        }

        SoundManager.Instance.PlayShot("uw_snd_char");

        m_pSelectCharacter = character.m_pCharacterOwn;

        // Grade-1 characters respond only in a type-3 room. Unfinished curing requests the cure. A
        // finished cure converts them, but only while fewer outside-waiting citizens than
        // MAX_OUTSIDE_CHARACTER_CNT exist; otherwise a full-list warning appears.
        if (m_pSelectCharacter.m_pData.m_iGrade == 1)
        {
            if (RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId) != null)
            {
                RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId).m_iShelterRoomId);

                if (roomData.m_iType == 3)
                {
                    if (!CharacterManager.GetInst().GetIsCureComplete(m_pSelectCharacter))
                    {
                        if (CharacterManager.GetInst().GetIsCure(m_pSelectCharacter))
                        {
                            m_pLobbyWebRequest.CureMutation(false, true);
                        }
                    }
                    else
                    {
                        int waitList = 0;

                        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
                        {
                            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                            {
                                waitList++;
                            }
                        }

                        if (waitList < int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
                        {
                            m_pLobbyWebRequest.ChangeMutation(true);
                        }
                        else
                        {
                            m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL"), LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL_WARNING"), "lobby_1_caution_5", UI_ImgOkCanel.State.LackCitizenList);
                        }
                    }
                }
            }
        }
        else
        {
            // Other grades: an explore waiter opens the return list. A fully healed citizen in a
            // type-1 room leaves its slot. A type-2 worker triggers its random event, or levels up
            // once enough experience has built, unless it is already at max level. Every other
            // case opens the citizen info panel.
            if (PlayerManager.GetInst().m_lExploreWaitList.Contains(character.m_pCharacterOwn))
            {
                OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.DirectSelect);
            }
            else
            {
                if (RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId) != null)
                {
                    RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId).m_iShelterRoomId);

                    if (roomData.m_iType == 1)
                    {
                        if (CharacterManager.GetInst().GetNowHp(character.m_pCharacterOwn) >= CharacterManager.GetInst().GetMaxHp(character.m_pCharacterOwn))
                        {
                            m_pSelectRoom = GetRoomById(RoomManager.GetInst().GetIsCharacterFloorData(character.m_pCharacterOwn.m_iId).m_iId);
                            m_pLobbyWebRequest.RoomSlotExit(true, false);
                        }
                        else
                        {
                            OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
                        }
                    }
                    else if (roomData.m_iType == 2)
                    {
                        if (character.m_isRandomEvent)
                        {
                            m_pLobbyWebRequest.RandomEvent(character.m_pCharacterOwn.m_iId);
                        }
                        else
                        {
                            if (CharacterManager.GetInst().GetNowExp(character.m_pCharacterOwn) >= CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(character.m_pCharacterOwn.GetExp())).m_iNextExp)
                            {
                                if (CharacterManager.GetInst().IsMaxLevel(character.m_pCharacterOwn.GetExp()))
                                {
                                    OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
                                }
                                else
                                {
                                    m_pLobbyWebRequest.UpdateExp(character.m_pCharacterOwn.m_iId);
                                }
                            }
                            else
                            {
                                OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
                            }
                        }
                    }
                    else
                    {
                        OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
                    }
                }
                else
                {
                    OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
                }
            }
        }
    }

    /// <summary>
    /// Closing the recipe list returns to the room panel in Product mode.
    /// </summary>
    public void CloseItemRecipeListPanel()
    {
        m_pBlackBG.SetActive(false);
        m_pItemRecipeListPanel.SetActive(false);
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
    }

    /// <summary>
    /// Scans the built rooms for the given floor number. Returns null when that floor has no room
    /// object.
    /// </summary>
    public LobbyScene_Room GetRoomByNowFloor(int floor)
    {
        for (int i = 0; i < m_pRooms.transform.childCount; i++)
        {
            if (m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iNowFloor == floor)
            {
                return m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>();
            }
        }

        return null;
    }

    /// <summary>
    /// Scans the built rooms for the given floor data id. Returns null when absent.
    /// </summary>
    public LobbyScene_Room GetRoomById(int id)
    {
        for (int i = 0; i < m_pRooms.transform.childCount; i++)
        {
            if (m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iId == id)
            {
                return m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>();
            }
        }

        return null;
    }

    /// <summary>
    /// The feedback panel is activated before each popup so the popup can show.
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
    /// If the tutorial was already cleared, it is skipped locally. Otherwise the server is first
    /// told it is cleared.
    /// </summary>
    public void TutorialSkip()
    {
        if (PlayerManager.GetInst().m_isClearTutorial)
        {
            TutorialManager.Instance.SkipTutorial();
        }
        else
        {
            m_pLobbyWebRequest.ClearTutorial(true, true);
        }
    }

    /// <summary>
    /// Refreshes the gate state of the first type-4 floor only.
    /// </summary>
    public void UpdateGateRoom()
    {
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 4)
            {
                GetRoomByNowFloor(RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor).UpdateGateState();
                break;
            }
        }
    }

    /// <summary>
    /// The platform achievement UI opens only for a signed-in social user.
    /// </summary>
    public void ShowAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Pairs a transform with its looping scale sequence, so TransFormFocusOff can kill the right
    /// tween.
    /// </summary>
    public class FocusObj
    {
        public Sequence m_pSeq;
        public Transform m_pTrans;
    }

    /// <summary>
    /// Pairs a target transform with the cursor object placed under it, so GuideFocusOff can
    /// destroy the right cursor.
    /// </summary>
    public class GuideFocus
    {
        public Transform m_pTrans;
        public GameObject m_pCursorObj;
    }
}
