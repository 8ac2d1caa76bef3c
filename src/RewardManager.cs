using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Net.Json;

/// <summary>
/// 리워드를 함축된 정보의 데이터로 돌려준다.
///  요청하는 측에서는 원하는 타입을 명시하여 요청할 수 있다.
/// 
/// 중첩된 케이스는 이 클래스에서 처리해주지 않는다.
/// </summary>
public class RewardManager
{
	
	public enum Type
	{
		Gold = 1,
		Ruby = 2,
		PrepareBuff = 3,
		Package = 4,
		Gacha = 5,
		Character = 6,
		Item = 7,
		MutationGacha = 8,
		CitizenGacha = 9,
		NamedCitizenGacha = 10,
		Entity = 11,
		Fuel = 12
	}

	// 준비 버프 아이디 (PrepareBuff 보상의 refId).
	public enum Buff
	{
		Luck = 1,
		Concentration = 2,
		Telekinesis = 3,
		MasterKey = 4,
	}
	
	private static RewardManager m_pInst;
	
	//	미확인인 경우 각 필드 초기화에 주의한다.
	// 	서버로부터 받은것을 참조로 하여 파싱하여  보상정보와 데이터를 구성한다.
	//  그리고 리스팅하여 화면 보상 오브젝트를 랜더링한다.
	public List<RewardData> m_lParseRewardDataList;
	
	public List <DailyRewardData> m_lDailyRewardDataList;		
	
	// key = rewardPackageId, value = RewardData(Type, RefId, Ref)
	public Dictionary <int, List<RewardData>> m_dPackageRewardDataList;
	
	public List <Gacha>	m_lGachaDataList;

	public List<PvPRankRewardData>	m_lPvPRankRewardDataList;
	
	public RewardManager()
	{
		m_lParseRewardDataList 	= new List<RewardData>();
		m_lDailyRewardDataList	= new List<DailyRewardData>();
		
		m_dPackageRewardDataList= new Dictionary<int, List<RewardData>>();
		m_lGachaDataList		= new List<Gacha>();
		
		m_lPvPRankRewardDataList	= new List<PvPRankRewardData>();
	}
	
	public static RewardManager GetInst()
	{
		if (m_pInst == null)
			m_pInst = new RewardManager();
		
		return m_pInst;
	}
	
	public void Destroy()
	{
		m_pInst 		= null;
	}

	/// <summary>
	/// Returns the first entry whose m_iRank is at least the given rank, so the list must be in
	/// ascending rank order. For example, with ranks 1, 3 and 10, rank 5 gets the entry for 10.
	/// Returns null beyond the last entry.
	/// </summary>
	public PvPRankRewardData GetPvPRewardData(int rank)
	{
		for(int i=0; i<m_lPvPRankRewardDataList.Count; i++)
		{
			if(m_lPvPRankRewardDataList[i].m_iRank >= rank)
				return m_lPvPRankRewardDataList[i];
		}

		return null;
	}

