/*
 * Holds buff definitions, buff packs and prepare buffs in lists behind a singleton that is created
 * on first use and discarded by Destroy. Lookups scan by id and return the first match or null.
 * The lists start empty, so every lookup returns null until entries are added. Prepare-buff counts
 * can be set from JSON, raised, or lowered with a floor of zero. AdManager reads buff packs to
 * grant an ad box's reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class BuffManager
{
    // buffData.m_iConsumeType 값.
    public class ConsumeType
    {
        public const int Condition = 1;
    }

    // buffData.m_iConsumeAccrueType 값.
    public class ConsumeAccrueType
    {
        public const int Accrue = 2;
        public const int Lock = 3;
    }

    /// <summary>
    /// Values count up from HpPlus = 1, so OpenBoxExpPlusRate is 34, and inserting a member
    /// mid-list renumbers every member after it.
    /// </summary>
    public enum Type
    {
        HpPlus = 1,
        RpPlus,
        PollutionStimulant,
        FocusStimulant,
        MagnetStimulant,
        HpMinus,
        RpMinus,
        SpeedUp,
        SpeedDown,
        ControllReverse,
        Stun,
        AttackUp,
        AttackSpeed,
        AttackDelay,
        AttackShield,
        MissileMoveType,
        MissilePlusCnt,
        MissileBuffType,
        Poison,
        Knockback,
        ExplosionRange,
        Small,
        HpRevival,
        RpRevival,
        HpPlusUp,
        RpPlusUp,
        DamageReflection,
        DamageShield,
        HpLessAddBuff,
        RpLessAddBuff,
        RescueHpPlusRate,
        RescueRpPlusRate,
        RescueExpPlusRate,
        OpenBoxExpPlusRate,


    }

    /// <summary>
    /// One buff definition. GetBuffData finds it by m_iId, and AdManager checks its m_eType for
    /// HpPlus or RpPlus.
    /// </summary>
    public class buffData
    {
        public int m_iId;
        public BuffManager.Type m_eType;
        public int m_iConditionValue;
        public int m_iConsumeType;
        public int m_iConsumeValue;
        public int m_iConsumeAccrueType;
        public bool m_isValueAccrue;
        public float m_fValue;
        public bool m_isDebuff;
        public bool m_isGetEffectShow;
        public bool m_isActiveEffectShow;
        public string m_strResName;
        public bool m_isRevivalReAdd;  
    }

    /// <summary>
    /// A pack lists its member buff ids in m_aBuffIds; AdManager resolves each one through
    /// GetBuffData.
    /// </summary>
    public class BuffSetData
    {
        public int m_iId;
        public int[] m_aBuffIds;
        public string m_strResName;
    }

    /// <summary>
    /// A prepare-buff definition plus m_iCount, the current count changed by the Parse, Add and
    /// Minus methods.
    /// </summary>
    public class PrepareBuff
    {
        public int m_iId;
        public string m_strResName;
        public int m_iCount;
    }
     
    public List<buffData> m_lBuffDataList;
    public List<BuffSetData> m_lBuffPackDataList;
    public List<PrepareBuff> m_lPrepareBuffDataList;
    public List<int> m_lSelectPrepareBuffIds;

    static BuffManager m_pInst = null;

    public BuffManager()
    {
        m_lBuffDataList = new List<buffData>();
        m_lBuffPackDataList = new List<BuffSetData>();
        m_lPrepareBuffDataList = new List<PrepareBuff>();
        m_lSelectPrepareBuffIds = new List<int>();
    }

    public static BuffManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new BuffManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear scan: with duplicate ids the first entry is returned, and an unknown id returns null.
    /// </summary>
    public buffData GetBuffData(int id)
    {
        for (int i = 0; i < m_lBuffDataList.Count; i++)
        {
            if (m_lBuffDataList[i].m_iId == id)
            {
                return m_lBuffDataList[i];
            }
        }

        return null;

    }

    /// <summary>
    /// Same scan as GetBuffData, over the pack list.
    /// </summary>
    public BuffSetData GetBuffPackData(int id)
    {
        for (int i = 0; i < m_lBuffPackDataList.Count; i++)
        {
            if (m_lBuffPackDataList[i].m_iId == id)
            {
                return m_lBuffPackDataList[i];
            }
        }

        return null;

    }

    /// <summary>
    /// Same scan again, over the prepare-buff list.
    /// </summary>
    public PrepareBuff GetPrepareBuffData(int id)
    {
        for(int i= 0; i< m_lPrepareBuffDataList.Count; i++)
        {
            if(m_lPrepareBuffDataList[i].m_iId == id)
            {
                return m_lPrepareBuffDataList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Zeroes every count. ParsePrepareBuff only touches ids present in its JSON, so entries
    /// missing there keep their old counts unless this runs first.
    /// </summary>
    public void ParsePrepareBuffClear()
    {
        for (int i = 0; i < m_lPrepareBuffDataList.Count; i++)
        {
            m_lPrepareBuffDataList[i].m_iCount = 0;
        }
    }

    /// <summary>
    /// Each JSON member's name is the id and its value is the count, both read with int.Parse,
    /// which throws on non-numeric text; members with no matching definition are skipped.
    /// </summary>
    public void ParsePrepareBuff(JsonObjectCollection datas)
    {
        for(int i=0; i< datas.Count; i++)
        {
            for(int j=0; j<m_lPrepareBuffDataList.Count; j++)
            {
                // The name is parsed again on every inner iteration, and break stops at the first
                // matching definition.
                if (m_lPrepareBuffDataList[j].m_iId == int.Parse(datas[i].GetName()))
                {
                    m_lPrepareBuffDataList[j].m_iCount = int.Parse(datas[i].GetValue().ToString());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Adds to the first matching entry with no upper limit; an unknown id changes nothing.
    /// </summary>
    public void AddPrepareBuff(int id, int count)
    {
        for(int i=0; i< m_lPrepareBuffDataList.Count; i++)
        {
            if (m_lPrepareBuffDataList[i].m_iId == id)
            {
                m_lPrepareBuffDataList[i].m_iCount += count;
                break;
            }
        }
    }

    public void MinusPrepareBuff(int id, int count)
    {
        for (int i = 0; i < m_lPrepareBuffDataList.Count; i++)
        {
            if (m_lPrepareBuffDataList[i].m_iId == id)
            {
                m_lPrepareBuffDataList[i].m_iCount -= count;
                // Clamps at zero: a count of 2 minus 5 ends at 0, not -3.
                if(m_lPrepareBuffDataList[i].m_iCount <0)
                {
                    m_lPrepareBuffDataList[i].m_iCount = 0;
                }
                break;
            }
        }
    }
}
