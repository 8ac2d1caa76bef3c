// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in succeeds only when env var STUB_SOCIAL_USER_ID gives a user id; no network.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Imitates Unity's Social API; sign-in answers through its callback at once. IUserProfile here
    /// has only userName and id, while Unity's also has isFriend, state and image. Unity's
    /// ILocalUser and ISocialPlatform also add friends, scores and leaderboards, which this stub
    /// lacks.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
    }

    /// <summary>The platform Social.Active answers with before another is activated.</summary>
    public class Local : ISocialPlatform
    {
        readonly Impl.LocalUser m_pUser = new Impl.LocalUser();
        public ILocalUser localUser { get { return m_pUser; } }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(m_pUser.authenticated); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(m_pUser.Known(userIDs)); }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public string userName { get; protected set; }
        public string id { get; protected set; }
    }

    /// <summary>Signs in from env var STUB_SOCIAL_USER_ID (user name from STUB_SOCIAL_USER_NAME, else the id); without it every sign-in fails.</summary>
    public class LocalUser : UserProfile, ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback) { Authenticate((ok, error) => callback?.Invoke(ok)); }

        public void Authenticate(Action<bool, string> callback)
        {
            string userId = Environment.GetEnvironmentVariable("STUB_SOCIAL_USER_ID");
            if (string.IsNullOrEmpty(userId))
            {
                SetAuthenticated(false);
                callback?.Invoke(false, "Authentication failed: no signed-in account");
                return;
            }
            id = userId;
            string name = Environment.GetEnvironmentVariable("STUB_SOCIAL_USER_NAME");
            userName = string.IsNullOrEmpty(name) ? userId : name;
            SetAuthenticated(true);
            callback?.Invoke(true, null);
        }

        public void SetAuthenticated(bool value) { authenticated = value; }

        /// <summary>The profiles among ids that this device knows: only the signed-in user.</summary>
        public IUserProfile[] Known(string[] ids)
        {
            return authenticated && Array.IndexOf(ids, id) >= 0 ? new IUserProfile[] { this } : new IUserProfile[0];
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_pActive;
        public static ISocialPlatform Active { get { return s_pActive ??= new Local(); } set { s_pActive = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
    }
}
