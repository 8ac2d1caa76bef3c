/*
 * Keeps the client's list of storage entries, built from server JSON, in a lazily created
 * singleton, together with two counts and a list of entry ids waiting to be deleted.
 * ParseGetStorageData replaces the whole list from a "posts" array. ParseRewardStorageData removes
 * the entry whose id matches the request's "srl" and passes the response's "rewards" to
 * RewardManager. ParseDeleteStorageData takes the pending deletions off the old count and empties
 * the pending list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class StorageManager 
{
	// StorageData.m_iStorageType 값.
	public enum Type
	{
		Message = 1,
		PvPResult = 3,
		DailyReward = 4,
		ItemBuyFail = 5,
	}

	public class StorageData
	{
		public int					m_iId;
		public int 					m_iStorageType;
		public int 					m_iSendUserSrl;
		public string 				m_strSendUserName;
		public string 				m_strMemo;
		public JsonObjectCollection m_jReward;
		public JsonObjectCollection	m_jRef;
		public int					m_iRegTs;
	}

	private static StorageManager m_pInst;
	public List<StorageData> m_lStorageDataList;
	public List<int> m_lDeleteStorageIdList;

	public int m_iOldStorageCount;
	public int m_iNowStorageCount;

	public StorageManager()
	{
		m_lStorageDataList = new List<StorageData>();
		m_lDeleteStorageIdList = new List<int>();
	}

	public static StorageManager GetInst()
	{
		if( m_pInst == null )
		{
			m_pInst = new StorageManager();
		}
		
		return m_pInst;
	}

	public void Destroy()
	{
		m_pInst = null;
	}

	/// <summary>
	/// The old count drops by one even when no entry matches the id.
	/// </summary>
	public void ParseRewardStorageData( JsonObjectCollection data, Dictionary<string, object>	request )
	{
		for(int i = 0; i < m_lStorageDataList.Count; ++i)
		{
			if ( m_lStorageDataList[i].m_iId == int.Parse(request["srl"].ToString()) )
			{
				RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
				m_lStorageDataList.RemoveAt(i);
				break;
			}
		}
		m_iOldStorageCount--;
	}

	public void ParseDeleteStorageData()
	{
		// The pending ids are expected to have been added before this call; the list entries
		// themselves are not removed here.
		m_iOldStorageCount -= m_lDeleteStorageIdList.Count;
		m_lDeleteStorageIdList.Clear();
	}

	public void ParseGetStorageData( JsonObjectCollection data )
	{
		// A full replace, so an empty "posts" array leaves the list empty.
		m_lStorageDataList.Clear();

		JsonArrayCollection posts = (JsonArrayCollection)data["posts"];

		for(int i = 0; i < posts.Count; ++i)
		{
			JsonObjectCollection post = (JsonObjectCollection)posts[i];

			StorageData tempData = new StorageData();

			tempData.m_iId = int.Parse(post["srl"].GetValue().ToString());
			tempData.m_iStorageType = int.Parse(post["type"].GetValue().ToString());
			tempData.m_iSendUserSrl = int.Parse(post["sendUserSrl"].GetValue().ToString());

			// A null name or memo is stored as an empty string, never as null.
			if( post["sendUserName"].GetValue() != null )
			{
				tempData.m_strSendUserName = post["sendUserName"].GetValue().ToString();
			}
			else
			{
				tempData.m_strSendUserName = "";
			}

			if( post["memo"].GetValue() != null )
			{
				tempData.m_strMemo = post["memo"].GetValue().ToString();
			}
			else
			{
				tempData.m_strMemo = "";
			}

			if( post["reward"].GetValue() != null )
			{
				tempData.m_jReward = (JsonObjectCollection)post["reward"];
			}

			// Turns "ref" into an object by type: 1 or 2 give {"count": n}, 3 is kept as sent, 4
			// gives {"day": n} and 5 gives {"marketId": n}. Any other type leaves m_jRef null. For
			// example, type 4 with ref 7 becomes {"day": 7}.
			if ( post["ref"].GetValue() != null )
			{
				if ( tempData.m_iStorageType == 1 || tempData.m_iStorageType == 2 )
				{
					JsonObjectCollection refObj = new JsonObjectCollection( );
					refObj.Add(new JsonNumericValue("count", int.Parse(post["ref"].GetValue().ToString())));
					tempData.m_jRef = refObj;
				}
				else if ( tempData.m_iStorageType == 3 )
				{
					tempData.m_jRef = (JsonObjectCollection)post["ref"];
				}
				else if ( tempData.m_iStorageType == 4 )
				{
					JsonObjectCollection refObj = new JsonObjectCollection( );
					refObj.Add(new JsonNumericValue("day", int.Parse(post["ref"].GetValue().ToString())));
					tempData.m_jRef = refObj;
				}
				else if ( tempData.m_iStorageType == 5 )
				{
					JsonObjectCollection refObj = new JsonObjectCollection( );
					refObj.Add(new JsonNumericValue("marketId", int.Parse(post["ref"].GetValue().ToString())));
					tempData.m_jRef = refObj;
				}
			}

			tempData.m_iRegTs = int.Parse(post["regTs"].GetValue().ToString());

			m_lStorageDataList.Add(tempData);
		}
	}
}
