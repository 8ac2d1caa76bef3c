/*
 * Unity component holding one show-type choice, set per instance in the Inspector, with
 * NamedCitizen as the default.
 */
using UnityEngine;

public class LobbyScene_CollectionShow : MonoBehaviour
{
	public enum ShowType
	{
		NamedCitizen	= 0,
		Material		= 1,
		Suit			= 2,
		Mask			= 3,
        Bot            = 4,
        Monster         = 5,
	}

	public ShowType m_eShowType = ShowType.NamedCitizen;
}
