/*
 * Drives one reusable row in a scrollable list of mutation characters, rebuilding it from a
 * MutationListItemCellData each time the scroll view hands the row new data. The list type picks
 * the layout. Waiting rows show the portrait plus the wait controls. Slot rows check the selected
 * room's current level to show a locked, empty or occupied slot. SlotCure rows show only the
 * portrait. While a slot row holds a character and the tutorial is off, Update re-runs
 * CureStateCheck every frame so the timer, ruby cost and buttons follow server time. The click and
 * button handlers write the row's character, and sometimes its slot, into the scene's
 * LobbyScene_Controller before they open a panel or call a web request.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_MutationListContent : UIReuseScrollViewCell {
    /// <summary>
    /// Chooses which layout UpdateData builds and how OnClick reacts; each row reads it from its
    /// cell data.
    /// </summary>
    public enum State {
        Slot,
        SlotCure,
        InComeWait
    }

    /// <summary>
    /// Data the scroll view passes to a row. For Slot rows m_pSlotData names the slot, and SlotSet
    /// overwrites m_pCharacterOwn with that slot's occupant. For InComeWait and SlotCure rows
    /// m_pCharacterOwn must be non-null, because BaseSet reads it without a check.
    /// </summary>
    public class MutationListItemCellData : IReuseCellData {
        public int m_iIndex;

        public CharacterManager.CharacterOwn m_pCharacterOwn;
        public LobbyScene_MutationListContent.State m_eListType;
        public RoomManager.RoomSlotData m_pSlotData;

        public int Index {
            get { return this.m_iIndex; }
            set { this.m_iIndex = value; }
        }
    }

    /// <summary>
    /// Data currently shown. It becomes null when UpdateData receives data of another type, and
    /// then Update does nothing.
    /// </summary>
    private LobbyScene_MutationListContent.MutationListItemCellData m_pCellData;

    /// <summary>
    /// Grid that receives one copy of the m_pPollutionLevel prefab for each starting pollution
    /// level in BaseSet.
    /// </summary>
    public UIGrid m_pPollutionLevelGrid;
    public GameObject m_pPollutionLevel;

    /// <summary>
    /// Found by name in UpdateData and hidden there before the list type turns one on, so a
    /// recycled row never keeps the previous row's layout.
    /// </summary>
    private GameObject m_pWaitState;
    private GameObject m_pSlotState;

    /// <summary>
    /// Set by SlotSet when the slot number appears in the room's current level slot array. OnClick
    /// ignores slot rows where it is false.
    /// </summary>
    private bool m_isSlotOpen;


    public LobbyScene_MutationListContent.MutationListItemCellData GetCellData() {
        return this.m_pCellData;
    }

    public CharacterManager.CharacterOwn GetCharacterOwn() {
        return this.m_pCellData.m_pCharacterOwn;
    }

    /// <summary>
    /// Called when the scroll view assigns data to this reused row. If CellData is of another type,
    /// the stored data becomes null and the visuals are left as they were.
    /// </summary>
    public override void UpdateData(IReuseCellData CellData) {
        LobbyScene_MutationListContent.MutationListItemCellData tItem = CellData as LobbyScene_MutationListContent.MutationListItemCellData;

        this.m_pCellData = tItem;
        if (tItem == null) {
            return ;
        }

        this.m_pWaitState = this.transform.Find("WaitState").gameObject;
        this.m_pSlotState = this.transform.Find("SlotState").gameObject;
        this.m_pWaitState.SetActive(false);
        this.m_pSlotState.SetActive(false);

        // InComeWait draws the portrait and then the wait controls. Slot leaves SlotSet to find
        // the occupant, and SlotSet calls BaseSet only for an occupied slot. SlotCure draws the
        // portrait only.
        if(this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.InComeWait) {
            this.BaseSet();
            this.WaitSet();
        }else if(this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.Slot) {
            this.SlotSet();
        } else if (this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.SlotCure) {
            this.BaseSet();
        }
    }


    /// <summary>
    /// Only slot rows with an occupant refresh, and only outside the tutorial. During the tutorial
    /// the timer stays as SlotSet last drew it.
    /// </summary>
    void Update() {
        if (!TutorialManager.Instance.isEnable && this.m_pCellData != null) {
            if(this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.Slot && this.m_pCellData.m_pCharacterOwn != null) {
                this.CureStateCheck();
            }
        }
    }


    /// <summary>
    /// Builds the portrait from layered sprites and fills the name, job and pollution display from
    /// m_pCharacterOwn. Sex type 2 adds "_w" to the body and non-shared suit sprite names, so skin
    /// id 2 with sex type 2 gives "thumbnail_mu_asian_w". A skin id outside 1 to 3 leaves the body
    /// sprite from the row's previous use.
    /// </summary>
    private void BaseSet () {
        string tPostFix = string.Empty;
        if (this.m_pCellData.m_pCharacterOwn.m_pData.m_iSexType == 2) {
            tPostFix = "_w";
        }

        if (this.m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 1) {
            //white
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + tPostFix;
        } else if (this.m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 2) {
            //yellow
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + tPostFix;
        } else if (this.m_pCellData.m_pCharacterOwn.m_pData.m_iSkinColorId == 3) {
            //black
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + tPostFix;
        }

        //hair
        this.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
        // Hair id 0 means no hair layer. The layer is hidden just above first, so a recycled row
        // drops the old hair.
        if (this.m_pCellData.m_pCharacterOwn.m_pData.m_iHairId != 0) {
            this.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            this.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(this.m_pCellData.m_pCharacterOwn.m_pData.m_iHairId).m_strMutationResName;
        }

        //face
        this.transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_mu_" + CharacterManager.GetInst().GetFaceData(this.m_pCellData.m_pCharacterOwn.m_pData.m_iFaceId).m_strMutationResName + "_happy";

        // Suit and mask start hidden and come on only for a matching equipped item. If several
        // items of one type are equipped, the last one in the list sets the sprite.
        this.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        this.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);

        //wear
        for (int i = 0; i < this.m_pCellData.m_pCharacterOwn.m_lEquipItem.Count; i++) {
            // GetHashCode on an int-based enum returns its numeric value, so this compares the
            // item's type number with the Suit member.
            if (ItemManager.GetInst().GetItemData(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == ItemManager.Type.Suit.GetHashCode()) {
                this.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);
                // Suits not shared between sexes have one sprite per sex, so the postfix is
                // appended. Shared suits use the bare resource name.
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing) {
                    this.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + tPostFix;
                } else {
                    this.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            } else if (ItemManager.GetInst().GetItemData(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == ItemManager.Type.Mask.GetHashCode()) {
                this.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                this.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mu_mask_" + ItemManager.GetInst().GetItemData(this.m_pCellData.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        this.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + this.m_pCellData.m_pCharacterOwn.m_pData.m_strName;
        // The job text comes from the language key "JOB_" plus the job id, and the same id picks
        // both job icons below.
        this.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + this.m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);
        this.transform.Find("JobIcon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + this.m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;
        this.transform.Find("JobIcon/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + this.m_pCellData.m_pCharacterOwn.m_pData.m_iJobId);
        this.transform.Find("CitizenImg/Job").gameObject.SetActive(true);
        this.transform.Find("CitizenImg/Job").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + this.m_pCellData.m_pCharacterOwn.m_pData.m_iJobId;
        // Shows remaining pollution over the starting level. For example, a start of 5 with 2
        // cures gives "3 / 5".
        this.transform.Find("PollutionLabel").GetComponent<UILabel>().text = (this.m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel - this.m_pCellData.m_pCharacterOwn.m_iCureCount ) + " / " + this.m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel;

        // Empties the grid by destroying child 0 once for each child counted at the start.
        // DestroyImmediate detaches each child at once, so index 0 is always the next one left. A
        // deferred Destroy would keep it in place until the end of the frame.
        for (int i = 0, length = this.m_pPollutionLevelGrid.transform.childCount; i < length; i++) {
            Transform child = this.m_pPollutionLevelGrid.transform.GetChild(0);
            GameObject.DestroyImmediate(child.gameObject);
        }

        // Adds one marker for each starting level, whatever the cure count. Reposition then lays
        // the new children out.
        for (int i = 0; i < this.m_pCellData.m_pCharacterOwn.m_pData.m_iStartPollutionLevel; i++) {
            NGUITools.AddChild(this.m_pPollutionLevelGrid.gameObject, this.m_pPollutionLevel);
        }

        this.m_pPollutionLevelGrid.GetComponent<UIGrid>().Reposition();

    }

    /// <summary>
    /// Runs after BaseSet for waiting rows: it hides the job label and shows the wait-state group.
    /// </summary>
    private void WaitSet() {
        this.transform.Find("Job").gameObject.SetActive(false);
        this.m_pWaitState.SetActive(true);
    }


    /// <summary>
    /// Needs the controller's m_pSelectRoom to be set, because slot availability and the occupant
    /// both come from that room's floor data.
    /// </summary>
    public void SlotSet() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        this.m_pSlotState.SetActive(true);

        //Slot Default State
        this.m_isSlotOpen = false;

        RoomManager.RoomFloorData pFloorData = tController.m_pSelectRoom.m_pFloorData;
        List<RoomManager.RoomLevelData> tList = RoomManager.GetInst().GetRoomLevelData(pFloorData.m_iShelterRoomId);
        // The slot counts as open when its number is in the current level's slot array. For
        // example, with an array of [1, 2], slot 3 shows as locked.
        for (int i = 0; i < RoomManager.GetInst().GetRoomNowLevelData(pFloorData).m_aSlot.Length; i++) {
            if (this.m_pCellData.m_pSlotData.m_iSlot == RoomManager.GetInst().GetRoomNowLevelData(pFloorData).m_aSlot[i]) {
                this.m_isSlotOpen = true;
            }
        }

        // Hides every button and slot marker first. CureStateCheck or one of the branches below
        // then turns on the ones that apply.
        this.m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
        this.m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
        this.m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);

        this.m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(false);
        this.m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(false);

        if (this.m_isSlotOpen) {
            // The occupant is taken from the floor's work-slot dictionary and written into the
            // cell data, replacing what the data carried. Update and the button handlers then use
            // it.
            if(pFloorData.m_dWorkSlotList.ContainsKey(this.m_pCellData.m_pSlotData.m_iSlot)) {
                this.m_pCellData.m_pCharacterOwn = pFloorData.m_dWorkSlotList[this.m_pCellData.m_pSlotData.m_iSlot];
            } else {
                this.m_pCellData.m_pCharacterOwn = null;
            }

            if (this.m_pCellData.m_pCharacterOwn != null) {

                this.BaseSet();
                // Occupied slot rows keep the job label but hide the job icon that BaseSet just
                // filled.
                this.transform.Find("Job").gameObject.SetActive(true);
                this.transform.Find("JobIcon").gameObject.SetActive(false);

                this.CureStateCheck();
            } else {
                this.m_pSlotState.transform.Find("EmptySlot").gameObject.SetActive(true);
                this.m_pSlotState.transform.Find("EmptySlot/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CURE_EMPTY_SLOT");
            }
        } else {
            this.m_pSlotState.transform.Find("LockSlot").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Needs a non-null m_pCharacterOwn and handles three cases. If the whole cure is complete,
    /// only the change button shows. If the current cure step is done, only the next-cure button
    /// shows. Otherwise a countdown shows with the ruby speed-up button.
    /// </summary>
    private void CureStateCheck() {
        if (!CharacterManager.GetInst().GetIsCureComplete(this.m_pCellData.m_pCharacterOwn)) {
            if (CharacterManager.GetInst().GetIsCure(this.m_pCellData.m_pCharacterOwn)) {
                this.m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = 0f;
                this.m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("COMPLETE");
                this.m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
                this.m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(true);
                this.m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);
            } else {
                // Remaining seconds are the cure time of the next step (m_iCureCount + 1) minus
                // the seconds since the slot started, by server time. For example, a cure time of
                // 600 started 150 seconds ago leaves 450.
                int tRemainTime = CharacterManager.GetInst().GetMutationCureData(this.m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime - (SubUtill.GetServerTime() - this.m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
                // The slider shows the fraction still remaining, so 450 of 600 gives 0.75 and the
                // bar shrinks toward 0.
                this.m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = (float)tRemainTime / (float)CharacterManager.GetInst().GetMutationCureData(this.m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime;
                this.m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(tRemainTime);
                this.m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(true);
                this.m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
                this.m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(false);
                // Charges POLLUTION_CURE_ACCEL_RUBY for each started block of
                // POLLUTION_CURE_ACCEL_SECOND seconds, using integer division plus one. With 450
                // seconds left, 300-second blocks and 2 rubies per block, the cost is (1 + 1) * 2
                // = 4. RubyCure repeats this formula for its affordability check.
                int tRubyCount = (int)(tRemainTime / int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_RUBY"));
                // The tutorial shows a cost of 0 instead of the computed count.
                if(TutorialManager.Instance.isEnable) {
                    this.m_pSlotState.transform.Find("RubyCureBtn/RubyCount").GetComponent<UILabel>().text = "0";
                } else {
                    this.m_pSlotState.transform.Find("RubyCureBtn/RubyCount").GetComponent<UILabel>().text = tRubyCount.ToString();
                }
               
            }
        } else {
            //Change Complete
            this.m_pSlotState.transform.Find("CureTimeBar").Find("Slider").GetComponent<UISlider>().value = 0f;
            // Once the cure is complete, the bar is emptied and only the citizen change button
            // stays visible.
            this.m_pSlotState.transform.Find("CureTimeBar").Find("RemainTime").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_CHANGE");
            this.m_pSlotState.transform.Find("RubyCureBtn").gameObject.SetActive(false);
            this.m_pSlotState.transform.Find("NextCureBtn").gameObject.SetActive(false);
            this.m_pSlotState.transform.Find("CitizenChangeBtn").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Click handler. For every list type it first stores this row's character as the controller's
    /// selection.
    /// </summary>
    private void OnClick() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
       
        if (this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.SlotCure) {
            // At tutorial step 3700 the click only advances the tutorial. Otherwise it sends the
            // slot entry request with the selection just set.
            if(TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() == 3700) {
                TutorialManager.Instance.NextStep();
            } else {
                tController.m_pLobbyWebRequest.RoomSlotEntry(true);
            }
        }else if(this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.InComeWait) {

        } else if (this.m_pCellData.m_eListType == LobbyScene_MutationListContent.State.Slot) {
            SoundManager.Instance.PlayShot("uw_button");

            // Only open, empty slots react to a click; occupied slots work through their own
            // buttons.
            if (this.m_isSlotOpen) {
                if (!tController.m_pSelectRoom.m_pFloorData.m_dWorkSlotList.ContainsKey(this.m_pCellData.m_pSlotData.m_iSlot)) {
                    int tCnt = 0;

                    // Counts waiting characters of Mutation grade. With none, a message replaces
                    // the selection panel.
                    for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++) {
                        if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == CharacterManager.Grade.Mutation.GetHashCode()) {
                            tCnt++;
                        }
                    }

                    if (tCnt != 0) {
                        // Stores the slot, then swaps the room panel for the mutation list in Cure
                        // mode so a waiting mutation can be chosen for this slot.
                        tController.m_pSelectSlot = this.m_pCellData.m_pSlotData;
                        tController.CloseRoomPanel();
                        tController.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.Cure, true);

                        if(TutorialManager.Instance.isEnable) {
                            TutorialManager.Instance.NextStep();
                        }

                    } else {
                        tController.OpenOkPanel(LanguageManager.GetInst().GetText("MUTATION_NOT_EXIST"), UI_Ok.State.Normal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends this row's character into the first free shelter slot it can find. Floors are searched
    /// in list order, skipping locked floors and rooms that are not shelters, and slots are
    /// searched in current-level order.
    /// </summary>
    public void InRoom() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        bool tIsOpen = false;

        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++) {
            RoomManager.RoomFloorData pFloorData = RoomManager.GetInst().m_lRoomFloorData[i];
            if (!pFloorData.m_isLock) {
                if (RoomManager.GetInst().GetRoomData(pFloorData.m_iShelterRoomId).m_iType == RoomManager.RoomType.Shelter.GetHashCode()) {
                    RoomManager.RoomLevelData pLevelData = RoomManager.GetInst().GetRoomNowLevelData(pFloorData);
                    for (int j = 0; j < pLevelData.m_aSlot.Length; j++) {
                        // The first level slot missing from the work-slot dictionary is the
                        // floor's only candidate. The break below stops checking this floor even
                        // when no slot data matched, so the search then moves on to the next
                        // floor.
                        if (!RoomManager.GetInst().m_lRoomFloorData[i].m_dWorkSlotList.ContainsKey(pLevelData.m_aSlot[j])) {
                            List<RoomManager.RoomSlotData> tSlotList = RoomManager.GetInst().GetRoomSlotData(pFloorData.m_iId);
                            for (int k = 0; k < tSlotList.Count; k++) {
                                if (tSlotList[k].m_iSlot == pLevelData.m_aSlot[j]) {
                                    tIsOpen = true;
                                    // Stores the room and slot that RoomSlotEntry will use.
                                    tController.m_pSelectRoom = tController.GetRoomById(pFloorData.m_iId);
                                    tController.m_pSelectSlot = tSlotList[k];
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            // Stops the floor loop once a slot has been found. The two breaks above leave only the
            // inner loops.
            if (tIsOpen) {
                break;
            }
        }

        if (tIsOpen) {
            tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
            // Sends the entry request with the selected room, slot and character.
            tController.m_pLobbyWebRequest.RoomSlotEntry(false);
        } else {
            // When no free slot is found, this check picks the message. An unlocked shelter that
            // is full gives the slot-shortage text; no unlocked shelter gives the unlock text. The
            // tutorial advances in both cases.
            bool isExist = false;
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++) {
                if(!RoomManager.GetInst().m_lRoomFloorData[i].m_isLock) {
                    if(RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == RoomManager.RoomType.Shelter.GetHashCode()) {
                        isExist = true;
                        break;
                    }
                }
            }

            if (isExist) {
                tController.OpenOkPanel(LanguageManager.GetInst().GetText("CURE_SHELTER_SLOT_LACK"), UI_Ok.State.Normal);
            } else {
                tController.OpenOkPanel(LanguageManager.GetInst().GetText("CURE_SHELTER_UNLOCK"), UI_Ok.State.Normal);
            }

            if (TutorialManager.Instance.isEnable) {
                TutorialManager.Instance.NextStep();
            }
        }
    }

    /// <summary>
    /// Only selects the character and opens a confirmation in the CureMutationKick state. The
    /// removal itself depends on that panel.
    /// </summary>
    public void RemoveSlotCharacter() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
        tController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_CURE_CANCEL"), UI_OkCancel.State.CureMutationKick, true, null);
    }

    /// <summary>
    /// Selects the waiting character and opens the banish confirmation in the WaitMutationKick
    /// state.
    /// </summary>
    public void RemoveWaitCharacter() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
        tController.m_pFeedBackPanel.OpenBanishOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_BANISH"), LanguageManager.GetInst().GetText("MUTATION_BANISH_POINT_NOT_GET"), UI_BanishOkCancel.State.WaitMutationKick, null);
    }

    /// <summary>
    /// Sets both selection fields and works out the ruby cost again from the server time at the
    /// click, using the same formula as CureStateCheck.
    /// </summary>
    public void RubyCure() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
        tController.m_pSelectSlot = this.m_pCellData.m_pSlotData;
        int tRemainTime = CharacterManager.GetInst().GetMutationCureData(this.m_pCellData.m_pCharacterOwn.m_iCureCount + 1).m_iCureTime - (SubUtill.GetServerTime() - this.m_pCellData.m_pCharacterOwn.m_iSlotStartTime);
        int tRubyCount = (int)(tRemainTime / int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("POLLUTION_CURE_ACCEL_RUBY"));

        // In the tutorial the click only advances it, with no ruby check. Otherwise, enough rubies
        // opens a confirmation showing the cost and name, and too few shows the shortage message.
        if(TutorialManager.Instance.isEnable) {
            TutorialManager.Instance.NextStep();
        } else {
            if (PlayerManager.GetInst().GetRuby() >= tRubyCount) {
                tController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MUTATION_POLLUTION_LEVEL_ACCEL_CURE", tRubyCount.ToString(), this.m_pCellData.m_pCharacterOwn.m_pData.m_strName), UI_OkCancel.State.MutationPollutionLevelAccelCure, true, null);
            } else {
                tController.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
            }
        }
    }

    /// <summary>
    /// Handler for the buttons that CureStateCheck shows. A finished cure step sends the next cure
    /// request. A step still running does nothing here. A completed cure tries to change the
    /// citizen.
    /// </summary>
    public void Cure() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        tController.m_pSelectCharacter = this.m_pCellData.m_pCharacterOwn;
        tController.m_pSelectSlot = this.m_pCellData.m_pSlotData;

        if(!CharacterManager.GetInst().GetIsCureComplete(this.m_pCellData.m_pCharacterOwn)) {
            //Cure
            if(CharacterManager.GetInst().GetIsCure(this.m_pCellData.m_pCharacterOwn)) {
                tController.m_pLobbyWebRequest.CureMutation(false, false);
            }
        } else{
            int tCnt = 0;

            // Counts waiting characters of Facility grade. The change goes ahead only while that
            // count is below MAX_OUTSIDE_CHARACTER_CNT; otherwise the full-list warning opens. In
            // the tutorial, the tutorial only advances.
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++) {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == CharacterManager.Grade.Facility.GetHashCode()) {
                    tCnt++;
                }
            }

            if (TutorialManager.Instance.isEnable) {
                TutorialManager.Instance.NextStep();
            } else {
                if (tCnt < int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"))) {
                    //ChangeComplete
                    tController.m_pLobbyWebRequest.ChangeMutation(false);
                } else {
                    tController.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL"), LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL_WARNING"), "lobby_1_caution_5", UI_ImgOkCanel.State.LackCitizenList);
                }
            }
        }
    }


}
