/*
 * A sort button for the occupation citizen list: its click passes the inspector-set sort type to
 * that panel, and only then runs SortTypeBtn.
 */
using UnityEngine;

public class LobbyScene_OccupationSortContent : MonoBehaviour {

	public LobbyScene_OccuaptionCitizenPanel.SortType m_eSortType;

	public void OnClick() {
		LobbyScene_OccuaptionCitizenPanel pOccuaptionCitizenPanel = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>();
		pOccuaptionCitizenPanel.SetSortType(m_eSortType);

		pOccuaptionCitizenPanel.SortTypeBtn();
	}
}
