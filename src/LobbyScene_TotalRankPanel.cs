/*
 * Fills a ranking popup for one leaderboard id. It sets the title and value-column labels for four
 * known ids, rebuilds the top-rank grid from PlayerManager's top list, and rebuilds a one-row grid
 * for the player's own rank. Each row is an instance of m_pRankInfoContent whose Rank, Name,
 * Value, Nation and Sprite children are filled directly. m_strLeaderBoardId keeps the id given to
 * OpenPanel for LeaderBoarBtn. SelectRankTypeBtn only toggles the filter list, which OpenPanel
 * hides on each open.
 */
using UnityEngine;

/// <summary>
/// 로비 씬 전체 순위 패널
/// </summary>
public class LobbyScene_TotalRankPanel : MonoBehaviour
{
    // 상위 랭크 리스트 그리드
    public UIGrid m_pTopRankGrid;
    // 내 순위 리스트 그리드
    public UIGrid m_pMyRankGrid;
    // 랭크 정보 컨텐츠
    public GameObject m_pRankInfoContent;
    // 리더보드 ID
    [HideInInspector] public string m_strLeaderBoardId;
    
    /// <summary>
    /// 패널 오픈
    /// </summary>
    /// <param name="leaderBoardId"></param>
    public void OpenPanel(string leaderBoardId)
    {
        gameObject.SetActive(true);
        
        // The id is stored even when it matches none of the four branches below. In that case the
        // title and column labels keep their previous text.
        m_strLeaderBoardId = leaderBoardId;
        
        if (leaderBoardId.Equals("LEADERBOARD_ID_CREATE_GOLD_POINT"))
        {
            // 생산 골드 포인트
            transform.Find("NowFilterType").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("TOP_CREATE_GOLD_POINT");
            // 시간당 생산량
            transform.Find("RankTypeLabel").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("OUTPUT");
        }
        else if (leaderBoardId.Equals("LEADERBOARD_ID_PVP_BATTLE_POINT"))
        {
            // 전투력
            transform.Find("NowFilterType").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("TOP_PVP_BATTLE_POINT");
            // 전투력
            transform.Find("RankTypeLabel").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("PVP_BATTLE_POINT");
        }
        else if (leaderBoardId.Equals("LEADERBOARD_ID_ALL_AP_POINT"))
        {
            // AP 포인트
            transform.Find("NowFilterType").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("TOP_ALL_AP_POINT");
            // The AP and DP columns use fixed text instead of a localized key.
            transform.Find("RankTypeLabel").GetComponent<UILabel>().text = "AP";
        }
        else if (leaderBoardId.Equals("LEADERBOARD_ID_ALL_DP_POINT"))
        {
            // DP 포인트
            transform.Find("NowFilterType").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("TOP_ALL_DP_POINT");
            transform.Find("RankTypeLabel").GetComponent<UILabel>().text = "DP";
        }
        
        // 필터 타입 리스트 패널이 켜져있으면 끄기
        if(transform.Find("FilterTypeListPanel").gameObject.activeSelf)
        {
            // The filter list is closed on each open, so a list left open from an earlier view
            // does not stay on screen.
            transform.Find("FilterTypeListPanel").gameObject.SetActive(false);
        }
        
        // 상위 랭크 리스트 초기화
        for (int i = 0, iMax = m_pTopRankGrid.transform.childCount; i < iMax; i++)
        {
            // Always index 0: DestroyImmediate removes the child at once and the rest shift down,
            // while iMax was read before the loop started. With 3 rows, three passes each remove
            // the current first child and leave the grid empty.
            var child = m_pTopRankGrid.transform.GetChild(0);
            
            DestroyImmediate(child.gameObject);
        }

        // bFirst drives the alternating backgrounds for rows below the top three. It flips only in
        // that branch, so the stripes always start with bg_1 at the first such row.
        var bFirst = true;
        for (int i = 0; i < PlayerManager.GetInst().m_lTopRankList.Count; i++)
        {
            var obj = NGUITools.AddChild(m_pTopRankGrid.gameObject, m_pRankInfoContent);
            
            obj.transform.Find("Rank").GetComponent<UILabel>().text = 
                PlayerManager.GetInst().m_lTopRankList[i].m_iRank.ToString();
            
            // An empty nickname falls back to a name looked up from the row's user id through
            // SocialManager.
            if (!PlayerManager.GetInst().m_lTopRankList[i].m_strNickName.Equals(string.Empty))
            {
                obj.transform.Find("Name").GetComponent<UILabel>().text = 
                    PlayerManager.GetInst().m_lTopRankList[i].m_strNickName;
            }
            else
            {
                obj.transform.Find("Name").GetComponent<UILabel>().text =
                    SocialManager.GetInst().GetUserNameByChannelId(
                        PlayerManager.GetInst().m_lTopRankList[i].m_strUserId);
            }
            
            obj.transform.Find("Value").GetComponent<UILabel>().text = 
                PlayerManager.GetInst().m_lTopRankList[i].m_iValue.ToString();

            obj.transform.Find("Nation").GetComponent<UISprite>().spriteName =
                PlayerManager.GetInst().m_lTopRankList[i].m_iNationCode.ToString();
            
            // 순위에 따라 색상 변경
            if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 1)
            {
                // Worked example for ranks 1 to 6: gold, silver, bronze, then bg_1, bg_2, bg_1.
                obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_gold";
            }
            else if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 2)
            {
                obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_silver";
            }
            else if (PlayerManager.GetInst().m_lTopRankList[i].m_iRank == 3)
            {
                obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_bronze";
            }
            else
            {
                if (bFirst)
                {
                    obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_1";
                }
                else
                {
                    obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_2";
                }

                bFirst = !bFirst;
            }
        }
        // Reposition lays out the newly added rows. SetDragAmount(0, 0, false) moves the parent
        // scroll view back to its start.
        m_pTopRankGrid.Reposition();
        m_pTopRankGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
        
        // 내 랭크 리스트 초기화
        for (int i = 0, iMax = m_pMyRankGrid.transform.childCount; i < iMax; i++)
        {
            var child = m_pMyRankGrid.transform.GetChild(0);
            
            DestroyImmediate(child.gameObject);
        }
        
        // A rank of 0 means the player has no rank. No row is built, and the NoneMyRankBack
        // placeholder is shown instead.
        if (PlayerManager.GetInst().m_pMyRankData.m_iRank != 0)
        {
            transform.Find("NoneMyRankBack").gameObject.SetActive(false);
            
            var obj = NGUITools.AddChild(m_pMyRankGrid.gameObject, m_pRankInfoContent);
            
            obj.transform.Find("Rank").GetComponent<UILabel>().text = 
                PlayerManager.GetInst().m_pMyRankData.m_iRank.ToString();
            
            // The player's own row takes its name and nation from the local player data, not from
            // m_pMyRankData.
            obj.transform.Find("Name").GetComponent<UILabel>().text =
                PlayerManager.GetInst().GetNickName();
            
            obj.transform.Find("Value").GetComponent<UILabel>().text =
                PlayerManager.GetInst().m_pMyRankData.m_iValue.ToString();
            
            obj.transform.Find("Nation").GetComponent<UISprite>().spriteName =
                PlayerManager.GetInst().m_iNationCode.ToString();

            // 버튼이 눌리지 않게
            obj.GetComponent<BoxCollider>().enabled = false;
            
            // The blue background sets the player's own row apart from the striped top-rank rows.
            obj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_2_rankinfo_bg_blue";
        }
        else
        {
            transform.Find("NoneMyRankBack").gameObject.SetActive(true);
        }
        
        m_pMyRankGrid.Reposition();
    }

    /// <summary>
    /// 랭킹 종류 선택 버튼 
    /// </summary>
    public void SelectRankTypeBtn()
    {
        // Flips the filter list between shown and hidden on each press.
        if(transform.Find("FilterTypeListPanel").gameObject.activeSelf)
        {
            // 패널 비활성화
            transform.Find("FilterTypeListPanel").gameObject.SetActive(false);
        }
        else
        {
            // 패널 활성화
            transform.Find("FilterTypeListPanel").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 리더보드 보러가기 버튼
    /// </summary>
    public void LeaderBoarBtn()
    {
        // The leaderboard id follows m_strLeaderBoardId, so this shows the board opened in the panel.
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(m_strLeaderBoardId);
    }
    
    /// <summary>
    /// 창 닫기 버튼
    /// </summary>
    public void ClosePanel()
    {
        // The controller is looked up by name here, because this panel keeps no reference to it.
        LobbyScene_Controller lobbySceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        
        lobbySceneController.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }
}
