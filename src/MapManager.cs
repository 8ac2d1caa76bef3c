/*
 * Keeps the map, theme, unlock-condition and in-game ad box tables as lists in a singleton that is
 * created on first use, and writes server responses onto those table entries in place. Lookups
 * scan a list for a matching m_iId and return the first match or null. Parse methods look up
 * entries that must already exist and overwrite their progress fields. ParseMapData then
 * recomputes each theme's m_isClear through ThemaClearCheck. Auto-explore state lives on ThemaData
 * and is linked by character id to PlayerManager's character list, and the start, update, give-up
 * and end handlers change both sides together.
 */
using System.Collections.Generic;
using System.Net.Json;

public class MapManager {

    /// <summary>
    /// One map's table row plus player progress. ParseMapData and ParseUnlockMapData overwrite
    /// m_isLock, m_isClear, m_iNowChallengeRecord and m_iNowStar, and the other fields are left as
    /// loaded.
    /// </summary>
    public class MapData {
        public int m_iId;
        /// <summary>
        /// Links maps into the chain that GetNextMapData walks. A value of 0 ends the chain.
        /// </summary>
        public int m_iNextId;
        public string m_strName;
        public int m_iThemaId;
        public bool m_isActive;
        public int[] m_aChallengeRecordData;
        public int m_iNowChallengeRecord;
        public int m_iNowStar;
        public int[] m_aChallengeJob;
        public int[] m_aChallengeLockPrepareBuff;
        public int m_iChallengeMask;
        public int m_iChallengeSuit;
        public int m_iChallengeBot;
        /// <summary>
        /// ParseMapData and ParseUnlockMapData set this to false and nothing here sets it back to
        /// true. GetNextMapData stops before a locked map, and IsChallengeConditionCheck fails when
        /// the next map is locked.
        /// </summary>
        public bool m_isLock;
        public bool m_isClear;
        /// <summary>
        /// Ids into m_lUnlockConditionDataList. IsUnlockConditionCheck passes only if every id
        /// passes, so an empty array always passes.
        /// </summary>
        public int[] m_aUnlockCondition;
        public int m_iUnlockGold;
        public bool m_isDefault;
        public int m_iLevel;
        public int[] m_aStageData;
        public int m_iAdBoxRate;
        public int[,] m_aAdBoxSetRate;
        /// <summary>
        /// A nonzero value makes the map count toward its theme in ThemaClearCheck, and makes
        /// IsChallengeConditionCheck depend on m_isClear instead of on the next map.
        /// </summary>
        public int m_iBossRate;
        public int m_iBossId;
        public int m_iBossClearGachaId;
        public int[,] m_aFirstClearItemCntRate;
        public int[,] m_aFirstClearItemSetRate;
        public int[,] m_aSecondClearItemCntRate;
        public int[,] m_aSecondClearItemSetRate;
    }

    /// <summary>
    /// One theme's table row. The six auto-explore fields from m_iAECharacterSrl through
    /// m_iAETotalExploreTs are written together by every auto-explore parse method, and the give-up
    /// and end handlers reset them to 0.
    /// </summary>
    public class ThemaData {
        public int m_iId;
        public string m_strName;
        public int[] m_aItemBoxIds;
        public int[] m_aBuffBoxIds;
        public bool m_isClear;
        public int[] m_aAEJobIds;
        public int m_iAEDamageValue;
        public int m_iAEEventDelayTs;
        public int m_iAEFuel;
        public int m_iAEGold;
        /// <summary>
        /// The character id compared against PlayerManager's m_lCharacterList entries and searched
        /// by IsAutoExploreCharacter and the give-up and end handlers.
        /// </summary>
        public int m_iAECharacterSrl;
        public int m_iAECharacterState;
        public int m_iAEStartTs;
        public int m_iAERefreshTs;
        public int m_iAERetrunCompleteTs;
        public int m_iAETotalExploreTs;
        public int m_iAERevivalRuby;
        /// <summary>
        /// Must be non-null before either ParseChallengeReward overload touches this theme, because
        /// both overloads iterate it directly.
        /// </summary>
        public List<ChallengeRewardData> m_lChallengeRewardData;

    }

