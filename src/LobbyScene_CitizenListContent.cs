/*
 * Drives one reusable row of the lobby citizen list. The reuse scroll view passes a
 * CitizenListItemCellData to UpdateData whenever the row becomes visible. UpdateData hides every
 * optional child and rebuilds the row by list type: BaseSet draws the portrait, bars and
 * abilities, NormalSet, WaitSet or SlotSet switch on one state block, and ItemSet draws the
 * equipment boxes. Update then refreshes HP, EXP and the running production or recovery timers
 * each frame from the same cell data. The button handlers store the row's citizen in the scene
 * controller's m_pSelectCharacter before they open a confirmation panel or send a web request, so
 * the controller acts on that citizen.
 */
using UnityEngine;

public class LobbyScene_CitizenListContent : UIReuseScrollViewCell
{
    /// <summary>
    /// Per-row data handed to UpdateData: the row's position, the citizen shown, the list type that
    /// picks the layout and, for room-slot rows, the slot being shown.
    /// </summary>
    public class CitizenListItemCellData : IReuseCellData
    {
        public int m_iIndex = 0;                                        // 현재 인덱스
        /// <summary>
        /// Citizen shown in the row. For slot list types SlotSet overwrites it with the slot's
        /// current occupant, or with null when the slot is empty.
        /// </summary>
        public CharacterManager.CharacterOwn m_pCharacterOwn = null;
        /// <summary>
        /// Chooses which layout UpdateData builds and which branch OnClick takes.
        /// </summary>
        public LobbyScene_CitizenListContent.State m_eListType;
        /// <summary>
        /// Read only by slot list types. Its m_iSlot is matched against the open slots of the room
        /// level and against the keys of the floor's work slot dictionary.
        /// </summary>
        public RoomManager.RoomSlotData m_pSlotData;

        /// <summary>
        /// Exposes m_iIndex through the IReuseCellData contract that the scroll view uses.
        /// </summary>
        public int Index
        {
            get{return m_iIndex;}
            set{m_iIndex = value;}
        }
    }

    /// <summary>
    /// Kind of list the row belongs to. UpdateData groups the values into three layouts (show
    /// block, income-wait block and room-slot block), while OnClick handles most values in their
    /// own branch.
    /// </summary>
    public enum State
    { 
        Normal,                  
        InComeWait,             
        SlotCreate,             
        SlotProduct,            
        SlotLive,              
        SlotPlace,              
        Explore,
        ExploreWait,
        SlotGate,
        PvP,
        AutoExploreAlram,
        AutoExploreMapSelect,
        ChallengeExplore
    }

    /// <summary>
    /// Last data passed to UpdateData. Update, the getters and every button handler read it, so
    /// UpdateData must have stored data before any of them runs.
    /// </summary>
    private CitizenListItemCellData m_pCellData;

    /// <summary>
    /// The three state blocks are looked up again on every UpdateData call, and each list-type
    /// group switches on one of them.
    /// </summary>
    private GameObject m_pShowState;
    private GameObject m_pWaitState;
    private GameObject m_pSlotState;
    /// <summary>
    /// Set by SlotSet when this row's slot is among the open slots for the room's current level.
    /// OnClick ignores slot rows while it is false.
    /// </summary>
    private bool m_isSlotOpen;
    private int m_iPlusHappiness;

    /// <summary>
    /// Atlases assigned in the inspector. Product icons use the item atlas for item type 1 and the
    /// inventory atlas for other types. The background and the state icon switch between the lobby
    /// and auto atlases for auto-explore citizens.
    /// </summary>
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    public UIAtlas m_pLobbyAtlas;
    public UIAtlas m_pAutoAtlas;

    public CitizenListItemCellData GetCellData()
    {
        return m_pCellData;
    }

    /// <summary>
    /// Requires UpdateData to have stored cell data first, because it reads through m_pCellData.
    /// </summary>
    public CharacterManager.CharacterOwn GetCharacterOwn()
    {
        return m_pCellData.m_pCharacterOwn;
    }

    // UIReuseScrollView에서 Index 값과 스크롤 여부에 의해 보이는 셀들에 대해서만 호출됨
    public override void UpdateData(IReuseCellData CellData)
    {
        // A cell of another type becomes null through the as cast. The null is still stored, which
        // stops Update from refreshing a citizen the row no longer shows, and the method returns
        // before touching the view.
        CitizenListItemCellData pData = CellData as CitizenListItemCellData;
        m_pCellData = pData;

        if(pData == null)
        {
            return;
        }

        // Children are found by name on every call because the same row object is reused for
        // different citizens. Every optional part is hidden first so nothing from the previous
        // data stays visible.
        m_pShowState = transform.Find("ShowState").gameObject;
        m_pWaitState = transform.Find("WaitState").gameObject;
        m_pSlotState = transform.Find("SlotState").gameObject;
        m_pShowState.SetActive(false);
        m_pWaitState.SetActive(false);
        m_pSlotState.SetActive(false);
        transform.Find("Mask").gameObject.SetActive(false);
        transform.Find("Suit").gameObject.SetActive(false);
        transform.Find("Bot").gameObject.SetActive(false);
        transform.Find("selected").gameObject.SetActive(false);
        transform.Find("LockState").gameObject.SetActive(false);

        // These eight list types share the portrait layout and the show block. Only Normal checks
        // the lock marker, and only PvP restores the selection highlight.
        if( (m_pCellData.m_eListType == State.Normal) ||
            (m_pCellData.m_eListType == State.SlotPlace) ||
            (m_pCellData.m_eListType == State.Explore) ||
            (m_pCellData.m_eListType == State.ExploreWait) ||
            (m_pCellData.m_eListType == State.PvP) ||
            (m_pCellData.m_eListType == State.AutoExploreMapSelect) ||
            (m_pCellData.m_eListType == State.AutoExploreAlram) ||
            (m_pCellData.m_eListType == State.ChallengeExplore) )
        {
            // BaseSet runs before NormalSet, and both read the cell's citizen, so these list types
            // need a non-null m_pCharacterOwn.
            BaseSet();
            NormalSet();

            if(m_pCellData.m_eListType == State.Normal)
            {
                LockSatetCheck();
            }

            if(m_pCellData.m_eListType == State.PvP)
            {
                PvPSet();
            }
        }
        else if(m_pCellData.m_eListType == State.InComeWait)
        {
            // Income-wait rows get the portrait and the wait block only, without the show block's
            // buttons.
            BaseSet();
            WaitSet();
        }
        else if( (m_pCellData.m_eListType == State.SlotCreate) ||
                 (m_pCellData.m_eListType == State.SlotProduct) ||
                 (m_pCellData.m_eListType == State.SlotLive) ||
                 (m_pCellData.m_eListType == State.SlotGate) )
        {
            // Slot rows call BaseSet themselves, and only when the slot has an occupant, because
            // SlotSet is where the cell's citizen is resolved.
            SlotSet();
        }

        // Equipment boxes are drawn last, after SlotSet may have replaced or cleared the citizen.
        // Auto-explore citizens skip them, so the boxes stay hidden from the reset above.
        if(m_pCellData.m_pCharacterOwn != null && MapManager.GetInst().IsAutoExploreCharacter(m_pCellData.m_pCharacterOwn.m_iId) == false)
        {
            ItemSet();
        }
    }

