/*
 * Holds an inspector-set item category: Material, Mask, Suit, Bot or All.
 */
using UnityEngine;

public class LobbyScene_ItemListShow : MonoBehaviour
{
    public ShowType m_eShowType;

    public enum ShowType
    {
        Material,
        Mask,
        Suit,
        Bot,
        All,
    }
}
