using UnityEngine;

/// <summary>
/// 로비 씬 창고 패널
/// </summary>
public class LobbyScene_StoragePanel : MonoBehaviour
{
    // 로비 씬 컨트롤러
    private LobbyScene_Controller m_pLobbyScene;
    
    // 창고 리스트 테이블
    public UITable m_pStorageListTable;
    
    // 창고 리스트 컨텐츠
    public GameObject m_pStorageContent;

    
    /// <summary>
    /// 패널 오픈
    /// </summary>
    public void OpenPanel()
    {
        // The controller is fetched here and used by ClosePanel, so ClosePanel before the first
        // OpenPanel would dereference null.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        
        // 새로운 창고가 있을 경우 액션 끄기
        m_pLobbyScene.StorageNewUpdate(false);

        // The current count is copied to the old count so the "new item" check compares against
        // what the player has now seen.
        gameObject.SetActive(true);
        
        // 기존 갯수 백업
        StorageManager.GetInst().m_iOldStorageCount = StorageManager.GetInst().m_iNowStorageCount;
        
        // 창고 리스트 초기화
        for (int i = 0, iMax = m_pStorageListTable.transform.childCount; i < iMax; i++)
        {
            // Index 0 is always taken because DestroyImmediate removes the child at once and
            // shifts the rest down. iMax is captured first so every original child is removed.
            var child = m_pStorageListTable.transform.GetChild(0);
            
            DestroyImmediate(child.gameObject);
        }

        for (int i = 0; i < StorageManager.GetInst().m_lStorageDataList.Count; i++)
        {
            var obj = NGUITools.AddChild(m_pStorageListTable.gameObject, m_pStorageContent);
            
            obj.GetComponent<LobbyScene_StorageContent>().Init(StorageManager.GetInst().m_lStorageDataList[i]);
        }
        // Reposition runs after all rows are added, and the scroll is reset to the top so that a
        // reopened list does not keep its old offset.
        m_pStorageListTable.GetComponent<UITable>().Reposition();
        m_pStorageListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }
    
    /// <summary>
    /// 패널 닫기 버튼
    /// </summary>
    public void ClosePanel()
    {
        // 삭제 리스트가 존재할 경우
        if (StorageManager.GetInst().m_lDeleteStorageIdList.Count != 0)
        {
            // When deletions are pending, the panel and background stay open here. Closing them
            // must happen after StorageDelete's response, outside this class.
            m_pLobbyScene.m_pLobbyWebRequest.StorageDelete(
                StorageManager.GetInst().m_lDeleteStorageIdList);
        }
        else
        {
            m_pLobbyScene.m_pBlackBG.SetActive(false);

            gameObject.SetActive(false);
        }
    }
}
