/*
 * Holds the client-side state of one PvP round: the matched opponent summary, the opponent's
 * shelter and citizens rebuilt for an attack, the local units sent into battle, the battle result
 * and rewards, and season ranking. Server JSON arrives through the Parse methods, which clear the
 * lists they fill before refilling them. ParsePvPAttackData also passes room and character data to
 * RoomManager and CharacterManager to build the enemy layout, and other code reads the public
 * lists and m_pEnemyData from the single instance returned by GetInst. A seeded System.Random
 * supplies repeatable rolls once SetSeed has run.
 */
using UnityEngine;
using MiniJSON;
using System.Net.Json;
using System.Collections.Generic;

public class PvPManager
{
	/// <summary>
	/// Created on first GetInst; Destroy only drops this reference, so the next GetInst builds a
	/// new instance with empty lists.
	/// </summary>
	private static 		PvPManager			m_pInst;


	// 매칭 데이터
	public				PvPUserData			m_pMachedData;

	// 공격 시 제출되는 데이터
	public				List<CharacterManager.CharacterOwn>		m_lCharacterList;
	public				List<CharacterManager.CharacterOwn>		m_lExploreList;
	public				List<CharacterManager.CharacterOwn>		m_lWaitCharList;
	public				List<RoomManager.RoomFloorData>			m_lRoomFloorData;
	/// <summary>
	/// ParsePvPAttackData does not clear this list; SaveStrikers exports it, and after a live win
	/// ParsePvPBattleEnd gives stolen items to its members.
	/// </summary>
	public				List<CharacterManager.CharacterOwn>		m_lBattleUnitList;
	public				int							m_iGateHp;


	/// <summary>
	/// m_pRandom stays null until SetSeed runs, so both RandomRange overloads need SetSeed first;
	/// the same seed replays the same sequence of rolls.
	/// </summary>
	private				System.Random				m_pRandom;
	private				int							m_iSeed;

	// 승패 여부
	public 				bool 						m_isWin;

	// 전투 참여자 정보
	public				List<Dictionary<string, object>>		m_pMyStrikers;
	public				Dictionary<string, object>				m_pEnemyData;


	// 스트라이커 이름
	public				string						m_strStrikerName;

	/// <summary>
	/// Holds a gold amount; reset to 0 at the start of each ParsePvPBattleEnd and set only inside
	/// its reward branch.
	/// </summary>
	public				int							m_isRewardGold;

	public				int							m_iResultDeltaBP;
	/// <summary>
	/// True only when the latest battle-end response carried deltaBP; otherwise m_iResultDeltaBP
	/// keeps its earlier value and should not be read.
	/// </summary>
	public				bool						m_isResultDeltaBP;

	/// <summary>
	/// Item id to the count summed over every takeItems entry of the latest battle end.
	/// </summary>
	public				Dictionary<int, int>		m_dStolenItemDic;


	public				List<RankData>				m_lNowSeasonTop5RankList;
	public				RankData					m_pNowSeasonMyRank;
	public				int							m_iNowSeasonEndTs;
	/// <summary>
	/// Set only when a rank response contains myRanks, so it keeps the previous value otherwise.
	/// </summary>
	public				int							m_iMyBestBp;

	public				PrevSeasonRankData			m_pPrevSeasonRankData;

	public PvPManager()
	{
		m_pMachedData = null;
		m_lCharacterList = new List<CharacterManager.CharacterOwn>();
		m_lExploreList = new List<CharacterManager.CharacterOwn>();
		m_lWaitCharList = new List<CharacterManager.CharacterOwn>();
		m_lRoomFloorData = new List<RoomManager.RoomFloorData>();
		m_lBattleUnitList = new List<CharacterManager.CharacterOwn>();
		m_lNowSeasonTop5RankList = new List<RankData>();
		m_dStolenItemDic = new Dictionary<int, int>();
	}

