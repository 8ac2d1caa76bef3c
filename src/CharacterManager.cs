/*
 * Holds the character lookup tables in one lazily created instance and uses them to build and
 * evaluate characters. It generates base data, rolls mutant or citizen stats and starting gear,
 * and dresses Spine skeletons to match. It also derives HP, RP, happiness, attack and defence from
 * stats, level and equipment. The Parse methods apply server responses, read through
 * System.Net.Json together with the request dictionary that was sent, to the character lists held
 * by PlayerManager. Along the way they move characters between the active, waiting, explore-wait
 * and rescued lists and update rooms, inventory, missions, analytics and leaderboards. Most
 * lookups are linear scans that return the first match or null, so the tables must be filled
 * before the derived-value methods are called.
 */
using System.Collections.Generic;
using System.Net.Json;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Reached through GetInst; an instance made with new holds its own empty tables and is not the one
/// other code reads.
/// </summary>
public class CharacterManager
{
    // CharacterBaseData.m_iGrade 값.
    public enum Grade
    {
        /// <summary>
        /// Code in this file compares m_iGrade with the literals 1 and 2 rather than these members;
        /// grade 1 selects the mu_ skin, hair, face and mask resources in the costume methods.
        /// </summary>
        Mutation = 1,
        Facility = 2,
    }

    // character/remove 요청 타입.
    public enum Type
    {
        Outside = 4,    // 구출된 인원 제거
    }

    public enum SexType
    {
        /// <summary>
        /// The costume methods test only for sex 1; every other value, including 2, gets the woman
        /// skin and the w_ suit prefix. Hair and face rows use 3 to match either sex.
        /// </summary>
        Female = 2,
    }

    public enum SkinTone
    {
        /// <summary>
        /// SetBaseCostume maps 1 and 2 to their own skins and sends every other value, not only 3,
        /// to the african skin.
        /// </summary>
        Caucasian = 1,
        Asian = 2,
        African = 3,
    }

    // RoomsData.m_iRelationAbilityType 값.
    public enum AbilityType
    {
        CON = 1,
        DEX = 2,
        STR = 3,
        LUCK = 4,
    }

    /// <summary>
    /// Row used by CreateCharacterBase: each array is a pool from which one value is drawn
    /// uniformly with Random.Range, so every array must be non-empty.
    /// </summary>
    public class CharacterGenData
    {
        public int m_iId;
        public int[] m_aSexType;
        public int[] m_aSkinColor;
        public int[] m_aJobId;
    }

    /// <summary>
    /// Row read by CreateMutationGen; a drawn mask or suit id of 0 equips nothing, and an empty
    /// array also leaves that slot empty.
    /// </summary>
    public class MutationGenData
    {
        public int m_iId;
        /// <summary>
        /// Two-dimensional table handed to SubUtill.GetTwoArrayRandomValue, whose result becomes
        /// m_iStartPollutionLevel.
        /// </summary>
        public int[,] m_aStartPollutionLevel;
        public int[] m_aMaskId;
        public int[] m_aSuitId;
    }

    /// <summary>
    /// Row read by CreateCitizenGen; its mask, suit and bot pools behave like those of
    /// MutationGenData.
    /// </summary>
    public class CitizenGenData
    {
        public int m_iId;
        public int m_iRareType;
        /// <summary>
        /// Only the first and last elements are read. They are the bounds passed to
        /// Random.Range(int, int), whose upper bound is exclusive, so {3, 7} yields 3 to 6.
        /// </summary>
        public int[] m_aConPotentialRange;
        public int[] m_aDexPotentialRange;
        public int[] m_aStrPotentialRange;
        public int[] m_aLuckPotentialRange;
        public int[] m_aMaskId;
        public int[] m_aSuitId;
        public int[] m_aBotId;
    }

    /// <summary>
    /// Fixed data for a named citizen; CreateCharacterOwn sets m_isCollect to true when a loaded
    /// character carries this id.
    /// </summary>
    public class CitizenNamedData
    {
        public int      m_iId;
        public string   m_strName;
        public int      m_iSexType;
        public int      m_iSkinColorId;
        public int      m_iJobId;
        public int      m_iRareType;
        public int      m_iFaceId;
        public int      m_iHairId;
        public int      m_iCon;
        public int      m_iDex;
        public int      m_iStr;
        public int      m_iLuck;
        public int      m_iSuitItemId;
        public int      m_iMaskItemId;
        public int      m_iBotItemId;
        public int[]    m_aBuffIds;
        public bool     m_isShowCollect;
        public bool     m_isCollect;
    }

    /// <summary>
    /// Looked up by GetCitizenRareTypeData; its m_iBanishPoint is one term of
    /// GetCharacterBanishPoint.
    /// </summary>
    public class CitizenRareTypeData
    {
        public int m_iRareType;
        public int m_iBanishPoint;
    }

    /// <summary>
    /// Ability rows are matched by exact m_iValue, so every stat value a character can reach needs
    /// its own row; a value between rows makes the lookup return null.
    /// </summary>
    public class AbilityConData
    {
        public int m_iValue;
        public int m_iPlusHp;
        public int m_iPlusCreateGold;
        public int m_iBanishPoint;
    }

    public class AbilityDexData
    {
        public int m_iValue;
        public int m_iAvoidRate;
        public int m_iPlusCreateGold;
        public int m_iInvasionAvoidRate;
        public int m_iBanishPoint;
    }

    public class AbilityStrData
    {
        public int m_iValue;
        public int m_iPlusGetItemMaxCnt;
        public int m_iAutoPlusGetItemMaxCnt;
        public int m_iPlusCreateGold;
        public int m_iBanishPoint;
    }

    public class AbilityLuckData
    {
        public int m_iValue;
        public int m_iPlusCreateGold;
        public int m_iRandomEventRate;
        public int m_iMinusItemZeroCntRate;
        public int m_iInvasionCriticalRate;
        public int m_iBanishPoint;
    }

    /// <summary>
    /// m_iSexType 3 makes the row usable for both sexes in CreateCharacterBase; the citizen or
    /// mutation resource name is chosen by grade when the skeleton is dressed.
    /// </summary>
    public class HairData
    {
        public int m_iId;
        public int m_iSexType;
        public string m_strCitizenResName;
        public string m_strMutationResName;
    }

    public class FaceData
    {
        public int m_iId;
        public int m_iSexType;
        public string m_strCitizenResName;
        public string m_strMutationResName;
    }

    public class JobData
    {
        public int m_iId;
        public string m_strName;
    }

    /// <summary>
    /// Rows are expected in ascending level order: GetCitizenLevelByExp returns the first row whose
    /// m_iNextExp exceeds the experience, and the last row acts as the cap.
    /// </summary>
    public class CitizenLevelData
    {
        public int m_iLevel;
        public int m_iNextExp;
        public int m_iPlusHp;
        public int m_iPlusRp;
        public int m_iPlusCreateGold;
        public int m_iLevelUpGold;
        public int m_iRpCureGold;
    }

    /// <summary>
    /// Keyed by m_iCureCnt; GetIsCure reads the row for the next cure (current count + 1) to get
    /// its waiting time.
    /// </summary>
    public class MutationCureData
    {
        public int m_iCureCnt;
        public int m_iCureTime;
    }

    /// <summary>
    /// Compared with HappinessDesire.m_eDesireType in IncreaseDesireCondition and in the two desire
    /// text methods.
    /// </summary>
    public enum DesireType
    {
        eLevelUp = 1,
        eExploreTime = 2,
        eSpecificEnemyKill = 3,
        eRescueMutant = 4,
    }

    /// <summary>
    /// A desire a character can hold through m_iDesireId. m_iDesireRef is the count that completes
    /// it, and m_iDesireRefId restricts which reference id counts (0 accepts any). m_iPlusHappiness
    /// is added in GetNowHappiness while the desire is active.
    /// </summary>
    public class HappinessDesire
    {
        public int m_iId;
        public DesireType m_eDesireType;
        public int m_iDesireRefId;
        public int m_iDesireRef;
        public int m_iPlusHappiness;
        public int m_iAccelRuby;
    }

    public class MutationGachaData
    {
        public int m_iId;
        public string m_strShowName;
    }

    /// <summary>
    /// One row per pollution level listing citizen generation ids; fetched by
    /// GetPollutionLevelData.
    /// </summary>
    public class MutationPollutionLevelData
    {
        public int m_iLevel;
        public int[] m_aCitizenGenIds;
    }

    public class CitizenGachaData
    {
        public int m_iId;
        public int[,] m_aDefaultGenIds;
        public int[,] m_aCitizenGenIds;
    }

    public class CitizenNamedGachaData
    {
        public int m_iId;
        public string m_strShowName;
    }

    /// <summary>
    /// Thresholds scanned from the end by GetPlusHappinessByHp, so rows must be in ascending m_iHp
    /// order.
    /// </summary>
    public class CitizenHpPlusHappiness
    {
        public int m_iHp;
        public int m_iHappinessBonus;
    }

    /// <summary>
    /// Same backward-scan layout as CitizenHpPlusHappiness, keyed on happiness rate for
    /// GetCreateGoldByHappinessRate.
    /// </summary>
    public class HappinessCreate
    {
        public int m_iHappinessRate;
        public int m_iGold;
    }

    /// <summary>
    /// Appearance and base stats shared by temporary and owned characters; stats here exclude
    /// equipment, which the CharacterOwn getters add.
    /// </summary>
    public class CharacterBaseData
    {
        public string m_strName;
        public int    m_iRareType;
        public int    m_iSexType;
        public int    m_iSkinColorId;
        public int    m_iHairId;
        public int    m_iFaceId;
        public int    m_iJobId;
        public int    m_iGrade;
        public int    m_iCon;
        public int    m_iDex;
        public int    m_iStr;
        public int    m_iLuck;
        public int    m_iStartPollutionLevel;
    }

    /// <summary>
    /// Carries only base data and an empty equipment list; CreateTempCharacterOwn builds it, and
    /// m_pData is null when the generation id is unknown.
    /// </summary>
    public class TempCharacterOwn
    {
        public CharacterBaseData    m_pData;
        public List<ItemManager.Item>      m_lEquipItem;
    }

    /// <summary>
    /// Live state of one character. m_lEquipItem, m_lHaveItem and m_lRescueCharacter must exist
    /// before use, and every creation path in this class allocates them.
    /// </summary>
    public class CharacterOwn
    {
        public enum ExploreWaitType
        {
            None = 0,
        }

        public enum Grade
        {
            Citizen = 2,
        }

        /// <summary>
        /// Server serial of the character, matched against the srl and characterSrl request values
        /// throughout the Parse methods.
        /// </summary>
        public int                          m_iId;
        public CharacterBaseData            m_pData;
        /// <summary>
        /// Holds a CHARACTER_EXPLORE_WAIT_TYPE value as an int. The Parse methods compare it with
        /// (int)eNONE, while the two state methods treat 0 as not waiting.
        /// </summary>
        public int                          m_iExploreWaitType;
        public bool                         m_isBattleEnb;
        public int                          m_iBattleIndex;
        public List<ItemManager.Item>            m_lEquipItem;
        public List<ItemManager.Item>            m_lHaveItem;
        public List<CharacterOwn>           m_lRescueCharacter;
        /// <summary>
        /// Kept private behind GetExp and SetExp; level and level-based bonuses are derived from it
        /// through GetCitizenLevelByExp.
        /// </summary>
        private int                         m_iExp;
        /// <summary>
        /// Locally accrued experience not yet confirmed; GetNowExp adds it to m_iExp, and the Parse
        /// methods reset it to 0 when server exp arrives.
        /// </summary>
        public int                          m_iPlusExp;
        public int                          m_iHp;
        /// <summary>
        /// Locally accrued HP added in GetNowHp and capped at GetMaxHp; ParseExploreStart zeroes it
        /// when the server sends hp.
        /// </summary>
        public int                          m_iPlusHp;
        public int                          m_iProductItemRecipeId;
        public int                          m_iRp;
        public int                          m_iNamedId;
        public int                          m_iCureCount;
        /// <summary>
        /// Whether the room task timer runs; ParseCharacterData sets it from the room type and
        /// recipe, and ParseProductItemStart sets it to true.
        /// </summary>
        public bool                         m_isSlotStart;
        /// <summary>
        /// Server timestamp of the room task start, compared with SubUtill.GetServerTime() in
        /// GetIsCure.
        /// </summary>
        public int                          m_iSlotStartTime;
        /// <summary>
        /// 0 means no active desire, in which case IncreaseDesireCondition returns at once and
        /// GetNowHappiness adds no desire bonus.
        /// </summary>
        public int                          m_iDesireId;
        public int                          m_iDesireCnt;
        /// <summary>
        /// Id of the last explored map, passed to the item and rescue missions in
        /// ParseReportExploreData.
        /// </summary>
        public int                          m_iLastQuestId;
        //  버프
        public List<int>                    m_lBuffIds;
        //  전투 타이머
        public float                        m_fBattleTimer;

        public int GetExp()
        {
            return m_iExp;
        }

        public void SetExp(int exp)
        {
            m_iExp = exp;
        }

        //  장비 아이템의 유무를 체크
        public bool isEquipItem(int iItemType)
        {
            // Each equipped item's type comes from ItemManager's item table; the first item of the
            // requested type answers true.
            for (int i = 0; i < m_lEquipItem.Count; ++i)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == iItemType)
                {
                    return true;
                }
            }

