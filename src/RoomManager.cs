/*
 * Holds the shelter's room tables and the player's floors, and answers lookups and totals over
 * them. Table lists are searched linearly by id: room kinds, per-level data, slot layouts, unlock
 * conditions and gold timing. Each floor in m_lRoomFloorData carries its level, its lock state and
 * a slot-to-character map of workers. The Parse methods apply server responses: they unlock
 * floors, set levels, move characters into and out of work slots, and push recomputed gate HP and
 * mission progress to other managers. Totals such as production and citizen capacity read each
 * floor's current level data, so a floor whose level is missing from the level table makes them
 * throw.
 */
using UnityEngine;
using System.Net.Json;
using System.Collections.Generic;

public class RoomManager
{
	// 방 타입. RoomsData.m_iType 값.
	public const int eROOM_TYPE_HP_CURE = 1;			// 휴식 방
	public const int eROOM_TYPE_ITEM_PRODUCTION = 2;	// 생산 시설
	public const int eROOM_TYPE_GATE = 4;				// 게이트
	public const int eROOM_TYPE_PRODUCT_ITEM = 5;		// 작업실

	/// <summary>
	/// Shelter shares its value with the literal 3 that this class tests against RoomsData.m_iType.
	/// </summary>
	public enum RoomType
	{
		Shelter = 3,	// 돌연변이 쉘터
	}

	public enum ShelterRoomType
	{
		eRest = 1,		// 휴식 방
		eBattle = 4,	// 게이트
	}

	/// <summary>
	/// One room kind from the table: m_iType holds one of the eROOM_TYPE constants or 3 for a
	/// shelter. m_iRelationAbilityType picks which stat (1 con, 2 dex, 3 str, 4 luck)
	/// GetProductionAmount adds per worker.
	/// </summary>
	public class RoomsData
	{
		public int m_iId;
		public int m_iType;
		public int m_iTypeKind;
		public int m_iRelationJobId;
		public int m_iPlusHappiness;
		public int m_iRelationAbilityType;
		public int m_iPlusExp;
	}
	
	/// <summary>
	/// One level of a room kind: m_iCreateGold is the base production, m_iUpgradeGold is the cost
	/// read while at this level, m_iHp is its share of gate HP, and the length of m_aSlot is the
	/// worker count used by GetMutationMaxCount.
	/// </summary>
	public class RoomLevelData
	{
		public int m_iLevel;
		public int m_iCreateGold;
		public int m_iPlusHappiness;
		public int m_iPlusCitizenLive;
		public int m_iUpgradeGold;
		public int m_iHp;
		public int[] m_aSlot;
		public string m_strSkinName;
	}
	
	public class RoomSlotData
	{
		public int m_iSlot;
		public int m_iAnimationtype;
		public int m_iDirection;
		public float[] m_aPosition;
	}

	/// <summary>
	/// A floor of the player's shelter: m_iId identifies it in server data, m_iNowFloor is its
	/// position, m_iShelterRoomId is the room kind used as the key into the tables, and
	/// m_dWorkSlotList maps slot number to the character working there.
	/// </summary>
	public class RoomFloorData
	{
		public int m_iId;
		public int m_iNowFloor;
		public int m_iShelterRoomId;
		public int m_iLevel;
		public int m_iUnlockGold;
		public int[] m_aUnlockConditionId;
		public bool m_isLock;
		public Dictionary<int, CharacterManager.CharacterOwn> m_dWorkSlotList;
	}
	
	/// <summary>
	/// m_iType 1 requires m_iRef characters of grade 2 with job m_iRefId; m_iType 2 requires m_iRef
	/// of item m_iRefId, which ParseUnlockFloorData consumes on unlock.
	/// </summary>
	public class FloorUnlockCondition
	{
		public int m_iId;
		public int m_iType;
		public int m_iRefId;
		public int m_iRef;
	}
	
	/// <summary>
	/// Pairs a count with a duration in seconds, read by GetCreateGoldTime.
	/// </summary>
	public class CreateGoldData
	{
		public int m_iCnt;
		public int m_iSecond;
	}

