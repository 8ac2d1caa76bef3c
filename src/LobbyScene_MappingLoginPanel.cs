/*
 * Collects an id and a password and passes them to the web request object's MappingGet; empty
 * input is rejected locally.
 */
using UnityEngine;

public class LobbyScene_MappingLoginPanel : MonoBehaviour 
{
	public UIInput m_pIdInput;
	public UIInput m_pPwInput;	
	
	public void OpenPanel()
	{
		this.gameObject.SetActive(true);
		
		m_pIdInput.value = string.Empty;
		m_pPwInput.value = string.Empty;
	}
	
	public void ClosePanel()
	{
		LobbyScene_Controller m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		this.gameObject.SetActive(false);
		// Returns to the settings panel after hiding this one.
		m_pLobbyScene.OpenSettingPanel();
	}
	
	public void OkBtn()
	{
		LobbyScene_Controller m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		bool isRegistCheck = true;
		
		//기본체크
		if(m_pIdInput.value.Equals(string.Empty) || m_pPwInput.value.Equals(string.Empty))
		{
			isRegistCheck = false;
		}
		
		if(!isRegistCheck)
		{
			m_pIdInput.value = string.Empty;
			m_pPwInput.value = string.Empty;
			m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_REGIST_ERROR"), UI_Ok.State.Normal);
		}
		else
		{
			m_pLobbyScene.m_pLobbyWebRequest.MappingGet(m_pIdInput.value, m_pPwInput.value);
		}
	}	
}
