using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Net.Json;

/// <summary>
/// Lobby component that owns the PvP panels and the battle loop; the lobby controller reaches
/// shared panels, web requests and rooms for it through m_pLobbyScene.
/// </summary>
public class LobbyScene_PvPControl : MonoBehaviour {

    /// <summary>
    /// Lobby controller that supplies the black background, basic panel, loading and OK panels, web
    /// requests, the character unit prefab and room lookup by floor.
    /// </summary>
    public LobbyScene_Controller m_pLobbyScene;
    public GameObject m_pPvPPanel;
    public GameObject m_pPvPTargetPanel;
    public GameObject m_pPvPResultPanel;
    /// <summary>
    /// Its child 0 receives the attacker name and child 1 the defender name in BattleCreation, so
    /// the child order in the prefab matters.
    /// </summary>
    public GameObject m_pPvPInfo;
    /// <summary>
    /// Prefab added once per stolen-item entry on the result panel; it must carry a
    /// PlayScene_ItemContent component.
    /// </summary>
    public GameObject m_pResultItemRes;
    /// <summary>
    /// Scrollable list of every rank reward bracket, built by OpenPvPRewardListPanel and hidden
    /// whenever the PvP panel opens.
    /// </summary>
    public GameObject m_pPvPRewardListPanel;
    /// <summary>
    /// Row prefab for the reward list; it needs a "Rank" label and a "Grid" child that holds the
    /// reward icons.
    /// </summary>
    public GameObject m_pPvPRewardListContent;
    public GameObject m_pPvPRewardPanel;
    /// <summary>
    /// Reward icon prefab with LobbyScene_PvPRewardContent, shared by the reward panel, the PvP
    /// panel's now and next grids and the reward list rows.
    /// </summary>
    public GameObject m_pPvPRewardContent;

    /// <summary>
    /// Accumulates fixed delta time for the air damage tick, which fires at most once per second of
    /// simulated time.
    /// </summary>
    private float m_fBattleTimer = 0f;
    /// <summary>
    /// Set when the gate is destroyed or the battle ends; it stops defender attack timers and air
    /// damage. Only ever set to true in this class.
    /// </summary>
    private bool m_bGameOver = false;
    /// <summary>
    /// Throttles Update so the PvP panel's countdown labels are rewritten roughly once a second
    /// instead of every frame.
    /// </summary>
    private float m_fSecondTimer = 0f;
    /// <summary>
    /// Live striker units of the current battle, in the same order as the battle unit list;
    /// ApplyDmg removes units as they die, and FindEnemyTarget indexes into it.
    /// </summary>
    private List<LobbyScene_CharacterUnit> m_lBattleUnitList;

	void Start () {
        // BattleCreation adds to this list and BattleTimeCheck iterates it every fixed step, so it
        // has to exist before either runs.
        m_lBattleUnitList = new List<LobbyScene_CharacterUnit>();
	}
	
	void Update () {
        // Plain frame time, as this only drives label refresh and not the battle.
        m_fSecondTimer += Time.deltaTime;
        if (m_fSecondTimer >= 1f)
        {
            // Resets to zero instead of subtracting one, so the leftover fraction is dropped and
            // refreshes stay at least a second apart.
            m_fSecondTimer = 0f;

            if (m_pPvPPanel.activeSelf)
            {
                string strProtectText = LanguageManager.GetInst().GetText("PVP_PROTECT_NOTHING");
                // The shield countdown shows only while the protect time is still ahead of server
                // time; otherwise the "nothing" text stays.
                if (PlayerManager.GetInst().m_iProtectTime > SubUtill.GetServerTime())
                {
                    // Example: protect time 1000 and server time 940 give 60 seconds, which
                    // GetTimeBySecond formats for the label.
                    int iRemainTime = PlayerManager.GetInst().m_iProtectTime - SubUtill.GetServerTime();
                    strProtectText = SubUtill.GetTimeBySecond(iRemainTime);
                }
                m_pPvPPanel.transform.Find("RemainShieldTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_PROTECT_TIME") + " : " + strProtectText;


                // A negative value means the current season has ended.
                int iRemainRankTime = PvPManager.GetInst().m_iNowSeasonEndTs - SubUtill.GetServerTime();
                if (iRemainRankTime >= 0)
                {
                    m_pPvPPanel.transform.Find("RemainRankTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REMAIN_TIME") + " : " + SubUtill.GetTimeBySecond(iRemainRankTime);
                }
                else
                {
                    // Closing the panel also stops this branch from running again, because it only
                    // runs while the panel is active, so the rank request is sent once per
                    // opening.
                    ClosePvPPanel();
                    m_pLobbyScene.m_pLobbyWebRequest.GetPvPRank();
                }
            }
        }
	}

    private void FixedUpdate()
    {
        // The battle runs here so that it steps with Time.fixedDeltaTime, matching the
        // fixed-update tweens that BattleTimeCheck creates.
        BattleTimeCheck();
    }

    public void SearchingPvP()
    {
        int iCitizenCount = PlayerManager.GetInst().GetCitizenCount();
        // Matching cost is the base price constant times the citizen count, for example 50 × 12 =
        // 600 gold; OpenPvPTargetPanel and OpenPvPPanel show the same product on their search
        // buttons.
        int iGold = int.Parse(GlobalManager.GetInst().GetConstValue("PVP_MATCHING_BASE_PRICE")) * iCitizenCount;
        // Gold is only compared here and not deducted by this method.
        if (PlayerManager.GetInst().GetGold() < iGold)
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
            return;
        }

