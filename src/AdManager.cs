/*
 * Runs IronSource rewarded videos and grants the matching in-game reward once one has been
 * watched. PlayAd records which reward is wanted (a State plus optional JSON data) and shows a
 * loading panel. It then starts a video, reports that none is available, or goes straight to EndAd
 * when the player's skip flag is set. The SDK callbacks coordinate through m_isGetReward and
 * m_isClosed. EndAd sends the reward to whichever scene controller sits on the object named
 * SceneController, then logs it to AnalyticsManager.
 */
using UnityEngine;
using System.Net.Json;
using System;


public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Chooses the branch EndAd runs. Values start at 1, so the field's default of 0 matches no
    /// case, and EndAd then only closes the loading panel.
    /// </summary>
    public enum State
    {
        VideoRandom = 1,
        AdRevival = 2,
        VideoPrepare = 3,
        AdBox = 4,
        AdAutoExploreRevival = 5,
        Test = 6,
    }

    State m_eAdState;
    /// <summary>
    /// Extra data for the current ad, set by PlayAd. VideoPrepare reads "id", and
    /// AdAutoExploreRevival reads "characterSrl" and "themaId", each parsed with int.Parse, so
    /// those states need data carrying those keys.
    /// </summary>
    public JsonObjectCollection m_pJsonData;

    static AdManager m_Instance = null;

    /// <summary>
    /// Set when the rewarded callback arrived before the close callback; PlayAd clears it before
    /// each video.
    /// </summary>
    bool m_isGetReward = false;
    /// <summary>
    /// Set when the close callback arrived first, so that a later rewarded callback grants the
    /// reward; PlayAd clears it before each video.
    /// </summary>
    bool m_isClosed = false;

    /// <summary>
    /// Initializes the SDK and hooks every rewarded-video callback to the handlers below.
    /// </summary>
    public AdManager()
    {
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");

        //Add Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }
    public static AdManager Instance
    {
        get
        {
            // Unity's bool test treats a destroyed component as missing, so a new host object is
            // created on first use or after the old one was destroyed.
            if (!m_Instance)
            {
                m_Instance = new GameObject("AdvertisementHandler").AddComponent<AdManager>();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
    }

    void Awake()
    {
        // Keeps the host object across scene loads and records it as the instance, so a component
        // added in a scene also becomes the one the getter returns.
        DontDestroyOnLoad(this);

        m_Instance = this;
    }

    void RewardedVideoAdOpenedEvent()
    {
        //Invoked when the RewardedVideo ad view has opened.
        //Your Activity will lose focus. Please avoid performing heavy 
        //tasks till the video ad will be closed.
        SubUtill.ShowLog("iron reward video open");
    }

    /// <summary>
    /// The reward is granted once both the close and the rewarded event have arrived, in either
    /// order, so a video closed before it finished grants nothing.
    /// </summary>
    void RewardedVideoAdClosedEvent()
    {
        //Invoked when the RewardedVideo ad view is about to be closed.
        //Your activity will now regain its focus.
        SubUtill.ShowLog("iron reward video close");

        if (m_isGetReward)
        {
            // The reward was already reported: clear the flag so the next video starts fresh, then
            // grant.
            m_isGetReward = false;
            EndAd();
        }
        else
        {
            // The reward has not arrived yet, so remember the close and drop the loading panel
            // now.
            m_isClosed = true;
            CloseLoadingPanel();
        }
    }

    /// <summary>
    /// Availability changes are only logged; PlayAd asks the SDK directly through IsReady at show
    /// time.
    /// </summary>
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        //Invoked when there is a change in the ad availability status.
        //@param - available - value will change to true when rewarded videos are available. 
        //You can then show the video by calling showRewardedVideo().
        //Value will change to false when no videos are available.
        bool rewardedVideoAvailability = available;

        SubUtill.ShowLog("iron reward video availability change : " + rewardedVideoAvailability);
    }

    void RewardedVideoAdStartedEvent()
    {
        //Invoked when the video ad starts playing. 
        SubUtill.ShowLog("iron reward video start");
    }
    
    void RewardedVideoAdEndedEvent()
    {
        //Invoked when the video ad finishes playing.
        SubUtill.ShowLog("iron reward video end");
    }
 
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        //Invoked when the user completed the video and should be rewarded. 
        //If using server-to-server callbacks you may ignore this events and wait for the callback from the ironSource server.
        //@param - placement - the Placement object which contains the reward data
        SubUtill.ShowLog("iron reward video reward, placementName : " + placement.getPlacementName() + ", rewardName : " + placement.getRewardName() + ", rewardAmount: " + placement.getRewardAmount());
        // The close was already seen, so this completes the pair: clear the flag and grant.
        if (m_isClosed)
        {
            m_isClosed = false;
            EndAd();
        }
        else
        {
            // The close is still pending; RewardedVideoAdClosedEvent grants when it arrives.
            m_isGetReward = true;
        }
    }
   
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        //Invoked when the RewardedVideo failed to show
        //@param error - contains information about the failure.
        SubUtill.ShowLog("iron reward video show faile, code : " + error.getCode() + ", description : " + error.getDescription());
    }

    /// <summary>
    /// These UI helpers look up the object named SceneController and forward to the lobby
    /// controller if it has one, otherwise to the play controller; with neither component, nothing
    /// happens.
    /// </summary>
    void OpenOkPanel(string str, UI_Ok.State state)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, state);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, state);
        } 
    }

    void OpenLoadingPanel(string str)
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenLoadingPanel(str);
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenLoadingPanel(str);
        }
    }

    void CloseLoadingPanel()
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
        }
        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
        }
    }

    public void EndAd()
    {
        // The loading panel is dismissed first on every path, including states that have no reward
        // branch.
        CloseLoadingPanel();

        switch (m_eAdState)
        {
            case State.VideoRandom:
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    // Asks the lobby web request for the reward with argument 1; the analytics
                    // event below is sent even outside the lobby.
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd(1);
                }
                AnalyticsManager.GetInst().RetentionAdsVideoReward("Lobby_Box");
                break;
            case State.AdRevival:
                if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    PlayScene_Controller scene = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
                    // Clears the revival-offer flag and hides the result panel, then revives at
                    // the full values from GetMaxHp and GetMaxRp.
                    scene.m_isAdRevival = false;
                    scene.m_pResultPanel.SetActive(false);
                    scene.m_pChar.StartRevival(scene.m_pChar.GetMaxHp(), scene.m_pChar.GetMaxRp());
                }
                AnalyticsManager.GetInst().RetentionAdsVideoReward("Explore_Revival");
                break;
            case State.VideoPrepare:
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    // Sends the prepare-buff id taken from m_pJsonData["id"].
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.AdRewardPrepareBuff(int.Parse(m_pJsonData["id"].GetValue().ToString()));
                }
                AnalyticsManager.GetInst().RetentionAdsVideoReward("Lobby_Explore_Item");
                break;
            case State.AdBox:
                if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    PlayScene_Controller scene = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();

                    // Sets timeScale back to normal speed before applying the box's buff pack.
                    Time.timeScale = 1f;
                    BuffManager.BuffSetData buffSet = BuffManager.GetInst().GetBuffPackData(scene.m_pChar.GetNowAdBox().m_iAdBuffPackId);
                    // Logs one analytics event for the first HpPlus or RpPlus buff in the pack; a
                    // pack with neither logs nothing.
                    for (int i = 0; i < buffSet.m_aBuffIds.Length; i++)
                    {
                        if (BuffManager.GetInst().GetBuffData(buffSet.m_aBuffIds[i]).m_eType == BuffManager.Type.HpPlus)
                        {
                            AnalyticsManager.GetInst().RetentionAdsVideoReward("Explore_HP_Cure");
                            break;
                        }
                        else if (BuffManager.GetInst().GetBuffData(buffSet.m_aBuffIds[i]).m_eType == BuffManager.Type.RpPlus)
                        {
                            AnalyticsManager.GetInst().RetentionAdsVideoReward("Explore_RP_Cure");
                            break;
                        }
                    }
                    // Restores the move speed and grants the pack by id, then closes the box and
                    // clears the character's current box reference.
                    scene.m_pChar.SetNowSpeed(scene.m_pChar.GetMoveSpeed());
                    scene.m_pChar.GetBuffPack(buffSet.m_iId);

                    scene.m_pChar.GetNowAdBox().CloseBox();
                    scene.m_pChar.SetNowAdBox(null);
                }
                break;
            case State.AdAutoExploreRevival:
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    LobbyScene_Controller scene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
                    // Both ids come from the JSON passed to PlayAd.
                    int charSrl = int.Parse(m_pJsonData["characterSrl"].GetValue().ToString());
                    int themaId = int.Parse(m_pJsonData["themaId"].GetValue().ToString());

                    scene.m_pLobbyWebRequest.AutoExploreRevival(charSrl, themaId);
                }
                break;
        }
    }

    public void PlayAd(State state, JsonObjectCollection data = null)
    {
        // State and data are stored first, so EndAd uses them whether it runs right away or from a
        // later SDK callback.
        m_eAdState = state;
        m_pJsonData = data;

        OpenLoadingPanel(LanguageManager.GetInst().GetText("AD_REQUEST"));
        // With the skip flag set, no video is shown and the reward is granted immediately.
        if(PlayerManager.GetInst().m_isSkipAdVideo == false)
        {
            if (IsReady())
            {
                // Clears leftovers from an earlier video, such as a close that came without a
                // reward, so the close/reward pairing starts from zero.
                m_isGetReward = false;
                m_isClosed = false;
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                CloseLoadingPanel();
                // VideoRandom gets the AD_LACK text and every other state gets AD_ERROR, both
                // shown with the AdContinue panel state.
                if(m_eAdState == State.VideoRandom)
                {
                    OpenOkPanel(LanguageManager.GetInst().GetText("AD_LACK"), UI_Ok.State.AdContinue);
                }
                else
                {
                    OpenOkPanel(LanguageManager.GetInst().GetText("AD_ERROR"), UI_Ok.State.AdContinue);
                }
            }
        }
        else
        {
            EndAd();
        }   
    }

    /// <summary>
    /// Asks the SDK, at call time, whether a rewarded video can be shown.
    /// </summary>
    public bool IsReady()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }
}
