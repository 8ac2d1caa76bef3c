/*
 * Holds monster definitions and monster set definitions in two public lists that other code fills,
 * behind a lazily created shared instance. Lookups scan a list by id and return the first entry
 * whose m_iId matches, or null if none does.
 */
using System.Collections.Generic;

public class MonsterManager {

    public List<MonsterData> m_lMonsterDataList;
    public List<MonsterSetData> m_lMonsterSetDataList;

    private static MonsterManager m_pInst;

    public MonsterManager()
    {
        m_lMonsterDataList = new List<MonsterData>();
        m_lMonsterSetDataList = new List<MonsterSetData>();
    }

    public static MonsterManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new MonsterManager();
        }
        return m_pInst;
    }

    /// <summary>
    /// Only clears the shared reference; callers still holding the old instance keep its lists, and
    /// the next GetInst builds a fresh, empty manager.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear scan, so with duplicate ids the earliest list entry wins.
    /// </summary>
    public MonsterData GetMonsterData(int id)
    {
        for (int i = 0; i < m_lMonsterDataList.Count; i++)
        {
            if (m_lMonsterDataList[i].m_iId == id)
            {
                return m_lMonsterDataList[i];
            }
        }
        return null;
    }

    public MonsterSetData GetMonsterSetData(int id)
    {
        for (int i = 0; i < m_lMonsterSetDataList.Count; i++)
        {
            if (m_lMonsterSetDataList[i].m_iId == id)
            {
                return m_lMonsterSetDataList[i];
            }
        }
        return null;
    }

    public class MonsterData
    {
        public int m_iId;
        public string m_strResName;
        public string m_strThumbnailName;
        public int m_iGrade;
        public int m_iHp;
        public int m_iSpeed;
        public int m_iCollisionDamage;
        public int m_iExp;
        public string m_strShowName;

        public int m_iLongAttackMissileId;
        public int m_iLongAttackDamage;
        public float m_fLongAttackDelay;
        public int m_iPollutionDamage;
        /// <summary>
        /// Set to true during login parsing for each monster id listed in the collection data.
        /// </summary>
        public bool m_isKill;
    }

    public class MonsterSetData
    {
        public int m_iId;
        public int[,] m_aSet;
    }


}
