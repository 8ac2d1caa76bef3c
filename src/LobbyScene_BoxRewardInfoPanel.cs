/*
 * Shows a reward box prompt whose sprite, text and close button depend on why it was opened: a
 * boss clear, an occupation clear or a lobby random box. OpenPanel must run first, because it
 * caches the scene controller and the state that OkBtn and ClosePanel read. For the two clear
 * rewards, OK hides this prompt and opens the reward result panel with the matching reward type.
 * For the random box, OK plays a video ad instead, and closing destroys the lobby box object
 * before the scene's step check runs.
 */
using UnityEngine;

public class LobbyScene_BoxRewardInfoPanel : MonoBehaviour
{
    public enum PanelState
    {
        BossClear,
        OccupationClear, //점령 보상
        LobbyRandomBox
    };

    private PanelState m_ePanelState;

    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel(PanelState state)
    {
        this.gameObject.SetActive(true);
        // Found by object name on each opening; calling OkBtn or ClosePanel before any OpenPanel
        // leaves this null.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        m_ePanelState = state;

        // Hidden by default so clear rewards can only be taken through OK; only the random box
        // turns it back on.
        this.transform.Find("CloseBtn").gameObject.SetActive(false);

        if (m_ePanelState == PanelState.BossClear)
        {
            this.transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_basicbox";
            this.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BOSS_CLEAR_REWARD");
        }
        else if (m_ePanelState == PanelState.OccupationClear)  //점령
        {
            this.transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_basicbox";
            this.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_REWARD");
        }
        else if (m_ePanelState == PanelState.LobbyRandomBox)
        {
            this.transform.Find("CloseBtn").gameObject.SetActive(true);

            this.transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_adbox";
            this.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LOBBY_RANDOM_REWARD_BOX");
        }
    }

    public void OkBtn()
    {
        if (m_ePanelState == PanelState.BossClear)
        {
            CloseOnlyPanel();
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.BossReward, LobbyScene_RewardResultPanel.BoxType.Default);
        }
        else if (m_ePanelState == PanelState.OccupationClear)  //점령
        {
            CloseOnlyPanel();
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.InvasionReward, LobbyScene_RewardResultPanel.BoxType.Default);
        }
        else if(m_ePanelState == PanelState.LobbyRandomBox)
        {
            // The prompt is left open here, with no callback passed to the ad.
            AdManager.Instance.PlayAd(AdManager.State.VideoRandom, null);
        }
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);

        this.gameObject.SetActive(false);

        // Every listed state ends in LobbySceneStepCheck, so the lobby continues its sequence once
        // the prompt is dismissed.
        if (m_ePanelState == PanelState.BossClear)
        {
            m_pLobbyScene.LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.OccupationClear)  //점령
        {
            m_pLobbyScene.LobbySceneStepCheck();
        }
        else if(m_ePanelState == PanelState.LobbyRandomBox)  
        {
            if(m_pLobbyScene.m_pLobbyRandomAdBoxObj != null)
                GameObject.DestroyImmediate(m_pLobbyScene.m_pLobbyRandomAdBoxObj);

            m_pLobbyScene.LobbySceneStepCheck();
        }
    }

    /// <summary>
    /// Hides without the step check, so OkBtn can hand off to the result panel without advancing
    /// the lobby sequence.
    /// </summary>
    public void CloseOnlyPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);

        this.gameObject.SetActive(false);
    }

    public PanelState GetPanelState() { return m_ePanelState; }
}
