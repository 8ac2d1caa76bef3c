/*
 * One prepare-buff button inside the citizen info panel. Init stores the buff and the owning
 * panel, sets the button image, hides "Count", "Select" and "Lock", then calls CountUpdate.
 * CountUpdate shows "X <count>" and shows the "Ad" child exactly when the count is zero; it can be
 * called again after the count changes. Select does nothing while "Lock" is active. Otherwise it
 * updates the shared explanation box, then either toggles this button's "Select" marker or, with a
 * zero count, opens an OK/Cancel prompt in PrepareBuffAd state carrying the buff id.
 */
using UnityEngine;
using System.Net.Json;

public class LobbyScene_PrepareBuffContent : MonoBehaviour {

	[HideInInspector]
	public LobbyScene_CitizenInfoPanel m_pCitizenInfoPanel;
	[HideInInspector]
	public BuffManager.PrepareBuff m_pPrepareBuff;

	public void Init(BuffManager.PrepareBuff prepareBuff, LobbyScene_CitizenInfoPanel panel)
	{
		m_pPrepareBuff = prepareBuff;
		m_pCitizenInfoPanel = panel;

		// The button's normal image is the buff's resource name, and the sprite is then resized to
		// that image's native size.
		GetComponent<UIButton>().normalSprite = m_pPrepareBuff.m_strResName;
		GetComponent<UISprite>().MakePixelPerfect();

		transform.Find("Count").gameObject.SetActive(false);
		transform.Find("Select").gameObject.SetActive(false);
		transform.Find("Lock").gameObject.SetActive(false);

		CountUpdate();
	}

	public void CountUpdate()
	{
		transform.Find("Count").gameObject.SetActive(true);
		transform.Find("Count").GetComponent<UILabel>().text = "X " + m_pPrepareBuff.m_iCount;

		if(m_pPrepareBuff.m_iCount == 0) {
			transform.Find("Ad").gameObject.SetActive(true);
		}
		else {
			transform.Find("Ad").gameObject.SetActive(false);
		}
	}

	public void Select()
	{
		if(transform.Find("Lock").gameObject.activeSelf == false) { 
			// The explanation pointer moves to this button's x position at a fixed y of 93, and
			// the name and explanation texts are keyed by buff id.
			m_pCitizenInfoPanel.m_pExploreBack.transform.Find("PrepareBuffExplain/Point").localPosition = new Vector3(transform.localPosition.x, 93, 0);
			m_pCitizenInfoPanel.m_pExploreBack.transform.Find("PrepareBuffExplain/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_" + m_pPrepareBuff.m_iId.ToString());
			m_pCitizenInfoPanel.m_pExploreBack.transform.Find("PrepareBuffExplain/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PREPARE_BUFF_EXPLAIN_" + m_pPrepareBuff.m_iId.ToString());

			// With buffs in stock, each click flips the "Select" marker on or off.
			if(m_pPrepareBuff.m_iCount != 0) {
				if(transform.Find("Select").gameObject.activeSelf) {
					transform.Find("Select").gameObject.SetActive(false);
				}
				else {
					transform.Find("Select").gameObject.SetActive(true);
				}
			}
			else {
				LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
				// The buff id is sent as a numeric JSON value named "id" together with the prompt.
				JsonObjectCollection pJsonCollection = new JsonObjectCollection();
				pJsonCollection.Add(new JsonNumericValue("id", m_pPrepareBuff.m_iId));
				pController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("PREPARE_BUFF_AD", LanguageManager.GetInst().GetText("PREPARE_BUFF_NAME_" + m_pPrepareBuff.m_iId.ToString())), UI_OkCancel.State.PrepareBuffAd, true, pJsonCollection);
			}
		}
	}
}
