/*
 * Collects an id and a password typed twice, checks them locally, and sends a valid pair to the
 * web request object for registration. Any failed check clears all three fields and shows one
 * error. Closing returns to the settings panel.
 */
using UnityEngine;

public class LobbyScene_MappingRegistPanel : MonoBehaviour 
{
	public UIInput m_pIdInput;
	public UIInput m_pPw1Input;
	public UIInput m_pPw2Input;
	
	public void OpenPanel()
	{
		this.gameObject.SetActive(true);
		
		m_pIdInput.value = string.Empty;
		m_pPw1Input.value = string.Empty;
		m_pPw2Input.value = string.Empty;

		// Placeholder text is set for the id and the first password field only.
		m_pIdInput.defaultText = LanguageManager.GetInst().GetText("MAPPING_REGIST_ID_INPUT");
		m_pPw1Input.defaultText = LanguageManager.GetInst().GetText("MAPPING_REGIST_PASSWORD_INPUT");
	}
	
	public void ClosePanel()
	{
		LobbyScene_Controller m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		this.gameObject.SetActive(false);
		m_pLobbyScene.OpenSettingPanel();
	}
	
	public void OkBtn()
	{
		LobbyScene_Controller m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		bool isRegistCheck = true;
		//id와 pw는 각각 5~10자 []리미터 적용
		
		//기본체크
		if(m_pIdInput.value.Equals(string.Empty) || m_pPw1Input.value.Equals(string.Empty) || m_pPw2Input.value.Equals(string.Empty))
		{
			isRegistCheck = false;
		}
		
		if(!SubUtill.MappingIdCheck(m_pIdInput.value))
		{
			isRegistCheck = false;
		}
		// Length must be 5 to 10 inclusive: "abc" with 3 fails and "abcde" passes. The first
		// password has the same range, and the second only has to equal it.
		if(m_pIdInput.value.Length > 10 || m_pIdInput.value.Length < 5)
		{
			isRegistCheck = false;
		}
		
		if(!SubUtill.MappingPasswordCheck(m_pPw1Input.value))
		{
			isRegistCheck = false;
		}
		if(m_pPw1Input.value.Length > 10 || m_pPw1Input.value.Length < 5)
		{
			isRegistCheck = false;
		}
		
		if(!m_pPw1Input.value.Equals(m_pPw2Input.value))
		{
			isRegistCheck = false;	
		}
		
		if(!isRegistCheck)
		{
			m_pIdInput.value = string.Empty;
			m_pPw1Input.value = string.Empty;
			m_pPw2Input.value = string.Empty;
			
			m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_REGIST_ERROR"), UI_Ok.State.Normal);
		}
		else
		{
			// Only the first password is sent, since it already equals the second.
			m_pLobbyScene.m_pLobbyWebRequest.MappingRegist(m_pIdInput.value, m_pPw1Input.value);
		}
	}
	
	public void Submit()
	{
		Debug.Log("Submit");
	}
	
	public void Change()
	{
		Debug.Log("Change");
	}	
}
