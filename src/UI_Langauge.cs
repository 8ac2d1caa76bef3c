/*
 * At Start, sets the UILabel's text to GetText for its key, but only when the key is non-empty and
 * present in m_dKorean.
 */
using UnityEngine;

public class UI_Langauge : MonoBehaviour {

    public string m_strLanguageKey;

	// Use this for initialization
	void Start ()
    {
        if(!m_strLanguageKey.Equals(string.Empty) && LanguageManager.GetInst().m_dKorean.ContainsKey(m_strLanguageKey) && this.GetComponent<UILabel>() != null)
        {
            this.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(m_strLanguageKey);
        }

    }

}
