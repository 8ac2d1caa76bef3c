/*
 * Keeps the signed-in player's state in one lazily created shared instance: account channel,
 * currencies, character lists, PvP, ad and tutorial fields, and rankings. ParseLoginData takes the
 * login response, fills these fields, writes login identifiers to PlayerPrefs and passes
 * sub-arrays to other managers in a fixed order, because later steps read what earlier ones built.
 * ParseAssetBundleVer and ParseUpdateChannel handle smaller responses, and the summing methods
 * walk m_lCharacterList, counting only characters whose data grade is 2.
 */
using System.Collections.Generic;
using System.Net.Json;
public class PlayerManager {

    #region PRIVATE_VARIABLE

    private static PlayerManager m_pInst;

    private int m_iChannelType;
    private string m_strChannelId;
    private string m_strChannelEmail;
    private string m_strSrl;

    private int m_iGold;
    private int m_iRuby;
    private int m_iFuel;
    private int m_iBanishPoint;
    private string m_strNickName;

    #endregion

    #region PUBLIC_VARIABLE

    public string m_strSessionId;

    /// <summary>
    /// Filled by CharacterManager.ParseCharacterData during login; GetCharacter, the grade-based
    /// totals and item assignment all search this list.
    /// </summary>
    public List<CharacterManager.CharacterOwn> m_lCharacterList;
    /// <summary>
    /// This list and m_lExploreWaitList are passed to CharacterManager.ParseCharacterData together
    /// with m_lCharacterList and the room floors during login.
    /// </summary>
    public List<CharacterManager.CharacterOwn> m_lWaitCharacterList;
    public List<CharacterManager.CharacterOwn> m_lExploreWaitList;
    public CharacterManager.CharacterOwn m_pSelectCharacter;
    public List<MissionManager.MissionData> m_pMissionList;

	public int m_iGuideStep;
	public bool m_isGuideClear;
    public int m_iMissionClearCnt;
    public int m_iShelterUpgradeCnt;
    public int m_iTempLastCharacterSrl;

    public int m_iLastCreateTime;
    public int m_iLastDesireTime;
    public int m_iLastQuestId;
    /// <summary>
    /// Sum of the level HP of every unlocked shelter floor, recomputed at each login.
    /// </summary>
    public int m_iGateHP;

    public int m_iNationCode;
    public int m_iPvPWin;
    public int m_iPvPLose;
    public int m_iPvPBP;
    public int m_iPlusBanishPoint;
    public int m_iProtectTime;
    public bool m_isPvPMatch;
    public bool m_isPvPMatchAlram;

    public bool m_isEndExplore;
    public bool m_isLobbyRandomAdBox;
    public int m_iLastLobbyRandomAdBoxTs;
    public int m_iTodayLobbyAdCnt;
    public int m_iLastLobbyAdTs;
    public int m_iCreateGoldCount;
    public bool m_isSkipAdVideo;
    public bool m_isShowIgaworksPopup;

    /// <summary>
    /// Raised to the server's minimum by ParseAssetBundleVer when the sent value is below it.
    /// </summary>
    public uint m_iAssetBundleVer;
    public int m_iClientVer;

    public bool m_isClearTutorial;
    public bool m_isAllClear;
    public bool m_isClear;

    public string m_strTempNickName;

    public bool m_isLobbySceneRandomEventCheck;
    public int m_iRandomEventGold;
    public bool m_isGetDailyReward;
    public int m_iLastDailyRewardDay;

    public int m_iLevelUpFailCount;

    public bool m_isChallengeExplore;

    public List<TopRankData> m_lTopRankList;
    public TopRankData m_pMyRankData;

    #endregion

    #region ENCAPSULATION
    public int ChannelType
    {
        set
        {
            m_iChannelType = value;
        }
        get
        {
            return m_iChannelType;
        }
    }
    public string ChannelId
    {
        set
        {
            m_strChannelId = value;
        }
        get
        {
            return m_strChannelId;
        }
    }
    public string ChannelEmail
    {
        set
        {
            m_strChannelEmail = value;
        }
        get
        {
            return m_strChannelEmail;
        }
    }
    public string UserSrl
    {
        set
        {
            m_strSrl = value;
        }
        get
        {
            return m_strSrl;
        }
    }
    #endregion

