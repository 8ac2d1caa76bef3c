/*
 * Caches assets loaded with Unity's Resources.Load, one dictionary per asset category. Each
 * Get*Resources method builds a key, loads from a fixed folder on the first request and then
 * returns the cached object, so a name is loaded only once until ClearResourcesMap empties all
 * eleven maps. Some methods add a prefix to both the key and the file name, some only to the file
 * name, and the item, buff and ad boxes share one map, as do effects and explosions. A failed load
 * is cached like any other result, so later calls return the same object without retrying.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourcesManager 
{
	/// <summary>
	/// Created on first GetInst; Destroy drops the reference, and the next GetInst starts with
	/// empty caches.
	/// </summary>
	private static 		ResourcesManager 			m_pInst;
	
	private				Dictionary<string, UnityEngine.Object>				m_dMonstersMap;
	private				Dictionary<string, UnityEngine.Object>				m_dBoxsMap;
	private				Dictionary<string, UnityEngine.Object>				m_dMapPieceMap;
	private				Dictionary<string, UnityEngine.Object>				m_dEtcsMap;
	private				Dictionary<string, UnityEngine.Object>				m_dMissileMap;	
	private				Dictionary<string, UnityEngine.Object>				m_dMapMap;	
	private				Dictionary<string, UnityEngine.Object>				m_dCharactersMap;
	private				Dictionary<string, UnityEngine.Object>				m_dBotsMap;
	private				Dictionary<string, UnityEngine.Object>				m_dEffectMap;
	private				Dictionary<string, UnityEngine.Object>				m_dUIMap;
	private				Dictionary<string, UnityEngine.Object>				m_dShelterRoomMap;
	
	public ResourcesManager()
	{
		m_dMonstersMap					= new Dictionary<string, UnityEngine.Object>();
		m_dBoxsMap						= new Dictionary<string, UnityEngine.Object>();
		m_dMapPieceMap					= new Dictionary<string, UnityEngine.Object>();
		m_dEtcsMap						= new Dictionary<string, UnityEngine.Object>();
		m_dMissileMap					= new Dictionary<string, UnityEngine.Object>();
		m_dMapMap						= new Dictionary<string, UnityEngine.Object>();
		m_dCharactersMap				= new Dictionary<string, UnityEngine.Object>();
		m_dBotsMap						= new Dictionary<string, UnityEngine.Object>();
		m_dEffectMap					= new Dictionary<string, UnityEngine.Object>();
		m_dUIMap						= new Dictionary<string, UnityEngine.Object>();
		m_dShelterRoomMap				= new Dictionary<string, UnityEngine.Object>();
	}
	
	public static ResourcesManager GetInst()
	{
		if (m_pInst == null)
			m_pInst = new ResourcesManager();
		
		return m_pInst;
	}
	
	public void Destroy()
	{
		m_pInst = null;
	}

	/// <summary>
	/// Only empties the dictionaries; the next request for each key loads it again from Resources.
	/// </summary>
	public void ClearResourcesMap()
	{
		m_dMonstersMap.Clear();
		m_dBoxsMap.Clear();
		m_dEtcsMap.Clear();
		m_dMapPieceMap.Clear();
		m_dMissileMap.Clear();
		m_dCharactersMap.Clear();
		m_dBotsMap.Clear();
		m_dEffectMap.Clear();
		m_dMapMap.Clear();
		m_dUIMap.Clear();
		m_dShelterRoomMap.Clear();
	}
	
	/// <summary>
	/// These getters return the live dictionaries, so any change a caller makes alters the cache
	/// itself.
	/// </summary>
	public Dictionary<string, UnityEngine.Object> GetMonsterMap()
	{
		return m_dMonstersMap;
	}
	
	public Dictionary<string, UnityEngine.Object> GetMapMap()
	{
		return m_dMapMap;
	}

	public Dictionary<string, UnityEngine.Object> GetMapPieceMap()
	{
		return m_dMapPieceMap;
	}
	
	public Dictionary<string, UnityEngine.Object> GetBoxMap()
	{
		return m_dBoxsMap;
	}
	
	public Dictionary<string, UnityEngine.Object> GetCharacterMap()
	{
		return m_dCharactersMap;
	}

	public Dictionary<string, UnityEngine.Object> GetShelterRoomMap()
	{
		return m_dShelterRoomMap;
	}

	public UnityEngine.Object GetShelterRoomResources(string key)
	{
		if(!m_dShelterRoomMap.ContainsKey(key))
			m_dShelterRoomMap.Add(key, Resources.Load("ShelterRoom/"+key));

		return m_dShelterRoomMap[key];
	}
	
	/// <summary>
	/// Key and file name both carry the Bot_ prefix, so key "A" is cached as "Bot_A" and loaded
	/// from "Bot/Bot_A".
	/// </summary>
	public UnityEngine.Object GetBotResources(string key)
	{
		string strFilename = "Bot_"+key;
		
		if(!m_dBotsMap.ContainsKey(strFilename))
			m_dBotsMap.Add(strFilename, Resources.Load("Bot/"+strFilename));

		return m_dBotsMap[strFilename];
	}
		
	public UnityEngine.Object GetMapResources(string key)
	{
		if(!m_dMapMap.ContainsKey(key))
			m_dMapMap.Add(key, Resources.Load("Map/"+key));

		return m_dMapMap[key];
	}

	public UnityEngine.Object GetMonsterResources(string key)
	{
		string strFilename = "Monster_"+key;

		if(!m_dMonstersMap.ContainsKey(strFilename))
			m_dMonstersMap.Add(strFilename, Resources.Load("Monster/"+strFilename));

		return m_dMonstersMap[strFilename];
	}
	
	public UnityEngine.Object GetCharacterResources(string key)
	{
		if(!m_dCharactersMap.ContainsKey(key))
			m_dCharactersMap.Add(key, Resources.Load("Obj/Character/"+key));

		return m_dCharactersMap[key];
	}
	
	/// <summary>
	/// Item and buff boxes share m_dBoxsMap and are kept apart by their ItemBoxObj_ and BuffBoxObj_
	/// prefixes.
	/// </summary>
	public UnityEngine.Object GetItemBoxResources(string key)
	{
		string strFilename = "ItemBoxObj_"+key;
		
		if(!m_dBoxsMap.ContainsKey(strFilename))
			m_dBoxsMap.Add(strFilename, Resources.Load("Obj/Box/"+strFilename));

		return m_dBoxsMap[strFilename];
	}
	
	public UnityEngine.Object GetBuffBoxResources(string key)
	{
		string strFilename = "BuffBoxObj_"+key;
		
		if(!m_dBoxsMap.ContainsKey(strFilename))
			m_dBoxsMap.Add(strFilename, Resources.Load("Obj/Box/"+strFilename));

		return m_dBoxsMap[strFilename];
	}

	/// <summary>
	/// The ad box key is used unprefixed, both in m_dBoxsMap and as the file name under Obj/Box.
	/// </summary>
	public UnityEngine.Object GetAdBoxResources(string key)
	{
		if(!m_dBoxsMap.ContainsKey(key))
			m_dBoxsMap.Add(key, Resources.Load("Obj/Box/"+key));
		
		return m_dBoxsMap[key];
	}

	/// <summary>
	/// The cache key leaves out thema, so once a key is loaded under one theme, asking for it under
	/// another returns the first object.
	/// </summary>
	public UnityEngine.Object GetMapPieceResources(string thema, string key)
	{
		if(!m_dMapPieceMap.ContainsKey(key))
			m_dMapPieceMap.Add(key, Resources.Load("MapPiece/"+thema+"/"+key));

		return m_dMapPieceMap[key];
	}

	public UnityEngine.Object GetEtcResources(string key)
	{
		if(!m_dEtcsMap.ContainsKey(key))
			m_dEtcsMap.Add(key, Resources.Load("Obj/Etc/"+key));

		return m_dEtcsMap[key];
	}

	/// <summary>
	/// The cache key is the bare key while the file loaded is Missile_ plus the key, unlike the
	/// other prefixed loaders.
	/// </summary>
	public UnityEngine.Object GetMissileResources(string key)
	{
		string strFilename = "Missile_"+key;
		
		if(!m_dMissileMap.ContainsKey(key))
			m_dMissileMap.Add(key, Resources.Load("Obj/Missile/"+strFilename));

		return m_dMissileMap[key];
	}

	public UnityEngine.Object GetEffectResources(string key)
	{
		if(!m_dEffectMap.ContainsKey(key))
			m_dEffectMap.Add(key, Resources.Load("Effect/"+key));

		return m_dEffectMap[key];
	}

	/// <summary>
	/// Explosions share m_dEffectMap with effects, stored under the Explosion_ prefix and loaded
	/// from Obj/Explosion instead of Effect.
	/// </summary>
	public UnityEngine.Object GetExplosionResources(string key)
	{
		string strFilename = "Explosion_"+key;
		
		if(!m_dEffectMap.ContainsKey(strFilename))
			m_dEffectMap.Add(strFilename, Resources.Load("Obj/Explosion/"+strFilename));

		return m_dEffectMap[strFilename];
	}

	public UnityEngine.Object GetUIResources(string key)
	{
		if(!m_dUIMap.ContainsKey(key))
			m_dUIMap.Add(key, Resources.Load("UI/"+key));

		return m_dUIMap[key];
	}
}
