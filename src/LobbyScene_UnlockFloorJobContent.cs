/*
 * Shows a job headcount requirement for unlocking a floor. It counts owned grade-2 characters
 * whose job matches, shows "(count/required)" with the job icons and name, and tints them green
 * when met and red otherwise.
 */
using UnityEngine;

public class LobbyScene_UnlockFloorJobContent : MonoBehaviour {

    public void Init(RoomManager.FloorUnlockCondition unlockCondition) {

        // Only grade-2 characters are counted. Example: two grade-2 characters with the matching
        // job against a requirement of 3 shows "(2/3)" in red.
        int iCount = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++) {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2) {
                if (unlockCondition.m_iRefId == PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iJobId) {
                    iCount++;
                }
            }
        }

        string countStr = (iCount + "/" + unlockCondition.m_iRef);

        transform.Find("Count").GetComponent<UILabel>().text = "(" + countStr + ")";

        // Both icons and the name key are built from the job id; for example, job 4 uses
        // "lobby_icon_facilities_4" and "JOB_4".
        transform.Find("JobIcon1").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + unlockCondition.m_iRefId;
        transform.Find("JobIcon2").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + unlockCondition.m_iRefId;
        transform.Find("JobName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + unlockCondition.m_iRefId);

        // Met when the count is at least the required number, so a surplus also shows green.
        if (iCount >= unlockCondition.m_iRef) {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(0, 1, 0);
            transform.Find("JobIcon1").GetComponent<UISprite>().color = new Color(0, 1, 0);
            transform.Find("JobIcon2").GetComponent<UISprite>().color = new Color(0, 1, 0);
        } else {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(1, 0, 0); ;
            transform.Find("JobIcon1").GetComponent<UISprite>().color = new Color(1, 0, 0); ;
            transform.Find("JobIcon2").GetComponent<UISprite>().color = new Color(1, 0, 0); ;
        }
    }
}