	public List<RoomsData> m_lRoomsData;
	/// <summary>
	/// Keyed by room id; each list holds that room's levels, and the last entry is treated as the
	/// top level.
	/// </summary>
	public Dictionary<int, List<RoomLevelData>> m_dRoomLevelData;
	public Dictionary<int, List<RoomSlotData>> m_dRoomSlotData;
	
	public List<RoomFloorData> m_lRoomFloorData;
	public List<RoomFloorData> m_lOriginalRoomFloorData;
	
	public List<FloorUnlockCondition> m_lFloorUnlockConditionData;
	public List<CreateGoldData> m_lCreateGoldDataList;
	
	//===============================================
	
	public RoomManager()
	{
		m_lRoomsData = new List<RoomsData>();
		m_dRoomLevelData = new Dictionary<int, List<RoomLevelData>>();
		m_dRoomSlotData = new Dictionary<int, List<RoomSlotData>>();
		
		m_lRoomFloorData = new List<RoomFloorData>();
		m_lOriginalRoomFloorData = new List<RoomFloorData>();
		m_lFloorUnlockConditionData = new List<FloorUnlockCondition>();
		m_lCreateGoldDataList = new List<CreateGoldData>();
	}
	
	private static RoomManager m_pInst = null;
	
	/// <summary>
	/// Creates the instance lazily on first call; after Destroy the next call builds a fresh one
	/// with empty tables.
	/// </summary>
	public static RoomManager GetInst()
	{
		if (m_pInst == null)
		{
			m_pInst = new RoomManager();	
		}

		return m_pInst;
	}
	
	public void Destroy ()
	{
		m_pInst = null;
	}

	/// <summary>
	/// Returns the seconds of the entry whose count equals cnt; any other count, e.g. 7 when
	/// entries cover 1 to 3, falls back to the last entry. The list must not be empty, or the
	/// fallback index is -1 and throws.
	/// </summary>
	public int GetCreateGoldTime(int cnt)
	{
		for (int i = 0; i < m_lCreateGoldDataList.Count; ++i)
		{
			if (m_lCreateGoldDataList[i].m_iCnt == cnt)
				return m_lCreateGoldDataList[i].m_iSecond;
		}

		return m_lCreateGoldDataList[m_lCreateGoldDataList.Count - 1].m_iSecond;
	}
	
	public FloorUnlockCondition GetFloorUnlockCondition(int id)
	{
		for( int i = 0; i < m_lFloorUnlockConditionData.Count; ++i )
		{
			if (m_lFloorUnlockConditionData[i].m_iId == id)
				return m_lFloorUnlockConditionData[i];
		}
		
		return null;
	}

	public RoomsData GetRoomData(int id)
	{
		for( int i = 0; i < m_lRoomsData.Count; ++i )
		{
			if (m_lRoomsData[i].m_iId == id)
				return m_lRoomsData[i];
		}
		
		return null;
	}

