/*
 * Sets one reward icon and label from a type code, a reference id and an amount. Types 1 and 2
 * show a gold or ruby icon with "X" and the amount. Type 5 picks a box icon and a localized name
 * from the reference id. Any other type changes nothing except the final resize. The sprite is
 * always resized to its native pixel size last, so icons of different sizes show unstretched.
 */
using UnityEngine;

public class InvasionScene_RewardContent : MonoBehaviour
{
    /// <summary>
    /// 1 : 골드 2 : 루비 3 : 아이템 4 : 재료 5 :  상자
    /// </summary>
    public void Init(int iType,int iRefId, int iRef)
    {
        // Currency ignores iRefId, and iRef is the count. For example, type 1 with iRef 500 shows
        // the gold icon and "X 500".
        if (iType == 1)
        {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
            transform.Find("Name").GetComponent<UILabel>().text = "X " + iRef;
        }
        else if (iType == 2)
        {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
            transform.Find("Name").GetComponent<UILabel>().text = "X " + iRef;
        }
        else if (iType == 5)
        {
            // Boxes ignore iRef, and the name key is built from the id, so id 7 reads
            // "REWARD_GACHA_NAME_7".
            if (iRefId == 1)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_adbox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 5)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_citizenbox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 7)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_namedcitizenbox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 11)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 25)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_equipmentbox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 26)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_mubox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else if (iRefId == 27 || iRefId == 28
                 || iRefId == 29 || iRefId == 30)
            {
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_materialbox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + iRefId);
            }
            else
            {
                // Any unlisted box id falls back to the random box icon with the generic
                // RANDOM_BOX text. Id 11 uses the same icon but with its own key.
                transform.Find("Sprite").GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RANDOM_BOX");
            }
        }

        // Runs for every type, including ones not handled above, so it resizes whatever sprite
        // Sprite currently holds.
        transform.Find("Sprite").GetComponent<UISprite>().MakePixelPerfect();
    }
}