	public static PvPManager GetInst()
	{
		if (m_pInst == null)
			m_pInst = new PvPManager();
		
		return m_pInst;
	}
	
	public void Destroy()
	{
		m_pInst = null;
	}

	//	랜덤
	public void SetSeed(int iSeed)
	{
		m_iSeed = iSeed;
		m_pRandom = new System.Random(m_iSeed);
	}
	
	public int GetSeed()
	{
		return m_iSeed;
	}
	
	/// <summary>
	/// Next excludes its upper bound, so passing iMax+1 makes the range inclusive: RandomRange(1,
	/// 6) returns 1 to 6.
	/// </summary>
	public int RandomRange(int iMin, int iMax)
	{
		return m_pRandom.Next(iMin, iMax+1);
	}
	
	/// <summary>
	/// NextDouble lies in [0, 1), so the result lies in [fMin, fMax); a rate of 0.5 with 2 and 4
	/// gives 3.
	/// </summary>
	public float RandomRange(float fMin, float fMax)
	{
		double fRate = m_pRandom.NextDouble();
		return (float)(fRate*(fMax - fMin)) + fMin;
	}

	/// <summary>
	/// Applies the attack response in a fixed order: the player's own character updates, then a
	/// fresh floor list, the enemy rooms, gate HP, the enemy's inside characters and finally the
	/// character lists, since the last steps read the floors built earlier.
	/// </summary>
	public void ParsePvPAttackData(JsonObjectCollection pData)
	{
		m_lCharacterList.Clear();
		m_lExploreList.Clear();
		m_lWaitCharList.Clear();
		m_lRoomFloorData.Clear();

		// 사용한 유닛 정보 파싱
		if(pData["updateCharacters"] != null)
		{
			JsonArrayCollection updateCharacters = (JsonArrayCollection)pData["updateCharacters"];

			for(int i=0; i<updateCharacters.Count; i++)
			{
				JsonObjectCollection data = (JsonObjectCollection)updateCharacters[i];

				// Linear search of the player's characters for the matching srl; the break stops
				// at the first match, and a srl with no match is skipped.
				for(int j=0; j<PlayerManager.GetInst().m_lCharacterList.Count; j++)
				{
					if(PlayerManager.GetInst().m_lCharacterList[j].m_iId == int.Parse(data["srl"].GetValue().ToString()))
					{
						if(data["hp"] != null)
							PlayerManager.GetInst().m_lCharacterList[j].m_iHp = int.Parse(data["hp"].GetValue().ToString());

						if(data["exp"] != null)
						{
							// Level is computed from exp before and after the update, so an
							// analytics event fires only on a rise; going from level 3 to 4
							// reports 4. Pending m_iPlusExp is zeroed once the server value is in.
							int iNowLevel 	= CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].GetExp());
							PlayerManager.GetInst().m_lCharacterList[j].SetExp(int.Parse(data["exp"].GetValue().ToString()));
							PlayerManager.GetInst().m_lCharacterList[j].m_iPlusExp = 0;

							int iNewLevel 	= CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].GetExp());
							
							if(iNowLevel < iNewLevel)
							{
								AnalyticsManager.GetInst().RetentionCitizenLevelUp("ShelterEntry", iNewLevel);
							}
						}

						break;
					}
				}
			}
		}

		// new 방 구조
		foreach(RoomManager.RoomFloorData data in RoomManager.GetInst().m_lOriginalRoomFloorData)
		{
			// Each floor is a copy of the original template forced to level 1, locked and with an
			// empty work slot map, so ParseRoomsData starts from that state when it applies the
			// enemy's shelterFloors.
			RoomManager.RoomFloorData newdata 	= new RoomManager.RoomFloorData();
			newdata.m_iId 				= data.m_iId;
			newdata.m_iNowFloor			= data.m_iNowFloor;
			newdata.m_iShelterRoomId	= data.m_iShelterRoomId;
			newdata.m_iUnlockGold		= data.m_iUnlockGold;
			newdata.m_aUnlockConditionId= data.m_aUnlockConditionId;
			newdata.m_iLevel			= 1;
			newdata.m_isLock			= true;
			newdata.m_dWorkSlotList 	= new Dictionary<int, CharacterManager.CharacterOwn>();

			m_lRoomFloorData.Add(newdata);
		}

		// 내가 선제공격할 상대방 캐릭터
		JsonObjectCollection enemyCharacterList = (JsonObjectCollection)pData["enemy"];

		// 내부 방 정보 업데이트
		RoomManager.GetInst().ParseRoomsData((JsonArrayCollection)enemyCharacterList["shelterFloors"], m_lRoomFloorData);


		// 게이트 정보 산출
		int iGateHp 	= 0;
		// Only unlocked floors add their room-level HP; two unlocked floors of 100 and 150 plus
		// one locked floor give a gate HP of 250.
		for(int i=0; i<m_lRoomFloorData.Count; i++)
		{
			if(!m_lRoomFloorData[i].m_isLock)
				iGateHp += RoomManager.GetInst().GetRoomLevelDataByLevel(m_lRoomFloorData[i].m_iShelterRoomId, m_lRoomFloorData[i].m_iLevel).m_iHp;
		}
		m_iGateHp = iGateHp;


		// 상대방 배틀 캐릭터 정보
		JsonArrayCollection 			characterList 		= (JsonArrayCollection)enemyCharacterList["characters"];
		JsonArrayCollection 			insideCharacterList = new JsonArrayCollection();

		// Only entries whose isInside parses as true go into the enemy data; every entry must
		// carry isInside.
		for(int i=0; i<characterList.Count; i++)
		{	
			JsonObjectCollection TmpJson	= (JsonObjectCollection)characterList[i];

			if(bool.Parse(TmpJson["isInside"].GetValue().ToString()))
			{
				insideCharacterList.Add(TmpJson);
			}
		}

		// The name makes the filtered array become the "characters" member when it is added to
		// EnemyInfoJson.
		insideCharacterList.Name 			= "characters";

		JsonObjectCollection EnemyInfoJson = new JsonObjectCollection();
		EnemyInfoJson.Add(insideCharacterList);
		EnemyInfoJson.Add(enemyCharacterList["shelterFloors"]);
		EnemyInfoJson.Add(new JsonNumericValue("gateHp", m_iGateHp));

		// The System.Net.Json object is turned to text and re-read by MiniJSON, so m_pEnemyData holds
		// plain dictionaries and lists.
		m_pEnemyData 						= (Dictionary<string, object>)Json.Deserialize(((JsonObject)EnemyInfoJson).ToString());

		// Runs last because it places characters using m_lRoomFloorData as rebuilt above.
		CharacterManager.GetInst().ParseCharacterData(insideCharacterList, m_lCharacterList, m_lExploreList, m_lWaitCharList, m_lRoomFloorData);
	}

	/// <summary>
	/// Builds a new list from ExportDictionary of each battle unit and replaces m_pMyStrikers, so
	/// later changes to the units do not alter an already saved list.
	/// </summary>
	public void SaveStrikers()
	{
		List<Dictionary<string, object>> 	pMyStrikers = new List<Dictionary<string, object>>();

		foreach(CharacterManager.CharacterOwn unit in m_lBattleUnitList)
		{
			pMyStrikers.Add(unit.ExportDictionary());
		}

		m_pMyStrikers 	= pMyStrikers;

	}

	/// <summary>
	/// When isLive is false the win flag comes from the response; when true, m_isWin must already
	/// be set before this call.
	/// </summary>
	public void ParsePvPBattleEnd(JsonObjectCollection pData, bool isLive)
	{

		m_isRewardGold = 0;
		m_dStolenItemDic.Clear();

		// 게임 승패 정보
		if(!isLive)
			m_isWin 					= bool.Parse(pData["isWin"].GetValue().ToString());

		// BP 변화
		m_isResultDeltaBP = false; 
		if(pData["deltaBP"] != null)
		{
			m_isResultDeltaBP = true; 
			m_iResultDeltaBP = int.Parse(pData["deltaBP"].GetValue().ToString());
		}

		// 보상 아이템
		if((isLive && m_isWin) || (!isLive && !m_isWin))
		{
			// This branch runs only for a live win or a non-live loss; in any other case gold
			// stays 0 and the stolen item map stays empty.
			if(pData["rewardGold"] != null)
			{
				m_isRewardGold = int.Parse(pData["rewardGold"].GetValue().ToString());
			}

			if(pData["takeItems"] != null)
			{
				JsonArrayCollection	botTakeItemsArray = (JsonArrayCollection)pData["takeItems"];

				foreach(JsonObjectCollection itemData in botTakeItemsArray)
				{
					int		iItemId			= int.Parse(itemData["itemId"].GetValue().ToString());
					int		iCnt			= int.Parse(itemData["cnt"].GetValue().ToString());
					int		iCharacterSrl	= int.Parse(itemData["characterSrl"].GetValue().ToString());

					// Repeated item ids are summed: entries of item 5 with counts 2 and 3 store 5
					// under key 5.
					if(m_dStolenItemDic.ContainsKey(iItemId))
						m_dStolenItemDic[iItemId] 	+= iCnt;
					else
						m_dStolenItemDic.Add(iItemId, iCnt);

					// Items go to the first battle unit whose m_iId equals characterSrl; with no
					// match they are only counted in m_dStolenItemDic.
					if(isLive && m_isWin)
					{
                        foreach (CharacterManager.CharacterOwn pCharacter in m_lBattleUnitList)
						{
							if(pCharacter.m_iId == iCharacterSrl)
							{
								pCharacter.AddHaveItem(iItemId, iCnt);
								break;
							}
						}
					}
				}
			}
		}
	}

	public void ParsePvPMatchingData(JsonObjectCollection pData)
	{
		// A null matched value means no opponent was found, and callers see that as m_pMachedData
		// being null.
		if(pData["matched"].GetValue() == null)
		{
			m_pMachedData 		= null;
			return;
		}

		JsonObjectCollection 	matched		= (JsonObjectCollection)pData["matched"];
		JsonObjectCollection	user 		= (JsonObjectCollection)matched["user"];

		PvPUserData 			data 		= new PvPUserData();

		data.m_iUserSrl 					= int.Parse(user["srl"].GetValue().ToString());
		data.m_strName 						= user["name"].GetValue().ToString();

		data.m_iGold 						= int.Parse(user["gold"].GetValue().ToString());
		data.m_iBP 							= int.Parse(user["bp"].GetValue().ToString());
		data.m_iCitizenCount 				= int.Parse(user["insideCharacterCnt"].GetValue().ToString());
		// Gate level, gate citizen count and room count come from the matched object, the other
		// fields from its nested user object.
		data.m_iGateLevel 					= int.Parse(matched["shelterRoomGateLevel"].GetValue().ToString());
		data.m_iGateCitizenCount 			= int.Parse(matched["shelterRoomGateEntryCharacterCnt"].GetValue().ToString());
		data.m_iRoomCount 					= int.Parse(matched["roomCnt"].GetValue().ToString());

		m_pMachedData 		= data;
	}

	public void ParsePvPRankData(JsonObjectCollection data)
	{
		m_iNowSeasonEndTs = int.Parse(data["endTs"].GetValue().ToString());

		// 탑 5
		m_lNowSeasonTop5RankList.Clear();

		JsonArrayCollection			pTop5RanksArray = (JsonArrayCollection)data["top5Ranks"];
		for(int i = 0; i < pTop5RanksArray.Count; ++i)
		{
			JsonObjectCollection	pRankData = (JsonObjectCollection)pTop5RanksArray[i];

			RankData				rankData = new RankData();
			rankData.m_iSrl			= int.Parse(pRankData["userSrl"].GetValue().ToString());
			rankData.m_iRank		= int.Parse(pRankData["rank"].GetValue().ToString());
			rankData.m_iBp			= int.Parse(pRankData["bp"].GetValue().ToString());
			rankData.m_strName 		= pRankData["name"].GetValue().ToString();

			// A missing country code becomes 0.
			if(pRankData["countryCode"].GetValue() != null)
				rankData.m_iNationCode = int.Parse(pRankData["countryCode"].GetValue().ToString());
			else
				rankData.m_iNationCode = 0;

			m_lNowSeasonTop5RankList.Add(rankData);
		}

		// 정렬
		m_lNowSeasonTop5RankList.Sort(delegate (RankData A, RankData B) { 
			if (A.m_iRank > B.m_iRank) return 1;
			else if (A.m_iRank < B.m_iRank) return -1;
			else return 0; 
		});

		// 내 랭킹
		m_pNowSeasonMyRank		= null;

		// Without myRanks the player has no rank this season and m_pNowSeasonMyRank stays null.
		if(data["myRanks"] != null)
		{
			m_pNowSeasonMyRank	= new RankData();

			JsonObjectCollection	pMyRankData = (JsonObjectCollection)data["myRanks"];
			m_pNowSeasonMyRank.m_iSrl		= int.Parse(pMyRankData["userSrl"].GetValue().ToString());
			m_pNowSeasonMyRank.m_iRank		= int.Parse(pMyRankData["rank"].GetValue().ToString());
			m_pNowSeasonMyRank.m_iBp		= int.Parse(pMyRankData["bp"].GetValue().ToString());
			m_pNowSeasonMyRank.m_strName	= pMyRankData["name"].GetValue().ToString();

			m_iMyBestBp						= int.Parse(pMyRankData["bestBp"].GetValue().ToString());

		}

		// 서버로 부터 지난시즌 등수 보상이 왔는지 여부.
		m_pPrevSeasonRankData = null;

		// ParseRewardData replaces RewardManager's parsed reward list and at once applies
		// prepare-buff, character and item rewards to the other managers.
		if(data["prevSeasonRewards"] != null)
		{
			m_pPrevSeasonRankData = new PrevSeasonRankData();

			JsonObjectCollection	pPrevSeasonRewards = (JsonObjectCollection)data["prevSeasonRewards"];

			m_pPrevSeasonRankData.m_iRank		= int.Parse(pPrevSeasonRewards["rank"].GetValue().ToString());
			m_pPrevSeasonRankData.m_iBp			= int.Parse(pPrevSeasonRewards["bp"].GetValue().ToString());

			if(pPrevSeasonRewards["rewards"] != null)
			{
				RewardManager.GetInst().ParseRewardData((JsonArrayCollection)pPrevSeasonRewards["rewards"]);
			}
		}
	}

	/// <summary>
	/// Summary of the matched opponent, filled by ParsePvPMatchingData.
	/// </summary>
	public class PvPUserData
	{
		public	int		m_iUserSrl;
		public	string	m_strName;
		public	int		m_iCitizenCount;
		public	int		m_iGold;
		public	int		m_iRoomCount;
		public	int		m_iGateLevel;
		public	int		m_iGateCitizenCount;
		public	int		m_iBP;
	}

	/// <summary>
	/// Country code is stored as m_iNationCode, 0 when absent; best BP is kept in m_iMyBestBp
	/// instead.
	/// </summary>
	public class RankData
	{
		public	int		m_iRank;
		public	int		m_iBp;

		public	int		m_iSrl;
		public	string	m_strName;
		public	int		m_iNationCode;
	}

	public class PrevSeasonRankData
	{
		public	int		m_iRank;
		public	int		m_iBp;
	}
}
