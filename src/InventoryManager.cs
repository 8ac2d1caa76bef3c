/*
 * Keeps the player's item stacks and a separate list of the latest decomposition results, and
 * applies server replies for selling, furnace fuel, decomposing and crafting to them. Every change
 * goes through AddItems or MinusItem. These merge stacks by id and drop a stack once its count
 * reaches zero. The parse methods also credit progress to MissionManager, using the item type from
 * ItemManager. One shared instance is reached through GetInst.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

/** 인벤토리 매니져.
 * 
 */
public class InventoryManager
{
    #region 변수.

    /// <summary>
    /// Shared instance, created on the first GetInst call and dropped by Destroy; all lists below
    /// live on it.
    /// </summary>
    private static InventoryManager m_pInst = null;

    /// <summary>
    /// Inventory space table read by GetInventoryData and GetMaxLevel; this class creates it empty
    /// and never adds to it.
    /// </summary>
    public List<InventoryData> m_lInventoryDataList = null;     // 저장된 아이템.

    /// <summary>
    /// Owned stacks, one per id as long as additions go through AddItems.
    /// </summary>
    public List<ItemManager.Item> m_lItemInventory = null;      // 인벤토리.

    public List<ItemManager.Item> m_lDecomposeItemList = null;  // 분해 결과

    public int m_iNowInventoryLevel = 0 ;       // 현재 인벤토리 레벨 (정수)

    /** 인벤토리 공간 데이터 모음.*/
    public class InventoryData
    {
        public int m_iLevel = 0;                // 등급
        public int m_iCount = 0;                // 수량
        public int m_iUpgrade = 0;              // 업그레이드 비용.
    }
    #endregion

    #region 함수.
    /** 생성자. 리스트 객체 생성. */
    public InventoryManager()
    {
        m_lInventoryDataList = new List<InventoryData>();

        m_lItemInventory = new List<ItemManager.Item>();

        m_lDecomposeItemList = new List<ItemManager.Item>();
    }

    // 1. 인스턴스.
    public static InventoryManager GetInst()
    {
        // After Destroy, the next call builds a fresh manager with empty lists, so earlier stacks
        // are gone.
        if (null == m_pInst)
        {
            m_pInst = new InventoryManager();
        }
        return m_pInst;
    }

    // 2. 인스턴스 파괴.
    public void Destroy()
    {
        m_pInst = null;
    }

    // 3. 현재 인벤토리 구하기.
    public InventoryData GetInventoryData(int level)
    {
        // Linear search returning the first entry with that level, or null when none matches.
        for (int i = 0; i < m_lInventoryDataList.Count; ++i)
        {
            if (m_lInventoryDataList[i].m_iLevel == level)
            {
                return m_lInventoryDataList[i];
            }
        }

        return null;
    }

    // 4. 맥스 레벨 리턴
    public int GetMaxLevel()
    {
        // Returns the level of the last entry, so it is the maximum only while entries are kept in
        // ascending level order; on an empty list the indexer throws ArgumentOutOfRangeException.
        return m_lInventoryDataList[m_lInventoryDataList.Count - 1].m_iLevel;
    }

    // 5. 아이템 갯수 리턴.
    public int GetNowItemCount()
    {
        int nowItem = 0;

        // Sums counts across stacks rather than counting stacks, e.g. stacks of 3 and 4 give 7.
        for (int i = 0; i < m_lItemInventory.Count; ++i)
        {
            nowItem += m_lItemInventory[i].m_iCount;
        }
        return nowItem;
    }

