using UnityEngine;
using System.Collections.Generic;

public class StageManager 
{
	/// <summary>
	/// This holds one stage's settings. The two-dimensional arrays pair a key in column 0 with a
	/// value or percent rate in column 1, as their comments describe.
	/// </summary>
	public class StageData
	{
		public int		m_iId;					// 숫자
		public int		m_iSizeX;				// 숫자
		public int		m_iSizeY;				// 숫자
		public int[,]	m_aMonsterSetRate;		// 2차원 배열(0:단계, 1:몬스터id)
		public int[,]	m_aMonsterItemCntRate;	// 2차원 배열(0:개수, 1:해당개수 나올 확률[%])
		public int[,]	m_aMonsterItemSetRate;	// 2차원 배열(0:아뎀id, 1:아뎀 확률[%])
		public int		m_iBuffBoxCnt;			// 숫자
		public int[,]	m_aBoxBuffCntRate;		// 2차원 배열(0:개수, 1:개수의 나올확률[%])
		public int[,]	m_aBoxBuffSetRate;		// 2차원 배열(0:버프id, 1:버프 확률[%])
		public int[,]	m_aBuffCntRate;			// 2차원 배열(0:개수, 1:개수의 나올확률[%])
		public int[,]	m_aBuffSetRate;			// 2차원 배열(0:버프id, 1:버프 확률[%])
		public int		m_iItemBoxCnt;			// 숫자
		public int[,]	m_aBoxItemCntRate;		// 2차원 배열(0:개수, 1:개수의 나올확률[%])
		public int[,]	m_aBoxItemSetRate;		// 2차원 배열(0:아뎀id, 1:아뎀 확률[%])
		public int[,]	m_aCitizenCntRate;		// 2차원 배열(0:개수, 1:개수의 나올확률[%])
		public int[,]	m_aCitizenSetRate;		// 2차원 배열(0:시민id, 1:시민 확률[%])
		public int[,]	m_aCitizenDefault;		// 2차원 배열(0:시민id, 1:시민 확률[%])
		public int[,]	m_aMutationCntRate;		// 2차원 배열(0:개수, 1:개수의 나올확률[%])
		public int[,]	m_aMutationSetRate;		// 2차원 배열(0:변이체id, 1:변이체 확률[%])
		public int[,]	m_aMutationDefault;		// 2차원 배열(0:시민id, 1:시민 확률[%])
		/// <summary>
		/// This is rolled once per map appearance, so gold is granted at most once per map.
		/// </summary>
		public int		m_iGoldRate;			// 숫자(하나의 맵이 등장할때 1회 계산/재생성(하나의 맵에 중복 지급 불가능))
		public int		m_iMinGold;				// 숫자
		public int		m_iMaxGold;				// 숫자
		/// <summary>
		/// This is rolled once per map appearance, so ruby is granted at most once per map.
		/// </summary>
		public float	m_fRubyRate;			// 숫자(하나의 맵이 등장할때 1회 계산/재생성(하나의 맵에 중복 지급 불가능))
		public int		m_iMinRuby;				// 숫자
		public int		m_iMaxRuby;				// 숫자
		public int[]	m_aMapPieces;			// 1차원 배열(지급되는 왼쪽 조각들 id, 값=id)
		public float	m_fSufferDamageTime;	// 숫자
		public float	m_fSufferDamage;		// 숫자
		public int		m_iRescueExp;			// 숫자
		public int		m_iBoxExp;				// 숫자
		public float	m_fItemBoxOpenTime; 	// 숫자
		public float	m_fBuffBoxOpenTime; 	// 숫자
		public float	m_fRescueTime; 			// 숫자
		public int		m_iRevivalRuby; 		// 숫자			
	}

	private static StageManager	m_pInst;
	public List<StageData>	m_lStageDataList;

	public StageManager()
	{
		m_lStageDataList = new List<StageData>();
	}

	/// <summary>
	/// The instance is created lazily. After Destroy, the next call makes an empty instance, and
	/// the stage list must be filled again.
	/// </summary>
	public static StageManager GetInst()
	{	
		if( m_pInst == null )
		{
			m_pInst = new StageManager();
		}

		return m_pInst;
	}

	public void Destroy()
	{
		m_pInst = null;
	}

	/// <summary>
	/// This is a linear search that returns the first matching id, or null if none match. With
	/// duplicate ids, later entries are never returned.
	/// </summary>
	public StageData GetStageById( int id )
	{
		for(int i = 0; i < m_lStageDataList.Count; ++i)
		{
			if ( m_lStageDataList[i].m_iId == id )
			{
				return m_lStageDataList[i];
			}
		}

		return null;
	}
}
