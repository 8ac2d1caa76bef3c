/*
 * Lists the player's grade-2 characters in an NGUI grid, sortable by AP, DP or level. Its header
 * sums their AP and their current and maximum DP, and shows fuel. OpenPanel always resets sorting
 * to AP with larger values first, then fills the header, labels and list. Every sort change
 * rebuilds the list by destroying all rows and instantiating them again. The other buttons pass
 * control to the scene controller for a fuel top-up, a guide page, or a gold quote for restoring
 * RP that the player confirms in an ok/cancel panel.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Net.Json;

public class LobbyScene_OccuaptionCitizenPanel : MonoBehaviour
{
    /// <summary>
    /// Within this class only OccuaptionSelect changes behaviour: ClosePanel reopens the occupation
    /// panel for it. GetPanelState returns the value to callers.
    /// </summary>
    public enum PanelState
    {
        Normal,
        OccuaptionSelect,
        OccuaptionInfo,
    }

    /// <summary>
    /// UpdateSortType shows these member names directly as label text, so renaming a member changes
    /// what the player sees.
    /// </summary>
    public enum SortType
    {
        AP,
        DP,
        Level,
    }

    public enum SortRank
    {
        Up,
        Down
    }

    private PanelState m_ePanelState;
    public GameObject m_pCitizenContent;
    public GameObject m_pSortTypeList;
    public UIGrid m_pCitizenGrid;
    private SortType m_eSortType;
    private SortRank m_eSortRank;

    private List<CharacterManager.CharacterOwn> m_lTempCitizenList = new List<CharacterManager.CharacterOwn>();

    /// <summary>
    /// Sort settings are reset every time the panel opens, so they are not kept between openings.
    /// </summary>
    public void OpenPanel(PanelState state)
    {
        m_ePanelState = state;
        gameObject.SetActive(true);
        m_pSortTypeList.SetActive(false);

        m_eSortType = SortType.AP;
        m_eSortRank = SortRank.Up;
        UpdateMyGroupInfo();
        UpdateSortRank();
        UpdateSortType();
        UpdateCitizenList();
    }

    public void UpdateMyGroupInfo()
    {
        Transform titleTr = transform.Find("Title");
        titleTr.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_MY_GROUP_NAME", PlayerManager.GetInst().GetNickName());

        Transform apTr = transform.Find("MyGroupAp");
        Transform dpTr = transform.Find("MyGroupDp");

        // Sums over grade-2 characters only; for example, DP of 30/40 and 50/60 shows as "80 /
        // 100".
        int sumAP = 0;
        int sumNowDP = 0;
        int sumMaxDP = 0;

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade != 2) continue;

            sumAP += CharacterManager.GetInst().GetCharacterAp(PlayerManager.GetInst().m_lCharacterList[i]);
            sumNowDP += CharacterManager.GetInst().GetCharacterNowDp(PlayerManager.GetInst().m_lCharacterList[i]);
            sumMaxDP += CharacterManager.GetInst().GetCharacterMaxDp(PlayerManager.GetInst().m_lCharacterList[i]);
        }

        apTr.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_AP", sumAP.ToString());
        dpTr.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_DP", (sumNowDP + " / " + sumMaxDP));

        transform.Find("Fuel").GetComponent<UILabel>().text = ": " + PlayerManager.GetInst().GetFuel().ToString();
    }

    public void UpdateSortRank()
    {
        if(m_eSortRank == SortRank.Up)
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
        transform.Find("NowSortType").GetComponent<UILabel>().text = m_eSortType.ToString();
    }

    /// <summary>
    /// Flips the direction and rebuilds every row.
    /// </summary>
    public void UpdateSortRankBtn()
    {
        if (m_eSortRank == SortRank.Up)
        {
            m_eSortRank = SortRank.Down;
        }
        else if(m_eSortRank == SortRank.Down)
        {
            m_eSortRank = SortRank.Up;
        }
        UpdateSortRank();
        UpdateCitizenList();
    }

    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;
        UpdateSortType();
        UpdateCitizenList();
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

    public void UpdateCitizenList()
    {
        m_lTempCitizenList.Clear();
        for (int i=0; i< PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                m_lTempCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
            }
        }

        CitizenListSort();

        // The count is captured first, and child 0 is destroyed each time. DestroyImmediate
        // removes a child at once and shifts the next one to index 0, so indexing by i would skip
        // children or run past the end.
        int count = m_pCitizenGrid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform gameObj = m_pCitizenGrid.transform.GetChild(0);
            DestroyImmediate(gameObj.gameObject);
        }

        // One row is instantiated from the m_pCitizenContent prefab for each sorted entry, so grid
        // order follows the sort; Reposition then lays the rows out.
        for (int i =0; i<m_lTempCitizenList.Count; i++)
        {
            GameObject item = NGUITools.AddChild(m_pCitizenGrid.gameObject, m_pCitizenContent);
            item.GetComponent<LobbyScene_OccuaptionCitizenContent>().Init(m_lTempCitizenList[i]);
        }
        m_pCitizenGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// sort is -1 for Up, so a larger value returns -1 and comes first; AP values 12 and 20 give
    /// 20, 12 for Up and 12, 20 for Down. DP compares current DP, not maximum, and Level compares
    /// levels derived from experience. A comparison can call the getter twice per side. Ties have
    /// no guaranteed order because List.Sort is unstable.
    /// </summary>
    private void CitizenListSort()
    {
        int sort = 1;

        if(m_eSortRank == SortRank.Up)
        {
            sort = -1;
        }
        else {
            sort = 1;
        }

	    if(m_eSortType == SortType.AP)
        {
            m_lTempCitizenList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                    if (CharacterManager.GetInst().GetCharacterAp(A) > CharacterManager.GetInst().GetCharacterAp(B))
                    {
                        return sort;
                    }
                    else if (CharacterManager.GetInst().GetCharacterAp(A) < CharacterManager.GetInst().GetCharacterAp(B))
                    {
                        return -sort;
                    }
                    else
                    {
                        return 0;
                    }
                });
        }
        else if(m_eSortType == SortType.DP)
        {
            m_lTempCitizenList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                    if (CharacterManager.GetInst().GetCharacterNowDp(A) > CharacterManager.GetInst().GetCharacterNowDp(B))
                    {
                        return sort;
                    }
                    else if (CharacterManager.GetInst().GetCharacterNowDp(A) < CharacterManager.GetInst().GetCharacterNowDp(B))
                    {
                        return -sort;
                    }
                    else
                    {
                        return 0;
                    }
                });
        }
        else if (m_eSortType == SortType.Level)
        {
            m_lTempCitizenList.Sort((CharacterManager.CharacterOwn A, CharacterManager.CharacterOwn B) => {
                    if (CharacterManager.GetInst().GetCitizenLevelByExp(A.GetExp()) > CharacterManager.GetInst().GetCitizenLevelByExp(B.GetExp()))
                    {
                        return sort;
                    }
                    else if (CharacterManager.GetInst().GetCitizenLevelByExp(A.GetExp()) < CharacterManager.GetInst().GetCitizenLevelByExp(B.GetExp()))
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
    /// Hides the panel and backdrop without the return to the occupation panel that ClosePanel can
    /// do.
    /// </summary>
    public void OnlyClosePanel()
    {
        LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        script.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    public void ClosePanel()
    {
        LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        script.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if (m_ePanelState == PanelState.OccuaptionSelect)
        {
            script.OpenOccupationPanel();
        }
    }

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    /// <summary>
    /// Closes without returning to the occupation panel, then opens the inventory set to fuel,
    /// passing OccupationCitizenList as its panel state.
    /// </summary>
    public void FuelChargeBtn()
    {
        OnlyClosePanel();

        LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        script.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Fuel, LobbyScene_InventoryPanel.PanelState.OccupationCitizenList);
    }

    /// <summary>
    /// Quotes the gold needed to bring every eligible grade-2 character to full RP. Characters on
    /// auto-explore, or already at or above their maximum, are skipped. Each other character costs
    /// its missing RP times the per-point gold of its level; for example, max 10, now 6 and 5 gold
    /// per point give 20.
    /// </summary>
    public void AllRpCureBtn()
    {
        int gold = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade != 2) continue;

            if(!MapManager.GetInst().IsAutoExploreCharacter(PlayerManager.GetInst().m_lCharacterList[i].m_iId))
            {
                int maxRp = CharacterManager.GetInst().GetMaxRp(PlayerManager.GetInst().m_lCharacterList[i]);
                int nowRp = PlayerManager.GetInst().m_lCharacterList[i].m_iRp;
                if (nowRp < maxRp)
                {
                    gold += ((maxRp - nowRp) * CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp())).m_iRpCureGold);
                }
            }
        }

        // A total of zero means nothing needs restoring, so only an info panel opens. Otherwise
        // the total goes to the ok/cancel panel inside a JSON object under "gold", and no gold is
        // spent in this method.
        if (gold != 0)
        {
            LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            JsonObjectCollection json = new JsonObjectCollection();       
            json.Add(new JsonNumericValue("gold", gold));

            script.OpenOkCancelPanel(LanguageManager.GetInst().GetText("RP_CURE_ALL", gold.ToString()), UI_OkCancel.State.AllRpCureOccupationCitizenListPanel, true, json);
        }
        else
        {
            LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
            script.OpenOkPanel(LanguageManager.GetInst().GetText("RP_CURE_NOT_EXIST"), UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// Hides this panel and the backdrop, then opens the guide entry fetched with id 10 and passes
    /// this list as the guide's panel state.
    /// </summary>
    public void DirectGuideBtn()
    {
        LobbyScene_Controller script = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        script.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        script.OpenGuidePanel(GuideManager.GetInst().GetGuideData(10), LobbyScene_GuidePanel.PanelState.OccupationCitizenList);        
    }
}
