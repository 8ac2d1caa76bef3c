/*
 * On click, finds the object named "SceneController", sets the auto-explore citizen list panel's
 * sort type to this button's configured value, then runs SortTypeBtn.
 */
using UnityEngine;

public class LobbyScene_AutoExploreCitizenListSortContent : MonoBehaviour {

    
    public LobbyScene_AutoExploreCitizenListPanel.SortType m_eSortType;

    public void OnClick()
    {
        LobbyScene_AutoExploreCitizenListPanel panel = GameObject.Find("SceneController").
            GetComponent<LobbyScene_Controller>().m_pAutoExploreCitizenListPanel.
            GetComponent<LobbyScene_AutoExploreCitizenListPanel>();

        // The sort type must be set before SortTypeBtn runs.
        panel.SetSortType(m_eSortType);
        panel.SortTypeBtn();
    }
}
