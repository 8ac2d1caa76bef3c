/*
 * Stops the "explore" sound, shows the ending panel with its close button, comment, label and grid
 * children hidden, then plays a DOTween sequence. The comment fades in over one second, the label
 * and grid fade in together after a one-second pause, and the close button appears after another
 * pause. OkBtn clears the all-clear flag and loads the lobby scene.
 */
using UnityEngine;

public class EndingScene_Controller : MonoBehaviour {
	[SerializeField] public GameObject m_pEndingPanel;
	private void Start () {
		SoundManager.Instance.Stop ("explore");
		m_pEndingPanel.SetActive (true);
		m_pEndingPanel.transform.Find ("CloseBtn").gameObject.SetActive(false);
		m_pEndingPanel.transform.Find ("Comment").gameObject.SetActive (false);
		m_pEndingPanel.transform.Find ("Label").gameObject.SetActive (false);
		for (int i = 0; i < m_pEndingPanel.transform.Find ("Grid").childCount; i++) {
			m_pEndingPanel.transform.Find ("Grid").GetChild (i).gameObject.SetActive (false);
		}

		// The comment is re-enabled at alpha 0 so the first tween fades it in from invisible.
		m_pEndingPanel.transform.Find ("Comment").gameObject.SetActive (true);
		m_pEndingPanel.transform.Find ("Comment").GetComponent<UILabel> ().alpha = 0.0f;
		float logoAlpha = 0.0f;

		DG.Tweening.Sequence tween = DG.Tweening.DOTween.Sequence ();
		tween.Append (DG.Tweening.DOTween.To (() => logoAlpha, x => {
			logoAlpha = x;
			m_pEndingPanel.transform.Find ("Comment").GetComponent<UILabel> ().alpha = logoAlpha;
		}, 1.0f, 1.0f).SetEase (DG.Tweening.Ease.Linear).OnComplete (() => {
			m_pEndingPanel.transform.Find ("Label").gameObject.SetActive (true);
			m_pEndingPanel.transform.Find ("Label").GetComponent<UILabel> ().alpha = 0.0f;
			for (int i = 0; i < m_pEndingPanel.transform.Find ("Grid").childCount; i++) {
				m_pEndingPanel.transform.Find ("Grid").GetChild (i).gameObject.SetActive (true);
				m_pEndingPanel.transform.Find ("Grid").GetChild (i).GetComponent<UILabel> ().alpha = 0.0f;
			}
			// The shared logoAlpha is reset to 0 so the second tween's getter starts the label and
			// grid fade from 0 instead of 1.
			logoAlpha = 0.0f;
		}));
		tween.AppendInterval (1.0f);
		tween.Append (DG.Tweening.DOTween.To (() => logoAlpha, x => {
			logoAlpha = x;
			m_pEndingPanel.transform.Find ("Label").GetComponent<UILabel> ().alpha = logoAlpha;
			for (int i = 0; i < m_pEndingPanel.transform.Find ("Grid").childCount; i++) {
				m_pEndingPanel.transform.Find ("Grid").GetChild (i).GetComponent<UILabel> ().alpha = logoAlpha;
			}
		}, 1.0f, 1.0f).SetEase (DG.Tweening.Ease.Linear));
		// AppendInterval returns the sequence itself, so this OnComplete applies to the whole
		// sequence and fires after the final pause, about four seconds after Start (1 + 1 + 1 +
		// 1).
		tween.AppendInterval (1.0f).OnComplete (() => {
			m_pEndingPanel.transform.Find ("CloseBtn").gameObject.SetActive(true);
			logoAlpha = 0.0f;
		});
	}

	public void OkBtn () {
		PlayerManager.GetInst().m_isAllClear = false;
		AutoFade.LoadLevel ("LobbyScene");
	}
}
