using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


public class LoadingScene_Controller : MonoBehaviour
{
    [SerializeField]
    private UISlider progressBar;
    [SerializeField]
    private UILabel progressLabel;

    bool m_isLoadComplete;

    private string nextSceneName;

    void Start()
    {
        m_isLoadComplete = false;
        StartCoroutine(FadeInLoadingScene()); // 2 - AutoFade에서 쓰는 FadeIn 함수 사용
    }

    IEnumerator FadeInLoadingScene()
    {
        float t = 1.0f;

        while (t > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            t = Mathf.Clamp01(t - Time.deltaTime / (AutoFade.m_fFadeInTime)); // 1 - 값 설정 위해 fadeInTime 사용, fadeOutTime과 다를 수 있음
            AutoFade.DrawQuad(AutoFade.m_cColor, t);
        }
        StartCoroutine(LoadNextScene()); // 3 - LoadingScene 전용 로드함수 LoadNextScene() 호출
    }

    public static void LoadScene() // 4 - AutoFade에서 호출하는 함수
    {
        SceneManager.LoadScene("LoadingScene");

    }

    IEnumerator LoadNextScene() // 5 - 호출한 씬 비동기 로드 시작
    {
        yield return null; // 다음 프레임까지 대기

        // Activation is held back so the fade-out can finish before the new scene shows.
        AsyncOperation op = SceneManager.LoadSceneAsync(AutoFade.m_strNextScene);

        op.allowSceneActivation = false; // AsyncOperation.progress 사용해 진행 상황을 받아 옴

        float timer = 0.0f;
        while (!op.isDone)
        {
            yield return null;
            timer += Time.deltaTime;
            // timer grows every frame and is used as the Lerp factor, so the bar catches up faster
            // the longer it waits.
            progressBar.value = Mathf.Lerp(progressBar.value, op.progress, timer);
            progressLabel.text = string.Format("{0} %", (int)(progressBar.value * 100));

            // With activation held, progress stops at 0.9, so 0.9 counts as fully loaded.
            if (op.progress >= 0.9f) // 실제 씬이 다 읽힘
            {
                progressBar.value = Mathf.Lerp(progressBar.value, 1f, timer);
                progressLabel.text = string.Format("{0} %", (int)(progressBar.value * 100));
                // The flag keeps the fade from starting more than once while isDone stays false.
                if (progressBar.value == 1f && !m_isLoadComplete)
                {
                    m_isLoadComplete = true;
                    StartCoroutine(Fade(op)); // 코루틴 Fade로 마무리 수행
                }
            }
            else
            {
                progressBar.value = Mathf.Lerp(progressBar.value, op.progress, timer);
                progressLabel.text = string.Format("{0} %", (int)(progressBar.value * 100));
                if (progressBar.value >= op.progress)
                {
                    // Resets the speed-up once the bar has caught up with the real progress.
                    timer = 0f;
                }
            }
        }
    }

    IEnumerator Fade(AsyncOperation op) // 6 - LoadSceneAsync 로드 완료 감지 및 FadeOut 적용
    {
        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            t = Mathf.Clamp01(t + Time.deltaTime / AutoFade.m_fFadeOutTime);
            AutoFade.DrawQuad(AutoFade.m_cColor, t);
        }
        // isDone becomes true only after this line, which ends the LoadNextScene loop.
        op.allowSceneActivation = true;// 실제 씬 들어가게해줌
        AutoFade.FadeInStart();
    }




}
