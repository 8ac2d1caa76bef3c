using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

/** 아이템 관련 매니저.*/
public class ItemManager
{
    #region 변수.
    private static ItemManager m_pInst = null;

    /** 아이템 타입. ItemData.m_iType 값.*/
    public enum Type
    {
        Material = 1,       // 재료
        Suit = 2,           // 옷
        Mask = 3,           // 마스크
        Bot = 4,            // 로봇
        ProductPrint = 5,   // 제작 도면
        Potion = 6,
        Box = 7,
    }

    /** 아이템 타입 (도감 표시용).*/
    public enum ItemType
    {
        Material = 1,
        Clothing = 2,
        Mask = 3,
        Bot = 4,
    }

    /** 아이템 등급. ItemData.m_iGrade 값.*/
    public enum Grade
    {
        Rare = 2,   // 희귀
        Uniq = 3,   // 고유
    }

    public const int eTYPE_ITEM_MATERIAL = (int)Type.Material;
    public const int eTYPE_ITEM_SUIT = (int)Type.Suit;
    public const int eTYPE_ITEM_MASK = (int)Type.Mask;
    public const int eTYPE_ITEM_BOT = (int)Type.Bot;

    /// <summary>
    /// Table of all item definitions, searched by id in GetItemData.
    /// </summary>
    public List<ItemData> m_lItemDataList = null;         // 아이템 리스트
    public List<ItemRecipeData> m_lItemRecipeDataList = null;    // 레시피 리스트
    public List<ItemGrade> m_lItemGrade = null;           // 아이템 등급 데이터

    public List<ItemSuitData> m_lItemSuitDataList = null; // 수트 아이템 데이터.
    public List<ItemMaskData> m_lItemMaskDataList = null; // 마스크 아이템 데이터.
    public List<ItemBotData> m_lItemBotDataList = null; // 로봇 아이템 데이터.
    /// <summary>
    /// A separate list from m_lItemRecipeDataList; GetItemRecipeData does not search it.
    /// </summary>
    public List<ItemRecipeData> m_lNewItemRecipeDataList = null;    // 새로 추가된 레시피 리스트

    /** 아이템 데이터베이스 1개의 레코드가 갖는 필드.*/
    public class ItemData
    {
        public int m_iId = 0;   // 아이디
        /// <summary>
        /// The type codes here are what the mission branching in InventoryManager keys on.
        /// </summary>
        public int m_iType = 0; // 1: 재료, 2: 옷, 3: 마스크, 4: 로봇
        public int m_iGrade = 0; // 등급
        public int m_iGradeLevel = 0; // 등급 레벨
        public int m_iUseGrade = 0; // 조합에 사용되는 등급

        public string m_strResName = null;// 파일명.


        /** 등급별 생성되는 아이템 갯수에 대한
         * 확률 테이블. 화면에 표시된 %를 아래
         * 배열로 옮겨 놓았다 생각하셈.*/
        public int[,] m_aDecomposeCountRate = null;  // 해체에서 나오는 결과물 갯수, 별 단계에 따라 갖을수 있는값.

        public int[,] m_aDecomposeItemRate = null;  // 해체에서 나오는 결과물 종류, 별 단계에 따라 갖을수 있는값. 

        public bool m_isSell = false;       // 팔수 있는 아이템인가. 재료하위 아이템은 모두 ture

        /// <summary>
        /// Set on the client when an item is first crafted or obtained by dismantling.
        /// </summary>
        public bool m_isCollect = false; // 서버에 저장될 해금 정보

        public bool m_isCollectionShow = false; // 최초 발견 표시를 위함

        public bool m_isPillage = false;     // 약탈 가능 아이템인가. 
    }

    /** 등급 정보. */
    public class ItemGrade
    {
        public int m_iId = 0;               // 식별자
        public int m_iType = 0;         // 아이템 타입
        public int m_iGrade = 0;       // 아이템 데이터 등급.
        public int m_iGradeLevel = 0;   // 아이템 데이터 레벨.
        public int m_iSellGold = 0;     // 판매 가격.
        public int m_iClearRuby = 0;     // 초기화 가격.
        public int m_iSellFuel = 0;     // 용광로에 넣을때 1시간당 이득량
    }

    /** 레시피 정보. */
    public class ItemRecipeData
    {
        public int m_iId = 0;               // 레시피 아이디      

        /// <summary>
        /// Refers to an item id, not a recipe id.
        /// </summary>
        public int m_iRecipeIemId = 0;      // 레시피가 해금되는 아이템 아이디
        public int m_iProductItemId = 0;    // 제작되는 아이템 아이디

        /// <summary>
        /// Each row pairs a material item id with the count needed.
        /// </summary>
        public int[,] m_aNeedItems = null;  // 재료 아이템 아이디와 필요 갯수
        public int m_iNeedTime = 0;              // 필요 시간
        public int m_iNeedGold = 0;              // 필요 골드.

        /// <summary>
        /// Cleared by ParseRecipeData for every recipe id the server lists.
        /// </summary>
        public bool m_isLock = false; // 해금 여부
    }

    /** 수트 아이템 데이터.*/
    public class ItemSuitData
    {
        public int m_iId = 0;
        public int m_iSuitItemId = 0;           // 수트 아이템 DB아이디.
        public bool m_isSexSharing = false;     // 성별 공유 아이템 여부, true: 공용. false: 남조.
        public int m_iCon = 0;                  // 변동될 체격 수치 값.
        public int m_iDex = 0;                  // 변동될 손재 수치 값.
        public int m_iLuck = 0;                 // 변동될 운   수치 값.
        public int m_iStr = 0;                  // 변동될 근력 수치 값.
        public int m_iPlusSpeed = 0;            // 변동량 이동 속도 %값.
        public int m_iPlusRp = 0;               // 변동량 획득 경험치 %값.
    }