    /// <summary>
    /// Only the lists are created here; every scalar field keeps its default (0, false or null)
    /// until ParseLoginData runs.
    /// </summary>
    public PlayerManager()
    {
        m_lCharacterList = new List<CharacterManager.CharacterOwn>();
        m_lWaitCharacterList = new List<CharacterManager.CharacterOwn>();
        m_lExploreWaitList = new List<CharacterManager.CharacterOwn>();
        m_pMissionList = new List<MissionManager.MissionData>();
        m_lTopRankList = new List<TopRankData>();
    }

    public static PlayerManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new PlayerManager();
        }
        return m_pInst;
    }

    /// <summary>
    /// Only clears the shared reference; the next GetInst returns a new instance with empty lists
    /// and default fields.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    public int GetBanishPoint()
    {
        return m_iBanishPoint;
    }

    public int GetGold()
    {
        return m_iGold;
    }

    public int GetRuby()
    {
        return m_iRuby;
    }

    public int GetFuel()
    {
        return m_iFuel;
    }

    public void SetBanishPoint(int point)
    {
        m_iBanishPoint = point;
    }

    public void SetGold(int gold)
    {
        m_iGold = gold;
    }

    public void SetRuby(int ruby)
    {
        m_iRuby = ruby;
    }

    public void SetFuel(int fuel)
    {
        m_iFuel = fuel;
    }

    public void SetNickName(string name)
    {
        m_strNickName = name;
    }

    public void SetLastCreateTime(int time)
    {
        m_iLastCreateTime = time;
    }

    /// <summary>
    /// Counts characters whose m_pData.m_iGrade equals 2; with grades 1, 2, 2, 3 in the list it
    /// returns 2.
    /// </summary>
    public int GetCitizenCount()
    {
        int nCount = 0;
        for (int i = 0; i < m_lCharacterList.Count; i++)
        {
            if (m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                ++nCount;
            }
        }
        return nCount;
    }


    /// <summary>
    /// Matches srl against each character's m_iId and returns the first hit, or null when none
    /// matches.
    /// </summary>
    public CharacterManager.CharacterOwn GetCharacter(int srl)
    {
        for (int i = 0; i < m_lCharacterList.Count; i++)
        {
            if(m_lCharacterList[i].m_iId == srl)
            {
                return m_lCharacterList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Each version is raised to the server's minimum when below it: clientVer 3 with minClientVer
    /// 5 stores 5, while clientVer 7 stays 7. All four values are parsed before any field is
    /// assigned, so non-numeric text throws FormatException without changing either field.
    /// </summary>
    public void ParseAssetBundleVer(JsonObjectCollection data)
    {
        int _clientVer = int.Parse(data["clientVer"].GetValue().ToString());
        uint _assetVer = uint.Parse(data["assetBundleVer"].GetValue().ToString());
        int _minClientVer = int.Parse(data["minClientVer"].GetValue().ToString());
        uint _minAssetVer = uint.Parse(data["minAssetBundleVer"].GetValue().ToString());

        m_iClientVer = _clientVer;
        if(m_iClientVer < _minClientVer)
        {
            m_iClientVer = _minClientVer;
        }
        m_iAssetBundleVer = _assetVer;
        if(m_iAssetBundleVer < _minAssetVer)
        {
            m_iAssetBundleVer = _minAssetVer;
        }
    }

    /// <summary>
    /// Fields are assigned as they are parsed, so an exception part way through leaves the earlier
    /// fields and manager calls already applied.
    /// </summary>
    public void ParseLoginData(JsonObjectCollection data, bool isRegist, Dictionary<string,object> request = null)
    {
        // Stores an offset, not a time: the server's milliseconds are divided by 1000 and cut to
        // int, then SubUtill.DateTimeToSecondTime of UtcNow is subtracted. For example
        // 1,700,000,005,000 ms gives 1,700,000,005; against a local 1,700,000,000 the offset is 5.
        SubUtill.m_iServerTimeStamp = (int)(double.Parse(data["serverTime"].GetValue().ToString()) / 1000) - SubUtill.DateTimeToSecondTime(System.DateTime.UtcNow);
        m_strSessionId = data["sessId"].GetValue().ToString();

        JsonObjectCollection _userData = (JsonObjectCollection)data["user"];
        m_strSrl = _userData["srl"].GetValue().ToString();
        ChannelType = int.Parse(_userData["channelType"].GetValue().ToString());
        ChannelId = _userData["channelRefId"].GetValue().ToString();
        m_iLastCreateTime = int.Parse(_userData["lastProductTs"].GetValue().ToString());
        m_iLastDesireTime = int.Parse(_userData["lastDesireTs"].GetValue().ToString());
        m_iCreateGoldCount = int.Parse(_userData["productCnt"].GetValue().ToString());
        m_isSkipAdVideo = bool.Parse(_userData["isSkipAdMovie"].GetValue().ToString());

        MissionManager.GetInst().m_iLastFreeMissionChangeTs = int.Parse(_userData["lastRefreshMissionTs"].GetValue().ToString());

        InventoryManager.GetInst().m_iNowInventoryLevel = int.Parse(_userData["inventoryLevel"].GetValue().ToString());

		m_iGuideStep = int.Parse(_userData["tutorialDepth"].GetValue().ToString());
		// Any nonzero tutorialReward marks the guide as cleared; only 0 leaves it not cleared.
		m_isGuideClear = int.Parse(_userData["tutorialReward"].GetValue().ToString()) == 0? false:true;

        // Remembers the channel id under a per-channel PlayerPrefs key and records the login type;
        // a channel type matching none of the three branches writes nothing here.
        if (ChannelType == (int)SubUtill.TYPE_CHANNEL.GUEST)
        {
            UnityEngine.PlayerPrefs.SetString("GuestLoginID", ChannelId);
            UnityEngine.PlayerPrefs.SetString("LoginType", "GUEST");
        }
        else if (ChannelType == (int)SubUtill.TYPE_CHANNEL.GOOGLE)
        {
            UnityEngine.PlayerPrefs.SetString("GoogleLoginID", ChannelId);
            UnityEngine.PlayerPrefs.SetString("LoginType", "GOOGLE");
        }
        else if (ChannelType == (int)SubUtill.TYPE_CHANNEL.GAMCENTER)
        {
            UnityEngine.PlayerPrefs.SetString("IosLoginId", ChannelId);
            UnityEngine.PlayerPrefs.SetString("LoginType", "GAMECENTER");
        }

        m_strNickName = _userData["name"].GetValue().ToString();
        // The nickname is also cached locally in PlayerPrefs.
        UnityEngine.PlayerPrefs.SetString("NickName", m_strNickName);
        SetGold(int.Parse(_userData["gold"].GetValue().ToString()));
        SetRuby(int.Parse(_userData["ruby"].GetValue().ToString()));
        SetFuel(int.Parse(_userData["fuel"].GetValue().ToString()));

        m_iTodayLobbyAdCnt = int.Parse(_userData["lobbyAdCnt"].GetValue().ToString());
        m_iLastLobbyAdTs = int.Parse(_userData["lastLobbyAdTs"].GetValue().ToString());

        m_isPvPMatch = bool.Parse(_userData["isMatchAllow"].GetValue().ToString());
        // Both PvP flags come from isMatchAllow, so after login this one holds the opposite of
        // m_isPvPMatch.
        m_isPvPMatchAlram = !bool.Parse(_userData["isMatchAllow"].GetValue().ToString());
        m_iPvPWin = int.Parse(_userData["pvpWinCnt"].GetValue().ToString());
        m_iPvPLose = int.Parse(_userData["pvpLoseCnt"].GetValue().ToString());
        m_iPvPBP = int.Parse(_userData["bp"].GetValue().ToString());
        // The freshly parsed BP is reported to SocialManager as a score on every login.
        SocialManager.GetInst().ReportScore(m_iPvPBP, "Leaderboard_2");
        m_iProtectTime = int.Parse(_userData["expireProtectTs"].GetValue().ToString());

        m_iMissionClearCnt = int.Parse(_userData["missionClearCnt"].GetValue().ToString());
        m_iShelterUpgradeCnt = int.Parse(_userData["shelterUpgradeCnt"].GetValue().ToString());

        m_isClearTutorial = int.Parse(_userData["tutorialProcType"].GetValue().ToString()) == 0 ? false : true;

        m_iLastDailyRewardDay = int.Parse(_userData["lastProcDailyRewardDay"].GetValue().ToString());

        m_iBanishPoint = int.Parse(_userData["banishPoint"].GetValue().ToString());

        // A null countryCode is stored as -1 instead of being parsed.
        if (_userData["countryCode"].GetValue() != null)
        {
            m_iNationCode = int.Parse(_userData["countryCode"].GetValue().ToString());
        }
        else
        {
            m_iNationCode = -1;
        }

        StorageManager.GetInst().m_iOldStorageCount = 0;

        // Buff counts are parsed only when the server sends a non-null value for them.
        if (_userData["prepareBuffCntPerId"].GetValue() != null)
        {
            BuffManager.GetInst().ParsePrepareBuff((JsonObjectCollection)_userData["prepareBuffCntPerId"]);
        }
        MapManager.GetInst().ParseChallengeReward((JsonArrayCollection)data["challenge"]);
        // Room floors are parsed before the HP sum and before the characters, since both read
        // m_lRoomFloorData.
        RoomManager.GetInst().ParseRoomsData((JsonArrayCollection)data["shelterFloors"],RoomManager.GetInst().m_lRoomFloorData);

        // Adds the HP of each unlocked floor's current level: two unlocked floors whose levels
        // give 100 and 150 HP yield m_iGateHP 250, and locked floors add nothing.
        int _hp = 0;
        for(int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
            if(RoomManager.GetInst().m_lRoomFloorData[i].m_isLock == false)
            {
                _hp += RoomManager.GetInst().GetRoomLevelDataByLevel(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId, RoomManager.GetInst().m_lRoomFloorData[i].m_iLevel).m_iHp;
            }
        }
        m_iGateHP = _hp;

        JsonArrayCollection _autoExploreData = (JsonArrayCollection)data["autoExplores"];
        MapManager.GetInst().ParseAutoExploresData(_autoExploreData);

        // Fills the three character lists from the characters array; the item loop below relies on
        // m_lCharacterList being filled first.
        CharacterManager.GetInst().ParseCharacterData((JsonArrayCollection)data["characters"],m_lCharacterList,m_lExploreWaitList,m_lWaitCharacterList, RoomManager.GetInst().m_lRoomFloorData);
        MissionManager.GetInst().ParseMissionData((JsonArrayCollection)data["missions"]);
        MapManager.GetInst().ParseMapData((JsonArrayCollection)data["maps"]);

        JsonArrayCollection _inventoryData = (JsonArrayCollection)data["items"];
        for (int i = 0; i < _inventoryData.Count; i++)
        {
            JsonObjectCollection _itemData = (JsonObjectCollection)_inventoryData[i];
            // A nonzero characterSrl attaches the item count to the character with that id,
            // stopping at the first match; if no character matches, the entry is added nowhere. A
            // zero characterSrl puts the item into the shared inventory.
            if (int.Parse(_itemData["characterSrl"].GetValue().ToString()) != 0)
            {
                for (int j = 0; j < m_lCharacterList.Count; j++)
                {
                    if (m_lCharacterList[j].m_iId == int.Parse(_itemData["characterSrl"].GetValue().ToString()))
                    {
                        m_lCharacterList[j].AddHaveItem(int.Parse(_itemData["itemId"].GetValue().ToString()), int.Parse(_itemData["cnt"].GetValue().ToString()));
                        break;
                    }
                }
            }
            else
            {
                InventoryManager.GetInst().AddItems(int.Parse(_itemData["itemId"].GetValue().ToString()), int.Parse(_itemData["cnt"].GetValue().ToString()));
            }
        }

        //레시피 활성화
        ItemManager.GetInst().ParseRecipeData((JsonArrayCollection)data["itemRecipeIds"]);

        //발견정보 갱신
        JsonArrayCollection _collectData = (JsonArrayCollection)data["collections"];
        // Each entry's type picks which data table gets flagged, and refId must name data already
        // loaded in that manager, since the returned object is used directly. Types other than the
        // three checked are ignored.
        for (int i = 0; i < _collectData.Count; i++)
        {
            JsonObjectCollection _cData = (JsonObjectCollection)_collectData[i];
            int _type = int.Parse(_cData["type"].GetValue().ToString());
            int _id = int.Parse(_cData["refId"].GetValue().ToString());
            if (_type == (int)SubUtill.TYPE_COLLECT.ITEM)
            {
                ItemManager.GetInst().GetItemData(_id).m_isCollect = true;
            }
            else if (_type == (int)SubUtill.TYPE_COLLECT.MONSTER)
            {
                MonsterManager.GetInst().GetMonsterData(_id).m_isKill = true;
            }
            else if (_type == (int)SubUtill.TYPE_COLLECT.REFUGEE)
            {
                CharacterManager.GetInst().GetCitizenNamedData(_id).m_isCollect = true;
            }
        }

        // 점령 정보
        JsonArrayCollection _occupationData = (JsonArrayCollection)data["occupations"];
        // Each listed area is marked cleared on InvasionManager's occupation data, which must
        // already hold that area id.
        for (int i = 0; i < _occupationData.Count; i++)
        {
            JsonObjectCollection _cData = (JsonObjectCollection)_occupationData[i];
            InvasionManager.GetInst().GetOccupationData(int.Parse(_cData["areaId"].GetValue().ToString())).m_isClear = true;
        }

        JsonArrayCollection _marketOpenData = (JsonArrayCollection)data["onceMarketSales"];
        // Restores each one-time market sale's bought count and refresh timestamp from the server.
        for (int i = 0; i < _marketOpenData.Count; i++)
        {
            JsonObjectCollection _mData = (JsonObjectCollection)_marketOpenData[i];
            MarketManager.MarketSaleData _marketSale = MarketManager.GetInst().GetMarketSaleData(int.Parse(_mData["marketSaleId"].GetValue().ToString()));
            _marketSale.m_iNowBuyCnt = int.Parse(_mData["cnt"].GetValue().ToString());
            _marketSale.m_iRefreshTs = int.Parse(_mData["regTs"].GetValue().ToString());
        }

        // These flags are reset on every login whatever the response holds.
        m_isShowIgaworksPopup = true;
        m_isLobbySceneRandomEventCheck = true;
        m_isEndExplore = false;
        m_iLastLobbyRandomAdBoxTs = int.Parse(_userData["lastLobbyRandomAdTs"].GetValue().ToString());
        AnalyticsManager.GetInst().FirstLoginSuccess();
    }

    public void ParseNationData(JsonObjectCollection data)
    {
    }

    public string GetNickName()
    {
        return m_strNickName;
    }

    /// <summary>
    /// Expects request["channel"] to be a List&lt;object&gt; whose first element is a boxed int
    /// channel type and second a string id; the casts throw otherwise. Only the GOOGLE type updates
    /// PlayerPrefs, clearing the stored guest id and storing the new id and login type.
    /// </summary>
    public void ParseUpdateChannel(Dictionary<string,object> request)
    {
        List<object> _list = (List<object>)request["channel"];
        ChannelType = (int)_list[0];
        ChannelId = (string)_list[1];
        if(ChannelType == (int)SubUtill.TYPE_CHANNEL.GOOGLE)
        {
            UnityEngine.PlayerPrefs.SetString("GuestLoginID", string.Empty);
            UnityEngine.PlayerPrefs.SetString("GoogleLoginID", ChannelId);
            UnityEngine.PlayerPrefs.SetString("LoginType", "GOOGLE");
        }
    }

    /// <summary>
    /// Sums CharacterManager.GetCharacterAp over characters of grade 2 only; other grades add
    /// nothing, and an empty list gives 0.
    /// </summary>
    public int GetTotalAp()
    {
        int _iAp = 0;
        for (int i = 0; i < m_lCharacterList.Count; i++)
        {
            if (m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                _iAp += CharacterManager.GetInst().GetCharacterAp(m_lCharacterList[i]);
            }
        }

        return _iAp;
    }

    /// <summary>
    /// Same grade-2 filter as GetTotalAp, but sums each character's maximum DP from
    /// CharacterManager.
    /// </summary>
    public int GetTotalDp()
    {
        int _iDp = 0;
        for (int i = 0; i < m_lCharacterList.Count; i++)
        {
            if (m_lCharacterList[i].m_pData.m_iGrade == 2)
            {
                _iDp += CharacterManager.GetInst().GetCharacterMaxDp(m_lCharacterList[i]);
            }
        }

        return _iDp;
    }

    /// <summary>
    /// One leaderboard row; m_lTopRankList holds a list of these and m_pMyRankData holds the
    /// player's own.
    /// </summary>
    public class TopRankData
    {
        public int m_iRank;
        public int m_iValue;
        public string m_strUserId;
        public string m_strNickName;
        public int m_iNationCode;
    }
}
