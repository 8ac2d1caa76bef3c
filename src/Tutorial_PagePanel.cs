/*
 * Steps through a list of tutorial pages, showing one page at a time with an "n / total" counter.
 * OpenPanel hides every page and starts from -1 so NextContent shows the first; stepping past the
 * last page advances the tutorial and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_PagePanel : MonoBehaviour {

    public UILabel m_pContentNum;
    public List<GameObject> m_lTutorialPageList;

    private int m_iNowContent;

    public void OpenPanel()
    {
        for(int i = 0; i < m_lTutorialPageList.Count; i++)
        {
            m_lTutorialPageList[i].gameObject.SetActive(false);
        }

        // Starting at -1 lets the increment in NextContent land on page 0 without hiding anything
        // first.
        m_iNowContent = -1;
        NextContent();
    }

    public void NextContent()
    {
        
        if (m_iNowContent >= 0)
        {
            m_lTutorialPageList[m_iNowContent].gameObject.SetActive(false);
        }

        m_iNowContent++;
        
        if(m_iNowContent < m_lTutorialPageList.Count)
        {
            UpdateContent();
        }
        else
        {
            TutorialManager.Instance.NextStep();
            DestroyImmediate(this.gameObject);
        }
    }
    public void PrevContent()
    {
        // On page 0 nothing is hidden and the index drops to -1, then is put back to 0, so Prev
        // leaves the first page visible.
        if (m_iNowContent > 0)
        {
            m_lTutorialPageList[m_iNowContent].gameObject.SetActive(false);
        }

        m_iNowContent--;

        if (m_iNowContent >= 0)
        {
            UpdateContent();
        }
        else{
            m_iNowContent = 0;
        }
    }

    private void UpdateContent()
    {
        // The Prev button is hidden on the first page only.
        if(m_iNowContent == 0)
        {
            this.transform.Find("PrevStepBtn").gameObject.SetActive(false);
        }
        else
        {
            this.transform.Find("PrevStepBtn").gameObject.SetActive(true);
        }

        m_pContentNum.text = (m_iNowContent + 1) + " / " + m_lTutorialPageList.Count;

        m_lTutorialPageList[m_iNowContent].gameObject.SetActive(true);
    }
}
