/*
 * Turns text ids into strings in the selected language. The constructor takes the saved language,
 * or the device language when none is saved. It falls back to English when the name is not one of
 * eight listed names, saves the choice, then creates empty per-language dictionaries and the
 * nation code table. GetText treats the Korean dictionary as the list of known ids and reads the
 * string from the base language's dictionary. It then turns '@' into line breaks and fills the #1
 * to #3 placeholders. GetNationCode works from the device language alone, whatever base language
 * is chosen.
 */
using UnityEngine;
using System.Collections.Generic;

/** 다국적 언어 지원을 위한 클래스, TXT 파일을 읽어들여 처리. Language폴더에 있음.*/
public class LanguageManager 
{
    #region 변수.
    /// <summary>
    /// Shared instance, created on the first GetInst call.
    /// </summary>
    private static LanguageManager m_pInst = null;

    // 각국 언어 데이터를 저장시킬 타입도 Dictionary가 되겠음.
    public Dictionary<string, string> m_dKorean = null;         // 초기화에 사용될 딕셔너리.
    /// <summary>
    /// GetText reads one of these only after finding the id in m_dKorean, so each needs every
    /// Korean key or its indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, string> m_dEnglish = null;
    public Dictionary<string, string> m_dChinese = null;
    public Dictionary<string, string> m_dGerman = null;
    public Dictionary<string, string> m_dTurkish = null;
    public Dictionary<string, string> m_dPortuguese = null;
    public Dictionary<string, string> m_dSpanish = null;
    public Dictionary<string, string> m_dRussian = null;
    public Dictionary<string, string> m_dFrench = null;

    /// <summary>
    /// Maps device languages to numeric codes; filled once by SetNationCode.
    /// </summary>
    public Dictionary<SystemLanguage, int> m_dNationCode = null;

    /// <summary>
    /// Name of the selected language, compared by exact string in GetText.
    /// </summary>
    private string m_strBaseLanguage = ""; // 언어 저장. 시스템 못시킴.
    #endregion

    #region 함수.
    /** 생성자, 각국 언어 데이터 Dictionary 생성하기. */
    public LanguageManager()
    {
        string strlocalLanguage;

        // An empty saved value counts as unset, so the device language's enum name is used, e.g.
        // SystemLanguage.German becomes German.
        if (PlayerPrefs.GetString("localLanguage", string.Empty).Equals(string.Empty))
        {
            strlocalLanguage = Application.systemLanguage.ToString();
        }
        else
        {
            strlocalLanguage = PlayerPrefs.GetString("localLanguage");
        }

        List<string> lLanguageCode = new List<string>();
        lLanguageCode.Add("Korean"); // 한국어
        lLanguageCode.Add("English"); // 영어
        lLanguageCode.Add("German"); // 독일어
        lLanguageCode.Add("Turkish"); // 터키어
        lLanguageCode.Add("Portuguese"); // 포루투갈어
        lLanguageCode.Add("Spanish"); // 스페인어
        lLanguageCode.Add("Russian"); // 러시아어
        lLanguageCode.Add("French"); // 프랑스어

        bool bNation = false;
        // Case-sensitive match against the listed names; ChineseTraditional is not among them, so
        // it falls back to English here even though GetText has a branch for it.
        for (int k = 0; k < lLanguageCode.Count; ++k)
        {
            if (strlocalLanguage.Equals(lLanguageCode[k]))
            {
                bNation = true;
                break;
            }
        }

        if (!bNation)
        {
            // SetBaseLanguage also writes to PlayerPrefs, so the fallback is saved and later
            // starts no longer consult the device language.
            SetBaseLanguage("English");
        }
        else
        {
            SetBaseLanguage(strlocalLanguage);
        }

        m_dKorean = new Dictionary<string, string>();
        m_dEnglish = new Dictionary<string, string>();
        m_dChinese = new Dictionary<string, string>();
        m_dGerman = new Dictionary<string, string>();
        m_dTurkish = new Dictionary<string, string>();
        m_dPortuguese = new Dictionary<string, string>();
        m_dSpanish = new Dictionary<string, string>();
        m_dRussian = new Dictionary<string, string>();
        m_dFrench = new Dictionary<string, string>();

        m_dNationCode = new Dictionary<SystemLanguage, int>();

        // Must come after m_dNationCode is created; SetNationCode uses Add, which throws on a key
        // already present.
        SetNationCode();
    }

