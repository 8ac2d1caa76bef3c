/*
 * Hub for the modal popups: each Open method shows the black backdrop and this panel, then passes
 * its arguments to one child dialog's Show. The child dialogs hide themselves and the backdrop
 * through their parent's m_pBlackBack, so they rely on being children of this object. The loading
 * panel is handled apart and never touches the backdrop.
 */
using UnityEngine;
using System.Net.Json;

public class UI_FeedbackPanel : MonoBehaviour {

    public UI_Ok m_pOkPanel;
    public UI_OkCancel m_pOkCancelPanel;

    public UI_ImgOk m_pImgOkPanel;
    public UI_ImgOkCanel m_pImgOkCancelPanel;

    public UI_BanishOkCancel m_pBanishOkCancelPanel;

    public GameObject m_pStaterPackagePanel;

    public GameObject m_pLoadingPanel;

    /// <summary>
    /// Dimmed background shown by every Open method except OpenLoadingPanel, and hidden again when
    /// a dialog or the starter package panel closes.
    /// </summary>
    public GameObject m_pBlackBack;

    public void OpenOkPanel(string str, UI_Ok.State state)
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pOkPanel.Show(str, state);
    }

    public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, JsonObjectCollection jsonData = null)
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pOkCancelPanel.Show(str, state, isImg, jsonData);
    }

    public void OpenImgOkPanel(string str, string warning, string imgName, UI_ImgOk.State state)
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pImgOkPanel.Show(str, warning, imgName, state);
    }

    public void OpenImgOkCancelPanel(string str, string warning, string imgName, UI_ImgOkCanel.State state)
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pImgOkCancelPanel.Show(str,warning,imgName,state);
    }

    public void OpenBanishOkCancelPanel(string str1, string str2, UI_BanishOkCancel.State state, JsonObjectCollection jsonData = null)
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pBanishOkCancelPanel.Show(str1, str2, state, jsonData);
    }

    public void OpenStarterPackage()
    {
        m_pBlackBack.SetActive(true);
        this.gameObject.SetActive(true);
        m_pStaterPackagePanel.SetActive(true);
    }

    public void StaterPackageOkBtn()
    {
        // Starts a store purchase for the in-app product of market sale entry 1; this method does
        // not close the starter package panel.
        InAppManager.Instance.BuyProductID(MarketManager.GetInst().GetMarketSaleData(1).m_strInAppName, 0);
    }

    public void CloseStarerPackage()
    {
        m_pBlackBack.SetActive(false);
        m_pStaterPackagePanel.SetActive(false);
    }

    public void OpenLoadingPanel(string str)
    {
		m_pLoadingPanel.gameObject.SetActive(true);
        // The loading text goes to the first child of the loading panel, which must carry a
        // UILabel.
        m_pLoadingPanel.transform.GetChild(0).GetComponent<UILabel>().text = str;
    }

    public void CloseLoadingPanel()
    {
        m_pLoadingPanel.gameObject.SetActive(false);
    }
}
