/*
 * Lazily created singleton that holds guide entries, step reward entries and the lobby tutorial
 * step progress. Lookups search the lists by id, and EndStep records each completed lobby step
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class GuideManager
{
    #region 함수
    public class GuideData
    {
        public int m_iId;
        public string m_strImgName;
    }
    public class GuideStepData
    {
        public int m_iId;
        public int m_iRewardType;
        public int m_iRewardValue;
    }
    public enum LobbySceneStep
    { 
        None,
        ExploreStart,
        ExploreReturn,
        HpCure,
        MutationGet,
        CreateGoldOpen
    }
    #endregion

    private static GuideManager m_pInst;

    public List<GuideData> m_lGuideList;
    public List<GuideStepData> m_lGuideStep;
    /// <summary>
    /// Current lobby step; this class never assigns it, so it stays at None unless other code sets
    /// it.
    /// </summary>
    public LobbySceneStep m_iNowLobbySceneStep;
    public List<LobbySceneStep> m_lCompleteLobbySceneStep;

    public GuideManager()
    {
        m_lCompleteLobbySceneStep = new List<LobbySceneStep>();
        m_lGuideList = new List<GuideData>();
        m_lGuideStep = new List<GuideStepData>();
    }

    public static GuideManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new GuideManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching id, or null when none matches.
    /// GetGuideStepData searches the step list the same way.
    /// </summary>
    public GuideData GetGuideData(int id)
    {
        for (int i = 0; i < m_lGuideList.Count; ++i)
        {
            if (m_lGuideList[i].m_iId == id)
                return m_lGuideList[i];
        }
        return null;
    }

    public GuideStepData GetGuideStepData(int id)
    {
        for (int i = 0; i < m_lGuideStep.Count; ++i)
        {
            if (m_lGuideStep[i].m_iId == id)
                return m_lGuideStep[i];
        }
        return null;
    }

    /// <summary>
    /// Contains check keeps the completed list free of duplicates, so ending the same step twice
    /// records it only once.
    /// </summary>
    public void EndStep(LobbySceneStep step)
    {
        if (!m_lCompleteLobbySceneStep.Contains(step))
            m_lCompleteLobbySceneStep.Add(step);
    }

}
