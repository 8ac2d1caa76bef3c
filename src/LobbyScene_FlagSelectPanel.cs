/*
 * Lets the player choose a nation flag. OpenPanel rebuilds the grid with one entry per id from 0
 * to 242, scrolls to the top, and calls NowFlagSet. NowFlagSet shows the player's nation code in
 * the "NowNation" sprite and highlights the matching entry. ClosePanel hides the panel and the
 * background, then reopens the settings panel.
 */
using UnityEngine;

public class LobbyScene_FlagSelectPanel : MonoBehaviour {
    public UIGrid m_pFlagGrid;
    public GameObject m_pFlagContent;
    
    public void OpenPanel()
    {
        gameObject.SetActive(true);

        for (int i = m_pFlagGrid.transform.childCount; i > 0; i--)
        {
            Transform item = m_pFlagGrid.transform.GetChild(0);  // 0번째 인덱스 부터 삭제하면 알아서 정렬됨
            DestroyImmediate(item.gameObject);
        }

        // The bound is inclusive, which gives 243 entries.
        for (int i = 0; i <= 242; i++)
        {
            GameObject item = NGUITools.AddChild(m_pFlagGrid.gameObject, m_pFlagContent);
            item.GetComponent<LobbyScene_FlagContent>().Init(i);
        }

        m_pFlagGrid.Reposition();
        m_pFlagGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
        NowFlagSet();
    }

    public void NowFlagSet()
    {
        // The sprite name is the code written as a decimal string; code 12, for example, gives
        // "12".
        transform.Find("NowNation").GetComponent<UISprite>().spriteName = PlayerManager.GetInst().m_iNationCode.ToString();
        for (int i = 0; i < m_pFlagGrid.transform.childCount; i++)
        {
            // Every highlight is cleared first, so only entries whose id matches the nation code
            // stay lit.
            m_pFlagGrid.transform.GetChild(i).Find("Sprite").gameObject.SetActive(false);
            if (m_pFlagGrid.transform.GetChild(i).GetComponent<LobbyScene_FlagContent>().m_iId == PlayerManager.GetInst().m_iNationCode)
            {
                m_pFlagGrid.transform.GetChild(i).Find("Sprite").gameObject.SetActive(true);
            }
        }
    }

    public void ClosePanel()
    {
        LobbyScene_Controller sceneContorl = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        sceneContorl.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        sceneContorl.OpenSettingPanel();
    }
}
