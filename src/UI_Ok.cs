/*
 * Single-button message dialog whose State picks what OK does: nothing, quit, reload the login
 * scene, open the store link, show a PvP unlock notice or end an ad. OkBtn closes first, moves the
 * tutorial on if it waits at step 2900, then runs the state's action.
 */
using UnityEngine;

public class UI_Ok : MonoBehaviour {

	public enum State
	{
		Normal = 0,
        GameExit,
        ReStart,
        Update,
        UnlockOccupation,
        AdContinue,
	}

	private State m_pState;
    //============================================
	public void Show(string str, State state)
	{
		this.gameObject.SetActive(true);
		m_pState = state;
		this.transform.Find("Label").GetComponent<UILabel>().text = str;
	}

	public void OkBtn()
	{
		ClosePanel();

		// Any OK press while the tutorial is enabled at step 2900 advances it, whatever the State.
		if (TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() == 2900)
		{
            TutorialManager.Instance.NextStep();
		}

		switch (m_pState)
		{
		case State.Normal:
			
			break;
		case State.GameExit:
            Application.Quit();
			break;
		case State.ReStart:
				
			AutoFade.LoadLevel("LoginScene");

			break;
		case State.Update:

            Application.OpenURL(SubUtill.GetGameMarketLink());
			break;
		case State.UnlockOccupation:
            // The notice shows only when SceneController has a LobbyScene_Controller and the
            // player's PvP match flag is set.
            if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null && PlayerManager.GetInst().m_isPvPMatch)
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

                sceneController.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("PVP_UNLOCK_SHOW"), LanguageManager.GetInst().GetText("PVP_UNLCOK_SHOW2"), "lobby_1_caution_4", UI_ImgOk.State.Normal);
            }
			break;
        case State.AdContinue:
            AdManager.Instance.EndAd();
            break;
		}
	}

	public void ClosePanel()
	{
		this.gameObject.SetActive(false);
		this.transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}



}
