public class ENUM
{
    // 아이템 타입. (ItemData.m_iType)
    public enum ITEM_TYPE
    {
        suit = 2,
        mask = 3,
    }
}
