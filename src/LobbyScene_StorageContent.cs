/*
 * Fills one storage list row from a StorageData record and handles the row's buttons. Init chooses
 * the title and message by storage type (message, PvP result, daily reward, failed item purchase)
 * and resets the row to its base look. It then sets up either a reward icon through RewardSetting
 * or a win/lose icon through SetPvPStorage. OkBtn claims the reward through the lobby web request,
 * or replays the match for PvP results; DeleteBtn takes the record out of the storage manager's
 * list, queues its id for deletion and reopens the storage panel. Storage types are compared with
 * GetHashCode on enum values, which yields the underlying integer of an int-based enum.
 */
using UnityEngine;
using System.Net.Json;

public class LobbyScene_StorageContent : MonoBehaviour {

    /// <summary>
    /// Record shown by this row; set by Init and read later by the button handlers.
    /// </summary>
    public StorageManager.StorageData m_pStorageData;

    /// <summary>
    /// The lobby atlas holds currency, box, buff and win/lose icons; the item atlas is used for
    /// material items, and the inventory atlas for all other items.
    /// </summary>
    public UIAtlas m_pLobbyAtlas;
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;

    public LobbyScene_StorageContent()
    {
    }

    public void Init(StorageManager.StorageData storageData) {
        m_pStorageData = storageData;

        string title = string.Empty;
        string message = string.Empty;

        // m_jRef holds different keys per type: "isWin" for PvP results, "day" for daily rewards
        // and "marketId" for failed purchases. bool.Parse throws unless the value's text is a
        // true/false literal.
        if (m_pStorageData.m_iStorageType == StorageManager.Type.Message.GetHashCode()) {
            title = LanguageManager.GetInst().GetText("MESSAGE");
            message = m_pStorageData.m_strMemo;
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.PvPResult.GetHashCode()) {
            title = LanguageManager.GetInst().GetText("PVP_RESULT");
            if (bool.Parse(m_pStorageData.m_jRef["isWin"].GetValue().ToString())) {
                message = LanguageManager.GetInst().GetText("PVP_RESULT_SUCCESS", m_pStorageData.m_strSendUserName);
            } else {
                message = LanguageManager.GetInst().GetText("PVP_RESULT_FAIL", m_pStorageData.m_strSendUserName);
            }
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.DailyReward.GetHashCode()) {
            // The day value fills the title and also picks the message key; for example, day 3
            // gives "DAILY_REWARD_EXPLAIN_3".
            title = LanguageManager.GetInst().GetText("DAILY_REWARD_TITLE", m_pStorageData.m_jRef["day"].GetValue().ToString());
            message = LanguageManager.GetInst().GetText("DAILY_REWARD_EXPLAIN_" + m_pStorageData.m_jRef["day"].GetValue().ToString());
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.ItemBuyFail.GetHashCode()) {
            title = LanguageManager.GetInst().GetText("INAPP_FAIL_ITEM_STORAGE");
            message = LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pStorageData.m_jRef["marketId"].GetValue().ToString());
        }

        // For a type that matches none of the branches, both texts stay empty and the title reads
        // "[  ]".
        transform.Find("Title").GetComponent<UILabel>().text = "[ " + title + " ]";
        transform.Find("Message").GetComponent<UILabel>().text = message;

        // Resets the row to its base look (plain box, hidden icon, count, delete button and
        // sender), so only the branches below turn extra parts on.
        GetComponent<UISprite>().spriteName = "lobby_content_box_small";
        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        transform.Find("ItemImg").Find("Img").gameObject.SetActive(false);
        transform.Find("Count").gameObject.SetActive(false);
        transform.Find("DeleteBtn").gameObject.SetActive(false);
        transform.Find("SendUser").gameObject.SetActive(false);