    /** 마스크 아이템 데이터.*/
    public class ItemMaskData
    {
        public int m_iId = 0;
        public int m_iMaskItemId = 0;           // 마스크 아이템 DB아이디.
        public int m_iCon = 0;                  // 변동될 체격 수치 값.
        public int m_iDex = 0;                  // 변동될 손재 수치 값.
        public int m_iLuck = 0;                 // 변동될 운   수치 값.
        public int m_iStr = 0;                  // 변동될 근력 수치 값.
        public int m_iPlusSpeed = 0;            // 변동량 이동 속도 %값.
        public int m_iPlusRp = 0;               // 변동량 획득 경험치 %값.
    }

    /** 로봇 아이템 데이터.*/
    public class ItemBotData
    {
        public int m_iId = 0;
        public int m_iBotItemId = 0;           // 로봇 아이템 DB아이디.
        public float m_fDetectRagne = 0;                  // 변동량 감지 범위.
        public int m_iAttackDamage = 0;                  // 변동량 공격력.
        public float m_fAttackDelay = 0;                 // 변동량 공격 속도.
        public int m_iMissileId = 0;                 // 변동량 공격 무기.
    }

    /** 아이템 데이터. */
    public class Item
    {
        public int m_iId = 0;           // 아이디 번호
        public int m_iCount = 0;        // 수량.
    }
    #endregion

    #region 함수.
    /** 생성자. 리스트 객체 생성. */
    public ItemManager()
    {
        m_lItemDataList = new List<ItemData>();
        m_lItemRecipeDataList = new List<ItemRecipeData>();
        m_lItemGrade = new List<ItemGrade>();

        m_lItemSuitDataList = new List<ItemSuitData>();
        m_lItemMaskDataList = new List<ItemMaskData>();
        m_lItemBotDataList = new List<ItemBotData>();

        m_lNewItemRecipeDataList = new List<ItemRecipeData>();
    }

    // 1. 인스턴스.
    public static ItemManager GetInst()
    {
        if (null == m_pInst)
        {
            m_pInst = new ItemManager();
        }
        return m_pInst;
    }

    // 2. 인스턴스 파괴.
    public void Destroy()
    {
        m_pInst = null;
    }

    // 3. 수트 아이템 데이터.
    public ItemSuitData GetSuitItemDataByItemId(int id)
    {
        // All Get… lookups here are linear searches that return the first match or null, so
        // callers must handle a missing id.
        for (int i = 0; i < m_lItemSuitDataList.Count; ++i)
        {
            // Matched on the item's id, not on this row's own m_iId.
            if (m_lItemSuitDataList[i].m_iSuitItemId == id)
            {
                return m_lItemSuitDataList[i];
            }
        }

        return null;
    }

    // 4. 마스크 아이템 데이터.
    public ItemMaskData GetMaskItemDataByItemId(int id)
    {
        for (int i = 0; i < m_lItemMaskDataList.Count; ++i)
        {
            if (m_lItemMaskDataList[i].m_iMaskItemId == id)
            {
                return m_lItemMaskDataList[i];
            }
        }

        return null;
    }

    // 5. 로봇 아이템 데이터.
    public ItemBotData GetBotItemDataByItemId(int id)
    {
        for (int i = 0; i < m_lItemBotDataList.Count; ++i)
        {
            if (m_lItemBotDataList[i].m_iBotItemId == id)
            {
                return m_lItemBotDataList[i];
            }
        }

        return null;
    }

    // 6. 아이디로 아이템데이터 리턴.
    public ItemData GetItemData(int id)
    {
        for (int i = 0; i < m_lItemDataList.Count; ++i)
        {
            if (m_lItemDataList[i].m_iId == id)
            {
                return m_lItemDataList[i];
            }
        }

        return null;
    }

    // 7. 아이템 레시피 구하기.
    public ItemRecipeData GetItemRecipeData(int id)
    {
        for (int i = 0; i < m_lItemRecipeDataList.Count; ++i)
        {
            if (m_lItemRecipeDataList[i].m_iId == id)
            {
                return m_lItemRecipeDataList[i];
            }
        }

        return null;
    }

    // 8. 아이템 등급 구하기.
    public ItemGrade GetItemGrade(int type, int grade, int gradeLevel)
    {
        for (int i = 0; i < m_lItemGrade.Count; ++i)
        {
            // All three of type, grade and grade level must match. Null means that combination has
            // no price row.
            if (m_lItemGrade[i].m_iType == type && m_lItemGrade[i].m_iGrade == grade && m_lItemGrade[i].m_iGradeLevel == gradeLevel)
            {
                return m_lItemGrade[i];
            }
        }

        return null;
    }
    #endregion

    // 10. 레시피 데이타 파스
    public void ParseRecipeData(JsonArrayCollection datas)
    {
        // Each entry is a recipe id to unlock. Ids with no matching recipe are ignored, and no
        // recipe is ever locked again here.
        for (int i = 0; i < datas.Count; ++i)
        {
            for (int j = 0; j < m_lItemRecipeDataList.Count; ++j)
            {
                if (int.Parse(datas[i].GetValue().ToString()) == m_lItemRecipeDataList[j].m_iId)
                {
                    m_lItemRecipeDataList[j].m_isLock = false;

                    break;
                }
            }
        }
    }
}
