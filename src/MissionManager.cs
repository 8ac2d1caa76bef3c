/*
 * Tracks progress on the player's active missions, sends that progress to the server, swaps
 * finished missions for new ones and builds their display text. The manager is a lazily created
 * singleton that holds the mission definition table, filled through AddMission, and the
 * open-condition table. Gameplay events go through IncreaseActiveMissionData or
 * SetActiveMissionData. These change the MissionData objects in PlayerManager's mission list,
 * queue them in the progress and complete lists for UI polling, and reserve id-to-progress pairs
 * that Update flushes to "mission/progress" after one second of accumulated time. Server replies
 * go through the Parse methods, which look up definitions by id, so the definition table must be
 * loaded before any of them run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

/// <summary>
/// Because MissionData is a class, the player's list, the notification lists and the definition
/// table all hold the same instances, so progress written through any one of them shows up in all
/// of them.
/// </summary>
public class MissionManager
{
    // CharacterOwn.m_iExploreWaitType 값.
    public enum ExploreType
    {
        Elevator = 0,   // 대기 아님
        Idle = 1,       // 게이트 앞 대기
        Start = 2,      // 새로 대기열에 들어옴
    }

    /// <summary>
    /// Values are matched against MissionData.m_eMissionType when progress events are applied, and
    /// they select the format in GetMissionProgressText and GetMissionText.
    /// </summary>
    public enum MissionType
    {
        ProductionGold = 0,
        TotalItem = 1,
        SpecificItem = 2,
        TotalMonster = 3,
        SpecificMonster = 4,
        TotalCitizenLvUp = 5,
        SpecificStructure = 6,

        BestDistance = 7,
        BestTime = 8,
        RescueMutant = 9,
        TotalStructure = 10,

        AccDistance = 11,
        AccExploreTime = 12,
        ExploreGetGold = 13,
        NormalGetItem = 14,
        RareGetItem = 15,
        UniqueGetItem = 16,

        MaskGetItem = 17,
        MaskNormalGetItem = 18,
        MaskRareGetItem = 19,
        MaskUniqueGetItem = 20,

        ClothGetItem = 21,
        ClothNormalGetItem = 22,
        ClothRareGetItem = 23,
        ClothUniqueGetItem = 24,

        BotGetItem = 25,
        BotNormalGetItem = 26,
        BotRareGetItem = 27,
        BotUniqueGetItem = 28,

        AccRescueMutant = 29,

        SellItem = 30,
        SellMask = 31,
        SellCloth = 32,
        SellBot = 33,
        SellMaterial = 34,

        DecomItem = 35,
        DecomMask = 36,
        DecomCloth = 37,
        DecomBot = 38,

        CureMutant = 39,

        EquipMask = 40,
        EquipCloth = 41,
        EquipBot = 42,

        MakeItem = 43,
        MakeMask = 44,
        MakeCloth = 45,
        MakeBot = 46,
    }

    /// <summary>
    /// Each value selects one branch of CheckOpenTypeCondition, and that branch gives m_iOpenRef1
    /// and m_iOpenRef2 their own meaning.
    /// </summary>
    public enum MissionOpenType
    {
        AllowEverything = 0,
        OpenedQuestId = 1,
        RemainItemSpace = 2,
        TotalPossibleUpgradeBuild = 3,
        SpecificPossibleUpgradeBuild = 4,
        CitizenCntLess = 5,
        UnlockedWorkshop = 6,
        ProductionAmount = 7,
        OpenMissionQuestId = 8,
    }

    /// <summary>
    /// One row of the open-condition table: while its condition holds, every id in m_aMissionIds
    /// that is not already active becomes a candidate in PickRandomMission.
    /// </summary>
    public class MissionOpenCondition
    {
        public MissionManager.MissionOpenType m_eOpenType;
        public int m_iOpenRef1;
        public int m_iOpenRef2;

        public int[] m_aMissionIds;
    }

    /// <summary>
    /// Serves both as a static definition and as the live progress record of an active mission,
    /// since the same instance is shared.
    /// </summary>
    public class MissionData
    {
        public int m_iId;
        public MissionManager.MissionType m_eMissionType;
        /// <summary>
        /// Zero matches an event with any quest id; any other value matches only events passing
        /// that exact quest id.
        /// </summary>
        public int m_iQuestId;
        /// <summary>
        /// Must equal the RefId argument exactly; callers that pass no RefId match only missions
        /// whose value is 0.
        /// </summary>
        public int m_iMissionRefId;
        /// <summary>
        /// Target count: progress at or above this value puts the mission in the complete list.
        /// </summary>
        public int m_iMissionRef;
        public RewardManager.Type m_eRewardType;
        public int m_iRewardRefId;
        public int m_iRewardRef;
        public int m_iShowRank;
        public bool m_isLobbyMission;
        /// <summary>
        /// 0 reserves every progress change for upload; 1 and 2 reserve only once the target is
        /// reached; after exploration, 1 is uploaded while not checked complete, and 2 is reset to
        /// 0 if it is under target.
        /// </summary>
        public int m_iServerType;
        public bool m_isDefault;
        public int m_iProgress;
        /// <summary>
        /// False means the progress change has not been reported yet; GetCheckedMissionProgress
        /// returns the first mission with this flag false.
        /// </summary>
        public bool m_bCheckedProg;
        /// <summary>
        /// While true, Increase and Set leave progress untouched; false means the completion has
        /// not been reported by GetCheckedMissionComplete.
        /// </summary>
        public bool m_bCheckedComp;
    }

    private static MissionManager m_pInst;
    /// <summary>
    /// Seconds of frame time that must build up in Update before the reserved progress is sent.
    /// </summary>
    private const float RESERV_TIME = 1.0f;


    public List<MissionOpenCondition> m_pOpenCondiList;
    /// <summary>
    /// Definition table, searched linearly by GetMissionData; entries are the same objects later
    /// placed in the player's list.
    /// </summary>
    public List<MissionData> m_lMissionDataList;

    /// <summary>
    /// Missions whose progress changed, each added once and checked with Contains; entries leave
    /// only when a mission is swapped out by a Parse method.
    /// </summary>
    public List<MissionData> m_pMissionProgressList;
    /// <summary>
    /// Missions that reached their target, each added once; entries are removed when the mission is
    /// closed or completed through the Parse methods.
    /// </summary>
    public List<MissionData> m_pMissionCompleteList;

    /// <summary>
    /// Mission id mapped to its latest progress, waiting for upload; later events overwrite the
    /// value, so a batch sends only the last progress per id.
    /// </summary>
    private Dictionary<int, int> m_pReservMissionList;
    /// <summary>
    /// Time built up toward RESERV_TIME; it only advances while reservations exist and goes back to
    /// 0 on each flush.
    /// </summary>
    private float m_fRequestTime;

    /// <summary>
    /// Server time of the last free mission change, compared with SubUtill.GetServerTime in
    /// IsFreeChangeMission.
    /// </summary>
    public int m_iLastFreeMissionChangeTs;

    public MissionData m_pSelectMissionData;

    public MissionManager()
    {
        m_lMissionDataList = new List<MissionData>();
        m_pMissionProgressList = new List<MissionData>();
        m_pMissionCompleteList = new List<MissionData>();
        m_pOpenCondiList = new List<MissionManager.MissionOpenCondition>();
        m_pReservMissionList = new Dictionary<int, int>();
    }

    /// <summary>
    /// Creates the instance on first call; after Destroy the next call builds a fresh manager with
    /// empty tables and queues.
    /// </summary>
    public static MissionManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new MissionManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// True only when the elapsed server time is strictly greater than 86400; a difference of
    /// exactly 86400 still returns false.
    /// </summary>
    public bool IsFreeChangeMission()
    {
        if ((SubUtill.GetServerTime() - m_iLastFreeMissionChangeTs) > 86400)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first definition with a matching id, or null when none matches; the result is
    /// the shared instance, not a copy.
    /// </summary>
    public MissionManager.MissionData GetMissionData(int id)
    {
        for (int i = 0; i < m_lMissionDataList.Count; ++i)
        {
            if (m_lMissionDataList[i].m_iId == id)
            {
                return m_lMissionDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Wraps the id-to-progress dictionary under the "cntPerId" key; the mission ids are already
    /// converted to strings by the callers.
    /// </summary>
    void WebRequestMissionProgress(Dictionary<string, object> pProgData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("cntPerId", pProgData);

        WebServer.Instance.StartWebRequest("mission/progress", parameters, false, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// Called after exploration: server type 1 missions not yet checked complete are collected with
    /// their progress, and server type 2 missions under target lose their progress locally. For
    /// example, a type 2 mission with target 5 and progress 3 drops to 0.
    /// </summary>
    public void SaveMissionProgressAfterExplore()
    {
        Dictionary<string, object> chap_mission_pro = new Dictionary<string, object>();
        List<MissionData> list = PlayerManager.GetInst().m_pMissionList;
        for (int i = 0; i < list.Count; ++i)
        {
            MissionData data = list[i];
            if (data.m_iServerType == 1)
            {
                if (!data.m_bCheckedComp)
                {
                    chap_mission_pro.Add(data.m_iId.ToString(), data.m_iProgress);
                }
            }
            else if (data.m_iServerType == 2)
            {
                if (data.m_iProgress < data.m_iMissionRef)
                {
                    data.m_iProgress = 0;
                }
            }
        }

        // During the tutorial nothing is sent, but the type 2 resets above still apply; outside
        // the tutorial the request goes out even when no type 1 mission was collected.
        if (!TutorialManager.Instance.isEnable)
        {
            WebRequestMissionProgress(chap_mission_pro);
        }
    }

    /// <summary>
    /// Copies the reservations into a string-keyed dictionary for the request, then clears them so
    /// the same values are not sent twice; reservations made afterwards start a new batch.
    /// </summary>
    private void WebRequest()
    {
        Dictionary<string, object> allow_pro = new Dictionary<string, object>();
        Dictionary<int, int>.Enumerator iter = m_pReservMissionList.GetEnumerator();
        while (iter.MoveNext())
        {
            allow_pro.Add(iter.Current.Key.ToString(), iter.Current.Value);
        }

        WebRequestMissionProgress(allow_pro);
        m_pReservMissionList.Clear();
    }

    /// <summary>
    /// Frame tick that must be called for reserved progress to reach the server. With 60 frames a
    /// second, a new reservation is flushed after about 60 frames; time beyond 1.0 is dropped
    /// because the timer resets to 0.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        if (m_pReservMissionList.Count > 0)
        {
            m_fRequestTime += fDeltaTime;
            if (m_fRequestTime >= RESERV_TIME)
            {
                m_fRequestTime = 0.0f;
                WebRequest();
            }
        }
    }

    /// <summary>
    /// Adds iValue to every active mission of the given type and RefId whose quest id passes the
    /// filter. Example: target 10, progress 8, iValue 3 gives 11, so the mission enters both the
    /// progress and complete lists and, for any server type, is reserved for upload.
    /// </summary>
    public void IncreaseActiveMissionData(MissionType type, int RefId = 0, int iValue = 1, int iQuestId = 0)
    {
        List<MissionData> list = PlayerManager.GetInst().m_pMissionList;
        for (int i = 0; i < list.Count; ++i)
        {
            MissionData data = list[i];

            if (data.m_eMissionType == type && data.m_iMissionRefId == RefId)
            {
                // Same as "m_iQuestId is 0 or equals iQuestId"; a quest-specific mission ignores
                // events sent with the default quest id 0.
                if(data.m_iQuestId == 0 || (data.m_iQuestId != 0 && data.m_iQuestId == iQuestId))
                {
                    if (!data.m_bCheckedComp)
                    {
                        data.m_iProgress = data.m_iProgress + iValue;
                        // Clearing the flag makes GetCheckedMissionProgress report this mission
                        // again, even if it was reported before.
                        data.m_bCheckedProg = false;

                        if (!m_pMissionProgressList.Contains(data))
                        {
                            m_pMissionProgressList.Add(data);
                        }

                        // Server type 0 uploads every step, while types 1 and 2 stay local until
                        // the target is reached; other server types are never reserved here.
                        if (data.m_iServerType == 0 || ((data.m_iServerType == 1 || data.m_iServerType == 2) && data.m_iProgress >= data.m_iMissionRef))
                        {
                            // In the tutorial, progress changes only in memory and nothing is
                            // queued for the server.
                            if (!TutorialManager.Instance.isEnable)
                            {
                                // Keeps one entry per mission id, holding the newest progress
                                // value.
                                if (m_pReservMissionList.ContainsKey(data.m_iId))
                                {
                                    m_pReservMissionList[data.m_iId] = data.m_iProgress;
                                }
                                else
                                {
                                    m_pReservMissionList.Add(data.m_iId, data.m_iProgress);
                                }
                            }
                        }
                    }

                    // Runs outside the m_bCheckedComp guard, so a mission already over target is
                    // checked again on every matching event; Contains keeps it from being listed
                    // twice.
                    if (data.m_iProgress >= data.m_iMissionRef && !m_pMissionCompleteList.Contains(data))
                    {
                        m_pMissionCompleteList.Add(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like IncreaseActiveMissionData, but overwrites progress with value instead of adding to it.
    /// With isOnceMission, a value below target is stored as 0. For example, target 100 and value
    /// 70 leave progress 0, and a server type 0 mission reserves that 0.
    /// </summary>
    public void SetActiveMissionData(MissionType type, int value, int RefId = 0, int iQuestId = 0, bool isOnceMission = false)
    {
        List<MissionData> list = PlayerManager.GetInst().m_pMissionList;
        for (int i = 0; i < list.Count; ++i)
        {
            MissionData data = list[i];

            if (data.m_eMissionType == type && data.m_iMissionRefId == RefId)
            {
                if (data.m_iQuestId == 0 || (data.m_iQuestId != 0 && data.m_iQuestId == iQuestId))
                {
                    if (!data.m_bCheckedComp)
                    {
                        // The flag is cleared only when the value differs from the old progress,
                        // so sending the same value again does not trigger a new progress report;
                        // this check uses the value before the isOnceMission reset.
                        if(data.m_iProgress != value)
                        {
                            data.m_bCheckedProg = false;
                        }
                        data.m_iProgress = value;

                        if (!m_pMissionProgressList.Contains(data))
                        {
                            m_pMissionProgressList.Add(data);
                        }

                        if (isOnceMission && data.m_iProgress < data.m_iMissionRef)
                        {
                            data.m_iProgress = 0;
                        }

                        if (data.m_iServerType == 0 || ((data.m_iServerType == 1 || data.m_iServerType == 2) && data.m_iProgress >= data.m_iMissionRef))
                        {
                            if (!TutorialManager.Instance.isEnable)
                            {
                                if (m_pReservMissionList.ContainsKey(data.m_iId))
                                {
                                    m_pReservMissionList[data.m_iId] = data.m_iProgress;
                                }
                                else
                                {
                                    m_pReservMissionList.Add(data.m_iId, data.m_iProgress);
                                }
                            }
                        }
                    }

                    // Checked even when m_bCheckedComp is set, the same as in
                    // IncreaseActiveMissionData.
                    if (data.m_iProgress >= data.m_iMissionRef && !m_pMissionCompleteList.Contains(data))
                    {
                        m_pMissionCompleteList.Add(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the earliest queued mission whose progress has not been reported, in insertion
    /// order, or null when all have been reported or the list is empty.
    /// </summary>
    public MissionManager.MissionData GetCheckedMissionProgress()
    {
        for(int i=0; i<m_pMissionProgressList.Count; ++i)
        {
            if(!m_pMissionProgressList[i].m_bCheckedProg)
            {
                return m_pMissionProgressList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the earliest queued mission whose completion has not been reported, or null; the
    /// completion flag is not set anywhere in this class.
    /// </summary>
    public MissionManager.MissionData GetCheckedMissionComplete()
    {
        for (int i = 0; i < m_pMissionCompleteList.Count; ++i)
        {
            if (!m_pMissionCompleteList[i].m_bCheckedComp)
            {
                return m_pMissionCompleteList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Resets both flags on every queued mission without emptying the lists. Both getters then
    /// return them again, and missions marked complete can take progress once more.
    /// </summary>
    public void ClearCheckedMissions()
    {
        for(int i=0; i<m_pMissionCompleteList.Count; ++i)
        {
            m_pMissionCompleteList[i].m_bCheckedComp = false;
            m_pMissionCompleteList[i].m_bCheckedProg = false;
        }

        for (int i = 0; i < m_pMissionProgressList.Count; ++i)
        {
            m_pMissionProgressList[i].m_bCheckedComp = false;
            m_pMissionProgressList[i].m_bCheckedProg = false;
        }
    }

    /// <summary>
    /// Rebuilds the player's active list from the server array, keeping its order. Each entry's
    /// "missionId" selects the shared definition, and "cnt" becomes its progress. Both values are
    /// read as text and parsed as int.
    /// </summary>
    public void ParseMissionData(JsonArrayCollection datas)
    {
        PlayerManager.GetInst().m_pMissionList.Clear();

        for (int i = 0; i < datas.Count; ++i)
        {
            JsonObjectCollection missdata = (JsonObjectCollection)datas[i];
            int id = int.Parse(missdata["missionId"].GetValue().ToString());
            int amount = int.Parse(missdata["cnt"].GetValue().ToString());

            MissionManager.MissionData data = GetMissionData(id);
            data.m_iProgress = amount;
            PlayerManager.GetInst().m_pMissionList.Add(data);
        }
    }

    /// <summary>
    /// Replaces the mission with id "closeId" by the definition for "openId" in the same slot. The
    /// closed mission's flags and progress are reset and it is removed from both queues, so stale
    /// reports do not appear; because the instance is shared, its definition entry is reset as
    /// well.
    /// </summary>
    public void ParseMissionChangeData(Dictionary<string, object> request)
    {
        int pos = 0;
        for(int i=0; i<PlayerManager.GetInst().m_pMissionList.Count; ++i)
        {
            if(PlayerManager.GetInst().m_pMissionList[i].m_iId == int.Parse(request["closeId"].ToString()))
            {
                m_pMissionCompleteList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                m_pMissionProgressList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                PlayerManager.GetInst().m_pMissionList[i].m_bCheckedComp = false;
                PlayerManager.GetInst().m_pMissionList[i].m_bCheckedProg = false;
                PlayerManager.GetInst().m_pMissionList[i].m_iProgress = 0;

                pos = i;

                break;
            }
        }

        PlayerManager.GetInst().m_pMissionList.RemoveAt(pos);
        PlayerManager.GetInst().m_pMissionList.Insert(pos, GetMissionData(int.Parse(request["openId"].ToString())));
    }

    /// <summary>
    /// Same slot swap as ParseMissionChangeData, but the ids come from the integer lists
    /// "completeIds" and "openIds", and only the first element of each is used.
    /// </summary>
    public void ParseMissionUpdateData(Dictionary<string, object> request)
    {
        int pos = 0;
        List<int> completeIds = (List<int>)request["completeIds"];
        List<int> openIds = (List<int>)request["openIds"];

        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_pMissionList[i].m_iId == completeIds[0])
            {
                m_pMissionCompleteList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                m_pMissionProgressList.Remove(PlayerManager.GetInst().m_pMissionList[i]);
                PlayerManager.GetInst().m_pMissionList[i].m_bCheckedComp = false;
                PlayerManager.GetInst().m_pMissionList[i].m_bCheckedProg = false;
                PlayerManager.GetInst().m_pMissionList[i].m_iProgress = 0;

                pos = i;

                break;
            }
        }

        PlayerManager.GetInst().m_pMissionList.RemoveAt(pos);
        PlayerManager.GetInst().m_pMissionList.Insert(pos, GetMissionData(openIds[0]));
    }

    /// <summary>
    /// Delegates to PickRandomMission.
    /// </summary>
    public MissionManager.MissionData PickNextMission(int iCloseId)
    {
        return PickRandomMission();
    }

    /// <summary>
    /// Builds candidates from every passing open condition, leaving out missions that are already
    /// active, and picks one with Unity's Random.Range, whose int form excludes the upper bound. An
    /// id listed under several passing conditions is added once per condition. For example, id 7 in
    /// two conditions and id 9 in one gives id 7 a 2/3 chance.
    /// </summary>
    private MissionManager.MissionData PickRandomMission()
    {
        List<MissionManager.MissionData> pPickList = new List<MissionManager.MissionData>();

        for(int i=0; i<m_pOpenCondiList.Count; ++i)
        {
            MissionManager.MissionOpenCondition cond = m_pOpenCondiList[i];
            if(CheckOpenTypeCondition(cond.m_eOpenType, cond.m_iOpenRef1, cond.m_iOpenRef2))
            {
                for(int j=0; j<cond.m_aMissionIds.Length; ++j)
                {
                    // Compares by reference, which works because GetMissionData returns the same
                    // instances stored in the player's list.
                    if(!PlayerManager.GetInst().m_pMissionList.Contains(GetMissionData(cond.m_aMissionIds[j])))
                    {
                        pPickList.Add(GetMissionData(cond.m_aMissionIds[j]));
                    }
                }
            }
        }

        return pPickList[Random.Range(0, pPickList.Count)];
    }

    /// <summary>
    /// Evaluates one open condition against the current map, inventory, room and citizen state;
    /// each type reads iRef1 and iRef2 in its own way, and any branch that does not return true
    /// falls through to false.
    /// </summary>
    public bool CheckOpenTypeCondition(MissionManager.MissionOpenType eType, int iRef1, int iRef2)
    {
        if(eType == MissionOpenType.AllowEverything)
        {
            return true;
        }
        else if(eType == MissionOpenType.OpenedQuestId)
        {
            // Both maps must exist; the condition holds while map iRef1 is unlocked and map iRef2
            // is still locked.
            if(MapManager.GetInst().GetMapData(iRef1) == null || MapManager.GetInst().GetMapData(iRef2) == null)
            {
                return false;
            }

            if(!MapManager.GetInst().GetMapData(iRef1).m_isLock && MapManager.GetInst().GetMapData(iRef2).m_isLock)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.RemainItemSpace)
        {
            // Free slots are the capacity for the current inventory level minus the items held.
            // For example, capacity 50 and 47 items give 3 free slots, which is true for iRef1 5.
            int cnt = InventoryManager.GetInst().GetInventoryData(InventoryManager.GetInst().m_iNowInventoryLevel).m_iCount - InventoryManager.GetInst().GetNowItemCount();
            if(cnt < iRef1)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.TotalPossibleUpgradeBuild)
        {
            // Adds up the remaining upgrade levels over unlocked floors. For example, floors at
            // level 3 of 5 and level 4 of 4 give 2 + 0 = 2, compared with iRef1.
            int possibles = 0;
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
            {
                RoomManager.RoomFloorData data = RoomManager.GetInst().m_lRoomFloorData[i];
                if (data.m_isLock)
                {
                    continue;
                }

                possibles += RoomManager.GetInst().GetRoomMaxLevel(data.m_iShelterRoomId) - data.m_iLevel;
            }

            if(possibles >= iRef1)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.SpecificPossibleUpgradeBuild)
        {
            // Counts only unlocked floors whose room id equals iRef1 and compares their remaining
            // levels with iRef2.
            int possibles = 0;
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
            {
                RoomManager.RoomFloorData data = RoomManager.GetInst().m_lRoomFloorData[i];
                if (data.m_isLock || data.m_iShelterRoomId != iRef1)
                {
                    continue;
                }

                possibles += RoomManager.GetInst().GetRoomMaxLevel(data.m_iShelterRoomId) - data.m_iLevel;
            }

            if (possibles >= iRef2)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.CitizenCntLess)
        {
            // Strictly less: a citizen count equal to iRef1 does not pass.
            int cnt = PlayerManager.GetInst().GetCitizenCount();
            if(cnt < iRef1)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.UnlockedWorkshop)
        {
            // True at the first unlocked floor whose room data has type 5; false if there is none.
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
            {
                RoomManager.RoomFloorData data = RoomManager.GetInst().m_lRoomFloorData[i];
                if (data.m_isLock)
                {
                    continue;
                }

                RoomManager.RoomsData room = RoomManager.GetInst().GetRoomData(data.m_iShelterRoomId);
                if(room.m_iType == 5)
                {
                    return true;
                }
            }
        }
        else if(eType == MissionOpenType.ProductionAmount)
        {
            // Both bounds are inclusive: with iRef1 100 and iRef2 200, totals of 100 and 200 both
            // pass.
            int totalProgAmount = RoomManager.GetInst().GetTotalProductionAmount();
            if(totalProgAmount >= iRef1 && totalProgAmount <= iRef2)
            {
                return true;
            }
        }
        else if(eType == MissionOpenType.OpenMissionQuestId)
        {
            // Mathf.Max(1, ...) clamps the map ids, so for iRef1 of 1 the "previous" map is map 1
            // itself.
            if(MapManager.GetInst().GetMapData(iRef1) == null || MapManager.GetInst().GetMapData(iRef2) == null)
            {
                return false;
            }

            // Case where map iRef1 and its predecessor are unlocked and iRef1 is active: map iRef2
            // must still be locked, and none of its type 3 unlock conditions may already be
            // satisfied.
            if((!MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1-1)).m_isLock) && (!MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1)).m_isLock) && MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1)).m_isActive)
            {
                MapManager.MapData mapData = MapManager.GetInst().GetMapData(iRef2);

                if (!mapData.m_isLock)
                {
                    return false;
                }

                for (int j=0; j < mapData.m_aUnlockCondition.Length; j++)
                {
                    MapManager.UnlockConditionData unlockConditionData = MapManager.GetInst().GetUnlockConditionData(mapData.m_aUnlockCondition[j]);

                    if (unlockConditionData.m_iType == 3)
                    {
                        if(MapManager.GetInst().ConditionCheck(mapData.m_aUnlockCondition[j]) == true)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            else if((!MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1-1)).m_isLock) && MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1)).m_isLock && MapManager.GetInst().GetMapData(Mathf.Max(1, iRef1)).m_isActive)
            {
                MapManager.MapData mapData = MapManager.GetInst().GetMapData(iRef1);

                for (int j = 0; j < mapData.m_aUnlockCondition.Length; j++)
                {
                    MapManager.UnlockConditionData unlockConditionData = MapManager.GetInst().GetUnlockConditionData(mapData.m_aUnlockCondition[j]);

                    if (unlockConditionData.m_iType == 3)
                    {
                        if(MapManager.GetInst().ConditionCheck(mapData.m_aUnlockCondition[j]) == false)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        return false;
    }

    public void AddMisisonOpenCondition(MissionOpenCondition pCondi)
    {
        m_pOpenCondiList.Add(pCondi);
    }

    public void ClearMissionOpenCondi()
    {
        m_pOpenCondiList.Clear();
    }

    /// <summary>
    /// Definitions must be added before ParseMissionData or any swap runs, because those look
    /// missions up by id through GetMissionData.
    /// </summary>
    public void AddMission(MissionData pMission)
    {
        m_lMissionDataList.Add(pMission);
    }

    public void ClearMission()
    {
        m_lMissionDataList.Clear();
    }

    /// <summary>
    /// Progress label. Distance uses "m" and production uses "N", for example BestDistance 120 of
    /// 500 gives "120m / 500m". The two time types show only the formatted progress, with no
    /// target, and any other type gives plain "3 / 10".
    /// </summary>
    public string GetMissionProgressText(MissionManager.MissionData pData)
    {
        string mission_text = string.Empty;

        switch(pData.m_eMissionType)
        {
        case MissionType.BestDistance: mission_text = pData.m_iProgress + "m / " + pData.m_iMissionRef + "m"; break;
        case MissionType.ProductionGold: mission_text = pData.m_iProgress + "N / " + pData.m_iMissionRef + "N"; break;
        case MissionType.BestTime:{mission_text = SubUtill.GetStringTimeBySecond(pData.m_iProgress);}break;
        case MissionType.AccExploreTime:{mission_text = SubUtill.GetStringTimeBySecond(pData.m_iProgress);}break;
        default: mission_text = pData.m_iProgress + " / " + pData.m_iMissionRef; break;
        }

        return mission_text;
    }

    /// <summary>
    /// Localized description built around the target m_iMissionRef; time types pass the target
    /// through GetStringTimeBySecond. SpecificItem, SpecificMonster, SpecificStructure and
    /// TotalStructure return an empty string.
    /// </summary>
    public string GetMissionText(MissionManager.MissionData pData)
    {
        string mission_text = string.Empty;

        switch (pData.m_eMissionType)
        {
            case MissionType.ProductionGold: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_0", pData.m_iMissionRef.ToString()); break;
            case MissionType.TotalItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_1", pData.m_iMissionRef.ToString()); break;
            case MissionType.SpecificItem: break;
            case MissionType.TotalMonster: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_3", pData.m_iMissionRef.ToString()); break;
            case MissionType.SpecificMonster: break;
            case MissionType.TotalCitizenLvUp: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_5", pData.m_iMissionRef.ToString()); break;
            case MissionType.SpecificStructure: break;
            case MissionType.TotalStructure: break;
            case MissionType.BestDistance: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_7", pData.m_iMissionRef.ToString()); break;
            case MissionType.BestTime: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_8", SubUtill.GetStringTimeBySecond(pData.m_iMissionRef)); break;
            case MissionType.AccRescueMutant: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_29", pData.m_iMissionRef.ToString()); break;
            case MissionType.RescueMutant: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_9", pData.m_iMissionRef.ToString()); break;
            case MissionType.AccDistance: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_11", pData.m_iMissionRef.ToString()); break;
            case MissionType.AccExploreTime: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_12", SubUtill.GetStringTimeBySecond(pData.m_iMissionRef)); break;
            // The compound cases join several text lookups with spaces; using += on the empty
            // start value gives the same result as a plain assignment.
            case MissionType.ExploreGetGold: mission_text += LanguageManager.GetInst().GetText("NORMAL_GOODS") + " " + LanguageManager.GetInst().GetText("NORMAL_GOODS_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.NormalGetItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_14", pData.m_iMissionRef.ToString()); break;
            case MissionType.RareGetItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_15", pData.m_iMissionRef.ToString()); break;
            case MissionType.UniqueGetItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_16", pData.m_iMissionRef.ToString()); break;
            case MissionType.MaskGetItem: mission_text += LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.MaskNormalGetItem: mission_text += LanguageManager.GetInst().GetText("NORMAL") + " " + LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.MaskRareGetItem: mission_text += LanguageManager.GetInst().GetText("RARE") + " " + LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.MaskUniqueGetItem: mission_text += LanguageManager.GetInst().GetText("UNIQ") + " " + LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.ClothGetItem: mission_text += LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.ClothNormalGetItem: mission_text += LanguageManager.GetInst().GetText("NORMAL") + " " + LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.ClothRareGetItem: mission_text += LanguageManager.GetInst().GetText("RARE") + " " + LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.ClothUniqueGetItem: mission_text += LanguageManager.GetInst().GetText("UNIQ") + " " + LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.BotGetItem: mission_text += LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.BotNormalGetItem: mission_text += LanguageManager.GetInst().GetText("NORMAL") + " " + LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.BotRareGetItem: mission_text += LanguageManager.GetInst().GetText("RARE") + " " + LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.BotUniqueGetItem: mission_text += LanguageManager.GetInst().GetText("UNIQ") + " " + LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("COLLECT_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.SellItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_30", pData.m_iMissionRef.ToString()); break;
            case MissionType.SellMask: mission_text += LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("SELL_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.SellCloth: mission_text += LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("SELL_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.SellBot: mission_text += LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("SELL_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.SellMaterial: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_34", pData.m_iMissionRef.ToString()); break;
            case MissionType.DecomItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_35", pData.m_iMissionRef.ToString()); break;
            case MissionType.DecomMask: mission_text += LanguageManager.GetInst().GetText("MASK") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("DECOMPOSE_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.DecomCloth: mission_text += LanguageManager.GetInst().GetText("SUIT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("DECOMPOSE_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.DecomBot: mission_text += LanguageManager.GetInst().GetText("BOT") + " " + LanguageManager.GetInst().GetText("ITEM") + " " + LanguageManager.GetInst().GetText("DECOMPOSE_NUM", pData.m_iMissionRef.ToString()); break;
            case MissionType.CureMutant: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_39", pData.m_iMissionRef.ToString()); break;
            case MissionType.EquipMask: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_40", pData.m_iMissionRef.ToString()); break;
            case MissionType.EquipCloth: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_41", pData.m_iMissionRef.ToString()); break;
            case MissionType.EquipBot: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_42", pData.m_iMissionRef.ToString()); break;
            case MissionType.MakeItem: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_43", pData.m_iMissionRef.ToString()); break;
            case MissionType.MakeMask: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_44", pData.m_iMissionRef.ToString()); break;
            case MissionType.MakeCloth: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_45", pData.m_iMissionRef.ToString()); break;
            case MissionType.MakeBot: mission_text = LanguageManager.GetInst().GetText("MISSION_TYPE_46", pData.m_iMissionRef.ToString()); break;
        }

        return mission_text;
    }
}
