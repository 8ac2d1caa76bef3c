using UnityEngine;

public class DebuffIcon : MonoBehaviour 
{
    public BuffManager.buffData m_pBuffData;

    public DebuffIcon() { }

    public void Init(BuffManager.buffData buffData)
    {
        m_pBuffData = buffData;
        // Sprite name is "ingame_buff_" plus the buff's resource name, e.g. "poison" gives
        // "ingame_buff_poison".
        GetComponent<tk2dSprite>().SetSprite("ingame_buff_" + m_pBuffData.m_strResName);
    }
}
