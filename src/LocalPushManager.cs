/*
 * Schedules and cancels local push notifications through the IGAWorks LiveOps plugin and forwards
 * app pause and resume to the IronSource and IGAWorks session calls. One instance is kept across
 * scene loads. The numeric notification type serves as the push event id for scheduling and for
 * cancelling.
 */
using UnityEngine;
using System.Collections.Generic;

/** 일정 시간이 지난후 게임 로그인을 한 유저들에게 푸시를 날리는기능. */
public class LocalPushManager : MonoBehaviour
{
    #region 변수.

    // 타입 값, 확장에 대비해 enum으로 처리.
    public enum NotificationType
    {
        /// <summary>
        /// Values double as push event ids: CreateGold 1, OneDay 2, then ThreeDay 3, Week 4 and
        /// Test 5 by auto-increment, so reordering changes the ids.
        /// </summary>
        CreateGold = 1,
        OneDay = 2,
        ThreeDay,
        Week,
        Test
    }

    public class IosNotification
    {
        public NotificationType m_eType;
    }

    public List<IosNotification> m_lIosNotificationList = null;

    private static LocalPushManager m_Instance = null;

    #endregion

    #region 함수.
    public LocalPushManager()
    {
        m_lIosNotificationList = new List<IosNotification>();
    }

    public static LocalPushManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new GameObject("LocalPushManager").AddComponent<LocalPushManager>();
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_Instance = this;
    }

    public void InitLocalPush()
    {
    }

    public void SetNotification(NotificationType type, string title, string text, long time)
    {
        // Scheduled only when the push preference is 1, which is also the default when it was
        // never set; the title is not passed on.
        if (PlayerPrefs.GetInt("push", 1) == 1)
        {
            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(time, text, (int)type, false);
        }

    }

    public void DeleteNotification(NotificationType type)
    {
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent((int)type);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        IronSource.Agent.onApplicationPause(pauseStatus);

        // Pause ends the session; resume starts it again and resumes LiveOps.
        if (pauseStatus)
        {
            // 앱 종료 코드
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
        }
        else
        {
            // 앱 시작 코드
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();
            IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.resume();
        }
    }
    #endregion
}
