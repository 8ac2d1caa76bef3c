/*
 * Lists the guide entries held by GuideManager and remembers which screen opened the list, so that
 * closing returns there. OpenPanel stores the state and rebuilds the rows, then scrolls to the
 * top. ClosePanel hides the panel and the background and reopens the screen chosen by the stored
 * state. GuidePanel reads GetPanelState so that returning to this list keeps that same origin.
 */
using UnityEngine;


public class LobbyScene_GuideListPanel : MonoBehaviour {

    public UIGrid m_pGrid;
    public GameObject m_pGuideListContent;


    /// <summary>
    /// Set on each OpenPanel call and read by ClosePanel and GetPanelState.
    /// </summary>
    private PanelState m_ePanelState;

    //패널 상태
    public enum PanelState : int
    {
        Option = 0,
        CitizenInfo = 1,
        RoomList = 2,
        UnlockRoom = 3,
        MapSelect = 4,
        PvP = 5
    }

    //--열기/닫기------------------------------------------------------------------

    //패널 열기
    public void OpenPanel(PanelState state)
    {
        gameObject.SetActive(true);
        m_ePanelState = state;

        // Removes child 0 on every pass; DestroyImmediate detaches it at once, so the next child
        // moves to index 0.
        for (int i = m_pGrid.transform.childCount; i > 0; i--)
        {
            Transform item = m_pGrid.transform.GetChild(0);  // 0번째 인덱스 부터 삭제하면 알아서 정렬됨
            DestroyImmediate(item.gameObject);
        }

        for (int i = 0; i < GuideManager.GetInst().m_lGuideList.Count; i++)
        {
            GameObject item = NGUITools.AddChild(m_pGrid.gameObject, m_pGuideListContent);
            item.GetComponent<LobbyScene_GuideListContent>().Init(GuideManager.GetInst().m_lGuideList[i]);
        }
        // Row layout and the scroll reset both come after all the rows are added.
        m_pGrid.GetComponent<UIGrid>().Reposition();
        m_pGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    //패널 닫기
    public void ClosePanel()
    {
        LobbyScene_Controller sceneContorl = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        sceneContorl.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if (m_ePanelState == PanelState.Option)
        {
            sceneContorl.OpenSettingPanel();
        }
        else if (m_ePanelState == PanelState.CitizenInfo)
        {
            // CitizenInfo and RoomList reopen their panels with the state those panels currently
            // hold, read back from them.
            sceneContorl.OpenCitizenInfoPanel(sceneContorl.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.RoomList)
        {
            sceneContorl.OpenRoomPanel(sceneContorl.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.UnlockRoom)
        {
            sceneContorl.OpenUnLockRoomPanel();
        }
        else if (m_ePanelState == PanelState.MapSelect)
        {
            sceneContorl.OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.PvP)
        {
            // PvP is reopened through m_pLobbyPvP and not through a controller method.
            sceneContorl.m_pLobbyPvP.OpenPvPPanel();
        }
    }

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }
}
