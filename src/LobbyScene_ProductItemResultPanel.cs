/*
 * Shows one item whose production has finished. OpenPanel finds the lobby controller, looks the
 * item up by id in ItemManager, and sets three things: its localized name, a frame sprite chosen
 * by grade, and an icon whose atlas and sprite prefix depend on the item type. ClosePanel hides
 * this panel and the lobby's black background through the controller that OpenPanel stored, so
 * OpenPanel has to run before it.
 */
using UnityEngine;

/// <summary>
/// 작업실에서 제작이 끝난 아이템을 보여준다.
/// </summary>
public class LobbyScene_ProductItemResultPanel : MonoBehaviour
{
    public UILabel m_pName;
    public UISprite m_pItemBack;    // 등급 테두리
    public UISprite m_pItemImg;

    private LobbyScene_Controller m_pLobbyScene;

    public void OpenPanel(int itemId)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);

        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(itemId);
        // An item with id 12 reads the text key ITEM_12.
        m_pName.text = LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId);

        // 등급 2는 희귀, 3은 고유, 나머지는 기본 테두리.
        m_pItemBack.spriteName = "lobby_content_profilebox";
        if (itemData.m_iGrade == (int)ItemManager.Grade.Rare)
            m_pItemBack.spriteName = "lobby_content_profilebox_rare";
        else if (itemData.m_iGrade == (int)ItemManager.Grade.Uniq)
            m_pItemBack.spriteName = "lobby_content_profilebox_uniq";

        // 재료는 아이템 아틀라스, 나머지는 인벤토리 아틀라스.
        m_pItemImg.atlas = itemData.m_iType == (int)ItemManager.Type.Material ? m_pLobbyScene.m_pItemAtlas : m_pLobbyScene.m_pInvenAtlas;
        // Any other type keeps the previous item's sprite name, now looked up on the inventory
        // atlas.
        if (itemData.m_iType == (int)ItemManager.Type.Material)
            m_pItemImg.spriteName = "item_" + itemData.m_strResName;
        else if (itemData.m_iType == (int)ItemManager.Type.Suit)
            m_pItemImg.spriteName = "inven_" + itemData.m_strResName;
        else if (itemData.m_iType == (int)ItemManager.Type.Mask)
            m_pItemImg.spriteName = "inven_mask_" + itemData.m_strResName;
        else if (itemData.m_iType == (int)ItemManager.Type.Bot)
            m_pItemImg.spriteName = "inven_pet_" + itemData.m_strResName;
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }
}
