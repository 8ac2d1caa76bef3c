/*
 * Watches Unity's log stream and reacts to the first error or exception by showing an error marker
 * and an exit prompt through whichever scene controller is present. The Instance getter lazily
 * creates a host object when none exists. Awake registers the component as the instance and keeps
 * it alive across scene loads. OnEnable and OnDisable attach and detach HandleProcess on
 * Application.logMessageReceived. m_isError is the shared state that limits handling to a single
 * report.
 */
using UnityEngine;

public class ErrorExceptionManager : MonoBehaviour
{
    private static ErrorExceptionManager m_pInst;
    /// <summary>
    /// Latch that is set to true on the first handled error or exception; nothing in this class
    /// sets it back to false, so every later log message is ignored.
    /// </summary>
    public bool m_isError;
    
    /// <summary>
    /// Filled in Awake from the Resources asset "TempPanel"; the as-cast leaves it null if that
    /// asset is missing or is not a GameObject.
    /// </summary>
    public GameObject m_pTempPanel;

    public static ErrorExceptionManager Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a new
            // host object is created in that case too.
            if (m_pInst == null)
            {
                GameObject pObj = new GameObject("ErrorExceptionHandler");
                // AddComponent runs Awake at once, and Awake assigns m_pInst to this same
                // component.
                m_pInst = pObj.AddComponent<ErrorExceptionManager>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        // Keeps the host alive across scene loads so the log subscription made in OnEnable
        // persists.
        DontDestroyOnLoad(this);
        m_pInst = this;
        m_pTempPanel = Resources.Load("TempPanel") as GameObject;
    }

    /// <summary>
    /// Only clears the static reference; the existing object stays enabled and keeps receiving log
    /// messages, and the next Instance access creates another host.
    /// </summary>
    public static void Destroy()
    {
        m_pInst = null;
    }

    public void InitHandler()
    {
    }

    void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable so a disabled or destroyed component is not
        // called back.
        Application.logMessageReceived += HandleProcess;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleProcess;
    }

    public void HandleProcess(string condition, string stackTrace, LogType type)
    {
        if (!m_isError)
        {
            // Both the message and the stack trace must be non-empty; messages logged without a
            // stack trace are skipped.
            if (!condition.Equals(string.Empty) && !stackTrace.Equals(string.Empty))
            {
                string _strMessage = string.Empty;
                _strMessage = "48 (131)\n" + LanguageManager.GetInst().GetText("ERROR_EXCEPTION", PlayerManager.GetInst().GetNickName());
                // Only Exception and Error are acted on; Warning, Log and Assert fall through the
                // switch without setting the latch.
                switch (type)
                {
                    case LogType.Exception:
                        // The latch is set before the UI lookups below. If one of those lookups
                        // throws, Unity logs that exception and this handler runs again, but the
                        // latch makes it return without doing anything.
                        m_isError = true;
                        // Assumes the hierarchy UI Root/FeedbackPanel/Error exists in the current
                        // scene.
                        GameObject.Find("UI Root").transform.Find("FeedbackPanel").Find("Error").gameObject.SetActive(true);
                        // Probes the SceneController object for the login, lobby, play and
                        // invasion controllers in that order. Only the first one found closes its
                        // loading panel and opens an OK panel in the GameExit state.
                        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        break;
                    // Same handling as the Exception case.
                    case LogType.Error:
                        m_isError = true;
                        GameObject.Find("UI Root").transform.Find("FeedbackPanel").Find("Error").gameObject.SetActive(true);
                        if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
                        {
                            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
                            GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkPanel(_strMessage, UI_Ok.State.GameExit);
                        }
                        break;
                }
            }
        }
    }
}