    // 1. 인스턴스.
    public static LanguageManager GetInst()
    {
        if (null == m_pInst)
        {
            m_pInst = new LanguageManager();
        }
        return m_pInst;
    }

    // 2. 인스턴스 파괴.
    public void Destroy()
    {
        // Only clears the static reference; the next GetInst reruns the constructor with new empty
        // dictionaries and rereads the saved language.
        m_pInst = null;
    }

    // 3. 국가코드 세팅.
    private void SetNationCode()
    {
        // Italian has a code though it is not a selectable base language; unlisted languages get 0
        // from GetNationCode.
        m_dNationCode.Add(SystemLanguage.Korean, 1); //한국.
        m_dNationCode.Add(SystemLanguage.English, 2); //영어.
        m_dNationCode.Add(SystemLanguage.German, 3); //독일어.
        m_dNationCode.Add(SystemLanguage.French, 4); //프랑스.
        m_dNationCode.Add(SystemLanguage.Spanish, 5); //스페인.
        m_dNationCode.Add(SystemLanguage.Portuguese, 6); //포루투갈.
        m_dNationCode.Add(SystemLanguage.Russian, 7); //러시아.
        m_dNationCode.Add(SystemLanguage.Turkish, 8); //터키.
        m_dNationCode.Add(SystemLanguage.Italian, 9); //이탈리아.
    }

    // 5. 언어 셋팅.
    public void SetBaseLanguage(string strLang)
    {
        m_strBaseLanguage = strLang;
        // Saved at once, so the choice survives restarts and takes precedence over the device
        // language in the constructor.
        PlayerPrefs.SetString("localLanguage", strLang);
    }

    // 5. 언어저장 됬던거 가져오기.
    public string GetBaseLanguage()
    {
        return m_strBaseLanguage;
    }

    // 5. 나라 코드 얻기.
    public int GetNationCode()
    {
        // Compares against the device language, not m_strBaseLanguage, e.g. an Italian device
        // gives 9 while text shows in English.
        foreach (KeyValuePair<SystemLanguage, int> pair in m_dNationCode)
        {
            if (pair.Key == Application.systemLanguage)
            {
                return pair.Value;
            }
        }

        return 0; // 일치하는 나라가 없으면 0 리턴.
    }

    // 6. id값으로 뽑아줌.
    public string GetText(string strId, string strCustomArg1, string strCustomArg2, string strCustomArg3)
    {
        string strOutstring = string.Empty;

        // An id absent from the Korean table is returned unchanged as the text.
        if (m_dKorean.ContainsKey(strId))
        {
            // If the base language matches none of these names, the result stays an empty string.
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strOutstring = m_dKorean[strId];
            }
            else if(m_strBaseLanguage.Equals("English"))
            {
                strOutstring = m_dEnglish[strId];
            }
            else if(m_strBaseLanguage.Equals("ChineseTraditional"))
            {
                strOutstring = m_dChinese[strId];
            }
            else if (m_strBaseLanguage.Equals("German"))
            {
                strOutstring = m_dGerman[strId];
            }
            else if (m_strBaseLanguage.Equals("Turkish"))
            {
                strOutstring = m_dTurkish[strId];
            }
            else if (m_strBaseLanguage.Equals("Portuguese"))
            {
                strOutstring = m_dPortuguese[strId];
            }
            else if (m_strBaseLanguage.Equals("Spanish"))
            {
                strOutstring = m_dSpanish[strId];
            }
            else if (m_strBaseLanguage.Equals("Russian"))
            {
                strOutstring = m_dRussian[strId];
            }
            else if (m_strBaseLanguage.Equals("French"))
            {
                strOutstring = m_dFrench[strId];
            }

            // Runs before the placeholders are filled, so '@' inside the arguments is kept as is.
            strOutstring = strOutstring.Replace('@', '\n');

            // Each placeholder is filled only for a non-empty argument, e.g. "Got #1 gold" with
            // "50" gives "Got 50 gold"; a null argument passes the check and String.Replace then
            // deletes the placeholder.
            if (strCustomArg1 != string.Empty)
            {
                strOutstring = strOutstring.Replace("#1", strCustomArg1);
            }

            if (strCustomArg2 != string.Empty)
            {
                strOutstring = strOutstring.Replace("#2", strCustomArg2);
            }

            if (strCustomArg3 != string.Empty)
            {
                strOutstring = strOutstring.Replace("#3", strCustomArg3);
            }
        }
        else
        {
            strOutstring = strId;
        }

