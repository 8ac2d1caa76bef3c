/*
 * Shows a sortable list of the player's citizens who can be picked for automatic or challenge
 * exploration, plus a row of icons for the jobs the current theme or map accepts. OpenPanel sets
 * the panel state and refreshes the sort labels, then calls UpdateCitizenList. UpdateCitizenList
 * filters PlayerManager's characters into m_lTempCitizenList by that state, sorts them through
 * CitizenListSort, and feeds the result into the reuse grid. The sort buttons change m_eSortType
 * or m_eSortRank and rebuild the list. ClosePanel hides the panel and uses the stored state to
 * choose which lobby panel opens next.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_AutoExploreCitizenListPanel : MonoBehaviour
{
    /// <summary>
    /// Values start at 1, so Level is 1 and Ability is 6; a SortType cast from 0 matches no branch
    /// in CitizenListSort or UpdateSortType.
    /// </summary>
    public enum SortType
    {
        Level = 1,
        Name,
        Job,
        State,
        Happiness,
        Ability,
    }

    /// <summary>
    /// Up gives CitizenListSort a multiplier of -1, which puts larger values first for Level, Job,
    /// Happiness and Ability.
    /// </summary>
    public enum SortRank
    {
        Up,
        Down
    };

    /// <summary>
    /// Kept in m_ePanelState, this picks both the filter rules in UpdateCitizenList and the panel
    /// that ClosePanel opens afterwards.
    /// </summary>
    public enum PanelState
    {
        AutoExploreAlram = 0,
        AutoExploreMapSelect,
        ChallengeExplore
    }

    PanelState m_ePanelState;

    SortType m_eSortType;
    SortRank m_eSortRank;

    private LobbyScene_Controller m_pLobbyScene;

    public UIReuseGrid m_pReuseGrid;

    public GameObject m_pSortTypeList;

    public UIGrid m_pJobGrid;
    public GameObject m_pJobContent;

    /// <summary>
    /// Copied into every cell's m_eListType, so each row knows which mode it is drawn for.
    /// </summary>
    LobbyScene_CitizenListContent.State m_eCitizenListContentType;

    //자동탐색알림, 자동탐색설정, 선별 탐색
    public void OpenPanel(PanelState state,bool isInit)
    {
        // Looked up again on every open rather than cached once, so the lookup fails if no object
        // named SceneController exists at that moment.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_ePanelState = state;
        gameObject.SetActive(true);
        // The sort type dropdown always starts collapsed, even when the panel reopens with its old
        // sort kept.
        m_pSortTypeList.SetActive(false);

        // When isInit is false, the previous sort type and rank are kept; the same flag also
        // decides whether the grid is rebuilt.
        if (isInit)
        {
            m_eSortType = SortType.Level;
            m_eSortRank = SortRank.Up;
        }

        UpdateSortType();
        UpdateSortRank();

        UpdateCitizenList(isInit);
    }

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    public void SetPanelState(PanelState state)
    {
        m_ePanelState = state;
    }

    /// <summary>
    /// Reused on every refresh: it is cleared at the start of UpdateCitizenList, and its entries
    /// are handed to the cells by reference.
    /// </summary>
    List<CharacterManager.CharacterOwn> m_lTempCitizenList = new List<CharacterManager.CharacterOwn>();

    /// <summary>
    /// With isReposition false, only the filtering and sorting are redone; existing cells then
    /// redraw from the cell data they already hold.
    /// </summary>
    public void UpdateCitizenList(bool isReposition)
    {
        m_lTempCitizenList.Clear();

        int iChildCnt = m_pJobGrid.transform.childCount;
        // Always takes child 0, because DestroyImmediate removes the child right away and the next
        // one moves down to index 0. A loop over GetChild(i) would skip children.
        for (int i=0;i<iChildCnt;++i)
        {
            Transform pChild = m_pJobGrid.transform.GetChild(0);
            DestroyImmediate(pChild.gameObject);
        }
        
        
        // Hidden on every refresh; only the ChallengeExplore branch turns it back on, so the auto
        // explore states never show the empty label.
        transform.Find("Empty").gameObject.SetActive(false);

        if (m_ePanelState == PanelState.AutoExploreAlram || m_ePanelState == PanelState.AutoExploreMapSelect)
        {
            // Builds one icon per job id, using the id both in the sprite name and in the JOB_
            // text key.
            for (int i=0; i<MapManager.GetInst().GetNowSelectThema().m_aAEJobIds.Length;++i)
            {
                GameObject pJob = NGUITools.AddChild(m_pJobGrid.gameObject, m_pJobContent);
                pJob.GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + MapManager.GetInst().GetNowSelectThema().m_aAEJobIds[i];
                pJob.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + MapManager.GetInst().GetNowSelectThema().m_aAEJobIds[i]);
                pJob.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            }
            m_pJobGrid.GetComponent<UIGrid>().Reposition();

            // Keeps only characters whose grade is 2, whose explore wait type is 0, and whose job
            // id appears in the theme's m_aAEJobIds.
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
            {
                if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade != 2)
                    continue;

                if (PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType != 0)
                    continue;

                bool bIsCanExut = false;
                for (int j =0;j<MapManager.GetInst().GetNowSelectThema().m_aAEJobIds.Length;++j)
                {
                    if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iJobId == MapManager.GetInst().GetNowSelectThema().m_aAEJobIds[j])
                    {
                        bIsCanExut = true;
                        break;
                    }
                }

                if (bIsCanExut == false)
                    continue;

                m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);

            }

            // PanelState and the content State map one to one here. No other value can reach this
            // branch, because the outer if allows only these two.
            if (m_ePanelState == PanelState.AutoExploreAlram)
            {
                m_eCitizenListContentType = LobbyScene_CitizenListContent.State.AutoExploreAlram;
            }
            else if (m_ePanelState == PanelState.AutoExploreMapSelect)
            {
                m_eCitizenListContentType = LobbyScene_CitizenListContent.State.AutoExploreMapSelect;
            }
        }
        else if (m_ePanelState == PanelState.ChallengeExplore)
        {
            for (int i = 0; i < MapManager.GetInst().GetNowSelectMap().m_aChallengeJob.Length; ++i)
            {
                GameObject pJob = NGUITools.AddChild(m_pJobGrid.gameObject, m_pJobContent);
                pJob.GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + MapManager.GetInst().GetNowSelectMap().m_aChallengeJob[i];
                pJob.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + MapManager.GetInst().GetNowSelectMap().m_aChallengeJob[i]);
                pJob.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            }
            m_pJobGrid.GetComponent<UIGrid>().Reposition();

            // Unlike the auto explore branch, this one gathers every reason to exclude a character
            // into bIsCanExploreJob first. The map level check is then applied separately.
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
            {
                CharacterManager.CharacterOwn tempChar = PlayerManager.GetInst().m_lCharacterList[i];

                if (tempChar.m_pData.m_iGrade != 2)
                    continue;

                bool bIsCanExploreJob = true;

                if (tempChar.m_iExploreWaitType != 0)
                {
                    bIsCanExploreJob = false;
                }

                //휴식중일경우
                if (RoomManager.GetInst().GetIsCharacterFloorData(tempChar.m_iId) != null)
                {
                    // Excludes a character placed on a floor whose shelter room has type 5.
                    RoomManager.RoomFloorData pFloorData = RoomManager.GetInst().GetIsCharacterFloorData(tempChar.m_iId);
                    if (RoomManager.GetInst().GetRoomData(pFloorData.m_iShelterRoomId).m_iType == 5)
                    {
                        bIsCanExploreJob = false;
                    }
                }

                //자동탐색중일경우
                if (MapManager.GetInst().IsAutoExploreCharacter(tempChar.m_iId))
                {
                    bIsCanExploreJob = false;
                }

                bool bIsCanExut = false;
                for (int j = 0; j < MapManager.GetInst().GetNowSelectMap().m_aChallengeJob.Length; ++j)
                {
                    if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iJobId == MapManager.GetInst().GetNowSelectMap().m_aChallengeJob[j])
                    {
                        bIsCanExut = true;
                        break;
                    }
                }

                if (bIsCanExut == false)
                {
                    bIsCanExploreJob = false;
                }

                // The map's m_iLevel is a minimum. For example, a map at level 10 accepts a
                // citizen whose level, derived from experience, is 10 or more, as long as no
                // earlier check cleared bIsCanExploreJob.
                if (MapManager.GetInst().GetNowSelectMap().m_iLevel <= CharacterManager.GetInst().GetCitizenLevelByExp(tempChar.GetExp()))
                {
                    if (bIsCanExploreJob == true)
                    {
                        m_lTempCitizenList.Add(tempChar);
                    }
                }

            }

            // Only the challenge mode shows a message for an empty result.
            if (m_lTempCitizenList.Count == 0)
            {
                transform.Find("Empty").gameObject.SetActive(true);
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_EXPLORE");
            }

            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.ChallengeExplore;
        }

        // Must run after filtering and before cells are built, because each cell's Index is its
        // position in the sorted list.
        CitizenListSort();

        if (isReposition)
        {
            // The grid is emptied and refilled with one cell data object per citizen, so its item
            // count always equals m_lTempCitizenList.Count.
            m_pReuseGrid.ClearItem(true);

            int count = m_lTempCitizenList.Count;

            for (int i = 0; i < count; ++i)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData pCellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                pCellData.Index = i;
                pCellData.m_pCharacterOwn = m_lTempCitizenList[i];
                // No slot is attached in this panel; only the character and the list type are set.
                pCellData.m_pSlotData = null;
                pCellData.m_eListType = m_eCitizenListContentType;

                m_pReuseGrid.AddItem(pCellData, false);
            }

            // The cells are drawn after all items are added; AddItem gets false each time, leaving
            // the single refresh to this call.
            m_pReuseGrid.UpdateAllCellData();
        }
        else
        {
            for (int i = 0; i < m_pReuseGrid.transform.childCount; ++i)
            {
                LobbyScene_CitizenListContent pClildCell = m_pReuseGrid.transform.GetChild(i).GetComponent<LobbyScene_CitizenListContent>();
                pClildCell.UpdateData(pClildCell.GetCellData());
            }
        }
    }

    /// <summary>
    /// For Up, iSort is -1, so a comparer that returns iSort when A is greater places A first. With
    /// Level, Up and experience values of 100 and 50, the comparer returns -1 and 100 comes first.
    /// Down flips this to ascending. List.Sort is not stable, so tied entries may come out in any
    /// order.
    /// </summary>
    void CitizenListSort()
    {
        int iSort = 1;
        if (m_eSortRank == SortRank.Up)
        {
            iSort = -1;
        }

        if (m_eSortType == SortType.Level)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (A.GetExp() > B.GetExp())
                {
                    return iSort;
                }
                else if (A.GetExp() < B.GetExp())
                {
                    return -iSort;
                }
                return 0;
            });
        }
        else if (m_eSortType == SortType.Name)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                // The Name sort does not use the multiplier. Down (iSort 1) gives A to Z, and Up
                // gives Z to A, which matches the other keys' high-first sense for Up.
                if (iSort == 1)
                    return A.m_pData.m_strName.CompareTo(B.m_pData.m_strName);
                else
                    return B.m_pData.m_strName.CompareTo(A.m_pData.m_strName);
            });
        }
        else if (m_eSortType == SortType.Job)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (A.m_pData.m_iJobId > B.m_pData.m_iJobId)
                {
                    return iSort;
                }
                else if (A.m_pData.m_iJobId < B.m_pData.m_iJobId)
                {
                    return -iSort;
                }
                return 0;
            });
        }
        else if (m_eSortType == SortType.State)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {

                // The comparisons here are reversed. With Up, a lower state rank returns -1 and
                // comes first, so ranks run ascending, unlike the other numeric keys.
                if (CharacterManager.GetInst().GetNowCharacterStateRank(A) < CharacterManager.GetInst().GetNowCharacterStateRank(B))
                {
                    return iSort;
                }
                else if (CharacterManager.GetInst().GetNowCharacterStateRank(A) > CharacterManager.GetInst().GetNowCharacterStateRank(B))
                {
                    return -iSort;
                }
                return 0;
            });
        }
        else if (m_eSortType == SortType.Happiness)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                if (CharacterManager.GetInst().GetNowHappinessRate(A) > CharacterManager.GetInst().GetNowHappinessRate(B))
                {
                    return iSort;
                }
                else if (CharacterManager.GetInst().GetNowHappinessRate(A) < CharacterManager.GetInst().GetNowHappinessRate(B))
                {
                    return -iSort;
                }
                return 0;
            });
        }
        else if (m_eSortType == SortType.Ability)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B)
            {
                // Ability is the plain sum of the four stats. A citizen with 5, 6, 7 and 2 scores
                // 20 and, under Up, sorts before one that scores 18.
                int iAAbli = A.GetCon() + A.GetDex() + A.GetStr() + A.GetLuck();
                int iBAbli = B.GetCon() + B.GetDex() + B.GetStr() + B.GetLuck();

                if (iAAbli > iBAbli)
                {
                    return iSort;
                }
                else if (iAAbli < iBAbli)
                {
                    return -iSort;
                }
                return 0;
            });
        }

    }

    /// <summary>
    /// Only updates the button sprite and text from m_eSortRank; it does not re-sort the list.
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

    /// <summary>
    /// Shows the current sort type name on the sort list button; strSort stays empty if m_eSortType
    /// matches no case.
    /// </summary>
    public void UpdateSortType()
    {
        string strSort = string.Empty;

        if (m_eSortType == SortType.Level)
        {
            strSort = LanguageManager.GetInst().GetText("LEVEL");
        }
        else if (m_eSortType == SortType.Name)
        {
            strSort = LanguageManager.GetInst().GetText("NAME");
        }
        else if (m_eSortType == SortType.Job)
        {
            strSort = LanguageManager.GetInst().GetText("JOB");
        }
        else if (m_eSortType == SortType.State)
        {
            strSort = LanguageManager.GetInst().GetText("STATE");
        }
        else if (m_eSortType == SortType.Happiness)
        {
            strSort = LanguageManager.GetInst().GetText("HAPPINESS");
        }
        else if (m_eSortType == SortType.Ability)
        {
            strSort = LanguageManager.GetInst().GetText("ABILITY");
        }

        transform.Find("SortListBtn/Label").GetComponent<UILabel>().text = strSort;
    }

    /// <summary>
    /// Toggles the rank, updates the label, and then fully rebuilds the grid so the new order is
    /// applied.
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

        UpdateCitizenList(true);
    }

    /// <summary>
    /// Does not collapse m_pSortTypeList; closing it is left to the caller or to SortTypeBtn.
    /// </summary>
    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;

        UpdateSortType();

        UpdateCitizenList(true);
    }

    public void SortTypeBtn()
    {
        m_pSortTypeList.SetActive(!m_pSortTypeList.activeSelf);
    }

    /// <summary>
    /// Hides the panel without opening a follow-up panel, unlike ClosePanel.
    /// </summary>
    public void CloseOnlyPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.m_pBlackBG.SetActive(false);

        gameObject.SetActive(false);
    }

    public void ClosePanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_pLobbyScene.m_pBlackBG.SetActive(false);

        gameObject.SetActive(false);

        // Map select and challenge both return to the map select panel, while the alarm state
        // returns to the auto explore list.
        if (m_ePanelState == PanelState.AutoExploreMapSelect)
        {
            m_pLobbyScene.OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.AutoExploreAlram)
        {
            m_pLobbyScene.OpenAutoExploreListPanel();
        }
        else if(m_ePanelState == PanelState.ChallengeExplore)
        {
            m_pLobbyScene.OpenMapSelectPanel();
        }
    }
}