        m_pLobbyScene.OpenLoadingPanel(LanguageManager.GetInst().GetText("PVP_SEARCHING_USER"));
        // FoundPvPTargetUser sends the actual matching request after a one-second delay while the
        // loading panel is up.
        StartCoroutine(FoundPvPTargetUser());
    }

    /// <summary>
    /// Returns true if any of the PvP, target or result panels was open; the black background is
    /// hidden either way, and the reward panels are left as they are.
    /// </summary>
    public bool CloseAllPanel()
    {
        bool isCloseSomething = false;

        if(m_pPvPTargetPanel.activeSelf)
        {
            m_pPvPTargetPanel.SetActive(false);
            isCloseSomething = true;
        }

        if(m_pPvPPanel.activeSelf)
        {
            m_pPvPPanel.SetActive(false);
            isCloseSomething = true;
        }

        if(m_pPvPResultPanel.activeSelf)
        {
            m_pPvPResultPanel.SetActive(false);
            isCloseSomething = true;
        }

        m_pLobbyScene.m_pBlackBG.SetActive(false);

        return isCloseSomething;
    }

    private void ClosePvPResultPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPResultPanel.SetActive(false);
    }

    /// <summary>
    /// Fills the post-battle panel from PvPManager: the title and two body lines depend on the
    /// view, and one item row is built per stolen-item entry. The dictionary is cleared at the end,
    /// after its count has already been shown in Body2, so a later opening starts from an empty
    /// set.
    /// </summary>
    private void OpenPvPResultPanel()
    {
        // True only in attacker view; it selects the reward wording, while every other view gets
        // the stolen wording.
        bool isActt = (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView);
        m_pLobbyScene.OpenPanelAnimation(m_pPvPResultPanel);
        m_pPvPResultPanel.SetActive(true);

        if(isActt)
        {
            m_pPvPResultPanel.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_WIN_REWARD");
        }
        else
        {
            m_pPvPResultPanel.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_LOSE_STOLEN");
        }

        if (isActt)
        {
            // Both views show the same gold value and item count; only the text keys differ.
            m_pPvPResultPanel.transform.Find("Body").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_GOLD_REWARD", PvPManager.GetInst().m_isRewardGold.ToString());
            m_pPvPResultPanel.transform.Find("Body2").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_ITEM_REWARD", PvPManager.GetInst().m_dStolenItemDic.Count.ToString());
        }
        else
        {
            m_pPvPResultPanel.transform.Find("Body").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_GOLD_STOLEN", PvPManager.GetInst().m_isRewardGold.ToString());
            m_pPvPResultPanel.transform.Find("Body2").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_ITEM_STOLEN", PvPManager.GetInst().m_dStolenItemDic.Count.ToString());
        }

        // 아이템 보상 테이블 초기화
        int iTableChildCount = m_pPvPResultPanel.transform.Find("Scroll View").Find("Table").transform.childCount;
        // The child count is read before the loop and child 0 is always removed, because
        // DestroyImmediate detaches each child at once and the next one moves into index 0.
        for (int i = 0; i < iTableChildCount; ++i)
        {
            Transform tTrans = m_pPvPResultPanel.transform.Find("Scroll View").Find("Table").transform.GetChild(0);
            DestroyImmediate(tTrans.gameObject);
        }

        // 아이템 보상 테이블 추가
        foreach (KeyValuePair<int, int> pkvp in PvPManager.GetInst().m_dStolenItemDic)
        {
            // Each dictionary entry becomes one row, with its key and value passed to InitContent.
            GameObject pContent = NGUITools.AddChild(m_pPvPResultPanel.transform.Find("Scroll View").Find("Table").gameObject, m_pResultItemRes);
            pContent.GetComponent<PlayScene_ItemContent>().InitContent(pkvp.Key, pkvp.Value);
            pContent.transform.localScale = new Vector3(0.95f, 1f, 1f);
        }
        // Reposition lays the new rows out, and SetDragAmount(0, 0) scrolls the view back to its
        // start.
        m_pPvPResultPanel.transform.Find("Scroll View").Find("Table").GetComponent<UITable>().Reposition();
        m_pPvPResultPanel.transform.Find("Scroll View").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);

        // 아이템 보상 리스트 초기화
        PvPManager.GetInst().m_dStolenItemDic.Clear();
    }

    public void OkPvPResultBtn()
    {
        // Returns to the player's own lobby with their own rooms, characters and gate HP and no
        // battle units.
        SceneTransManager.GetInst().GoToLobbyScene(
            SceneTransManager.ViewPoint.ePlayerView, 
            RoomManager.GetInst().m_lRoomFloorData, 
            PlayerManager.GetInst().m_lCharacterList,
            null,
            PlayerManager.GetInst().m_iGateHP);
    }

    private void OpenPvPTargetPanel()
    {
        m_pLobbyScene.OpenPanelAnimation(m_pPvPTargetPanel);
        m_pPvPTargetPanel.SetActive(true);

        // Expected to be non-null here; PvPMatchingComplete only opens this panel in the branch
        // where the matched data exists.
        PvPManager.PvPUserData oUserData = PvPManager.GetInst().m_pMachedData;

        m_pPvPTargetPanel.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MY_SHELTER_NICKNAME", oUserData.m_strName);
        m_pPvPTargetPanel.transform.Find("BattlePoint").GetComponent<UILabel>().text = oUserData.m_iBP.ToString();

        // Gate level picks the thumbnail: 16 and up uses 3, 6 to 15 uses 2, and 1 to 5 uses 1; for
        // example, level 10 gives thumbnail 2. A level below 1 leaves whatever sprite was set
        // before.
        if(oUserData.m_iGateLevel >= 16)
        {
            m_pPvPTargetPanel.transform.Find("GateImg").GetComponent<UISprite>().spriteName = "pvp_lv_thumbnail_3";
        }
        else if (oUserData.m_iGateLevel >= 6)
        {
            m_pPvPTargetPanel.transform.Find("GateImg").GetComponent<UISprite>().spriteName = "pvp_lv_thumbnail_2";
        }
        else if (oUserData.m_iGateLevel >= 1)
        {
            m_pPvPTargetPanel.transform.Find("GateImg").GetComponent<UISprite>().spriteName = "pvp_lv_thumbnail_1";
        }

        m_pPvPTargetPanel.transform.Find("GateLevel").GetComponent<UILabel>().text = "Lv." + oUserData.m_iGateLevel.ToString();
        m_pPvPTargetPanel.transform.Find("DefenseCitizenCount").GetComponent<UILabel>().text = oUserData.m_iGateCitizenCount.ToString();

        m_pPvPTargetPanel.transform.Find("GateCitizenCount/Value").GetComponent<UILabel>().text = ": " + oUserData.m_iCitizenCount.ToString();
        m_pPvPTargetPanel.transform.Find("GateGold/Value").GetComponent<UILabel>().text = ": " + oUserData.m_iGold.ToString();
        m_pPvPTargetPanel.transform.Find("GateRoomCount/Value").GetComponent<UILabel>().text = ": " + oUserData.m_iRoomCount.ToString();

        int iCitizenCount = PlayerManager.GetInst().GetCitizenCount();
        int iNeedGold = int.Parse(GlobalManager.GetInst().GetConstValue("PVP_MATCHING_BASE_PRICE"));

        // Same cost formula as SearchingPvP: base price times the player's citizen count.
        m_pPvPTargetPanel.transform.Find("SearchBtn").Find("Gold").GetComponent<UILabel>().text = (iCitizenCount * iNeedGold).ToString();
    }

    public void ClosePvPTargetPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPTargetPanel.SetActive(false);
    }

    private IEnumerator FoundPvPTargetUser()
    {
        yield return new WaitForSeconds(1f);
        // Clearing the matched data before the request lets PvPMatchingComplete treat a still-null
        // value as "no opponent found".
        PvPManager.GetInst().m_pMachedData = null;
        m_pLobbyScene.m_pLobbyWebRequest.PvPMatching();
    }

    public void OpenCitizenPvPList()
    {
        // After selection, PvPGoToTarget reads m_pLobbyScene.m_pSelectCharacterList.
        m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.PvP, true);
    }

    public void PvPGoToTarget()
    {
        // 파견 시민이 없을 시,
        if (m_pLobbyScene.m_pSelectCharacterList.Count == 0)
        {
            // At least one citizen must be chosen before the battle start request is sent.
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("PVP_BATTLE_NOT_SELECT_CHAR"), UI_Ok.State.Normal);
            return;
        }

        m_pLobbyScene.CloseCitizenListPanel();
        // PvPAttackComplete later builds the battle unit list from the same selection list.
        m_pLobbyScene.m_pLobbyWebRequest.PvPBattleStart();
    }

    public void PvPTargetAttack()
    {
        ClosePvPTargetPanel();
        OpenCitizenPvPList();
    }

    /// <summary>
    /// Clears the battle flag on every unit in the scene's battle list. In attacker view it also
    /// puts each unit on the explore wait list with wait type 2, and then it empties the list; it
    /// runs from the end-of-battle sequence.
    /// </summary>
    public void InitializeBattleUnit()
    {
        List<CharacterManager.CharacterOwn> oBattleUnitList = SceneTransManager.GetInst().GetBattleUnitList();
        foreach (CharacterManager.CharacterOwn pOwn in oBattleUnitList)
        {
            pOwn.m_isBattleEnb = false;
            if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView)
            {
                pOwn.m_iExploreWaitType = 2;
                PlayerManager.GetInst().m_lExploreWaitList.Add(pOwn);
            }
        }
        oBattleUnitList.Clear();
    }

    /// <summary>
    /// Prepares a battle view: outside player view it hides the lobby's top and bottom menus and
    /// shows both names, then it instantiates one character unit per battle entry.
    /// m_lBattleUnitList must be empty or already consistent, since units are only appended.
    /// </summary>
    public void BattleCreation()
    {
        // Basic Panel Clear
        if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
        {
            // Attacker and defender views both hide goods, citizen count, touch and settings
            // buttons and the bottom menus, so only the battle is on screen.
            Transform tTransform = m_pLobbyScene.m_pBasicPanel;
            tTransform.Find("TopMenu/Goods").gameObject.SetActive(false);
            tTransform.Find("TopMenu/CitizenCount").gameObject.SetActive(false);
            tTransform.Find("TopMenu/CitizenTouchAbleBtn").gameObject.SetActive(false);
            tTransform.Find("TopMenu/SettingBtn").gameObject.SetActive(false);

            tTransform.Find("BelowMenus").gameObject.SetActive(false);

            // The names stay empty if the view is neither attacker nor defender.
            string strAttackerName = string.Empty;
            string strDefenderName = string.Empty;

            // 공격자
            if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView)
            {
                // As attacker, the local player attacks the matched user.
                strAttackerName = PlayerManager.GetInst().GetNickName();
                strDefenderName = PvPManager.GetInst().m_pMachedData.m_strName;
            }
            // 수비자
            else if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eDefenderView)
            {
                // As defender, the striker's name comes from the replay data set in
                // PvPReplayByPostMsg.
                strAttackerName = PvPManager.GetInst().m_strStrikerName;
                strDefenderName = PlayerManager.GetInst().GetNickName();
            }

            // Attacker Name, Defender Name 을 PvPInfo 에 넣기
            {
                m_pPvPInfo.SetActive(true);

                m_pPvPInfo.transform.GetChild(0).GetComponent<UILabel>().text = strAttackerName;
                m_pPvPInfo.transform.GetChild(1).GetComponent<UILabel>().text = strDefenderName;

            }
        }

        List<CharacterManager.CharacterOwn> oBattleUnitList = SceneTransManager.GetInst().GetBattleUnitList();
        // With no battle list nothing is spawned, though the menus above have already been hidden.
        if (oBattleUnitList == null)
        {
            return;
        }

        for (int i = 0; i < oBattleUnitList.Count; ++i)
        {
            CharacterManager.CharacterOwn oCharacterOwn = oBattleUnitList[i];

            // Units are appended in battle list order, which is the order FindEnemyTarget's slot
            // arithmetic maps onto.
            GameObject pUnit = GameObject.Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
            pUnit.GetComponent<LobbyScene_CharacterUnit>().Init(oCharacterOwn, m_pLobbyScene);
            pUnit.GetComponent<LobbyScene_CharacterUnit>().SetStartState();

            m_lBattleUnitList.Add(pUnit.GetComponent<LobbyScene_CharacterUnit>());
        }
    }

    /// <summary>
    /// Maps a gate work slot to a striker: with one unit it is always that unit; with two it is
    /// index slot/3, so slots 1 and 2 hit unit 0 and slot 3 hits unit 1; with more it is index
    /// slot-1, so slot 3 hits unit 2; with none it returns null.
    /// </summary>
    public LobbyScene_CharacterUnit FindEnemyTarget(int iGateSlot)
    {
        if (m_lBattleUnitList.Count == 1)
        {
            return m_lBattleUnitList[0];
        }
        else if (m_lBattleUnitList.Count == 2)
        {
            return m_lBattleUnitList[iGateSlot/3];
        }
        else if (m_lBattleUnitList.Count > 2)
        {
            return m_lBattleUnitList[iGateSlot-1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Plays the gate shot sound and then, on the first floor whose room type is 4, plays
    /// "fire_&lt;slot&gt;" on that room's elevator door skeleton, using the slot as the animation
    /// track so that shots from different slots can overlap.
    /// </summary>
    private void FireFromGate(int iSlot)
    {
        SoundManager.Instance.PlayShot("weapon-sound3");

        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
        {
            RoomManager.RoomsData sRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId);
            if (sRoomData.m_iType == 4)
            {
                m_pLobbyScene.GetRoomByNowFloor(RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor).GetComponent<LobbyScene_Room>().m_pElevatorDoorAnim.state.SetAnimation(iSlot, "fire_" + (iSlot), false);
                break;
            }
        }
    }

    /// <summary>
    /// Damage goes to RP first while any RP is left, and only then to HP; a hit larger than the
    /// remaining RP does not spill into HP (RP 3 hit by 5 becomes 0 with HP unchanged). Returns
    /// true when the unit dies and has been removed from m_lBattleUnitList.
    /// </summary>
    private bool ApplyDmg(LobbyScene_CharacterUnit pTarget, int iDmg)
    {
        if (pTarget.m_pCharacterOwn.m_iRp > 0)
        {
            pTarget.m_pCharacterOwn.m_iRp -= iDmg;
            pTarget.m_pCharacterOwn.m_iRp = Mathf.Max(pTarget.m_pCharacterOwn.m_iRp, 0);
        }
        else
        {
            pTarget.m_pCharacterOwn.m_iHp -= iDmg;
            pTarget.m_pCharacterOwn.m_iHp = Mathf.Max(pTarget.m_pCharacterOwn.m_iHp, 0);
        }

        pTarget.RefreshHPBar();

        // The data object is given back 1 HP when its unit dies, so the character survives with 1
        // HP while its battle unit is destroyed.
        if (pTarget.m_pCharacterOwn.m_iHp == 0)
        {
            pTarget.m_pCharacterOwn.m_iHp = 1;

            // Stops movement tweens on the transform and on the unit itself before the death
            // animation, so the corpse does not keep walking.
            pTarget.transform.DOKill();
            pTarget.DOKill();
            pTarget.m_pSkeletonAnim.state.SetAnimation(0, "dead", false);
            SoundManager.Instance.StopAudioSource(pTarget.m_pAudioSources);

            // Destruction is delayed three seconds so that "dead" can play, but the unit leaves
            // the list at once and can no longer be targeted; callers looping over the list must
            // step their index back.
            Destroy(pTarget.gameObject, 3f);
            m_lBattleUnitList.Remove(pTarget);

            return true;
        }

        return false;
    }

    /// <summary>
    /// One fixed step of the battle, in three parts: strikers in the go-to-target step hit the
    /// gate, the gate's slotted defenders shoot strikers, and once per second every striker takes
    /// air damage and the end condition is checked.
    /// </summary>
    private void BattleTimeCheck()
    {
        float fDeltaTime = Time.fixedDeltaTime;

        // Nothing is simulated while the lobby shows the player's own shelter.
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            return;
        }

        // Finds the floor of the type 4 room, whose room component owns the gate HP bar and
        // elevator door; it stays 0 if no such room exists.
        int iNowFloor = 0;
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
        {
            RoomManager.RoomsData sRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId);
            if (sRoomData.m_iType == 4)
            {
                iNowFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
                break;
            }
        }

        // Striker Check
        for (int i = 0; i < m_lBattleUnitList.Count; ++i)
        {
            // Each striker keeps its own timer, so units attack out of step with one another.
            LobbyScene_CharacterUnit pAUnit = m_lBattleUnitList[i];
            pAUnit.m_fBattleTimer += fDeltaTime;

            // Attack interval is 1 − dex × 0.05 seconds with a floor of 0.5, so dex 4 gives 0.8 s
            // and dex 10 or more gives 0.5 s.
            float fBaseRotation = 1f - pAUnit.m_pCharacterOwn.GetDex() * 0.05f;
            fBaseRotation = Mathf.Max(0.5f, fBaseRotation);

            if (pAUnit.m_fBattleTimer >= fBaseRotation)
            {
                // Subtracting the interval instead of zeroing keeps the extra time, so the average
                // rate holds across fixed steps.
                pAUnit.m_fBattleTimer -= fBaseRotation;

                // Char Attack Unit
                if (pAUnit.m_iBattleStep == (int)(LobbyScene_CharacterUnit.BattleStep.eGOTO_TARGET))
                {
                    // Only units in the go-to-target step deal gate damage, and only while the
                    // gate still has HP.
                    if (SceneTransManager.GetInst().GetGateHp() > 0)
                    {
                        int iDmg = pAUnit.m_pCharacterOwn.GetAttackDmg();
                        // The returned flag marks the hit that destroyed the gate.
                        bool isGateDestoryed = SceneTransManager.GetInst().OffsetGateHp(-iDmg);

                        
                        m_pLobbyScene.GetRoomByNowFloor(iNowFloor).GetComponent<LobbyScene_Room>().UpdateGateHpBar();

                        if (isGateDestoryed)
                        {
                            // Game over freezes defender timers and air damage from here on.
                            m_bGameOver = true;

                            LobbyScene_Room pRoom = m_pLobbyScene.GetRoomByNowFloor(iNowFloor).GetComponent<LobbyScene_Room>();

                            // Every striker stops, is set to the end step and has its tweens and
                            // audio cut before walking to the broken door.
                            for (int j = 0; j < m_lBattleUnitList.Count; ++j)
                            {
                                LobbyScene_CharacterUnit pStriker = m_lBattleUnitList[j];

                                pStriker.m_iBattleStep = (int)(LobbyScene_CharacterUnit.BattleStep.eEND);
                                pStriker.transform.DOKill();
                                pStriker.DOKill();

                                SoundManager.Instance.StopAudioSource(pStriker.m_pAudioSources);

                                // Door 깨짐
                                pRoom.m_pElevatorDoorAnim.state.SetAnimation(0, "broken", false);
                                // The door animations are set again for each striker in the loop,
                                // with the same result each time: "broken" on track 0 and "open"
                                // on track 1.
                                pRoom.m_pElevatorDoorAnim.state.SetAnimation(1, "open", false);

                                float fDoorY = pRoom.m_pElevatorDoorAnim.transform.localPosition.y;
                                // Strikers walk to a point 0.4 units below the door's local y.
                                float fDoorBottomY = fDoorY - 0.4f;

                                pStriker.m_pSkeletonAnim.AnimationName = "idle";
                                // The sequence runs on fixed update to stay in step with the
                                // battle, and its id is the striker it moves.
                                Sequence pSeq = DOTween.Sequence().SetUpdate(UpdateType.Fixed);
                                pSeq.id = pStriker;

                                float fX = pRoom.m_pElevatorDoorAnim.transform.localPosition.x;
                                // After a two-second pause the striker switches to walking and
                                // moves to the door's x; the duration is distance / speed, so 3
                                // units at speed 1.5 take 2 s.
                                pSeq.AppendInterval(2.0f);
                                pSeq.AppendCallback(() =>
                                {
                                    pStriker.m_pSkeletonAnim.AnimationName = "walk";
                                });
                                pSeq.Append(pStriker.transform.DOLocalMoveX(fX, Mathf.Abs(fX - pStriker.transform.localPosition.x) / pStriker.m_fMoveXBaseSpeed).SetUpdate(UpdateType.Fixed)
                                    .SetEase(Ease.Linear));
                                // The drop to the door bottom runs together with a move to z -1.9
                                // over the same duration, which is based on the y distance.
                                pSeq.Append(pStriker.transform.DOLocalMoveY(fDoorBottomY, Mathf.Abs(fDoorBottomY - pStriker.transform.localPosition.y) / pStriker.m_fMoveYBaseSpeed).SetUpdate(UpdateType.Fixed)
                                    .SetEase(Ease.Linear));
                                pSeq.Join(pStriker.transform.DOLocalMoveZ(-1.9f, Mathf.Abs(fDoorBottomY - pStriker.transform.localPosition.y) / pStriker.m_fMoveYBaseSpeed).SetUpdate(UpdateType.Fixed)
                                    .SetEase(Ease.Linear));
                            }
                        }
                    }
                }
            }
        }

        // Defenders are the filled work slots of floor 1 in PvPManager's room data; each slot key
        // is used as the target index and the fire track.
        foreach (KeyValuePair<int, CharacterManager.CharacterOwn> kvp in RoomManager.GetInst().GetRoomFloorData(PvPManager.GetInst().m_lRoomFloorData, 1).m_dWorkSlotList)
        {
            if (kvp.Value != null)
            {
                CharacterManager.CharacterOwn pCharacter = kvp.Value;
                
                if (!m_bGameOver)
                {
                    // Defender timers stop advancing once the game is over.
                    pCharacter.m_fBattleTimer += fDeltaTime;
                }
                // Same interval rule as the strikers: 1 − dex × 0.05 seconds, with a minimum of
                // 0.5.
                float fBaseRotation = 1f - pCharacter.GetDex() * 0.05f;
                fBaseRotation = Mathf.Max(0.5f, fBaseRotation);

                if (pCharacter.m_fBattleTimer >= fBaseRotation)
                {
                    pCharacter.m_fBattleTimer -= fBaseRotation;

                    int iDmg = pCharacter.GetAttackDmg();

                    // Gate shots deal one third of attack damage with integer division and at
                    // least 1, so attack 7 gives 2 and attack 2 gives 1.
                    iDmg = Mathf.Max(1, iDmg / 3);

                    LobbyScene_CharacterUnit pTarget = FindEnemyTarget(kvp.Key);

                    if (pTarget != null)
                    {
                        // The shot animation and sound play before the dodge roll, so dodged shots
                        // are still shown.
                        FireFromGate(kvp.Key);

                        // 회피치 계산
                        int iAvoidPercent = pTarget.m_pCharacterOwn.GetLuck() * 2;
                        // Dodge chance is luck × 2 percent, capped at 20; with luck 6 it is 12, so
                        // a roll of 12 or lower skips the damage. Rolls come from PvPManager's
                        // seeded generator.
                        iAvoidPercent = Mathf.Min(20, iAvoidPercent); // 최대 20%
                        if (PvPManager.GetInst().RandomRange(1, 100) <= iAvoidPercent) // 회피!
                        {
                            continue;
                        }

                        // The death flag is not needed here; a removed unit simply shifts
                        // FindEnemyTarget's indexing on the next shot.
                        ApplyDmg(pTarget, iDmg);
                    }
                }
            }
        }

        // Air Breath DMG
        {
            // The timer is reset to zero instead of reduced, so air ticks are at least one second
            // apart.
            m_fBattleTimer += fDeltaTime;
            if (m_fBattleTimer >= 1f)
            {
                m_fBattleTimer = 0f;

                if (!m_bGameOver)
                {
                    // 캐릭터에게 데미지 주기
                    for (int i = 0; i < m_lBattleUnitList.Count; ++i)
                    {
                        // Every striker takes the configured air damage each second while the game
                        // is not over.
                        LobbyScene_CharacterUnit pAUnit = m_lBattleUnitList[i];

                        int iDmg = int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_PVP_AIR_DMG"));
                        // When a unit dies it is removed from the list, so i is stepped back to
                        // reach the unit that shifted into its place.
                        if (ApplyDmg(pAUnit, iDmg))
                        {
                            // 숫자 정렬
                            --i;
                        }
                    }
                }

                // 배틀 끝!
                if (m_lBattleUnitList.Count == 0 || SceneTransManager.GetInst().GetGateHp() == 0)
                {
                    // Runs each tick once no strikers remain or the gate is at 0; the BattleResult
                    // check below keeps the end handling from repeating once the banner is
                    // showing.
                    m_bGameOver = true;
                    if (!m_pLobbyScene.m_pBasicPanel.Find("BattleResult").gameObject.activeSelf)
                    {
                        // A win means the gate was destroyed; this is the attacker-side result,
                        // kept in PvPManager.m_isWin.
                        bool isWin = (SceneTransManager.GetInst().GetGateHp() == 0);
                        if (SceneTransManager.GetInst().GetGateHp() == 0)
                        {
                            // Setting gate HP back to 1 makes the gate-HP half of the end
                            // condition false on later ticks.
                            SceneTransManager.GetInst().SetGateHp(1);
                        }
                        
                        PvPManager.GetInst().m_isWin = isWin;

                        if(SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView)
                        {
                            // The attacker reports the result to the server through the lobby web
                            // request.
                            m_pLobbyScene.m_pLobbyWebRequest.PvPBattleEnd();

                            if(isWin)
                            {
                                SocialManager.GetInst().ReportProgress("Achievement_5", 100.0f, null);
                            }
                        }
                        else if(SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eDefenderView)
                        {
                            // The defender's own result is the opposite of the attacker's, so the
                            // value is negated before the banner is shown.
                            PvPBattleEndComplete(!isWin);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Shows last season's rank and battle points and rebuilds the reward grid for that rank; when
    /// the reward lookup returns null, only the "RewardEmpty" marker is shown.
    /// </summary>
    public void OpenPvPRewardPanel()
    {
        m_pLobbyScene.OpenPanelAnimation(m_pPvPRewardPanel);
        m_pPvPRewardPanel.SetActive(true);

        // 게이트 랭킹 보상 초기화
        m_pPvPRewardPanel.transform.Find("Rank").GetComponent<UILabel>().text = PvPManager.GetInst().m_pPrevSeasonRankData.m_iRank.ToString();
        m_pPvPRewardPanel.transform.Find("BattlePoint").GetComponent<UILabel>().text = PvPManager.GetInst().m_pPrevSeasonRankData.m_iBp.ToString();

        // Same clearing pattern as elsewhere: remove child 0 as many times as there were children.
        int iGrid = m_pPvPRewardPanel.transform.Find("RewardGrid").childCount;

        for (int i = 0; i < iGrid; ++i)
        {
            Transform tTrans = m_pPvPRewardPanel.transform.Find("RewardGrid").transform.GetChild(0);
            DestroyImmediate(tTrans.gameObject);
        }

        RewardManager.PvPRankRewardData pRankRewardData = RewardManager.GetInst().GetPvPRewardData(PvPManager.GetInst().m_pPrevSeasonRankData.m_iRank);
        if (pRankRewardData != null)
        {
            m_pPvPRewardPanel.transform.Find("RewardEmpty").gameObject.SetActive(false);

            // Each row of m_aRewards holds a type, a class type and a count in columns 0, 1 and 2;
            // GetLength(0) is the number of rows.
            for (int j = 0; j < pRankRewardData.m_aRewards.GetLength(0); ++j)
            {
                int iType = pRankRewardData.m_aRewards[j, 0];
                int iClassType = pRankRewardData.m_aRewards[j, 1];
                int iCnt = pRankRewardData.m_aRewards[j, 2];

                GameObject pContent = NGUITools.AddChild(m_pPvPRewardPanel.transform.Find("RewardGrid").gameObject, m_pPvPRewardContent);
                pContent.GetComponent<LobbyScene_PvPRewardContent>().Init(iType, iClassType, iCnt);
            }
        }
        else
        {
            m_pPvPRewardPanel.transform.Find("RewardEmpty").gameObject.SetActive(true);
        }
        m_pPvPRewardPanel.transform.Find("RewardGrid").GetComponent<UIGrid>().Reposition();
    }

    public void ClosePvPRewardPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPRewardPanel.SetActive(false);
    }

    /// <summary>
    /// Closes the reward panel and then opens the reward result panel when the previous rank has
    /// rewards, or the PvP menu when it does not.
    /// </summary>
    public void PvPRewardOkBtn()
    {
        ClosePvPRewardPanel();

        RewardManager.PvPRankRewardData pRankRewardData = RewardManager.GetInst().GetPvPRewardData(PvPManager.GetInst().m_pPrevSeasonRankData.m_iRank);
        if (pRankRewardData != null)
        {
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.PvPRankReward, LobbyScene_RewardResultPanel.BoxType.Default);
        }
        else
        {
            m_pLobbyScene.m_pLobbyPvP.OpenPvPPanel();
        }
    }

    public void OpenPvPPanel()
    {
        // The map id is only used to name the unlocking map in the warning.
        int iMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));
        if (!PlayerManager.GetInst().m_isPvPMatch)
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("PVP_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + (iMapId))), UI_Ok.State.Normal);
        }
        else
        {
            // Rebuilds the whole menu on each opening: countdowns, top five rows, the player's
            // rank card and the current and next reward brackets.
            m_pLobbyScene.OpenPanelAnimation(m_pPvPPanel);
            m_pPvPPanel.SetActive(true);
            
            // 보상 리스트 닫기
            ClosePvPRewardListPanel();

            // 보호막 시간 표기
            {
                string strProtectText = LanguageManager.GetInst().GetText("PVP_PROTECT_NOTHING");
                if (PlayerManager.GetInst().m_iProtectTime > SubUtill.GetServerTime())
                {
                    int iRemainTime = PlayerManager.GetInst().m_iProtectTime - SubUtill.GetServerTime();
                    strProtectText = SubUtill.GetTimeBySecond(iRemainTime);
                }
                m_pPvPPanel.transform.Find("RemainShieldTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_PROTECT_TIME") + " : " + strProtectText;
            }


            // Unlike Update, this label does not check for a negative remaining time.
            m_pPvPPanel.transform.Find("RemainRankTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REMAIN_TIME") + " : " + SubUtill.GetTimeBySecond(PvPManager.GetInst().m_iNowSeasonEndTs - SubUtill.GetServerTime());

            // 게이트 TOP5 랭킹 초기화
            {
                // The grid is hidden and shown again only if there are rank entries, so an empty
                // ranking shows nothing.
                m_pPvPPanel.transform.Find("Top5RankGrid").gameObject.SetActive(false);

                // isTableOdd alternates the stripe background for ranks beyond 3 and for empty
                // rows; ranks 1 to 3 use gold, silver and bronze and do not flip it.
                bool isTableOdd = true;
                int iIdx = 0;

                // 데이터가 있는 랭킹의 컨텐츠 내용만 초기화
                if (PvPManager.GetInst().m_lNowSeasonTop5RankList.Count != 0)
                {
                    m_pPvPPanel.transform.Find("Top5RankGrid").gameObject.SetActive(true);

                    // Each entry fills the grid child at the same index, so the grid needs at
                    // least as many children as there are entries.
                    for (int q = 0; q < PvPManager.GetInst().m_lNowSeasonTop5RankList.Count; ++q)
                    {
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Rank").gameObject.SetActive(true);
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Name").gameObject.SetActive(true);
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("BattlePoint").gameObject.SetActive(true);
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Nation").gameObject.SetActive(true);

                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Rank").GetComponent<UILabel>().text = PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iRank.ToString();
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Name").GetComponent<UILabel>().text = PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_strName;
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("BattlePoint").GetComponent<UILabel>().text = PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iBp.ToString();
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Nation").GetComponent<UISprite>().spriteName = PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iNationCode.ToString();

                        if (PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iRank == 1)
                        {
                            m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_gold";
                        }
                        else if (PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iRank == 2)
                        {
                            m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_silver";
                        }
                        else if (PvPManager.GetInst().m_lNowSeasonTop5RankList[q].m_iRank == 3)
                        {
                            m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_bronze";
                        }
                        else
                        {
                            if (isTableOdd)
                            {
                                m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_1";
                            }
                            else
                            {
                                m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_2";
                            }

                            isTableOdd = !isTableOdd;
                        }

                        // After the loop iIdx is the entry count, for example 3 for three entries,
                        // so blanking starts at row 3; with no entries it stays 0 and every row is
                        // blanked.
                        iIdx = q;
                    }
                    ++iIdx;
                }

                // Leftover rows have their fields hidden but keep the alternating stripe,
                // continuing from where the filled rows left off.
                for (int q = iIdx; q < m_pPvPPanel.transform.Find("Top5RankGrid").childCount; ++q)
                {
                    m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Rank").gameObject.SetActive(false);
                    m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Name").gameObject.SetActive(false);
                    m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("BattlePoint").gameObject.SetActive(false);
                    m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).Find("Nation").gameObject.SetActive(false);

                    if (isTableOdd)
                    {
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_1";
                    }
                    else
                    {
                        m_pPvPPanel.transform.Find("Top5RankGrid").GetChild(q).transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_2";
                    }

                    isTableOdd = !isTableOdd;
                }
            }

            // 나의 랭킹 초기화
            m_pPvPPanel.transform.Find("NowReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + LanguageManager.GetInst().GetText("NOTHING");
            // Both bracket labels start as "nothing" and are overwritten below when a bracket is
            // found.
            m_pPvPPanel.transform.Find("NextReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + LanguageManager.GetInst().GetText("NOTHING");

            {
                // The now and next reward grids are emptied with the index-0 removal pattern
                // before being refilled.
                int iGrid = m_pPvPPanel.transform.Find("NowReward/Grid").childCount;

                for (int i = 0; i < iGrid; ++i)
                {
                    Transform tTrans = m_pPvPPanel.transform.Find("NowReward/Grid").transform.GetChild(0);
                    DestroyImmediate(tTrans.gameObject);
                }
            }

            {
                int iGrid = m_pPvPPanel.transform.Find("NextReward/Grid").childCount;

                for (int i = 0; i < iGrid; ++i)
                {
                    Transform tTrans = m_pPvPPanel.transform.Find("NextReward/Grid").transform.GetChild(0);
                    DestroyImmediate(tTrans.gameObject);
                }
            }


            // The rank card and both reward brackets are filled only when the player has a rank
            // this season; otherwise they keep the "nothing" defaults and empty grids.
            m_pPvPPanel.transform.Find("MyRankInfo").gameObject.SetActive(false);

            if (PvPManager.GetInst().m_pNowSeasonMyRank != null)
            {
                m_pPvPPanel.transform.Find("MyRankInfo").gameObject.SetActive(true);
                m_pPvPPanel.transform.Find("MyRankInfo/Rank").GetComponent<UILabel>().text = PvPManager.GetInst().m_pNowSeasonMyRank.m_iRank.ToString();
                m_pPvPPanel.transform.Find("MyRankInfo/Name").GetComponent<UILabel>().text = PlayerManager.GetInst().GetNickName();
                m_pPvPPanel.transform.Find("MyRankInfo/BattlePoint").GetComponent<UILabel>().text = PvPManager.GetInst().m_pNowSeasonMyRank.m_iBp.ToString();
                m_pPvPPanel.transform.Find("MyRankInfo/BestBattlePoint").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("TOP_PVP_BATTLE_POINT") + " : " + PvPManager.GetInst().m_iMyBestBp;
                m_pPvPPanel.transform.Find("MyRankInfo/Nation").GetComponent<UISprite>().spriteName = PlayerManager.GetInst().m_iNationCode.ToString();

                // Win rate is wins / (wins + losses) × 100 truncated to an integer, for example 7
                // wins and 3 losses give 70; with no games it stays 0.
                float fMaxValue = PlayerManager.GetInst().m_iPvPLose + PlayerManager.GetInst().m_iPvPWin;
                int iWinRate = 0;

                if (fMaxValue != 0.0f)
                {
                    iWinRate = (int)((float)PlayerManager.GetInst().m_iPvPWin / fMaxValue * 100.0f);
                }

                m_pPvPPanel.transform.Find("MyRankInfo/TotalScore").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("TOTAL_PVP_SCORE") + " : " + PlayerManager.GetInst().m_iPvPWin + LanguageManager.GetInst().GetText("PVP_BATTLE_WIN") + " " + PlayerManager.GetInst().m_iPvPLose + LanguageManager.GetInst().GetText("PVP_BATTLE_LOSE") + " (" + LanguageManager.GetInst().GetText("PVP_BATTLE_WIN_RATE") + " : " + iWinRate + "%)";

                int fIdx = -1;
                int iPrevRank = 0;
                // The bracket math reads the reward table as sorted by ascending m_iRank, each
                // entry being a bracket's worst rank: with ranks 1, 3, 10 and a player rank of 5,
                // index 2 matches and the bracket starts at 3 + 1 = 4, shown as "4 ~ 10".
                for (int i = 0; i < RewardManager.GetInst().m_lPvPRankRewardDataList.Count; ++i)
                {
                    if (RewardManager.GetInst().m_lPvPRankRewardDataList[i].m_iRank >= PvPManager.GetInst().m_pNowSeasonMyRank.m_iRank)
                    {
                        fIdx = i;

                        // 이전 랭킹 숫자
                        if (i == 0)
                        {
                            iPrevRank = 1;
                        }
                        else
                        {
                            iPrevRank = RewardManager.GetInst().m_lPvPRankRewardDataList[i - 1].m_iRank + 1;
                        }
                        break;
                    }
                }

                int iNextIdx = -1;
                if (fIdx != -1)
                {
                    string strRank = string.Empty;
                    RewardManager.PvPRankRewardData pRankRewardData = RewardManager.GetInst().m_lPvPRankRewardDataList[fIdx];
                    // A bracket whose start equals its end shows one number, for example "1" for
                    // the first entry when its m_iRank is 1.
                    if(iPrevRank - pRankRewardData.m_iRank == 0)
                    {
                        strRank = iPrevRank.ToString();
                    }
                    else
                    {
                        strRank = iPrevRank + " ~ " + pRankRewardData.m_iRank.ToString();
                    }
                    m_pPvPPanel.transform.Find("NowReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + strRank;

                    for (int j = 0; j < pRankRewardData.m_aRewards.GetLength(0); ++j)
                    {
                        GameObject pContent = NGUITools.AddChild(m_pPvPPanel.transform.Find("NowReward/Grid").gameObject, m_pPvPRewardContent);
                        int iType = pRankRewardData.m_aRewards[j, 0];
                        int iClassType = pRankRewardData.m_aRewards[j, 1];
                        int iCnt = pRankRewardData.m_aRewards[j, 2];
                        pContent.GetComponent<LobbyScene_PvPRewardContent>().Init(iType, iClassType, iCnt);

                        pContent.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                    }

                    m_pPvPPanel.transform.Find("NowReward/Grid").GetComponent<UIGrid>().Reposition();

                    // 다음 보상리스트는 위보다 높아야 하므로
                    if (fIdx != 0)
                    {
                        // The next target bracket is the better one just before this index; at
                        // index 0 the player is already in the top bracket, so it stays −1 and
                        // shows "nothing".
                        iNextIdx = fIdx - 1;
                    }
                }
                else
                {
                    m_pPvPPanel.transform.Find("NowReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + LanguageManager.GetInst().GetText("NOTHING");
                    // A rank beyond every bracket makes the last (lowest) bracket the next goal.
                    iNextIdx = RewardManager.GetInst().m_lPvPRankRewardDataList.Count - 1;
                }

                if(iNextIdx != -1)
                {
                    int iTmpIdx = 0;
                    // 이전 랭킹 찾기
                    for (int i = 0; i < RewardManager.GetInst().m_lPvPRankRewardDataList.Count; ++i)
                    {
                        // Finds the starting rank of the next bracket the same way; despite its
                        // name, iTmpIdx holds a rank, so a next entry at index 1 with m_iRank 3
                        // after an entry with m_iRank 1 gives "2 ~ 3".
                        if (RewardManager.GetInst().m_lPvPRankRewardDataList[i].m_iRank >= RewardManager.GetInst().m_lPvPRankRewardDataList[iNextIdx].m_iRank)
                        {
                            // 이전 랭킹 숫자
                            if (i == 0)
                            {
                                iTmpIdx = 1;
                            }
                            else
                            {
                                iTmpIdx = RewardManager.GetInst().m_lPvPRankRewardDataList[i - 1].m_iRank + 1;
                            }
                            break;
                        }
                    }


                    string strRank = string.Empty;
                    RewardManager.PvPRankRewardData pRankRewardData = RewardManager.GetInst().m_lPvPRankRewardDataList[iNextIdx];
                    if (iTmpIdx - pRankRewardData.m_iRank == 0)
                    {
                        strRank = iTmpIdx.ToString();
                    }
                    else
                    {
                        strRank = iTmpIdx + " ~ " + pRankRewardData.m_iRank.ToString();
                    }
                    m_pPvPPanel.transform.Find("NextReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + strRank;

                    for (int j = 0; j < pRankRewardData.m_aRewards.GetLength(0); ++j)
                    {
                        GameObject pContent = NGUITools.AddChild(m_pPvPPanel.transform.Find("NextReward/Grid").gameObject, m_pPvPRewardContent);
                        int iType = pRankRewardData.m_aRewards[j, 0];
                        int iClassType = pRankRewardData.m_aRewards[j, 1];
                        int iCnt = pRankRewardData.m_aRewards[j, 2];
                        pContent.GetComponent<LobbyScene_PvPRewardContent>().Init(iType, iClassType, iCnt);

                        pContent.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                    }

                    m_pPvPPanel.transform.Find("NextReward/Grid").GetComponent<UIGrid>().Reposition();
                }
                else
                {
                    m_pPvPPanel.transform.Find("NextReward/Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + LanguageManager.GetInst().GetText("NOTHING");
                }
            }

            int iCitizenCount = PlayerManager.GetInst().GetCitizenCount();
            int iNeedGold = int.Parse(GlobalManager.GetInst().GetConstValue("PVP_MATCHING_BASE_PRICE"));

            // Search button shows base price × citizen count, matching the check in SearchingPvP.
            m_pPvPPanel.transform.Find("SearchBtn").Find("Gold").GetComponent<UILabel>().text = (iCitizenCount * iNeedGold).ToString();
        }
    }

    public void ClosePvPPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPPanel.SetActive(false);
    }

    /// <summary>
    /// Rebuilds one row per reward bracket; the row label uses the same start rule as OpenPvPPanel
    /// (1 for the first entry, otherwise the previous m_iRank + 1), and fIdx holds that starting
    /// rank.
    /// </summary>
    public void OpenPvPRewardListPanel()
    {
        m_pPvPRewardListPanel.SetActive(true);

        int iGrid = m_pPvPRewardListPanel.transform.Find("Scroll View/Grid").childCount;

        for (int i = 0; i < iGrid; ++i)
        {
            Transform tTrans = m_pPvPRewardListPanel.transform.Find("Scroll View/Grid").transform.GetChild(0);
            DestroyImmediate(tTrans.gameObject);
        }

        for (int i = 0; i < RewardManager.GetInst().m_lPvPRankRewardDataList.Count; ++i)
        {
            GameObject pContent = NGUITools.AddChild(m_pPvPRewardListPanel.transform.Find("Scroll View/Grid").gameObject, m_pPvPRewardListContent);
            RewardManager.PvPRankRewardData pRankRewardData = RewardManager.GetInst().m_lPvPRankRewardDataList[i];

            int fIdx = 0;

            // 이전 랭킹 숫자
            if (i == 0)
            {
                fIdx = 1;
            }
            else
            {
                fIdx = RewardManager.GetInst().m_lPvPRankRewardDataList[i - 1].m_iRank + 1;
            }

            if (fIdx - pRankRewardData.m_iRank == 0)
            {
                pContent.transform.Find("Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + (pRankRewardData.m_iRank).ToString();
            }
            else
            {
                pContent.transform.Find("Rank").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANK") + " : " + (fIdx) + " ~ " + (pRankRewardData.m_iRank).ToString();
            }

            for (int j = 0; j < pRankRewardData.m_aRewards.GetLength(0); ++j)
            {
                GameObject pContent2 = NGUITools.AddChild(pContent.transform.Find("Grid").gameObject, m_pPvPRewardContent);
                int iType = pRankRewardData.m_aRewards[j, 0];
                int iClassType = pRankRewardData.m_aRewards[j, 1];
                int iCnt = pRankRewardData.m_aRewards[j, 2];
                pContent2.GetComponent<LobbyScene_PvPRewardContent>().Init(iType, iClassType, iCnt);
            }

            pContent.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        }
        m_pPvPRewardListPanel.transform.Find("Scroll View/Grid").GetComponent<UIGrid>().Reposition();
    }

    public void ClosePvPRewardListPanel()
    {
        m_pPvPRewardListPanel.SetActive(false);
    }

    public void GuideBtn()
    {
        // The PvP menu closes before the guide list opens in its PvP state.
        ClosePvPPanel();
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.PvP);
    }

    /// <summary>
    /// Shows the win or lose banner from the local player's side, along with the battle point
    /// change, and after 3.5 seconds resets the battle units and clears the match. It then opens
    /// the result panel when the attacker side won, or otherwise returns to the player's lobby.
    /// </summary>
    public void PvPBattleEndComplete(bool isWin)
    {
        AnalyticsManager.GetInst().RetentionPvPStart(isWin);

        // The 50-win achievement is reported on every battle end once the win count reaches 50.
        if(PlayerManager.GetInst().m_iPvPWin >= 50)
        {
            SocialManager.GetInst().ReportProgress("Achievement_6", 100.0f, null);
        }

        m_pLobbyScene.m_pBasicPanel.Find("BattleResult").gameObject.SetActive(true);

        if (isWin)
        {
            SoundManager.Instance.PlayShot("win");
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult").GetComponent<UISprite>().spriteName = "lobby_pvp_result_win";
        }
        else
        {
            SoundManager.Instance.PlayShot("lose");
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult").GetComponent<UISprite>().spriteName = "lobby_pvp_result_lose";
        }

        m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Label").gameObject.SetActive(false);
        m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").gameObject.SetActive(false);
        m_pLobbyScene.m_pBasicPanel.Find("BattleResult/BattlePoint").gameObject.SetActive(false);

        if (PvPManager.GetInst().m_isResultDeltaBP)
        {
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Label").gameObject.SetActive(true);
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").gameObject.SetActive(true);
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult/BattlePoint").gameObject.SetActive(true);
            // The label shows the size of the change and the arrow shows its direction: −12 shows
            // "12" with the down arrow, and a zero change uses the down or up arrow according to
            // the result.
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult/BattlePoint").GetComponent<UILabel>().text = Mathf.Abs(PvPManager.GetInst().m_iResultDeltaBP).ToString();

            if (PvPManager.GetInst().m_iResultDeltaBP < 0)
            {
                m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").GetComponent<UISprite>().spriteName = "lobby_pvp_arrorw_down";
            }
            else if (PvPManager.GetInst().m_iResultDeltaBP > 0)
            {
                m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").GetComponent<UISprite>().spriteName = "lobby_pvp_arrorw_up";
            }
            else
            {
                if (isWin)
                    m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").GetComponent<UISprite>().spriteName = "lobby_pvp_arrorw_up";
                else
                    m_pLobbyScene.m_pBasicPanel.Find("BattleResult/Sprite").GetComponent<UISprite>().spriteName = "lobby_pvp_arrorw_down";
            }
        }

        // The delay sequence uses DOTween's default update, not the fixed update of the battle
        // tweens.
        Sequence pSeq = DOTween.Sequence();
        pSeq.AppendInterval(3.5f);
        pSeq.AppendCallback(() =>
        {
            m_pLobbyScene.m_pBasicPanel.Find("BattleResult").gameObject.SetActive(false);
            InitializeBattleUnit();
            PvPManager.GetInst().m_pMachedData = null;

            // m_isWin is the attacker-side result, so in defender view a true value means the gate
            // fell; OpenPvPResultPanel then shows the stolen wording for that view.
            if (PvPManager.GetInst().m_isWin && SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView)
            {
                OpenPvPResultPanel();
            }
            else if (PvPManager.GetInst().m_isWin && SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eDefenderView)
            {
                OpenPvPResultPanel();
            }
            else
            {
                // When the gate held, both sides go straight back to the player's own lobby with
                // no result panel.
                SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
            }
        });
    }

    /// <summary>
    /// Rebuilds an attack on this player from received JSON: it seeds the generator, parses the
    /// attack, the strikers and the end data, then reloads the lobby in defender view with the
    /// strikers as battle units against PvPManager's room data.
    /// </summary>
    public void PvPReplayByPostMsg(JsonObjectCollection pData)
    {
        // Seeding from "randomSeed" means the dodge rolls in BattleTimeCheck draw from a generator
        // started from that value.
        PvPManager.GetInst().SetSeed(int.Parse((pData["randomSeed"].GetValue()).ToString()));

        PvPManager.GetInst().ParsePvPAttackData(pData);


        List<CharacterManager.CharacterOwn> oBattleUnitList = new List<CharacterManager.CharacterOwn>();
        List<CharacterManager.CharacterOwn> oCharacterList1 = new List<CharacterManager.CharacterOwn>();
        List<CharacterManager.CharacterOwn> oCharacterList2 = new List<CharacterManager.CharacterOwn>();
        List<RoomManager.RoomFloorData> oRoomFloorData = new List<RoomManager.RoomFloorData>();
        JsonObjectCollection jsonEnemy = (JsonObjectCollection)pData["enemy"];
        // Striker data is parsed into the four lists passed in; oBattleUnitList becomes the battle
        // unit list below.
        CharacterManager.GetInst().ParseCharacterData(
            (JsonArrayCollection)pData["striker"],
            oBattleUnitList,
            oCharacterList1,
            oCharacterList2,
            oRoomFloorData);


        PvPManager.GetInst().m_strStrikerName = pData["strikerName"].GetValue().ToString();

        PvPManager.GetInst().ParsePvPBattleEnd(pData, false);

        // Each unit is flagged for battle and given its position in the list as its battle index.
        for(int i = 0; i < oBattleUnitList.Count; ++i)
        {
            CharacterManager.CharacterOwn pUnit = oBattleUnitList[i];
            pUnit.m_isBattleEnb = true;
            pUnit.m_iBattleIndex = i;
        }

        PvPManager.GetInst().m_lBattleUnitList = oBattleUnitList;
        SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.eDefenderView, PvPManager.GetInst().m_lRoomFloorData, PvPManager.GetInst().m_lCharacterList, oBattleUnitList, PvPManager.GetInst().m_iGateHp);
    }

    /// <summary>
    /// Starts a local attack: it picks a fresh seed, turns the selected citizens into battle units,
    /// takes them out of their rooms, stores the list on PvPManager, calls SaveStrikers and reloads
    /// the lobby in attacker view against the matched shelter.
    /// </summary>
    public void PvPAttackComplete()
    {
        // Unity's integer Random.Range excludes the upper bound, so the seed falls between 100000
        // and 999998.
        PvPManager.GetInst().SetSeed(UnityEngine.Random.Range(100000, 999999));

        List<CharacterManager.CharacterOwn> oBattleUnitList = new List<CharacterManager.CharacterOwn>();
        for (int i = 0; i < m_pLobbyScene.m_pSelectCharacterList.Count; ++i)
        {
            CharacterManager.CharacterOwn pOwn = m_pLobbyScene.m_pSelectCharacterList[i];
            pOwn.m_isBattleEnb = true;
            pOwn.m_iBattleIndex = i;
            oBattleUnitList.Add(pOwn);

            // Each attacker is taken out of its room before the battle starts.
            RoomManager.GetInst().RemoveCitizenFromRoom(pOwn);
        }

        PvPManager.GetInst().m_lBattleUnitList = oBattleUnitList;

        // Runs after the unit list has been stored on PvPManager.
        PvPManager.GetInst().SaveStrikers();
        SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.eAttackerView, PvPManager.GetInst().m_lRoomFloorData, PvPManager.GetInst().m_lCharacterList, oBattleUnitList, PvPManager.GetInst().m_iGateHp);
    }

    /// <summary>
    /// Handles the matching reply: a null matched user means no opponent was found, so a notice is
    /// shown and the PvP menu is rebuilt. Otherwise goods are refreshed, the menu and loading panel
    /// close and the target preview opens.
    /// </summary>
    public void PvPMatchingComplete()
    {
        PvPManager.PvPUserData pTargetData = PvPManager.GetInst().m_pMachedData;

        // 매치 못 찾은 경우
        if(pTargetData == null)
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("PVP_NO_TARGET_USER"), UI_Ok.State.Normal);
            ClosePvPTargetPanel();
            OpenPvPPanel();
        }
        else
        {
            SoundManager.Instance.PlayShot("att-sound2-11");
            // The goods display is refreshed when a match succeeds.
            m_pLobbyScene.SetGoodsUI();
            ClosePvPPanel();
            m_pLobbyScene.CloseLoadingPanel();
            OpenPvPTargetPanel();
        }
    }


}