    // 6. 아이템 추가.
    public void AddItems(int id, int count)
    {
        bool self = false;
        // Merges into the first stack with the same id; a new stack is appended only when none
        // exists.
        for (int i = 0; i < m_lItemInventory.Count; i++)
        {
            if (m_lItemInventory[i].m_iId == id)
            {
                self = true;

                m_lItemInventory[i].m_iCount += count;
                break;
            }
        }

        if (self == false)
        {
            ItemManager.Item item = new ItemManager.Item();
            item.m_iId = id;
            item.m_iCount = count;
            m_lItemInventory.Add(item);
        }

        // After every addition, if the SceneController object carries a LobbyScene_Controller, its
        // floor unlock state is rechecked.
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().FloorUnlockStateCheck();
        }
    }

    // 7. 아이템 뺀다.
    public void MinusItem(int id, int count)
    {
        for (int i = 0; i < m_lItemInventory.Count; ++i)
        {
            if (m_lItemInventory[i].m_iId == id)
            {
                m_lItemInventory[i].m_iCount -= count;
                // The stack is removed at zero or below, so taking 7 from a stack of 5 deletes it
                // and the extra 2 go nowhere; an id not held leaves the list unchanged.
                if (m_lItemInventory[i].m_iCount <= 0)
                {
                    m_lItemInventory.RemoveAt(i);
                }
                break;
            }
        }
    }

    // 8. 기록창에 아이템 추가.
    public void AddDecomposeItem(int id, int count)
    {
        bool self = false;
        // Same merge rule as AddItems, without the lobby floor check.
        for (int i = 0; i < m_lDecomposeItemList.Count; ++i)
        {
            if (m_lDecomposeItemList[i].m_iId == id)
            {
                self = true;

                m_lDecomposeItemList[i].m_iCount += count;

                break;
            }
        }

        if (self == false)
        {
            ItemManager.Item item = new ItemManager.Item();
            item.m_iId = id;
            item.m_iCount = count;

            m_lDecomposeItemList.Add(item);
        }
    }

    // 9. 기록창 아이템 제거.
    public void MinusDecomposeItem(int id, int count)
    {
        for (int i = 0; i < m_lDecomposeItemList.Count; ++i)
        {
            if (m_lDecomposeItemList[i].m_iId == id)
            {
                m_lDecomposeItemList[i].m_iCount -= count;
                if (m_lDecomposeItemList[i].m_iCount <= 0)
                {
                    m_lDecomposeItemList.RemoveAt(i);
                }
                break;
            }
        }
    }

    // 10. 아이템 판매
    public void ParseSellsItem(Dictionary<string, object> request)
    {
        // Each element is a two-entry list of id then count; the (int) casts unbox, so the values
        // must already be boxed ints or an InvalidCastException is thrown.
        List<object> items = (List<object>)request["items"];

        for (int i = 0; i < items.Count; ++i)
        {
            List<object> itemIdInfo = (List<object>)items[i];

            int id = (int)itemIdInfo[0];
            int count = (int)itemIdInfo[1];

            ItemManager.ItemData d2 = ItemManager.GetInst().GetItemData(id);

            MinusItem(id, count);

            // Every sold stack counts toward SellItem; types 1 to 4 also count toward their own
            // mission, other types only here.
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellItem, 0, count, 0);

            if (d2.m_iType == 1)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMaterial, 0, count, 0);
            }
            else if (d2.m_iType == 2)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellCloth, 0, count, 0);
            }
            else if (d2.m_iType == 3)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellMask, 0, count, 0);
            }
            else if (d2.m_iType == 4)
            {
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SellBot, 0, count, 0);
            }
        }
    }

    // 11. 용광로 아이템 빼들이기.
    public void ParseFuelItems(Dictionary<string, object> request)
    {
        // Same id and count pairs as a sale, but they are only removed, with no mission progress.
        List<object> items = (List<object>)request["items"];

        for (int i = 0; i < items.Count; ++i)
        {
            List<object> itemIdInfo = (List<object>)items[i];

            int id = (int)itemIdInfo[0];
            int count = (int)itemIdInfo[1];

            MinusItem(id, count);
        }
    }

    // 12. 해체 파스
    public void ParseDecomposeItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // Cleared before anything else so the list shows only this decomposition's results.
        m_lDecomposeItemList.Clear();

        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomItem, 0, 1, 0);

        // Source item types 2, 3 and 4 each add one to their own mission; other types count only
        // toward DecomItem.
        if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 2)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomCloth, 0, 1, 0);
        }
        else if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 3)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomMask, 0, 1, 0);
        }
        else if (ItemManager.GetInst().GetItemData(int.Parse(request["id"].ToString())).m_iType == 4)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.DecomBot, 0, 1, 0);
        }

        // Exactly one of the source item is consumed per decomposition.
        MinusItem(int.Parse(request["id"].ToString()), 1);

        JsonArrayCollection arrItem = (JsonArrayCollection)data["pickItemIds"];

        // Each entry grants one item and repeated ids merge, e.g. 10, 10, 12 give stacks 10:2 and
        // 12:1 in both the inventory and the result list; each granted item is marked collected.
        for (int i = 0; i < arrItem.Count; ++i)
        {
            int id = int.Parse(arrItem[i].ToString());

            AddItems(id, 1);
            AddDecomposeItem(id, 1);

            ItemManager.ItemData item = ItemManager.GetInst().GetItemData(id);
            if (item.m_isCollect == false)
            {
                item.m_isCollect = true;
            }
        }
    }

    // 13. 제작 파스
    public void ParseProductItem(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection jsonCharacter = (JsonObjectCollection)data["character"];

        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            // Finds the crafting character and resets its slot: not started, recipe cleared, start
            // time taken from the reply's shelterRoomTaskStartTs.
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                PlayerManager.GetInst().m_lCharacterList[i].m_isSlotStart = false;
                PlayerManager.GetInst().m_lCharacterList[i].m_iSlotStartTime = int.Parse(jsonCharacter["shelterRoomTaskStartTs"].GetValue().ToString());
                PlayerManager.GetInst().m_lCharacterList[i].m_iProductItemRecipeId = 0;
                break;
            }
        }

        int recipeId = int.Parse(request["itemRecipeId"].ToString());
        // The recipe id comes from the request, not the reply; it yields the product id, and one
        // of that product is added and marked collected.
        ItemManager.ItemRecipeData recipe = ItemManager.GetInst().GetItemRecipeData(recipeId);
        ItemManager.ItemData item = ItemManager.GetInst().GetItemData(recipe.m_iProductItemId);
        if (item.m_isCollect == false)
        {
            item.m_isCollect = true;
        }

        AddItems(item.m_iId, 1);

        // MakeItem counts every craft; types 2 to 4 also add one to their own mission.
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeItem, 0, 1, 0);

        if (item.m_iType == 2)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeCloth, 0, 1, 0);
        }
        else if (item.m_iType == 3)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeMask, 0, 1, 0);
        }
        else if (item.m_iType == 4)
        {
            MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.MakeBot, 0, 1, 0);
        }
    }
    #endregion
}
