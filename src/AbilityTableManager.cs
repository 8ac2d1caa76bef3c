/*
 * Keeps one lazily created instance holding a list of per-level ability rows, and finds a row by
 * its level. The list starts empty, so lookups return null until rows are added.
 */
using System.Collections.Generic;

public class AbilityTableManager
{
    private static AbilityTableManager m_pInst;

    public List<AbilityData> m_lCitizenAbiliyDataList;

    public class AbilityData
    {
        public int m_iLevel;
        public int m_iCon;
        public int m_iStr;
        public int m_iDex;
        public int m_iLuck;
        public int m_iSpeed;
        public int m_iResist;
    }

    public AbilityTableManager()
    {
        m_lCitizenAbiliyDataList = new List<AbilityData>();
    }

    public static AbilityTableManager GetInst()
    {
        // Creation happens on first call, so no separate setup step is needed.
        if (m_pInst == null)
            m_pInst = new AbilityTableManager();
        return m_pInst;
    }

    public void Destroy()
    {
        // Only drops the shared instance; the next GetInst builds a fresh, empty one.
        m_pInst = null;
    }    

    public AbilityData GetAbilityData(int level)
    {
        // A linear scan returns the first row whose level matches, so with duplicate levels any
        // later rows are never reached.
        for (int i = 0; i < m_lCitizenAbiliyDataList.Count; ++i)
        {
            if (m_lCitizenAbiliyDataList[i].m_iLevel == level)
                return m_lCitizenAbiliyDataList[i];
        }
        return null;
    }
}
