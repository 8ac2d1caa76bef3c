/*
 * Drives the lobby's citizen detail card. OpenPanel takes the character currently selected on the
 * LobbyScene_Controller and fills in the portrait, stats, equipment and location, then switches
 * extra sub-panels and layout on or off according to the PanelState it was opened with. The public
 * handlers act on that same selected character, mostly by opening confirmation popups on the
 * controller or issuing its web requests, and several of them hide this card and hand control to
 * another lobby panel. OpenPanel must run before any other handler, because it caches the
 * controller reference and stores the state they all read. While the card is active, Update
 * refreshes the HP and experience bars about once a second.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Net.Json;

/// <summary>
/// Every child widget other than the serialized sub-panels is reached by path through
/// Transform.Find. Renaming or moving a child in the scene therefore makes Find return null, and
/// the member access that follows throws at run time.
/// </summary>
public class LobbyScene_CitizenInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Set only by OpenPanel through a scene search. Every other method except SecondUpdate
    /// dereferences it directly, so they rely on OpenPanel having run at least once.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;// LobbyScene 레퍼런스
    /// <summary>
    /// Accumulates Time.deltaTime in Update and is set back to zero each time it reaches one
    /// second, so any fraction over the second is dropped rather than carried forward.
    /// </summary>
    private float m_fSecondTimer;   // 1초용 타이머
    /// <summary>
    /// Mode the card was last opened in. It picks the layout in OpenPanel, the lock overlays in
    /// CharacterItemSet, the explore path in GameStartBtn and the return target in ClosePanel, and
    /// LockBtn reopens the card with it.
    /// </summary>
    private PanelState m_ePanelState;

    /// <summary>
    /// Each value selects a different set of sub-panels and a different return target on close.
    /// InvasionSelect matches no layout branch in OpenPanel, so it gets the base layout plus the
    /// level-up check, and it only changes behaviour in ClosePanel.
    /// </summary>
    public enum PanelState
    {
        ListSelect,// 도시원들 목록을 통해서 확인
        DirectSelect, // LobbyScene의 도시원을 직접 클릭해서 확인
        ExploreSelect, // 도시원 선택 패널에서 확인
        ChangeCitizen,//  추방됐을때 대체 인원 보낼 떄 확인
        InvasionSelect, // 점령전 도시원 선택 패널에서 확인
        AutoExpore, // AE 도시원 선택
        ChallengeExplore, // 도전포인트 도시원 선택
    }

    //====================================== 메인 베이스 포워드 
    public GameObject m_pBackGroundBack;
    /// <summary>
    /// OpenPanel hides the desire, explore, cure-complete, happiness, skill and auto-explore blocks
    /// first, then re-enables only the ones the current state needs.
    /// </summary>
    public GameObject m_pDesireBack;
    public GameObject m_pExploreBack;
    public GameObject m_pCureCompleteBack;
    public GameObject m_pSkillBack;
    public GameObject m_pAutoExploreBack;
    public GameObject m_pHappinessInfoBack;
    /// <summary>
    /// OpenPanel never touches this popup, the level-up popup or the challenge condition popup, so
    /// they keep whatever visibility they had across reopenings.
    /// </summary>
    public GameObject m_pChangeNameBack;
    public GameObject m_pLevelUpBack;
    /// <summary>
    /// Popup listing the three items a challenge stage requires. OpenChallengeItemCondition fills
    /// it through the three item widgets below.
    /// </summary>
    public GameObject m_pChallengeItemConditionBack;
    public GameObject m_pChallengeMaskItem;
    public GameObject m_pChallengeSuitItem;
    public GameObject m_pChallengeBotItem;

    #region Level Up 관련
    /// <summary>
    /// Scale-in tween for the level-up result sprite. It is killed before a new one is built, and
    /// it also kills itself when it finishes.
    /// </summary>
    private Sequence m_pLevelEffectSeq;
    #endregion

    #region 탐험율 버프 
    /// <summary>
    /// Parent of the prepare-buff entries built in CharacterExploreSet. The lock, select and minus
    /// code reads m_pExploreBack's "Grid" child instead, so those lookups find the entries only if
    /// both refer to the same object.
    /// </summary>
    public UIGrid m_pPrepareBuffGrid;//버프 Grid
    /// <summary>
    /// Cloned once per prepare buff. Each clone needs a LobbyScene_PrepareBuffContent and children
    /// named Lock, Count, Minus and Select, because other methods look these up by name.
    /// </summary>
    public GameObject m_pPrepareBuffContent;

    #endregion
    #region Rp 버튼 효과
    /// <summary>
    /// Endless yoyo pulse on RpCureBtn that runs while RP is below maximum. CharacterInfoSet stops
    /// it and restores the base scale before deciding whether to start a new one.
    /// </summary>
    private Sequence m_pRpBtnSeq;
    #endregion
    #region 창을 여는 함수 - 기본 캐릭창
    /// <summary>
    /// Redraws the whole card from m_pLobbyScene.m_pSelectCharacter, so the caller must set the
    /// selection first. The order matters: the shared fillers run first, then every optional block
    /// and button is reset to the default layout, and only then does the state branch turn parts
    /// back on and move them. Reopening, as LockBtn does, redraws the card from scratch.
    /// </summary>
    public void OpenPanel(PanelState state)
    {
        // Looked up by name on every open. This requires the scene to contain an object called
        // SceneController that carries this component.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        this.gameObject.SetActive(true);
        m_ePanelState = state;

        // CharacterItemSet reads m_ePanelState to decide on the ChallengeExplore locks, which is
        // why the state is stored just above these calls.
        CharacterThumbnailSet();
        CharacterInfoSet();
        CharacterAbilitySet();
        CharacterItemSet();
        CharacterStateSet();

        m_pDesireBack.SetActive(false);
        m_pExploreBack.SetActive(false);
        m_pCureCompleteBack.SetActive(false);
        m_pHappinessInfoBack.SetActive(false);
        m_pSkillBack.SetActive(false);
        m_pAutoExploreBack.SetActive(false);
        this.transform.Find("BackGround").localPosition = new Vector3(0, 110, 0);

        // Removes a cure effect left over from an earlier ChangeCitizen opening, found by its
        // clone name, so effects do not pile up on the portrait.
        if (m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/CureEffect(Clone)") != null)
        {
            Destroy(m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/CureEffect(Clone)").gameObject);
        }
        // Reverses everything CharacterCureCompleteSet hides and moves, restoring the default card
        // layout before the state branch runs.
        m_pBackGroundBack.transform.Find("StateLabel").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("StateSprite").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("Mask").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("Suit").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("Bot").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("RpCureBtn").gameObject.SetActive(true);
        // The Ap and Dp labels are filled only here, not by the shared fillers. Dp is shown as
        // current/max.
        m_pBackGroundBack.transform.Find("Ap/Ap").GetComponent<UILabel>().text = CharacterManager.GetInst().GetCharacterAp(m_pLobbyScene.m_pSelectCharacter).ToString();
        m_pBackGroundBack.transform.Find("Dp/Dp").GetComponent<UILabel>().text = CharacterManager.GetInst().GetCharacterNowDp(m_pLobbyScene.m_pSelectCharacter) + "/" + CharacterManager.GetInst().GetCharacterMaxDp(m_pLobbyScene.m_pSelectCharacter);
        m_pBackGroundBack.transform.Find("CharacterInfo").localPosition = new Vector3(0, -30, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").localPosition = new Vector3(-200, 95, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Rp").localPosition = new Vector3(-200, -5, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Hp").localPosition = new Vector3(-200, -40, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("CharacterInfo/Level").localPosition = new Vector3(-95, 145, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp").localPosition = new Vector3(25, 145, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").localPosition = new Vector3(0, 190, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid").localPosition = new Vector3(25, 60, 0);
        m_pBackGroundBack.transform.Find("CureMessage").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("NameChangeBtn").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(false);

        // The lock button sprite mirrors CharacterManager's lock flag. LockBtn toggles that flag
        // and reopens the card to refresh the sprite.
        if (CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId))
        {
            this.transform.Find("BackGround/LockBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_lock";
        }
        else
        {
            this.transform.Find("BackGround/LockBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_unlock";
        }

        // List and direct openings show the kick, rename, desire and skill controls. The layout
        // depends on which optional blocks exist. With both a named id and a desire, the card
        // moves to y 200, skill sits at -190 and desire at -370. With only one of them, that block
        // takes -280.
        if (m_ePanelState == PanelState.DirectSelect || m_ePanelState == PanelState.ListSelect)
        {
            m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(true);
            m_pBackGroundBack.transform.Find("NameChangeBtn").gameObject.SetActive(true);
            CharacterDesireSet();
            CharacterSkillSet();
            if (m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0 && m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0)
            {
                this.transform.Find("BackGround").localPosition = new Vector3(0, 200, 0);
                m_pSkillBack.transform.localPosition = new Vector3(0, -190, 0);
                m_pDesireBack.transform.localPosition = new Vector3(0, -370, 0);
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0)
            {
                m_pSkillBack.transform.localPosition = new Vector3(0, -280, 0);
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0)
            {
                m_pDesireBack.transform.localPosition = new Vector3(0, -280, 0);
            }
        }
        else if (m_ePanelState == PanelState.ExploreSelect )
        {
            // The explore block sits at -100. When the citizen has a named skill, skill takes
            // -121, explore drops to -191 and the card shifts to 203.
            this.transform.Find("BackGround").localPosition = new Vector3(0, 200, 0);
            CharacterExploreSet();
            CharacterSkillSet();
            if (m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0)
            {
                this.transform.Find("BackGround").localPosition = new Vector3(0, 203, 0);
                m_pSkillBack.transform.localPosition = new Vector3(0, -121, 0);
                m_pExploreBack.transform.localPosition = new Vector3(0, -191,0);
            }
            else
            {
                m_pExploreBack.transform.localPosition = new Vector3(0, -100, 0);
            }
        }
        else if (m_ePanelState == PanelState.ChallengeExplore)
        {
            // Uses the same layout values as ExploreSelect. CharacterExploreSet and
            // CharacterItemSet add the challenge-specific locks.
            this.transform.Find("BackGround").localPosition = new Vector3(0, 200, 0);
            CharacterExploreSet();
            CharacterSkillSet();
            if (m_pLobbyScene.m_pSelectCharacter.m_iNamedId != 0)
            {
                this.transform.Find("BackGround").localPosition = new Vector3(0, 203f, 0);
                m_pSkillBack.transform.localPosition = new Vector3(0, -121f, 0);
                m_pExploreBack.transform.localPosition = new Vector3(0, -191f, 0);
            }
            else
            {
                m_pExploreBack.transform.localPosition = new Vector3(0, -100f, 0);
            }
        }
        else if (m_ePanelState == PanelState.ChangeCitizen)
        {
            // Replacement-citizen mode shows only the kick button and the cure-complete block.
            // KickBtn checks for this state so it can open the waiting-citizen banish dialog.
            m_pBackGroundBack.transform.Find("KickBtn").gameObject.SetActive(true);
            CharacterCureCompleteSet();
        }
        else if (m_ePanelState == PanelState.AutoExpore)
        {
            // Fuel and gold are charged per step, where steps = ceil((HP + RP) /
            // m_iAEDamageValue). For example, HP 30 and RP 25 with a damage value of 20 give 55/20
            // = 2.75, which rounds up to 3. A theme fuel cost of 5 then needs 15 fuel.
            // AutoExploreStart repeats this formula, so both must change together.
            m_pAutoExploreBack.SetActive(true);
            float fNeedFuel = (float)(CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) + CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter)) / (float)MapManager.GetInst().GetNowSelectThema().m_iAEDamageValue;
            int iFinalFuel = Mathf.CeilToInt(fNeedFuel);
            int iNeedFuel = MapManager.GetInst().GetNowSelectThema().m_iAEFuel * iFinalFuel;
            int iNeedGold = MapManager.GetInst().GetNowSelectThema().m_iAEGold * iFinalFuel;

            m_pAutoExploreBack.transform.Find("Fuel").GetComponent<UILabel>().text = ": " + PlayerManager.GetInst().GetFuel() + " / " + iNeedFuel;
            m_pAutoExploreBack.transform.Find("Gold").GetComponent<UILabel>().text = ": " + PlayerManager.GetInst().GetGold() + " / " + iNeedGold;
            // Each requirement label turns red when the player holds less than the amount needed
            // and white otherwise. The blocking check itself happens in AutoExploreStart.
            if (PlayerManager.GetInst().GetFuel() < iNeedFuel)
            {
                m_pAutoExploreBack.transform.Find("Fuel").GetComponent<UILabel>().color = new Color(1,0,0);
            }
            else
            {
                m_pAutoExploreBack.transform.Find("Fuel").GetComponent<UILabel>().color = new Color(1, 1, 1);
            }
            if (PlayerManager.GetInst().GetGold() < iNeedGold)
            {
                m_pAutoExploreBack.transform.Find("Gold").GetComponent<UILabel>().color = new Color(1, 0, 0);
            }
            else
            {
                m_pAutoExploreBack.transform.Find("Gold").GetComponent<UILabel>().color = new Color(1, 1, 1);
            }
            // The theme's display name is looked up by its id and passed into the explanation
            // text.
            m_pAutoExploreBack.transform.Find("ExplainLabel").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_EXPLAIN",LanguageManager.GetInst().GetText("MAP_THEMA_NAME_"+MapManager.GetInst().GetNowSelectThema().m_iId));
        }
        
        // The level-up button is evaluated only for ListSelect, DirectSelect and InvasionSelect.
        // In every other state it stays hidden by the reset above.
        if (m_ePanelState != PanelState.ChangeCitizen && m_ePanelState != PanelState.ExploreSelect && m_ePanelState != PanelState.AutoExpore && m_ePanelState != PanelState.ChallengeExplore)
        {
            LevelUpBtnCheck();
        }
    }
    #endregion

    #region AutoExploreStart 버튼
    /// <summary>
    /// Recomputes the same cost as OpenPanel's AutoExpore branch instead of storing it, so the
    /// check always uses current HP, RP, fuel and gold. A fuel shortage is reported before a gold
    /// shortage.
    /// </summary>
    public void AutoExploreStart()
    {
        float fNeedFuel = (float)(CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) + CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter)) / (float)MapManager.GetInst().GetNowSelectThema().m_iAEDamageValue;
        int iFinalFuel = Mathf.CeilToInt(fNeedFuel);
        int iNeedFuel = MapManager.GetInst().GetNowSelectThema().m_iAEFuel * iFinalFuel;
        int iNeedGold = MapManager.GetInst().GetNowSelectThema().m_iAEGold * iFinalFuel;
        if (iNeedFuel > PlayerManager.GetInst().GetFuel())
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_FUEL"), UI_Ok.State.Normal);
            return;
        }
        if (iNeedGold > PlayerManager.GetInst().GetGold())
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
            return;
        }
        // The request's last argument is 1 when the auto-explore list is in AutoExploreMapSelect
        // and 2 when it is in AutoExploreAlram. Any other list state sends no request at all.
        if (m_pLobbyScene.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().GetPanelState() == LobbyScene_AutoExploreCitizenListPanel.PanelState.AutoExploreMapSelect)
        {
            m_pLobbyScene.m_pLobbyWebRequest.AutoExploreStart(m_pLobbyScene.m_pSelectCharacter.m_iId, MapManager.GetInst().GetNowSelectThema().m_iId, 1);
        }
        else if (m_pLobbyScene.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().GetPanelState() == LobbyScene_AutoExploreCitizenListPanel.PanelState.AutoExploreAlram)
        {
            m_pLobbyScene.m_pLobbyWebRequest.AutoExploreStart(m_pLobbyScene.m_pSelectCharacter.m_iId, MapManager.GetInst().GetNowSelectThema().m_iId, 2);
        }
    }
    #endregion

    #region 잠금버튼
    /// <summary>
    /// Toggles the lock flag for the selected citizen, then redraws the card in the same state so
    /// the lock sprite updates. KickBtn refuses to banish a locked citizen outside ChangeCitizen.
    /// </summary>
    public void LockBtn()
    {
        if (CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId))
        {
            CharacterManager.GetInst().UnLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
        else
        {
            CharacterManager.GetInst().LockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
        OpenPanel(m_ePanelState);
    }
    #endregion

    #region 레벨업 버튼을 체크하는 함수
    /// <summary>
    /// IsLastLevel is asked with the raw experience value. At the last level the button is hidden;
    /// otherwise it is shown.
    /// </summary>
    void LevelUpBtnCheck()
    {
        if (CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()))
        {
            // 마지막 레벨이라면 레벨업 버튼을 꺼버림
            m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(false);
        }
        else
        {
            m_pBackGroundBack.transform.Find("LevelUpBtn").gameObject.SetActive(true);
        }
    }
    #endregion

    #region CharacterSkillSet
    /// <summary>
    /// Runs only for citizens with a named id; otherwise the skill block stays hidden from
    /// OpenPanel's reset. The block holds a single name, explanation and icon, so each loop pass
    /// overwrites the previous one and the last buff in m_aBuffIds is what shows.
    /// </summary>
    void CharacterSkillSet()
    {
        if (m_pLobbyScene.m_pSelectCharacter.m_iNamedId !=0)
        {
            CharacterManager.CitizenNamedData pData = CharacterManager.GetInst().GetCitizenNamedData(m_pLobbyScene.m_pSelectCharacter.m_iNamedId);
            m_pSkillBack.SetActive(true);
            for (int i = 0; i < pData.m_aBuffIds.Length; i++)
            {
                BuffManager.buffData pBuff = BuffManager.GetInst().GetBuffData(pData.m_aBuffIds[i]);
                m_pSkillBack.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_NAME_" + pData.m_aBuffIds[i]);
                m_pSkillBack.transform.Find("Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_EXPLAIN_" + pData.m_aBuffIds[i]);
                m_pSkillBack.transform.Find("SkillImg/Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_"+ pBuff.m_strResName ;
            }
        }
        
    }
    #endregion

    #region RpCureBtn 버튼
    /// <summary>
    /// Cost is the missing RP times the per-level m_iRpCureGold. For example, max 100, current 70
    /// and a rate of 3 cost 90 gold. With enough gold, a confirm popup opens in RpCureInfo state.
    /// Otherwise, a go-to-market popup opens carrying a JSON with State RpCureInfo. At full RP
    /// nothing happens, and no gold is spent in this method.
    /// </summary>
    public void RpCureBtn()
    {
        int iMaxRp = CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter);
        int iNowRp = m_pLobbyScene.m_pSelectCharacter.m_iRp;
        if (iMaxRp > iNowRp)
        {// 1이라도 Rp가 부족하면
            int iGoldRate = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp())).m_iRpCureGold; // 캐릭터 마다 치료비
            int iNeedGold = (iMaxRp - iNowRp) * iGoldRate; // 진짜로 필요한 골드
            if (PlayerManager.GetInst().GetGold() >= iNeedGold)
            {// 골드가 충분하면
                m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RP_COIN_CURE", iNeedGold.ToString()), UI_OkCancel.State.RpCureInfo, true);
            }
            else
            {// 골드가 부족하면
                JsonObjectCollection pJson = new JsonObjectCollection();
                pJson.Add(new JsonStringValue("State", "RpCureInfo"));
                m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, pJson);
            }
        }
    }
    #endregion

    #region CitizenCureCompleteBtn
    /// <summary>
    /// Used from the ChangeCitizen layout. ClosePanel has no branch for that state, so it only
    /// hides the card and the black background. The method then opens the citizen list in
    /// InComeWait and advances the tutorial if one is running.
    /// </summary>
    public void CitizenCureCompleteBtn()
    {
        ClosePanel();
        m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.InComeWait, true);
        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
    }
    #endregion

    #region CharacterCureCompleteSet
    /// <summary>
    /// Compact layout for a cured replacement citizen: it spawns a CureEffect under the portrait,
    /// moves the info block, and hides the state, equipment and RP-cure controls. OpenPanel undoes
    /// each of these changes at its start.
    /// </summary>
    private void CharacterCureCompleteSet()
    {
        m_pCureCompleteBack.SetActive(true);
        // Instantiate adds "(Clone)" to the source object's name. OpenPanel and
        // UpdateLevelUpInfoCount search for CureEffect(Clone) when removing the effect.
        GameObject pEffectObject = Instantiate(ResourcesManager.GetInst().GetEffectResources("CureEffect")) as GameObject;
        pEffectObject.transform.parent = m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").transform;
        pEffectObject.transform.localPosition = new Vector3(0, 0, 0);

        m_pBackGroundBack.transform.Find("CharacterInfo").localPosition = new Vector3(90, 45, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").localPosition = new Vector3(-200, 2, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Rp").localPosition = new Vector3(-200, -98, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Hp").localPosition = new Vector3(-200, -133, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("CharacterInfo/Level").localPosition = new Vector3(-95, 30, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp").localPosition = new Vector3(25, 30, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").localPosition = new Vector3(10, 80, 0);
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid").localPosition = new Vector3(25, -60, 0);
        m_pBackGroundBack.transform.Find("StateLabel").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("StateSprite").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Mask").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Suit").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Bot").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("RpCureBtn").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("CureMessage").gameObject.SetActive(true);
    }
    #endregion

    #region CharacterExplore
    /// <summary>
    /// Rebuilds the prepare-buff row from BuffManager's list on every call. It then applies the
    /// challenge locks, points the explanation at buff id 1 and, outside the tutorial, may put a
    /// guide focus on the start button.
    /// </summary>
    private void CharacterExploreSet()
    {
        m_pExploreBack.SetActive(true);
        // The child count is captured before the loop, and child 0 is removed on each pass.
        // DestroyImmediate takes the child out of the hierarchy at once, so the next GetChild(0)
        // returns the following child and the grid is empty before new entries are added. Destroy
        // would defer removal to the end of the frame.
        for (int i = m_pPrepareBuffGrid.transform.childCount, j = 0; j < i; j++)
        {
            Transform indexTr = m_pPrepareBuffGrid.transform.GetChild(0);
            DestroyImmediate(indexTr.gameObject);
        }

        for (int i = 0; i < BuffManager.GetInst().m_lPrepareBuffDataList.Count; i++)
        {
            // NGUITools.AddChild parents a prefab clone under the grid. Each entry receives its
            // buff data and this panel, and is scaled to 0.9 before Reposition lays the row out.
            GameObject pObject = NGUITools.AddChild(m_pPrepareBuffGrid.gameObject, m_pPrepareBuffContent);
            pObject.GetComponent<LobbyScene_PrepareBuffContent>().Init(BuffManager.GetInst().m_lPrepareBuffDataList[i], this);
            pObject.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }

        m_pPrepareBuffGrid.Reposition();

        // For each id in the map's m_aChallengeLockPrepareBuff, the Lock child of the first entry
        // with that id is enabled. Ids with no matching entry are skipped.
        if (m_ePanelState == PanelState.ChallengeExplore)
        {// 도전포인트 스테이지는 랜덤 락
            for (int i = 0; i < MapManager.GetInst().GetNowSelectMap().m_aChallengeLockPrepareBuff.Length; i++)
            {// 현재 개수 만큼 
                int iLockId = MapManager.GetInst().GetNowSelectMap().m_aChallengeLockPrepareBuff[i];
                for (int j = 0; j < m_pExploreBack.transform.Find("Grid").childCount; j++)
                {
                    if (m_pExploreBack.transform.Find("Grid").GetChild(j).GetComponent<LobbyScene_PrepareBuffContent>().m_pPrepareBuff.m_iId == iLockId)
                    {
                        m_pExploreBack.transform.Find("Grid").GetChild(j).Find("Lock").gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }

        // Moves the explanation marker to the x position of the entry with id 1 and shows that
        // buff's name and text. If no entry has id 1, the marker and texts keep their previous
        // content.
        for (int i = 0; i < m_pExploreBack.transform.Find("Grid").childCount; i++)
        {
            if (m_pExploreBack.transform.Find("Grid").GetChild(i).GetComponent<LobbyScene_PrepareBuffContent>().m_pPrepareBuff.m_iId == 1)
            {
                m_pExploreBack.transform.Find("PrepareBuffExplain/Point").localPosition = new Vector3(m_pExploreBack.transform.Find("Grid").GetChild(i).localPosition.x, 93, 0); ;
                m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_"+1);
                m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_"+1);
                break;
            }
        }

        // The focus appears only outside the tutorial, when the ExploreStart pref is 0 and
        // GuideStep is 1. These are also the defaults GetInt returns when the keys are missing.
        if (!TutorialManager.Instance.isEnable)
        {
            if (PlayerPrefs.GetInt("ExploreStart", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 1)
            {
                m_pLobbyScene.GuideFocusOn(m_pExploreBack.transform.Find("StartBtn"), true);
            }
        }
    }
    #endregion

    #region ㅡ버튼
    /// <summary>
    /// For every selected prepare-buff id, the matching entry's Count label is refreshed from
    /// BuffManager, and its Minus child is shown and tweened to local y 40 over one second.
    /// PlayScene is loaded afterwards: one second later through StartPlayScene when at least one
    /// buff was selected, so the animation can play, or immediately when none was.
    /// </summary>
    public void MinusPrepareBuff()
    {
        bool bValue = false;
        for (int i = 0; i < BuffManager.GetInst().m_lSelectPrepareBuffIds.Count; i++)
        {
            int iId = BuffManager.GetInst().m_lSelectPrepareBuffIds[i];
            Transform pTransform = m_pExploreBack.transform.Find("Grid");
            for (int j = 0; j < pTransform.childCount; j++)
            {
                if (pTransform.GetChild(j).GetComponent<LobbyScene_PrepareBuffContent>().m_pPrepareBuff.m_iId == iId)
                {
                    pTransform.GetChild(j).Find("Count").GetComponent<UILabel>().text = "X " + BuffManager.GetInst().GetPrepareBuffData(iId).m_iCount;
                    pTransform.GetChild(j).Find("Minus").gameObject.SetActive(true);
                    pTransform.GetChild(j).Find("Minus").DOLocalMoveY(40, 1f);
                }
            }
            // Set on every pass, so it stays false only when the selected list is empty.
            bValue = true;
        }
        if (bValue)
        {
            StartCoroutine(StartPlayScene());
        }
        else
        {
            AutoFade.LoadLevel("PlayScene");
        }
    }

    /// <summary>
    /// This coroutine runs on this component. Deactivating the card before the second passes stops
    /// it, and the scene load would then not happen.
    /// </summary>
    IEnumerator StartPlayScene()
    {
        yield return new WaitForSeconds(1f);
        AutoFade.LoadLevel("PlayScene");
    }
    #endregion

    #region GameStartBtn 버튼
    /// <summary>
    /// During the tutorial, this only advances the tutorial when it is on step 900 and sends no
    /// request. Otherwise, it replaces BuffManager's selected list with every grid entry whose
    /// Select child is active, then starts the explore according to the state. In states other than
    /// ChallengeExplore and ExploreSelect, the buffs are recorded but nothing is sent.
    /// </summary>
    public void GameStartBtn()
    {
        if (TutorialManager.Instance.isEnable)
        {
            if (TutorialManager.Instance.GetNowStep() == 900)
            {
                TutorialManager.Instance.NextStep();
            }
        }
        else
        {
            // 선택된 버프를 parse
            BuffManager.GetInst().m_lSelectPrepareBuffIds.Clear();
            for (int i = 0; i < m_pExploreBack.transform.Find("Grid").childCount; i++)
            {
                if (m_pExploreBack.transform.Find("Grid").GetChild(i).Find("Select").gameObject.activeSelf == true)
                {
                    BuffManager.GetInst().m_lSelectPrepareBuffIds.Add(m_pExploreBack.transform.Find("Grid").GetChild(i).GetComponent<LobbyScene_PrepareBuffContent>().m_pPrepareBuff.m_iId);
                }
            }

            // Slot 2 must hold the map's challenge suit, slot 3 its mask and slot 4 its bot.
            // ExploreStart(2) is sent only when all three match (count 3); any mismatch or empty
            // slot opens the requirements popup instead. CharacterItemSet uses the same rule for
            // its locks.
            if (m_ePanelState == PanelState.ChallengeExplore)
            {
                int iCheckChallenge = 0;
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2) != null && m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2).m_iId == MapManager.GetInst().GetNowSelectMap().m_iChallengeSuit)
                {
                    iCheckChallenge++;
                }
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3) != null && m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3).m_iId == MapManager.GetInst().GetNowSelectMap().m_iChallengeMask)
                {
                    iCheckChallenge++;
                }
                if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4) != null && m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4).m_iId == MapManager.GetInst().GetNowSelectMap().m_iChallengeBot)
                {
                    iCheckChallenge++;
                }
                if (iCheckChallenge == 3)
                {
                    m_pLobbyScene.m_pLobbyWebRequest.ExploreStart(2);
                }
                else
                {
                    OpenChallengeItemCondition();
                }
            }
            else if (m_ePanelState == PanelState.ExploreSelect)
            {
                // Maps 1 to 3 each report their own first-explore analytics event before the
                // request. Any other map id sends only ExploreStart(1).
                if (MapManager.GetInst().GetNowSelectMap().m_iId == 1)
                {
                    AnalyticsManager.GetInst().FirstExploreStartFactory1();
                }
                else if (MapManager.GetInst().GetNowSelectMap().m_iId == 2)
                {
                    AnalyticsManager.GetInst().FirstExploreStartFactory2();
                }
                else if (MapManager.GetInst().GetNowSelectMap().m_iId == 3)
                {
                    AnalyticsManager.GetInst().FirstExploreStartFactory3();
                }
                m_pLobbyScene.m_pLobbyWebRequest.ExploreStart(1);
            }
        }
    }
    #endregion

    #region 챌린지 아이템 조건을 여는 함수
    /// <summary>
    /// Builds a placeholder item with count 1 for each of the map's challenge mask, suit and bot
    /// ids, and passes each to its fixed widget in ChallengeCondtion state. Closing the popup only
    /// hides it.
    /// </summary>
    void OpenChallengeItemCondition()
    {
        m_pChallengeItemConditionBack.gameObject.SetActive(true);
        ItemManager.Item pMaskItem = new ItemManager.Item();
        pMaskItem.m_iId = MapManager.GetInst().GetNowSelectMap().m_iChallengeMask;
        pMaskItem.m_iCount = 1;
        m_pChallengeMaskItem.GetComponent<LobbyScene_ItemListContent>().Init(pMaskItem, LobbyScene_ItemListContent.State.ChallengeCondtion, 0);

        ItemManager.Item pSuitItem = new ItemManager.Item();
        pSuitItem.m_iId = MapManager.GetInst().GetNowSelectMap().m_iChallengeSuit;
        pSuitItem.m_iCount = 1;
        m_pChallengeSuitItem.GetComponent<LobbyScene_ItemListContent>().Init(pSuitItem, LobbyScene_ItemListContent.State.ChallengeCondtion, 0);

        ItemManager.Item pBotItem = new ItemManager.Item();
        pBotItem.m_iId = MapManager.GetInst().GetNowSelectMap().m_iChallengeBot;
        pBotItem.m_iCount = 1;
        m_pChallengeBotItem.GetComponent<LobbyScene_ItemListContent>().Init(pBotItem, LobbyScene_ItemListContent.State.ChallengeCondtion, 0);
    }

    public void CloseChallengeItemCondition()
    {
        m_pChallengeItemConditionBack.gameObject.SetActive(false);
    }
    #endregion

    #region 캐릭터 모양 set
    /// <summary>
    /// Builds the layered portrait in this order: frame by rarity (the _rare sprite for 2, _uniq
    /// for 3, the plain box otherwise), body by skin colour and grade, optional hair, then suit and
    /// mask from the equipped items. UpdateLevelUpInfoCount repeats the same rules for the level-up
    /// portrait, so any change here must also be made there.
    /// </summary>
    private void CharacterThumbnailSet()
    {
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 2)
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 3)
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // 1남자 2여자
        string sFailName = string.Empty;
        // Only sex type 2 adds "_w"; any other value keeps the empty suffix. The body and
        // non-shared suit sprites use this suffix.
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSexType == 2)
        {
            sFailName = "_w";
        }
        // 바디 색깔에 따라
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 1)
        {
            // Grade 1 uses the thumbnail_mu_ sprites and grade 2 the plain ones. A skin colour
            // outside 1–3 or a grade outside 1–2 leaves the body sprite from the previously shown
            // citizen.
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sFailName;
            }
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 2)
        {
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + sFailName;
            }
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 3)
        {
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + sFailName;
            }
        }
        // 머리
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").gameObject.SetActive(false);
        // Hair is hidden first and shown only for a non-zero hair id. Grade 1 uses the hair data's
        // mutation resource name; every other grade uses the citizen resource name.
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId != 0)
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").gameObject.SetActive(true);
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strMutationResName;
            }
            else
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strCitizenResName;
            }                                   
        }
        // 장비
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").gameObject.SetActive(false);
        // Walks through every equipped item: type 2 draws the suit layer and type 3 the mask
        // layer, and other types are not drawn. A suit not flagged m_isSexSharing takes the same
        // suffix as the body. If two items of one type are equipped, the later one wins.
        for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lEquipItem.Count; i++)
        {
            if (ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 2)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").gameObject.SetActive(true);
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName +sFailName;
                }
                else
                {
                    m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
                }

            }
            else if (ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 3)
            {
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").gameObject.SetActive(true);
                m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
            }
        }
    }
    #endregion

    #region CharacterInfoSet
    /// <summary>
    /// Fills in the name, HP, experience, level, RP and job, and picks the face and happiness icon.
    /// SecondUpdate repeats the HP and experience part every second.
    /// </summary>
    private void CharacterInfoSet()
    {
        m_pBackGroundBack.transform.Find("Name").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;

        m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) / (float)CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);
        m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter) + " / " + CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);

        int iNowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
        // The bar shows progress within the current level, from the previous level's m_iNextExp (0
        // when level-1 has no data) to the current level's. For example, thresholds 100 and 250
        // with 175 experience give (175-100)/(250-100) = 0.5.
        int iPreviousExp = CharacterManager.GetInst().GetCitizenLevelData(iNowLevel - 1) == null ? 0 : CharacterManager.GetInst().GetCitizenLevelData(iNowLevel - 1).m_iNextExp;
        float fExpPercent = (float)(CharacterManager.GetInst().GetNowExp(m_pLobbyScene.m_pSelectCharacter) - iPreviousExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(iNowLevel).m_iNextExp - iPreviousExp);
        m_pBackGroundBack.transform.Find("CharacterInfo/Exp/Slider").GetComponent<UISlider>().value = fExpPercent;
        // The MAX label uses IsMaxLevel, which is a separate check from the IsLastLevel test that
        // hides the level-up button.
        if (CharacterManager.GetInst().IsMaxLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()))
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/Level").GetComponent<UILabel>().text = "MAX";
        }
        else
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/Level").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
        }

        // Stops any running pulse and resets the button to scale 0.6 first, so reopening the card
        // does not stack sequences on the same transform.
        if (m_pRpBtnSeq != null && m_pRpBtnSeq.IsPlaying())
        {
            m_pRpBtnSeq.Kill(false);
            m_pBackGroundBack.transform.Find("RpCureBtn").localScale = new Vector3(0.6f, 0.6f, 1f);
        }
        if (CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter) < CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter))
        {
            m_pRpBtnSeq = DOTween.Sequence();
            // Scales RpCureBtn to 0.65 over half a second and back, looping forever (-1) until the
            // next CharacterInfoSet kills it.
            m_pRpBtnSeq.Append(m_pBackGroundBack.transform.Find("RpCureBtn").DOScale(0.65f, 0.5f)).SetLoops(-1, LoopType.Yoyo);
        }
        
        m_pBackGroundBack.transform.Find("CharacterInfo/Rp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter) / (float)CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter);
        m_pBackGroundBack.transform.Find("CharacterInfo/Rp/Label").GetComponent<UILabel>().text = (float)CharacterManager.GetInst().GetNowRp(m_pLobbyScene.m_pSelectCharacter) + " / " + CharacterManager.GetInst().GetMaxRp(m_pLobbyScene.m_pSelectCharacter);
        m_pBackGroundBack.transform.Find("CharacterInfo/Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + m_pLobbyScene.m_pSelectCharacter.m_pData.m_iJobId);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Job").gameObject.SetActive(true);
        m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pLobbyScene.m_pSelectCharacter.m_pData.m_iJobId;

        // 행복도 텍스트 SET
        m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) + "%";
        // Face priority: an active desire shows _angry regardless of happiness. Otherwise,
        // happiness at or below SAD_HAPPINESS shows _sad, and anything higher shows _happy. The
        // happiness icon below uses the same threshold but ignores the desire.
        if (m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0)
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_angry";
        }
        else if (CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {// 슬픈 표정
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_sad";
        }
        else
        {// 행복한 표정
            m_pBackGroundBack.transform.Find("CharacterInfo/CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_happy";
        }
        if (CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            m_pBackGroundBack.transform.Find("CharacterInfo/Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
    }
    #endregion

    #region 캐릭터 능력치 set
    /// <summary>
    /// Each slider value is the stat divided by its configured maximum from GlobalManager. For
    /// example, Con 30 with ABILITY_CON_MAX 50 gives 0.6. The labels print the raw constant string
    /// as the maximum.
    /// </summary>
    private void CharacterAbilitySet()
    {
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Con/Slider").GetComponent<UISlider>().value = m_pLobbyScene.m_pSelectCharacter.GetCon() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Dex/Slider").GetComponent<UISlider>().value = m_pLobbyScene.m_pSelectCharacter.GetDex() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Str/Slider").GetComponent<UISlider>().value = m_pLobbyScene.m_pSelectCharacter.GetStr() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX"));
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Luck/Slider").GetComponent<UISlider>().value = m_pLobbyScene.m_pSelectCharacter.GetLuck() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX"));

        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Con/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetCon() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Dex/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetDex() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Str/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetStr() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
        m_pBackGroundBack.transform.Find("CharacterInfo/AbilityGrid/Luck/Label").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.GetLuck() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");
    }
    #endregion

    #region 캐릭터 장비 set
    /// <summary>
    /// Resets the three slots to default icons and frames with their locks hidden, then draws slot
    /// 2 as suit, 3 as mask and 4 as bot. In ChallengeExplore all three start locked, and a lock is
    /// cleared only when the equipped item's id equals the map's required id.
    /// </summary>
    private void CharacterItemSet()
    {
        m_pBackGroundBack.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_default_mask";
        m_pBackGroundBack.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_default_clothing";
        m_pBackGroundBack.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_default_bot";
        m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";
        m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";
        m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox";
        m_pBackGroundBack.transform.Find("Mask/Lock").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Suit/Lock").gameObject.SetActive(false);
        m_pBackGroundBack.transform.Find("Bot/Lock").gameObject.SetActive(false);

        if (m_ePanelState == PanelState.ChallengeExplore)
        {
            m_pBackGroundBack.transform.Find("Mask/Lock").gameObject.SetActive(true);
            m_pBackGroundBack.transform.Find("Suit/Lock").gameObject.SetActive(true);
            m_pBackGroundBack.transform.Find("Bot/Lock").gameObject.SetActive(true);

        }

        if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2) != null)
        {
            ItemManager.ItemData pItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(2);
            if (pItemData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if (pItemData.m_iGrade == 3)
            {
                m_pBackGroundBack.transform.Find("Suit").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }
            // The icon prefix differs per slot: inven_ for suits, inven_mask_ for masks and
            // inven_pet_ for bots.
            m_pBackGroundBack.transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_" + pItemData.m_strResName;

            if(m_ePanelState == PanelState.ChallengeExplore && MapManager.GetInst().GetNowSelectMap().m_iChallengeSuit == pItemData.m_iId)
            {
                m_pBackGroundBack.transform.Find("Suit/Lock").gameObject.SetActive(false);
            }
        }
        if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3) != null)
        {
            ItemManager.ItemData pItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(3);
            if (pItemData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if (pItemData.m_iGrade == 3)
            {
                m_pBackGroundBack.transform.Find("Mask").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }
            m_pBackGroundBack.transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + pItemData.m_strResName;

            if (m_ePanelState == PanelState.ChallengeExplore && MapManager.GetInst().GetNowSelectMap().m_iChallengeMask == pItemData.m_iId)
            {
                m_pBackGroundBack.transform.Find("Mask/Lock").gameObject.SetActive(false);
            }
        }
        if (m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4) != null)
        {
            ItemManager.ItemData pItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData(4);
            if (pItemData.m_iGrade == 2)
            {
                m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_rare";
            }
            else if (pItemData.m_iGrade == 3)
            {
                m_pBackGroundBack.transform.Find("Bot").GetComponent<UIButton>().normalSprite = "lobby_content_profilebox_uniq";
            }
            m_pBackGroundBack.transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + pItemData.m_strResName;

            if (m_ePanelState == PanelState.ChallengeExplore && MapManager.GetInst().GetNowSelectMap().m_iChallengeBot == pItemData.m_iId)
            {
                m_pBackGroundBack.transform.Find("Bot/Lock").gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region CharacterStateSet
    /// <summary>
    /// With no floor data, the citizen shows the walk icon, or the residence icon when their id is
    /// in the explore wait list. With floor data, the icon follows the room type: 1 room, 2 the
    /// per-kind facility sprite, 4 bunkergate, 5 workshop. Any other type keeps the previous
    /// sprite.
    /// </summary>
    private void CharacterStateSet()
    {
        m_pBackGroundBack.transform.Find("StateLabel").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowCharacterState(m_pLobbyScene.m_pSelectCharacter);
        if (RoomManager.GetInst().GetIsCharacterFloorData(m_pLobbyScene.m_pSelectCharacter.m_iId) == null)
        {
            bool bValue = true;
            // Scans the whole list without stopping at a match, since only whether the id is
            // present matters.
            for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lExploreWaitList[i].m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
                {
                    bValue = false;
                }
            }
            if (bValue)
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_walk";
            }
            else
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_residence";
            }
        }
        else
        {
            RoomManager.RoomsData pRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pLobbyScene.m_pSelectCharacter.m_iId).m_iShelterRoomId);
            if (pRoomData.m_iType == 1)
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_room";
            }
            else if (pRoomData.m_iType == 2)
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + pRoomData.m_iTypeKind;
            }
            else if (pRoomData.m_iType == 4)
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_bunkergate";

            }
            else if (pRoomData.m_iType == 5)
            {
                m_pBackGroundBack.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_workshop";
            }
        }
    }
    #endregion

    #region CharacterDesireSet
    /// <summary>
    /// Filled only for a non-zero desire id. The clear button shows the desire's m_iAccelRuby
    /// price, which DesireClearBtn compares against the player's ruby.
    /// </summary>
    private void CharacterDesireSet()
    {

        if (m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0)
        {
            m_pDesireBack.SetActive(true);
            m_pDesireBack.transform.Find("Title").GetComponent<UILabel>().text = CharacterManager.GetInst().GetDesireTitleText(m_pLobbyScene.m_pSelectCharacter.m_iDesireId);
            m_pDesireBack.transform.Find("Body").GetComponent<UILabel>().text = CharacterManager.GetInst().GetDesireBodyText(m_pLobbyScene.m_pSelectCharacter.m_iDesireId);
            m_pDesireBack.transform.Find("DesireClearBtn/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetDesire(m_pLobbyScene.m_pSelectCharacter.m_iDesireId).m_iAccelRuby.ToString();
        }
    }
    #endregion
    #region DesireClearBtn 버튼
    /// <summary>
    /// With enough ruby, a DesireClear confirmation opens showing the price; a shortage only shows
    /// a notice. This method spends no ruby itself.
    /// </summary>
    public void DesireClearBtn()
    {
        int iIrumRequestRuby = CharacterManager.GetInst().GetDesire(m_pLobbyScene.m_pSelectCharacter.m_iDesireId).m_iAccelRuby;

        if (PlayerManager.GetInst().GetRuby() >= iIrumRequestRuby)
        {// 루비체크
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("DESIRE_CLEAR", iIrumRequestRuby.ToString()),UI_OkCancel.State.DesireClear, true);
        }
        else
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
        }
    }
    #endregion
    #region OpenCharacterInfoSuit 버튼
    /// <summary>
    /// Each slot handler hides the black background and this card, then opens the equipment list
    /// for its slot type. Nothing here reopens the card afterwards.
    /// </summary>
    public void OpenCharacterInfoSuit()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Suit);
    }
    #endregion
    #region OpenCharacterInfoMask 버튼
    public void OpenCharacterInfoMask()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Mask);
    }
    #endregion
    #region OpenCharacterInfoBot 버튼
    public void OpenCharacterInfoBot()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        m_pLobbyScene.OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState.Bot);
    }
    #endregion

    #region 창을 지우는 함수 - 기본 캐릭창
    public PanelState GetPanelState() { return m_ePanelState; }

    /// <summary>
    /// Hides the card without opening any other panel, unlike ClosePanel.
    /// </summary>
    public void OnlyClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns to the list the card came from. ListSelect goes to the full citizen list,
    /// ExploreSelect to the explore-start list, InvasionSelect to the occupation list in that
    /// list's current state, and AutoExpore and ChallengeExplore to the auto-explore list in its
    /// current state. DirectSelect and ChangeCitizen only close.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        if (m_ePanelState == PanelState.ListSelect)
        {
            m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.AllShow, false);
        }
        else if (m_ePanelState == PanelState.ExploreSelect)
        {
            m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreStart, false);
        }
        else if (m_ePanelState == PanelState.InvasionSelect)
        {
            m_pLobbyScene.OpenOccuatpionCitizenListPanel(m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.AutoExpore)
        {
            m_pLobbyScene.OpenAutoExploreCitizenListPanel(m_pLobbyScene.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().GetPanelState(), false);
        }
        else if (m_ePanelState == PanelState.ChallengeExplore)
        {
            m_pLobbyScene.OpenAutoExploreCitizenListPanel(m_pLobbyScene.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().GetPanelState(), false);
        }
    }
    #endregion

    /// <summary>
    /// Unity calls Update only while the object is active, so the once-a-second refresh stops
    /// whenever the card is hidden.
    /// </summary>
    void Update()
    {
        m_fSecondTimer += Time.deltaTime;
        if (m_fSecondTimer >= 1f)
        {
            SecondUpdate();
            m_fSecondTimer = 0;
        }
    }

    #region 추방 버튼
    /// <summary>
    /// Counts grade-2 citizens in the player's list. In ChangeCitizen, the banish dialog opens in
    /// WaitCitizenKick state whatever the count or lock. Otherwise, banishing needs more than one
    /// grade-2 citizen and an unlocked target, and the dialog shows the banish points with
    /// isListKick false. If either rule fails, a notice is shown instead.
    /// </summary>
    public void KickBtn()
    {
        int iCurrentCharacterCount = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                iCurrentCharacterCount++;
            }
        }
        // 치료되는 리스트에서 체크하는 거면 추방용 윈도우 씀
        if (m_ePanelState == PanelState.ChangeCitizen)
        {
            JsonObjectCollection pJsonObjectCollection = new JsonObjectCollection();
            pJsonObjectCollection.Add(new JsonBooleanValue("isListKick", false));
            int iBanishPoint = CharacterManager.GetInst().GetCharacterBanishPoint(m_pLobbyScene.m_pSelectCharacter);
            m_pLobbyScene.m_pFeedBackPanel.OpenBanishOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), LanguageManager.GetInst().GetText("GET_BANISH_POINT", iBanishPoint.ToString()), UI_BanishOkCancel.State.WaitCitizenKick, pJsonObjectCollection);
        }
        else if (iCurrentCharacterCount > 1)
        {// 도시원 최소 개수가 1보다 크면
            if (!CharacterManager.GetInst().isLockCitizen(m_pLobbyScene.m_pSelectCharacter.m_iId))
            {
                JsonObjectCollection pJsonObjectCollection = new JsonObjectCollection();
                pJsonObjectCollection.Add(new JsonBooleanValue("isListKick", false));
                int iBanishPoint = CharacterManager.GetInst().GetCharacterBanishPoint(m_pLobbyScene.m_pSelectCharacter);
                m_pLobbyScene.m_pFeedBackPanel.OpenBanishOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), LanguageManager.GetInst().GetText("GET_BANISH_POINT", iBanishPoint.ToString()), UI_BanishOkCancel.State.CitizenKick, pJsonObjectCollection);
            }
            else
            {
                m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LOCK_CHARACTER"), UI_Ok.State.Normal);
            }

        }
        else
        {// 아니라면
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("CITIZEN_MINIMUM"), UI_Ok.State.Normal);
        }

    }
    #endregion

    #region 체크 용
    /// <summary>
    /// Checks the controller and selection for null, so it does nothing before the first OpenPanel.
    /// HP is divided as floats, and the label truncates both values to int. The experience math
    /// matches CharacterInfoSet.
    /// </summary>
    void SecondUpdate()
    {
        if (m_pLobbyScene != null)
        {
            if (m_pLobbyScene.m_pSelectCharacter != null)
            {
                float fHp = CharacterManager.GetInst().GetNowHp(m_pLobbyScene.m_pSelectCharacter);
                float fMaxHp = CharacterManager.GetInst().GetMaxHp(m_pLobbyScene.m_pSelectCharacter);

                m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Slider").GetComponent<UISlider>().value = fHp / fMaxHp;
                m_pBackGroundBack.transform.Find("CharacterInfo/Hp/Label").GetComponent<UILabel>().text = (int)fHp + " / " + (int)fMaxHp;

                int iNowLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
                int iPreviousExp = CharacterManager.GetInst().GetCitizenLevelData(iNowLevel - 1) == null ? 0 : CharacterManager.GetInst().GetCitizenLevelData(iNowLevel - 1).m_iNextExp;

                float fExpPercent = (float)(CharacterManager.GetInst().GetNowExp(m_pLobbyScene.m_pSelectCharacter) - iPreviousExp) / (float)(CharacterManager.GetInst().GetCitizenLevelData(iNowLevel).m_iNextExp - iPreviousExp);
                m_pBackGroundBack.transform.Find("CharacterInfo/Exp/Slider").GetComponent<UISlider>().value = fExpPercent;
            }
        }
    }
    #endregion

    #region 행복도 설명 창
    /// <summary>
    /// Breaks happiness into parts: the total with its icon, the BASIC_HAPPINESS constant, a job
    /// bonus and a room-level bonus, an HP-based bonus, and a desire penalty. Each part with a
    /// negative value gets the bad icon.
    /// </summary>
    public void OpenHappinessInfo()
    {
        m_pHappinessInfoBack.SetActive(true);
        CharacterManager.CharacterOwn pCitizen = m_pLobbyScene.m_pSelectCharacter;
        // 행복도 총합
        if (CharacterManager.GetInst().GetNowHappinessRate(pCitizen) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {
            m_pHappinessInfoBack.transform.Find("TotalHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            m_pHappinessInfoBack.transform.Find("TotalHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("TotalHappy/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(pCitizen) + "%";

        // 기본 행복도 추가 표시
        m_pHappinessInfoBack.transform.Find("Grid/LiveHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_LIVE_PLUS") + " +" + GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS") + "%";

        int iPlusJobRate = 0;
        int iRoomPlusRate = 0;
        // Both room bonuses stay 0 when the citizen has no floor data. The job bonus applies only
        // when the room's related job id equals the citizen's job id.
        if (RoomManager.GetInst().GetIsCharacterFloorData(pCitizen.m_iId) != null)
        {
            int iRoomIndex = RoomManager.GetInst().GetIsCharacterFloorData(pCitizen.m_iId).m_iShelterRoomId;
            // 들러있는 방을 가져옴 (iRoomIndex) 직업에 관련있는 방인지 
            if (RoomManager.GetInst().GetRoomData(iRoomIndex).m_iRelationJobId == pCitizen.m_pData.m_iJobId)
            {
                iPlusJobRate = RoomManager.GetInst().GetRoomData(iRoomIndex).m_iPlusHappiness;
            }

            //들러있는 방에 대한 추가 행복도
            RoomManager.RoomFloorData pRoomFloorData = RoomManager.GetInst().GetIsCharacterFloorData(pCitizen.m_iId);
            iRoomPlusRate = RoomManager.GetInst().GetRoomNowLevelData(pRoomFloorData).m_iPlusHappiness;
        }

        // 직업 행복도 추가 표시
        if (iPlusJobRate < 0)
        {
            m_pHappinessInfoBack.transform.Find("Grid/JobHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            m_pHappinessInfoBack.transform.Find("Grid/JobHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/JobHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_JOB_PLUS") + " +" + iPlusJobRate + "%";
        //방에 따른 추가 행복도 표시
        if (iRoomPlusRate < 0)
        {
            m_pHappinessInfoBack.transform.Find("Grid/RoomHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            m_pHappinessInfoBack.transform.Find("Grid/RoomHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/RoomHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_ROOM_PLUS") + " +" + iRoomPlusRate + "%";

        // HP에 따른 추가 행복도
        int iHpRate = 0;
        iHpRate = CharacterManager.GetInst().GetPlusHappinessByHp(pCitizen);

        if (iHpRate < 0)
        {
            m_pHappinessInfoBack.transform.Find("Grid/HpHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            m_pHappinessInfoBack.transform.Find("Grid/HpHappy").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }
        m_pHappinessInfoBack.transform.Find("Grid/HpHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_HP_PLUS") + " +" + iHpRate + "%";
        int iDesireRate = 0;

        if (pCitizen.m_iDesireId != 0)
        {
            // The penalty is taken as an absolute value and printed after a fixed minus sign, so
            // the data's sign does not matter. A citizen with no desire shows -0%.
            iDesireRate = Mathf.Abs(CharacterManager.GetInst().GetDesire(pCitizen.m_iDesireId).m_iPlusHappiness);
        }
        m_pHappinessInfoBack.transform.Find("Grid/DesireHappy/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("HAPPINESS_DESIRE_PLUS") + " -" + iDesireRate + "%";
    }

    public void CloseHappinessInfo()
    {
        m_pHappinessInfoBack.SetActive(false);
    }
    #endregion
    #region 워시샵 관련 창
    /// <summary>
    /// Clears the input and shows the current name. ChangeNameBtn later sends whatever the input
    /// holds.
    /// </summary>
    public void OpenChangeName()
    {
        m_pChangeNameBack.SetActive(true);
        m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>().value = string.Empty;
        m_pChangeNameBack.transform.Find("NowName").GetComponent<UILabel>().text = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
    }

    public void CloseChangeName()
    {
        m_pChangeNameBack.SetActive(false);
    }

    /// <summary>
    /// Sends the input value as it is, together with the selected citizen's id.
    /// </summary>
    public void ChangeNameBtn()
    {
        UIInput pInput = m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>();
        m_pLobbyScene.m_pLobbyWebRequest.ChangeCharacterName(m_pLobbyScene.m_pSelectCharacter.m_iId, pInput.value);
    }
    #endregion

    #region 레벨업
    /// <summary>
    /// Resets PlayerManager's fail counter to 0 on every opening, so the success rate starts from
    /// the base rate each time the popup opens.
    /// </summary>
    public void OpenLevelUp()
    {
        m_pLevelUpBack.SetActive(true);
        PlayerManager.GetInst().m_iLevelUpFailCount = 0;
        UpdateLevelUpInfoCount(false);
    }

    /// <summary>
    /// After a result, the popup closes at the last level. Otherwise, the info view is redrawn with
    /// the current fail counter.
    /// </summary>
    public void LevelUpResultOkBtn()
    {
        if (CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()))
        {
            CloseLevelUp();
        }
        else
        {
            UpdateLevelUpInfoCount(false);
        }
    }

    /// <summary>
    /// Redraws the popup portrait using the same rules as CharacterThumbnailSet and
    /// CharacterInfoSet's face logic, then shows either Result or Info. With isResult true, it
    /// plays the cure effect, sets the title to MAX_LEVEL or LEVELUP_SUCCESS and scales the result
    /// sprite in. With false, it shows the current and next level, success rate, fail count and
    /// gold cost.
    /// </summary>
    public void UpdateLevelUpInfoCount(bool isResult)
    {
        // Removes a previous result's effect first, so repeated results do not stack effects on
        // the portrait.
        if (m_pLevelUpBack.transform.Find("CitizenImg/CureEffect(Clone)") != null)
        {// 혹시 몰라 지움
            Destroy(m_pLevelUpBack.transform.Find("CitizenImg/CureEffect(Clone)").gameObject);
        }
        m_pLevelUpBack.transform.Find("Info").gameObject.SetActive(false);
        m_pLevelUpBack.transform.Find("Result").gameObject.SetActive(false);
        m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 2)
        {
            m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iRareType == 3)
        {
            m_pLevelUpBack.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // 1남자 2여자
        string sFailName = string.Empty;
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSexType == 2)
        {
            sFailName = "_w";
        }
        // 바디 색깔에 따라
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 1)
        {
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sFailName;
            }
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 2)
        {
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + sFailName;
            }
        }
        else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iSkinColorId == 3)
        {
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + sFailName;
            }
            else if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 2)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + sFailName;
            }
        }
        // 머리
        m_pLevelUpBack.transform.Find("CitizenImg/Hair").gameObject.SetActive(false);
        if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId != 0)
        {
            m_pLevelUpBack.transform.Find("CitizenImg/Hair").gameObject.SetActive(true);
            if (m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade == 1)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strMutationResName;
            }
            else
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iHairId).m_strCitizenResName;
            }
        }
        // 장비
        m_pLevelUpBack.transform.Find("CitizenImg/Suit").gameObject.SetActive(false);
        m_pLevelUpBack.transform.Find("CitizenImg/Mask").gameObject.SetActive(false);
        for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lEquipItem.Count; i++)
        {
            if (ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 2)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Suit").gameObject.SetActive(true);
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    m_pLevelUpBack.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName + sFailName;
                }
                else
                {
                    m_pLevelUpBack.transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if (ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_iType == 3)
            {
                m_pLevelUpBack.transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
                m_pLevelUpBack.transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        if (m_pLobbyScene.m_pSelectCharacter.m_iDesireId != 0)
        {
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_angry";
        }
        else if (CharacterManager.GetInst().GetNowHappinessRate(m_pLobbyScene.m_pSelectCharacter) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {// 슬픈 표정
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_sad";
        }
        else
        {// 행복한 표정
            m_pLevelUpBack.transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pLobbyScene.m_pSelectCharacter.m_pData.m_iFaceId).m_strCitizenResName + "_happy";
        }

        if (isResult)
        {
            m_pLevelUpBack.transform.Find("Result").gameObject.SetActive(true);
            GameObject pEffectObject = Instantiate(ResourcesManager.GetInst().GetEffectResources("CureEffect")) as GameObject;
            pEffectObject.transform.parent = m_pLevelUpBack.transform.Find("CitizenImg").transform;
            pEffectObject.transform.localPosition = new Vector3(0, 0, 0);

            if (CharacterManager.GetInst().IsLastLevel(m_pLobbyScene.m_pSelectCharacter.GetExp()))
            {
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAX_LEVEL");
            }
            else
            {
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP_SUCCESS");
            }
            m_pLevelUpBack.transform.Find("Result/NowLevel").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp()).ToString();

            if (m_pLevelEffectSeq != null && m_pLevelEffectSeq.IsPlaying())
            {
                m_pLevelEffectSeq.Kill(false);
            }

            // The sprite starts at scale 0 and grows to 1 over 0.5 seconds. The appended callback
            // kills the sequence once it finishes.
            m_pLevelEffectSeq = DOTween.Sequence();
            m_pLevelUpBack.transform.Find("Result/Sprite").transform.localScale = new Vector3(0f, 0f, 0f);
            m_pLevelEffectSeq.Append(m_pLevelUpBack.transform.Find("Result/Sprite").DOScale(1f, 0.5f));
            m_pLevelEffectSeq.AppendCallback(() => { m_pLevelEffectSeq.Kill(false); });
            m_pLevelEffectSeq.Play();
        }
        else
        {
            m_pLevelUpBack.transform.Find("Info").gameObject.SetActive(true);
            int iLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
            CharacterManager.CitizenLevelData pNowLevel = CharacterManager.GetInst().GetCitizenLevelData(iLevel);
            CharacterManager.CitizenLevelData pNextLevel = CharacterManager.GetInst().GetCitizenLevelData(iLevel + 1);

            m_pLevelUpBack.transform.Find("Info/NowLevel").GetComponent<UILabel>().text = "Lv." + iLevel;
            // When the next level has no data, the target label reads MAX.
            if (pNextLevel != null)
            {
                m_pLevelUpBack.transform.Find("Info/NextLevel").GetComponent<UILabel>().text = "Lv." + pNextLevel.m_iLevel;
            }
            else
            {
                m_pLevelUpBack.transform.Find("Info/NextLevel").GetComponent<UILabel>().text = "MAX";
            }
            // Success rate = LEVEL_UP_BASIC_RATE + fails × LEVEL_UP_PLUS_RATE. For example, base
            // 50, step 10 and two fails show 70% and (+20%).
            int iAddRate = PlayerManager.GetInst().m_iLevelUpFailCount * int.Parse(GlobalManager.GetInst().GetConstValue("LEVEL_UP_PLUS_RATE"));
            m_pLevelUpBack.transform.Find("Info/SuccessRate").GetComponent<UILabel>().text = (iAddRate + int.Parse(GlobalManager.GetInst().GetConstValue("LEVEL_UP_BASIC_RATE"))) + "%";
            m_pLevelUpBack.transform.Find("Info/FailCount").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FAIL_COUNT", PlayerManager.GetInst().m_iLevelUpFailCount.ToString());
            m_pLevelUpBack.transform.Find("Info/FailPlusRate").GetComponent<UILabel>().text = "(+" + iAddRate + "%)";
            // A count of 0 shows the plain LEVELUP title and hides both fail rows. Any higher
            // count switches the title to LEVELUP_FAIL and shows them.
            if (PlayerManager.GetInst().m_iLevelUpFailCount == 0)
            {
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP");
                m_pLevelUpBack.transform.Find("Info/FailCount").gameObject.SetActive(false);
                m_pLevelUpBack.transform.Find("Info/FailPlusRate").gameObject.SetActive(false);
            }
            else
            {
                m_pLevelUpBack.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LEVELUP_FAIL");
                m_pLevelUpBack.transform.Find("Info/FailCount").gameObject.SetActive(true);
                m_pLevelUpBack.transform.Find("Info/FailPlusRate").gameObject.SetActive(true);

            }
            // The cost is the current level's m_iLevelUpGold, the same value LevelUpBtn checks
            // against the player's gold.
            m_pLevelUpBack.transform.Find("Info/LevelUpBtn/Label").GetComponent<UILabel>().text = pNowLevel.m_iLevelUpGold.ToString();
        }
    }

    /// <summary>
    /// Closing after at least one failure asks for confirmation in LevelUpClose state. With no
    /// failures, the popup closes directly.
    /// </summary>
    public void CloseLevelUpBtn()
    {
        if (PlayerManager.GetInst().m_iLevelUpFailCount != 0)
        {
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LEVELUP_CLOSE"), UI_OkCancel.State.LevelUpClose, true);
        }
        else
        {
            CloseLevelUp();
        }
    }

    public void CloseLevelUp()
    {
        m_pLevelUpBack.SetActive(false);
    }

    /// <summary>
    /// Sends the gold level-up request with the citizen id and the current fail count; the counter
    /// itself is not changed here. When gold is short, the go-to-market popup opens without the
    /// JSON that RpCureBtn attaches.
    /// </summary>
    public void LevelUpBtn()
    {
        int iLevel = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_pSelectCharacter.GetExp());
        CharacterManager.CitizenLevelData pNowLevel = CharacterManager.GetInst().GetCitizenLevelData(iLevel);
        if (PlayerManager.GetInst().GetGold() >= pNowLevel.m_iLevelUpGold)
        {
            m_pLobbyScene.m_pLobbyWebRequest.GoldLevelUp(m_pLobbyScene.m_pSelectCharacter.m_iId, PlayerManager.GetInst().m_iLevelUpFailCount);

        }
        else
        {
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true);
        }
    }
    #endregion


    #region 이름 변경용
    /// <summary>
    /// Removes the last character repeatedly until the rendered label width is 256 or less, so the
    /// limit follows the label's width, not the character count. The empty check always ends the
    /// loop.
    /// </summary>
    public void OnNameInputed()
    {
        UIInput pInput = m_pChangeNameBack.transform.Find("ChangeName").GetComponent<UIInput>();

        while (pInput.label.width > 256)
        {
            if (pInput.value.Equals(string.Empty))
            {
                break;
            }
            pInput.value = pInput.value.Substring(0, pInput.value.Length - 1);
        }
    }
    #endregion
    #region 가이드
    /// <summary>
    /// Both guide handlers hide the black background and this card before opening a guide in
    /// CitizenInfo state. GuideBtn opens the guide list; DirectGuideBtn opens the single entry
    /// fetched with id 10.
    /// </summary>
    public void GuideBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.CitizenInfo);
    }

    public void DirectGuideBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        m_pLobbyScene.OpenGuidePanel(GuideManager.GetInst().GetGuideData(10), LobbyScene_GuidePanel.PanelState.CitizenInfo);
    }
    #endregion
}
