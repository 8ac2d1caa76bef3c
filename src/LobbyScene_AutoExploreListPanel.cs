using UnityEngine;

/// <summary>
/// 로비 씬 자동탐색 리스트 패널.
/// </summary>
public class LobbyScene_AutoExploreListPanel : MonoBehaviour
{
    public GameObject   m_pAutoExploreListContent;   // 자동 탐색 리스트 컨텐츠.
    public UITable      m_pAutoExploreListTable;     // 자동 탐색 리스트 테이블.


    /// <summary>
    /// 자동탐색 리스트 패널 열기.
    /// </summary>
    public void OpenPanel()
    {
        // 패널을 킨다.
        gameObject.SetActive( true);
        // 자동탐색 컨텐츠 리스트 제거.
        int childCount      = m_pAutoExploreListTable.transform.childCount;
        // The count is taken first, and child 0 is destroyed each time. DestroyImmediate shifts
        // the next child to index 0 at once.
        for( int i=0; i < childCount; ++i)
        {
            // 추가한 맴버를 앞에서부터 하나씩 지운다.
            Transform child = m_pAutoExploreListTable.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        // 자동탐색 컨텐츠 리스트 추가.
        for( int i=0; i < MapManager.GetInst().m_lThemaDataList.Count; ++i)
        {
            // This adds one row for every theme in the map data, in list order.
            GameObject cloneObj     = NGUITools.AddChild( m_pAutoExploreListTable.gameObject, m_pAutoExploreListContent);
            cloneObj.GetComponent<LobbyScene_AutoExploreListContent>().Init( MapManager.GetInst().m_lThemaDataList[i]);
        }

        // 자동탐색 컨텐츠 리스트 리포지션.
        m_pAutoExploreListTable.Reposition();

        // 스크롤 뷰의 위치를 처음 위치로 되돌림.
        m_pAutoExploreListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// 자동탐색 리스트 패널 닫기.
    /// </summary>
    public void ClosePanel()
    {
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();
        // This hides the shared dark background and then the panel. Unlike the info panel, it
        // reopens nothing.
        lobbyScene.m_pBlackBG.SetActive(false);

        // 플래그를 끈다.
        gameObject.SetActive( false);
    }
}