    /// <summary>
    /// A theme's challenge reward entry. m_isGet is set to true when the server lists this m_iId,
    /// and nothing in this class sets it back to false.
    /// </summary>
    public class ChallengeRewardData {
        public int  m_iId;
        public int  m_iStar;
        public int  m_iRewardType;
        public int  m_iRewardRefId;
        public int  m_iRewardRef;
        public bool m_isGet;
    }

    /// <summary>
    /// m_iType selects which counter ConditionCheck reads (1, 2 or 3), and m_iRef is the minimum
    /// that counter must reach. m_iRefId is used only for type 1, where it is the argument passed
    /// to GetFloorUnlockCount.
    /// </summary>
    public class UnlockConditionData {
        public int m_iId;
        public int m_iType;
        public int m_iRefId;
        public int m_iRef;
    }

    public class InGameAdBoxData {
        public int m_iId;
        public string m_strResName;
        public int[,] m_aAddBuffPackSetRate;
    }

    public class AutoExploreInfo {
        public int m_iCharacterSrl;
        public int m_iThemaId;
    }

    //--------------------------------------

    public int m_iLastOpenMapId;

    /// <summary>
    /// Each table is searched linearly by m_iId. If two entries share an id, every lookup and parse
    /// method here acts on the first one.
    /// </summary>
    public List<MapData> m_lMapDataList;
    public List<ThemaData> m_lThemaDataList;
    public List<UnlockConditionData> m_lUnlockConditionDataList;
    public List<InGameAdBoxData> m_lInGameAdBoxDataList;

    /// <summary>
    /// Holds a reference to a list entry rather than a copy, so changes made through
    /// GetNowSelectMap also change the table. It is null after a lookup miss.
    /// </summary>
    private MapData m_pNowSelectMap;
    private ThemaData m_pNowSelectThema;

    private static MapManager m_pInst;

    public MapManager() {
        m_lMapDataList = new List<MapData>();
        m_lThemaDataList = new List<ThemaData>();
        m_lUnlockConditionDataList = new List<UnlockConditionData>();
        m_lInGameAdBoxDataList = new List<InGameAdBoxData>();
    }

    /// <summary>
    /// Creates the instance on the first call. After Destroy, the next call builds a new instance
    /// with empty lists, so the tables must be filled again.
    /// </summary>
    public static MapManager GetInst() {
        if (m_pInst == null) {
            m_pInst = new MapManager();
        }
        return m_pInst;
    }

    /// <summary>
    /// Only clears the static reference. Code that still holds the old instance keeps reading and
    /// writing its lists.
    /// </summary>
    public void Destroy() {
        m_pInst = null;
    }

