/*
 * Shows a filtered, sorted list of citizen-grade characters in a reusable grid. The current
 * PanelState chooses the filter, title, background and row mode. OpenPanel stores the state, can
 * reset sorting to Level/Up, refreshes both sort labels and calls UpdateCitizenList.
 * UpdateCitizenList rebuilds m_lTempCitizenList from PlayerManager, orders it through
 * CitizenListSort and hands each entry to m_pReuseGrid; the sort buttons change the sort fields
 * and rebuild the same way. ClosePanel reopens the lobby panel matching the opening state,
 * CloseOnlyPanel just hides, and AllRemoveBtn totals banish points for the move-in list and asks
 * the lobby to confirm.
 */
using System.Collections.Generic;

using UnityEngine;
public class LobbyScene_CitizenListPanel : MonoBehaviour
{
    /// <summary>
    /// Looked up again by name in every entry point that needs it, so it holds whatever
    /// "SceneController" object existed at the last such call.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// Set by OpenPanel or SetPanelState and read by UpdateCitizenList, which branches on it for
    /// filtering and labels, and by ClosePanel, which picks the panel to return to.
    /// </summary>
    private PanelState m_ePanelState;
    /// <summary>
    /// Cleared and refilled on every UpdateCitizenList call, then sorted in place; when the grid is
    /// rebuilt its order becomes the row order and each cell's Index.
    /// </summary>
    private List<CharacterManager.CharacterOwn> m_lTempCitizenList = new List<CharacterManager.CharacterOwn>();
    /// <summary>
    /// Both sort fields persist across opens and are only reset when OpenPanel runs with isInit
    /// true.
    /// </summary>
    private SortType m_eSortType;
    private SortRank m_eSortRank;
    /// <summary>
    /// Row mode copied into every cell's data; UpdateCitizenList sets it in the same branch that
    /// applies the filter.
    /// </summary>
    private LobbyScene_CitizenListContent.State m_eCitizenListContentType;