    /// <summary>
    /// Shows the LockState marker when CharacterManager reports the citizen as locked. UpdateData
    /// has already hidden the marker, so this method only needs to turn it on.
    /// </summary>
    private void LockSatetCheck()
    {
        if(CharacterManager.GetInst().isLockCitizen(m_pCellData.m_pCharacterOwn.m_iId) == true)
        {
            transform.Find("LockState").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs every frame while the row is active and overwrites the HP label and the HP and EXP
    /// sliders from live values, so these bars move without a new UpdateData. A production slot
    /// refreshes its timer only after production has started, which matches the panel SlotSet
    /// built. A recovery slot refreshes on every frame.
    /// </summary>
    void Update()
    {
        if(m_pCellData != null)
        {
            if(m_pCellData.m_pCharacterOwn != null)
            {
                // Reads live values from CharacterManager, while BaseSet drew the HP bar from the
                // stored m_iHp.
                float fNowHp = CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn);
                float fMaxHp = CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn);
                transform.Find("Hp/Slider").GetComponent<UISlider>().value = fNowHp/fMaxHp;
                // Both values are cast to int for the label, so 37.8 of 120 shows as "37 / 120".
                transform.Find("Hp/Label").GetComponent<UILabel>().text = string.Format("{0} / {1}", (int)fNowHp, (int)fMaxHp);

                // The EXP bar shows progress inside the current level. The previous level's
                // m_iNextExp is the floor (0 when there is no data for the previous level) and the
                // current level's m_iNextExp is the ceiling. Example: floor 100, ceiling 300 and
                // current 250 give (250-100)/(300-100) = 0.75.
                int iNowLv = CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
                int iBeforeLvExp = (CharacterManager.GetInst().GetCitizenLevelData(iNowLv-1) == null) ? 0 : CharacterManager.GetInst().GetCitizenLevelData(iNowLv-1).m_iNextExp;
                float fExpRatio = ((float)(CharacterManager.GetInst().GetNowExp(m_pCellData.m_pCharacterOwn)-iBeforeLvExp))/((float)(CharacterManager.GetInst().GetCitizenLevelData(iNowLv).m_iNextExp-iBeforeLvExp));
                transform.Find("Exp/Slider").GetComponent<UISlider>().value = fExpRatio;

                if(m_pCellData.m_eListType == State.SlotProduct && m_pCellData.m_pCharacterOwn.m_isSlotStart == true)
                {
                    ProductRoomSlotUpdate();
                }

                if(m_pCellData.m_eListType == State.SlotLive)
                {
                    LiveRoomSlotUpdate();
                }
            }
        }
    }

