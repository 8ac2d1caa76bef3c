/*
 * Rank-type tab: on click it maps its enum value to a leaderboard id key and asks the lobby
 * controller to show that leaderboard, unless the total rank panel already shows it.
 */
using UnityEngine;

public class LobbyScene_TotalRankTypeContent : MonoBehaviour {

    /// <summary>
    /// Values are fixed at 1 to 4, one per leaderboard key chosen in OnClick.
    /// </summary>
    public enum Type
    {
        BestCreateGold = 1,
        BestBattlePoint = 2,
        Ap = 3,
        Dp = 4,
    }
    public LobbyScene_TotalRankTypeContent.Type m_eTotalRankType;

    void OnClick() {
        string id = string.Empty;
        if (m_eTotalRankType.Equals(LobbyScene_TotalRankTypeContent.Type.BestCreateGold)) {
            id = "LEADERBOARD_ID_CREATE_GOLD_POINT";
        } else if (m_eTotalRankType.Equals(LobbyScene_TotalRankTypeContent.Type.BestBattlePoint)) {
            id = "LEADERBOARD_ID_PVP_BATTLE_POINT";
        } else if (m_eTotalRankType.Equals(LobbyScene_TotalRankTypeContent.Type.Ap)) {
            id = "LEADERBOARD_ID_ALL_AP_POINT";
        } else if (m_eTotalRankType.Equals(LobbyScene_TotalRankTypeContent.Type.Dp)) {
            id = "LEADERBOARD_ID_ALL_DP_POINT";
        }

        // Skips the reload when the panel already shows the same leaderboard id.
        if (!GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().m_strLeaderBoardId
            .Equals(id)) {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().ShowLeaderBoardRank(id);
        }
    }
}
