/*
 * Runs the login scene. On start it resets each listed manager singleton and loads the fixed and
 * web-error text tables into LanguageManager. A coroutine then plays a three-second logo fade and
 * shows the title. When the network is reachable it sets the server domain and checks Android
 * permissions; otherwise it offers only a game-exit panel. Login picks guest, Play Games or Game
 * Center sign-in from the stored LoginType, fills the PlayerManager channel and hands it to
 * LoginScene_WebRequest, which calls back here to open registration, set up in-app purchases or
 * unlock the start touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using DG.Tweening;

public class LoginScene_Controller : MonoBehaviour {
	public GameObject m_pRootPanel;
	public GameObject m_pMain; //타이틀
	public GameObject m_pRegistPanel;
	public GameObject m_pSelectLoginTypePanel;
	public GameObject m_pLogo;
	public UILabel m_pStateLabel;
	public UIInput m_pNickNameInput;
	public UI_FeedbackPanel m_pFeedBackPanel;
	public LoginScene_WebRequest m_pLoginWebRequest;

	public GameObject m_pAndroidPermissionCheckPanel;

	/// <summary>
	/// Loading-dots state: while m_isLoginSceneLoading is true, Update adds one to the count every
	/// 0.05 seconds. GameStartTouchUnlock clears the flag.
	/// </summary>
	private bool m_isLoginSceneLoading;
	private float m_fLoginSceneTimer;
	private int m_iLoginSceneCount;

	void Start() {
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Plays the intro movie full screen with hidden controls before any scene setup continues.
		Handheld.PlayFullScreenMovie("GooglePlayCI.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);

		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
		GooglePlayGames.PlayGamesPlatform.Activate();

		#region [ 애드몹 미디에이션 ]
		IronSourceEvents.Instance.Init();
		AdManager.Instance.Init();
		AdbrixManager.Instance.Init();
		#endregion

		#region [ 예외처리 ]
		ErrorExceptionManager.Instance.InitHandler();
		#endregion

		//로고
		m_pRootPanel.SetActive(false);
		// The root panel and title stay hidden until StartPanel has changed the resolution and
		// played the logo fade.
		m_pMain.SetActive(false);

		#region [ 캐쉬정리 ]
		// Resets the manager singletons so the scene starts from empty state. This runs before the
		// language tables are loaded below, so those loads fill the freshly reset LanguageManager.
		AbilityTableManager.GetInst().Destroy();
		BuffManager.GetInst().Destroy();
		CharacterManager.GetInst().Destroy();
		CsvManager.GetInst().Destroy();
		GlobalManager.GetInst().Destroy();
		InventoryManager.GetInst().Destroy();
		ItemManager.GetInst().Destroy();
		LanguageManager.GetInst().Destroy();
		MapManager.GetInst().Destroy();
		MarketManager.GetInst().Destroy();
		MissileManager.GetInst().Destroy();
		MissionManager.GetInst().Destroy();
		MonsterManager.GetInst().Destroy();
		ObjPoolManager.GetInst().Destroy();
		PlayerManager.GetInst().Destroy();
		PvPManager.GetInst().Destroy();
		ResourcesManager.GetInst().Destroy();
		RewardManager.GetInst().Destroy();
		RoomManager.GetInst().Destroy();
		SceneTransManager.GetInst().Destroy();
		StageManager.GetInst().Destroy();
		StorageManager.GetInst().Destroy();
		#endregion

		m_pStateLabel.text = string.Empty;

		m_isLoginSceneLoading = true;
		m_fLoginSceneTimer = 0;
		m_iLoginSceneCount = 0;

		FixLanguageInit();
		WebErrorLanguageInit();

		// Any base language other than "Japanese" gets the English logo.
		if(LanguageManager.GetInst().GetBaseLanguage().Equals("Japanese")) {
			m_pMain.transform.Find("Title").GetComponent<UISprite>().spriteName = "login_logo_jap";
		} else {
			m_pMain.transform.Find("Title").GetComponent<UISprite>().spriteName = "login_logo_eng";
		}

		// Resizes the title sprite to the native size of whichever logo was just assigned.
		m_pMain.transform.Find("Title").GetComponent<UISprite>().MakePixelPerfect();

		StartCoroutine(StartPanel());
	}

	/// <summary>
	/// Collects the listed permissions that are not yet granted. With none missing it goes straight
	/// to IgaworksSetting; otherwise it shows the permission panel, whose OK button calls
	/// AndroidPermissionCheckOkBtn.
	/// </summary>
	private void AndroidPermissionCheck() {
		string[] aPermission = new string[] {
			"android.permission.WRITE_EXTERNAL_STORAGE",
			"android.permission.READ_PHONE_STATE"
		};
		
		m_lRequirePermission = new List<string>();
		
		for(int i = 0; i < aPermission.Length; i++) {
			if(AndroidRuntimePermissions.CheckPermission(aPermission[i]) != AndroidRuntimePermissions.Permission.Granted) {
				m_lRequirePermission.Add(aPermission[i]);
			}
		}
		
		if(m_lRequirePermission.Count == 0) {
			AdbrixManager.Instance.IgaworksSetting();
		} else {
			m_pAndroidPermissionCheckPanel.SetActive(true);
		}
	}

	/// <summary>
	/// Set by AndroidPermissionCheck and read by AndroidPermissionCheckOkBtn, so the check must
	/// have run before the button is pressed.
	/// </summary>
	private List<string> m_lRequirePermission;

	/// <summary>
	/// Requests the missing permissions, then checks again. If any are still not granted the panel
	/// opens again; once all are granted the flow moves on to IgaworksSetting.
	/// </summary>
	public void AndroidPermissionCheckOkBtn() {
		m_pAndroidPermissionCheckPanel.SetActive(false);

		AndroidRuntimePermissions.RequestPermissions(m_lRequirePermission.ToArray());

		AndroidPermissionCheck();
	}

	/// <summary>
	/// Reads a ';'-separated table whose first row is the header. SubUtill.SplitField maps each
	/// header name to a column index, so each later row is read by name. For example, if "english"
	/// is column 2, then temp[2] is stored in m_dEnglish under the row's id.
	/// </summary>
	private void FixLanguageInit() {
		TextAsset pTA = Resources.Load("Csv_global/language_fix") as TextAsset;
		string[] strArray = pTA.text.Split('\n');
		Dictionary<string, int> dFields = SubUtill.SplitField(strArray[0]);
		
		LanguageManager.GetInst().m_dKorean.Clear();
		LanguageManager.GetInst().m_dEnglish.Clear();
		LanguageManager.GetInst().m_dChinese.Clear();
		LanguageManager.GetInst().m_dGerman.Clear();
		LanguageManager.GetInst().m_dTurkish.Clear();
		LanguageManager.GetInst().m_dPortuguese.Clear();
		LanguageManager.GetInst().m_dSpanish.Clear();
		LanguageManager.GetInst().m_dRussian.Clear();
		LanguageManager.GetInst().m_dFrench.Clear();

		for(int i=1; i < strArray.Length; i++)  {
			string[] temp = strArray[i].Split(';');
			// Skips rows whose first field is empty, such as a blank trailing line after the final
			// '\n'.
			if(temp.Length == 0 || temp[0].CompareTo(string.Empty) == 0) continue;
			
			if(temp[temp.Length - 1].Length > 0 && temp[temp.Length - 1][temp[temp.Length - 1].Length - 1] == '\n') {
				temp[temp.Length - 1] = temp[temp.Length - 1].Substring(0, temp[temp.Length - 1].Length - 1);
			}

			// Each row's id becomes the key in all eight filled dictionaries. Dictionary.Add
			// throws on a repeated key, so ids must be unique.
			string strListID = temp[dFields["id"]];

			LanguageManager.GetInst().m_dKorean.Add(strListID, temp[dFields["korean"]]);
			LanguageManager.GetInst().m_dEnglish.Add(strListID, temp[dFields["english"]]);
			LanguageManager.GetInst().m_dGerman.Add(strListID, temp[dFields["german"]]);
			LanguageManager.GetInst().m_dTurkish.Add(strListID, temp[dFields["turkish"]]);
			LanguageManager.GetInst().m_dPortuguese.Add(strListID, temp[dFields["portuguese"]]);
			LanguageManager.GetInst().m_dSpanish.Add(strListID, temp[dFields["spanish"]]);
			LanguageManager.GetInst().m_dRussian.Add(strListID, temp[dFields["russian"]]);
			LanguageManager.GetInst().m_dFrench.Add(strListID, temp[dFields["french"]]);
		}
	}
	
	/// <summary>
	/// Uses the same format as FixLanguageInit but adds to the dictionaries without clearing them,
	/// so it must run after FixLanguageInit. Any id already present in either file makes Add throw.
	/// </summary>
	private void WebErrorLanguageInit() {
		TextAsset pTA = Resources.Load("Csv_global/language_web_error") as TextAsset;
		string[] strArray = pTA.text.Split('\n');
		Dictionary<string, int> dFields = SubUtill.SplitField(strArray[0]);
		
		for(int i=1; i < strArray.Length; i++)  {
			string[] temp = strArray[i].Split(';');
			
			if(temp.Length == 0 || temp[0].CompareTo(string.Empty) == 0) continue;
			
			if(temp[temp.Length - 1].Length > 0 && temp[temp.Length - 1][temp[temp.Length - 1].Length - 1] == '\n') {
				temp[temp.Length - 1] = temp[temp.Length - 1].Substring(0, temp[temp.Length - 1].Length - 1);
			}
			
			string strListID = temp[dFields["id"]];

			LanguageManager.GetInst().m_dKorean.Add(strListID, temp[dFields["korean"]]);
			LanguageManager.GetInst().m_dEnglish.Add(strListID, temp[dFields["english"]]);
			LanguageManager.GetInst().m_dGerman.Add(strListID, temp[dFields["german"]]);
			LanguageManager.GetInst().m_dTurkish.Add(strListID, temp[dFields["turkish"]]);
			LanguageManager.GetInst().m_dPortuguese.Add(strListID, temp[dFields["portuguese"]]);
			LanguageManager.GetInst().m_dSpanish.Add(strListID, temp[dFields["spanish"]]);
			LanguageManager.GetInst().m_dRussian.Add(strListID, temp[dFields["russian"]]);
			LanguageManager.GetInst().m_dFrench.Add(strListID, temp[dFields["french"]]);
		}
	}
	
	void Update() {
		// The back key is ignored while a web request is in progress.
		if(Input.GetKeyDown(KeyCode.Escape) && !WebServer.Instance.GetIsRequesting()) {
			// Back first cancels an open OK/Cancel panel, then confirms an open OK panel. Only
			// when neither is open does it ask whether to exit.
			if(m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf) { //종료
				m_pFeedBackPanel.m_pOkCancelPanel.CancelBtn();
			} else if(m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf) {
				m_pFeedBackPanel.m_pOkPanel.OkBtn();
			} else {
				OpenOkCancelPanel(LanguageManager.GetInst().GetText("EXIT"), UI_OkCancel.State.Exit, true);
			}
		}
		
		if(m_isLoginSceneLoading) {
			m_fLoginSceneTimer += Time.deltaTime;
			if(m_fLoginSceneTimer >= 0.05f) {
				m_iLoginSceneCount++;
				string strCnt = string.Empty;
				// The dot count cycles from 0 to 9. For example, a count of 13 gives 13 % 10 = 3
				// dots. The timer resets to zero instead of carrying over the extra time.
				for(int i=0; i<m_iLoginSceneCount % 10; i++) {
					strCnt += ".";
				}
				m_fLoginSceneTimer = 0.0f;
				m_pStateLabel.GetComponent<UILabel>().text = strCnt;
			}
		}
	}

	#region [ 로고 시작 ]
	/// <summary>
	/// Waits for a frame end, switches to 1080x1920 full screen, and waits another frame end before
	/// showing the root panel.
	/// </summary>
	private IEnumerator StartPanel() {
		yield return new WaitForEndOfFrame();
		Screen.SetResolution(1080, 1920, true);
		yield return new WaitForEndOfFrame();

		m_pRootPanel.SetActive(true);

		m_pLogo.SetActive(true);
		m_pLogo.transform.Find("Logo1").gameObject.SetActive(true);
		m_pLogo.transform.Find("Logo2").localPosition = new Vector3(0.0f, -200.0f, 0.0f);
		
		// Three linear one-second tweens run in order: fade the logos in from 0 to 1, hold at 1 (1
		// to 1), then fade out to 0. Only after the fade-out does MainPanelOn start, so the logo
		// lasts three seconds.
		float logoAlpha = 0.0f;
		Sequence seq = DOTween.Sequence();
		seq.Append(DOTween.To(() => logoAlpha, x => {
			logoAlpha = x;
			m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
			m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
		}, 1.0f, 1.0f).SetEase(Ease.Linear));		
		seq.Append(DOTween.To(() => logoAlpha, x => {
			logoAlpha = x;
			m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
			m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
		}, 1.0f, 1.0f).SetEase(Ease.Linear));		
		seq.Append(DOTween.To(() => logoAlpha, x => {
			logoAlpha = x;
			m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
			m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
		}, 0.0f, 1.0f).SetEase(Ease.Linear).OnComplete(() => {
			StartCoroutine(MainPanelOn());
		}));
	}
	
	/// <summary>
	/// Shows the title screen, fills the version label and starts the looping main music. It then
	/// continues only when some network is reachable.
	/// </summary>
	private IEnumerator MainPanelOn() {
		AnalyticsManager.GetInst().FirstAppRunSuccess();

		yield return new WaitForEndOfFrame();

		m_pLogo.SetActive(false);
		m_pMain.SetActive(true);

		string publisherVer = string.Empty;
		publisherVer = "Shipping" + 2;
		m_pMain.transform.Find("Version").GetComponent<UILabel>().text = publisherVer + " Ver." + SubUtill.GetClientVer() + " (181121)";

		m_pMain.transform.Find("Copyright/Kr").gameObject.SetActive(false);
		m_pMain.transform.Find("Copyright/Global").gameObject.SetActive(false);
		m_pMain.transform.Find("Copyright/Global").gameObject.SetActive(true);

		SoundManager.Instance.Play("uw_main", 0, true);

		if(Application.internetReachability != NetworkReachability.NotReachable) {
			WebServer.Instance.SetServerDomain("http://game-live.example:12000");
			AndroidPermissionCheck();
		} else {
			OpenOkPanel("NetWork Not Connect", UI_Ok.State.GameExit);
		}
	}

	/// <summary>
	/// Continues only when both terms toggles are on. It stores Provision = 1 in PlayerPrefs, then
	/// starts the login.
	/// </summary>
	public void ProvisionOkBtn() {
		if(m_pMain.transform.Find("ProvisionBack/Provision1").GetComponent<UIToggle>().value && m_pMain.transform.Find("ProvisionBack/Provision2").GetComponent<UIToggle>().value) {
			m_pMain.transform.Find("ProvisionBack").gameObject.SetActive(false);
			PlayerPrefs.SetInt("Provision", 1);
			Login();
		}
	}
	#endregion

	#region [ 로그인 - 회원가입 ]
	public void Login() { //로그인 시도
		LoginCheck();
	}

	/// <summary>
	/// The stored LoginType picks the sign-in path. An empty value opens the selection panel, and
	/// any value other than the four checked here does nothing.
	/// </summary>
	public void LoginCheck() {
		string loginTypeId = PlayerPrefs.GetString("LoginType", string.Empty);

		if(loginTypeId.Equals(string.Empty)) {
			OpenSelectLoginType();
		} else if(loginTypeId.Equals("GUEST")) {
			GuestLogin();
		} else if(loginTypeId.Equals("GOOGLE")) {
			GoogleLogin();
		} else if(loginTypeId.Equals("GAMECENTER")) {
			GameCenterLogin();
		}
	}

	public void OpenSelectLoginType() {
		m_pSelectLoginTypePanel.SetActive(true);
	}

	/// <summary>
	/// Guest login does not start here. It first shows a warning through an OK/Cancel panel in the
	/// GuestLoginWarning state.
	/// </summary>
	public void SelectLoginTypeGuest() {
		OpenOkCancelPanel(LanguageManager.GetInst().GetText("GUEST_LOGIN_WARNING"), UI_OkCancel.State.GuestLoginWarning, true);
	}

	/// <summary>
	/// The social choice always takes the Google path.
	/// </summary>
	public void SelectLoginTypeSocial() {
		SelectLoginTypeGoogle();
	}

	public void SelectLoginTypeGoogle() {
		m_pSelectLoginTypePanel.SetActive(false);
		GoogleLogin();
	}

	public void SelectLoginTypeGameCenter() {
		m_pSelectLoginTypePanel.SetActive(false);
		GameCenterLogin();
	}

	/// <summary>
	/// Uses the stored GuestLoginID, or an empty string when none is saved.
	/// </summary>
	public void GuestLogin() {
		PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GUEST;
		PlayerManager.GetInst().ChannelId = PlayerPrefs.GetString("GuestLoginID", string.Empty);
		m_pLoginWebRequest.Login();
	}

	/// <summary>
	/// If the user is already signed in, it sends that id at once. Otherwise it waits for the
	/// Authenticate callback.
	/// </summary>
	private void GoogleLogin() {
		if( !Social.localUser.authenticated) {
			Social.localUser.Authenticate((bool success, string reasen) => {
				if (success) {
					PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GOOGLE;
					PlayerManager.GetInst().ChannelId = Social.localUser.id;
					m_pLoginWebRequest.Login();
				} else {
					// When authentication fails, a previously saved GoogleLoginID is still used to
					// log in.
					string id = PlayerPrefs.GetString("GoogleLoginID", string.Empty);
					
					if(id.Equals(string.Empty)) {
						OpenOkPanel(LanguageManager.GetInst().GetText("GOOGLE_LOGIN_FAIL"), UI_Ok.State.Normal);
						// With no saved id, LoginType is cleared so the following Login call
						// reaches LoginCheck with an empty value and reopens the selection panel.
						PlayerPrefs.SetString("LoginType", string.Empty);
						Login();
					} else {
						PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GOOGLE;
						PlayerManager.GetInst().ChannelId = id;
						m_pLoginWebRequest.Login();
					}
				}
			});
		} else {
			PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GOOGLE;
			PlayerManager.GetInst().ChannelId = Social.localUser.id;
			m_pLoginWebRequest.Login();
		}
	}

	/// <summary>
	/// Mirrors GoogleLogin with the Game Center channel. Its failure fallback uses the saved
	/// IosLoginId.
	/// </summary>
	private void GameCenterLogin() {
		if( !Social.localUser.authenticated) {
			Social.localUser.Authenticate((bool success, string reasen) => {
				if (success) {
					PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GAMECENTER;
					PlayerManager.GetInst().ChannelId = Social.localUser.id;
					m_pLoginWebRequest.Login();
				} else {
					string id = PlayerPrefs.GetString("IosLoginId", string.Empty);
					
					if(id.Equals(string.Empty)) {
						OpenOkPanel(LanguageManager.GetInst().GetText("GAMECENTER_LOGIN_FAIL"), UI_Ok.State.Normal);
						PlayerPrefs.SetString("LoginType", string.Empty);
						Login();
					} else {
						PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GAMECENTER;
						PlayerManager.GetInst().ChannelId = id;
						m_pLoginWebRequest.Login();
					}
				}
			});
		} else {
			PlayerManager.GetInst().ChannelType = (int)LoginManager.CHANNELS.GAMECENTER;
			PlayerManager.GetInst().ChannelId = Social.localUser.id;
			m_pLoginWebRequest.Login();
		}
	}

	public void OpenRegistPanel() { //회원가입 창 오픈
		m_pRegistPanel.SetActive(true);
		m_pNickNameInput.defaultText = LanguageManager.GetInst().GetText ("INPUT_NICKNAME");
	}

	/// <summary>
	/// Rejects an empty name or one equal to the localized placeholder text. It then checks the
	/// name with SubUtill.NickNameCheck and only sends the registration when that check passes.
	/// </summary>
	public void RegistUser() { //회원가입 시도
		if(LanguageManager.GetInst().GetText ("INPUT_NICKNAME").Equals(m_pNickNameInput.value) ||
		   m_pNickNameInput.value.Equals(string.Empty)) {
			OpenOkPanel(LanguageManager.GetInst().GetText("INPUT_NICKNAME"), UI_Ok.State.Normal);
			return;
		}

		if(!SubUtill.NickNameCheck(m_pNickNameInput.value)) {
			OpenOkPanel(LanguageManager.GetInst().GetText("INPUT_NICKNAME_ERROR"), UI_Ok.State.Normal);
			return;
		}

		m_pLoginWebRequest.Regist(m_pNickNameInput.value);
	}

	/// <summary>
	/// Removes the last character again and again until the rendered label is no wider than 256.
	/// </summary>
	public void OnNickInputed() {
		while(m_pNickNameInput.label.width > 256) {
			m_pNickNameInput.value = m_pNickNameInput.value.Substring(0, m_pNickNameInput.value.Length - 1);
		}
	}
	#endregion

	public void GameStart() {
		SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData,
		                                           PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
	}

	/// <summary>
	/// Any existing InAppHandler object is removed before Init, so a repeated login leaves a single
	/// handler.
	/// </summary>
	public void InAppInit() { //결제핸들러 생성
		if(GameObject.Find("InAppHandler") != null) {
			InAppManager.Instance.Destroy();
			DestroyImmediate(GameObject.Find("InAppHandler"));
		}

		InAppManager.Instance.Init();
	}

	#region [ 국가코드 지정 ]
	/// <summary>
	/// A nation code of -1 means none has been set yet, so the code from LanguageManager is sent
	/// first. Its completion callback then unlocks the start touch.
	/// </summary>
	public void NationCheck() {
		if(PlayerManager.GetInst().m_iNationCode == -1) {
			m_pLoginWebRequest.SetNationCode(LanguageManager.GetInst().GetNationCode());
		} else {
			GameStartTouchUnlock();
		}
	}
	#endregion
	
	/// <summary>
	/// Enables the background collider so the start touch can be received. It also stops the dots
	/// animation and shows the touch prompt in the state label.
	/// </summary>
	public void GameStartTouchUnlock() {
		m_pMain.transform.Find("BackGround").GetComponent<BoxCollider>().enabled = true;
		m_isLoginSceneLoading = false;
		m_pStateLabel.text = LanguageManager.GetInst().GetText("TOUCH_SCREEN");
	}

	/// <summary>
	/// Each feedback helper activates the shared panel object before delegating to it.
	/// </summary>
	public void OpenOkPanel(string str, UI_Ok.State state) {
		m_pFeedBackPanel.gameObject.SetActive(true);
		m_pFeedBackPanel.OpenOkPanel(str, state);
	}
	
	public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg) {
		m_pFeedBackPanel.gameObject.SetActive(true);
		m_pFeedBackPanel.OpenOkCancelPanel(str, state, isImg, null);
	}
	
	public void OpenLoadingPanel(string str) {
		m_pFeedBackPanel.gameObject.SetActive(true);
		m_pFeedBackPanel.OpenLoadingPanel(str);
	}
	
	public void CloseLoadingPanel() {
		m_pFeedBackPanel.CloseLoadingPanel();
	}
}
