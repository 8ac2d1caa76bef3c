/*
 * A pickup holding a buff pack id: Init stores the id and sets the sprite from the pack's resource
 * name, and a touching character target receives the pack before the pickup is destroyed.
 */
using UnityEngine;

public class BuffObj : MonoBehaviour
{	
	private int			m_iBuffIdPackId;

	public tk2dSprite	m_pBuffImg;

	public void Init(int id)
	{
		m_iBuffIdPackId = id;

		var data = BuffManager.GetInst().GetBuffPackData(m_iBuffIdPackId);
		m_pBuffImg.SetSprite("ingame_buff_item_" + data.m_strResName);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.CompareTag("Character_Target"))
		{
			SoundManager.Instance.PlayShot("uw_getitem");

			Character character = col.transform.parent.GetComponent<Character>();
			character.GetBuffPack(m_iBuffIdPackId);

			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	public int GetBuffId()
	{
		return m_iBuffIdPackId;
	}
}
