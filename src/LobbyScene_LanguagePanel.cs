/*
 * Lets the player choose the base language. Each button stores its language name and reloads the
 * lobby scene, and closing returns to the settings panel.
 */
using UnityEngine;

public class LobbyScene_LanguagePanel : MonoBehaviour {
	private LobbyScene_Controller m_pLobbyScene;

	public void OpenPanel()
	{
		m_pLobbyScene = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller>();
		
		this.gameObject.SetActive(true);
		
		// Both grids are hidden, then only the global grid is shown, so the Korean grid never
		// appears from here.
		this.transform.Find("KoreaLanguageGrid").gameObject.SetActive(false);
		this.transform.Find("GlobalLanguageGrid").gameObject.SetActive(false);
		
		this.transform.Find("GlobalLanguageGrid").gameObject.SetActive(true);
	}
	
	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		this.gameObject.SetActive(false);
		m_pLobbyScene.OpenSettingPanel();
	}
	
	private void GoToLobbyScene()
	{
		// Clears the random event check flag before the lobby reloads through AutoFade.
		PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = false;
		AutoFade.LoadLevel("LobbyScene");
	}
	
	public void KoreanBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("Korean");
		GoToLobbyScene();
	}
	
	public void ChineseBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("ChineseTraditional");
		GoToLobbyScene();
	}
	
	public void EnglishBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("English");
		GoToLobbyScene();
	}
	
	public void GermanBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("German");
		GoToLobbyScene();
	}
	
	public void TurkishBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("Turkish");
		GoToLobbyScene();
	}
	
	public void PortugueseBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("Portuguese");
		GoToLobbyScene();
	}
	
	public void SpanishBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("Spanish");
		GoToLobbyScene();
	}
	
	public void RussianBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("Russian");
		GoToLobbyScene();
	}
	
	public void FrenchBtn()
	{
		LanguageManager.GetInst().SetBaseLanguage("French");
		GoToLobbyScene();
	}
}
