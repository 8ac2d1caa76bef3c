/*
 * Sort button: on click it finds the mutation list panel through the scene controller, sets this
 * button's sort type on it, then calls SortTypeBtn.
 */
using UnityEngine;

public class LobbyScene_MutationSortContent : MonoBehaviour {
    public LobbyScene_MutationListPanel.SortType m_eSortType;

    public void OnClick() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        LobbyScene_MutationListPanel tPanel = tController.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>();
        tPanel.SetSortType(this.m_eSortType);
        tPanel.SortTypeBtn();
    }
}
