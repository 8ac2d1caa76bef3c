/*
 * Confirmation dialog for removing characters: Show stores a State and optional JSON data and
 * fills two labels, and OkBtn turns that State into a RemoveCharacter request on the lobby's
 * web-request object. Single kicks send the lobby's selected character; the two bulk states gather
 * waiting characters of one grade and, if any waiting character meets a warning condition, open a
 * second ok/cancel confirmation instead of sending. Closing hides this panel and the black
 * backdrop owned by the parent feedback panel.
 */
using UnityEngine;
using System.Net.Json;
using System.Collections.Generic;

public class UI_BanishOkCancel : MonoBehaviour
{
    public enum State
    {
        CitizenKick = 0,
        WaitCitizenKick,
        WaitMutationKick,
        CitizenAllRemove,
        MutationAllRemove,
    };

    /// <summary>
    /// Set by Show and read by OkBtn to pick which removal to request.
    /// </summary>
    private State m_eState;

    /// <summary>
    /// The CitizenKick and WaitCitizenKick branches read its isListKick entry; the other states
    /// never touch it.
    /// </summary>
    private JsonObjectCollection m_pJsonData;

    public void Show(string str1, string str2, State state, JsonObjectCollection jsonData)
    {
        this.gameObject.SetActive(true);
        m_eState = state;

        m_pJsonData = jsonData;

        transform.Find("Label1").GetComponent<UILabel>().text = str1;
        transform.Find("Label2").GetComponent<UILabel>().text = str2;
    }

    public void OkBtn()
    {
        ClosePanel();

        if (m_eState == State.CitizenKick)
        {
            LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            List<int> idList = new List<int>();
            idList.Add(sceneController.m_pSelectCharacter.m_iId);

            // isListKick picks the removal-type code sent with the id: 1 when true and 5 when
            // false here, while the waiting-citizen branch below uses 2 and 6.
            bool isListKick = bool.Parse(m_pJsonData["isListKick"].GetValue().ToString());

            if (isListKick == true)
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 1);
            }
            else
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 5);
            }
        }
        else if (m_eState == State.WaitCitizenKick)
        {
            LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            List<int> idList = new List<int>();
            idList.Add(sceneController.m_pSelectCharacter.m_iId);

            bool isListKick = bool.Parse(m_pJsonData["isListKick"].GetValue().ToString());

            if (isListKick == true)
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 2);
            }
            else
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 6);
            }
        }
        else if(m_eState == State.WaitMutationKick)
        {
            LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            List<int> idList = new List<int>();
            idList.Add(sceneController.m_pSelectCharacter.m_iId);

            // A waiting mutation is removed singly with type 3 and reads no JSON flag.
            sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 3);
        }
        else if(m_eState == State.CitizenAllRemove)
        {
            LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            List<int> idList = new List<int>();
            bool isWarning = false;
            // Collects ids of waiting characters with grade 2 only, but the warning flag is set by
            // any waiting character with rareType above 1, whatever its grade. Example: grades [2,
            // 1] with rareTypes [1, 3] collect one id yet still warn.
            for(int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if(PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
                {
                    idList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i].m_iId);
                }

                if(isWarning == false && PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iRareType > 1)
                {
                    isWarning = true;
                }
            }
            // A warning opens a second confirmation with CitizenAllRemoveOk and sends nothing
            // here; otherwise the grade-2 ids go out with type 2, which goes out with an empty
            // list if no waiting character has grade 2.
            if(isWarning)
            {
                sceneController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_ALL_KICK_WARNING"), UI_OkCancel.State.CitizenAllRemoveOk, true);
            }
            else
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 2);
            }
        }
        else if(m_eState == State.MutationAllRemove)
        {
            LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

            List<int> idList = new List<int>();
            bool isWarning = false;
            // Mirrors the citizen sweep: grade-1 ids are gathered, and a starting pollution level
            // of 3 or more on any waiting character opens the MutationAllRemoveOk warning instead
            // of sending type 3.
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
                if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                {
                    idList.Add(PlayerManager.GetInst().m_lWaitCharacterList[i].m_iId);
                }

                if(isWarning == false && PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iStartPollutionLevel >= 3)
                {
                    isWarning = true;
                }
            }
            if (isWarning)
            {
                sceneController.OpenOkCancelPanel(LanguageManager.GetInst().GetText("WAIT_MUTATION_ALL_KICK_WARNING"), UI_OkCancel.State.MutationAllRemoveOk, true);
            }
            else
            {
                sceneController.m_pLobbyWebRequest.RemoveCharacter(idList, 3);
            }
        }
    }

    public void CancelBtn()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        // The backdrop lives on the parent UI_FeedbackPanel, so this panel must stay parented
        // under it.
        this.transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
    }
}