    /// <summary>
    /// At full HP the recovery slot shows the exit button; otherwise it shows the ruby cure button
    /// with its price and remaining time. Remaining seconds are the missing HP times
    /// HP_ONE_CURE_BY_SECOND, minus the seconds since m_iSlotStartTime. The price is (remaining /
    /// HP_CURE_ACCEL_SECOND + 1) * HP_CURE_ACCEL_RUBY, using integer division. Example: 10 missing
    /// HP at 60 s each with 100 s elapsed leaves 500 s; with a 300 s step and 2 rubies per step the
    /// price is (1+1)*2 = 4. RubyHpCure repeats this arithmetic, so the shown price and the checked
    /// price match only while both stay alike.
    /// </summary>
    private void LiveRoomSlotUpdate()
    {
        if(CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn) == CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn))
        {
            m_pSlotState.transform.Find("Live/RubyCureBtn").gameObject.SetActive(false);
            m_pSlotState.transform.Find("Live/ExitBtn").gameObject.SetActive(true);
        }
        else
        {
            m_pSlotState.transform.Find("Live/RubyCureBtn").gameObject.SetActive(true);
            m_pSlotState.transform.Find("Live/ExitBtn").gameObject.SetActive(false);

            int iRemainSecond = (CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)-m_pCellData.m_pCharacterOwn.m_iHp)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
            int iSecond = iRemainSecond - (SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
            int iRemainRuby = ((iSecond/int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")))+1) * (int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY")));
            m_pSlotState.transform.Find("Live/RubyCureBtn/Label").GetComponent<UILabel>().text = iRemainRuby.ToString();
            m_pSlotState.transform.Find("Live/RubyCureBtn/RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(iSecond);
        }
    }

    /// <summary>
    /// Handler for the PvP row's RP cure button. It selects the row's citizen on the controller
    /// and, when RP is below maximum, prices the refill at missing RP times the level's
    /// m_iRpCureGold. Example: max 10, current 7 and 50 gold per point cost 150. With enough gold
    /// the player confirms through RpCureList; otherwise the market prompt opens with State
    /// RpCureList passed in a JSON object. At full RP nothing opens.
    /// </summary>
    public void RpCureBtn()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        int iMaxRp = CharacterManager.GetInst().GetMaxRp(pController.m_pSelectCharacter);
        int iNowRp = pController.m_pSelectCharacter.m_iRp;
        if(iMaxRp > iNowRp)
        {
            int iGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(pController.m_pSelectCharacter.GetExp())).m_iRpCureGold;
            int iAccelCost = (iMaxRp - iNowRp) * iGold;
            if(PlayerManager.GetInst().GetGold() >= iAccelCost)
            {
                pController.OpenOkCancelPanel( LanguageManager.GetInst().GetText("RP_COIN_CURE", iAccelCost.ToString()), UI_OkCancel.State.RpCureList, true );
            }
            else
            {
                System.Net.Json.JsonObjectCollection pJson = new System.Net.Json.JsonObjectCollection();
                pJson.Add(new System.Net.Json.JsonStringValue("State", "RpCureList"));
                pController.OpenOkCancelPanel( LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, pJson );
            }
        }
    }

    /// <summary>
    /// Highlights the row when its citizen is already in the controller's PvP selection list, so a
    /// reused row shows the current selection and not that of its previous citizen.
    /// </summary>
    private void PvPSet()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        transform.Find("selected").gameObject.SetActive(pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn));
    }

    /// <summary>
    /// Shows the three equipment boxes with default sprites, then walks the equipped items. Item
    /// types 2, 3 and 4 set the Suit, Mask and Bot boxes. Grade 2 or 3 switches that box frame to
    /// the _rare or _uniq sprite, and each type adds its own icon prefix. Other types are ignored.
    /// When two equipped items share a type, the later one in m_lEquipItem decides the box.
    /// </summary>
    private void ItemSet()
    {
        transform.Find("Mask").gameObject.SetActive(true);
        transform.Find("Suit").gameObject.SetActive(true);
        transform.Find("Bot").gameObject.SetActive(true);

        transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_default_mask";
        transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_default_clothing";
        transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_default_bot";

        for(int i = 0; i < m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; ++i)
        {
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId);
            if(itemData.m_iType == 2)
            {
                if(itemData.m_iGrade == 2)
                {
                    transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
                }
                else if(itemData.m_iGrade == 3)
                {
                    transform.Find("Suit").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
                }
                
                transform.Find("Suit/Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
            }
            else if(itemData.m_iType == 3)
            {
                if(itemData.m_iGrade == 2)
                {
                    transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
                }
                else if(itemData.m_iGrade == 3)
                {
                    transform.Find("Mask").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
                }
                
                transform.Find("Mask/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
            }
            else if(itemData.m_iType == 4)
            {
                if(itemData.m_iGrade == 2)
                {
                    transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
                }
                else if(itemData.m_iGrade == 3)
                {
                    transform.Find("Bot").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
                }
                
                transform.Find("Bot/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
            }
        }
    }

    /// <summary>
    /// Fills the portrait area shared by show, wait and occupied slot rows from the cell's citizen.
    /// Auto-explore citizens get hidden stat widgets, the auto background and a centred portrait
    /// and name. Other citizens get the stat widgets and a lobby background chosen by m_iRareType.
    /// The method then layers the body, hair, suit, mask and face sprites, writes the bars and
    /// labels, and highlights the job and ability that match a type 2 room during slot placement or
    /// creation.
    /// </summary>
    private void BaseSet()
    {
        bool isAutoCitizen = MapManager.GetInst().IsAutoExploreCharacter(m_pCellData.m_pCharacterOwn.m_iId);

        if(isAutoCitizen == true)
        {
            transform.Find("Rp").gameObject.SetActive(false);
            transform.Find("Hp").gameObject.SetActive(false);
            transform.Find("Exp").gameObject.SetActive(false);
            transform.Find("Level").gameObject.SetActive(false);
            transform.Find("Job").gameObject.SetActive(false);
            transform.Find("Happiness").gameObject.SetActive(false);
            transform.Find("AbilityGrid").gameObject.SetActive(false);

            // Both the atlas and the sprite change because the auto background lives in another
            // atlas. The else branch restores the lobby atlas for a reused row.
            transform.Find("BackGround").GetComponent<UISprite>().atlas = m_pAutoAtlas;
            transform.Find("BackGround").GetComponent<UISprite>().spriteName = "auto_content_box_auto";

            // Positions and pivot are set in both branches because a reused row may have held the
            // other kind of citizen before.
            transform.Find("CitizenImg").transform.localPosition = new Vector3(294.5f, -125f, 0);
            transform.Find("Name").GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
            transform.Find("Name").transform.localPosition = new Vector3(294.5f, -29f, 0);
        }
        else
        {
            transform.Find("Rp").gameObject.SetActive(true);
            transform.Find("Hp").gameObject.SetActive(true);
            transform.Find("Exp").gameObject.SetActive(true);
            transform.Find("Level").gameObject.SetActive(true);
            transform.Find("Job").gameObject.SetActive(true);
            transform.Find("Happiness").gameObject.SetActive(true);
            transform.Find("AbilityGrid").gameObject.SetActive(true);

            transform.Find("BackGround").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big";

            // Rare type 2 or 3 only swaps the sprite suffix. Any other value keeps
            // lobby_content_box_big.
            if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 2)
            {
                transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big_rare";
            }
            else if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 3)
            {
                transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_box_big_uniq";
            }

            transform.Find("CitizenImg").transform.localPosition = new Vector3(79f, -88f, 0);
            transform.Find("Name").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            transform.Find("Name").transform.localPosition = new Vector3(216f, -29f, 0);
        }

        transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 2)
        {
            transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(m_pCellData.m_pCharacterOwn.m_pData.m_iRareType == 3)
        {
            transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // Sex type 2 adds _w to the body sprite and to suit sprites that are not shared between
        // sexes. Every other value uses the base names.
        string strSex = string.Empty;
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iSexType == 2)
        {
            strSex = "_w";
        }

        // Only skin colour ids 1, 2 and 3 set the body sprite here.
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 1)
        {
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + strSex;
        }
        else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 2)
        {
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + strSex;
        }
        else if(m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 3)
        {
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + strSex;
        }

        // Hair is hidden first and shown only for a non-zero hair id, so a citizen without hair
        // does not keep the previous row's hair.
        transform.Find("CitizenImg/Hair").gameObject.SetActive(false);
        if(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId != 0)
        {
            transform.Find("CitizenImg/Hair").gameObject.SetActive(true);
            transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(m_pCellData.m_pCharacterOwn.m_pData.m_iHairId).m_strCitizenResName;
        }

        // Suit and mask overlays are reset before the equipment loop for the same reuse reason.
        // Item types 2 and 3 turn them on, and a suit uses the _w suffix unless its suit data has
        // m_isSexSharing set.
        transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
        for(int i = 0; i < m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; ++i)
        {
            if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 2)
            {
                transform.Find("CitizenImg/Suit").gameObject.SetActive(true);
                if(!ItemManager.GetInst().GetSuitItemDataByItemId(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + strSex;
                }
                else
                {
                    transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if(ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 3)
            {
                transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
                transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }
       
        transform.Find("Name").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.m_pData.m_strName;

        // RP and HP bars are set from the stored values here. Afterwards Update keeps HP and EXP
        // current, but RP changes only on the next UpdateData.
        transform.Find("Rp/Slider").GetComponent<UISlider>().value = ((float)CharacterManager.GetInst().GetNowRp(m_pCellData.m_pCharacterOwn)) / ((float) CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn));
        transform.Find("Rp/Label").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowRp(m_pCellData.m_pCharacterOwn) + " / " + CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn);
        transform.Find("Hp/Slider").GetComponent<UISlider>().value = ((float)m_pCellData.m_pCharacterOwn.m_iHp) / ((float) CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn));
        transform.Find("Hp/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.m_iHp + " / " + CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn);

        // Same level-relative EXP ratio as Update. The level label shows MAX when IsMaxLevel holds
        // for the citizen's exp, and "Lv." plus the level otherwise.
        int iNowLv = CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
        int iBeforeLvExp = (CharacterManager.GetInst().GetCitizenLevelData(iNowLv-1) == null) ? 0 : CharacterManager.GetInst().GetCitizenLevelData(iNowLv-1).m_iNextExp;
        float fExpRatio = ((float)(CharacterManager.GetInst().GetNowExp(m_pCellData.m_pCharacterOwn)-iBeforeLvExp))/((float)(CharacterManager.GetInst().GetCitizenLevelData(iNowLv).m_iNextExp-iBeforeLvExp));
        transform.Find("Exp/Slider").GetComponent<UISlider>().value = fExpRatio;
        if(CharacterManager.GetInst().IsMaxLevel(m_pCellData.m_pCharacterOwn.GetExp()))
        {
            transform.Find("Level").GetComponent<UILabel>().text = "MAX";
        }
        else
        {
            transform.Find("Level").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp());
        }

        // Job and ability labels are reset to light grey before any highlighting, so yellow does
        // not carry over from an earlier row.
        transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_"+m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);
        transform.Find("Job").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
        transform.Find("AbilityGrid/Con/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
        transform.Find("AbilityGrid/Dex/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
        transform.Find("AbilityGrid/Str/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
        transform.Find("AbilityGrid/Luck/AbilityLabel").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);

        // During slot placement or creation, the selected room's data decides the highlights. For
        // a room of type 2, a matching m_iRelationJobId turns the job label yellow, and
        // m_iRelationAbilityType 1 to 4 picks Con, Dex, Str or Luck. The controller's
        // m_pSelectRoom must be set for these list types.
        if(m_pCellData.m_eListType == State.SlotPlace || m_pCellData.m_eListType == State.SlotCreate)
        {
            LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId);
            if(roomData.m_iType == 2)
            {
                if(roomData.m_iRelationJobId == m_pCellData.m_pCharacterOwn.m_pData.m_iJobId)
                {
                    transform.Find("Job").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0.0f);
                }

                if( roomData.m_iRelationAbilityType == 1)
                {
                    transform.Find("AbilityGrid/Con/AbilityLabel").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0.0f);
                }
                else if( roomData.m_iRelationAbilityType == 2)
                {
                    transform.Find("AbilityGrid/Dex/AbilityLabel").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0.0f);
                }
                else if( roomData.m_iRelationAbilityType == 3)
                {
                    transform.Find("AbilityGrid/Str/AbilityLabel").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0.0f);
                }
                else if( roomData.m_iRelationAbilityType == 4)
                {
                    transform.Find("AbilityGrid/Luck/AbilityLabel").GetComponent<UILabel>().color = new Color(1f, 0.92f, 0.0f);
                }
            }
        }

        transform.Find("CitizenImg/Job").gameObject.SetActive(true);
        transform.Find("CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;

        // Happiness shows the current rate with a percent sign; for example, a rate of 72 shows as
        // "72%".
        transform.Find("Happiness").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) + "%";

        // Face priority: any non-zero desire id shows the angry face; otherwise a rate at or below
        // SAD_HAPPINESS shows sad, and anything above it shows happy. The happiness icon below
        // uses the same threshold, so a rate equal to it picks the sad face and the bad icon.
        if(m_pCellData.m_pCharacterOwn.m_iDesireId != 0)
        {
            transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_angry";
        }
        else if(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {
            transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_sad";
        }
        else
        {
            transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_happy";
        }

        if(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
        {
            transform.Find("Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_bad";
        }
        else
        {
            transform.Find("Happiness/Img").GetComponent<UISprite>().spriteName = "lobby_icon_happy_smile";
        }

        // Ability bars divide by maximums parsed as floats from the constants table, while the
        // labels print the raw constant string. Example: Con 12 with a maximum of 20 gives 0.6 and
        // "12/20".
        transform.Find("AbilityGrid/Con/Slider").GetComponent<UISlider>().value = (m_pCellData.m_pCharacterOwn.GetCon() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX")));
        transform.Find("AbilityGrid/Dex/Slider").GetComponent<UISlider>().value = (m_pCellData.m_pCharacterOwn.GetDex() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX")));
        transform.Find("AbilityGrid/Str/Slider").GetComponent<UISlider>().value = (m_pCellData.m_pCharacterOwn.GetStr() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX")));
        transform.Find("AbilityGrid/Luck/Slider").GetComponent<UISlider>().value = (m_pCellData.m_pCharacterOwn.GetLuck() / float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX")));

        transform.Find("AbilityGrid/Con/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetCon() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
        transform.Find("AbilityGrid/Dex/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetDex() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
        transform.Find("AbilityGrid/Str/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetStr() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
        transform.Find("AbilityGrid/Luck/Label").GetComponent<UILabel>().text = m_pCellData.m_pCharacterOwn.GetLuck() + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");
    }

    /// <summary>
    /// Turns on the show block and sets its buttons and state icon. Auto-explore citizens get
    /// neither button. Other citizens get Remove only in the Normal list, and RP cure only in the
    /// PvP list when RP is below maximum. The state icon follows where the citizen is: with no
    /// floor assignment the icon is auto, walk or residence; with a floor, the room type of that
    /// floor picks the icon.
    /// </summary>
    private void NormalSet()
    {
        m_pShowState.SetActive(true);

        if(MapManager.GetInst().IsAutoExploreCharacter(m_pCellData.m_pCharacterOwn.m_iId))
        {
            m_pShowState.transform.Find("RemoveBtn").gameObject.SetActive(false);
            m_pShowState.transform.Find("RpCureBtn").gameObject.SetActive(false);
        }
        else
        {
            if(m_pCellData.m_eListType == State.Normal)
            {
                m_pShowState.transform.Find("RemoveBtn").gameObject.SetActive(true);
            }
            else
            {
                m_pShowState.transform.Find("RemoveBtn").gameObject.SetActive(false);
            }
            m_pShowState.transform.Find("RpCureBtn").gameObject.SetActive(false);

            if(m_pCellData.m_eListType == State.PvP)
            {
                int iMaxRp = CharacterManager.GetInst().GetMaxRp(m_pCellData.m_pCharacterOwn);
                int iNowRp = m_pCellData.m_pCharacterOwn.m_iRp;
                if(iMaxRp > iNowRp)
                {
                    m_pShowState.transform.Find("RpCureBtn").gameObject.SetActive(true);
                }
            }
        }
        
        // The state text comes from CharacterManager whichever icon is chosen below.
        m_pShowState.transform.Find("StateLabel").GetComponent<UILabel>().text = CharacterManager.GetInst().GetNowCharacterState(m_pCellData.m_pCharacterOwn);

        // The lobby atlas is restored before the icon is chosen, because only the auto-explore
        // branch switches to the auto atlas.
        m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().atlas = m_pLobbyAtlas;

        if(RoomManager.GetInst().GetIsCharacterFloorData(m_pCellData.m_pCharacterOwn.m_iId) == null)
        {
            if(MapManager.GetInst().IsAutoExploreCharacter(m_pCellData.m_pCharacterOwn.m_iId))
            {
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().atlas = m_pAutoAtlas;
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "auto_icon_auto";
            }
            else
            {
                // isWaiter starts true and becomes false when the citizen's id is found in the
                // explore wait list. True picks the walk icon and false the residence icon.
                bool isWaiter = true;
                for(int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; ++i)
                {
                    if(PlayerManager.GetInst().m_lExploreWaitList[i].m_iId == m_pCellData.m_pCharacterOwn.m_iId)
                    {
                        isWaiter = false;
                    }
                }
        
                if(isWaiter == true)
                {
                    m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_walk";
                }
                else
                {
                    m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_residence";
                }
            }
        }
        else
        {
            // Room types 1, 2, 4 and 5 pick an icon, type 2 through its m_iTypeKind. For other
            // room types the sprite name is left untouched.
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pCellData.m_pCharacterOwn.m_iId).m_iShelterRoomId);
            if(roomData.m_iType == 1)
            {
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_room";
            }
            else if(roomData.m_iType == 2)
            {
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + roomData.m_iTypeKind;
            }
            else if(roomData.m_iType == 4)
            {
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_bunkergate";
            }
            else if(roomData.m_iType == 5)
            {
                m_pShowState.transform.Find("StateSprite").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_workshop";
            }
        }
    }

    /// <summary>
    /// Only turns on the wait block; its contents are not changed here.
    /// </summary>
    private void WaitSet()
    {
        m_pWaitState.SetActive(true);
    }

    /// <summary>
    /// Builds a room-slot row for the room selected on the controller. The slot counts as open when
    /// the room level entry whose m_iLevel equals the floor's level lists this slot in m_aSlot. A
    /// closed slot shows only LockSlot. For an open slot, the occupant is read from the floor's
    /// m_dWorkSlotList into the cell data. An empty slot shows an empty message for its list type.
    /// An occupied slot draws the portrait, the cancel button and the Create, Product or Live
    /// panel.
    /// </summary>
    private void SlotSet()
    {
        m_pSlotState.SetActive(true);
        // Reset on each call so a reused row does not keep the previous slot's open flag.
        m_isSlotOpen = false;

        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        RoomManager.RoomFloorData pRoomFloorData = pController.m_pSelectRoom.m_pFloorData;

        // The outer break stops at the first level entry matching the floor's level, whether or
        // not the slot was found. The inner break ends the slot scan at the first match.
        for(int i = 0; i < RoomManager.GetInst().GetRoomLevelData(pRoomFloorData.m_iShelterRoomId).Count; ++i)
        {
            if(RoomManager.GetInst().GetRoomLevelData(pRoomFloorData.m_iShelterRoomId)[i].m_iLevel == pRoomFloorData.m_iLevel)
            {
                for(int j = 0; j < RoomManager.GetInst().GetRoomLevelData(pRoomFloorData.m_iShelterRoomId)[i].m_aSlot.Length; ++j)
                {
                    if(m_pCellData.m_pSlotData.m_iSlot == RoomManager.GetInst().GetRoomLevelData(pRoomFloorData.m_iShelterRoomId)[i].m_aSlot[j])
                    {
                        m_isSlotOpen = true;
                        break;
                    }  
                }
                break;
            }
        }

        // All slot sub-panels are hidden before one is chosen, because the row may have shown
        // another slot state before.
        transform.Find("SlotState/Create").gameObject.SetActive(false);
        transform.Find("SlotState/Product").gameObject.SetActive(false);
        transform.Find("SlotState/Live").gameObject.SetActive(false);
        transform.Find("SlotState/EmptySlot").gameObject.SetActive(false);
        transform.Find("SlotState/LockSlot").gameObject.SetActive(false);
        transform.Find("SlotState/CancelBtn").gameObject.SetActive(false);

        if(m_isSlotOpen == true)
        {
            if(pRoomFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot))
            {
                // This writes into the shared cell data object, so GetCharacterOwn and the button
                // handlers then see the occupant.
                m_pCellData.m_pCharacterOwn = pRoomFloorData.m_dWorkSlotList[m_pCellData.m_pSlotData.m_iSlot];
            }
            else
            {
                m_pCellData.m_pCharacterOwn = null;
            }

            if(m_pCellData.m_pCharacterOwn != null)
            {
                m_pSlotState.transform.Find("CancelBtn").gameObject.SetActive(true);

                BaseSet();

                if(m_pCellData.m_eListType == State.SlotCreate)
                {
                    m_pSlotState.transform.Find("Create").gameObject.SetActive(true);

                    // Create rows show the gold bonus as the sum of three parts: the ability-table
                    // bonus for the room's m_iRelationAbilityType (0 for other types), the bonus
                    // for the current happiness rate and the level bonus. Example: 5 + 3 + 2 shows
                    // "+10".
                    int iCreateGold = 0;
                    if(RoomManager.GetInst().GetRoomData(pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == 1)
                    {
                        iCreateGold = CharacterManager.GetInst().GetConData(m_pCellData.m_pCharacterOwn.GetCon()).m_iPlusCreateGold;
                    }
                    else if(RoomManager.GetInst().GetRoomData(pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == 2)
                    {
                        iCreateGold = CharacterManager.GetInst().GetDexData(m_pCellData.m_pCharacterOwn.GetDex()).m_iPlusCreateGold;
                    }
                    else if(RoomManager.GetInst().GetRoomData(pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == 3)
                    {
                        iCreateGold = CharacterManager.GetInst().GetStrData(m_pCellData.m_pCharacterOwn.GetStr()).m_iPlusCreateGold;
                    }
                    else if(RoomManager.GetInst().GetRoomData(pController.m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iRelationAbilityType == 4)
                    {
                        iCreateGold = CharacterManager.GetInst().GetLuckData(m_pCellData.m_pCharacterOwn.GetLuck()).m_iPlusCreateGold;
                    }

                    int iHappinessGold = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(m_pCellData.m_pCharacterOwn));

                    int iLvGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_pCellData.m_pCharacterOwn.GetExp())).m_iPlusCreateGold;

                    m_pSlotState.transform.Find("Create/GoldBtn/Label").GetComponent<UILabel>().text = "+" + (iCreateGold + iHappinessGold + iLvGold);
                }
                else if(m_pCellData.m_eListType == State.SlotProduct)
                {
                    m_pSlotState.transform.Find("Product").gameObject.SetActive(true);
                    m_pSlotState.transform.Find("Product/Item").gameObject.SetActive(false);
                    m_pSlotState.transform.Find("Product/SelectBtn").gameObject.SetActive(false);

                    // A started production shows the product icon and its timer. An idle slot
                    // shows the recipe select button instead, marked New when the NewRecipe player
                    // preference is 1.
                    if(m_pCellData.m_pCharacterOwn.m_isSlotStart)
                    {
                        m_pSlotState.transform.Find("Product/Item").gameObject.SetActive(true);
                        ItemManager.ItemRecipeData recipeData = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);
                        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(recipeData.m_iProductItemId);
                        m_pSlotState.transform.Find("Product/Item/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARACTER_STATE_PRODUCT_ITEM");
                        string spriteName = string.Empty;
                        // Item type 1 uses the item atlas with the item_ prefix. Types 2, 3 and 4
                        // use the inventory atlas with their own prefixes, and any other type
                        // leaves the sprite name empty.
                        if(itemData.m_iType == 1)
                        {
                            m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
                            spriteName = "item_" + itemData.m_strResName;
                        }
                        else
                        {
                            m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
                            if(itemData.m_iType == 2)
                            {
                                spriteName = "inven_" + itemData.m_strResName;
                            }
                            else if(itemData.m_iType == 3)
                            {
                                spriteName = "inven_mask_" + itemData.m_strResName;
                            }
                            else if(itemData.m_iType == 4)
                            {
                                spriteName = "inven_pet_" + itemData.m_strResName;
                            }
                        }
                        m_pSlotState.transform.Find("Product/Item/Item/Img").GetComponent<UISprite>().spriteName = spriteName;

                        // Called here so the timer is already correct before Update takes over on
                        // later frames.
                        ProductRoomSlotUpdate();
                    }
                    else
                    {
                        m_pSlotState.transform.Find("Product/SelectBtn").gameObject.SetActive(true);

                        if(PlayerPrefs.GetInt("NewRecipe", 0) == 1)
                        {
                            m_pSlotState.transform.Find("Product/SelectBtn/New").gameObject.SetActive(true);
                        }
                        else
                        {
                            m_pSlotState.transform.Find("Product/SelectBtn/New").gameObject.SetActive(false);
                        }
                    }
                }
                else if(m_pCellData.m_eListType == State.SlotLive)
                {
                    m_pSlotState.transform.Find("Live").gameObject.SetActive(true);
                    LiveRoomSlotUpdate();
                }
            }
            else
            {
                // The empty-slot message is picked for each of the four slot list types.
                m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(true);
                if(m_pCellData.m_eListType == State.SlotLive)
                {
                    m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LIVE_EMPTY_SLOT");
                }
                else if(m_pCellData.m_eListType == State.SlotGate)
                {
                    m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GATE_EMPTY_SLOT");
                }
                else if(m_pCellData.m_eListType == State.SlotCreate)
                {
                    m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CREATE_EMPTY_SLOT");
                }
                else if(m_pCellData.m_eListType == State.SlotProduct)
                {
                    m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PRODUCT_EMPTY_SLOT");
                }
            }
        }
        else
        {
            m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes a running production slot from server time. Once the elapsed seconds reach the
    /// recipe's m_iNeedTime, it shows the complete button, an empty slider and the COMPLETE text.
    /// Before that it shows the ruby button with the cost (remaining / PRODUCT_ITEM_ACCEL_SECOND +
    /// 1) * PRODUCT_ITEM_ACCEL_RUBY, the remaining fraction and the remaining time. Example: a need
    /// of 600 with 150 elapsed leaves 450 s and a slider of 0.75; with a 300 s step and 5 rubies
    /// the cost is (1+1)*5 = 10.
    /// </summary>
    public void ProductRoomSlotUpdate()
    {
        ItemManager.ItemRecipeData recipeData = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);

        // Both result buttons are hidden first so that one of the two branches below shows exactly
        // one of them.
        m_pSlotState.transform.Find("Product/Item/RubyProductBtn").gameObject.SetActive(false);
        m_pSlotState.transform.Find("Product/Item/CompleteProductBtn").gameObject.SetActive(false);
        if((SubUtill.GetServerTime() - m_pCellData.m_pCharacterOwn.m_iSlotStartTime) >= recipeData.m_iNeedTime)
        {
            m_pSlotState.transform.Find("Product/Item/CompleteProductBtn").gameObject.SetActive(true);
            m_pSlotState.transform.Find("Product/Item/RemainTime/Slider").GetComponent<UISlider>().value = 0;
            m_pSlotState.transform.Find("Product/Item/RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("COMPLETE");
        }
        else
        {
            m_pSlotState.transform.Find("Product/Item/RubyProductBtn").gameObject.SetActive(true);

            int iRemainSecond = recipeData.m_iNeedTime - (SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
            int iRemainRuby = ((iRemainSecond/int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_SECOND")))+1) * (int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_RUBY")));
            m_pSlotState.transform.Find("Product/Item/RubyProductBtn/RubyCount").GetComponent<UILabel>().text = iRemainRuby.ToString();
            m_pSlotState.transform.Find("Product/Item/RemainTime/Slider").GetComponent<UISlider>().value = (float)iRemainSecond/ (float)recipeData.m_iNeedTime;
            m_pSlotState.transform.Find("Product/Item/RemainTime/Label").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(iRemainSecond);
        }
    }

    /// <summary>
    /// Ruby speed-up handler for a running production. It needs a free inventory slot, meaning the
    /// item count is below the capacity of the current inventory level; otherwise it shows the
    /// lack-inventory panel. The cost repeats ProductRoomSlotUpdate's formula at click time. The
    /// player confirms through AccelProductItem when holding at least that many rubies, or else
    /// sees the lack-of-ruby notice.
    /// </summary>
    public void RubyProduct()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        if(InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount)
        {
            int iRemainSecond = ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId).m_iNeedTime - (SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
            int iRemainRuby = ((iRemainSecond/int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_SECOND")))+1) * (int.Parse(GlobalManager.GetInst().GetConstValue("PRODUCT_ITEM_ACCEL_RUBY")));

            if(PlayerManager.GetInst().GetRuby() >= iRemainRuby)
            {
                pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("PRODUCT_ITEM_ACCEL", iRemainRuby.ToString(), LanguageManager.GetInst().GetText("ITEM_"+ItemManager.GetInst().GetItemRecipeData(m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId).m_iProductItemId)), UI_OkCancel.State.AccelProductItem, true);
            }
            else
            {
                pController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
            }
        }
        else
        {
            pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
        }
    }

    /// <summary>
    /// Collects a finished product through the web request with the citizen's recipe id. It uses
    /// the same inventory capacity check as RubyProduct, and the citizen is selected on the
    /// controller before either outcome.
    /// </summary>
    public void ProductComplete()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;


        if(InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount)
        {
            pController.m_pLobbyWebRequest.ProductItem(false, m_pCellData.m_pCharacterOwn.m_iProductItemRecipeId);
        }
        else
        {
            pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("LACK_INVENTORY"), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3", UI_ImgOkCanel.State.LackInventory);
        }
    }

    /// <summary>
    /// Cancel button of an occupied slot. Non-production slots leave at once through RoomSlotExit,
    /// and production slots go through SlotProductCancel.
    /// </summary>
    public void SlotCancel()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        if(m_pCellData.m_eListType != State.SlotProduct)
        {
            pController.m_pLobbyWebRequest.RoomSlotExit(false);
        }
        else
        {
            SlotProductCancel();
        }
    }

    /// <summary>
    /// A production that has already started needs confirmation through ProductCancel, while an
    /// idle production slot is left at once. This relies on SlotCancel having set
    /// m_pSelectCharacter.
    /// </summary>
    private void SlotProductCancel()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        if(m_pCellData.m_pCharacterOwn.m_isSlotStart)
        {
            pController.OpenOkCancelPanel( LanguageManager.GetInst().GetText("PRODUCT_ITEM_CANCEL"), UI_OkCancel.State.ProductCancel, true );
        }
        else
        {
            pController.m_pLobbyWebRequest.RoomSlotExit(false);
        }
    }

    /// <summary>
    /// Sets the selected citizen before the room panel closes and the recipe list opens.
    /// </summary>
    public void SelectItemRecipe()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
        pController.CloseRoomPanel();
        pController.OpenItemRecipeList(true);
    }

    /// <summary>
    /// Remove button on Normal rows. It counts the player's characters whose data m_iGrade is 2 and
    /// refuses with CITIZEN_MINIMUM unless that count is above 1. A locked citizen gets
    /// LOCK_CHARACTER. Otherwise it selects the citizen and opens the banish confirmation with the
    /// banish points and an isListKick flag.
    /// </summary>
    public void RemoveCharacter()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        int iCount = 0;
        for(int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                iCount += 1;
            }
        }

        if(iCount > 1)
        {
            if(!CharacterManager.GetInst().isLockCitizen(m_pCellData.m_pCharacterOwn.m_iId))
            {
                pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;
                System.Net.Json.JsonObjectCollection pJson = new System.Net.Json.JsonObjectCollection();
                pJson.Add(new System.Net.Json.JsonBooleanValue("isListKick", true));
                int iBanishPoint = CharacterManager.GetInst().GetCharacterBanishPoint(pController.m_pSelectCharacter);
                pController.m_pFeedBackPanel.OpenBanishOkCancelPanel( LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), LanguageManager.GetInst().GetText("GET_BANISH_POINT", iBanishPoint.ToString()), UI_BanishOkCancel.State.CitizenKick, pJson);
            }
            else
            {
                pController.OpenOkPanel(LanguageManager.GetInst().GetText("LOCK_CHARACTER"),UI_Ok.State.Normal);
            }
        }
        else
        {
            pController.OpenOkPanel(LanguageManager.GetInst().GetText("CITIZEN_MINIMUM"),UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// Banish for an income-wait citizen. It has no count or lock check, and the confirmation uses
    /// WaitCitizenKick instead of CitizenKick.
    /// </summary>
    public void RemoveWaitCharacter()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        System.Net.Json.JsonObjectCollection pJson = new System.Net.Json.JsonObjectCollection();
        pJson.Add(new System.Net.Json.JsonBooleanValue("isListKick", true));
        int iBanishPoint = CharacterManager.GetInst().GetCharacterBanishPoint(pController.m_pSelectCharacter);
        pController.m_pFeedBackPanel.OpenBanishOkCancelPanel( LanguageManager.GetInst().GetText("CITIZEN_BANISH_1"), LanguageManager.GetInst().GetText("GET_BANISH_POINT", iBanishPoint.ToString()), UI_BanishOkCancel.State.WaitCitizenKick, pJson);
    }

    /// <summary>
    /// Recomputes the ruby price the way LiveRoomSlotUpdate shows it. It opens the
    /// CitizenHpAccelCure confirmation when the player holds enough rubies, or the lack-of-ruby
    /// notice otherwise.
    /// </summary>
    public void RubyHpCure()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        int iRemainSecond = (CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)-m_pCellData.m_pCharacterOwn.m_iHp)*int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
        int iSecond = iRemainSecond - (SubUtill.GetServerTime()-m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
        int iRemainRuby = ((iSecond/int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")))+1) * (int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY")));

        if(PlayerManager.GetInst().GetRuby() >= iRemainRuby)
        {
            pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("CITIZEN_HP_ACCEL_CURE", iRemainRuby.ToString(), m_pCellData.m_pCharacterOwn.m_pData.m_strName), UI_OkCancel.State.CitizenHpAccelCure, true);
        }
        else
        {
            pController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// Moves a waiting citizen inside. While the tutorial is enabled it only advances the tutorial
    /// step. Otherwise it calls CitizenConvertInside while the room-based citizen maximum exceeds
    /// GetNowCharacterCount(2), and shows the population warning once that count has reached the
    /// maximum.
    /// </summary>
    public void InComeRoom()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
        else if(RoomManager.GetInst().GetCitizenMaxCount() > CharacterManager.GetInst().GetNowCharacterCount(2))
        {
            pController.m_pLobbyWebRequest.CitizenConvertInside(m_pCellData.m_pCharacterOwn.m_iId);
        }
        else
        {
            pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_2_MAIN"), LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_2_WARNING"), "lobby_1_caution_2", UI_ImgOkCanel.State.LackPopulation);
        }
    }

    /// <summary>
    /// Row click handler that branches on the list type, after first storing the row's citizen
    /// (null for an empty slot) as m_pSelectCharacter. Slot rows act only when the slot is open and
    /// unoccupied: they remember the slot, close the room panel and open the citizen list in the
    /// matching panel state. Other rows ignore auto-explore citizens, then open an info, explore or
    /// warning view, send a slot entry, or toggle the PvP selection.
    /// </summary>
    void OnClick()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pSelectCharacter = m_pCellData.m_pCharacterOwn;

        if(m_pCellData.m_eListType == State.SlotCreate || m_pCellData.m_eListType == State.SlotLive || m_pCellData.m_eListType == State.SlotProduct || m_pCellData.m_eListType == State.SlotGate)
        {
            // m_isSlotOpen comes from the last SlotSet, so clicks on locked slots do nothing.
            if(m_isSlotOpen == true)
            {
                SoundManager.Instance.PlayShot("uw_button");

                // Occupied slots are handled by their own buttons and not by the row click.
                if(pController.m_pSelectRoom.m_pFloorData.m_dWorkSlotList.ContainsKey(m_pCellData.m_pSlotData.m_iSlot) == false)
                {
                    pController.m_pSelectSlot = m_pCellData.m_pSlotData;
                    pController.CloseRoomPanel();

                    if(m_pCellData.m_eListType == State.SlotCreate)
                    {
                        pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Create, true);
                    }
                    else if(m_pCellData.m_eListType == State.SlotLive)
                    {
                        pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Live, true);
                    }
                    else if(m_pCellData.m_eListType == State.SlotProduct)
                    {
                        pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Product, true);
                    }
                    else if(m_pCellData.m_eListType == State.SlotGate)
                    {
                        pController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.Gate, true);
                    }
                }
            }
        }
        else
        {
            // In every list type that is not a slot type, clicks on auto-explore citizens are
            // ignored.
            if(MapManager.GetInst().IsAutoExploreCharacter(pController.m_pSelectCharacter.m_iId) == true)
            {
                return;
            }
            
            if(m_pCellData.m_eListType == State.Normal)
            {
                // A Normal citizen in the explore wait list opens the explore return list; any
                // other citizen opens its info panel. The citizen list panel is hidden before the
                // next panel opens.
                if(PlayerManager.GetInst().m_lExploreWaitList.Contains(m_pCellData.m_pCharacterOwn))
                {
                    pController.m_pCitizenListPanel.SetActive(false);
                    pController.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.ListSelect);
                }
                else
                {
                    pController.m_pCitizenListPanel.SetActive(false);
                    pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ListSelect);
                }
            }
            else if(m_pCellData.m_eListType == State.InComeWait)
            {
            }
            else if(m_pCellData.m_eListType == State.SlotPlace)
            {
                // SlotPlace sends the slot entry request directly, with the citizen already
                // selected above.
                pController.m_pLobbyWebRequest.RoomSlotEntry(true);
            }
            else if(m_pCellData.m_eListType == State.Explore)
            {
                SoundManager.Instance.PlayShot("uw_button");
                // Exploring needs at least half of maximum HP, where the half uses integer
                // division. Example: a maximum of 51 gives 25, so 25 HP passes.
                if(CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn) >= (CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn)/2))
                {
                    pController.m_pCitizenListPanel.SetActive(false);
                    pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ExploreSelect);
                }
                else
                {
                    pController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_1_MAIN"), LanguageManager.GetInst().GetText("WARNING_OK_CANCEL_1_WARNING"), "lobby_1_caution_1", UI_ImgOkCanel.State.ExploreLackHp);
                }

                // The tutorial advances after the HP decision, whichever panel opened.
                if (TutorialManager.Instance.isEnable)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else if(m_pCellData.m_eListType == State.ExploreWait)
            {
                pController.m_pCitizenListPanel.SetActive(false);
                pController.OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.Type.Normal, LobbyScene_ExploreReturnPanel.PanelState.ListSelect);
                if(TutorialManager.Instance.isEnable)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else if(m_pCellData.m_eListType == State.PvP)
            {
                SoundManager.Instance.PlayShot("uw_button");
                // A click toggles the citizen in the PvP selection, and the list is capped at 5
                // entries. A click that would add a sixth is ignored. In both cases the highlight
                // is refreshed from the list.
                if(pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn))
                {
                    pController.m_pSelectCharacterList.Remove(m_pCellData.m_pCharacterOwn);
                }
                else
                {
                    if(pController.m_pSelectCharacterList.Count < 5)
                    {
                        pController.m_pSelectCharacterList.Add(m_pCellData.m_pCharacterOwn);
                    }
                }

                transform.Find("selected").gameObject.SetActive(pController.m_pSelectCharacterList.Contains(m_pCellData.m_pCharacterOwn));
            }
            else if(m_pCellData.m_eListType == State.AutoExploreAlram || m_pCellData.m_eListType == State.AutoExploreMapSelect)
            {
                // Auto explore needs full HP. Anything below maximum shows
                // AUTO_EXPLORE_HP_CONDITION and stops there.
                if(CharacterManager.GetInst().GetNowHp(m_pCellData.m_pCharacterOwn) < CharacterManager.GetInst().GetMaxHp(m_pCellData.m_pCharacterOwn))
                {
                    pController.OpenOkPanel(LanguageManager.GetInst().GetText("AUTO_EXPLORE_HP_CONDITION"), UI_Ok.State.Normal);
                    return;
                }
                // Closes only the auto explore list panel before the info panel opens in the
                // matching state.
                pController.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().CloseOnlyPanel();
                pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.AutoExpore);
            }
            else if(m_pCellData.m_eListType == State.ChallengeExplore)
            {
                pController.m_pAutoExploreCitizenListPanel.GetComponent<LobbyScene_AutoExploreCitizenListPanel>().CloseOnlyPanel();
                pController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ChallengeExplore);
            }
        }
    }

    /// <summary>
    /// Opens the room panel's gold production info for this row's citizen.
    /// </summary>
    public void OpenGoldProductInfo()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().OpenProductGoldInfo(m_pCellData.m_pCharacterOwn);
    }

    /// <summary>
    /// Returns the list type. Like the other getters, it needs UpdateData to have run first.
    /// </summary>
    public State GetCotentType()
    {
        return m_pCellData.m_eListType;
    }
}
