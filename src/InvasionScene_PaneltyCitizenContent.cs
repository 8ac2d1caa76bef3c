/*
 * Fills one penalty-list row for a citizen: name, level, AP, DP, HP and RP bars, then a thumbnail
 * portrait built from stacked sprites. Every value is read through the passed CharacterOwn and the
 * CharacterManager, ItemManager and GlobalManager singletons, and the component keeps no fields of
 * its own. Children are found by path on every access, so the prefab must contain Name, Level, Ap,
 * Dp, Hp/Slider, Rp/Slider and CitizenImg with Body, Hair, Suit, Mask and Face children.
 */
using UnityEngine;

public class InvasionScene_PaneltyCitizenContent : MonoBehaviour {

    public void Init(CharacterManager.CharacterOwn characterOwn)
    {
        transform.Find("Name").GetComponent<UILabel>().text = characterOwn.m_pData.m_strName;

        // Width is measured after the full name is assigned. The loop drops one trailing character
        // at a time until the label is 70 or narrower, then appends "...". For example, a name
        // measuring 90 is shortened until it measures at most 70, and the ellipsis is added after
        // that check.
        if(transform.Find("Name").GetComponent<UILabel>().width > 70)
        {
            while (transform.Find("Name").GetComponent<UILabel>().width > 70)
            {
                transform.Find("Name").GetComponent<UILabel>().text = transform.Find("Name").GetComponent<UILabel>().text.Substring(0, transform.Find("Name").GetComponent<UILabel>().text.Length - 1);
            }
            transform.Find("Name").GetComponent<UILabel>().text = transform.Find("Name").GetComponent<UILabel>().text + "...";
        }
        transform.Find("Level").GetComponent<UILabel>().text = "Lv." + CharacterManager.GetInst().GetCitizenLevelByExp(characterOwn.GetExp());
        transform.Find("Ap").GetComponent<UILabel>().text = "AP " + CharacterManager.GetInst().GetCharacterAp(characterOwn);
        transform.Find("Dp").GetComponent<UILabel>().text = "DP " + CharacterManager.GetInst().GetCharacterNowDp(characterOwn);
        // Fill is current over max as floats, so 30 of 120 HP gives 0.25. With float division, a
        // max of 0 yields infinity or NaN instead of throwing.
        transform.Find("Hp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowHp(characterOwn) / (float)CharacterManager.GetInst().GetMaxHp(characterOwn);
        transform.Find("Rp/Slider").GetComponent<UISlider>().value = (float)CharacterManager.GetInst().GetNowRp(characterOwn) / (float)CharacterManager.GetInst().GetMaxRp(characterOwn);


        // The plain frame is set first, so a reused row drops a previous rare frame. Rare type 2
        // or 3 overrides it, and any other value keeps the plain frame.
        transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if (characterOwn.m_pData.m_iRareType == 2)
            transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        else if (characterOwn.m_pData.m_iRareType == 3)
            transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        

        // Sex type 2 adds the "_w" suffix to the body sprite and to suits that are not shared
        // between sexes; any other value uses the base names.
        string sexStr = string.Empty;
        if (characterOwn.m_pData.m_iSexType == 2)
            sexStr = "_w";

        // Only skin ids 1 to 3 assign a body sprite; any other id leaves whatever sprite Body
        // already had.
        if (characterOwn.m_pData.m_iSkinColorId == 1)
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sexStr;
        else if (characterOwn.m_pData.m_iSkinColorId == 2)
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + sexStr;
        else if (characterOwn.m_pData.m_iSkinColorId == 3)
            transform.Find("CitizenImg/Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + sexStr;

        // Hair is hidden first, and hair id 0 means none. Otherwise the hair table's resource name
        // picks the sprite.
        transform.Find("CitizenImg/Hair").gameObject.SetActive(false);
        if (characterOwn.m_pData.m_iHairId != 0)
        {
            transform.Find("CitizenImg/Hair").gameObject.SetActive(true);
            transform.Find("CitizenImg/Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(characterOwn.m_pData.m_iHairId).m_strCitizenResName;
        }
        // Suit and Mask start hidden and are shown only by an equipped item of type 2 or 3. If
        // several items of one type are equipped, the last one in list order sets the sprite.
        transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
        transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
        for (int i = 0; i < characterOwn.m_lEquipItem.Count; i++)
        {
            if (ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_iType == 2)
            {
                transform.Find("CitizenImg/Suit").gameObject.SetActive(true);
                // A sex-sharing suit uses one sprite for both sexes, so sexStr is appended only
                // when the suit is not shared.
                if (!ItemManager.GetInst().GetSuitItemDataByItemId(characterOwn.m_lEquipItem[i].m_iId).m_isSexSharing)
                {
                    transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_strResName + sexStr;
                }
                else
                {
                    transform.Find("CitizenImg/Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_strResName;
                }
            }
            else if (ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_iType == 3)
            {
                transform.Find("CitizenImg/Mask").gameObject.SetActive(true);
                transform.Find("CitizenImg/Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(characterOwn.m_lEquipItem[i].m_iId).m_strResName;
            }
        }

        // Any nonzero desire id shows the angry face regardless of happiness. Otherwise the
        // happiness rate is compared with the SAD_HAPPINESS constant, parsed on every call. For
        // example, with a constant of 30, a rate of 30 gives sad and 31 gives happy.
        if (characterOwn.m_iDesireId != 0)
        {
            transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(characterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_angry";
        }
        else
        {
            if (CharacterManager.GetInst().GetNowHappinessRate(characterOwn) <= int.Parse(GlobalManager.GetInst().GetConstValue("SAD_HAPPINESS")))
            {
                transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(characterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_sad";
            }
            else {
                transform.Find("CitizenImg/Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(characterOwn.m_pData.m_iFaceId).m_strCitizenResName + "_happy";
            }
        }
    }
}