    /// <summary>
    /// Create, Live, Product and Gate share the slot filter and the SlotPlace row mode. AllShow,
    /// ExploreWait, InComeWait and PvP have no return target in ClosePanel.
    /// </summary>
    public enum PanelState
    {
        ExploreStart,
        ExploreWait,
        AllShow,
        InComeWait,
        Create,
        Live,
        Product,
        Gate,
        PvP,
    }
    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }
    /// <summary>
    /// Only stores the state; nothing on screen changes until UpdateCitizenList or OpenPanel runs.
    /// </summary>
    public void SetPanelState(PanelState state)
    {
        m_ePanelState = state;
    }
    /// <summary>
    /// isInit resets the sort to Level/Up and is also passed as isReposition, so only an initial
    /// open clears and refills the grid; otherwise the list is rebuilt and sorted while the grid
    /// only redraws the cells it already has.
    /// </summary>
    public void OpenPanel(PanelState state, bool isInit)
    {
        // GameObject.Find returns null when no active object has that name, in which case
        // GetComponent here throws.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_ePanelState = state;
        gameObject.SetActive(true);

        // The sort-type dropdown always starts closed, even when the previous sort is kept.
        m_pSortTypeList.SetActive(false);
        if (isInit)
        {
            m_eSortType = SortType.Level;
            m_eSortRank = SortRank.Up;
        }
            
        // Labels are refreshed before the list so they describe the order CitizenListSort is about
        // to apply.
        UpdateSortType();
        UpdateSortRank();
        UpdateCitizenList(isInit);
    }
    /// <summary>
    /// Type 1 is the standard layout. Type 2 shows AllRemoveBtn and shifts the sort button and
    /// dropdown 170 units left (280 to 110, 0 to -170). Any other value hides both backgrounds and
    /// leaves positions and AllRemoveBtn as they were.
    /// </summary>
    void SetBackGround(int type)
    {
        transform.Find("BackGround1").gameObject.SetActive(false);
        transform.Find("BackGround2").gameObject.SetActive(false);
        if (type == 1)
        {
            transform.Find("BackGround1").gameObject.SetActive(true);
            transform.Find("SortListBtn").transform.localPosition = new Vector3(280, 448, 0);
            transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(0, 0, 0);
            transform.Find("AllRemoveBtn").gameObject.SetActive(false);
        }
        else if (type == 2)
        {
            transform.Find("BackGround2").gameObject.SetActive(true);
            transform.Find("SortListBtn").transform.localPosition = new Vector3(110, 448, 0);
            transform.Find("SortTypeListPanel").transform.localPosition = new Vector3(-170, 0, 0);
            transform.Find("AllRemoveBtn").gameObject.SetActive(true);
        }
    }
    public void UpdateCitizenList(bool isReposition)
    {
        m_lTempCitizenList.Clear();
        // Both optional labels start hidden; only ExploreStart turns SelectMap back on and only
        // InComeWait turns Count back on.
        transform.Find("Count").gameObject.SetActive(false);
        transform.Find("SelectMap").gameObject.SetActive(false);
        // In slot states any one of three conditions drops a citizen: auto explore, already on a
        // room floor, or an explore wait type other than None. Live also drops citizens at full
        // health, so one at 80 of 100 HP stays listed and one at 100 of 100 does not.
        if (m_ePanelState == PanelState.Create || m_ePanelState == PanelState.Live || m_ePanelState == PanelState.Product || m_ePanelState == PanelState.Gate)
        {
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_SLOT");
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn character = PlayerManager.GetInst().m_lCharacterList[i];
                if (character.m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
                {
                    bool isPass = true; 
                    if (MapManager.GetInst().IsAutoExploreCharacter(character.m_iId) == true)
                    {
                        isPass = false;
                    }
                    if (RoomManager.GetInst().GetIsCharacterFloorData(character.m_iId) != null)
                    {
                        isPass = false;
                    }
                    if(character.m_iExploreWaitType != (int)CharacterManager.CharacterOwn.ExploreWaitType.None)
                    {
                        isPass = false;
                    }
                    if (m_ePanelState == PanelState.Live && CharacterManager.GetInst().GetNowHp(character) == CharacterManager.GetInst().GetMaxHp(character))
                    {
                        isPass = false;
                    }
                    
                    if (isPass == true)
                    {
                        m_lTempCitizenList.Add(character);
                    }
                }
            }
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.SlotPlace;
        }
        else if (m_ePanelState == PanelState.AllShow)
        {
            // AllShow applies only the citizen-grade check, so citizens that are busy elsewhere
            // are listed too.
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_ALL");
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn newCharacter = PlayerManager.GetInst().m_lCharacterList[i];
                if (newCharacter.m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
                {
                    m_lTempCitizenList.Add(newCharacter);
                }
            }
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.Normal;
        }
        else if (m_ePanelState == PanelState.ExploreStart)
        {
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_EXPLORE_START");
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn newCharacter = PlayerManager.GetInst().m_lCharacterList[i];
                if (newCharacter.m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
                {
                    bool isPass = true;
                    if (newCharacter.m_iExploreWaitType != (int)CharacterManager.CharacterOwn.ExploreWaitType.None)
                    {
                        isPass = false;
                    }
                    // Unlike the slot states, being in a room does not exclude a citizen here.
                    // Only the train room (type 6) does.
                    if(RoomManager.GetInst().GetIsCharacterFloorData(newCharacter.m_iId) != null)
                    {
                        RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(newCharacter.m_iId);
                        if(RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType == 6)
                        {
                            isPass = false;
                        }
                    }
                    if(MapManager.GetInst().IsAutoExploreCharacter(newCharacter.m_iId) == true)
                    {
                        isPass = false;
                    }
                    // Besides the exclusions above, the citizen's level from experience must reach
                    // the selected map's level: with a level 5 map, a level 5 citizen is listed
                    // and a level 4 one is not.
                    if (MapManager.GetInst().GetNowSelectMap().m_iLevel <= CharacterManager.GetInst().GetCitizenLevelByExp(newCharacter.GetExp()) && isPass == true)
                    {
                        m_lTempCitizenList.Add(newCharacter);
                    }
                }
            }
            // The selected map is read again for the SelectMap label, which shows the localized
            // map name followed by its level, such as " (Lv.5)".
            MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();
     
            transform.Find("SelectMap").gameObject.SetActive(true);
            transform.Find("SelectMap").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_" + mapData.m_iId) + " (Lv."+mapData.m_iLevel+")";
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.Explore;
        }
        else if (m_ePanelState == PanelState.PvP)
        {
            // PvP uses the same exclusions as ExploreStart but has no map level check.
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_PVP");
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                CharacterManager.CharacterOwn newCharacter = PlayerManager.GetInst().m_lCharacterList[i];
                if (newCharacter.m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
                {
                    bool isPass = true;
                    if (newCharacter.m_iExploreWaitType != (int)CharacterManager.CharacterOwn.ExploreWaitType.None)
                    {
                        isPass = false;
                    }
                    if (RoomManager.GetInst().GetIsCharacterFloorData(newCharacter.m_iId) != null)
                    {
                        RoomManager.RoomFloorData floorData = RoomManager.GetInst().GetIsCharacterFloorData(newCharacter.m_iId);
                        if (RoomManager.GetInst().GetRoomData(floorData.m_iShelterRoomId).m_iType == 6)
                        {
                            isPass = false;
                        }
                    }
                    if (MapManager.GetInst().IsAutoExploreCharacter(newCharacter.m_iId) == true)
                    {
                        isPass = false;
                    }

                    if (isPass)
                    {
                        m_lTempCitizenList.Add(newCharacter);
                    }
                }
            }
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.PvP;
        }
        else if (m_ePanelState == PanelState.ExploreWait)
        {
            // Copies the explore-wait list as it is, without the citizen-grade check the other
            // states apply.
            SetBackGround(1);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_EXPLORE_RETURN");
            for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
            {
                m_lTempCitizenList.Add(PlayerManager.GetInst().m_lExploreWaitList[i]);
            }
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.ExploreWait;
        }
        else if (m_ePanelState == PanelState.InComeWait)
        {
            // The second layout is what makes AllRemoveBtn visible in this state.
            SetBackGround(2);
            transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_LIST_MOVE_IN");
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
                {
                    m_lTempCitizenList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
                }
            }
            transform.Find("Count").gameObject.SetActive(true);
            // Shows listed/maximum with the maximum from MAX_OUTSIDE_CHARACTER_CNT; int.Parse
            // throws a FormatException if that value is not an integer string.
            transform.Find("Count").GetComponent<UILabel>().text = m_lTempCitizenList.Count+"/"+int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));

            // Red only when above the maximum: with a maximum of 10, a count of 11 turns red while
            // exactly 10 stays light grey.
            if (m_lTempCitizenList.Count > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
            {
                transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
            }
            else
            {
                transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
            }
            m_eCitizenListContentType = LobbyScene_CitizenListContent.State.InComeWait;
        }
        // Sorting follows filtering in every state, so row order depends only on m_eSortType and
        // m_eSortRank.
        CitizenListSort();

        transform.Find("Empty").gameObject.SetActive(false);
        // With nothing listed the Empty label gets a state-specific message; AllShow, ExploreWait
        // and InComeWait assign no text here, so the label keeps whatever text it last held.
        if (m_lTempCitizenList.Count == 0)
        {
            transform.Find("Empty").gameObject.SetActive(true);
            if (m_ePanelState == PanelState.Live)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_LIVE");
            }
            else if (m_ePanelState == PanelState.Create)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_CREATE");
            }
            else if (m_ePanelState == PanelState.Gate)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_GATE");
            }
            else if (m_ePanelState == PanelState.ExploreStart)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_EXPLORE");
            }
            else if (m_ePanelState == PanelState.Product)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_PRODUCT");
            }
            else if (m_ePanelState == PanelState.PvP)
            {
                transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN_ENTRY_EMPTY_PVP");
            }

        }
        else if(m_lTempCitizenList.Count == 1)
        {
            // With exactly one citizen in an explore state, the Empty label is reused to show a
            // selection hint rather than an empty notice.
            if (m_ePanelState == PanelState.ExploreStart || m_ePanelState == PanelState.ExploreWait)
            {
                transform.Find("Empty").gameObject.SetActive(true);
                if (m_ePanelState == PanelState.ExploreStart)
                {
                    transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_START_SELECT_CITIZEN");
                }
                else if (m_ePanelState == PanelState.ExploreWait)
                {
                    transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_RETURN_SELECT_CITIZEN");

                }
            }
        }
        // The SendPvP control is visible only in the PvP state.
        transform.Find("SendPvP").gameObject.SetActive(m_ePanelState == PanelState.PvP);
        if (isReposition == true)
        {
            // Emptying and refilling keeps cell count and Index in step with the freshly sorted
            // list; AddItem is called with false for each row and a single UpdateAllCellData
            // refreshes them all afterwards.
            m_pReuseGrid.ClearItem(true);
            for (int i = 0; i < m_lTempCitizenList.Count; i++)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData data = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                data.Index = i;
                data.m_pCharacterOwn = m_lTempCitizenList[i];
                // Rows from this panel never carry slot data.
                data.m_pSlotData = null;
                data.m_eListType = m_eCitizenListContentType;
                m_pReuseGrid.AddItem(data, false);
            }
            m_pReuseGrid.UpdateAllCellData();
        }
        else
        {
            // Each existing grid child is redrawn from the cell data it already holds; the new
            // contents of m_lTempCitizenList are not pushed into the grid on this path.
            for (int i = 0; i < m_pReuseGrid.transform.childCount; i++)
            {
                LobbyScene_CitizenListContent content = m_pReuseGrid.transform.GetChild(i).GetComponent<LobbyScene_CitizenListContent>();
                content.UpdateData(content.GetCellData());
            }
        }
    }
    /// <summary>
    /// sort is -1 for Up and 1 for Down, and most comparators return sort when A's key is larger,
    /// so Up puts larger keys first: under Up, 300 exp against 200 exp returns -1 and the 300
    /// citizen comes first. List.Sort is not stable, so equal keys can appear in any order.
    /// </summary>
    void CitizenListSort()
    {
        int sort = 1;
        if(m_eSortRank == SortRank.Up)
        {
            sort = -1;
        }
        if(m_eSortType == SortType.Level)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                if (A.GetExp() > B.GetExp())
                {
                    return sort;
                }
                else if (A.GetExp() < B.GetExp())
                {
                    return -sort;
                }
                return 0;
            });
        }
        else if(m_eSortType == SortType.Name)
        {
            // Name runs A to Z for Down and Z to A for Up, using string.CompareTo, which compares
            // with the current culture.
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                if (sort == 1)
                {
                    return A.m_pData.m_strName.CompareTo(B.m_pData.m_strName);
                }
                return B.m_pData.m_strName.CompareTo(A.m_pData.m_strName);
            });
        }
        else if(m_eSortType == SortType.Job)
        {
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                if (A.m_pData.m_iJobId > B.m_pData.m_iJobId)
                {
                    return sort;
                }
                else if (A.m_pData.m_iJobId < B.m_pData.m_iJobId)
                {
                    return -sort;
                }
                return 0;
            });
        }
        else if (m_eSortType == SortType.State)
        {
            // State compares with the opposite sign to the other keys, so Up puts the lower state
            // rank first.
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                if (CharacterManager.GetInst().GetNowCharacterStateRank(A) < CharacterManager.GetInst().GetNowCharacterStateRank(B))
                {
                    return sort;
                }
                else if (CharacterManager.GetInst().GetNowCharacterStateRank(A) > CharacterManager.GetInst().GetNowCharacterStateRank(B))
                {
                    return -sort;
                }
                return 0;
            });
        }
        else if(m_eSortType == SortType.Happiness)
        {
            // Under Up the higher happiness rate comes first.
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                if (CharacterManager.GetInst().GetNowHappinessRate(A) > CharacterManager.GetInst().GetNowHappinessRate(B))
                {
                    return sort;
                }
                else if (CharacterManager.GetInst().GetNowHappinessRate(A) < CharacterManager.GetInst().GetNowHappinessRate(B))
                {
                    return -sort;
                }
                return 0;
            });
        }
        else if(m_eSortType == SortType.Ability)
        {
            // Compares the sum of four stats: Con 10, Dex 8, Str 12 and Luck 5 give 35, which
            // sorts ahead of a total of 30 under Up.
            m_lTempCitizenList.Sort(delegate (CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) {
                int am = A.GetCon() + A.GetDex() + A.GetStr() + A.GetLuck();
                int bm = B.GetCon() + B.GetDex() + B.GetStr() + B.GetLuck();
                if (am > bm)
                {
                    return sort;
                }
                else if (am < bm)
                {
                    return -sort;
                }
                return 0;
            });
        }

    }
    #region SortType

    /// <summary>
    /// Only chooses the sign used in CitizenListSort; Up is the default that OpenPanel sets when
    /// isInit is true.
    /// </summary>
    public enum SortRank
    {
        Up,
        Down,
    }
    /// <summary>
    /// Starts at 1; UpdateSortType and CitizenListSort handle only these six values, so any other
    /// number leaves the label empty and the list in filter order.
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
    /// Shows m_eSortRank on the rank button's sprite and label; it does not re-sort.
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
        string sortType = string.Empty;
        if (m_eSortType == SortType.Level)
        {
            sortType = LanguageManager.GetInst().GetText("LEVEL");
        }
        else if (m_eSortType == SortType.Name)
        {
            sortType = LanguageManager.GetInst().GetText("NAME");
        }
        else if (m_eSortType == SortType.Job)
        {
            sortType = LanguageManager.GetInst().GetText("JOB");
        }
        else if (m_eSortType == SortType.State)
        {
            sortType = LanguageManager.GetInst().GetText("STATE");
        }
        else if (m_eSortType == SortType.Happiness)
        {
            sortType = LanguageManager.GetInst().GetText("HAPPINESS");
        }
        else if (m_eSortType == SortType.Ability)
        {
            sortType = LanguageManager.GetInst().GetText("ABILITY");
        }
        transform.Find("SortListBtn/Label").GetComponent<UILabel>().text = sortType;
    }
    /// <summary>
    /// Flips the rank and rebuilds the grid from scratch so the new order appears at once.
    /// </summary>
    public void UpdateSortRankBtn()
    {
        if(m_eSortRank == SortRank.Up)
        {
            m_eSortRank = SortRank.Down;
        }
        else if(m_eSortRank == SortRank.Down)
        {
            m_eSortRank = SortRank.Up;
        }
        UpdateSortRank();
        UpdateCitizenList(true);
    }
    /// <summary>
    /// Sort-type dropdown, public so Unity serializes it; OpenPanel hides it and SortTypeBtn
    /// toggles it, so it must be set before either runs.
    /// </summary>
    public GameObject m_pSortTypeList;
    /// <summary>
    /// Stores the choice and rebuilds the grid; the dropdown's visibility is left as it is.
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
    #endregion
    /// <summary>
    /// Counts only citizen-grade entries of the wait list, the same set InComeWait shows, and sums
    /// their banish points. Three citizens worth 5, 5 and 10 give count 3 and addPoint 20. Nothing
    /// is removed here; the confirmation panel gets the CitizenAllRemove state and both localized
    /// texts.
    /// </summary>
    public void AllRemoveBtn()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        int count = 0;
        int addPoint = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == (int)CharacterManager.CharacterOwn.Grade.Citizen)
            {
                addPoint += CharacterManager.GetInst().GetCharacterBanishPoint(PlayerManager.GetInst().m_lWaitCharacterList[i]);
                count++;
            }
        }
        m_pLobbyScene.m_pFeedBackPanel.OpenBanishOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_ALL_KICK", count.ToString()), LanguageManager.GetInst().GetText("GET_BANISH_POINT", addPoint.ToString()), UI_BanishOkCancel.State.CitizenAllRemove, null);

    }

    /// <summary>
    /// Hides the panel and the lobby's black backdrop without reopening any other panel.
    /// </summary>
    public void CloseOnlyPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// After hiding, returns to the panel the list came from: the room panel in the matching state
    /// for Create, Live, Product and Gate, or map selection for ExploreStart; other states simply
    /// close.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if (m_ePanelState == PanelState.Create)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
        }
        else if (m_ePanelState == PanelState.Live)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
        }
        else if (m_ePanelState == PanelState.Product)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
        }
        else if (m_ePanelState == PanelState.ExploreStart)
        {
            m_pLobbyScene.OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.Gate)
        {
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
        }
    }

    /// <summary>
    /// Reused-cell grid that UpdateCitizenList either refills or redraws; public so Unity
    /// serializes it, and used without a null check.
    /// </summary>
    public UIReuseGrid m_pReuseGrid;
}
