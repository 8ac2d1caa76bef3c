/*
 * Lazily created singleton holding a string-to-string map of constants, which other code fills
 * through the exposed dictionary and reads by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalManager
{
    private static GlobalManager m_pInst; 
    public Dictionary<string, string> m_dGlobalMap;

    public GlobalManager()
    {
        m_dGlobalMap = new Dictionary<string, string>(); 
    }

    public static GlobalManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new GlobalManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }
    public string GetConstValue(string strKey)
    {
        // The indexer throws KeyNotFoundException for a key that is not in the map.
        return m_dGlobalMap[strKey];
    }

    public Dictionary<string, string> GetConstMap()
    {
        // Returns the live dictionary, so callers can add to or change the map directly.
        return m_dGlobalMap;
    }
}
