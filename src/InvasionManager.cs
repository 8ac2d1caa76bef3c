/*
 * Lazily created singleton holding the occupation stage table and the currently selected
 * occupation. ParseOccupationEndData applies a finished run to that table: it records the clear
 * result, passes any rewards to RewardManager, and on failure penalizes listed characters through
 * PlayerManager. GetNowActiveOccupation derives the next playable stage id from the clear flags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class InvasionManager
{
    #region 함수
    public class OccupationData
    {
        public int m_iId;

        public int m_iGold;
        public int m_iFuel;
        public int m_iTotalDp;
        public int m_iAp;
        public int m_iUnitCount;
        public int m_iAvoidRate;
        public int m_iCriticalRate;

        public int[] m_aDefaultGenIds;
        public int[] m_aMaskIds;
        public int[] m_aSuitIds;

        public int[,] m_aRewards;
        public bool m_isClear;
        public bool m_isUniq;
        public int m_iBackGroundId;
    }

    #endregion

    public List<OccupationData> m_lOccupationDataList;
    public OccupationData m_pNowSelectOccupation;
    /// <summary>
    /// Set to true when an end result carries rewards; this class never resets it.
    /// </summary>
    public bool m_isInvasionGetReward;
    private static InvasionManager m_pInst;

    public InvasionManager()
    {
        m_lOccupationDataList = new List<OccupationData>();
    }
    public static InvasionManager GetInst()
    {
        if (m_pInst == null)
            m_pInst = new InvasionManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public OccupationData GetOccupationData(int id)
    {
        for (int i = 0; i < m_lOccupationDataList.Count; ++i)
        {
            if (m_lOccupationDataList[i].m_iId == id)
                return m_lOccupationDataList[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the id of the last cleared entry in list order, plus one. Example: ids 1, 2, 3 with
    /// 1 and 2 cleared gives 3; with nothing cleared it gives 1. The result follows list order, not
    /// the largest id.
    /// </summary>
    public int GetNowActiveOccupation()
    {
        int iValue = 0;

        for (int i = 0; i < m_lOccupationDataList.Count; ++i)
        {
            if (m_lOccupationDataList[i].m_isClear)
                iValue = m_lOccupationDataList[i].m_iId;
        }

        return iValue+1;

    }

    public void ParseOccupationStartData()
    {
    }

    public void ParseOccupationEndData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // Precondition: m_pNowSelectOccupation must be set and its id must be in the list,
        // otherwise the lookup returns null and this line throws. bool.Parse accepts True or true,
        // whatever the case.
        GetOccupationData(m_pNowSelectOccupation.m_iId).m_isClear = bool.Parse(request["isClear"].ToString());
        if (data["rewards"] != null)
        {
            m_isInvasionGetReward = true;
            // Rewards are parsed only when the response contains a rewards entry.
            RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
        }
        if (!bool.Parse(request["isClear"].ToString()))
        {
            // On failure, request["penaltySrls"] must hold a List<int> of character ids.
            List<int> list = (List<int>)request["penaltySrls"];

            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
            {
                // Only grade-2 characters whose id appears in the list are penalized, set to 1 HP
                // and 0 RP; the inner break stops at the first matching id.
                if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
                {
                    for (int j = 0; j < list.Count; ++j)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == list[j])
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_iHp = 1;
                            PlayerManager.GetInst().m_lCharacterList[i].m_iRp = 0;
                            break;
                        }    
                    }
                }
            }
        }
    }

}
