/*
 * Fills one unlock-condition label according to the condition type and shows its Check child when
 * the player's current progress meets the required value.
 */
using UnityEngine;

public class LobbyScene_MapUnlockConditionContent : MonoBehaviour {

    public void Init(int conditionId)
    {
	MapManager.UnlockConditionData data = MapManager.GetInst().GetUnlockConditionData(conditionId);

	bool isCheck = false;
	string unlockConditionString = string.Empty;

	// Type 1 counts unlocked floors for room m_iRefId, type 2 uses the player's shelter upgrade
	// count and type 3 the mission clear count. Any other type leaves the label empty and the
	// check hidden.
	if (data.m_iType == 1)
	{
	    string need = string.Empty;
	    // A reference id of 0 is labelled with the "TOTAL" text instead of a room name.
	    if (data.m_iRefId == 0)
	    {
                need = LanguageManager.GetInst().GetText("TOTAL");
	    }
	    else
	    {
		need = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + data.m_iRefId);
	    }
	    unlockConditionString = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_1", need,data.m_iRef.ToString());
	    // Progress is appended as "(current/required)"; 2 of 3 floors gives " (2/3)" and leaves
	    // the check off, which turns on once current reaches required.
	    unlockConditionString += " (" + RoomManager.GetInst().GetFloorUnlockCount(data.m_iRefId)+ "/" + data.m_iRef+")";

	    if (RoomManager.GetInst().GetFloorUnlockCount(data.m_iRefId) >= data.m_iRef)
	    {
		isCheck = true;
	    }
	}
	else if(data.m_iType == 2)
	{
            string need =string.Empty;
            if (data.m_iRefId == 0)
            {
                need = LanguageManager.GetInst().GetText("TOTAL");
            }
            else
            {
                need = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_"+data.m_iRefId);
            }
		
	    unlockConditionString = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_2", need, data.m_iRef.ToString());
	    // Same format as type 1, with the player's shelter upgrade count as the current value.
	    unlockConditionString += " (" + PlayerManager.GetInst().m_iShelterUpgradeCnt+ "/" + data.m_iRef+")";

	    if (PlayerManager.GetInst().m_iShelterUpgradeCnt >= data.m_iRef)
	    {
		isCheck = true;
	    }
	}
	else if(data.m_iType == 3)
	{
	    unlockConditionString = LanguageManager.GetInst().GetText("MAP_UNLOCK_CONDITION_3", data.m_iRef.ToString());
	    unlockConditionString += " (" + PlayerManager.GetInst().m_iMissionClearCnt + "/" + data.m_iRef + ")";

	    if (PlayerManager.GetInst().m_iMissionClearCnt >= data.m_iRef)
	    {
		isCheck = true;
	    }
	}

	this.GetComponent<UILabel>().text =unlockConditionString;

	if (isCheck)
	{
	    this.transform.Find("Check").gameObject.SetActive(true);
        }
	else
	{
	    this.transform.Find("Check").gameObject.SetActive(false);
	}
    }	
}
