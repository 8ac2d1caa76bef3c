/*
 * Shows a single guide entry. Its title, summary and explanation text keys are built from the
 * entry id, so id 7 gives "GUIDE_TITLE_7", and the image comes from m_strImgName. After the text
 * is filled in, the explanation is moved below the summary and the back box's collider is resized.
 * m_ePanelState records which screen opened the guide, and ClosePanel reopens that screen.
 */
using UnityEngine;

public class LobbyScene_GuidePanel : MonoBehaviour
{
    public UIScrollBar m_pScrollBar;
    public UIGrid m_pGuideGrid;
    public GameObject m_pGuideBack;
    //리스트로 돌아갈건지, 시민정보로 돌아갈건지 인덱스가 다르므로 구분해줌
    public PanelState m_ePanelState;


    //패널 상태
    public enum PanelState : int
    {
        CitizenInfo =0,
        OccupationList  =  1,
        OccupationCitizenList   = 2,
        GuideList
    }

    //--열기/닫기------------------------------------------------------------------

    //패널 열기
    public void OpenPanel(GuideManager.GuideData data, PanelState state)
    {
        gameObject.SetActive(true);
        m_ePanelState = state;

        transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_TITLE_" + data.m_iId);
        m_pGuideGrid.transform.Find("GuideInfo/Sprite").GetComponent<UISprite>().spriteName = data.m_strImgName;
        m_pGuideGrid.transform.Find("GuideInfo/Summary").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_SUMMARY_"+data.m_iId);
        m_pGuideGrid.transform.Find("GuideInfo/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_EXPLAIN_" + data.m_iId);

        Vector2 summaryPos = m_pGuideGrid.transform.Find("GuideInfo/Summary").localPosition;
        Vector2 explainPos =m_pGuideGrid.transform.Find("GuideInfo/Explain").localPosition;

        // Keeps x and sets y to the summary's y minus the summary label height minus 50. A summary
        // at -20 that is 100 high puts the explanation at -170.
        m_pGuideGrid.transform.Find("GuideInfo/Explain").localPosition = new Vector3(explainPos.x, (summaryPos.y - m_pGuideGrid.transform.Find("GuideInfo/Summary").GetComponent<UILabel>().height) - 50); //가이드 이미지 라벨크기에 따른 Y축 조절

        // Fits the collider to the widgets first; the lines after it then force the center x to 0
        // and the width to 590 and set z to 0, keeping the computed center y and height.
        NGUITools.UpdateWidgetCollider(m_pGuideBack); //가이드 전체 박스겟기 조절
        Vector2 centerPos = m_pGuideBack.GetComponent<BoxCollider>().center;
        Vector2 size = m_pGuideBack.GetComponent<BoxCollider>().size;
        m_pGuideBack.GetComponent<BoxCollider>().center =  new Vector3(0,centerPos.y,0);  ///NGUITools.UpdateWidgetCollider(m_pGuideBack)할 때, 어레인지 값이 변경이 됨
        m_pGuideBack.GetComponent<BoxCollider>().size =  new Vector3(590,size.y,0) ;

        // The scroll resets to the top on each open.
        m_pGuideGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    //패널 닫기
    public void ClosePanel()
    {
        LobbyScene_Controller sceneContorl = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        sceneContorl.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);

        if (m_ePanelState == PanelState.GuideList)
        {//가이드 리스트에서 넘긴 정보였다면 돌아가기 값을 OpenGuideListPanel에서 받아온 값으로 넣어줌
            // Reopens the list with the list panel's own stored state, so closing the list still
            // returns to the screen that first opened it.
            sceneContorl.OpenGuideListPanel(sceneContorl.m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.CitizenInfo)
        {
            sceneContorl.OpenCitizenInfoPanel(sceneContorl.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.OccupationCitizenList)
        {
            sceneContorl.OpenOccuatpionCitizenListPanel(sceneContorl.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.OccupationList)
        {
            // The occupation list reopens without a state argument.
            sceneContorl.OpenOccupationPanel();
        }
    }
}
