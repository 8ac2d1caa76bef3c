/*
 * Fills a small lobby card for one character: a frame chosen by rarity, a layered thumbnail of
 * body, hair, face, suit and mask sprites, name and job labels, and a row of pollution-level
 * icons. Init does all of this in one pass. It gets hair, face and item data from the
 * CharacterManager and ItemManager singletons and text from LanguageManager. Sprite names are
 * built by joining fixed prefixes with ids or looked-up resource names, so children named
 * CitizenImg, Body, Hair, Face, Suit, Mask, Name, Job, JobIcon and PollutionLabel must exist under
 * this object.
 */
using UnityEngine;
using DG.Tweening;
using System;


public class PlayScene_CharacterContent : MonoBehaviour
{
    /// <summary>
    /// Grid that holds one icon per pollution level; Init empties and refills it.
    /// </summary>
    public UIGrid m_pPollutionLevelGrid = null;
    /// <summary>
    /// Template copied into the grid once per level.
    /// </summary>
    public GameObject m_pPollutionLevel = null;
    

    public void Init(CharacterManager.TempCharacterOwn character)
    {
        // The plain frame is set first, so any rare type other than 2 or 3 keeps it.
        gameObject.transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small";
        gameObject.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if (character.m_pData.m_iRareType == 2)
        {
            gameObject.transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            gameObject.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if (character.m_pData.m_iRareType == 3)
        {
            gameObject.transform.GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            gameObject.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // Empty unless sex type is 2; for example, skin 2 with sex 2 gives "thumbnail_mu_asian_w".
        var _char_sex = string.Empty;
        if (character.m_pData.m_iSexType == 2)
        {
            _char_sex = "_w";
        }

        // A skin id outside 1 to 3 leaves the body sprite as it was.
        if (character.m_pData.m_iSkinColorId == 1)
        {
            gameObject.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_caucasian" + _char_sex;
        }
        else if (character.m_pData.m_iSkinColorId == 2)
        {
            gameObject.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_asian" + _char_sex;
        }
        else if (character.m_pData.m_iSkinColorId == 3) 
        {
            gameObject.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_mu_african" + _char_sex;
        }

        // Hair is hidden first and shown only for a nonzero hair id, so id 0 means no hair layer.
        gameObject.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
        if (character.m_pData.m_iHairId != 0)
        {
            gameObject.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            gameObject.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_mu_hair_" + CharacterManager.GetInst().GetHairData(character.m_pData.m_iHairId).m_strMutationResName;
        }

        gameObject.transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_mu_" + CharacterManager.GetInst().GetFaceData(character.m_pData.m_iFaceId).m_strMutationResName + "_happy";

        // Both layers start hidden and are shown only by a matching equipped item; when several
        // suits or masks are equipped, the last one in the list wins.
        gameObject.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        gameObject.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
        for (int iii = 0; iii < character.m_lEquipItem.Count; ++iii)
        {
            if (ItemManager.GetInst().GetItemData(character.m_lEquipItem[iii].m_iId).m_iType == (int)ENUM.ITEM_TYPE.suit)
            {
                gameObject.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);
                // Suits that are not shared between sexes get the same "_w" suffix as the body.
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(character.m_lEquipItem[iii].m_iId).m_isSexSharing)
                {
                    gameObject.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(character.m_lEquipItem[iii].m_iId).m_strResName + _char_sex;
                }
                else
                {
                    gameObject.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(character.m_lEquipItem[iii].m_iId).m_strResName;
                }
            }
            else if (ItemManager.GetInst().GetItemData(character.m_lEquipItem[iii].m_iId).m_iType == (int)ENUM.ITEM_TYPE.mask)
            {
                gameObject.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                gameObject.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mu_mask_" + ItemManager.GetInst().GetItemData(character.m_lEquipItem[iii].m_iId).m_strResName;
            }
        }

        gameObject.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") + " : " + character.m_pData.m_strName;
        // The job id serves both as a text key suffix and as a sprite suffix, so job 3 reads
        // "JOB_3" and shows "lobby_icon_facilities_3".
        gameObject.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB") + " : " + LanguageManager.GetInst().GetText("JOB_" + character.m_pData.m_iJobId);
        gameObject.transform.Find("JobIcon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + character.m_pData.m_iJobId;
        gameObject.transform.Find("PollutionLabel").GetComponent<UILabel>().text = character.m_pData.m_iStartPollutionLevel + " / " + character.m_pData.m_iStartPollutionLevel;

        var ccc = m_pPollutionLevelGrid.transform.childCount;
        // The count is read before the loop, and child 0 is removed each time, because
        // DestroyImmediate detaches at once and shifts the remaining children down.
        for (int iii = 0; iii < ccc; ++iii)
        {
            var temp = m_pPollutionLevelGrid.transform.GetChild(0);
            UnityEngine.Object.DestroyImmediate(temp.gameObject);
        }
        // A level of 0 or less adds no icons, which leaves the grid empty.
        for (int iii = 0; iii < character.m_pData.m_iStartPollutionLevel; ++iii)
        {
            NGUITools.AddChild(m_pPollutionLevelGrid.gameObject, m_pPollutionLevel);
        }
        // Reposition lays out the new icons.
        m_pPollutionLevelGrid.GetComponent<UIGrid>().Reposition();
    }

}
