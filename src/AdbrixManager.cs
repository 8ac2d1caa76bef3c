using UnityEngine;
using IgaworksUnityAOS;

public class AdbrixManager : MonoBehaviour
{
    private static AdbrixManager m_Instance = null;

    [HideInInspector]
    public int m_iStep;
    private bool m_isPopupResourceLoad;

    public static AdbrixManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                var obj = new GameObject("AdbrixHandler");
                m_Instance = obj.AddComponent<AdbrixManager>();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
        m_iStep = 0;
    }

    void Awake()
    {
        DontDestroyOnLoad(this);

        m_Instance = this;

        gameObject.AddComponent<IgaworksCorePluginIOS>();
        gameObject.AddComponent<AdBrixPluginIOS>();
        gameObject.AddComponent<LiveOpsPluginIOS>();

        m_isPopupResourceLoad = false;

        IgaworksInit();
    }

    public void IgaworksInit()
    {
        IgaworksUnityPluginAOS.InitPlugin();

#if UNITY_ANDROID
        //LiveOps Popup EventListener 설정.
        IgaworksUnityPluginAOS.LiveOps.setLiveOpsPopupEventListener();
        IgaworksUnityPluginAOS.OnLiveOpsCancelPopupBtnClick = mOnAndroidLiveOpsPopupCancel;
        IgaworksUnityPluginAOS.OnRequestPopupResource = mOnAndroidLiveOpsPopupRequest;
#endif
    }

    public void mOnIOSLiveOpsPopupCancel(string result)
    {
        if(m_iStep == 1)
            Application.Quit();
    }

    public void mOnAndroidLiveOpsPopupCancel()
    {
        if (m_iStep == 1)
            Application.Quit();
    }

    public void mOnIOSLiveOpsPopupRequest()
    {
        m_iStep = 1;
        m_isPopupResourceLoad = true;

        var controller			= GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
		controller.m_pLoginWebRequest.GetAssetBundleVer();
    }

    public void mOnAndroidLiveOpsPopupRequest(bool isSuccess)
    {
        if (isSuccess)
        {
            m_iStep = 1;
            m_isPopupResourceLoad = true;
            IgaworksUnityPluginAOS.LiveOps.showPopUp("maintenance");
			var controller = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
            controller.m_pLoginWebRequest.GetAssetBundleVer();
        }
        else
        {
            var controller = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
			controller.OpenOkPanel(LanguageManager.GetInst().GetText("ERROR_EXCEPTION", PlayerManager.GetInst().GetNickName()), UI_Ok.State.GameExit);
        }
    }

    public void IgaworksSetting()
    {
        var controller = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();

        if (!m_isPopupResourceLoad)
        {
            IgaworksUnityPluginAOS.Common.setUserId(SystemInfo.deviceUniqueIdentifier);
#if UNITY_ANDROID
            IgaworksUnityPluginAOS.LiveOps.initialize();
            IgaworksUnityPluginAOS.LiveOps.enableService(PlayerPrefs.GetInt("push", 1) == 1);
            IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
            IgaworksUnityPluginAOS.LiveOps.setNotificationIconStyle("ic_underworld_uto_small"
                                                                     , null
                                                                     , "ff1d3741");
#endif
        }
        else
        {
#if UNITY_IOS
            m_iStep = 1;        
            controller.m_pLoginWebRequest.GetAssetBundleVer();
#elif UNITY_ANDROID
            m_iStep = 1;
            IgaworksUnityPluginAOS.LiveOps.showPopUp("Inspect");
            controller.m_pLoginWebRequest.GetAssetBundleVer();
#endif
        }
    }
}
