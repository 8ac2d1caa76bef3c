using UnityEngine;
using System.Collections;

/// <summary>
/// 씬 전환: 페이드 아웃 → LoadingScene → (LoadingScene_Controller가 다음 씬 로드) → 페이드 인.
/// 자신의 DontDestroyOnLoad 오브젝트 위에서 코루틴으로 페이드한다.
/// </summary>
public class AutoFade : MonoBehaviour
{
    private static AutoFade m_pInst = null;

    public static string m_strNextScene = null;     // LoadingScene 다음에 로드할 씬
    public static float m_fFadeOutTime = 0.5f;      // 페이드 아웃 시간 (초)
    public static float m_fFadeInTime = 0.5f;       // 페이드 인 시간 (초)
    public static Color m_cColor = Color.black;     // 페이드 색

    public static Color m_cQuadColor;               // 화면을 덮는 색 (알파 = 페이드 정도)

    private static AutoFade GetInst()
    {
        if (m_pInst == null)
        {
            GameObject obj = new GameObject("AutoFade");
            DontDestroyOnLoad(obj);
            m_pInst = obj.AddComponent<AutoFade>();
        }
        return m_pInst;
    }

    // 1. 다음 씬 이름을 기억하고 페이드 아웃 후 LoadingScene으로 간다.
    public static void LoadLevel(string strLevelName)
    {
        m_strNextScene = strLevelName;
        GetInst().StopAllCoroutines();
        GetInst().StartCoroutine(GetInst().FadeOut());
    }

    // 2. LoadingScene_Controller가 다음 씬을 활성화한 뒤 호출.
    public static void FadeInStart()
    {
        GetInst().StopAllCoroutines();
        GetInst().StartCoroutine(GetInst().FadeIn());
    }

    // 색과 알파만 기억한다. 그리는 것은 없음.
    public static void DrawQuad(Color aColor, float fAlpha)
    {
        aColor.a = fAlpha;
        m_cQuadColor = aColor;
    }

    private IEnumerator FadeOut()
    {
        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            t = Mathf.Clamp01(t + Time.deltaTime / m_fFadeOutTime);
            DrawQuad(m_cColor, t);
        }
        LoadingScene_Controller.LoadScene();
    }

    private IEnumerator FadeIn()
    {
        float t = 1.0f;
        while (t > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            t = Mathf.Clamp01(t - Time.deltaTime / m_fFadeInTime);
            DrawQuad(m_cColor, t);
        }
    }
}
