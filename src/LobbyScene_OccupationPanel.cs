using UnityEngine;

/// <summary>
/// 점령 지역 선택 패널. 점령 데이터마다 LobbyScene_OccupationContent 하나를 그리드에 만든다.
/// </summary>
public class LobbyScene_OccupationPanel : MonoBehaviour
{
    public GameObject m_pOccupationContent;     // 지역 하나 프리팹
    public UIGrid m_pOccupationGrid;
    public GameObject m_pInvasionRewardBack;    // 잠긴 지역의 보상 미리보기

    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);
        m_pInvasionRewardBack.SetActive(false);

        // 자식을 0번부터 바로 지우므로 개수를 먼저 읽는다.
        int count = m_pOccupationGrid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            DestroyImmediate(m_pOccupationGrid.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < InvasionManager.GetInst().m_lOccupationDataList.Count; i++)
        {
            GameObject item = NGUITools.AddChild(m_pOccupationGrid.gameObject, m_pOccupationContent);
            item.GetComponent<LobbyScene_OccupationContent>().InitContent(InvasionManager.GetInst().m_lOccupationDataList[i].m_iId);
        }
        m_pOccupationGrid.Reposition();
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 내 그룹 보기. 시민 패널을 닫으면 이 패널로 돌아온다.
    /// </summary>
    public void MyGroupBtn()
    {
        ClosePanel();
        m_pLobbyScene.OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState.OccuaptionSelect);
    }
}
