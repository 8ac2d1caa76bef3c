/*
 * Shows the occupation area currently selected in InvasionManager (its name, enemy attack and
 * defense, and fuel cost) and handles this panel's buttons. OpenPanel has to run first, since it
 * caches the scene controller that the close, group and start handlers use. Starting an invasion
 * checks the player's fuel before sending the request.
 */
using UnityEngine;

/// <summary>
/// 선택한 점령 지역(InvasionManager.m_pNowSelectOccupation)의 정보와 습격 시작.
/// </summary>
public class LobbyScene_OccupationInfoPanel : MonoBehaviour
{
    public UILabel m_pName;
    public UILabel m_pEnemyAp;      // 적 공격력 합 = 유닛 공격력 x 유닛 수
    public UILabel m_pEnemyDp;
    public UILabel m_pNeedFuel;

    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel()
    {
        // The close, group and start handlers use this cached controller.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);

        InvasionManager.OccupationData pData = InvasionManager.GetInst().m_pNowSelectOccupation;
        m_pName.text = LanguageManager.GetInst().GetText("INVASION_NAME_" + pData.m_iId);
        // Total attack is per-unit attack times unit count; for example, 12 attack with 5 units
        // shows 60.
        m_pEnemyAp.text = (pData.m_iAp * pData.m_iUnitCount).ToString();
        m_pEnemyDp.text = pData.m_iTotalDp.ToString();
        m_pNeedFuel.text = pData.m_iFuel.ToString();
    }

    /// <summary>
    /// 닫으면 지역 선택 패널로 돌아간다.
    /// </summary>
    public void ClosePanel()
    {
        gameObject.SetActive(false);
        m_pLobbyScene.OpenOccupationPanel();
    }

    public void MyGroupBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_pLobbyScene.OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState.OccuaptionInfo);
    }

    /// <summary>
    /// 연료가 충분하면 습격 시작을 요청한다. 성공하면 InvasionScene으로 간다.
    /// </summary>
    public void InvasionStartBtn()
    {
        // Fuel exactly equal to the cost passes. Only a strictly smaller amount opens the warning.
        if (PlayerManager.GetInst().GetFuel() < InvasionManager.GetInst().m_pNowSelectOccupation.m_iFuel)
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_FUEL"), UI_Ok.State.Normal);
            return;
        }
        m_pLobbyScene.m_pLobbyWebRequest.InvasionStart(InvasionManager.GetInst().m_pNowSelectOccupation.m_iId);
    }
}
