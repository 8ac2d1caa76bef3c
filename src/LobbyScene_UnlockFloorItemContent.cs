/*
 * Shows one item requirement for unlocking a floor. It displays the owned count against the
 * required count, green when met and red otherwise, and an item icon whose frame follows the
 * item's grade and whose atlas and name prefix follow its type.
 */
using UnityEngine;

public class LobbyScene_UnlockFloorItemContent : MonoBehaviour {

    public UIAtlas m_pItemAtlas;
    public UIAtlas m_pInvenAtlas;

    public void Init(RoomManager.FloorUnlockCondition unlockCondition) {
        int iCount = 0;
        // Takes the count from the first inventory entry with a matching id, or 0 if there is
        // none. Example: owning 3 of 5 needed shows "3/5" in red.
        for (int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++) {
            if (InventoryManager.GetInst().m_lItemInventory[i].m_iId == unlockCondition.m_iRefId) {
                iCount = InventoryManager.GetInst().m_lItemInventory[i].m_iCount;
                break;
            }
        }

        string countStr = (iCount + "/" + unlockCondition.m_iRef);
        if (iCount >= unlockCondition.m_iRef) {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(0, 1, 0);
        } else {
            transform.Find("Count").GetComponent<UILabel>().color = new Color(1, 0, 0); ;
        }
        transform.Find("Count").GetComponent<UILabel>().text = countStr;

        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(unlockCondition.m_iRefId);
        // The base frame is set first, so grades other than Rare and Uniq show the plain frame.
        GetComponent<UISprite>().spriteName = "lobby_content_profilebox";

        if (itemData.m_iGrade == ItemManager.Grade.Rare.GetHashCode()) {
            GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        } else if (itemData.m_iGrade == ItemManager.Grade.Uniq.GetHashCode()) {
            GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // Material items use the item atlas and the "item_" prefix; all other types use the
        // inventory atlas.
        if (itemData.m_iType == ItemManager.Type.Material.GetHashCode()) {
            transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pItemAtlas;
        } else {
            transform.Find("Sprite").GetComponent<UISprite>().atlas = m_pInvenAtlas;
        }
        

        if (itemData.m_iType == ItemManager.Type.Material.GetHashCode()) {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        } else if (itemData.m_iType == ItemManager.Type.Suit.GetHashCode()) {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
        } else if (itemData.m_iType == ItemManager.Type.Mask.GetHashCode()) {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
        } else if (itemData.m_iType == ItemManager.Type.Bot.GetHashCode()) {
            transform.Find("Sprite").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
        }
    }
}