	public Gacha GetGachaData(int id)
	{
		for(int i = 0; i < m_lGachaDataList.Count; i++)
		{
			if(m_lGachaDataList[i].m_iId == id)
				return m_lGachaDataList[i];
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Returns null for an unknown package id, not an empty list.
	/// </summary>
	public List<RewardData> GetRewardPackgeComponent(int id)
	{
		if( m_dPackageRewardDataList.ContainsKey(id) ) {
			return m_dPackageRewardDataList[id];
		}
		
		return null;
	}




	
	/// <summary>
	/// 리워드 타입으로 파서한다. 데이터 저장 외에 추가적인 작업 수행 가능. 
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	public void ParseRewardData(JsonArrayCollection rewards)
	{
		// Each call replaces the previous result list, so read it before the next parse.
		m_lParseRewardDataList.Clear();

		for(int i = 0; i < rewards.Count; i++)
		{
			JsonObjectCollection data = (JsonObjectCollection)rewards[i];
			Type 	rewardType = (Type)int.Parse(data["type"].GetValue().ToString());
			int 	refId = int.Parse(data["refId"].GetValue().ToString());
			string 	refStr;
            
			// A Character reward's ref is a JSON object, kept as its text; for all other types,
			// ref is a scalar value turned into a string.
			if(rewardType == Type.Character)
			{
                JsonObjectCollection refObject = (JsonObjectCollection)data["ref"];
				refStr = refObject.ToString();
			}
			else
			{
				refStr = data["ref"].GetValue().ToString();
			}

			//내부 파싱
			ParseReward(rewardType, refId, refStr);
			
			//레퍼 보상 데이터를 저장시킨다.
			RewardData   rewardData = new RewardData();
			
			rewardData.m_eType 		= rewardType;
			rewardData.m_iRefId 	= refId;
			rewardData.m_strRef 	= refStr;
			
			m_lParseRewardDataList.Add(rewardData);
		}
	}
	
	/// <summary>
	/// 보상 타입에 따라 파싱하여 데이터를 저장시킨다.
	/// </summary>
	/// <param name="Type">Type.</param>
	/// <param name="RefId">Reference identifier.</param>
	/// <param name="Ref">Reference.</param>
	private void ParseReward(Type Type, int RefId, string Ref)
	{
		// Only PrepareBuff, Character and Item change state here; the other types are only
		// recorded by the caller.
		switch(Type)
		{
		case Type.Gold:
			break;
		case Type.Ruby:
			break;
		case Type.PrepareBuff:
			// For PrepareBuff and Item, Ref must hold an integer count, or int.Parse throws.
			ParsePrepareBuffReward(RefId, int.Parse(Ref));
			break;
		case Type.Package:
			break;
		case Type.Gacha:
			break;
		case Type.Character:
			ParseCharacterReward(Ref);
			break;
		case Type.Item:
			ParseItemReward(RefId, int.Parse(Ref));
			break;
		case Type.MutationGacha:
			break;
		case Type.CitizenGacha:
			break;
		case Type.NamedCitizenGacha:
			break;
		case Type.Entity:
			break;
		case Type.Fuel:
			break;
		default:
			break;
		}
	}
	
	private void ParseGoldReward(int gold)
	{
		int value = PlayerManager.GetInst().GetGold() + gold;
		PlayerManager.GetInst().SetGold(value);
	}

	private void ParseRubyReward(int ruby)
	{	
		int value = PlayerManager.GetInst().GetRuby() + ruby;
		PlayerManager.GetInst().SetRuby(value);
	}
	
	private void ParsePrepareBuffReward(int id, int count)
	{
		BuffManager.GetInst().AddPrepareBuff(id, count);
	}
	
	private void ParsePackageReward(int id, int count)
	{
	}
	
	private void ParseGachaReward(int id, int count)
	{
	}
	
	private void ParseCharacterReward(string data)
	{
		JsonTextParser 	parser = new JsonTextParser();
		JsonObjectCollection 	scene = (JsonObjectCollection)parser.Parse(data);
		
		CharacterManager.CharacterOwn ownData = CharacterManager.GetInst().CreateCharacterOwn(scene);
		
		// A non-zero named id marks that named citizen as collected. The new character goes to the
		// waiting list, not the active one.
		if(ownData.m_iNamedId != 0)
		{
			CharacterManager.GetInst().GetCitizenNamedData(ownData.m_iNamedId).m_isCollect = true;
		}

		PlayerManager.GetInst().m_lWaitCharacterList.Add(ownData);
	}
	
	private void ParseItemReward(int id, int count)
	{
		// The first time an item is received, it is marked as collected before it is added to the
		// inventory.
		if(!ItemManager.GetInst().GetItemData(id).m_isCollect)
		{
			ItemManager.GetInst().GetItemData(id).m_isCollect = true;
		}

		InventoryManager.GetInst().AddItems(id, count);
	}


	public class PvPRankRewardData
	{
		public	int					m_iRank;
		public	int[,]				m_aRewards;
	}

	// 일일 보상 세부 내용에 관련된 클래스 Type에 따라 강제 캐스팅하여 사용한다.
	public class DailyRewardData
	{
		public	int 					m_iDay;				        // n일째에 해당하는 보상의 정보이다.

		public	Type					m_eType;				    // 보상 아이템 타입 (int,int,string)
		public	int						m_iRefId;				    //                  (RefId, Ref{int}, null)
		public	int						m_iRef;                     //	                (int, null, null)
	}

	public class RewardData
	{
		public	Type					m_eType;				    // 보상 아이템 타입 (int,int,string)
		public	int						m_iRefId;				    //                  (RefId, Ref{int}, null)
		public	string					m_strRef;                 	//	                (int, null, null)
	}

	public class Package
	{
		public	int						m_iId;
		public	string					m_strShowName;	    // 패키지 상품에 대한 언명이다. 
	}
	
	public class Gacha
	{
		public 	int 					m_iId;		 	    // 뽑기 결과물에 대한 번호
		public 	string					m_strShowName;	    // 서버는 뽑기 결과 번호를 payload로 전달, 클라는 결과 번호만 보고 연출 결정한다. 해당 필드는 디버그 UI를 처리할 때 사용된다.
	}
}
