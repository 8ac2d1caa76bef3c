/*
 * Sends achievement progress and leaderboard scores to the platform's social service, translating
 * internal names through m_dAndroidMap into the ids passed to the platform. Both report methods do
 * nothing, and never invoke the callback, when the local user is not authenticated or the name has
 * no entry. ReportScore also attaches an encoded payload carrying the player's nickname and nation
 * code.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using GooglePlayGames;
using System.Net.Json;

public class SocialManager
{
	public class LeaderBoardNameData
	{
		public string m_strChannelId;
		public string m_strName;
	}

	private static SocialManager m_pInst = null;

	public Dictionary<string, string> m_dAndroidMap;
	public Dictionary<string, string> m_dIOSMap;

	public List<LeaderBoardNameData> m_lLeaderBoardChannelData;

	public SocialManager()
	{
		m_dAndroidMap = new Dictionary<string, string>();
		m_dIOSMap = new Dictionary<string, string>();
		m_lLeaderBoardChannelData = new List<LeaderBoardNameData>();

		m_dAndroidMap.Add("Achievement_1", "ACHIEVEMENT_1_ID");
		m_dAndroidMap.Add("Achievement_2", "ACHIEVEMENT_2_ID");
		m_dAndroidMap.Add("Achievement_3", "ACHIEVEMENT_3_ID");
		m_dAndroidMap.Add("Achievement_5", "ACHIEVEMENT_5_ID");
		m_dAndroidMap.Add("Achievement_7", "ACHIEVEMENT_7_ID");
		
		m_dAndroidMap.Add("Leaderboard_1", "LEADERBOARD_ID_CREATE_GOLD_POINT");
		m_dAndroidMap.Add("Leaderboard_2", "LEADERBOARD_ID_PVP_BATTLE_POINT");
		m_dAndroidMap.Add("Leaderboard_3", "LEADERBOARD_ID_ALL_AP_POINT");
		m_dAndroidMap.Add("Leaderboard_4", "LEADERBOARD_ID_ALL_DP_POINT");
	}

	public static SocialManager GetInst()
	{
		if (m_pInst == null)
		{
			m_pInst = new SocialManager();	
		}
		
		return m_pInst;
	}
	
	// other 
	public void ReportProgress(string name, float progress, System.Action<bool> callback)
	{
		if (Social.localUser.authenticated)
		{
			if (m_dAndroidMap.ContainsKey (name))
				Social.ReportProgress (m_dAndroidMap [name], progress, callback);
		}
	}

	public void ReportScore(long score, string name, System.Action<bool> callback = null)
	{
		JsonObjectCollection JsonData = new JsonObjectCollection();
		
		// The nickname is encoded on its own, then the whole JSON text is encoded again, and the
		// result goes to PlayGamesPlatform as the score's tag. It is built before the
		// authentication check, so it is built even when nothing is sent.
		string strNickName = SubUtill.Base64Encoding(PlayerManager.GetInst().GetNickName());
		
		JsonData.Add(new JsonStringValue ("name", strNickName));
		JsonData.Add(new JsonNumericValue ("nationCode", PlayerManager.GetInst().m_iNationCode));
		
		string strJson = SubUtill.Base64Encoding(JsonData.ToString());
		
		if (Social.localUser.authenticated)
		{
			if (m_dAndroidMap.ContainsKey(name))
				PlayGamesPlatform.Instance.ReportScore (score, m_dAndroidMap [name], strJson, callback);
		}
	}

	/// <summary>
	/// Returns the name of the first entry with a matching channel id, or null.
	/// </summary>
	public string GetUserNameByChannelId(string channelId)
	{
		for (int i = 0; i < m_lLeaderBoardChannelData.Count; ++i )
		{
			if (m_lLeaderBoardChannelData[i].m_strChannelId.Equals(channelId))
			{
				return m_lLeaderBoardChannelData[i].m_strName;
			}
		}

		return null;
	}
}
