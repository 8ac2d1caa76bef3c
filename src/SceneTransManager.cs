/*
 * Carries shelter state across the switch to the lobby scene. GoToLobbyScene stores the floor
 * list, the character and battle-unit lists, gate HP and view point, then loads the scene, and
 * code after the load reads them back through the getters. The lists are held by reference, not
 * copied, so changes made through either side show on both. Before the first GoToLobbyScene call
 * the list getters return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneTransManager
{
	public enum ViewPoint
	{
		ePlayerView = 1,
		eAttackerView = 2,
		eDefenderView = 3
	}
	
	private static SceneTransManager m_pInst = null;
	private List<RoomManager.RoomFloorData> m_lRoomFloorData;
	private List<CharacterManager.CharacterOwn> m_lCharacterList;
	private List<CharacterManager.CharacterOwn> m_lBattleUnitList;

	private int m_iGateHp;
	
	// change scene param
	private SceneTransManager.ViewPoint m_eLobbyViewPoint;
	
	public SceneTransManager()
	{
		m_eLobbyViewPoint = SceneTransManager.ViewPoint.ePlayerView;
	}
	
	public static SceneTransManager GetInst()
	{
		if (m_pInst == null)
		{
			m_pInst = new SceneTransManager();	
		}

		return m_pInst;
	}
	
	public void Destroy ()
	{
		m_pInst = null;
	}
	
	public void GoToLobbyScene(SceneTransManager.ViewPoint eViewPoint, List<RoomManager.RoomFloorData> pRoomFloorData, List<CharacterManager.CharacterOwn> pCharacterList, List<CharacterManager.CharacterOwn> pBattleUnitList, int iGateHp)
	{
		m_lRoomFloorData = pRoomFloorData;
		m_lCharacterList = pCharacterList;
		m_lBattleUnitList = pBattleUnitList;
		m_eLobbyViewPoint = eViewPoint;
		m_iGateHp = iGateHp;

		AutoFade.LoadLevel("LobbyScene");
	}
	
	public List<RoomManager.RoomFloorData> GetRoomFloorDataList()
	{
		return m_lRoomFloorData;
	}
	
	public List<CharacterManager.CharacterOwn> GetCharacterOwnList()
	{
		return m_lCharacterList;
	}
	
	public List<CharacterManager.CharacterOwn> GetBattleUnitList()
	{
		return m_lBattleUnitList;
	}

	public int GetGateHp()
	{
		return m_iGateHp;
	}

	public void SetGateHp(int iValue)
	{
		m_iGateHp = iValue;
	}

	/// <summary>
	/// Adds the offset, clamps at 0 and reports whether HP ran out; 30 with -50 gives 0 and true.
	/// </summary>
	public bool OffsetGateHp(int iValue)
	{
		m_iGateHp += iValue;
		m_iGateHp = Mathf.Max(0, m_iGateHp);
		return m_iGateHp <= 0;
	}
	
	public SceneTransManager.ViewPoint GetLobbyViewPoint()
	{
		return m_eLobbyViewPoint;
	}
}