        // Any reward shows the icon slot, even for types that don't call RewardSetting.
        if (m_pStorageData.m_jReward != null) {
            transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);
        }

        if (m_pStorageData.m_iStorageType == StorageManager.Type.Message.GetHashCode()) {
            transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");

            // The sender line appears only for messages with a non-empty sender name.
            if (!m_pStorageData.m_strSendUserName.Equals(string.Empty)) {
                transform.Find("SendUser").gameObject.SetActive(true);
                transform.Find("SendUser").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SEND_USER") + " : " + m_pStorageData.m_strSendUserName;
            }

            // A message that carries a reward relabels its button GET and shows the reward icon.
            if (m_pStorageData.m_jReward != null) {
                transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GET");
                RewardSetting(m_pStorageData.m_jReward);
            }
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.PvPResult.GetHashCode()) {
            transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_RESULT_OK");
            SetPvPStorage();
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.DailyReward.GetHashCode()) {
            transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GET");
            // Daily reward and failed-purchase rows always go through RewardSetting, which reads
            // the "type", "refId" and "ref" keys from m_jReward.
            RewardSetting(m_pStorageData.m_jReward);
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.ItemBuyFail.GetHashCode()) {
            transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GET");
            RewardSetting(m_pStorageData.m_jReward);
        }
    }

    /// <summary>
    /// Reward JSON: "type" is a RewardManager.Type, "refId" picks the buff or item, and "ref" is
    /// the amount shown. Example: type Gold with ref 500 shows "500" beside the gold icon.
    /// </summary>
    void RewardSetting(JsonObjectCollection rewardStorageRef) {
        int type = int.Parse(rewardStorageRef["type"].GetValue().ToString());
        int refId = int.Parse(rewardStorageRef["refId"].GetValue().ToString());
        int refCount = int.Parse(rewardStorageRef["ref"].GetValue().ToString());

        transform.Find("Count").gameObject.SetActive(true);
        transform.Find("Count").GetComponent<UILabel>().text = refCount.ToString();
        transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);

        switch ((RewardManager.Type)type) {
                case RewardManager.Type.Gold:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
                    break;
                case RewardManager.Type.Ruby:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
                    break;
                case RewardManager.Type.PrepareBuff:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    // A buff id outside these four keeps whatever sprite name was set before.
                    if (refId == (int)RewardManager.Buff.Luck) {
                        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_radioactivity";
                    } else if (refId == (int)RewardManager.Buff.Concentration) {
                        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_concentration";
                    } else if (refId == (int)RewardManager.Buff.Telekinesis) {
                        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_psychokinesis";
                    } else if (refId == (int)RewardManager.Buff.MasterKey) {
                        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_start_item_masterkey";
                    }
                    break;
                case RewardManager.Type.Package:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
                    break;
                case RewardManager.Type.Gacha:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
                    break;
                case RewardManager.Type.CitizenGacha:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_list_cha";
                    break;
                case RewardManager.Type.Item:
                    // Item icons come from the item atlas only for Material type; every other item
                    // type uses the inventory atlas, matching the prefix chosen further down.
                    ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(refId);
                    if (itemData.m_iType == ItemManager.Type.Material.GetHashCode()) {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
                    } else {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
                    }

                    // Rare and Uniq grades swap both the row background and the icon frame; other
                    // grades keep the base look set in Init.
                    if (itemData.m_iGrade == ItemManager.Grade.Rare.GetHashCode()) {
                        GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
                        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
                    } else if (itemData.m_iGrade == ItemManager.Grade.Uniq.GetHashCode()) {
                        GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
                        transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
                    }

                    // The sprite name prefix depends on the item type; types other than these four
                    // keep the previous sprite name.
                    if (itemData.m_iType == ItemManager.Type.Material.GetHashCode()) {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "itme_" + itemData.m_strResName;
                    } else if (itemData.m_iType == ItemManager.Type.Suit.GetHashCode()) {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
                    } else if (itemData.m_iType == ItemManager.Type.Mask.GetHashCode()) {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
                    } else if (itemData.m_iType == ItemManager.Type.Bot.GetHashCode()) {
                        transform.Find("ItemImg/Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
                    }
                    break;
                case RewardManager.Type.MutationGacha:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_list_mu";
                    break;
                case RewardManager.Type.NamedCitizenGacha:
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
                    transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_list_cha";
                    break;
                // Entity and Fuel rewards, like any type not listed, leave the sprite untouched,
                // although the icon and count are still shown.
                case RewardManager.Type.Entity:
                    break;
                case RewardManager.Type.Fuel:
                    break;
        }
        // Resizes the icon to its sprite's native size, since the sprites differ in size.
        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// The delete button is enabled only on PvP result rows.
    /// </summary>
    void SetPvPStorage() {
        transform.Find("DeleteBtn").gameObject.SetActive(true);
        transform.Find("ItemImg").Find("Img").gameObject.SetActive(true);
        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;

        JsonObjectCollection pvpResult = m_pStorageData.m_jRef;
        if (bool.Parse(pvpResult["isWin"].GetValue().ToString())) {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_win";
        } else {
            transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_lose";
        }

        transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Message, daily reward and failed-purchase rows all send StorageReward with the record's id
    /// and type; PvP rows replay the match. The controller is found by the object name
    /// "SceneController".
    /// </summary>
    public void OkBtn() {
        LobbyScene_Controller lobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); 
        if (m_pStorageData.m_iStorageType == StorageManager.Type.Message.GetHashCode()) {
            lobbyScene.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId, m_pStorageData.m_iStorageType);
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.PvPResult.GetHashCode()) {
            ReplayPvPResult();
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.DailyReward.GetHashCode()) {
            lobbyScene.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId, m_pStorageData.m_iStorageType);
        } else if (m_pStorageData.m_iStorageType == StorageManager.Type.ItemBuyFail.GetHashCode()) {
            lobbyScene.m_pLobbyWebRequest.StorageReward(m_pStorageData.m_iId, m_pStorageData.m_iStorageType);
        }
    }

    /// <summary>
    /// Hands m_jRef to the PvP control on "PvPController", but only if "SceneController" has a
    /// LobbyScene_WebRequest component.
    /// </summary>
    public void ReplayPvPResult() {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_WebRequest>() != null) {
            GameObject.Find("PvPController").GetComponent<LobbyScene_PvPControl>().PvPReplayByPostMsg(m_pStorageData.m_jRef);
        }
    }

    /// <summary>
    /// Removes the first record with a matching id and queues that id in m_lDeleteStorageIdList,
    /// then reopens the storage list panel. If the id isn't in the list, nothing is queued, but the
    /// panel still reopens.
    /// </summary>
    public void DeleteBtn() {
        LobbyScene_Controller lobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        for (int i = 0; i < StorageManager.GetInst().m_lStorageDataList.Count; i++) {
            if (StorageManager.GetInst().m_lStorageDataList[i].m_iId == m_pStorageData.m_iId) {
                StorageManager.GetInst().m_lDeleteStorageIdList.Add(m_pStorageData.m_iId);
                StorageManager.GetInst().m_lStorageDataList.RemoveAt(i);
                break;
            }
        }

        lobbyScene.OpenStorageListPanel();
    }
}
