/*
 * Builds the parameters for the login scene's server calls and passes them to
 * WebServer.StartWebRequest: login, registration, country code, client sync and asset bundle
 * download. The matching Complete and Fail methods send results back to LoginScene_Controller. The
 * shown chain runs from the client-sync check to the asset bundle download, then to the
 * controller's Login. A successful login or registration ends in InAppInit, and a login failType
 * of 1 opens registration instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginScene_WebRequest : MonoBehaviour {
	public LoginScene_Controller m_pLoginScene;

	/// <summary>
	/// Sends the channel as a two-item list of ChannelType and ChannelId. The client version goes
	/// as the string "48", the same value GetAssetBundleVerComplete compares against.
	/// </summary>
	public void Login() { //로그인 시도
		Dictionary<string, object> dParam = new Dictionary<string, object>();
		int platform = 1;
		dParam.Add("platformType", platform);
		
		List<object> aChannel = new List<object>();
		aChannel.Add(PlayerManager.GetInst().ChannelType);
		aChannel.Add(PlayerManager.GetInst().ChannelId);
		dParam.Add("channel", aChannel);

		dParam.Add("clientVer", "48");
		dParam.Add("assetBundleVer", PlayerManager.GetInst().m_iAssetBundleVer);

		dParam.Add("deviceId", SystemInfo.deviceUniqueIdentifier);

		dParam.Add("email", PlayerManager.GetInst().ChannelEmail);

		WebServer.Instance.StartWebRequest("login", dParam, true, WebServer.RequestData.Type.Auth);
	}

	public void LoginComplete() {
		m_pLoginScene.InAppInit();
	}

	/// <summary>
	/// Only failType 1 has a response, which is the registration panel. Any other value shows
	/// nothing.
	/// </summary>
	public void LoginFail(int failType) {
		if(failType == 1) { //회원가입
			m_pLoginScene.OpenRegistPanel();
		}
	}

	public void Regist(string nickName) { //회원가입 시도
		Dictionary<string, object> dParam = new Dictionary<string, object>();
		int platform = 1;
		dParam.Add("platformType", platform);
		
		List<object> aChannel = new List<object>();
		aChannel.Add(PlayerManager.GetInst().ChannelType);
		// An empty ChannelId is sent as null rather than as an empty string.
		if(PlayerManager.GetInst().ChannelId.Equals(string.Empty)) {
			aChannel.Add(null);
		} else {
			aChannel.Add(PlayerManager.GetInst().ChannelId);
		}
		dParam.Add("channel", aChannel);

		dParam.Add("clientVer", "48");
		dParam.Add("assetBundleVer", PlayerManager.GetInst().m_iAssetBundleVer);

		dParam.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
		
		dParam.Add("name", nickName);

		dParam.Add("email", PlayerManager.GetInst().ChannelEmail);

		WebServer.Instance.StartWebRequest("regist", dParam, true, WebServer.RequestData.Type.Auth);
	}

	public void RegistComplete() {
		AnalyticsManager.GetInst().FirstNickNameInput();

		m_pLoginScene.m_pRegistPanel.SetActive(false);
		// A new account starts with LastSelectMapId set to 1 before in-app purchases are set up.
		PlayerPrefs.SetInt("LastSelectMapId", 1);
		m_pLoginScene.InAppInit();
	}

	/// <summary>
	/// Only failTypes 1 and 2 show a message. Other values are ignored.
	/// </summary>
	public void RegistFail(int failType) {
		if(failType == 1) { //닉네임 변경해야함
			m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("REGIST_ERROR_1"), UI_Ok.State.Normal);
		} else if(failType == 2) { //버전 미매치 / 업데이트 필요
			m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("REGIST_ERROR_2"), UI_Ok.State.Normal);
		}
	}

	#region [ 국가코드 지정 ]
	public void GetNationCode() {
		Dictionary<string, object> dParam = new Dictionary<string, object>();

		WebServer.Instance.StartWebRequest("getCountryCode", dParam, true, WebServer.RequestData.Type.Auth);
	}
	
	public void GetNationCodeComplete() {

	}
	
	public void GetNationCodeFail(int failType) {

	}

	public void SetNationCode(int nationCode) {
		Dictionary<string, object> dParam = new Dictionary<string, object>();
		dParam.Add("countryCode", nationCode);
		WebServer.Instance.StartWebRequest("user/updateCountryCode", dParam, true, WebServer.RequestData.Type.Play);
	}
	
	public void SetNationCodeComplete() {
		m_pLoginScene.GameStartTouchUnlock();
	}
	
	public void SetNationCodeFail(int failType) {
		
	}
	#endregion

	#region [ 에셋번들 체크 ]
	public void GetAssetBundleVer() {
		Dictionary<string, object> dParam = new Dictionary<string, object>();
		WebServer.Instance.StartWebRequest("getClientSync", dParam, true, WebServer.RequestData.Type.Open);
	}

	public void GetAssetBundleVerComplete() {
		// Compares the client version held in PlayerManager with 48. For example, 49 opens the
		// update panel, while 48 or lower goes on to the asset bundle download.
		if(PlayerManager.GetInst().m_iClientVer > int.Parse("48")) {
			m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("WEB_SERVER_ERROR_96"), UI_Ok.State.Update);
		} else {
			DownAssetBundle();
		}
	}

	public void GetAssetBundleVerFail(int failType) {
		
	}

	public void DownAssetBundle() {
		Dictionary<string, object> dParam = new Dictionary<string, object>();
		
		WebServer.Instance.StartWebRequest("downAssetBundle", dParam, true, WebServer.RequestData.Type.Auth);
	}
	
	public void DownAssetBundleComplete() {
		// A finished download continues into the controller's Login, which picks the sign-in path
		// from the stored LoginType.
		m_pLoginScene.Login();
	}
	#endregion
}
