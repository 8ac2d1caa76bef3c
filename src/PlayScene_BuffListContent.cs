/*
 * Keeps one buff list entry in step with its Buff. Init chooses a debuff or normal background and
 * sets the icon, and Update recomputes the slider fill every frame from the buff's current and
 * total consume values.
 */
using UnityEngine;

public class PlayScene_BuffListContent : MonoBehaviour {
	private Buff m_pBuff;

	public UISlider m_pSlider;

	public void Init(Buff buff) {
		m_pBuff = buff;

		if(m_pBuff.m_pBuffData.m_isDebuff) {
			GetComponent<UISprite>().spriteName = "ingame_item_bg_d";
		} else {
			GetComponent<UISprite>().spriteName = "ingame_item_bg";
		}

		ValueUpdate();
		SliderUpdate();
	}

	public void SliderUpdate() {
		transform.Find("Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_" + m_pBuff.m_pBuffData.m_strResName;
	}

	public void ValueUpdate() {
		// The fill is the share of the buff used so far. For example, 3.0 of 6 gives 0.5.
		m_pSlider.value = m_pBuff.m_fNowConsumeValue / m_pBuff.m_iConsumeValue;
	}

	void Update() {
		ValueUpdate();
	}
}
