/*
 * Shows one waiting mutation character in a plain list entry. Init stores the character and draws
 * its portrait, name, job and pollution markers. Remove asks the server, through the controller's
 * web request object, to remove that character. Init must run before Remove, because Remove reads
 * the stored character's id.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_MutationWaitListContent : MonoBehaviour {
    public GameObject m_pPollutionLevel;
    public UIGrid m_pPollutionLevelGrid;

    private CharacterManager.CharacterOwn m_pCharacterOwn;

    /// <summary>
    /// Uses the same sprite naming as the mutation list row. Sex type 2 adds "_w" to the body and
    /// non-shared suit sprites. A skin id outside 1 to 3 leaves the body sprite unchanged.
    /// </summary>
    public void Init(CharacterManager.CharacterOwn character) {
        this.m_pCharacterOwn = character;

        string tPostFix = string.Empty;
        if(this.m_pCharacterOwn.m_pData.m_iSexType == 2) {
            tPostFix = "_w";
        }

        if (this.m_pCharacterOwn.m_pData.m_iSkinColorId == 1) {
            //white
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + tPostFix;
        } else if (this.m_pCharacterOwn.m_pData.m_iSkinColorId == 2) {
            //yellow
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + tPostFix;
        } else if (this.m_pCharacterOwn.m_pData.m_iSkinColorId == 3) {
            //black
            this.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + tPostFix;
        }

        //hair
        this.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
        // Hair id 0 means no hair. The layer is hidden first, so only a nonzero id shows one.
        if(this.m_pCharacterOwn.m_pData.m_iHairId != 0) {
            this.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            this.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(this.m_pCharacterOwn.m_pData.m_iHairId).m_strMutationResName;
        }

        //face
        this.transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_mu_" + CharacterManager.GetInst().GetFaceData(this.m_pCharacterOwn.m_pData.m_iFaceId).m_strMutationResName + "_happy";

        // Suit and mask start hidden. When several items of one type are equipped, the last one in
        // the list sets the sprite.
        this.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        this.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);

        //wear
        for (int i = 0; i < this.m_pCharacterOwn.m_lEquipItem.Count; i++) {
            if (ItemManager.GetInst().GetItemData(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == ItemManager.Type.Suit.GetHashCode()) {
                this.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);
                // Non-shared suits have one sprite per sex, so the postfix is added. Shared suits
                // use the bare resource name.
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_isSexSharing) {
                    this.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName + tPostFix;
                } else {
                    this.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            } else if (ItemManager.GetInst().GetItemData(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == ItemManager.Type.Mask.GetHashCode()) {
                this.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                this.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mu_mask_" + ItemManager.GetInst().GetItemData(this.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        this.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + this.m_pCharacterOwn.m_pData.m_strName;
        // Here the job label is prefixed with the "JOB" text and a colon.
        this.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB") + " : " + LanguageManager.GetInst().GetText("JOB_" + this.m_pCharacterOwn.m_pData.m_iJobId);
        this.transform.Find("JobIcon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + this.m_pCharacterOwn.m_pData.m_iJobId;
        // Remaining pollution over the starting level. For example, a start of 4 with 1 cure gives
        // "3 / 4".
        this.transform.Find("PollutionLabel").GetComponent<UILabel>().text = (this.m_pCharacterOwn.m_pData.m_iStartPollutionLevel - this.m_pCharacterOwn.m_iCureCount) + " / " + this.m_pCharacterOwn.m_pData.m_iStartPollutionLevel;

        // Destroys child 0 once per original child. DestroyImmediate detaches each one at once, so
        // index 0 always points at the next remaining child.
        for (int i = 0, length = this.m_pPollutionLevelGrid.transform.childCount; i < length; i++) {
            Transform child = this.m_pPollutionLevelGrid.transform.GetChild(0);
            GameObject.DestroyImmediate(child.gameObject);
        }

        // One marker per starting level; Reposition then lays them out.
        for (int i = 0; i < this.m_pCharacterOwn.m_pData.m_iStartPollutionLevel; i++) {
            NGUITools.AddChild(this.m_pPollutionLevelGrid.gameObject, this.m_pPollutionLevel);
        }

        this.m_pPollutionLevelGrid.GetComponent<UIGrid>().Reposition();

    }

    public void Remove() {
        LobbyScene_Controller tController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        List<int> cList = new List<int>();
        cList.Add(this.m_pCharacterOwn.m_iId);
        // Sends a one-element id list together with the numeric value of the Outside character
        // type.
        tController.m_pLobbyWebRequest.RemoveCharacter(cList, CharacterManager.Type.Outside.GetHashCode());
    }
}