	/// <summary>
	/// Scans the dictionary instead of indexing it; returns the last level entry, or null for an
	/// unknown id.
	/// </summary>
	public RoomLevelData GetRoomLastLevelData(int id)
	{
		foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
		{
			if (pair.Key == id)
			{
				return pair.Value[pair.Value.Count - 1];
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the level entry matching the floor's current level, calling GetRoomLevelData at each
	/// step. An unknown room id makes that call return null and the Count access throw, while a
	/// level missing from the list returns null.
	/// </summary>
	public RoomLevelData GetRoomNowLevelData(RoomFloorData roomFloorData)
	{
		for (int i = 0; i < GetRoomLevelData(roomFloorData.m_iShelterRoomId).Count; ++i )
		{
			
			if (GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i].m_iLevel == roomFloorData.m_iLevel)
			{
				return GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Same search for the floor's level + 1, so it returns null when the floor is already at its
	/// last listed level.
	/// </summary>
	public RoomLevelData GetRoomNextLevelData(RoomFloorData roomFloorData)
	{
		for (int i = 0; i < GetRoomLevelData(roomFloorData.m_iShelterRoomId).Count; ++i )
		{
			
			if (GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i].m_iLevel == roomFloorData.m_iLevel + 1)
			{
				return GetRoomLevelData(roomFloorData.m_iShelterRoomId)[i];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Returns the number of level entries, which equals the top level only when levels run from 1
	/// to n without gaps; 0 for an unknown id.
	/// </summary>
	public int GetRoomMaxLevel(int iRoomId)
	{
		foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
		{
			if (pair.Key == iRoomId)
			{
				return pair.Value.Count;
			}
		}
		return 0;
	}

	public List<RoomLevelData> GetRoomLevelData(int id)
	{
		foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
		{
			if (pair.Key == id)
			{
				return pair.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike GetRoomNowLevelData, this returns null instead of throwing when the room id is
	/// unknown.
	/// </summary>
	public RoomLevelData GetRoomLevelDataByLevel(int id, int iLevel)
	{
		foreach (KeyValuePair<int, List<RoomLevelData>> pair in m_dRoomLevelData)
		{
			if (pair.Key == id)
			{
				foreach (RoomLevelData data in pair.Value)
				{
					if (data.m_iLevel == iLevel)
					{
						return data;
					}
				}
			}
		}
		return null;
	}

	public List<RoomSlotData> GetRoomSlotData(int id)
	{
		foreach (KeyValuePair<int, List<RoomSlotData>> pair in m_dRoomSlotData)
		{
			if (pair.Key == id)
			{
				return pair.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches a caller-given list, so parsing can fill a list other than m_lRoomFloorData.
	/// </summary>
	public RoomFloorData GetRoomFloorData(List<RoomFloorData> pRoomFloorData, int id)
	{
		for (int i = 0; i < pRoomFloorData.Count; ++i)
		{
			if (pRoomFloorData[i].m_iId == id)
			{
				return pRoomFloorData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first floor at the given position, or null.
	/// </summary>
	public RoomFloorData GetRoomFloorDataByFloor(int floor)
	{
		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (m_lRoomFloorData[i].m_iNowFloor == floor)
			{
				return m_lRoomFloorData[i];
			}
		}
		return null;
	}
	
	public RoomFloorData GetRoomFloorData(int id)
	{
		return GetRoomFloorData(m_lRoomFloorData, id);
	}
	
	/// <summary>
	/// Clears the slot-start flag and removes the character from the first work slot holding it.
	/// Removing inside the foreach works only because the method returns right after; continuing
	/// the loop over the changed dictionary would throw.
	/// </summary>
	public bool RemoveCitizenFromRoom(CharacterManager.CharacterOwn pChar)
	{
		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			foreach(KeyValuePair<int, CharacterManager.CharacterOwn> workUnit in m_lRoomFloorData[i].m_dWorkSlotList)
			{
				if (workUnit.Value.m_iId == pChar.m_iId)
				{
					pChar.m_isSlotStart = false;
					m_lRoomFloorData[i].m_dWorkSlotList.Remove(workUnit.Key);
					return true;
				}
			}
		}

		return false;
	}
	
	// return cas m_lRoomFloorData in sceneTrans
	public RoomFloorData GetIsCharacterFloorData(int characterSrl)
	{
		// Searches the floor list held by SceneTransManager, not m_lRoomFloorData. That list is
		// null until GoToLobbyScene has stored one, so an earlier call throws.
		for (int i = 0; i < SceneTransManager.GetInst().GetRoomFloorDataList().Count; ++i)
		{
			foreach(KeyValuePair<int, CharacterManager.CharacterOwn> workUnit in SceneTransManager.GetInst().GetRoomFloorDataList()[i].m_dWorkSlotList)
			{
				if (workUnit.Value.m_iId == characterSrl)
				{
					return SceneTransManager.GetInst().GetRoomFloorDataList()[i];
				}
			}
		}
		return null;
	}
	
	// max floor get
	public int GetLastOpenFloor()
	{
		// Starts at 0, so with no unlocked floor the result is 0.
		int iMaxFloor = 0;
		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (!m_lRoomFloorData[i].m_isLock && iMaxFloor < m_lRoomFloorData[i].m_iNowFloor)
			{
				iMaxFloor = m_lRoomFloorData[i].m_iNowFloor;
			}
		}

		return iMaxFloor;
	}

	/// <summary>
	/// Sums the citizen capacity of each unlocked floor's current level; locked floors add nothing.
	/// </summary>
	public int GetCitizenMaxCount()
	{
		int maxCount = 0;

		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (!m_lRoomFloorData[i].m_isLock)
			{
				maxCount = maxCount + GetRoomNowLevelData(m_lRoomFloorData[i]).m_iPlusCitizenLive; 	
			}
		}

		return maxCount;
	}
	
	/// <summary>
	/// Only unlocked floors whose room kind has type 3 count, each adding the slot count of its
	/// current level; e.g. two shelters with 3 and 4 slots give 7.
	/// </summary>
	public int GetMutationMaxCount()
	{
		int iMaxCount = 0;
		
		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (!m_lRoomFloorData[i].m_isLock && GetRoomData(m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 3)
			{
				iMaxCount = iMaxCount + GetRoomNowLevelData(m_lRoomFloorData[i]).m_aSlot.Length;
			}
		}
		
		return iMaxCount;
	}

	/// <summary>
	/// Picks uniformly among unlocked floors other than floor 1 in SceneTransManager's list.
	/// Random.Range with int bounds excludes the upper bound, so each drawn index is valid; with no
	/// eligible floor the list is empty and indexing throws.
	/// </summary>
	public int GetRandomFloor()
	{
		List<int> floorList = new List<int>();

		List<RoomFloorData> floorDatas = SceneTransManager.GetInst().GetRoomFloorDataList();
		for (int i = 0; i < floorDatas.Count; ++i)
		{
			if (!floorDatas[i].m_isLock && floorDatas[i].m_iNowFloor != 1)
				floorList.Add (floorDatas[i].m_iNowFloor);
		}

		return floorList[UnityEngine.Random.Range(0, floorList.Count)];
	}
	
	/// <summary>
	/// An id of 0 counts every unlocked floor; any other id counts only unlocked floors of that
	/// room kind.
	/// </summary>
	public int GetFloorUnlockCount(int id)
	{
		int iCount = 0;
		if (id == 0)	
		{
			for (int i = 0; i < m_lRoomFloorData.Count; ++i)
			{
				if (!m_lRoomFloorData[i].m_isLock)
				{
					iCount++;
				}
			}
		}
		else
		{
			for (int i = 0; i < m_lRoomFloorData.Count; ++i)
			{
				if (!m_lRoomFloorData[i].m_isLock && m_lRoomFloorData[i].m_iShelterRoomId == id)
				{
					iCount++;
				}
			}
		}
		return iCount;
	}

	/// <summary>
	/// Adds level - 1 for each floor, locked or not, so a level 1 floor adds nothing; levels 1, 3
	/// and 2 give 0 + 2 + 1 = 3. An id of 0 covers all floors, any other id only floors of that
	/// room kind.
	/// </summary>
	public int GetFloorUpgradeCount(int id)
	{
		int iCount = 0;
		if (id == 0)	
		{
			for (int i = 0; i < m_lRoomFloorData.Count; ++i)
			{
				iCount += (m_lRoomFloorData[i].m_iLevel -1);
			}
		}
		else
		{
			for (int i = 0; i < m_lRoomFloorData.Count; ++i)
			{
				if (m_lRoomFloorData[i].m_iShelterRoomId == id)
				{
					iCount += (m_lRoomFloorData[i].m_iLevel -1);
				}
			}
		}
		return iCount;
	}

	/// <summary>
	/// Sums GetProductionAmount over unlocked production floors (type 2).
	/// </summary>
	public int GetTotalProductionAmount()
	{
		int iAmount = 0;
        
		foreach (RoomFloorData data in m_lRoomFloorData)
		{
			if (!data.m_isLock && GetRoomData(data.m_iShelterRoomId).m_iType == 2)
			{
				iAmount += GetProductionAmount(data);
			}
		}
		
		return iAmount;
	}

	/// <summary>
	/// Starts from the base gold of the floor's current level, then adds three CharacterManager
	/// bonuses per worker: a stat bonus picked by the room's m_iRelationAbilityType (any value
	/// outside 1 to 4 gives 0), a happiness bonus and a citizen-level bonus. E.g. base 100 and one
	/// worker with bonuses 10, 5 and 3 gives 118.
	/// </summary>
	public int GetProductionAmount(RoomFloorData pFloorData)
	{
		int iAmount = 0;
		RoomLevelData roomData = GetRoomLevelDataByLevel(pFloorData.m_iShelterRoomId, pFloorData.m_iLevel);
				
		iAmount += roomData.m_iCreateGold;
				
		foreach (KeyValuePair<int, CharacterManager.CharacterOwn> pair in pFloorData.m_dWorkSlotList)
		{
			int iAbilityAmount = 0;
			RoomsData pRoomInfo = GetRoomData(pFloorData.m_iShelterRoomId);
			
			if (pRoomInfo.m_iRelationAbilityType == 1)
			{
				iAbilityAmount = CharacterManager.GetInst().GetConData(pair.Value.GetCon()).m_iPlusCreateGold;
			}
			else if (pRoomInfo.m_iRelationAbilityType == 2)
			{
				iAbilityAmount = CharacterManager.GetInst().GetDexData(pair.Value.GetDex()).m_iPlusCreateGold;
			}
			else if (pRoomInfo.m_iRelationAbilityType == 3)
			{
				iAbilityAmount = CharacterManager.GetInst().GetStrData(pair.Value.GetStr()).m_iPlusCreateGold;
			}
			else if (pRoomInfo.m_iRelationAbilityType == 4)
			{
				iAbilityAmount = CharacterManager.GetInst().GetLuckData(pair.Value.GetLuck()).m_iPlusCreateGold;
			}	
			
			int iHappinessAmount = 0;
            iHappinessAmount = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(pair.Value));

			int iCitizenAmount = 0;
			iCitizenAmount = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(pair.Value.GetExp())).m_iPlusCreateGold;
			
			iAmount += iAbilityAmount + iHappinessAmount + iCitizenAmount;
		}

		return iAmount;
	}

	/// <summary>
	/// True as soon as any unlocked floor holds a type 2 room.
	/// </summary>
	public bool isCreateRoomCheck()
	{
		bool isCreate = false;
		
		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (!m_lRoomFloorData[i].m_isLock && GetRoomData(m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 2)
			{
				isCreate = true;
				break;
			}
		}

		return isCreate;
	}
	// ===============================================
	// == parse ======================================
	// ===============================================

	public void ParseRoomsData(JsonArrayCollection datas, List<RoomFloorData> pRoomFloorData)
	{
		
		// Each entry names a floor id and its level; that floor in the given list takes the level
		// and is unlocked. Floors absent from the array keep their state, and an id not in the
		// list makes the lookup return null and the assignment throw.
		for (int i = 0; i < datas.Count; ++i)
		{
			JsonObjectCollection data = (JsonObjectCollection)datas[i];
			int iFloorId = int.Parse(data["shelterFloorId"].GetValue().ToString());
			int iLevel = int.Parse(data["level"].GetValue().ToString());
				
			RoomFloorData roomFloorData = GetRoomFloorData(pRoomFloorData, iFloorId);
			roomFloorData.m_iLevel = iLevel;
			roomFloorData.m_isLock = false;
		}
	}

	/// <summary>
	/// Unlocks the floor named by unlockId, then pays its item conditions. For each type 2
	/// condition, the first inventory entry with the matching id loses m_iRef items and is removed
	/// once it reaches 0 or less; type 1 conditions consume nothing. RemoveAt is followed by break,
	/// so shifted indices are never reused.
	/// </summary>
	public void ParseUnlockFloorData(JsonObjectCollection data)
	{
		RoomFloorData roomFloorData = GetRoomFloorData(int.Parse(data["unlockId"].GetValue().ToString()));
		roomFloorData.m_isLock = false;

		for (int i = 0; i < roomFloorData.m_aUnlockConditionId.Length; ++i)
		{
			FloorUnlockCondition pUnlockCondition = GetFloorUnlockCondition(roomFloorData.m_aUnlockConditionId [i]);

			if (pUnlockCondition.m_iType == 2)
			{
				for (int k = 0; k < InventoryManager.GetInst ().m_lItemInventory.Count; ++k) 
				{
					if (InventoryManager.GetInst ().m_lItemInventory [k].m_iId == pUnlockCondition.m_iRefId) 
					{
						InventoryManager.GetInst ().m_lItemInventory [k].m_iCount -= pUnlockCondition.m_iRef;
						
						if (InventoryManager.GetInst ().m_lItemInventory [k].m_iCount <= 0)
						{
							InventoryManager.GetInst ().m_lItemInventory.RemoveAt(k);
						}

						break;
					}
				}
			}
		}
	}

	public void ParseUpgradeFloorData(JsonObjectCollection data, Dictionary<string, object> request)
	{
		// The floor id comes from the request and the new level from the response.
		RoomFloorData roomFloorData = GetRoomFloorData(int.Parse(request["id"].ToString()));
		roomFloorData.m_iLevel = int.Parse(data["level"].GetValue().ToString());		
		
		// Gate HP is recomputed from scratch as the sum of m_iHp over each unlocked floor's
		// current level, then written to both PlayerManager and SceneTransManager so the two
		// copies agree.
		int iHp = 0;

		for (int i = 0; i < m_lRoomFloorData.Count; ++i)
		{
			if (!m_lRoomFloorData[i].m_isLock)
			{
				iHp = iHp + GetRoomLevelDataByLevel(m_lRoomFloorData[i].m_iShelterRoomId ,m_lRoomFloorData[i].m_iLevel).m_iHp;
			}
		}

		PlayerManager.GetInst().m_iGateHP = iHp;
		SceneTransManager.GetInst().SetGateHp(iHp);

		// Each upgrade counts once toward the mission for this room kind and once toward the
		// total-structure mission.
		MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SpecificStructure, roomFloorData.m_iShelterRoomId, 1);
		MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalStructure, 0, 1);

	}


	/// <summary>
	/// Places the character named by srl into the reported slot of the reported floor. Room types
	/// 1, 2, 4 and 5 draw from the player's character list and type 3 from the waiting list; any
	/// other type changes nothing.
	/// </summary>
	public void ParseFloorSlotEntry(JsonObjectCollection data)
	{
		if (data["onEntryCharacter"] != null)
		{
			JsonObjectCollection workCharacterData = (JsonObjectCollection)data["onEntryCharacter"];
			JsonObjectCollection slotInfoData = (JsonObjectCollection)workCharacterData["data"];
			
			RoomFloorData roomFloorData = GetRoomFloorData(int.Parse(slotInfoData["shelterFloorId"].GetValue().ToString()));
			
			if (GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 1 
				|| GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 2
				|| GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 4
			    || GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 5)
			{
				for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
				{
					if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(workCharacterData["srl"].GetValue().ToString()))
					{
						// Only workshop rooms (type 5) leave the slot-start flag off; the other
						// types set it.
						if (GetRoomData(roomFloorData.m_iShelterRoomId).m_iType != 5)
						{
							PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = true;
						}
						else
						{
							PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = false;
						}

						PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(slotInfoData["shelterRoomTaskStartTs"].GetValue().ToString());

						// Dictionary.Add throws if this slot number is already in the floor's map.
						roomFloorData.m_dWorkSlotList.Add(int.Parse(slotInfoData["shelterRoomSlot"].GetValue().ToString()), PlayerManager.GetInst().m_lCharacterList[i]);
						break;
					}
				}
			}
			else if (GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 3)
			{
				// For a shelter the character moves from the waiting list into the character list;
				// the loop breaks right after RemoveAt, so index i is not reused.
				for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i)
				{
					if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_iId == int.Parse(workCharacterData["srl"].GetValue().ToString()))
					{
						PlayerManager.GetInst().m_lWaitCharacterList[i].m_isSlotStart = true;
						PlayerManager.GetInst().m_lWaitCharacterList[i].m_iSlotStartTime = int.Parse(slotInfoData["shelterRoomTaskStartTs"].GetValue().ToString());
						
						roomFloorData.m_dWorkSlotList.Add(int.Parse(slotInfoData["shelterRoomSlot"].GetValue().ToString()), PlayerManager.GetInst().m_lWaitCharacterList[i]);
						PlayerManager.GetInst().m_lCharacterList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
						PlayerManager.GetInst().m_lWaitCharacterList.RemoveAt(i);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles a character leaving a slot. With onCharacter, the character named by the request's
	/// characterSrl gets its task start time, loses its slot, and takes the server's hp and exp
	/// when present. With onRemoveCharacterSrl, that character is dropped from the character list
	/// and from its work slot.
	/// </summary>
	public void ParseFloorSlotExit(JsonObjectCollection data, Dictionary<string, object> request)
	{
		if (data["onCharacter"] != null)
		{
			for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i )
			{
				//캐릭터 현재 체력 갱신
				if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
				{
					JsonObjectCollection pCharacterData = (JsonObjectCollection)data["onCharacter"];

					PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(pCharacterData["shelterRoomTaskStartTs"].GetValue().ToString());
					
					// The floor is found before RemoveCitizenFromRoom runs; if SceneTransManager
					// holds this same list, a lookup after removal would return null and the next
					// line would throw.
					RoomFloorData roomFloorData = GetIsCharacterFloorData(PlayerManager.GetInst().m_lCharacterList[i].m_iId);
					RoomsData roomData = GetRoomData(roomFloorData.m_iShelterRoomId);

					if (roomData.m_iType == 1 && request.ContainsKey("onAccelIfEffect"))
					{
						SoundManager.Instance.PlayShot("etc-sound0005");
					}
					
					RemoveCitizenFromRoom(PlayerManager.GetInst().m_lCharacterList[i]);
					
					// hp and exp are optional in the response; each one present replaces the local
					// value and zeroes its pending bonus.
					if (pCharacterData["hp"] != null)
					{
						PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(pCharacterData["hp"].GetValue().ToString());
						PlayerManager.GetInst().m_lCharacterList[i].m_iPlusHp = 0;
                    }

					if (pCharacterData["exp"] != null)
					{
						// The level is taken before and after the new exp, so analytics is
						// reported only on an actual rise, e.g. exp moving a citizen from level 2
						// to 3.
						int iOldLevel = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());

						PlayerManager.GetInst().m_lCharacterList[i].SetExp(int.Parse(pCharacterData["exp"].GetValue().ToString()));
						PlayerManager.GetInst().m_lCharacterList[i].m_iPlusExp = 0;

						int iNewLevel = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());
						
						if (iOldLevel < iNewLevel)
						{
							AnalyticsManager.GetInst().RetentionCitizenLevelUp("ShelterEntry", iNewLevel);
						}
					}
					break;
				}
			}
		}

		if (data["onRemoveCharacterSrl"] != null)
		{
			int iCharacterSrl = int.Parse(data["onRemoveCharacterSrl"].GetValue().ToString());

			for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i )
			{
				if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == iCharacterSrl)
				{
					PlayerManager.GetInst().m_lCharacterList.RemoveAt(i);
					break;
				}
			}

			// The inner break leaves only the foreach, which must stop after Remove; isFound then
			// stops the outer loop so the dictionary is not enumerated again.
			bool isFound = false;
			for (int i = 0; i < m_lRoomFloorData.Count; ++i)
			{
				foreach(KeyValuePair<int, CharacterManager.CharacterOwn> workUnit in m_lRoomFloorData[i].m_dWorkSlotList)
				{
					if (workUnit.Value.m_iId == iCharacterSrl)
					{
						isFound = true;
						m_lRoomFloorData[i].m_dWorkSlotList.Remove(workUnit.Key);
						break;
					}
				}

				if (isFound)
				{
					break;
				}
			}
		}

		// leaderboard update
		SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
		// Both scores are reported after every exit response, even one carrying neither key.
		SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
	}
	
	public void ParseProcProduction()
	{

	}

	// getter
	public int GetGoldIconCnt(int gold)
	{
		// Integer division truncates, so the result is one icon per full 100 gold plus one: 0 to
		// 99 gives 1, 250 gives 3.
		var availCnt = (int)((gold / 100)) + 1;

		return availCnt;
	}
	
	/// <summary>
	/// True only when the floor is below its room's last level and the current level's upgrade cost
	/// does not exceed the player's gold; e.g. a cost of 500 with 500 gold is enough.
	/// </summary>
	public bool IsRoomUpgrade(RoomFloorData floorData)
	{
		bool isAble = false;

		if (GetRoomLastLevelData(floorData.m_iShelterRoomId).m_iLevel != floorData.m_iLevel)
		{
			if (GetRoomNowLevelData(floorData).m_iUpgradeGold <= PlayerManager.GetInst().GetGold())
			{
				isAble = true;
				return isAble;
			}
		}
		
		return isAble;
	}

	public bool IsRoomMaxLevel(RoomFloorData floorData)
	{
		// max level
		if (GetRoomLastLevelData(floorData.m_iShelterRoomId).m_iLevel <= floorData.m_iLevel)
			return true;

		return false;
	}
	
	/// <summary>
	/// Only a locked floor can be unlockable; an unlocked one returns false. Each condition must be
	/// met: type 1 compares the count of grade 2 characters with job m_iRefId against m_iRef, and
	/// type 2 needs one inventory entry with id m_iRefId holding at least m_iRef. Other condition
	/// types never count, so they block unlocking, while a locked floor with no conditions is
	/// unlockable since 0 equals 0.
	/// </summary>
	public bool IsFloorUnlock(RoomFloorData floorData)
	{
		
		bool isAble = false;

		if (floorData.m_isLock)
		{
			int iCount = 0;
		
			for (int i = 0; i < floorData.m_aUnlockConditionId.Length; ++i)
			{
				FloorUnlockCondition pUnlockCondition = GetFloorUnlockCondition(floorData.m_aUnlockConditionId[i]);

				if (pUnlockCondition.m_iType == 1)
				{
					int iNowCount = 0;

					for (int k = 0; k < PlayerManager.GetInst().m_lCharacterList.Count; ++k)
					{
						if (PlayerManager.GetInst().m_lCharacterList[k].m_pData.m_iGrade == 2 &&
						    pUnlockCondition.m_iRefId == PlayerManager.GetInst().m_lCharacterList[k].m_pData.m_iJobId)
						{
							iNowCount++;
						}
					}

					if (iNowCount >= pUnlockCondition.m_iRef)
					{
						iCount++;
					}
				}

				if (pUnlockCondition.m_iType == 2)
				{
					for (int k = 0; k < InventoryManager.GetInst().m_lItemInventory.Count; ++k)
					{
						// if has item
						if (InventoryManager.GetInst().m_lItemInventory[k].m_iId == pUnlockCondition.m_iRefId &&
						    InventoryManager.GetInst().m_lItemInventory[k].m_iCount >= pUnlockCondition.m_iRef)
						{
							iCount++;
							break;
						}
					}
				}


			}
		
			if (iCount == floorData.m_aUnlockConditionId.Length)
				isAble = true;
		}
	

		return isAble;
	}
}
