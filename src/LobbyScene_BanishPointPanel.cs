/*
 * Shows how many banish points the player has toward a cap and how many gacha draws they cover,
 * animating a slider and label from the last shown value to the current one. OpenPanel records
 * which screen the panel was opened from and refreshes the display. ClosePanel later uses that
 * recorded state to decide whether to reopen the citizen list, while OnlyClosePanel just hides.
 * RewardBtn requests a gacha draw only when the points cover one draw's cost.
 */
using DG.Tweening;
using UnityEngine;

public class LobbyScene_BanishPointPanel : MonoBehaviour
{
    public UISlider m_pBanishPointSlider;
    public UILabel m_pBanishPointLabel;
    public UILabel m_pRemainCount;

    /// <summary>
    /// Set by OpenPanel and read by ClosePanel to choose where control returns.
    /// </summary>
    private PanelState m_ePanelState;

    [HideInInspector]
    public int m_iBanishPoint;

    public enum PanelState
    {
        CitizenInfo,
        ChangeCitizenInfo,
        InsideCitizenList,
        waitCitizenList,
        Menu
    };

    public PanelState GetPanelState() { return m_ePanelState; }

    public void OpenPanel(PanelState state)
    { 
        this.gameObject.SetActive(true);

        m_ePanelState = state;

        SetBanishPointUI();
    }

    private void SetBanishPointUI()
    {
        this.transform.Find("Label (1)").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BANISH_POINT_EXPLAIN1", GlobalManager.GetInst().GetConstValue("GACHA_BANISH_POINT"));
        this.transform.Find("Label (5)").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BANISH_POINT_EXPLAIN2", GlobalManager.GetInst().GetConstValue("MAX_BANISH_POINT"));

        // Integer division gives whole draws only: 250 points at a cost of 100 shows "2".
        m_pRemainCount.text = (PlayerManager.GetInst().GetBanishPoint() / int.Parse(GlobalManager.GetInst().GetConstValue("GACHA_BANISH_POINT"))).ToString();

        int iPlayerBanishPoint = PlayerManager.GetInst().GetBanishPoint();

        if (iPlayerBanishPoint != m_iBanishPoint)
            DOTween.To(() => m_iBanishPoint, x => { m_iBanishPoint = x; m_pBanishPointSlider.value = m_iBanishPoint / float.Parse(GlobalManager.GetInst().GetConstValue("MAX_BANISH_POINT")); m_pBanishPointLabel.text = m_iBanishPoint.ToString() + " / " + GlobalManager.GetInst().GetConstValue("MAX_BANISH_POINT"); }, iPlayerBanishPoint, 1f).SetEase(Ease.OutQuad);
        else
        {
            // With no change the bar is set directly: 300 of a 1000 maximum gives 0.3 and the
            // label "300 / 1000".
            m_pBanishPointSlider.value = m_iBanishPoint / float.Parse(GlobalManager.GetInst().GetConstValue("MAX_BANISH_POINT"));
            m_pBanishPointLabel.text = m_iBanishPoint.ToString() + " / " + GlobalManager.GetInst().GetConstValue("MAX_BANISH_POINT");

        }

    }

    public void OnlyClosePanel()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pBlackBG.SetActive(false);

        this.gameObject.SetActive(false);
    }

    public void ClosePanel()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        pController.m_pBlackBG.SetActive(false);

        this.gameObject.SetActive(false);

        // InsideCitizenList reopens the list in its own current state; waitCitizenList reopens it
        // only if a grade-2 character is waiting; any other state just closes.
        if (m_ePanelState == PanelState.InsideCitizenList)
            pController.OpenCitizenListPanel(pController.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().GetPanelState(), false);
        else if (m_ePanelState == PanelState.waitCitizenList)
        {
            int iGrade2Count = 0;
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                    iGrade2Count++;
            }

            if (iGrade2Count != 0)
                pController.OpenCitizenListPanel(pController.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().GetPanelState(), false);
        }
    }

    public void RewardBtn()
    {
        LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        // Checked locally before any request: 80 points against a cost of 100 shows the shortage
        // message instead.
        if (PlayerManager.GetInst().GetBanishPoint() >= int.Parse(GlobalManager.GetInst().GetConstValue("GACHA_BANISH_POINT")))
        {
            pController.m_pLobbyWebRequest.BanishPointGacha();
        }
        else
        {
            pController.OpenOkPanel(LanguageManager.GetInst().GetText("BANISH_POINT_LACK"), UI_Ok.State.Normal);
        }
    }
}
