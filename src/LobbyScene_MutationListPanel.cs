/*
 * Shows the grade-1 characters from the player's waiting list in a reusable NGUI grid. The panel
 * has a sort-key dropdown, an up/down sort toggle and a count checked against a configured
 * maximum. OpenPanel records which of two modes the panel is in and then refreshes it. Each
 * refresh filters the waiting list again, sorts that copy, and then either rebuilds the grid or
 * redraws the cells already in it. The scene controller is looked up in OpenPanel and AllRemoveBtn
 * and then used by ClosePanel, so the panel must be opened before it is closed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class LobbyScene_MutationListPanel : MonoBehaviour
{
    /// <summary>
    /// PollutionLevel starts at 1, so the field's default 0 matches no key. With that key the list
    /// keeps waiting-list order and the sort label is left empty.
    /// </summary>
    public enum SortType
    {
        PollutionLevel = 1,
        Name,
        Job,
    }

    public enum SortRank
    {
        Up,
        Down
    }

    /// <summary>
    /// Cure uses background 1 and SlotCure cells. InComeWait uses background 2 and shows the
    /// remove-all button.
    /// </summary>
    public enum PanelState
    {
        InComeWait,//입양 대기
        Cure,//치료
    }

    /// <summary>
    /// Set in OpenPanel and AllRemoveBtn; ClosePanel reads it without looking it up again.
    /// </summary>
    LobbyScene_Controller m_pLobbyScene;

    PanelState m_ePanelState;
    private SortType m_eSortType;
    private SortRank m_eSortRank;

    /// <summary>
    /// Chosen from m_ePanelState in UpdateMutationList and copied into every cell built by a
    /// rebuilding refresh.
    /// </summary>
    private LobbyScene_MutationListContent.State m_eMutationListContentType;

    public UIReuseGrid m_pReuseGrid;
    /// <summary>
    /// Working copy that is cleared and refilled on each refresh; this class only reads
    /// PlayerManager's list.
    /// </summary>
    private List<CharacterManager.CharacterOwn> m_lTempMutationList = new List<CharacterManager.CharacterOwn>();

    public GameObject m_pSortTypeList;

    /// <summary>
    /// When isInit is true, sorting resets to pollution level with larger values first and the grid
    /// is rebuilt. When it is false, the previous key and direction are kept and the existing cells
    /// are only redrawn.
    /// </summary>
    public void OpenPanel(PanelState state, bool isInit)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_ePanelState = state;
        gameObject.SetActive(true);
        m_pSortTypeList.SetActive(false);

        if(isInit)
        {
            m_eSortType = SortType.PollutionLevel;
            m_eSortRank = SortRank.Up;
        }
        UpdateSortType();
        UpdateSortRank();
        UpdateMutationList(isInit);
    }

    /// <summary>
    /// Only 1 and 2 are handled. Any other value hides both backgrounds and leaves the button
    /// positions and the remove-all button as they were.
    /// </summary>
    private void SetBackGround(int type)
    {
        transform.Find("BackGround1").gameObject.SetActive(false);
        transform.Find("BackGround2").gameObject.SetActive(false);
        if (type == 1)
        {
            // 돌연변이 선별의 경우, 왼쪽에 빨간색 지역이 생겨서 오른쪽으로 이동.
            transform.Find("BackGround1").gameObject.SetActive(true);
            transform.Find("SortListBtn").transform.localPosition = new Vector3(280f, 448f, 0f);
            transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(0f, 0f, 0f);
            transform.Find("AllRemoveBtn").gameObject.SetActive(false);
        }
        else if (type == 2)
        {
            // In waiting mode the sort button moves from x 280 to 110 and its dropdown from 0 to
            // -170, a 170-unit shift left, and the remove-all button is shown.
            transform.Find("BackGround2").gameObject.SetActive(true);
            transform.Find("SortListBtn").transform.localPosition = new Vector3(110f, 448, 0f);
            transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(-170f, 0f, 0f);
            transform.Find("AllRemoveBtn").gameObject.SetActive(true);
        }
    }

    public void UpdateMutationList(bool isReposition)
    {
        // AllRemoveBtn counts with the same grade-1 filter, so its number matches this list.
        m_lTempMutationList.Clear();
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
            {
                m_lTempMutationList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
            }
        }

        MutationListSort();

        // The limit is parsed from a string constant on each refresh, and int.Parse throws if it
        // is not an integer. For example, 5 listed with a limit of 4 shows "5/4" in red, while 4
        // of 4 stays light because only a count above the limit is flagged.
        transform.Find("Count").GetComponent<UILabel>().text = m_lTempMutationList.Count + "/" + int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));
        if (m_lTempMutationList.Count > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
        {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
        }
        else
        {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
        }

        if (m_ePanelState == PanelState.Cure)
        {
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MUTATION_LIST_MOVE_IN");
            m_eMutationListContentType = LobbyScene_MutationListContent.State.SlotCure;
        } 
        else if (m_ePanelState == PanelState.InComeWait)
        {
            SetBackGround(2);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MUTATION_LIST_MOVE_IN");
            m_eMutationListContentType = LobbyScene_MutationListContent.State.InComeWait;
        }

        // This path clears the grid, adds one cell per sorted entry with no slot data, and redraws
        // them all; a new sort order reaches the cells only here.
        if (isReposition)
        {
            m_pReuseGrid.ClearItem(true);
            for (int i = 0; i < m_lTempMutationList.Count; i++)
            {
                LobbyScene_MutationListContent.MutationListItemCellData cellData = new LobbyScene_MutationListContent.MutationListItemCellData();
                cellData.Index = i;
                cellData.m_pCharacterOwn = m_lTempMutationList[i];
                cellData.m_pSlotData = null;
                cellData.m_eListType = m_eMutationListContentType;

                m_pReuseGrid.AddItem(cellData, false);
            }
            m_pReuseGrid.UpdateAllCellData();
        }
        else
        {
            // Each existing child cell is redrawn from the cell data it already holds, and the
            // newly sorted list is not passed to the cells on this path.
            for (int i = 0; i < m_pReuseGrid.transform.childCount; i++)
            {
                LobbyScene_MutationListContent content = m_pReuseGrid.transform.GetChild(i).GetComponent<LobbyScene_MutationListContent>();
                content.UpdateData(content.GetCellData());
            }
        }
    }

    /// <summary>
    /// Up sets sort to -1, so a larger A returns -1 and comes first. For pollution levels 3 and 7,
    /// Up gives 7, 3 and Down gives 3, 7. Name gets the same direction by swapping the CompareTo
    /// operands. List.Sort is not stable, so entries with equal keys have no guaranteed order.
    /// </summary>
    private void MutationListSort()
    {
        int sort = 1;

        if (m_eSortRank == SortRank.Up)
        {
            sort = -1;
        }
        else
        {
            sort = 1;
        }

        if (m_eSortType == SortType.PollutionLevel)
        {
            m_lTempMutationList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                if (A.m_pData.m_iStartPollutionLevel > B.m_pData.m_iStartPollutionLevel)
                {
                    return sort;
                }
                else if (A.m_pData.m_iStartPollutionLevel < B.m_pData.m_iStartPollutionLevel)
                {
                    return -sort;
                }
                else
                {
                    return 0;
                }
            });
        }
        else if (m_eSortType == SortType.Name)
        {
            m_lTempMutationList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                if (sort == 1)
                {
                    return A.m_pData.m_strName.CompareTo(B.m_pData.m_strName);
                }
                else
                {
                    return B.m_pData.m_strName.CompareTo(A.m_pData.m_strName);
                }
            });
        }
        else if (m_eSortType == SortType.Job)
        {
            m_lTempMutationList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                if (A.m_pData.m_iJobId > B.m_pData.m_iJobId)
                {
                    return sort;
                }
                else if (A.m_pData.m_iJobId < B.m_pData.m_iJobId)
                {
                    return -sort;
                }
                else
                {
                    return 0;
                }
            });
        }
    }

    /// <summary>
    /// Updates only the button sprite and caption; the caller re-sorts the list.
    /// </summary>
    public void UpdateSortRank()
    {
        if (m_eSortRank == SortRank.Up)
        {
            transform.Find("SortRankBtn").GetComponent<UIButton>().normalSprite = "invasion_button_up";
            transform.Find("SortRankBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_CITIZEN_SORT_RANK_UP");
        }
        else
        {
            transform.Find("SortRankBtn").GetComponent<UIButton>().normalSprite = "invasion_button_down";
            transform.Find("SortRankBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_CITIZEN_SORT_RANK_DOWN");
        }
    }

    public void UpdateSortType()
    {
        string sortTypeStr = string.Empty;
        if (m_eSortType == SortType.PollutionLevel)
        {
            sortTypeStr = LanguageManager.GetInst().GetText("POLLUTION_LEVEL");
        }
        else if (m_eSortType == SortType.Name)
        {
            sortTypeStr = LanguageManager.GetInst().GetText("NAME");
        }
        else if (m_eSortType == SortType.Job)
        {
            sortTypeStr = LanguageManager.GetInst().GetText("JOB");
        }
        transform.Find("SortListBtn/Label").GetComponent<UILabel>().text = sortTypeStr;
    }

    /// <summary>
    /// Flips the direction and always rebuilds the grid so the cells are reordered.
    /// </summary>
    public void UpdateSortRankBtn()
    {
        if (m_eSortRank == SortRank.Up)
        {
            m_eSortRank = SortRank.Down;
        }
        else if (m_eSortRank == SortRank.Down)
        {
            m_eSortRank = SortRank.Up;
        }
        UpdateSortRank();
        UpdateMutationList(true);
    }

    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;
        UpdateSortType();
        UpdateMutationList(true);
    }

    public void SortTypeBtn()
    {
        if (m_pSortTypeList.activeSelf)
        {
            m_pSortTypeList.SetActive(false);
        }
        else
        {
            m_pSortTypeList.SetActive(true);
        }
    }

    /// <summary>
    /// Counts the waiting list again instead of reading the displayed list. It only opens a
    /// confirmation with state MutationAllRemove and removes nothing here.
    /// </summary>
    public void AllRemoveBtn()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        // 그룹 대기중인 돌연변이 수 체크.
        int count = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
            {
                count++;
            }
        }
        m_pLobbyScene.m_pFeedBackPanel.OpenBanishOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_MUTATION_ALL_KICK", count.ToString()),
            LanguageManager.GetInst().GetText("MUTATION_BANISH_POINT_NOT_GET"), UI_BanishOkCancel.State.MutationAllRemove, null);
    }

    /// <summary>
    /// In Cure mode this reopens the room panel in its cure state; waiting mode just closes.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if (m_ePanelState == PanelState.Cure)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);
            
        }
        // If the tutorial is enabled and at step 3000, closing this panel advances it one step.
        if (TutorialManager.Instance.isEnable)
        {
            if (TutorialManager.Instance.GetNowStep() == 3000) TutorialManager.Instance.NextStep();
        }
    }
}
