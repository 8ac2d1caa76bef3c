// Stand-in for the IronSource ads SDK: no rewarded video is ever available unless a test calls IronSource.TestMakeAdAvailable(); nothing is sent.
using System;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    bool m_isAvailable;

    /// <summary>Test hook: one rewarded video becomes available (shown once, then gone).</summary>
    public static void TestMakeAdAvailable()
    {
        Agent.m_isAvailable = true;
        IronSourceEvents.RaiseAvailability(true);
    }

    /// <summary>
    /// The empty body ignores the app key and starts nothing, unlike IronSource, whose init begins
    /// SDK initialization.
    /// </summary>
    public void init(string appKey) { }
    public void onApplicationPause(bool isPaused) { }
    public bool isRewardedVideoAvailable() { return m_isAvailable; }

    /// <summary>
    /// Here every event fires synchronously before this call returns; the IronSource SDK plays the
    /// ad and raises its events later, while the user watches and closes it.
    /// </summary>
    public void showRewardedVideo()
    {
        bool isShown = m_isAvailable;
        m_isAvailable = false;
        IronSourceEvents.RaiseShow(isShown);
    }
}

public class IronSourceEvents
{
    public static IronSourceEvents Instance { get; } = new IronSourceEvents();
    public void Init() { }

    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void RaiseAvailability(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }

    /// <summary>Without a video: show-failed. With one: opened, started, ended, rewarded, closed, in that order.</summary>
    internal static void RaiseShow(bool isShown)
    {
        if (!isShown)
        {
            onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "Show Fail - No ads to show"));
            return;
        }
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("DefaultRewardedVideo", "Reward", 1));
        onRewardedVideoAdClosedEvent?.Invoke();
        RaiseAvailability(false);
    }
}

public class IronSourceError
{
    readonly int m_iCode;
    readonly string m_strDescription;
    public IronSourceError(int code, string description) { m_iCode = code; m_strDescription = description; }
    public int getCode() { return m_iCode; }
    public string getDescription() { return m_strDescription; }
}

public class IronSourcePlacement
{
    readonly string m_strPlacementName, m_strRewardName;
    readonly int m_iRewardAmount;
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount) { m_strPlacementName = placementName; m_strRewardName = rewardName; m_iRewardAmount = rewardAmount; }
    public string getPlacementName() { return m_strPlacementName; }
    public string getRewardName() { return m_strRewardName; }
    public int getRewardAmount() { return m_iRewardAmount; }
}
