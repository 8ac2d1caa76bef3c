/*
 * Unity component holding one sort choice, set per instance in the Inspector, with Name as the
 * default.
 */
using UnityEngine;

public class LobbyScene_CitizenListSort : MonoBehaviour
{
	public SortType m_eSortType = SortType.Name;

	public enum SortType
	{
		Name		= 0,
		Level		= 1,
		Job			= 2,
		State		= 3,
		Happy		= 4,
        Ability     = 5,
	}
}
