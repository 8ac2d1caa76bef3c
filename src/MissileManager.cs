/*
 * Keeps the missile table in a singleton that is created on first use, and finds a missile row by
 * id with a linear scan that returns the first match or null. MoveType names values 2 and 3 of
 * m_iMoveType.
 */
using System.Collections.Generic;
using System.Net.Json;

public class MissileManager {

    // MissileData.m_iMoveType 값. 1: 직선.
    public enum MoveType {
        Pass = 2,
        Guided = 3,
    }

    public class MissileData {
        public int m_iId;
        /// <summary>
        /// A plain int, so comparing it against MoveType needs a cast.
        /// </summary>
        public int m_iMoveType;
        public int m_iBuffId;
        public float m_fAttackRange;
        public float m_fSpeed;
        public int m_iExplosionId;
        public float m_fExplosionRange;
        public float m_fKnockbackPower;
        public string m_strResName;
    }

    //----------------------------------

    public List<MissileData> m_lMissileDataList;

    private static MissileManager m_pInst;

    public MissileManager() {
        m_lMissileDataList = new List<MissileData>();
    }

    public static MissileManager GetInst() {
        if (m_pInst == null) {
            m_pInst = new MissileManager();
        }
        return m_pInst;
    }

    public void Destroy() {
        m_pInst = null;
    }

    /// <summary>
    /// Returns the first entry with a matching id, or null when none matches.
    /// </summary>
    public MissileData GetMissileData(int id) {
        for (int i = 0; i < m_lMissileDataList.Count; ++i) {
            if (m_lMissileDataList[i].m_iId == id) {
                return m_lMissileDataList[i];
            }
        }
        return null;
    }


}