            return false;
        }

        //  장비 착용한 아이템의 데이터를 얻어온다
        public ItemManager.ItemData GetEquipItemData(int itemType)
        {
            // Returns the table data, not the equipped Item entry, of the first equipped item of
            // this type. It returns null when none is equipped, which GetCharacterAp relies on.
            for (int i=0; i<m_lEquipItem.Count; ++i)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == itemType)
                {
                    return ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId);
                }
            }

            return null;
        }

        /// <summary>
        /// Starts from GetStr (base plus suit and mask) and adds the damage per second of every
        /// equipped bot. It then adds 2% per level above 1, truncating each step to int. Example:
        /// Str 10 and a bot with 12 damage and 0.5 delay give 10 + 24 = 34; at level 6 the bonus is
        /// (int)(34 * 0.10) = 3, so the result is 37.
        /// </summary>
        public int GetAttackDmg()
        {
            int attackDmg = GetStr();

            for (int i = 0; i < m_lEquipItem.Count; ++i)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_BOT)
                {
                    attackDmg += (int)(ItemManager.GetInst().GetBotItemDataByItemId(m_lEquipItem[i].m_iId).m_iAttackDamage / ItemManager.GetInst().GetBotItemDataByItemId(m_lEquipItem[i].m_iId).m_fAttackDelay);
                }
            }

            //  노동자 성장에 따른 공격력 추가 보너스
            attackDmg += (int)(attackDmg * ((CharacterManager.GetInst().GetCitizenLevelByExp(m_iExp) - 1) * 0.02f));

            return attackDmg;
        }

        /// <summary>
        /// Stacks by id: an existing entry gets the count added, otherwise a new entry is appended,
        /// so an id added only through this method appears once in m_lHaveItem.
        /// </summary>
        public void AddHaveItem(int id, int count)
        {
            bool isExistItem = false;
            for (int i = 0; i < m_lHaveItem.Count; ++i)
            {
                if (m_lHaveItem[i].m_iId == id)
                {
                    isExistItem = true;
                    m_lHaveItem[i].m_iCount += count;
                    break;
                }
            }

            if (!isExistItem)
            {
                ItemManager.Item item = new ItemManager.Item();
                item.m_iId = id;
                item.m_iCount = count;
                m_lHaveItem.Add(item);
            }
        }

        /// <summary>
        /// Builds a request-shaped dictionary of this character, using the same keys
        /// CreateCharacterOwn reads back. Shelter fields, ownerSrl, isInside and isExplore are
        /// written as fixed values, not from the character's current state.
        /// </summary>
        public Dictionary<string, object> ExportDictionary()
        {
            Dictionary<string, object> dest = new Dictionary<string, object>();
            dest.Add("srl", m_iId);
            dest.Add("ownerSrl", 0);
            dest.Add("name", m_pData.m_strName);
            dest.Add("rareType", m_pData.m_iRareType);
            dest.Add("sexType", m_pData.m_iSexType);
            dest.Add("skinColorId", m_pData.m_iSkinColorId);
            dest.Add("hairId", m_pData.m_iHairId);
            dest.Add("jobId", m_pData.m_iJobId);
            dest.Add("grade", m_pData.m_iGrade);
            dest.Add("faceId", m_pData.m_iFaceId);
            dest.Add("str", m_pData.m_iStr);
            dest.Add("dex", m_pData.m_iDex);
            dest.Add("luck", m_pData.m_iLuck);
            dest.Add("con", m_pData.m_iCon);
            dest.Add("pollutionLevel", m_pData.m_iStartPollutionLevel);
            dest.Add("cureCnt", m_iCureCount);
            dest.Add("exp", m_iExp);
            dest.Add("hp", m_iHp);
            dest.Add("rp", m_iRp);
            // Equipment keys are written only for types actually equipped. This matches
            // CreateCharacterOwn, which tests itemSuitId, itemMaskId and itemBotId for null before
            // parsing them.
            for (int i = 0; i < m_lEquipItem.Count; ++i)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT) { dest.Add("itemSuitId", m_lEquipItem[i].m_iId); }
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK) { dest.Add("itemMaskId", m_lEquipItem[i].m_iId); }
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_BOT) { dest.Add("itemBotId", m_lEquipItem[i].m_iId); }
            }
            dest.Add("shelterFloorId", 0);
            dest.Add("shelterRoomSlot", 0);
            dest.Add("shelterRoomTaskStartTs", 0);
            dest.Add("itemRecipeId", m_iProductItemRecipeId);
            dest.Add("isInside", true);
            dest.Add("isExplore", false);
            dest.Add("desireId", m_iDesireId);
            dest.Add("desireCnt", m_iDesireCnt);
            dest.Add("lastExploreMapId", m_iLastQuestId);
            dest.Add("citizenNamedId", m_iNamedId);

            return dest;
        }

        /// <summary>
        /// Counts progress toward the current desire when the event type matches and the desire's
        /// reference id is 0 or equals iDesireRefId. Reaching m_iDesireRef sends the final count
        /// and clears the desire locally. Below that, every step is reported, except for
        /// explore-time desires, which are reported only on multiples of 10. Example: an
        /// explore-time target of 30 reports at 10 and 20, then completes at 30.
        /// </summary>
        public void IncreaseDesireCondition(DesireType eDesireType, int iDesireRefId = 0)
        {
            if (m_iDesireId == 0) return;

            // m_iDesireId must name a row of m_lHappinessDesire, because the result is used
            // directly.
            HappinessDesire desireData = CharacterManager.GetInst().GetDesire(m_iDesireId);

            if (desireData.m_eDesireType == eDesireType)
            {
                if (desireData.m_iDesireRefId == iDesireRefId || desireData.m_iDesireRefId == 0)
                {
                    m_iDesireCnt++;

                    //  욕구 조건을 만족한 경우
                    if (m_iDesireCnt >= desireData.m_iDesireRef)
                    {
                        //  욕구 성공 처리를 서버에 Web Request
                        WebRequestIncreaseDesire(m_iDesireCnt);

                        // Clearing happens after the request is started, so the server receives
                        // the completing count while the client already shows no desire.
                        m_iDesireId = 0;
                        m_iDesireCnt = 0;
                    }
                    else if (desireData.m_eDesireType != DesireType.eExploreTime || (desireData.m_eDesireType == DesireType.eExploreTime && m_iDesireCnt % 10 == 0))
                    {
                        WebRequestIncreaseDesire(m_iDesireCnt);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the count under desireCntPerSrl, keyed by the character serial turned into a
        /// string, to character/desireIncrs as a Play request.
        /// </summary>
        private void WebRequestIncreaseDesire(int iDesireCnt)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            Dictionary<string, object> desireCnt = new Dictionary<string, object>();
            desireCnt.Add(m_iId.ToString(), iDesireCnt);
            payload.Add("desireCntPerSrl", desireCnt);

            WebServer.Instance.StartWebRequest("character/desireIncrs", payload, false, WebServer.RequestData.Type.Play);
        }

        /// <summary>
        /// Base con from m_pData plus the con of an equipped suit and mask; bots add nothing.
        /// Example: base 5, suit +2 and mask +1 give 8. GetDex, GetStr and GetLuck sum their stats
        /// the same way.
        /// </summary>
        public int GetCon()
        {
            int retVal = 0;

            for (int i = 0; i < m_lEquipItem.Count; i++)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT)
                {
                    retVal += ItemManager.GetInst().GetSuitItemDataByItemId(m_lEquipItem[i].m_iId).m_iCon;
                }
                else if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK)
                {
                    retVal += ItemManager.GetInst().GetMaskItemDataByItemId(m_lEquipItem[i].m_iId).m_iCon;
                }
            }

            return m_pData.m_iCon + retVal;
        }

        /// <summary>
        /// The total is the key for GetDexData in GetAvoid, so each reachable total needs a Dex
        /// row.
        /// </summary>
        public int GetDex()
        {
            int retVal = 0;

            for (int i = 0; i < m_lEquipItem.Count; i++)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT)
                {
                    retVal += ItemManager.GetInst().GetSuitItemDataByItemId(m_lEquipItem[i].m_iId).m_iDex;
                }
                else if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK)
                {
                    retVal += ItemManager.GetInst().GetMaskItemDataByItemId(m_lEquipItem[i].m_iId).m_iDex;
                }
            }

            return m_pData.m_iDex + retVal;
        }

        /// <summary>
        /// The total feeds GetAttackDmg, GetCharacterAp and the Str row lookups in GetItemMaxCount
        /// and GetAutoItemMaxCount, so it needs a row in m_lAbilityStrDataList.
        /// </summary>
        public int GetStr()
        {
            int retVal = 0;

            for (int i = 0; i < m_lEquipItem.Count; i++)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT)
                {
                    retVal += ItemManager.GetInst().GetSuitItemDataByItemId(m_lEquipItem[i].m_iId).m_iStr;
                }
                else if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK)
                {
                    retVal += ItemManager.GetInst().GetMaskItemDataByItemId(m_lEquipItem[i].m_iId).m_iStr;
                }
            }

            return m_pData.m_iStr + retVal;
        }

        /// <summary>
        /// No method in this class looks up the luck table with this total; GetCharacterBanishPoint
        /// uses the base luck from m_pData.
        /// </summary>
        public int GetLuck()
        {
            int retVal = 0;

            for (int i = 0; i < m_lEquipItem.Count; i++)
            {
                if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT)
                {
                    retVal += ItemManager.GetInst().GetSuitItemDataByItemId(m_lEquipItem[i].m_iId).m_iLuck;
                }
                else if (ItemManager.GetInst().GetItemData(m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK)
                {
                    retVal += ItemManager.GetInst().GetMaskItemDataByItemId(m_lEquipItem[i].m_iId).m_iLuck;
                }
            }

            return m_pData.m_iLuck + retVal;
        }
    }

    /// <summary>
    /// Lookup tables created empty by the constructor; each matching Get helper scans its list
    /// linearly and returns the first match or null.
    /// </summary>
    public List<CharacterGenData>                   m_lDefaultGenDataList;
    public List<CitizenGenData>                     m_lCitizenGenDataList;
    public List<MutationGenData>                    m_lMutationGenDataList;
    public List<CitizenNamedData>                   m_lCitizenNamedDataList;
    public List<MutationGachaData>                  m_lMutationGachaDataList;
    public List<MutationPollutionLevelData>         m_lMutationPollutionLevelDataList;
    public List<CitizenGachaData>                   m_lCitizenGachaDataList;
    public List<CitizenNamedGachaData>              m_lCitizenNamedGachaDataList;
    public List<CitizenRareTypeData>                m_lCitizenRareTypeDataList;
    public List<AbilityConData>                     m_lAbilityConDataList;
    public List<AbilityDexData>                     m_lAbilityDexDataList;
    public List<AbilityStrData>                     m_lAbilityStrDataList;
    public List<AbilityLuckData>                    m_lAbilityLuckDataList;
    public List<HairData>                           m_lHairDataList;
    public List<FaceData>                           m_lFaceDataList;
    public List<CitizenLevelData>                   m_lCitizenLevelDataList;
    public List<MutationCureData>                   m_lMutationCureDataList;
    public List<CitizenHpPlusHappiness>             m_lCitizenHpPlusHappiness;
    public List<HappinessCreate>                    m_lHappinessCreate;
    public List<HappinessDesire>                    m_lHappinessDesire;
    /// <summary>
    /// Name pools combined by GetRandomName; both must be non-empty before a character is
    /// generated.
    /// </summary>
    public List<string>                             m_lFirstNameList;
    public List<string>                             m_lLastNameList;
    public int                                      m_iRandomEventGold; //  세션 변수 - 영혼력 추가 Instant Run에서만 사용하고 바로 폐기
    
    /// <summary>
    /// Created lazily by GetInst and dropped by Destroy.
    /// </summary>
    private static CharacterManager m_pInst;

    /// <summary>
    /// Only allocates empty tables; none of the lookups find anything until the lists are filled.
    /// </summary>
    public CharacterManager()
    {
        m_lDefaultGenDataList = new List<CharacterGenData>();
        m_lCitizenGenDataList = new List<CitizenGenData>();
        m_lMutationGenDataList = new List<MutationGenData>();
        m_lCitizenNamedDataList = new List<CitizenNamedData>();
        m_lMutationGachaDataList = new List<MutationGachaData>();
        m_lCitizenGachaDataList = new List<CitizenGachaData>();
        m_lMutationPollutionLevelDataList = new List<MutationPollutionLevelData>();
        m_lCitizenNamedGachaDataList = new List<CitizenNamedGachaData>();
        m_lCitizenRareTypeDataList = new List<CitizenRareTypeData>();
        m_lAbilityConDataList = new List<AbilityConData>();
        m_lAbilityDexDataList = new List<AbilityDexData>();
        m_lAbilityStrDataList = new List<AbilityStrData>();
        m_lAbilityLuckDataList = new List<AbilityLuckData>();
        m_lHairDataList = new List<HairData>();
        m_lFaceDataList = new List<FaceData>();
        m_lCitizenLevelDataList = new List<CitizenLevelData>();
        m_lMutationCureDataList = new List<MutationCureData>();
        m_lCitizenHpPlusHappiness = new List<CitizenHpPlusHappiness>();
        m_lHappinessCreate = new List<HappinessCreate>();
        m_lHappinessDesire = new List<HappinessDesire>();
        m_lFirstNameList = new List<string>();
        m_lLastNameList = new List<string>();
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same instance until Destroy is
    /// called.
    /// </summary>
    public static CharacterManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new CharacterManager();
        }

        return m_pInst;
    }

    /// <summary>
    /// Only clears the static reference, so the next GetInst builds a new instance with empty
    /// tables; code still holding the old instance keeps using it.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear lookup by id that returns null when the id is absent. The other single-key Get
    /// helpers below follow the same pattern with their own key field.
    /// </summary>
    public MutationGachaData GetMutationGachaData(int id)
    {
        for (int i=0; i<m_lMutationGachaDataList.Count; ++i)
        {
            if (m_lMutationGachaDataList[i].m_iId == id)
            {
                return m_lMutationGachaDataList[i];
            }
        }

        return null;
    }

    public CitizenGachaData GetCitizenGachaData(int id)
    {
        for (int i = 0; i < m_lCitizenGachaDataList.Count; ++i)
        {
            if (m_lCitizenGachaDataList[i].m_iId == id)
            {
                return m_lCitizenGachaDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches on m_iLevel rather than on an id.
    /// </summary>
    public MutationPollutionLevelData GetPollutionLevelData(int level)
    {
        for (int i = 0; i < m_lMutationPollutionLevelDataList.Count; ++i)
        {
            if (m_lMutationPollutionLevelDataList[i].m_iLevel == level)
            {
                return m_lMutationPollutionLevelDataList[i];
            }
        }

        return null;
    }

    public CitizenNamedGachaData GetCitizenNamedGachaData(int id)
    {
        for (int i = 0; i < m_lCitizenNamedGachaDataList.Count; ++i)
        {
            if (m_lCitizenNamedGachaDataList[i].m_iId == id)
            {
                return m_lCitizenNamedGachaDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Numeric counterpart of GetNowCharacterState with the same branch order. The ranks are 0
    /// idle, 100 waiting to explore (only when not in a room), 200 HP cure room, 300 plus the
    /// room's m_iTypeKind for item production, 400 gate and 500 item product room. Other room types
    /// stay 0. Example: a production room with m_iTypeKind 2 gives 302.
    /// </summary>
    public int GetNowCharacterStateRank(CharacterOwn characterOwn)
    {
        int nowCharacterStateRank = 0;

        // GetIsCharacterFloorData returns null when the character holds no room slot; it is called
        // again in the else branch rather than stored.
        if (RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId) == null)
        {
            if (characterOwn.m_iExploreWaitType != 0) nowCharacterStateRank = 100;
        }
        else
        {
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId).m_iShelterRoomId);

            if (roomData.m_iType == RoomManager.eROOM_TYPE_HP_CURE)
            {
                nowCharacterStateRank = 200;
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_ITEM_PRODUCTION)
            {
                nowCharacterStateRank = 300 + roomData.m_iTypeKind;
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_GATE)
            {
                nowCharacterStateRank = 400;
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_PRODUCT_ITEM)
            {
                nowCharacterStateRank = 500;
            }
        }

        return nowCharacterStateRank;
    }

    /// <summary>
    /// Returns localized text for the character's activity. Outside a room it distinguishes
    /// auto-explore, explore wait and normal; inside one it picks by room type. Any room type left
    /// unmatched falls back to CHARACTER_STATE_NORMAL.
    /// </summary>
    public string GetNowCharacterState(CharacterOwn characterOwn)
    {
        string nowCharacterState = null;

        if (RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId) == null)
        {
            if (characterOwn.m_iExploreWaitType == 0)
            {
                if (MapManager.GetInst().IsAutoExploreCharacter(characterOwn.m_iId))
                {
                    nowCharacterState = LanguageManager.GetInst().GetText("AUTO_EXPLORE_ING");
                }
                else
                {
                    nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_NORMAL");
                }
            }
            else
            {
                nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_EXPLORE_WAIT");
            }
        }
        else
        {
            RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId).m_iShelterRoomId);

            if (roomData.m_iType == RoomManager.eROOM_TYPE_HP_CURE)
            {
                nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_HP_CURE");
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_ITEM_PRODUCTION)
            {
                // Production text keys are built from the room's m_iTypeKind, so kind 2 reads
                // CHARACTER_STATE_WORK_2, and each kind needs a matching language entry.
                nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_WORK_" + roomData.m_iTypeKind);
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_GATE)
            {
                nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_GATE");
            }
            else if (roomData.m_iType == RoomManager.eROOM_TYPE_PRODUCT_ITEM)
            {
                nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_PRODUCT_ITEM");
            }
        }

        if (nowCharacterState == null)
        {
            nowCharacterState = LanguageManager.GetInst().GetText("CHARACTER_STATE_NORMAL");
        }

        return nowCharacterState;
    }

    public CitizenNamedData GetCitizenNamedData(int id)
    {
        for (int i = 0; i < m_lCitizenNamedDataList.Count; ++i)
        {
            if (m_lCitizenNamedDataList[i].m_iId == id)
            {
                return m_lCitizenNamedDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Keyed by cure count rather than by id.
    /// </summary>
    public MutationCureData GetMutationCureData(int count)
    {
        for (int i = 0; i < m_lMutationCureDataList.Count; ++i)
        {
            if (m_lMutationCureDataList[i].m_iCureCnt == count)
            {
                return m_lMutationCureDataList[i];
            }
        }

        return null;
    }

    public CitizenRareTypeData GetCitizenRareTypeData(int rareType)
    {
        for (int i=0; i<m_lCitizenRareTypeDataList.Count; ++i)
        {
            if (m_lCitizenRareTypeDataList[i].m_iRareType == rareType)
            {
                return m_lCitizenRareTypeDataList[i];
            }
        }

        return null;
    }

    public AbilityConData GetConData(int con)
    {
        for (int i=0; i<m_lAbilityConDataList.Count; ++i)
        {
            if (m_lAbilityConDataList[i].m_iValue == con)
            {
                return m_lAbilityConDataList[i];
            }
        }

        return null;
    }

    public AbilityLuckData GetLuckData(int luck)
    {
        for (int i = 0; i < m_lAbilityLuckDataList.Count; ++i)
        {
            if (m_lAbilityLuckDataList[i].m_iValue == luck)
            {
                return m_lAbilityLuckDataList[i];
            }
        }

        return null;
    }

    public AbilityStrData GetStrData(int str)
    {
        for (int i=0; i<m_lAbilityStrDataList.Count; ++i)
        {
            if (m_lAbilityStrDataList[i].m_iValue == str)
            {
                return m_lAbilityStrDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for an id that is not in the table, including 0, which is the no-desire value.
    /// </summary>
    public HappinessDesire GetDesire(int iId)
    {
        foreach (HappinessDesire tempData in m_lHappinessDesire)
        {
            if (tempData.m_iId == iId)
            {
                return tempData;
            }
        }

        return null;
    }

    public AbilityDexData GetDexData(int dex)
    {
        for (int i=0; i<m_lAbilityDexDataList.Count; ++i)
        {
            if (m_lAbilityDexDataList[i].m_iValue == dex)
            {
                return m_lAbilityDexDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Converts current HP to a percentage of max and returns the bonus of the last row whose m_iHp
    /// threshold does not exceed it, assuming the rows ascend. Example: HP 45 of 60 is 75%; with
    /// thresholds 0, 50 and 80 the scan from the end skips 80 and returns the bonus of the 50 row.
    /// Below every threshold it returns 0.
    /// </summary>
    public int GetPlusHappinessByHp(CharacterOwn characterOwn)
    {
        // The float cast keeps the division from truncating; with integer division 45 / 60 would
        // be 0.
        float hpRatio = (GetNowHp(characterOwn) / (float)GetMaxHp(characterOwn)) * 100;

        for (int i=m_lCitizenHpPlusHappiness.Count-1; i>=0; i--)
        {
            if (m_lCitizenHpPlusHappiness[i].m_iHp <= hpRatio)
            {
                return m_lCitizenHpPlusHappiness[i].m_iHappinessBonus;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same backward scan over m_lHappinessCreate: it returns the gold of the highest
    /// m_iHappinessRate not above rate, or 0 when rate is below all rows.
    /// </summary>
    public int GetCreateGoldByHappinessRate(int rate)
    {
        for (int i = m_lHappinessCreate.Count-1; i >= 0; i--)
        {
            if (m_lHappinessCreate[i].m_iHappinessRate <= rate)
            {
                return m_lHappinessCreate[i].m_iGold;
            }
        }
        
        return 0;
    }

    /// <summary>
    /// The level is the first row, in list order, whose m_iNextExp is greater than exp; past every
    /// threshold the last row's level is returned. Example: rows (1, 100), (2, 250) and (3, 500)
    /// give level 2 for exp 120 and level 3 for exp 600. An empty table makes the last-row access
    /// throw.
    /// </summary>
    public int GetCitizenLevelByExp(int exp)
    {
        CitizenLevelData tempData = null;

        for (int i=0; i<m_lCitizenLevelDataList.Count; ++i)
        {
            if (m_lCitizenLevelDataList[i].m_iNextExp > exp)
            {
                tempData = m_lCitizenLevelDataList[i];
                break;
            }
        }

        if (tempData != null)
        {
            return tempData.m_iLevel;
        }

        return m_lCitizenLevelDataList[m_lCitizenLevelDataList.Count - 1].m_iLevel;
    }

    public CitizenLevelData GetCitizenLevelData(int level)
    {
        for (int i = 0; i < m_lCitizenLevelDataList.Count; ++i)
        {
            if (m_lCitizenLevelDataList[i].m_iLevel == level)
            {
                return m_lCitizenLevelDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True only when exp reaches or passes every row's m_iNextExp; an empty table also gives true.
    /// </summary>
    public bool IsMaxLevel(int exp)
    {
        bool isMax = true;

        for (int i = 0; i < m_lCitizenLevelDataList.Count; ++i)
        {
            if (m_lCitizenLevelDataList[i].m_iNextExp > exp)
            {
                isMax = false;
                break;
            }
        }

        return isMax;
    }

    /// <summary>
    /// Broader than IsMaxLevel: it is also true when the matching row is the last one. With the
    /// rows above, exp 300 maps to level 3, the last row, so this returns true while
    /// IsMaxLevel(300) is false.
    /// </summary>
    public bool IsLastLevel(int exp)
    {
        CitizenLevelData tempData = null;

        for (int i = 0; i < m_lCitizenLevelDataList.Count; ++i)
        {
            if (m_lCitizenLevelDataList[i].m_iNextExp > exp)
            {
                tempData = m_lCitizenLevelDataList[i];
                break;
            }
        }

        if (tempData == null) return true;
        if (tempData.m_iLevel == m_lCitizenLevelDataList[m_lCitizenLevelDataList.Count - 1].m_iLevel) return true;

        return false;
    }

    public HairData GetHairData(int id)
    {
        for (int i = 0; i < m_lHairDataList.Count; ++i)
        {
            if (m_lHairDataList[i].m_iId == id)
            {
                return m_lHairDataList[i];
            }
        }

        return null;
    }

    public FaceData GetFaceData(int id)
    {
        for (int i = 0; i < m_lFaceDataList.Count; ++i)
        {
            if (m_lFaceDataList[i].m_iId == id)
            {
                return m_lFaceDataList[i];
            }
        }

        return null;
    }

    public CharacterGenData GetDefaultGenData(int id)
    {
        for (int i=0; i<m_lDefaultGenDataList.Count; ++i)
        {
            if (m_lDefaultGenDataList[i].m_iId == id)
            {
                return m_lDefaultGenDataList[i];
            }
        }

        return null;
    }

    public MutationGenData GetMutationGenData(int id)
    {
        for (int i = 0; i < m_lMutationGenDataList.Count; ++i)
        {
            if (m_lMutationGenDataList[i].m_iId == id)
            {
                return m_lMutationGenDataList[i];
            }
        }

        return null;
    }

    public CitizenGenData GetCitizenGenData(int id)
    {
        for (int i = 0; i < m_lCitizenGenDataList.Count; ++i)
        {
            if (m_lCitizenGenDataList[i].m_iId == id)
            {
                return m_lCitizenGenDataList[i];
            }
        }

        return null;
    }

    public void ChangeMutationToCitizen(CharacterOwn characterOwn)
    {

    }

    /// <summary>
    /// Sets grade 1, rolls the starting pollution level and rebuilds equipment from the
    /// MutationGenData row. m_pData must already exist and id must be in m_lMutationGenDataList.
    /// The have-item and rescue lists are replaced with new empty lists.
    /// </summary>
    public void CreateMutationGen(CharacterOwn characterOwn, int id)
    {
        MutationGenData mutationGenData = GetMutationGenData(id);

        characterOwn.m_pData.m_iGrade                 = 1;
        characterOwn.m_pData.m_iStartPollutionLevel   = SubUtill.GetTwoArrayRandomValue(mutationGenData.m_aStartPollutionLevel);
        characterOwn.m_lEquipItem                     = new List<ItemManager.Item>();

        int maskItemId = 0;
        // Random.Range(int, int) excludes its upper bound, so index Length is never drawn; the
        // Length check keeps the draw away from an empty pool.
        if (mutationGenData.m_aMaskId.Length != 0)
        {
            maskItemId = mutationGenData.m_aMaskId[Random.Range(0, mutationGenData.m_aMaskId.Length)];
        }
        // An id of 0, whether drawn from the pool or left over from an empty pool, means no mask
        // is equipped; the suit and bot steps below behave the same way.
        if (maskItemId != 0)
        {
            ItemManager.Item maskItem = new ItemManager.Item();
            maskItem.m_iId = maskItemId;
            maskItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(maskItem);
        }

        int suitItemId = 0;
        if (mutationGenData.m_aSuitId.Length != 0)
        {
            suitItemId = mutationGenData.m_aSuitId[Random.Range(0, mutationGenData.m_aSuitId.Length)];
        }
        if (suitItemId != 0)
        {
            ItemManager.Item suitItem = new ItemManager.Item();
            suitItem.m_iId = suitItemId;
            suitItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(suitItem);
        }

        characterOwn.m_lHaveItem                = new List<ItemManager.Item>();
        characterOwn.m_lRescueCharacter         = new List<CharacterOwn>();
    }

    /// <summary>
    /// Citizen counterpart of CreateMutationGen. It sets grade 2 and the rarity from the row, rolls
    /// each stat in its potential range, then equips at most one mask, suit and bot chosen the same
    /// way. The stats written here are base stats; equipment bonuses are added later by the
    /// CharacterOwn getters.
    /// </summary>
    public void CreateCitizenGen(CharacterOwn characterOwn, int id)
    {
        CitizenGenData citizenGenData = GetCitizenGenData(id);

        characterOwn.m_pData.m_iGrade                 = 2;
        characterOwn.m_pData.m_iRareType              = citizenGenData.m_iRareType;
        // The upper bound is exclusive: a range of {3, 7} yields 3, 4, 5 or 6.
        characterOwn.m_pData.m_iCon                   = UnityEngine.Random.Range(citizenGenData.m_aConPotentialRange[0], citizenGenData.m_aConPotentialRange[citizenGenData.m_aConPotentialRange.Length - 1]);
        characterOwn.m_pData.m_iDex                   = UnityEngine.Random.Range(citizenGenData.m_aDexPotentialRange[0], citizenGenData.m_aDexPotentialRange[citizenGenData.m_aDexPotentialRange.Length - 1]);
        characterOwn.m_pData.m_iStr                   = UnityEngine.Random.Range(citizenGenData.m_aStrPotentialRange[0], citizenGenData.m_aStrPotentialRange[citizenGenData.m_aStrPotentialRange.Length - 1]);
        characterOwn.m_pData.m_iLuck                  = UnityEngine.Random.Range(citizenGenData.m_aLuckPotentialRange[0], citizenGenData.m_aLuckPotentialRange[citizenGenData.m_aLuckPotentialRange.Length - 1]);
        characterOwn.m_lEquipItem                     = new List<ItemManager.Item>();

        int maskItemId = 0;
        if (citizenGenData.m_aMaskId.Length != 0)
        {
            maskItemId = citizenGenData.m_aMaskId[Random.Range(0, citizenGenData.m_aMaskId.Length)];
        }
        if (maskItemId != 0)
        {
            ItemManager.Item maskItem = new ItemManager.Item();
            maskItem.m_iId = maskItemId;
            maskItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(maskItem);
        }

        int suitItemId = 0;
        if (citizenGenData.m_aSuitId.Length != 0)
        {
            suitItemId = citizenGenData.m_aSuitId[Random.Range(0, citizenGenData.m_aSuitId.Length)];
        }
        if (suitItemId != 0)
        {
            ItemManager.Item suitItem = new ItemManager.Item();
            suitItem.m_iId = suitItemId;
            suitItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(suitItem);
        }

        // Only citizen generation has a bot pool; mutants get no bot here.
        int botItemId = 0;
        if (citizenGenData.m_aBotId.Length != 0)
        {
            botItemId = citizenGenData.m_aBotId[Random.Range(0, citizenGenData.m_aBotId.Length)];
        }
        if (botItemId != 0)
        {
            ItemManager.Item botItem = new ItemManager.Item();
            botItem.m_iId = botItemId;
            botItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(botItem);
        }

        characterOwn.m_lHaveItem                = new List<ItemManager.Item>();
        characterOwn.m_lRescueCharacter         = new List<CharacterOwn>();
    }

    /// <summary>
    /// Draws a name, sex, skin, hair, face and job for the generation id. Grade, stats and
    /// pollution are zeroed and left to CreateMutationGen or CreateCitizenGen. Returns null when
    /// the id has no row.
    /// </summary>
    public CharacterBaseData CreateCharacterBase(int id)
    {
        CharacterBaseData characterData = null;

        for (int i = 0; i < m_lDefaultGenDataList.Count; ++i)
        {
            if (m_lDefaultGenDataList[i].m_iId == id)
            {
                characterData = new CharacterBaseData();
                characterData.m_strName = GetRandomName();
                characterData.m_iSexType = m_lDefaultGenDataList[i].m_aSexType[Random.Range(0, m_lDefaultGenDataList[i].m_aSexType.Length)];
                characterData.m_iSkinColorId = m_lDefaultGenDataList[i].m_aSkinColor[Random.Range(0, m_lDefaultGenDataList[i].m_aSkinColor.Length)];

                // Retries random hair until one matches the drawn sex or is marked 3 (either sex).
                // The loop ends only on a match, so the hair table must hold a compatible row for
                // each sex the gen data can produce.
                while (true)
                {
                    int randHairId = m_lHairDataList[Random.Range(0, m_lHairDataList.Count)].m_iId;
                    if (GetHairData(randHairId).m_iSexType == characterData.m_iSexType || GetHairData(randHairId).m_iSexType == 3)
                    {
                        characterData.m_iHairId = randHairId;
                        break;
                    }
                }

                // Same retry for faces, with the same requirement on m_lFaceDataList.
                while (true)
                {
                    int randFaceId = m_lFaceDataList[Random.Range(0, m_lFaceDataList.Count)].m_iId;
                    if (GetFaceData(randFaceId).m_iSexType == characterData.m_iSexType || GetFaceData(randFaceId).m_iSexType == 3)
                    {
                        characterData.m_iFaceId = randFaceId;
                        break;
                    }
                }

                characterData.m_iJobId = m_lDefaultGenDataList[i].m_aJobId[Random.Range(0, m_lDefaultGenDataList[i].m_aJobId.Length)];
                // Left at 0 until CreateMutationGen or CreateCitizenGen sets 1 or 2.
                characterData.m_iGrade = 0;
                characterData.m_iCon = 0;
                characterData.m_iDex = 0;
                characterData.m_iStr = 0;
                characterData.m_iLuck = 0;
                characterData.m_iStartPollutionLevel = 0;

                // Stops at the first row with this id.
                break;
            }
        }

        return characterData;
    }

    /// <summary>
    /// Wraps CreateCharacterBase with an empty equipment list; m_pData is null for an unknown id.
    /// </summary>
    public TempCharacterOwn CreateTempCharacterOwn(int id)
    {
        TempCharacterOwn temp = new TempCharacterOwn();

        temp.m_pData = CreateCharacterBase(id);
        temp.m_lEquipItem = new List<ItemManager.Item>();

        return temp;
    }

    /// <summary>
    /// Removes only the first equipped item of the given type, optionally returning it to the
    /// inventory with its count. Breaking right after RemoveAt keeps the loop from reading shifted
    /// indices.
    /// </summary>
    public void RemoveEquipItemByType(CharacterOwn characterOwn, int iItemType, bool isGoInventory)
    {
        for (int i = 0; i < characterOwn.m_lEquipItem.Count; ++i)
        {
            if (ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_iType == iItemType)
            {
                if (isGoInventory)
                    InventoryManager.GetInst().AddItems(characterOwn.m_lEquipItem[i].m_iId, characterOwn.m_lEquipItem[i].m_iCount);

                characterOwn.m_lEquipItem.RemoveAt(i);
                break;
            }
        }
    }

    //  장비 아이템 교체
    public void EquipItem(CharacterOwn characterOwn, int id, bool isGoInventory)
    {
        // Freeing the slot of the same type first keeps one item per type when equipment changes
        // through this method. The old item goes to the inventory only if isGoInventory is true.
        RemoveEquipItemByType(characterOwn, ItemManager.GetInst().GetItemData(id).m_iType, isGoInventory);

        ItemManager.Item item   = new ItemManager.Item();
        item.m_iId              = id;
        item.m_iCount           = 1;

        characterOwn.m_lEquipItem.Add(item);

        // One unit of the new item is taken from the inventory regardless of isGoInventory.
        InventoryManager.GetInst().MinusItem(id, 1);
    }

    /// <summary>
    /// Sets the skin from sex, skin color and grade, then the hair attachment, and finally clears
    /// the mask, clothing, glove and shoe slots so only the bare body shows. SetEquipItemCostume
    /// adds equipment afterwards. Example: sex 2, skin 2 and grade 1 give the skin mu_asian_woman.
    /// </summary>
    public void SetBaseCostume(SkeletonAnimation skeletonAnim, CharacterBaseData characterData)
    {
        string sex = string.Empty;

        if (characterData.m_iSexType == 1) sex = "man";
        else sex = "woman";

        if (characterData.m_iSkinColorId == 1)
        {
            if (characterData.m_iGrade == 1)
                skeletonAnim.Skeleton.SetSkin("mu_caucasian_" + sex);
            else
                skeletonAnim.Skeleton.SetSkin("caucasian_" + sex);
        }
        else if (characterData.m_iSkinColorId == 2)
        {
            if (characterData.m_iGrade == 1)
                skeletonAnim.Skeleton.SetSkin("mu_asian_" + sex);
            else
                skeletonAnim.Skeleton.SetSkin("asian_" + sex);
        }
        else
        {
            if (characterData.m_iGrade == 1)
                skeletonAnim.Skeleton.SetSkin("mu_african_" + sex);
            else
                skeletonAnim.Skeleton.SetSkin("african_" + sex);
        }

        // Grade 1 hair uses the mutation resource name and grade 2 the citizen one; any other
        // grade with a hair id leaves the hair attachment unchanged. Hair id 0 removes the hair.
        if (characterData.m_iHairId != 0)
        {
            if (characterData.m_iGrade == 1)
                skeletonAnim.Skeleton.SetAttachment("hair", "hair/mu_hair_" + GetHairData(characterData.m_iHairId).m_strMutationResName);
            else if (characterData.m_iGrade == 2)
                skeletonAnim.Skeleton.SetAttachment("hair", "hair/hair_" + GetHairData(characterData.m_iHairId).m_strCitizenResName);
        }
        else
        {
            skeletonAnim.Skeleton.SetAttachment("hair", null);
        }

        skeletonAnim.Skeleton.SetAttachment("mask", null);
        skeletonAnim.Skeleton.SetAttachment("top_body", null);
        skeletonAnim.Skeleton.SetAttachment("top_arm_l", null);
        skeletonAnim.Skeleton.SetAttachment("top_arm_r", null);
        skeletonAnim.Skeleton.SetAttachment("top_shoulder_l", null);
        skeletonAnim.Skeleton.SetAttachment("top_shoulder_r", null);
        skeletonAnim.Skeleton.SetAttachment("pants_knee_l", null);
        skeletonAnim.Skeleton.SetAttachment("pants_knee_r", null);
        skeletonAnim.Skeleton.SetAttachment("pants_leg_l", null);
        skeletonAnim.Skeleton.SetAttachment("pants_leg_r", null);
        skeletonAnim.Skeleton.SetAttachment("gloves_l", null);
        skeletonAnim.Skeleton.SetAttachment("gloves_r", null);
        skeletonAnim.Skeleton.SetAttachment("shoes_l", null);
        skeletonAnim.Skeleton.SetAttachment("shoes_r", null);
    }

    /// <summary>
    /// Sets the face attachment from the grade's face resource plus the expression suffix. For
    /// resource name A and expression B a citizen gets face/A_B and a grade 1 character
    /// face/mu_A_B. Other grades change nothing.
    /// </summary>
    public void SetFaceCostume(SkeletonAnimation skeletonAnim, CharacterBaseData characterBaseData, string face)
    {
        if (characterBaseData.m_iGrade == 1)
            skeletonAnim.Skeleton.SetAttachment("face", "face/mu_" + GetFaceData(characterBaseData.m_iFaceId).m_strMutationResName + "_" + face);
        else if (characterBaseData.m_iGrade == 2)
            skeletonAnim.Skeleton.SetAttachment("face", "face/" + GetFaceData(characterBaseData.m_iFaceId).m_strCitizenResName + "_" + face);
    }

    /// <summary>
    /// Clears every equipment slot, then applies each item by its table type: type 2 dresses the
    /// top and pants from the suit's resource name, and type 3 sets the mask. Later items of the
    /// same type overwrite earlier ones.
    /// </summary>
    public void SetEquipItemCostume(SkeletonAnimation skeletonAnim, CharacterBaseData characterBaseData, List<ItemManager.Item> items)
    {
        skeletonAnim.Skeleton.SetAttachment("top_body", null);
        skeletonAnim.Skeleton.SetAttachment("top_arm_l", null);
        skeletonAnim.Skeleton.SetAttachment("top_arm_r", null);
        skeletonAnim.Skeleton.SetAttachment("top_shoulder_l", null);
        skeletonAnim.Skeleton.SetAttachment("top_shoulder_r", null);
        skeletonAnim.Skeleton.SetAttachment("pants_knee_l", null);
        skeletonAnim.Skeleton.SetAttachment("pants_knee_r", null);
        skeletonAnim.Skeleton.SetAttachment("pants_leg_l", null);
        skeletonAnim.Skeleton.SetAttachment("pants_leg_r", null);
        skeletonAnim.Skeleton.SetAttachment("gloves_l", null);
        skeletonAnim.Skeleton.SetAttachment("gloves_r", null);
        skeletonAnim.Skeleton.SetAttachment("shoes_l", null);
        skeletonAnim.Skeleton.SetAttachment("shoes_r", null);
        skeletonAnim.Skeleton.SetAttachment("mask", null);

        for (int i = 0; i < items.Count; ++i)
        {
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(items[i].m_iId);

            if (itemData.m_iType == 2)
            {
                string clothName = itemData.m_strResName;
                string matchSexName = string.Empty;

                // Sex-shared suits use the plain resource name for the body piece; others get m_
                // for sex 1 and w_ otherwise. Example: resource coat on a woman gives
                // top_body_w_coat. Only top_body uses this sex-specific name.
                if (ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId).m_isSexSharing)
                {
                    matchSexName = clothName;
                }
                else
                {
                    if (characterBaseData.m_iSexType == 1)
                    {
                        matchSexName = "m_" + clothName;
                    }
                    else
                    {
                        matchSexName = "w_" + clothName;
                    }
                }

                skeletonAnim.Skeleton.SetAttachment("top_body", "clothes/top_" + clothName + "/top_body_" + matchSexName);
                skeletonAnim.Skeleton.SetAttachment("top_arm_l", "clothes/top_" + clothName + "/top_arm_l_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("top_arm_r", "clothes/top_" + clothName + "/top_arm_r_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("top_shoulder_l", "clothes/top_" + clothName + "/top_shoulder_l_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("top_shoulder_r", "clothes/top_" + clothName + "/top_shoulder_r_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("pants_knee_l", "clothes/pants_" + clothName + "/pants_knee_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("pants_knee_r", "clothes/pants_" + clothName + "/pants_knee_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("pants_leg_l", "clothes/pants_" + clothName + "/pants_leg_" + clothName);
                skeletonAnim.Skeleton.SetAttachment("pants_leg_r", "clothes/pants_" + clothName + "/pants_leg_" + clothName);

                // Grade 2 characters also get a backpack, gloves and shoes named after the suit.
                if (characterBaseData.m_iGrade == 2)
                {
                    skeletonAnim.Skeleton.SetAttachment("backpack", "backpack/backpack_" + clothName);
                    skeletonAnim.Skeleton.SetAttachment("gloves_l", "gloves/gloves_" + clothName + "/gloves_l_" + clothName);
                    skeletonAnim.Skeleton.SetAttachment("gloves_r", "gloves/gloves_" + clothName + "/gloves_r_" + clothName);
                    skeletonAnim.Skeleton.SetAttachment("shoes_l", "shoes/shoes_" + clothName);
                    skeletonAnim.Skeleton.SetAttachment("shoes_r", "shoes/shoes_" + clothName);
                }
            }
            else if (itemData.m_iType == 3)
            {
                // Grade 1 uses mu_mask_ resources and every other grade uses mask_.
                if (characterBaseData.m_iGrade == 1)
                    skeletonAnim.Skeleton.SetAttachment("mask", "mask/mu_mask_" + itemData.m_strResName);
                else
                    skeletonAnim.Skeleton.SetAttachment("mask", "mask/mask_" + itemData.m_strResName);
            }
        }
    }

    /// <summary>
    /// Joins a random first and last name with a space, removing carriage returns from the list
    /// entries so they do not end up inside the name.
    /// </summary>
    private string GetRandomName()
    {
        return m_lFirstNameList[Random.Range(0, m_lFirstNameList.Count)].Replace("\r", string.Empty) + " " + m_lLastNameList[Random.Range(0, m_lLastNameList.Count)].Replace("\r", string.Empty);
    }

    /// <summary>
    /// Sums DEFAULT_MAX_HP from the GlobalManager constants, the level's m_iPlusHp and the Con
    /// row's HP bonus for con including equipment. Example: default 100, level bonus 20 and Con row
    /// +15 give 135. int.Parse throws if the constant is not an integer string.
    /// </summary>
    public int GetMaxHp(CharacterOwn character)
    {
        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_HP")) + GetLevelPlusHp(character) + GetConData(character.GetCon()).m_iPlusHp;
    }

    private int GetLevelPlusHp(CharacterOwn character)
    {
        return GetCitizenLevelData(GetCitizenLevelByExp(character.GetExp())).m_iPlusHp;
    }

    /// <summary>
    /// Sums DEFAULT_MAX_RP, the level's m_iPlusRp and the m_iPlusRp of an equipped suit and mask;
    /// bots add nothing.
    /// </summary>
    public int GetMaxRp(CharacterOwn character)
    {
        int rpPlus = 0;

        for (int i = 0; i < character.m_lEquipItem.Count; ++i)
        {
            if (ItemManager.GetInst().GetItemData(character.m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_SUIT)
            {
                rpPlus += ItemManager.GetInst().GetSuitItemDataByItemId(character.m_lEquipItem[i].m_iId).m_iPlusRp;
            }
            else if (ItemManager.GetInst().GetItemData(character.m_lEquipItem[i].m_iId).m_iType == ItemManager.eTYPE_ITEM_MASK)
            {
                rpPlus += ItemManager.GetInst().GetMaskItemDataByItemId(character.m_lEquipItem[i].m_iId).m_iPlusRp;
            }
        }

        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_RP")) + GetCitizenLevelData(GetCitizenLevelByExp(character.GetExp())).m_iPlusRp + rpPlus;
    }

    /// <summary>
    /// Returns the same DEFAULT_SPEED constant for every character; the parameter is not read.
    /// </summary>
    public int GetMaxSpeed(CharacterOwn character)
    {
        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_SPEED"));
    }

    /// <summary>
    /// The carry limit is DEFAULT_MAX_ITEM plus the Str row's bonus; the auto-explore variant below
    /// uses its own constant and column.
    /// </summary>
    public int GetItemMaxCount(CharacterOwn character)
    {
        return int.Parse(GlobalManager.GetInst().GetConstValue("DEFAULT_MAX_ITEM")) + GetStrData(character.GetStr()).m_iPlusGetItemMaxCnt;
    }

    public int GetAutoItemMaxCount(CharacterOwn character)
    {
        return int.Parse(GlobalManager.GetInst().GetConstValue("AUTO_DEFAULT_MAX_ITEM")) + GetStrData(character.GetStr()).m_iAutoPlusGetItemMaxCnt;
    }

    /// <summary>
    /// The avoid rate comes from the Dex row for the equipment-inclusive dex.
    /// </summary>
    public int GetAvoid(CharacterOwn character)
    {
        return GetDexData(character.GetDex()).m_iAvoidRate;
    }

    //  현재 등급의 노동자/변종체 수
    public int GetNowCharacterCount(int grade)
    {
        int totalCnt = 0;

        // Counts PlayerManager's active list only; waiting and rescued characters are not
        // included.
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == grade)
                totalCnt++;
        }

        return totalCnt;
    }

    /// <summary>
    /// A cure step is ready once the time since m_iSlotStartTime reaches the cure time of step
    /// m_iCureCount + 1. Example: a slot started at 1000 with cure time 600 is ready from server
    /// time 1600 on. A row for that next count must exist.
    /// </summary>
    public bool GetIsCure(CharacterOwn character)
    {
        if (SubUtill.GetServerTime() - character.m_iSlotStartTime >= GetMutationCureData(character.m_iCureCount+1).m_iCureTime)
        {
            return true;
        }

        return false;
    }

    //  현재 행복도를 구해온다
    private int GetNowHappiness(CharacterOwn characterOwn)
    {
        // Happiness is the BASIC_HAPPINESS constant plus several bonuses: room work happiness when
        // the room's job matches the character's job, the room level's bonus, the HP bonus and the
        // active desire's bonus. The sum is clamped to 0..MAX_HAPPINESS. Example: basic 50, job
        // match +10, level +5, HP +0 and desire -20 give 45.
        int retVal = 0;

        if (RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId) != null)
        {
            //  쉘터 시설 공통 업무 행복도
            int roomId = RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId).m_iShelterRoomId;

            //  지향직업과 업무시설의 업무가 일치할 경우 업무 행복도 추가
            if (RoomManager.GetInst().GetRoomData(roomId).m_iRelationJobId == characterOwn.m_pData.m_iJobId)
            {
                retVal += RoomManager.GetInst().GetRoomData(roomId).m_iPlusHappiness;
            }

            //  시설 업무 레벨에 따른 행복도
            RoomManager.RoomFloorData roomFloorData = RoomManager.GetInst().GetIsCharacterFloorData(characterOwn.m_iId);
            retVal += RoomManager.GetInst().GetRoomNowLevelData(roomFloorData).m_iPlusHappiness;
        }

        //  체력 행복도 추가
        retVal += GetPlusHappinessByHp(characterOwn);

        //  욕구 충족도에 따른 행복도 추가
        if (characterOwn.m_iDesireId != 0)
        {
            retVal += GetDesire(characterOwn.m_iDesireId).m_iPlusHappiness;
        }

        // Clamp step: a total of -5 returns 0, and a total above MAX_HAPPINESS returns that
        // maximum.
        if ((int.Parse(GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS")) + retVal) < 0)
        {
            return 0;
        }
        else if ((int.Parse(GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS")) + retVal) > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_HAPPINESS")))
        {
            return int.Parse(GlobalManager.GetInst().GetConstValue("MAX_HAPPINESS"));
        }
        else
        {
            return (int.Parse(GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS")) + retVal);
        }
    }

    /// <summary>
    /// Grade 1 characters report 0. Others give happiness as a rounded percentage of MAX_HAPPINESS;
    /// for example 37 of 80 is 0.4625, returned as 46.
    /// </summary>
    public int GetNowHappinessRate(CharacterOwn characterOwn)
    {
        if (characterOwn.m_pData.m_iGrade == 1) return 0;

        float retVal = (GetNowHappiness(characterOwn) / float.Parse(GlobalManager.GetInst().GetConstValue("MAX_HAPPINESS")));

        return Mathf.RoundToInt(retVal * 100f);
    }

    /// <summary>
    /// Only exact equality counts: the cure is complete when the number of cures performed equals
    /// the starting pollution level.
    /// </summary>
    public bool GetIsCureComplete(CharacterOwn character)
    {
        if (character.m_iCureCount == character.m_pData.m_iStartPollutionLevel)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Confirmed HP plus local m_iPlusHp, capped at GetMaxHp. Example: HP 90 + 20 with max 100
    /// gives 100.
    /// </summary>
    public int GetNowHp(CharacterOwn characterOwn)
    {
        if (characterOwn.m_iHp + characterOwn.m_iPlusHp > GetMaxHp(characterOwn))
        {
            return GetMaxHp(characterOwn);
        }
        else
        {
            return characterOwn.m_iHp + characterOwn.m_iPlusHp;
        }
    }

    /// <summary>
    /// Confirmed exp plus m_iPlusExp, capped at m_iNextExp of the level taken from confirmed exp
    /// alone, so pending experience cannot pass the next threshold. Example: exp 90 + 30 with next
    /// threshold 100 gives 100.
    /// </summary>
    public int GetNowExp(CharacterOwn characterOwn)
    {
        if (characterOwn.GetExp() + characterOwn.m_iPlusExp > GetCitizenLevelData(GetCitizenLevelByExp(characterOwn.GetExp())).m_iNextExp)
        {
            return GetCitizenLevelData(GetCitizenLevelByExp(characterOwn.GetExp())).m_iNextExp;
        }
        else
        {
            return characterOwn.GetExp() + characterOwn.m_iPlusExp;
        }
    }

    public int GetNowRp(CharacterOwn characterOwn)
    {
        return characterOwn.m_iRp;
    }

    /// <summary>
    /// Maps the desire's type to a title text key; a type outside the four cases returns an empty
    /// string. The id must exist in the desire table.
    /// </summary>
    public string GetDesireTitleText(int iDesireId)
    {
        HappinessDesire tempData = GetDesire(iDesireId);

        switch (tempData.m_eDesireType)
        {
            case DesireType.eLevelUp:
                return LanguageManager.GetInst().GetText("DESIRE_LEVEL_UP");
            case DesireType.eExploreTime:
                return LanguageManager.GetInst().GetText("DESIRE_EXPLORE");
            case DesireType.eSpecificEnemyKill:
                return LanguageManager.GetInst().GetText("DESIRE_KILL_MONSTER");
            case DesireType.eRescueMutant:
                return LanguageManager.GetInst().GetText("DESIRE_RESCUE_MUTATION");
        }

        return string.Empty;
    }

    /// <summary>
    /// The three counted types pass m_iDesireRef as the text argument; for example a kill desire
    /// with m_iDesireRef 5 reads MONSTER_KILL with 5.
    /// </summary>
    public string GetDesireBodyText(int iDesireId)
    {
        HappinessDesire tempData = GetDesire(iDesireId);

        switch (tempData.m_eDesireType)
        {
            case DesireType.eLevelUp:
                return LanguageManager.GetInst().GetText("CITIZEN_LEVEL_UP");
            case DesireType.eExploreTime:
                return LanguageManager.GetInst().GetText("EXPLORE_TIME_PROGRESS", tempData.m_iDesireRef.ToString());
            case DesireType.eSpecificEnemyKill:
                return LanguageManager.GetInst().GetText("MONSTER_KILL", tempData.m_iDesireRef.ToString());
            case DesireType.eRescueMutant:
                return LanguageManager.GetInst().GetText("RESCUE_MUTATION", tempData.m_iDesireRef.ToString());
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds a CharacterOwn from one server character object. Every key read directly must be
    /// present; only itemSuitId, itemMaskId and itemBotId are optional. isExplore true maps to
    /// eEXPLORE, and equipment is rebuilt in suit, mask, bot order.
    /// </summary>
    public CharacterOwn CreateCharacterOwn(JsonObjectCollection character)
    {
        CharacterOwn characterOwn           = new CharacterOwn();
        characterOwn.m_pData                = new CharacterBaseData();
        characterOwn.m_pData.m_strName      = character["name"].GetValue().ToString();
        characterOwn.m_pData.m_iRareType    = int.Parse(character["rareType"].GetValue().ToString());
        characterOwn.m_pData.m_iSexType     = int.Parse(character["sexType"].GetValue().ToString());
        characterOwn.m_pData.m_iSkinColorId = int.Parse(character["skinColorId"].GetValue().ToString());
        characterOwn.m_pData.m_iHairId      = int.Parse(character["hairId"].GetValue().ToString());
        characterOwn.m_pData.m_iFaceId      = int.Parse(character["faceId"].GetValue().ToString());
        characterOwn.m_pData.m_iJobId       = int.Parse(character["jobId"].GetValue().ToString());
        characterOwn.m_pData.m_iGrade       = int.Parse(character["grade"].GetValue().ToString());
        characterOwn.m_pData.m_iCon         = int.Parse(character["con"].GetValue().ToString());
        characterOwn.m_pData.m_iDex         = int.Parse(character["dex"].GetValue().ToString());
        characterOwn.m_pData.m_iStr         = int.Parse(character["str"].GetValue().ToString());
        characterOwn.m_pData.m_iLuck        = int.Parse(character["luck"].GetValue().ToString());
        characterOwn.m_pData.m_iStartPollutionLevel    = int.Parse(character["pollutionLevel"].GetValue().ToString());
        characterOwn.m_iId                              = int.Parse(character["srl"].GetValue().ToString());
        characterOwn.m_iCureCount           = int.Parse(character["cureCnt"].GetValue().ToString());
        characterOwn.m_iHp                  = int.Parse(character["hp"].GetValue().ToString());
        characterOwn.m_iRp                  = int.Parse(character["rp"].GetValue().ToString());
        // The slot timer starts stopped; ParseCharacterData decides from the room type whether it
        // runs.
        characterOwn.m_isSlotStart          = false;
        characterOwn.m_iSlotStartTime       = int.Parse(character["shelterRoomTaskStartTs"].GetValue().ToString());
        characterOwn.m_iExploreWaitType     = bool.Parse(character["isExplore"].GetValue().ToString()) ? (int)CHARACTER_EXPLORE_WAIT_TYPE.eEXPLORE : (int)CHARACTER_EXPLORE_WAIT_TYPE.eNONE;
        characterOwn.m_iProductItemRecipeId = int.Parse(character["itemRecipeId"].GetValue().ToString());
        characterOwn.m_iLastQuestId         = int.Parse(character["lastExploreMapId"].GetValue().ToString());
        characterOwn.m_lEquipItem           = new List<ItemManager.Item>();
        characterOwn.m_iDesireId            = int.Parse(character["desireId"].GetValue().ToString());
        characterOwn.m_iDesireCnt           = int.Parse(character["desireCnt"].GetValue().ToString());
        characterOwn.m_iNamedId = int.Parse(character["citizenNamedId"].GetValue().ToString());
        characterOwn.SetExp(int.Parse(character["exp"].GetValue().ToString()));

        // Loading a named citizen marks its collection entry, so the named table must contain this
        // id.
        if (characterOwn.m_iNamedId != 0)
        {
            if (GetCitizenNamedData(characterOwn.m_iNamedId).m_isCollect == false)
            {
                GetCitizenNamedData(characterOwn.m_iNamedId).m_isCollect = true;
            }
        }

        int itemSuitId = 0;
        int itemMaskId = 0;
        int itemBotId = 0;
        // An absent key and a value of 0 both mean nothing of that type is equipped.
        if (character["itemSuitId"] != null) itemSuitId = int.Parse(character["itemSuitId"].GetValue().ToString());
        if (character["itemMaskId"] != null) itemMaskId = int.Parse(character["itemMaskId"].GetValue().ToString());
        if (character["itemBotId"] != null) itemBotId   = int.Parse(character["itemBotId"].GetValue().ToString());

        if (itemSuitId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemSuitId;
            tempItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(tempItem);
        }

        if (itemMaskId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemMaskId;
            tempItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(tempItem);
        }

        if (itemBotId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemBotId;
            tempItem.m_iCount = 1;
            characterOwn.m_lEquipItem.Add(tempItem);
        }

        characterOwn.m_lHaveItem            = new List<ItemManager.Item>();
        characterOwn.m_lRescueCharacter     = new List<CharacterOwn>();

        return characterOwn;
    }

    /// <summary>
    /// Refreshes rarity, grade, stats, HP and RP of an existing character from server data;
    /// ParseCitizenChanageData calls it. Unlike CreateCharacterOwn, it requires all three equipment
    /// keys. The slot timer and explore wait are reset, and the have-item and rescue lists are
    /// emptied.
    /// </summary>
    public void UpdateCharacterOwn(CharacterOwn character, JsonObjectCollection data)
    {
        character.m_pData.m_iRareType           = int.Parse(data["rareType"].GetValue().ToString());
        character.m_pData.m_iGrade              = int.Parse(data["grade"].GetValue().ToString());
        character.m_pData.m_iCon                = int.Parse(data["con"].GetValue().ToString());
        character.m_pData.m_iDex                = int.Parse(data["dex"].GetValue().ToString());
        character.m_pData.m_iStr                = int.Parse(data["str"].GetValue().ToString());
        character.m_pData.m_iLuck               = int.Parse(data["luck"].GetValue().ToString());
        character.m_iHp                         = int.Parse(data["hp"].GetValue().ToString());
        character.m_iRp                         = int.Parse(data["rp"].GetValue().ToString());
        character.m_isSlotStart                 = false;
        character.m_iSlotStartTime              = 0;
        character.m_iExploreWaitType            = (int)CHARACTER_EXPLORE_WAIT_TYPE.eNONE;
        // Equipment is cleared and rebuilt so that items from before the update do not remain.
        character.m_lEquipItem.Clear();

        int itemSuitId = int.Parse(data["itemSuitId"].GetValue().ToString());
        int itemMaskId = int.Parse(data["itemMaskId"].GetValue().ToString());
        int itemBotId = int.Parse(data["itemBotId"].GetValue().ToString());

        if (itemSuitId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemSuitId;
            tempItem.m_iCount = 1;
            character.m_lEquipItem.Add(tempItem);
        }

        if (itemMaskId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemMaskId;
            tempItem.m_iCount = 1;
            character.m_lEquipItem.Add(tempItem);
        }

        if (itemBotId != 0)
        {
            ItemManager.Item tempItem = new ItemManager.Item();
            tempItem.m_iId = itemBotId;
            tempItem.m_iCount = 1;
            character.m_lEquipItem.Add(tempItem);
        }

        character.m_lHaveItem.Clear();
        character.m_lRescueCharacter.Clear();
    }

    /// <summary>
    /// Handles a completed conversion. It frees the character's work slot, refreshes its data from
    /// data["character"], logs analytics and moves it from the active list to the waiting list. It
    /// then counts one CureMutant mission step even if no character matched.
    /// </summary>
    public void ParseCitizenChanageData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        bool isDetect = false;

        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
        {
            RoomManager.RoomFloorData roomFloorData = RoomManager.GetInst().m_lRoomFloorData[i];

            foreach (KeyValuePair<int, CharacterOwn> item in roomFloorData.m_dWorkSlotList)
            {
                if (item.Value.m_iId == int.Parse(request["characterSrl"].ToString()))
                {
                    // Leaving the foreach right after Remove is required; continuing to enumerate
                    // a Dictionary after changing it throws InvalidOperationException.
                    roomFloorData.m_dWorkSlotList.Remove(item.Key);
                    isDetect = true;
                    break;
                }
            }

            // The floor scan stops after the first removal.
            if (isDetect) break;
        }

        for (int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                //  캐릭터 데이터 갱신
                UpdateCharacterOwn(PlayerManager.GetInst().m_lCharacterList[i], (JsonObjectCollection)data["character"]);

                //  변종체 정화 완료 리텐션 로그
                AnalyticsManager.GetInst().RetentionCitizenGet("MutationChange", PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iRareType);

                // The character is added to the waiting list before it is removed from
                // m_lCharacterList, and break follows because RemoveAt shifts the indices.
                PlayerManager.GetInst().m_lWaitCharacterList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
                PlayerManager.GetInst().m_lCharacterList.RemoveAt(i);
                break;
            }
        }

        //  변종체 정화 미션 업데이트
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.CureMutant, 0, 1);
    }

    /// <summary>
    /// Distributes the server's character array into the caller's lists in two passes. The first
    /// pass creates inside characters, adding them to pCList, to pEList when waiting to explore,
    /// and to their room slot, plus outside characters without an owner for pWList. The second pass
    /// attaches each owned character to its owner in pCList, which is why it runs only after every
    /// owner exists. Characters whose owner is not in pCList are not stored.
    /// </summary>
    public void ParseCharacterData(JsonArrayCollection datas, List<CharacterOwn> pCList, List<CharacterOwn> pEList, List<CharacterOwn> pWList, List<RoomManager.RoomFloorData> pRoomFloorData)
    {
        for (int i=0; i<datas.Count; ++i)
        {
            JsonObjectCollection character = (JsonObjectCollection)datas[i];

            //  쉘터에 입장해 있는 경우
            if (bool.Parse(character["isInside"].GetValue().ToString()))
            {
                CharacterOwn tempCharacter = CreateCharacterOwn(character);

                int tempShelterFloorId = int.Parse(character["shelterFloorId"].GetValue().ToString());
                int tempShelterRoomSlot = int.Parse(character["shelterRoomSlot"].GetValue().ToString());

                // A floor or slot value of 0 means the character is not placed in a room.
                if (tempShelterFloorId != 0 && tempShelterRoomSlot != 0)
                {
                    //  시설이 아이템 제작이면 레시피가 할당이 되어있어야 작업 시간이 돌아간다
                    if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetRoomFloorData(pRoomFloorData, tempShelterFloorId).m_iShelterRoomId).m_iType == 5)
                    {
                        if (tempCharacter.m_iProductItemRecipeId == 0)
                        {
                            tempCharacter.m_isSlotStart = false;
                        }
                        else
                        {
                            tempCharacter.m_isSlotStart = true;
                        }
                    }
                    else
                    {
                        tempCharacter.m_isSlotStart = true;
                    }

                    // Dictionary.Add throws if two characters report the same slot on one floor.
                    RoomManager.GetInst().GetRoomFloorData(pRoomFloorData, tempShelterFloorId).m_dWorkSlotList.Add(tempShelterRoomSlot, tempCharacter);
                }

                if (tempCharacter.m_iExploreWaitType != (int)CHARACTER_EXPLORE_WAIT_TYPE.eNONE)
                {
                    pEList.Add(tempCharacter);
                }

                pCList.Add(tempCharacter);
            }
            //  외부에 존재하고 구출자가 없는 경우
            else if (int.Parse(character["ownerSrl"].GetValue().ToString()) == 0)
            {
                // Unowned outside characters go to the waiting list; owned ones are handled in the
                // second pass.
                pWList.Add(CreateCharacterOwn(character));
            }
        }

        for (int i=0; i<datas.Count; ++i)
        {
            JsonObjectCollection character = (JsonObjectCollection)datas[i];

            // ownerSrl holds the rescuer's serial; 0 means no rescuer.
            int resque = int.Parse(character["ownerSrl"].GetValue().ToString());

            if (resque != 0)
            {
                for (int j=0; j<pCList.Count; ++j)
                {
                    if (pCList[j].m_iId == resque)
                    {
                        pCList[j].m_lRescueCharacter.Add(CreateCharacterOwn(character));
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the server's view of a character leaving to explore. Optional hp, exp, isExplore and
    /// lastExploreMapId fields are copied when present. The character then leaves its room and
    /// becomes the selected character. The challenge flag is set from the request's playType: 1 is
    /// a normal run and any other value a challenge.
    /// </summary>
    public void ParseExploreStart(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                if (character["hp"] != null)
                {
                    PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(character["hp"].GetValue().ToString());
                    PlayerManager.GetInst().m_lCharacterList[i].m_iPlusHp = 0;
                }

                if (character["exp"] != null)
                {
                    // The level is computed before and after SetExp so that a level-up caused by
                    // the new exp can be logged; pending m_iPlusExp is reset to 0 because the
                    // server value replaces it.
                    int beforeLevel = GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());
                    PlayerManager.GetInst().m_lCharacterList[i].SetExp(int.Parse(character["exp"].GetValue().ToString()));
                    PlayerManager.GetInst().m_lCharacterList[i].m_iPlusExp = 0;

                    int afterLevel = GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[i].GetExp());

                    //  시민 레벨업 리텐션 로그
                    if (beforeLevel < afterLevel)
                    {
                        AnalyticsManager.GetInst().RetentionCitizenLevelUp("ShelterEntry", afterLevel);
                    }
                }

                if (character["isExplore"] != null)
                {
                    // Here isExplore maps to eINTENSIONALLY, unlike eEXPLORE in
                    // CreateCharacterOwn, and the character is appended to the explore wait list.
                    PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType = bool.Parse(character["isExplore"].GetValue().ToString()) ? (int)CHARACTER_EXPLORE_WAIT_TYPE.eINTENSIONALLY : (int)CHARACTER_EXPLORE_WAIT_TYPE.eNONE;

                    if (PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType == (int)CHARACTER_EXPLORE_WAIT_TYPE.eINTENSIONALLY)
                    {
                        PlayerManager.GetInst().m_lExploreWaitList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
                    }
                }

                if (character["lastExploreMapId"] != null)
                {
                    PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId = int.Parse(character["lastExploreMapId"].GetValue().ToString());
                }

                RoomManager.GetInst().RemoveCitizenFromRoom(PlayerManager.GetInst().m_lCharacterList[i]);

                PlayerManager.GetInst().m_pSelectCharacter = PlayerManager.GetInst().m_lCharacterList[i];
                // The quest id comes from the currently selected map, not from the response.
                PlayerManager.GetInst().m_iLastQuestId = MapManager.GetInst().GetNowSelectMap().m_iId;

                break;
            }
        }

        if (int.Parse(request["playType"].ToString()) == 1)
        {
            PlayerManager.GetInst().m_isChallengeExplore = false;
        }
        else
        {
            PlayerManager.GetInst().m_isChallengeExplore = true;
        }
    }

    /// <summary>
    /// Applies exploration results: challenge time and stars, clear rewards and map clear state,
    /// returned HP and RP, picked-up items from the request, killed monsters and rescued
    /// characters. It then saves mission progress and sets m_isEndExplore. Both clear flags are
    /// reset first so that a run without clearRewards leaves them false.
    /// </summary>
    public void ParseExploreExit(JsonObjectCollection data, Dictionary<string, object> request)
    {
        PlayerManager.GetInst().m_isAllClear = false;
        PlayerManager.GetInst().m_isClear = false;

        if (data["challenge"] != null)
        {
            JsonObjectCollection challenge = (JsonObjectCollection)data["challenge"];
            MapManager.GetInst().GetNowSelectMap().m_iNowChallengeRecord = int.Parse(challenge["time"].GetValue().ToString());
            MapManager.GetInst().GetNowSelectMap().m_iNowStar = int.Parse(challenge["star"].GetValue().ToString());
        }

        if (data["clearRewards"] != null)
        {
            RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["clearRewards"]);

            MapManager.GetInst().GetNowSelectMap().m_isClear = true;
            MapManager.GetInst().ThemaClearCheck();
            PlayerManager.GetInst().m_isClear = true;

            int bossCount = 0;
            int nowCount = 0;

            // All-clear means every active map with a non-zero boss rate is cleared; when no such
            // map exists, 0 equals 0 and the flag is set as well.
            for (int i=0; i<MapManager.GetInst().m_lMapDataList.Count; ++i)
            {
                if (MapManager.GetInst().m_lMapDataList[i].m_iBossRate != 0 && MapManager.GetInst().m_lMapDataList[i].m_isActive)
                {
                    bossCount += 1;

                    if (MapManager.GetInst().m_lMapDataList[i].m_isClear)
                    {
                        nowCount += 1;
                    }
                }
            }

            if(bossCount == nowCount)
            {
                PlayerManager.GetInst().m_isAllClear = true;
            }
        }


        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                JsonObjectCollection character = (JsonObjectCollection)data["character"];

                PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(character["hp"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iRp = int.Parse(character["rp"].GetValue().ToString());
                // Have-items are replaced rather than merged: the list is cleared and rebuilt from
                // the request's pickupItems.
                PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Clear();

                if (request.ContainsKey("pickupItems"))
                {
                    JsonTextParser parser = new JsonTextParser();
                    // The request object is serialized with MiniJSON and parsed again with
                    // System.Net.Json, so it can be read as a JsonArrayCollection.
                    JsonArrayCollection pickupItems = (JsonArrayCollection)parser.Parse(MiniJSON.Json.Serialize(request["pickupItems"]));

                    for (int j = 0; j < pickupItems.Count; ++j)
                    {
                        JsonObjectCollection pickupItem = (JsonObjectCollection)pickupItems[j];
                        ItemManager.Item tempItem = new ItemManager.Item();
                        tempItem.m_iId = int.Parse(pickupItem["itemId"].GetValue().ToString());
                        tempItem.m_iCount = int.Parse(pickupItem["cnt"].GetValue().ToString());

                        PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Add(tempItem);
                    }
                }
            }
        }

        if (request.ContainsKey("killMonsterIds"))
        {
            JsonTextParser parser = new JsonTextParser();
            JsonArrayCollection killMonsterIds = (JsonArrayCollection)parser.Parse(MiniJSON.Json.Serialize(request["killMonsterIds"]));

            // Every monster table row is checked against the killed ids and marked killed on a
            // match; ids not in the table are ignored.
            for (int i = 0; i < MonsterManager.GetInst().m_lMonsterDataList.Count; ++i)
            {
                for (int j = 0; j < killMonsterIds.Count; ++j)
                {
                    if (MonsterManager.GetInst().m_lMonsterDataList[i].m_iId == int.Parse(killMonsterIds[j].GetValue().ToString()))
                    {
                        MonsterManager.GetInst().m_lMonsterDataList[i].m_isKill = true;
                        break;
                    }
                }
            }
        }

        if (data["onPickupCharacters"] != null)
        {
            JsonArrayCollection onPickupCharacters = (JsonArrayCollection)data["onPickupCharacters"];

            for (int i = 0; i < onPickupCharacters.Count; ++i)
            {
                JsonObjectCollection civilian = (JsonObjectCollection)onPickupCharacters[i];

                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList.Count; ++j)
                {
                    // Each rescued character is attached to the active character whose id equals
                    // its ownerSrl; without a match it is dropped.
                    if (PlayerManager.GetInst().m_lCharacterList[j].m_iId == int.Parse(civilian["ownerSrl"].GetValue().ToString()))
                    {
                        PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter.Add(CreateCharacterOwn(civilian));
                        break;
                    }
                }
            }
        }

        MissionManager.GetInst().SaveMissionProgressAfterExplore();
        PlayerManager.GetInst().m_isEndExplore = true;
    }

    /// <summary>
    /// Copies the server's cure count and new task start time, which restarts the GetIsCure timer
    /// for the next step.
    /// </summary>
    public void ParseCureData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_iCureCount = int.Parse(character["cureCnt"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(character["shelterRoomTaskStartTs"].GetValue().ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Refills RP to GetMaxRp for the character in request["srl"], then reports total AP and DP to
    /// two leaderboards, as several other Parse methods do after stat changes.
    /// </summary>
    public void ParseCureRpData(Dictionary<string, object> request)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_iRp = GetMaxRp(PlayerManager.GetInst().m_lCharacterList[i]);
                break;
            }
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// Refills RP only for grade 2 characters that are not on auto exploration; all others keep
    /// their RP.
    /// </summary>
    public void ParseAllCureRpData()
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2 && !MapManager.GetInst().IsAutoExploreCharacter(PlayerManager.GetInst().m_lCharacterList[i].m_iId))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_iRp = GetMaxRp(PlayerManager.GetInst().m_lCharacterList[i]);
            }
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// Finishes a reported exploration by first unlocking the reported recipes. Then, for the
    /// character in request["srl"], it removes it from the explore wait list and moves its carried
    /// items into the inventory while updating item missions. Its rescued characters go to the
    /// waiting list, rescue missions and desires are updated, and both carried lists are emptied.
    /// </summary>
    public void ParseReportExploreData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        //  루트 보상이 있는 경우
        if (data["onItemRecipeIds"] != null)
        {
            JsonArrayCollection onItemRecipeIds = (JsonArrayCollection)data["onItemRecipeIds"];

            //  New 보상 클리어
            ItemManager.GetInst().m_lNewItemRecipeDataList.Clear();

            for (int i = 0; i < onItemRecipeIds.Count; ++i)
            {
                bool isDetect = false;
                int iRecipeId = int.Parse(onItemRecipeIds[i].GetValue().ToString());

                // A recipe counts as new when it is not already unlocked in m_lItemRecipeDataList;
                // this check runs before ParseRecipeData processes the same ids.
                for (int j = 0; j < ItemManager.GetInst().m_lItemRecipeDataList.Count; ++j)
                {
                    if (ItemManager.GetInst().m_lItemRecipeDataList[j].m_iId == iRecipeId && ItemManager.GetInst().m_lItemRecipeDataList[j].m_isLock == false)
                    {
                        isDetect = true;
                        break;
                    }
                }

                if (isDetect == false)
                {
                    ItemManager.GetInst().m_lNewItemRecipeDataList.Add(ItemManager.GetInst().GetItemRecipeData(iRecipeId));
                }
            }

            ItemManager.GetInst().ParseRecipeData(onItemRecipeIds);

            //  제작 시설을 건설한 경우 뉴표시 해주도록
            bool bIsExistItemProductionRoom = false;
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
            {
                RoomManager.RoomFloorData tempRoomFloorData = RoomManager.GetInst().m_lRoomFloorData[i];

                if (!tempRoomFloorData.m_isLock)
                {
                    if (RoomManager.GetInst().GetRoomData(tempRoomFloorData.m_iShelterRoomId).m_iType == RoomManager.eROOM_TYPE_PRODUCT_ITEM)
                    {
                        bIsExistItemProductionRoom = true;
                        break;
                    }
                }
            }

            // The NewRecipe preference is set to 1 once any new recipe appears; nothing here sets
            // it back.
            if (PlayerPrefs.GetInt("NewRecipe", 0) == 0 && ItemManager.GetInst().m_lNewItemRecipeDataList.Count != 0)
            {
                PlayerPrefs.SetInt("NewRecipe", 1);
            }

            // New-recipe marks are kept only when an unlocked floor already has an item-product
            // room.
            if (bIsExistItemProductionRoom == false)
            {
                ItemManager.GetInst().m_lNewItemRecipeDataList.Clear();
            }
        }

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                // If the character is not in the wait list, startDeleteItem stays 0 and every
                // remaining waiter is set to eINTENSIONALLY.
                int startDeleteItem = 0;

                for (int j = 0; j < PlayerManager.GetInst().m_lExploreWaitList.Count; j++)
                {
                    if (PlayerManager.GetInst().m_lExploreWaitList[j].m_iId == int.Parse(request["srl"].ToString()))
                    {
                        PlayerManager.GetInst().m_lExploreWaitList.RemoveAt(j);
                        startDeleteItem = j;
                        break;
                    }
                }

                //  대기 번호 뒤에 애들 순서 당겨주세요
                for (int j = startDeleteItem; j < PlayerManager.GetInst().m_lExploreWaitList.Count; j++)
                {
                    // Everyone from the removed position onward is reset to eINTENSIONALLY;
                    // RemoveAt has already moved them up in the list.
                    PlayerManager.GetInst().m_lExploreWaitList[j].m_iExploreWaitType = (int)CHARACTER_EXPLORE_WAIT_TYPE.eINTENSIONALLY;
                }

                // 1. 아이템 처리
                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Count; ++j)
                {
                    ItemManager.Item haveItem = PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[j];
                    
                    //  특정 아이템 획득 미션 업데이트
                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SpecificItem, haveItem.m_iId, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                    //  아이템 처리 및 도감에 체크
                    ItemManager.ItemData tempData = ItemManager.GetInst().GetItemData(haveItem.m_iId);

                    // Type 5 items are not added to the inventory or marked collected, but they
                    // still count toward the grade, type and total item missions below.
                    if (tempData.m_iType != 5)
                    {
                        if (!tempData.m_isCollect)
                        {
                            tempData.m_isCollect = true;
                        }

                        InventoryManager.GetInst().AddItems(haveItem.m_iId, haveItem.m_iCount);
                    }

                    // Grades 1 to 3 feed the Normal, Rare and Unique missions, and types 2, 3 and
                    // 4 also select the cloth, mask or bot variant. Other grades skip this switch.
                    switch (tempData.m_iGrade)
                    {
                        case 1:
                            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.NormalGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            if (tempData.m_iType == 2)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ClothNormalGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 3)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MaskNormalGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 4)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.BotNormalGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            break;
                        case 2:
                            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.RareGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            if (tempData.m_iType == 2)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ClothRareGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 3)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MaskRareGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 4)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.BotRareGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            break;
                        case 3:
                            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.UniqueGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            if (tempData.m_iType == 2)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ClothUniqueGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 3)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MaskUniqueGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                            else if (tempData.m_iType == 4)
                                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.BotUniqueGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                            break;
                    }

                    // These type-only missions count items of every grade.
                    if (tempData.m_iType == 2)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ClothGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                    else if (tempData.m_iType == 3)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MaskGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                    if (tempData.m_iType == 4)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.BotGetItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalItem, 0, haveItem.m_iCount, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);
                }

                PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Clear();

                // 2. 구출자 처리
                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter.Count; ++j)
                {
                    // Rescued characters join the waiting list; ParseConvertInside later moves
                    // them to the active list.
                    PlayerManager.GetInst().m_lWaitCharacterList.Add(PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter[j]);
                }

                //  변종체 구출 미션 업데이트 (매회 최대 구출 수)
                MissionManager.GetInst().SetActiveMissionData(MissionManager.MissionType.RescueMutant, PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter.Count, 0, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId, true);

                //  변종체 구출 미션 업데이트 (누적)
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccRescueMutant, 0, PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter.Count, PlayerManager.GetInst().m_lCharacterList[i].m_iLastQuestId);

                //  변종체를 구해귀환할 경우 욕구 조건을 충족 했는지
                for (int j=0; j< PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter.Count; ++j)
                {
                    // One desire step per rescued character, so three rescued mutants add three to
                    // a rescue desire.
                    PlayerManager.GetInst().m_lCharacterList[i].IncreaseDesireCondition(CharacterManager.DesireType.eRescueMutant, 0);
                }

                // The rescue list is cleared only after the missions and desires above have read
                // its count.
                PlayerManager.GetInst().m_lCharacterList[i].m_lRescueCharacter.Clear();

                break;
            }
        }
    }

    /// <summary>
    /// Removes the characters in request["srls"] from the list chosen by request["type"]: 1 and 5
    /// use the active list and work slots, 2, 3 and 6 the waiting list, and 4 the rescued lists of
    /// active characters. Other types change nothing. srls must be a List&lt;int&gt;, since it is
    /// cast directly.
    /// </summary>
    public void ParseRemoveCharacterData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        int type = int.Parse(request["type"].ToString());
        List<int> srlList = (List<int>)request["srls"];

        if (type == 1 || type == 5)
        {
            for (int i = 0; i < srlList.Count; ++i)
            {
                for (int k = 0; k < RoomManager.GetInst().m_lRoomFloorData.Count; k++)
                {
                    // The foreach is left right after Remove because continuing to enumerate a
                    // modified Dictionary throws; the remaining floors are still scanned.
                    foreach (KeyValuePair<int, CharacterOwn> item in RoomManager.GetInst().m_lRoomFloorData[k].m_dWorkSlotList)
                    {
                        if (item.Value.m_iId == srlList[i])
                        {
                            RoomManager.GetInst().m_lRoomFloorData[k].m_dWorkSlotList.Remove(item.Key);
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < srlList.Count; ++i)
            {
                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList.Count; ++j)
                {
                    if (PlayerManager.GetInst().m_lCharacterList[j].m_iId == srlList[i])
                    {
                        CharacterOwn tempCharacter = PlayerManager.GetInst().m_lCharacterList[j];
                        int startDeleteItem = 0;

                        //  구출자가 대기 중이었다면 처리
                        if (tempCharacter.m_iExploreWaitType != (int)CHARACTER_EXPLORE_WAIT_TYPE.eNONE)
                        {
                            // The character is taken out of the explore wait list and those after
                            // it are reset to eINTENSIONALLY, as in ParseReportExploreData.
                            for (int k = 0; k < PlayerManager.GetInst().m_lExploreWaitList.Count; k++)
                            {
                                if (PlayerManager.GetInst().m_lExploreWaitList[k].m_iId == srlList[i])
                                {
                                    PlayerManager.GetInst().m_lExploreWaitList.RemoveAt(k);
                                    startDeleteItem = k;
                                    break;
                                }
                            }

                            //  대기 번호 뒤에 애들 순서 당겨주세요
                            for (int k = startDeleteItem; k < PlayerManager.GetInst().m_lExploreWaitList.Count; k++)
                            {
                                PlayerManager.GetInst().m_lExploreWaitList[k].m_iExploreWaitType = (int)CHARACTER_EXPLORE_WAIT_TYPE.eINTENSIONALLY;
                            }
                        }

                        //  시민 방출 리텐션 로그
                        if (PlayerManager.GetInst().m_lCharacterList[j].m_pData.m_iGrade == 2)
                        {
                            AnalyticsManager.GetInst().RetentionCitizenRemove(GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].GetExp()).ToString(), PlayerManager.GetInst().m_lCharacterList[j].m_pData.m_iRareType.ToString());
                        }

                        PlayerManager.GetInst().m_lCharacterList.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        else if (type == 2 || type == 3 || type == 6)
        {
            for (int i = 0; i < srlList.Count; ++i)
            {
                for (int j = 0; j < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++j)
                {
                    if (PlayerManager.GetInst().m_lWaitCharacterList[j].m_iId == srlList[i])
                    {
                        //  시민 방출 리텐션 로그
                        if (PlayerManager.GetInst().m_lWaitCharacterList[j].m_pData.m_iGrade == 2)
                        {
                            AnalyticsManager.GetInst().RetentionCitizenRemove(GetCitizenLevelByExp(PlayerManager.GetInst().m_lWaitCharacterList[j].GetExp()).ToString(), PlayerManager.GetInst().m_lWaitCharacterList[j].m_pData.m_iRareType.ToString());
                        }

                        PlayerManager.GetInst().m_lWaitCharacterList.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        else if (type == 4)
        {
            // For each srl, the search stops at the first rescued list containing it, since
            // isDetect ends both inner loops.
            for (int i = 0; i < srlList.Count; ++i)
            {
                bool isDetect = false;

                for (int j = 0; j < PlayerManager.GetInst().m_lCharacterList.Count; ++j)
                {
                    for (int k = 0; k < PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter.Count; ++k)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter[k].m_iId == srlList[i])
                        {
                            //  시민 방출 리텐션 로그
                            if (PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter[k].m_pData.m_iGrade == 2)
                            {
                                AnalyticsManager.GetInst().RetentionCitizenRemove(GetCitizenLevelByExp(PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter[k].GetExp()).ToString(), PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter[k].m_pData.m_iRareType.ToString());
                            }

                            PlayerManager.GetInst().m_lCharacterList[j].m_lRescueCharacter.RemoveAt(k);
                            isDetect = true;
                            break;
                        }
                    }

                    if (isDetect)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only records the server time of the latest desire response; data is not read.
    /// </summary>
    public void ParseCharacterDesire(JsonObjectCollection data)
    {
        PlayerManager.GetInst().m_iLastDesireTime = SubUtill.GetServerTime();
    }

    /// <summary>
    /// Moves one character from the waiting list to the active list, then reports the leaderboard
    /// scores.
    /// </summary>
    public void ParseConvertInside(Dictionary<string, object> request)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i]);
                PlayerManager.GetInst().m_lWaitCharacterList.RemoveAt(i);
                break;
            }
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// Applies an equip change. It updates RP from updateCharacter, then either equips
    /// request["itemId"] or, when that is 0, removes the item of request["itemType"]. isUnequip is
    /// passed on as the flag that returns the replaced item to the inventory. request["srl"] must
    /// name an active character, otherwise tempCharacter stays null.
    /// </summary>
    public void ParseEquipItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        CharacterOwn tempCharacter = null;

        JsonObjectCollection updateCharacter = (JsonObjectCollection)data["updateCharacter"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                tempCharacter = PlayerManager.GetInst().m_lCharacterList[i];
                tempCharacter.m_iRp = int.Parse(updateCharacter["rp"].GetValue().ToString());
                break;
            }
        }

        int itemId = int.Parse(request["itemId"].ToString());
        bool isUnequip = bool.Parse(request["isUnequip"].ToString());

        if (itemId != 0)
        {
            EquipItem(tempCharacter, itemId, isUnequip);

            //  아바타 관련 미션 업데이트
            ItemManager.ItemData tempItemData = ItemManager.GetInst().GetItemData(itemId);

            // Equip missions are counted only when an item is equipped, not when one is removed.
            if (tempItemData.m_iType == ItemManager.eTYPE_ITEM_SUIT)
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.EquipCloth, 0, 1);
            else if (tempItemData.m_iType == ItemManager.eTYPE_ITEM_MASK)
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.EquipMask, 0, 1);
            else if (tempItemData.m_iType == ItemManager.eTYPE_ITEM_BOT)
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.EquipBot, 0, 1);
        }
        else
        {
            RemoveEquipItemByType(tempCharacter, int.Parse(request["itemType"].ToString()), isUnequip);
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// Subtracts each [itemId, count] pair in request["items"] from the character's carried items
    /// and drops entries that reach 0 or below. Each pair must hold boxed ints, since they are
    /// unboxed with (int) casts. Example: carrying 5 and using 3 leaves 2; using 5 removes the
    /// entry.
    /// </summary>
    public void ParseFuelsHaveItem(Dictionary<string, object> request)
    {
        int iCharacterSrl = int.Parse(request["characterSrl"].ToString());

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == iCharacterSrl)
            {
                List<object> items = (List<object>)request["items"];

                for (int j = 0; j < items.Count; ++j)
                {
                    List<object> item = (List<object>)items[j];
                    int itemId = (int)item[0];
                    int itemCnt = (int)item[1];

                    for (int k = 0; k < PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Count; ++k)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iId == itemId)
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iCount -= itemCnt;

                            if (PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iCount <= 0)
                            {
                                // The break right after RemoveAt keeps the loop from indexing past
                                // the removed entry.
                                PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.RemoveAt(k);
                            }

                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same subtraction as ParseFuelsHaveItem, plus sell missions by count: every sale counts
    /// toward SellItem and toward the material, cloth, mask or bot variant. Missions are counted
    /// even when the item is not in the carried list.
    /// </summary>
    public void ParseSellsHaveItem(Dictionary<string, object> request)
    {
        int iCharacterSrl = int.Parse(request["characterSrl"].ToString());

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == iCharacterSrl)
            {
                List<object> items = (List<object>)request["items"];

                for (int j = 0; j < items.Count; ++j)
                {
                    List<object> item = (List<object>)items[j];
                    int itemId = (int)item[0];
                    int itemCnt = (int)item[1];

                    ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(itemId);

                    for (int k = 0; k < PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.Count; ++k)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iId == itemId)
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iCount -= itemCnt;

                            if (PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem[k].m_iCount <= 0)
                            {
                                PlayerManager.GetInst().m_lCharacterList[i].m_lHaveItem.RemoveAt(k);
                            }

                            break;
                        }
                    }

                    //  판매 관련 미션 처리
                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellItem, 0, itemCnt);

                    if (itemData.m_iType == ItemManager.eTYPE_ITEM_MATERIAL)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMaterial, 0, itemCnt);
                    else if (itemData.m_iType == ItemManager.eTYPE_ITEM_SUIT)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellCloth, 0, itemCnt);
                    else if (itemData.m_iType == ItemManager.eTYPE_ITEM_MASK)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMask, 0, itemCnt);
                    else if (itemData.m_iType == ItemManager.eTYPE_ITEM_BOT)
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellBot, 0, itemCnt);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Starts an item production task. It sets the slot timer, start time and recipe from the
    /// response, then takes each required ingredient from the inventory. m_aNeedItems rows are
    /// [itemId, count]; for example {{10, 2}, {11, 1}} removes two of item 10 and one of item 11.
    /// </summary>
    public void ParseProductItemStart(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = true;
                PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(character["shelterRoomTaskStartTs"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iProductItemRecipeId = int.Parse(character["itemRecipeId"].GetValue().ToString());
                break;
            }
        }

        ItemManager.ItemRecipeData tempRecipeData = ItemManager.GetInst().GetItemRecipeData(int.Parse(character["itemRecipeId"].GetValue().ToString()));

        // Ingredients are deducted even if no active character matched the request.
        for (int i = 0; i < tempRecipeData.m_aNeedItems.GetLength(0); ++i)
        {
            InventoryManager.GetInst().MinusItem(tempRecipeData.m_aNeedItems[i, 0], tempRecipeData.m_aNeedItems[i, 1]);
        }
    }

    /// <summary>
    /// Stores rewardGold in the session field described at its declaration.
    /// </summary>
    public void ParseRandomEvent(JsonObjectCollection data, Dictionary<string, object> request)
    {
        m_iRandomEventGold = int.Parse(data["rewardGold"].GetValue().ToString());
    }

    /// <summary>
    /// The new name is taken from the request, not from the response.
    /// </summary>
    public void ParseChangeName(Dictionary<string, object> request)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_strName = request["name"].ToString();
                break;
            }
        }
    }

    /// <summary>
    /// Clears the desire for every matching entry; there is no break, so the whole list is scanned.
    /// </summary>
    public void ParseDesireReset(Dictionary<string, object> request)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["srl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_iDesireId = 0;
                PlayerManager.GetInst().m_lCharacterList[i].m_iDesireCnt = 0;
            }
        }
    }

    /// <summary>
    /// Overwrites exp, HP, RP and the task start time from the response and drops pending
    /// experience; every matching entry is updated.
    /// </summary>
    public void ParseUpdateExp(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection character = (JsonObjectCollection)data["character"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].SetExp(int.Parse(character["exp"].GetValue().ToString()));
                PlayerManager.GetInst().m_lCharacterList[i].m_iHp = int.Parse(character["hp"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iRp = int.Parse(character["rp"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iPlusExp = 0;
                PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(character["shelterRoomTaskStartTs"].GetValue().ToString());
            }
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// AP is the equipped bot's damage divided by its attack delay, rounded, plus eight per point
    /// of equipment-inclusive Str. Example: a bot with 12 damage and 0.5 delay plus Str 10 gives 24
    /// + 80 = 104. Without a bot only the Str part counts.
    /// </summary>
    public int GetCharacterAp(CharacterOwn characterOwn)
    {
        int retVal = 0;

        if (characterOwn.GetEquipItemData((int)ItemManager.eTYPE_ITEM_BOT) != null)
        {
            ItemManager.ItemBotData itemBotData = ItemManager.GetInst().GetBotItemDataByItemId(characterOwn.GetEquipItemData((int)ItemManager.eTYPE_ITEM_BOT).m_iId);
            retVal += Mathf.RoundToInt((itemBotData.m_iAttackDamage / itemBotData.m_fAttackDelay));
        }
        
        retVal += characterOwn.GetStr() * 8;

        return retVal;
    }

    /// <summary>
    /// Current DP is ten times current HP plus RP, using the capped HP; HP 80 and RP 20 give 1000.
    /// </summary>
    public int GetCharacterNowDp(CharacterOwn characterOwn)
    {
        int retVal = 0;
        retVal = (GetNowHp(characterOwn) + GetNowRp(characterOwn)) * 10;

        return retVal;
    }

    /// <summary>
    /// Max DP mirrors current DP using GetMaxHp and GetMaxRp.
    /// </summary>
    public int GetCharacterMaxDp(CharacterOwn characterOwn)
    {
        int retVal = 0;
        retVal = (GetMaxHp(characterOwn) + GetMaxRp(characterOwn)) * 10;

        return retVal;
    }

    /// <summary>
    /// A gold level-up succeeded when the server's exp differs from the local value: exp is
    /// replaced, HP and RP are refilled and the fail counter is reset. An unchanged exp increments
    /// m_iLevelUpFailCount instead.
    /// </summary>
    public void ParseGoldLevelUpData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        int iCharacterSrl = int.Parse(request["characterSrl"].ToString());
        int iExp = int.Parse(data["exp"].GetValue().ToString());

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == iCharacterSrl)
            {
                if (PlayerManager.GetInst().m_lCharacterList[i].GetExp() != iExp)
                {
                    // SetExp must come first so that GetMaxHp and GetMaxRp use the new level's
                    // bonuses.
                    PlayerManager.GetInst().m_lCharacterList[i].SetExp(iExp);
                    PlayerManager.GetInst().m_lCharacterList[i].m_iHp = GetMaxHp(PlayerManager.GetInst().m_lCharacterList[i]);
                    PlayerManager.GetInst().m_lCharacterList[i].m_iRp = GetMaxRp(PlayerManager.GetInst().m_lCharacterList[i]);
                    PlayerManager.GetInst().m_iLevelUpFailCount = 0;
                }
                else
                {
                    PlayerManager.GetInst().m_iLevelUpFailCount++;
                }

                break;
            }
        }

        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalAp(), "Leaderboard_3", null);
        SocialManager.GetInst().ReportScore(PlayerManager.GetInst().GetTotalDp(), "Leaderboard_4", null);
    }

    /// <summary>
    /// Lock flags are kept on the device in the PlayerPrefs key LockCitizens as JSON of the form
    /// {"citizens": [srl, ...]}; an empty or absent value means nothing is locked.
    /// </summary>
    public bool isLockCitizen(int srl)
    {
        bool retVal = false;

        string lockData = PlayerPrefs.GetString("LockCitizens", string.Empty);

        if (!lockData.Equals(string.Empty))
        {
            JsonTextParser parser = new JsonTextParser();
            JsonObjectCollection resData = (JsonObjectCollection)parser.Parse(lockData);

            JsonArrayCollection lockCitizens = (JsonArrayCollection)resData["citizens"];

            for (int i = 0; i < lockCitizens.Count; i++)
            {
                if (int.Parse(lockCitizens[i].GetValue().ToString()) == srl)
                {
                    retVal = true;

                    break;
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Appends srl to the stored citizens array, creating the array on first use. Duplicates are
    /// not filtered, so locking the same srl twice stores it twice.
    /// </summary>
    public void LockCitizen(int srl)
    {
        string lockData = PlayerPrefs.GetString("LockCitizens", string.Empty);

        JsonObjectCollection sendData = new JsonObjectCollection();

        if (!lockData.Equals(string.Empty))
        {
            JsonTextParser parser = new JsonTextParser();
            JsonObjectCollection resData = (JsonObjectCollection)parser.Parse(lockData);

            JsonArrayCollection lockCitizens = (JsonArrayCollection)resData["citizens"];

            lockCitizens.Add(new JsonNumericValue(srl));

            sendData.Add(lockCitizens);
        }
        else
        {
            JsonArrayCollection lockCitizens = new JsonArrayCollection();

            // Naming the array citizens makes it serialize under that key of the object, which
            // isLockCitizen and UnLockCitizen read.
            lockCitizens.Name = "citizens";

            lockCitizens.Add(new JsonNumericValue(srl));

            sendData.Add(lockCitizens);
        }

        PlayerPrefs.SetString("LockCitizens", sendData.ToString());
    }

    /// <summary>
    /// Removes the first occurrence of srl and writes the array back; the stored value must already
    /// exist and parse to an object with a citizens array.
    /// </summary>
    public void UnLockCitizen(int srl)
    {
        string lockData = PlayerPrefs.GetString("LockCitizens", string.Empty);

        JsonObjectCollection sendData = new JsonObjectCollection();

        JsonTextParser parser = new JsonTextParser();
        JsonObjectCollection resData = (JsonObjectCollection)parser.Parse(lockData);

        JsonArrayCollection lockCitizens = (JsonArrayCollection)resData["citizens"];

        for (int i = 0; i < lockCitizens.Count; i++)
        {
            if (int.Parse(lockCitizens[i].GetValue().ToString()) == srl)
            {
                lockCitizens.RemoveAt(i);

                break;
            }
        }

        sendData.Add(lockCitizens);

        PlayerPrefs.SetString("LockCitizens", sendData.ToString());
    }

    /// <summary>
    /// Sums banish points from the rarity row and the Con, Dex, Str and Luck rows for the base
    /// stats in m_pData, so equipment does not change the result. Each base value must have a row.
    /// </summary>
    public int GetCharacterBanishPoint(CharacterOwn characterOwn)
    {
        int retVal = 0;

        retVal += GetCitizenRareTypeData(characterOwn.m_pData.m_iRareType).m_iBanishPoint;
        retVal += GetConData(characterOwn.m_pData.m_iCon).m_iBanishPoint;
        retVal += GetDexData(characterOwn.m_pData.m_iDex).m_iBanishPoint;
        retVal += GetStrData(characterOwn.m_pData.m_iStr).m_iBanishPoint;
        retVal += GetLuckData(characterOwn.m_pData.m_iLuck).m_iBanishPoint;

        return retVal;
    }
}