        return strOutstring;
    }

    /// <summary>
    /// Same lookup, fallback and '@' handling, filling #1 and #2 only, so any #3 stays in the text.
    /// </summary>
    public string GetText(string strId, string strCustomArg1, string strCustomArg2)
    {
        string strOutstring = string.Empty;

        if (m_dKorean.ContainsKey(strId))
        {
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strOutstring = m_dKorean[strId];
            }
            else if (m_strBaseLanguage.Equals("English"))
            {
                strOutstring = m_dEnglish[strId];
            }
            else if (m_strBaseLanguage.Equals("ChineseTraditional"))
            {
                strOutstring = m_dChinese[strId];
            }
            else if (m_strBaseLanguage.Equals("German"))
            {
                strOutstring = m_dGerman[strId];
            }
            else if (m_strBaseLanguage.Equals("Turkish"))
            {
                strOutstring = m_dTurkish[strId];
            }
            else if (m_strBaseLanguage.Equals("Portuguese"))
            {
                strOutstring = m_dPortuguese[strId];
            }
            else if (m_strBaseLanguage.Equals("Spanish"))
            {
                strOutstring = m_dSpanish[strId];
            }
            else if (m_strBaseLanguage.Equals("Russian"))
            {
                strOutstring = m_dRussian[strId];
            }
            else if (m_strBaseLanguage.Equals("French"))
            {
                strOutstring = m_dFrench[strId];
            }

            strOutstring = strOutstring.Replace('@', '\n');

            if (strCustomArg1 != string.Empty)
            {
                strOutstring = strOutstring.Replace("#1", strCustomArg1);
            }
            if (strCustomArg2 != string.Empty)
            {
                strOutstring = strOutstring.Replace("#2", strCustomArg2);
            }
        }
        else
        {
            strOutstring = strId;
        }

        return strOutstring;
    }

    /// <summary>
    /// Same lookup with only #1 filled.
    /// </summary>
    public string GetText(string strId, string strCustomArg)
    {
        string strOutstring = string.Empty;

        if (m_dKorean.ContainsKey(strId))
        {
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strOutstring = m_dKorean[strId];
            }
            else if (m_strBaseLanguage.Equals("English"))
            {
                strOutstring = m_dEnglish[strId];
            }
            else if (m_strBaseLanguage.Equals("ChineseTraditional"))
            {
                strOutstring = m_dChinese[strId];
            }
            else if (m_strBaseLanguage.Equals("German"))
            {
                strOutstring = m_dGerman[strId];
            }
            else if (m_strBaseLanguage.Equals("Turkish"))
            {
                strOutstring = m_dTurkish[strId];
            }
            else if (m_strBaseLanguage.Equals("Portuguese"))
            {
                strOutstring = m_dPortuguese[strId];
            }
            else if (m_strBaseLanguage.Equals("Spanish"))
            {
                strOutstring = m_dSpanish[strId];
            }
            else if (m_strBaseLanguage.Equals("Russian"))
            {
                strOutstring = m_dRussian[strId];
            }
            else if (m_strBaseLanguage.Equals("French"))
            {
                strOutstring = m_dFrench[strId];
            }

            strOutstring = strOutstring.Replace('@', '\n');

            if (strCustomArg != string.Empty)
            {
                strOutstring = strOutstring.Replace("#1", strCustomArg);
            }
        }
        else
        {
            strOutstring = strId;
        }

        return strOutstring;
    }

    public string GetText(string strId)
    {
        // The empty argument leaves every placeholder in place; only the '@' conversion applies.
        return GetText(strId,  string.Empty);
    }

    #endregion
}
