/*
 * Single-button message dialog with a caption, a warning line and a sprite chosen by name; OK
 * closes it and the backdrop held by the parent feedback panel. Its only State, Normal, adds no
 * further action.
 */
using UnityEngine;

public class UI_ImgOk : MonoBehaviour {

    public enum State
    {
        Normal = 0,
    }

    private State m_pState;

    //============================================

    public void Show(string str, string warning, string imgName, State state)
    {
        this.gameObject.SetActive(true);
        m_pState = state;
        this.transform.Find("Label").GetComponent<UILabel>().text = str;
        this.transform.Find("Warning").GetComponent<UILabel>().text = warning;
        this.transform.Find("Img").GetComponent<UISprite>().spriteName = imgName;
    }

    public void OkBtn()
    {
        ClosePanel();

		switch (m_pState)
		{
			case State.Normal:
					
			break;
		}
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        this.transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
    }
}