    public InGameAdBoxData GetInGameAdBoxData(int id) {
        for (int i = 0; i < m_lInGameAdBoxDataList.Count; ++i) {
            if (m_lInGameAdBoxDataList[i].m_iId == id) {
                return m_lInGameAdBoxDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an unknown id. ParseMapData, ParseUnlockMapData and GetNextMapData use the
    /// result without a null check, so the ids they pass must exist in the table.
    /// </summary>
    public MapData GetMapData(int id) {
        for (int i = 0; i < m_lMapDataList.Count; ++i) {
            if (m_lMapDataList[i].m_iId == id) {
                return m_lMapDataList[i];
            }
        }
        return null;
    }

    public ThemaData GetMapThemaData(int id) {
        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iId == id) {
                return m_lThemaDataList[i];
            }
        }
        return null;
    }

    public UnlockConditionData GetUnlockConditionData(int id) {
        for (int i = 0; i < m_lUnlockConditionDataList.Count; ++i) {
            if (m_lUnlockConditionDataList[i].m_iId == id) {
                return m_lUnlockConditionDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Evaluates every condition without stopping early and compares the pass count to the array
    /// length. Example: ids [a, b, c] with b failing give count 2, and 2 != 3 returns false. An
    /// empty array gives 0 == 0, which returns true.
    /// </summary>
    public bool IsUnlockConditionCheck(MapData mapData) {
        int count = 0;

        for (int i = 0; i < mapData.m_aUnlockCondition.Length; ++i) {
            if (ConditionCheck(mapData.m_aUnlockCondition[i])) {
                ++count;
            }
        }

        if (count == mapData.m_aUnlockCondition.Length) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The id must exist in the condition table, because the result of the lookup is used directly.
    /// All three comparisons use &gt;=, so reaching the value exactly passes; for example, type 2
    /// with m_iRef 3 passes at m_iShelterUpgradeCnt 3. Any type other than 1, 2 or 3 returns false.
    /// </summary>
    public bool ConditionCheck(int id) {
        UnlockConditionData unlockCondition;
        unlockCondition = GetUnlockConditionData(id);

        if (unlockCondition.m_iType == 1) {
            //던전 데이터 체크
            if (RoomManager.GetInst().GetFloorUnlockCount(unlockCondition.m_iRefId) >= unlockCondition.m_iRef) {
                return true;
            }
        }else if (unlockCondition.m_iType == 2) {
            //시설 업그레이드 체크
            if (PlayerManager.GetInst().m_iShelterUpgradeCnt >= unlockCondition.m_iRef) {
                return true;
            }
        }else if (unlockCondition.m_iType == 3) {
            //미션 체크
            if (PlayerManager.GetInst().m_iMissionClearCnt >= unlockCondition.m_iRef) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks the chain starting from map 1 and returns the furthest map reachable before the
    /// first locked one. Map 1 must exist in the table.
    /// </summary>
    public MapData GetLastOpenMapData() {
        return GetNextMapData(GetMapData(1));
    }

    /// <summary>
    /// Recurses along m_iNextId and returns the current map when the chain ends (next id 0) or when
    /// the next map is locked. Example: with chain 1→2→3 and map 3 locked, the result is map 2. The
    /// starting map's own lock state is not checked, so map 1 is returned even when it is locked.
    /// Recursion depth grows with the length of the chain.
    /// </summary>
    private MapData GetNextMapData(MapData mapData) {
        if (mapData.m_iNextId == 0) {
            return mapData;
        }

        MapData nextMapData = GetMapData(mapData.m_iNextId);

        if (nextMapData.m_isLock == true) {
            return mapData;
        }else {
            return GetNextMapData(nextMapData);
        }
    }

    /// <summary>
    /// For each theme, counts the maps with nonzero m_iBossRate in that theme and how many of them
    /// are cleared. Example: 3 boss maps with 2 cleared leave m_isClear unchanged. A theme with no
    /// boss maps gives 0 == 0 and is marked clear.
    /// </summary>
    public void ThemaClearCheck() {
        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            int   themaMap = 0;
            int   themaClearMap = 0;

            for (int j = 0; j < m_lMapDataList.Count; ++j) {
                if (m_lThemaDataList[i].m_iId == m_lMapDataList[j].m_iThemaId && m_lMapDataList[j].m_iBossRate != 0) {
                    ++themaMap;
                    if (m_lMapDataList[j].m_isClear == true) {
                        ++themaClearMap;
                    }
                }
            }

            // This only ever sets the flag to true. A theme already marked clear stays clear even
            // if its counts stop matching.
            if (themaMap == themaClearMap) {
                m_lThemaDataList[i].m_isClear = true;
            }
        }
    }

    /// <summary>
    /// Maps missing from the array keep their current lock and progress values. ThemaClearCheck
    /// runs once after the loop, because it reads the m_isClear flag of every map.
    /// </summary>
    public void ParseMapData(JsonArrayCollection datas) {
        for (int i = 0; i < datas.Count; ++i) {
            JsonObjectCollection data = (JsonObjectCollection)datas[i];

            int         mapId = int.Parse(data["mapId"].GetValue().ToString());
            MapData     mapData = GetMapData(mapId);

            // A map that appears in the server's progress list is treated as unlocked.
            mapData.m_isLock = false;
            mapData.m_isClear = bool.Parse(data["isClear"].GetValue().ToString());
            mapData.m_iNowChallengeRecord = int.Parse(data["challengeTime"].GetValue().ToString());
            mapData.m_iNowStar = int.Parse(data["star"].GetValue().ToString());
        }

        ThemaClearCheck();
    }

    /// <summary>
    /// Request values are converted with ToString before parsing. After unlocking the map, the
    /// method scans all maps and reports 100 progress on "Achievement_8" only when none is still
    /// locked. Because of this, every call that finds no locked map reports it again.
    /// </summary>
    public void ParseUnlockMapData(Dictionary<string, object> request) {
        int         mapId = int.Parse(request["mapId"].ToString());
        MapData     mapData = GetMapData(mapId);

        mapData.m_isLock = false;

        bool        isAchievementFive = true;
        for (int i = 0; i < m_lMapDataList.Count; ++i) {
            if (m_lMapDataList[i].m_isLock == true) {
                isAchievementFive = false;
                break;
            }
        }

        if (isAchievementFive == true) {
            SocialManager.GetInst().ReportProgress("Achievement_8", 100.0f, null);
        }
    }

    /// <summary>
    /// Overwrites the six auto-explore fields of each listed theme, and themes not listed keep
    /// their old values. Every listed themaId must exist in the theme table.
    /// </summary>
    public void ParseAutoExploresData(JsonArrayCollection data) {
        for (int i = 0; i < data.Count; ++i) {
            JsonObjectCollection    item = (JsonObjectCollection)data[i];
            int                     themaId = int.Parse(item["themaId"].GetValue().ToString());
            ThemaData               themaData = GetMapThemaData(themaId);

            themaData.m_iAECharacterSrl = int.Parse(item["characterSrl"].GetValue().ToString());
            themaData.m_iAECharacterState = int.Parse(item["characterState"].GetValue().ToString());
            themaData.m_iAEStartTs = int.Parse(item["autoExploreStartTs"].GetValue().ToString());
            themaData.m_iAERefreshTs = int.Parse(item["autoExploreRefreshTs"].GetValue().ToString());
            themaData.m_iAERetrunCompleteTs = int.Parse(item["autoExploreReturnCompleteTs"].GetValue().ToString());
            themaData.m_iAETotalExploreTs = int.Parse(item["autoExploreTotalTs"].GetValue().ToString());
        }
    }

    /// <summary>
    /// Updates a single theme's auto-explore fields. If no theme has the given id, the loop finds
    /// nothing and nothing changes.
    /// </summary>
    public void ParseAutoExploreUpdateData(JsonObjectCollection data) {
        JsonObjectCollection    autoExplore = (JsonObjectCollection)data["autoExplore"];
        int                     themaId = int.Parse(autoExplore["themaId"].ToString());

        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iId == themaId) {
                m_lThemaDataList[i].m_iAECharacterSrl = int.Parse(autoExplore["characterSrl"].GetValue().ToString());
                m_lThemaDataList[i].m_iAECharacterState = int.Parse(autoExplore["characterState"].GetValue().ToString());
                m_lThemaDataList[i].m_iAEStartTs = int.Parse(autoExplore["autoExploreStartTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAERefreshTs = int.Parse(autoExplore["autoExploreRefreshTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAERetrunCompleteTs = int.Parse(autoExplore["autoExploreReturnCompleteTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAETotalExploreTs = int.Parse(autoExplore["autoExploreTotalTs"].GetValue().ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Unlike the end handler, give-up also sets the character's HP to 1 and clears its held items.
    /// It then zeroes the first theme linked to this character. An id that matches nothing leaves
    /// that side unchanged.
    /// </summary>
    public void ParseAutoExploreGiveupData(Dictionary<string, object> request) {
        int         characterSrl = int.Parse(request["characterSrl"].ToString());

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i) {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == characterSrl) {
                PlayerManager.GetInst().m_lCharacterList[i].m_iHp = 1;
                PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType = 2;
                PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Clear();
                break;
            }
        }

        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iAECharacterSrl == characterSrl) {
                m_lThemaDataList[i].m_iAECharacterSrl = 0;
                m_lThemaDataList[i].m_iAECharacterState = 0;
                m_lThemaDataList[i].m_iAEStartTs = 0;
                m_lThemaDataList[i].m_iAERefreshTs = 0;
                m_lThemaDataList[i].m_iAERetrunCompleteTs = 0;
                m_lThemaDataList[i].m_iAETotalExploreTs = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Marks the character with m_iExploreWaitType 2 but keeps its HP and items, then zeroes the
    /// auto-explore fields of the first theme linked to it.
    /// </summary>
    public void ParseAutoExploreEndData(Dictionary<string, object> request) {
        int characterSrl = int.Parse(request["characterSrl"].ToString());

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i) {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == characterSrl) {
                PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType = 2;
                break;
            }
        }

        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iAECharacterSrl == characterSrl) {
                m_lThemaDataList[i].m_iAECharacterSrl = 0;
                m_lThemaDataList[i].m_iAECharacterState = 0;
                m_lThemaDataList[i].m_iAEStartTs = 0;
                m_lThemaDataList[i].m_iAERefreshTs = 0;
                m_lThemaDataList[i].m_iAERetrunCompleteTs = 0;
                m_lThemaDataList[i].m_iAETotalExploreTs = 0;
                break;
            }
        }
    }

    /// <summary>
    /// For each entry, updates the theme first and then, if a "character" object is present,
    /// applies it to the character whose id equals that entry's characterSrl. Each of hp, rp, exp
    /// and items is optional and applied on its own.
    /// </summary>
    public void ParseAutoExploresUpdateData(JsonObjectCollection data) {
        JsonArrayCollection     updateData = (JsonArrayCollection)data["autoExplores"];

        for (int i = 0; i < updateData.Count; ++i) {
            JsonObjectCollection    item = (JsonObjectCollection)updateData[i];
            JsonObjectCollection    autoExplore = (JsonObjectCollection)item["autoExplore"];
            int                     themaId = int.Parse(autoExplore["themaId"].ToString());

            for (int j = 0; j < m_lThemaDataList.Count; ++j) {
                if (m_lThemaDataList[j].m_iId == themaId) {
                    m_lThemaDataList[j].m_iAECharacterSrl = int.Parse(autoExplore["characterSrl"].GetValue().ToString());
                    m_lThemaDataList[j].m_iAECharacterState = int.Parse(autoExplore["characterState"].GetValue().ToString());
                    m_lThemaDataList[j].m_iAEStartTs = int.Parse(autoExplore["autoExploreStartTs"].GetValue().ToString());
                    m_lThemaDataList[j].m_iAERefreshTs = int.Parse(autoExplore["autoExploreRefreshTs"].GetValue().ToString());
                    m_lThemaDataList[j].m_iAERetrunCompleteTs = int.Parse(autoExplore["autoExploreReturnCompleteTs"].GetValue().ToString());
                    m_lThemaDataList[j].m_iAETotalExploreTs = int.Parse(autoExplore["autoExploreTotalTs"].GetValue().ToString());
                    break;
                }
            }

            int     characterSrl = int.Parse(autoExplore["characterSrl"].GetValue().ToString());

            if (item["character"] != null) {

                JsonObjectCollection    jsonCharacter = (JsonObjectCollection)item["character"];

                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList.Count; ++j) {
                    if (PlayerManager.GetInst().m_lCharacterList[j].m_iId == characterSrl) {
                        // Setting HP from the server also zeroes m_iPlusHp.
                        if (jsonCharacter["hp"] != null) {
                            PlayerManager.GetInst().m_lCharacterList[j].m_iHp = int.Parse(jsonCharacter["hp"].GetValue().ToString());
                            PlayerManager.GetInst().m_lCharacterList[j].m_iPlusHp = 0;
                        }
                        if (jsonCharacter["rp"] != null) {
                            PlayerManager.GetInst().m_lCharacterList[j].m_iRp = int.Parse(jsonCharacter["rp"].GetValue().ToString());
                        }
                        if (jsonCharacter["exp"] != null) {
                            // The level is computed from experience before and after SetExp, and
                            // analytics fire only when it rises. Example: a rise from level 4 to 6
                            // sends one "AutoExplore" event with 6.
                            int     beforeLv = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].GetExp());

                            PlayerManager.GetInst().m_lCharacterList[j].SetExp(int.Parse(jsonCharacter["exp"].GetValue().ToString()));
                            PlayerManager.GetInst().m_lCharacterList[j].m_iPlusExp = 0;

                            int     afterLv = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].GetExp());

                            if (beforeLv < afterLv) {
                                AnalyticsManager.GetInst().RetentionCitizenLevelUp("AutoExplore", afterLv);
                            }
                        }
                        // Each id and count pair is passed to AddHaveItem. The character's
                        // existing item list is not cleared first.
                        if (jsonCharacter["items"] != null) {
                            JsonArrayCollection     items = (JsonArrayCollection)jsonCharacter["items"];

                            for (int k = 0; k < items.Count; ++k) {
                                JsonObjectCollection    item2 = (JsonObjectCollection)items[k];
                                int                     itemId = int.Parse(item2["id"].GetValue().ToString());
                                int                     itemCnt = int.Parse(item2["cnt"].GetValue().ToString());

                                PlayerManager.GetInst().m_lCharacterList[j].AddHaveItem(itemId, itemCnt);
                            }
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the character fields, removes the character from its room and zeroes
    /// m_iSlotStartTime, then writes the theme's auto-explore fields. Room removal and the slot
    /// reset happen only when "character" is present and its id matches.
    /// </summary>
    public void ParseAutoExploreStartData(JsonObjectCollection data, Dictionary<string, object> request) {
        int     characterSrl = int.Parse(request["characterSrl"].ToString());

        if (data["character"] != null) {
            JsonObjectCollection    character = (JsonObjectCollection)data["character"];

            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i) {
                if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == characterSrl) {
                    if (character["hp"] != null) {
                        PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(character["hp"].GetValue().ToString());
                        PlayerManager.GetInst().m_lCharacterList[i].m_iPlusHp = 0;
                    }
                    if (character["rp"] != null) {
                        PlayerManager.GetInst().m_lCharacterList[i].m_iRp = int.Parse(character["rp"].GetValue().ToString());
                    }
                    if (character["exp"] != null) {
                        int     beforeLv = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());

                        PlayerManager.GetInst().m_lCharacterList[i].SetExp(int.Parse(character["exp"].GetValue().ToString()));
                        PlayerManager.GetInst().m_lCharacterList[i].m_iPlusExp = 0;

                        int     afterLv = CharacterManager.GetInst().GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());

                        if (beforeLv < afterLv) {
                            // Same before-and-after level check as the update path, but reported
                            // under "ShelterEntry".
                            AnalyticsManager.GetInst().RetentionCitizenLevelUp("ShelterEntry", afterLv);
                        }
                    }
                    RoomManager.GetInst().RemoveCitizenFromRoom(PlayerManager.GetInst().m_lCharacterList[i]);
                    PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = 0;

                    break;
                }
            }
        }


        // Runs whether or not "character" was present, so "autoExplore" must always be in the
        // response.
        JsonObjectCollection    autoExplore = (JsonObjectCollection)data["autoExplore"];
        int                     themaId = int.Parse(autoExplore["themaId"].ToString());

        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iId == themaId) {
                m_lThemaDataList[i].m_iAECharacterSrl = int.Parse(autoExplore["characterSrl"].GetValue().ToString());
                m_lThemaDataList[i].m_iAECharacterState = int.Parse(autoExplore["characterState"].GetValue().ToString());
                m_lThemaDataList[i].m_iAEStartTs = int.Parse(autoExplore["autoExploreStartTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAERefreshTs = int.Parse(autoExplore["autoExploreRefreshTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAERetrunCompleteTs = int.Parse(autoExplore["autoExploreReturnCompleteTs"].GetValue().ToString());
                m_lThemaDataList[i].m_iAETotalExploreTs = int.Parse(autoExplore["autoExploreTotalTs"].GetValue().ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Returns true if any theme's linked character id equals the argument.
    /// </summary>
    public bool IsAutoExploreCharacter(int characterSrl) {
        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iAECharacterSrl == characterSrl) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the selection first so that an unknown id leaves it null instead of keeping the
    /// previous map. SetNowSelectThema does the same for themes.
    /// </summary>
    public void SetNowSelectMap(int id) {
        m_pNowSelectMap = null;
        for (int i = 0; i < m_lMapDataList.Count; ++i) {
            if (m_lMapDataList[i].m_iId == id) {
                m_pNowSelectMap = m_lMapDataList[i];
                break;
            }
        }
    }

    public MapData GetNowSelectMap() {
        return m_pNowSelectMap;
    }

    public void SetNowSelectThema(int id) {
        m_pNowSelectThema = null;
        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iId == id) {
                m_pNowSelectThema = m_lThemaDataList[i];
                break;
            }
        }
    }

    public ThemaData GetNowSelectThema() {
        return m_pNowSelectThema;
    }

    /// <summary>
    /// A boss map (nonzero m_iBossRate) passes only when it is cleared. Any other map passes when
    /// its next map is unlocked, or when no map has the next id, as with an end of chain at 0 when
    /// no map uses id 0. Example: a non-boss map whose next map 5 is locked returns false.
    /// </summary>
    public bool IsChallengeConditionCheck(MapData mapData) {
        if (mapData.m_iBossRate != 0) {
            if (mapData.m_isClear == true) {
                return true;
            }else {
                return false;
            }
        }

        MapData     nextMap = GetMapData(mapData.m_iNextId);

        if (nextMap != null) {
            if (nextMap.m_isLock == false) {
                return true;
            }else {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Marks each reward id listed for a theme as received. Ids not in that theme's reward list are
    /// ignored, and every themaId must exist.
    /// </summary>
    public void ParseChallengeReward(JsonArrayCollection datas) {
        for (int i = 0; i < datas.Count; ++i) {
            JsonObjectCollection        data = (JsonObjectCollection)datas[i];
            ThemaData                   thema = GetMapThemaData(int.Parse(data["themaId"].GetValue().ToString()));
            JsonArrayCollection         jsonReward = (JsonArrayCollection)data["challengeReward"];

            for (int j = 0; j < jsonReward.Count; ++j) {
                int     rewardId = int.Parse(jsonReward[j].GetValue().ToString());

                for (int k = 0; k < thema.m_lChallengeRewardData.Count; ++k) {
                    if (thema.m_lChallengeRewardData[k].m_iId == rewardId) {
                        thema.m_lChallengeRewardData[k].m_isGet = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a single reward id taken from the request. An unknown theme or reward id changes
    /// nothing.
    /// </summary>
    public void ParseChallengeReward(Dictionary<string, object> request) {
        int     themaId = int.Parse(request["themaId"].ToString());
        int     jsonReward = int.Parse(request["challengeReward"].ToString());

        for (int i = 0; i < m_lThemaDataList.Count; ++i) {
            if (m_lThemaDataList[i].m_iId == themaId) {
                for (int j = 0; j < m_lThemaDataList[i].m_lChallengeRewardData.Count; ++j) {
                    if (m_lThemaDataList[i].m_lChallengeRewardData[j].m_iId == jsonReward) {
                        m_lThemaDataList[i].m_lChallengeRewardData[j].m_isGet = true;
                        break;
                    }
                }
                break;
            }
        }
    }

}
