/*
 * Shows the items and rescued characters that a returning explorer carries, lets the player pick
 * counts for a bundle sale or fuel conversion, and confirms the return. OpenPanel caches the scene
 * controller, stores the sell type and panel state, and calls UpdatePanel, which rebuilds the list
 * rows from the selected character. The bundle buttons change m_eType, and PanelStateUpdate then
 * reconfigures the bundle bar and the item rows, while UpdateBundleTotal sums the chosen counts.
 * BundleOkBtn gathers the counts into m_dBundleList and either sends the request or opens a
 * warning, whose confirmation step BundleOk sends that same list. Most methods read m_pLobbyScene,
 * which only OpenPanel assigns, so OpenPanel must run first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class LobbyScene_ExploreReturnPanel : MonoBehaviour {

    /// <summary>
    /// Assigned only in OpenPanel; every method except CloseOnlyPanel reads it, so they assume the
    /// panel was opened through OpenPanel.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;


    //리스트 영역
    public UITable m_pExploreReturnListTable;
    public GameObject m_pItemListContent;
    public GameObject m_pMutationListContent;

    //묶음 판매 셋팅
    public GameObject m_pBundleBtn;
    public GameObject m_pBundleBack;
    /// <summary>
    /// Recomputed from zero by UpdateBundleTotal on each call and shown in the bundle bar's label.
    /// </summary>
    private int m_iBundleTotalValue;


    /// <summary>
    /// Bundle mode. Normal hides the bundle bar, while Sell and Fuel show it and pick which price
    /// UpdateBundleTotal and BundleOkBtn use.
    /// </summary>
    private Type m_eType;
    /// <summary>
    /// Read by ClosePanel to decide how the waiting-citizen list is reopened.
    /// </summary>
    private PanelState m_ePanelState;

    [HideInInspector]
    public Dictionary<int, int> m_dBundleList;

    //패널 스테이트
    public enum PanelState : int
    {
        ListSelect = 0,
        DirectSelect = 1
    }
    //판매타입
    public enum Type : int
    {
        Sell = 0,   //판매
        Fuel = 1,   //연료
        /// <summary>
        /// Takes the value 2 implicitly.
        /// </summary>
        Normal  //판매또는연료
    }
    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    public void OpenPanel(bool isTopUp, Type type, PanelState state)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        gameObject.SetActive(true);
        m_eType = type;
        m_ePanelState = state;
        UpdatePanel(isTopUp);
    }

    public void UpdatePanel(bool isTopUp)
    {
        // Every rebuild starts with the bundle bar closed, but m_eType is left as it was.
        m_pBundleBtn.SetActive(true);
        m_pBundleBack.SetActive(false);

        // Runs once per existing child and always removes child 0; DestroyImmediate detaches it at
        // once, so index 0 then refers to the next child. With three rows, three passes each
        // remove the current first row.
        for (int i = m_pExploreReturnListTable.transform.childCount; i > 0; i--)
        {
            Transform item = m_pExploreReturnListTable.transform.GetChild(0);  // 0번째 인덱스 부터 삭제하면 알아서 정렬됨
            DestroyImmediate(item.gameObject);
        }


        // The "Empty" placeholder is shown only when the character has neither items nor rescued
        // characters.
        if (m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count + m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count != 0)
        {
            transform.Find("Empty").gameObject.SetActive(false);
            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count; i++)
            {
                // Item rows are added before rescued-character rows, so items always come first in
                // the table.
                GameObject item = NGUITools.AddChild(m_pExploreReturnListTable.gameObject, m_pItemListContent);
                item.GetComponent<LobbyScene_ItemListContent>().Init(m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i], LobbyScene_ItemListContent.State.Return, 0);
            }

            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count; i++)
            {
                GameObject item = NGUITools.AddChild(m_pExploreReturnListTable.gameObject, m_pMutationListContent);
                item.GetComponent<LobbyScene_MutationWaitListContent>().Init(m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter[i]);
            }
            // Lays out the newly added rows.
            m_pExploreReturnListTable.GetComponent<UITable>().Reposition();

            // When isTopUp is false the scroll position is left unchanged.
            if (isTopUp)
            {
                m_pExploreReturnListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
            }
        }
        else
        {
            transform.Find("Empty").gameObject.SetActive(true);
        }

        //튜토리얼용 포커싱제거
        m_pLobbyScene.GuideFocusOff(transform.Find("ReturnBtn"));

        //튜토리얼 출동완료 포커싱
        if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("ExploreReturn", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 2)
        {
            // Focus is cleared on every refresh and turned back on only when the tutorial manager
            // is inactive, the "ExploreReturn" pref is still 0, and "GuideStep" (default 1) equals
            // 2.
            m_pLobbyScene.GuideFocusOn(transform.Find("ReturnBtn"), true);
        }



    }

    //판매 타입에 따른 세팅 변경
    private void PanelStateUpdate()
    {
        // Only rows that carry LobbyScene_ItemListContent are touched, so rescued-character rows
        // are skipped in every case. Normal closes the count editors, while Sell and Fuel relabel
        // the bar, open the matching count editor on each item row, and recompute the total.
        switch (m_eType)
        {
            case Type.Normal:
                m_pBundleBtn.SetActive(true);
                m_pBundleBack.SetActive(false);
                for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
                {
                    if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
                    {
                        m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().CountClose();
                    }
                }
                break;
            case Type.Sell:
                m_pBundleBtn.SetActive(false);
                m_pBundleBack.SetActive(true);
                m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SELL");
                m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";

                for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
                {
                    if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
                    {
                        m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().SellCountOpen();
                    }
                }
                // The total is recomputed because reopening the editors may change the counts it
                // depends on.
                UpdateBundleTotal();
                break;
            case Type.Fuel:
                m_pBundleBtn.SetActive(false);
                m_pBundleBack.SetActive(true);
                m_pBundleBack.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHARGE");
                m_pBundleBack.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_fuel";

                for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
                {
                    if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
                    {
                        m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().FuelCountOpen();
                    }
                }
                UpdateBundleTotal();
                break;
        }
    }

    public void UpdateBundleTotal()
    {
        // Adds price times count for each item row with a nonzero count. The price comes from the
        // grade table: m_iSellGold in Sell mode, m_iSellFuel otherwise. For example, counts of 3
        // and 0 with a gold price of 10 give 30.
        m_iBundleTotalValue = 0;
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                LobbyScene_ItemListContent content = m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
                if (content.GetCount() != 0)
                {
                    ItemManager.ItemData data = ItemManager.GetInst().GetItemData(content.m_pItemOwn.m_iId);
                    int iItemCost = 0;
                    if (m_eType == Type.Sell)
                    {
                        iItemCost = ItemManager.GetInst().GetItemGrade(data.m_iType, data.m_iGrade, data.m_iGradeLevel).m_iSellGold;
                    }
                    else
                    {
                        iItemCost = ItemManager.GetInst().GetItemGrade(data.m_iType, data.m_iGrade, data.m_iGradeLevel).m_iSellFuel;
                    }
                    m_iBundleTotalValue += iItemCost * content.GetCount();
                }
            }
        }
        // Shows the total in the bundle bar.
        m_pBundleBack.transform.Find("Label").GetComponent<UILabel>().text = m_iBundleTotalValue.ToString();
    }

    //묶음 판매 버튼들
    public void BundleSellBtn()
    {
        m_eType = Type.Sell;
        PanelStateUpdate();
    }

    public void BundleFuelBtn()
    {
        // Fuel mode opens only when the map whose id is the INVASION_UNLOCK_MAP_ID constant is
        // unlocked. Otherwise an OK panel names that map through its "MAP_" text key.
        int iUnlockId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));
        MapManager.MapData mapData = MapManager.GetInst().GetMapData(iUnlockId);
        if (!mapData.m_isLock)
        {
            m_eType = Type.Fuel;
            PanelStateUpdate();
        }
        else
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("FUEL_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + iUnlockId)), UI_Ok.State.Normal);
        }
    }

    public void BundleOkBtn()
    {
        // A new dictionary is built on each press, keyed by item id; Dictionary.Add throws if two
        // rows carry the same id.
        m_dBundleList = new Dictionary<int, int>();
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null)
            {
                LobbyScene_ItemListContent content = m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
                if (content.GetCount() != 0)
                {
                    m_dBundleList.Add(content.m_pItemOwn.m_iId, content.GetCount());
                }
            }
        }

        // When no row has a nonzero count, the press does nothing.
        if (m_dBundleList.Count != 0)
        {
            // Any selected item with m_iGrade above 1 triggers the warning, and the scan stops at
            // the first such item.
            bool isRareNotice = false;
            Dictionary<int, int>.Enumerator iter = m_dBundleList.GetEnumerator();
            while (iter.MoveNext())
            {
                if (ItemManager.GetInst().GetItemData(iter.Current.Key).m_iGrade > 1)
                {
                    isRareNotice = true;
                    break;
                }
            }
            // In Normal mode neither branch runs, so nothing is sent.
            if (m_eType == Type.Sell)
            {
                if (isRareNotice)
                {
                    // Nothing is sent here; the sale happens only through BundleOk.
                    m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RARE_ITEM_SELL_WARNING"),UI_OkCancel.State.RareSell,true);
                    
                }
                else
                {
                    m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleList, m_pLobbyScene.m_pSelectCharacter.m_iId);
                }
            }
            else if (m_eType == Type.Fuel)
            {
                if (isRareNotice)
                {
                    m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RARE_ITEM_FUEL_WARNING"), UI_OkCancel.State.RareFuel,true);
                }
                else
                {
                    m_pLobbyScene.m_pLobbyWebRequest.FuelItmes(m_dBundleList, m_pLobbyScene.m_pSelectCharacter.m_iId);
                }
            }
        }
    }


    //판매 or 연료 경고메세지 2차 처리
    public void BundleOk()
    {
        // Depends on m_dBundleList and m_eType being unchanged since BundleOkBtn built the list.
        if (m_eType == Type.Sell)
        {
            m_pLobbyScene.m_pLobbyWebRequest.SellItems(m_dBundleList, m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
        else if (m_eType == Type.Fuel)
        {
            m_pLobbyScene.m_pLobbyWebRequest.FuelItmes(m_dBundleList, m_pLobbyScene.m_pSelectCharacter.m_iId);
        }
    }

    public void AllSelectBtn()
    {
        for (int i = 0; i < m_pExploreReturnListTable.transform.childCount; i++)
        {
            // Every item row except those whose item type is 5 is set to its full owned count;
            // rescued-character rows are skipped.
            if (m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>() != null && ItemManager.GetInst().GetItemData(m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>().m_pItemOwn.m_iId).m_iType != 5)
            {
                LobbyScene_ItemListContent content = m_pExploreReturnListTable.transform.GetChild(i).GetComponent<LobbyScene_ItemListContent>();
                content.SetCount(content.m_pItemOwn.m_iCount);
                content.BundleItemCountUpdate();
                content.CountColorUpdate();
                // Runs once per matched row, and only the last pass determines the final total.
                UpdateBundleTotal();
            }
        }
    }

    public void BundleCancelBtn()
    {
        // The count editors are closed, but the counts and the total label are left as they were.
        m_eType = Type.Normal;
        PanelStateUpdate();
    }


    //판넬 닫기 - 시민화면으로 돌아가기
    public void CloseOnlyPanel()
    {
        // Looks up the controller itself instead of using the cached field, and does not reopen
        // the waiting list.
        LobbyScene_Controller sceneContorl = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        sceneContorl.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    //판넬 닫기
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);


        //대기중인 시민이 있다면, 대기중인 시민목록 패널을 보여줌
        //대기중인 시민이 있음에도 불구하고, 재탐색에 의해 탐색완료하여 대기중이라면? -> 리스트 선택으로 대기중인 시민 선책하였다면 대기중인 시민 리스트로
        //대기중인 시민이 있음에도 불구하고, 재탐색에 의해 탐색완료하여 대기중이라면? -> 귀환하기에 의해 자동으로 대기중인 시민을 선택한 상태라면 출동완료 창으로 돌아가줌
        if (PlayerManager.GetInst().m_lExploreWaitList.Count != 0)
        {
            // ListSelect reopens the waiting list with false and DirectSelect with true; if no one
            // is waiting, nothing is reopened.
            if (m_ePanelState == PanelState.ListSelect)
            {
                m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreWait, false);
            }
            else if (m_ePanelState == PanelState.DirectSelect)
            {
                m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreWait, true);
            }
        }
    }


    //귀환!!
    public void ExploreReturnBtn()
    {
        //아이템 갯수체크
        if (m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count != 0)
        {
            // Counts carried units while skipping items of type 5, matching AllSelectBtn. If the
            // current count plus the carried count exceeds the capacity of the current inventory
            // level, the excess is shown and the return stops. For example, a capacity of 50 with
            // 45 held and 8 carried shows 3.
            int iItemCnt = 0;
            for (int i = 0; i < m_pLobbyScene.m_pSelectCharacter.m_lHaveItem.Count; i++)
            {
                if (ItemManager.GetInst().GetItemData(m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i].m_iId).m_iType != 5)
                {
                    iItemCnt += m_pLobbyScene.m_pSelectCharacter.m_lHaveItem[i].m_iCount;
                }
            }
            //현재 인벤토리 최대갯수
            int iInventoryCount = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount;
            int iNowItemCount = InventoryManager.GetInst().GetNowItemCount();
            if (iNowItemCount + iItemCnt > iInventoryCount)
            {
                m_pLobbyScene.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WARNING_OK_1_MAIN", (iNowItemCount + iItemCnt - iInventoryCount).ToString()), LanguageManager.GetInst().GetText("WARNING_OK_1_WARNING"), "lobby_1_caution_3",UI_ImgOkCanel.State.LackInventory);
                return;
            }
        }

        //뮤턴트 대기시민은 전체보유 2명이상 불가능
        if (m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count != 0)
        {
            // Only waiting characters with grade 1 count toward the cap, and the rescued
            // characters are added to them. With a cap of 2, one such character waiting and 2
            // rescued gives 3, so the return is blocked.
            int iWaitCharacterMaxCnt = int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));
            int iMutationInWaitListCnt = 0;
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                {
                    iMutationInWaitListCnt++;
                }
            }
            if (iMutationInWaitListCnt + m_pLobbyScene.m_pSelectCharacter.m_lRescueCharacter.Count > iWaitCharacterMaxCnt)
            {
                m_pLobbyScene.m_pFeedBackPanel.OpenImgOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_MUTATION_LIST_FULL"), LanguageManager.GetInst().GetText("WAIT_MUTATION_LIST_FULL_WARNING"), "lobby_1_caution_6", UI_ImgOkCanel.State.LackMutationList);
                return;
            }
        }

        //튜토리얼 상태일경우
        if (TutorialManager.Instance.isEnable)
        {
            // During the tutorial the step advances in place of sending the ExploreReturn request.
            TutorialManager.Instance.NextStep();
        }
        else
        {
            m_pLobbyScene.m_pLobbyWebRequest.ExploreReturn();
        }
    }
}
