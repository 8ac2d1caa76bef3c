// Stand-in for Google Play Games (GooglePlayGames): the Social platform with the env-var sign-in of UnityEngine.SocialPlatforms; leaderboards and achievements hold only this session's own reports; no network.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_pInstance;
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return s_pInstance ??= new PlayGamesPlatform(); } }

        readonly LocalUser m_pUser = new LocalUser();
        readonly Dictionary<string, PlayGamesScore> m_dBest = new Dictionary<string, PlayGamesScore>();
        readonly Dictionary<string, double> m_dAchievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser { get { return m_pUser; } }
        public void SignOut() { m_pUser.SetAuthenticated(false); }
        /// <summary>Keeps the signed-in user's highest progress per achievement.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (m_pUser.authenticated && (!m_dAchievements.TryGetValue(achievementID, out double kept) || progress > kept))
                m_dAchievements[achievementID] = progress;
            callback?.Invoke(m_pUser.authenticated);
        }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        public void ShowLeaderboardUI(string leaderboardId) { }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(m_pUser.Known(userIDs)); }

        /// <summary>Keeps the signed-in user's best score per board, for LoadScores.</summary>
        public void ReportScore(long score, string board, string metadata, Action<bool> callback)
        {
            if (m_pUser.authenticated && (!m_dBest.TryGetValue(board, out PlayGamesScore best) || score > best.value))
                m_dBest[board] = new PlayGamesScore { userID = m_pUser.id, value = score, rank = 1, metaData = metadata };
            callback?.Invoke(m_pUser.authenticated);
        }

        /// <summary>Invalid data when signed out; else the board as this device knows it: only the user's own best reported score.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            LeaderboardScoreData data = new LeaderboardScoreData { Valid = m_pUser.authenticated };
            if (m_dBest.TryGetValue(leaderboardId, out PlayGamesScore best) && data.Valid) data.Scores = new[] { best };
            data.PlayerScore = data.Scores.Length > 0 ? best : new PlayGamesScore { userID = m_pUser.id };
            callback?.Invoke(data);
        }
    }

    public class PlayGamesScore
    {
        public string userID;
        public long value;
        public int rank;
        public string metaData;
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores = 1 }
    public enum LeaderboardCollection { Public = 1 }
    public enum LeaderboardTimeSpan { AllTime = 3 }

    public class LeaderboardScoreData
    {
        public bool Valid;
        public PlayGamesScore[] Scores = new PlayGamesScore[0];
        public PlayGamesScore PlayerScore;
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>Imported by the game; nothing in it is called.</summary>
    public interface ISavedGameMetadata { }
}
