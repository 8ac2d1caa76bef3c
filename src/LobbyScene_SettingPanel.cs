/*
 * Builds the lobby settings popup from player data and PlayerPrefs, and keeps five option toggles
 * in step with their state sprites and their PlayerPrefs keys. OpenPanel looks up the scene
 * controller, fills the labels and toggle values, and ends by calling UpdatePanel. UpdatePanel
 * reads the toggles back, writes the prefs, and applies sound and push state. SelectToggle runs
 * that same pass on each toggle click. Most button handlers close this panel and ask the cached
 * controller to open another one, so they need OpenPanel to have run first to set m_pLobbyScene.
 */
using UnityEngine;

/// <summary>
/// 로비 씬 설정 패널
/// </summary>
public class LobbyScene_SettingPanel : MonoBehaviour
{
    // 로비 씬 컨트롤러
    private LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// 패널 오픈
    /// </summary>
    public void OpenPanel()
    {
        // The controller is looked up by object name on every open. Every handler that uses
        // m_pLobbyScene depends on this assignment.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        gameObject.SetActive(true);

        // The nickname is passed as an argument to the localized template, so the wording around
        // the name comes from the language table.
        transform.Find("MyNickName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MY_SHELTER_NICKNAME", PlayerManager.GetInst().GetNickName());
        transform.Find("ClientVer").GetComponent<UILabel>().text = SubUtill.GetClientVer();
        // Both platform buttons are hidden first, so only the Google Play channel branch below
        // turns them back on. Every other channel leaves them hidden.
        transform.Find("LeaderboardBtn").gameObject.SetActive(false);
        transform.Find("AchievementBtn").gameObject.SetActive(false);

        if (PlayerManager.GetInst().ChannelType == (int)CHANNEL_TYPE.GOOGLE_PLAY)
        {
            transform.Find("LeaderboardBtn").gameObject.SetActive(true);
            transform.Find("AchievementBtn").gameObject.SetActive(true);
            
            // The mapping label is set only for the Google Play and guest channels. For any other
            // channel type it keeps whatever text it already had.
            transform.Find("MenuGrid2/MappingBtn/MappingAble").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOOGLE_MAPPING_OK");
        }
        else if(PlayerManager.GetInst().ChannelType == (int)CHANNEL_TYPE.GUEST)
        {
            transform.Find("MenuGrid2/MappingBtn/MappingAble").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOOGLE_MAPPING_GO");
        }
        
        transform.Find("CafeBtn").GetComponent<UISprite>().spriteName = "lobby_1_facebook";

        // This button is switched on unconditionally on each open, whatever the channel or
        // language.
        transform.Find("MenuGrid4/PersonalInfoBtn").gameObject.SetActive(true);

        // 언어 처리
        if (LanguageManager.GetInst().GetBaseLanguage().Equals("Korean"))
        {
            // Each supported base language shows its own name in its own script. A language not
            // listed in this chain leaves the label with its previous text.
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "한국어";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("English"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "English";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("German"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "Deutsch";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("Turkish"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "Türk";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("Portuguese"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "Português";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("Spanish"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "Español";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("Russian"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "русский";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("French"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "français";
        }
        else if (LanguageManager.GetInst().GetBaseLanguage().Equals("ChineseTraditional"))
        {
            transform.Find("MenuGrid2/LanguageBtn/Language").GetComponent<UILabel>().text = "中國語";
        }

        // The raw channel id is shown after a fixed prefix, with no localization.
        transform.Find("ChannelId").GetComponent<UILabel>().text = "ChannelId : " + PlayerManager.GetInst().ChannelId;
        
        // BGM 사운드
        if (PlayerPrefs.GetInt("bgmSound", 1) == 1)
        {
            // Missing keys default to 1, so on a first run the BGM, effect, push and InGameUI
            // toggles all start on.
            transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value = true;
        }
        else
        {
            transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value = false;
        }
        
        // 이펙트 사운드
        if (PlayerPrefs.GetInt("effectSound", 1) == 1)
        {
            transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value = true;
        }
        else
        {
            transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value = false;
        }
        
        // 푸쉬 알림
        if (PlayerPrefs.GetInt("push", 1) == 1)
        {
            transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value = true;
        }
        else
        {
            transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value = false;
        }
        
        // 인게임 UI Position
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value = true;
        }
        else
        {
            transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value = false;
        }
        
        // 고정식 조이스틱
        if (PlayerPrefs.GetInt("FixJoyStick", 1) == 0)
        {
            // FixJoyStick is stored inverted: a stored 0 turns the toggle on and 1 turns it off.
            // Its default of 1 therefore shows the toggle off, and UpdatePanel writes back the
            // same inverted mapping.
            transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value = true;
        }
        else
        {
            transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value = false;
        }

        // The nation sprite is named after the numeric code, so code 5 selects the sprite named
        // "5".
        transform.Find("NationBtn/Sprite").GetComponent<UISprite>().spriteName = PlayerManager.GetInst().m_iNationCode.ToString();
        
        // Runs once here so the On/Off sprites match the toggle values just loaded. It also
        // re-saves all five prefs, calls Play on the lobby track again when BGM is on, and
        // re-sends the push enable/disable calls on every open.
        UpdatePanel();
    }

    /// <summary>
    /// 국적 버튼
    /// </summary>
    public void NationBtn()
    {
        // 패널 닫기
        ClosePanel();
        
        // 국적 체인지 패널 오픈
        m_pLobbyScene.OpenNationSelectPanel();
    }

    /// <summary>
    /// 패널 갱신
    /// </summary>
    public void UpdatePanel()
    {
        // 모든 버튼 끄기
        transform.Find("MenuGrid1/BgmSound/Btn/On").gameObject.SetActive(false);
        // Every state sprite is cleared first, so that after the checks below exactly one sprite
        // of each pair (On/Off, Left/Right) is visible.
        transform.Find("MenuGrid1/BgmSound/Btn/Off").gameObject.SetActive(false);
        transform.Find("MenuGrid1/EffectSound/Btn/On").gameObject.SetActive(false);
        transform.Find("MenuGrid1/EffectSound/Btn/Off").gameObject.SetActive(false);
        transform.Find("MenuGrid1/Push/Btn/On").gameObject.SetActive(false);
        transform.Find("MenuGrid1/Push/Btn/Off").gameObject.SetActive(false);
        transform.Find("MenuGrid1/InGameUI/Btn/Right").gameObject.SetActive(false);
        transform.Find("MenuGrid1/InGameUI/Btn/Left").gameObject.SetActive(false);
        transform.Find("MenuGrid1/FixJoyStick/Btn/On").gameObject.SetActive(false);
        transform.Find("MenuGrid1/FixJoyStick/Btn/Off").gameObject.SetActive(false);

        // On인것만 키기
        if (transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value)
        {
            // The toggle value is the source of truth. The visible sprite, the saved pref and the
            // lobby music all follow it.
            transform.Find("MenuGrid1/BgmSound/Btn/On").gameObject.SetActive(true);
            PlayerPrefs.SetInt("bgmSound", 1);       // BGM 사운드 셋팅
            
            // 로비씬 배경음 틀기
            SoundManager.Instance.Play("uw_main", 0, true);
        }
        else
        {
            transform.Find("MenuGrid1/BgmSound/Btn/Off").gameObject.SetActive(true);
            PlayerPrefs.SetInt("bgmSound", 0);       // BGM 사운드 셋팅
            
            // 로비씬 배경음 끄기
            SoundManager.Instance.Stop("uw_main");
        }

        // Effect sound only saves the pref and the sprite here, and no sound call is made in this
        // panel.
        if (transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value)
        {
            transform.Find("MenuGrid1/EffectSound/Btn/On").gameObject.SetActive(true);
            PlayerPrefs.SetInt("effectSound", 1);       // 이펙트 사운드 셋팅
        }
        else
        {
            transform.Find("MenuGrid1/EffectSound/Btn/Off").gameObject.SetActive(true);
            PlayerPrefs.SetInt("effectSound", 0);       // 이펙트 사운드 셋팅
        }

        if (transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value)
        {
            transform.Find("MenuGrid1/Push/Btn/On").gameObject.SetActive(true);
            PlayerPrefs.SetInt("push", 1);       // 푸쉬 셋팅

            // Both the Android and the iOS plugin calls are made unconditionally, whichever
            // platform is running.
            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService(true);
            LiveOpsPluginIOS.LiveOpsSetRemotePushEnable(true);
        }
        else
        {
            transform.Find("MenuGrid1/Push/Btn/Off").gameObject.SetActive(true);
            
            // 로컬 푸쉬
            PlayerPrefs.SetInt("push", 0);       // 푸쉬 셋팅
            
            // 해당 토픽 제거를 해줘야한다. 그래야 수신차단이 설정된다.
            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService(false);
            LiveOpsPluginIOS.LiveOpsSetRemotePushEnable(false);

            // Turning push off also deletes the four scheduled local notifications. Turning it
            // back on does not schedule them again here.
            LocalPushManager.Instance.DeleteNotification(LocalPushManager.NotificationType.CreateGold);
            LocalPushManager.Instance.DeleteNotification(LocalPushManager.NotificationType.OneDay);
            LocalPushManager.Instance.DeleteNotification(LocalPushManager.NotificationType.ThreeDay);
            LocalPushManager.Instance.DeleteNotification(LocalPushManager.NotificationType.Week);

        }
        
        // 인게임 UI 포지션
        if (transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value)
        {
            // Toggle on shows the Left sprite and stores 1. Toggle off shows the Right sprite and
            // stores 0.
            transform.Find("MenuGrid1/InGameUI/Btn/Left").gameObject.SetActive(true);
            PlayerPrefs.SetInt("InGameUI", 1);       // 버튼 위치 셋팅
        }
        else
        {
            transform.Find("MenuGrid1/InGameUI/Btn/Right").gameObject.SetActive(true);
            PlayerPrefs.SetInt("InGameUI", 0);       // 버튼 위치 셋팅
        }
        
        // 고정식 조이스틱 온오프
        if (transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value)
        {
            transform.Find("MenuGrid1/FixJoyStick/Btn/On").gameObject.SetActive(true);
            // The inverted store mirrors the read in OpenPanel: toggle on saves 0 and toggle off
            // saves 1.
            PlayerPrefs.SetInt("FixJoyStick", 0);       // 게임씬 조이스틱 셋팅
        }
        else
        {
            transform.Find("MenuGrid1/FixJoyStick/Btn/Off").gameObject.SetActive(true);
            PlayerPrefs.SetInt("FixJoyStick", 1);       // 게임씬 조이스틱 셋팅
        }
    }
    
    /// <summary>
    /// 로그아웃 버튼
    /// </summary>
    public void Logout()
    {
        // 구글 서비스인 경우 로그아웃
        if(Social.localUser.authenticated)
        {
            // The sign-out runs only for an authenticated social user. The login-type pref is
            // cleared and the login scene is loaded either way.
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
        
        // 로그아웃일 경우 로컬에 저장되어 있는 로그인 타입을 지운다.
        PlayerPrefs.SetString("LoginType", string.Empty);
        
        // The scene load comes after the pref write, so the cleared login type is already saved
        // when the login scene starts.
        AutoFade.LoadLevel("LoginScene");
    }
    
    /// <summary>
    /// 탈퇴 버튼
    /// </summary>
    public void DropOutBtn()
    {
        // The drop-out is not carried out here. The controller only opens a confirmation popup in
        // the DropOut state with the localized message.
        m_pLobbyScene.OpenOkCancelPanel(
            LanguageManager.GetInst().GetText("DROPOUT_POPUP"), 
            UI_OkCancel.State.DropOut, 
            true,
            null);
    }
    
    /// <summary>
    /// 튜토리얼 버튼
    /// </summary>
    public void TutorialBtn()
    {
        // The tutorial starts without closing this panel first.
        TutorialManager.Instance.StartTutorial();
    }

    /// <summary>
    /// 토글 버튼 클릭
    /// </summary>
    public void SelectToggle()
    {
        // Wired to the toggle clicks. It re-runs the whole UpdatePanel pass, so any single change
        // re-saves all five prefs and re-applies both the BGM and the push state.
        UpdatePanel();
    }
    
    /// <summary>
    /// 프로모션 코드 입력하기
    /// </summary>
    public void PromoBtn()
    {
        // 패널 닫기
        ClosePanel();
        
        // 패널 오픈
        m_pLobbyScene.OpenPromoCodeInputPanel();
    }

    /// <summary>
    /// 크레딧 정보 보기
    /// </summary>
    public void CreditsBtn()
    {
        // 패널 닫기
        ClosePanel();
        
        // 패널 오픈
        m_pLobbyScene.OpenCreditsPanel();
    }

    /// <summary>
    /// 카페 열기
    /// </summary>
    public void CafeBtn()
    {
        // Opens the external page in the system browser and leaves the panel open.
        Application.OpenURL("https://www.facebook.com/SampleStudioPage");
    }
    
    /// <summary>
    /// 가이드 열기
    /// </summary>
    public void GuideBtn()
    {
        // 패널 닫기
        ClosePanel();

        // 가이드 리스트 패널 오픈
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.Option);
    }
    
    /// <summary>
    /// 맵핑 버튼
    /// </summary>
    public void MappingBtn()
    {
        // 이미 구글에 접속된 경우는 버튼 무시
        if(!Social.localUser.authenticated)
        {
            // 로딩 팝업 띄우기
            m_pLobbyScene.OpenLoadingPanel(string.Empty);

            // This block only runs when not already authenticated. On success the loading panel is
            // left open, and closing it is left to the GetUser request that follows. Only the
            // failure branch closes it here.
            Social.localUser.Authenticate((bool success, string reasen) => {
                if (success)
                {
                    // The request goes through the controller's web request object, so the result
                    // handling lives there and not in this panel.
                    m_pLobbyScene.m_pLobbyWebRequest.GetUser(
                        1, // channelType : 1 = 구글
                        Social.localUser.id);
                }
                else
                {
                    // The loading panel is closed before the failure popup opens, so only the
                    // popup remains on screen.
                    m_pLobbyScene.CloseLoadingPanel();
                    
                    // 맵핑 실패! 다시 시도해주세요.
                    m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("GOOGLE_LOGIN_FAIL"), UI_Ok.State.Normal);
                }
            });
        }

    }
    
    /// <summary>
    /// 언어 버튼
    /// </summary>
    public void LanguageBtn()
    {
        // 패널 닫기
        ClosePanel();

        m_pLobbyScene.OpenLanguagePanel();
    }

    /// <summary>
    /// 데일리 리워드 버튼~
    /// </summary>
    public void DailyRewardBtn()
    {
        // Like the other navigation handlers, this closes the panel and its backdrop before the
        // controller opens the next panel.
        ClosePanel();

        m_pLobbyScene.OpenDailyRewardPanel(true);
    }
    
    /// <summary>
    /// 패널 닫기 버튼
    /// </summary>
    public void ClosePanel()
    {
        // Hides the controller's shared black backdrop together with this panel. m_pLobbyScene is
        // kept, so later handlers can still use it after a close.
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// 맵핑 등록 패널 이동
    /// </summary>
    public void MappingRegistBtn()
    {
        // 패널 닫기
        ClosePanel();
        
        // 맵핑 등록 패널로 이동
        m_pLobbyScene.OpenMappingRegistPanel();
    }
    
    /// <summary>
    /// 맵핑 로그인 패널 이동
    /// </summary>
    public void MappingLoginBtn()
    {
        // 패널 닫기
        ClosePanel();
        
        // 맵핑 로그인 패널로 이동
        m_pLobbyScene.OpenMappingLoginPanel();
    }
    
    /// <summary>
    /// URL 인코딩 
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>URL(변환된)</returns>
    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// 1:1문의 버튼
    /// </summary>
    public void InQuireBtn()
    {
        Application.OpenURL("http://support.example/faq/email.do?languageSeq=2&gameSeq=40");
    }
    
    /// <summary>
    /// 개인정보 보호정책 웹페이지
    /// </summary>
    public void PersonalInfoBtn()
    {
        Application.OpenURL("http://terms.example/termskr_en.php");
    }
}
