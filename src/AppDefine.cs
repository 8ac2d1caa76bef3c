/// <summary>
/// 자동탐색 화면에서 쓰는 정의값.
/// </summary>
public class AppDefine
{
    // 맵 테마 아이디. (map_thema 테이블 id)
    public enum MapThemaId
    {
        CrystalMine = 1,
        DropSee = 2,
        StarPipe = 3,
        SandFlowerGarden = 4,
        MineArch = 5,
        AloneGraveyard = 6,
    }

    // 자동탐색 캐릭터 상태. (서버 characterState)
    public enum CharacterAutoExploreState
    {
        Ready = 1,      // 탐색중
        Return = 2,     // 귀환중
        Rival = 3,      // 라이벌 전투중
        Exit = 4,       // 라이벌 전투 후 입장중
    }

    // 자동탐색 갱신 요청 타입.
    public enum AutoExploreActionType
    {
        Move = 3,
    }

    // 아이템 타입. (ItemData.m_iType)
    public enum ItemType
    {
        AutoUseItem = 1,    // 탐색용 아이템
        EquipItem = 2,      // 장비 아이템
        MaskItem = 3,       // 가면 아이템
        Pet = 4,            // 펫 아이템
    }

    // 아이템 등급. (ItemData.m_iGrade)
    public enum ItemGrade
    {
        Common = 1,
        Rare = 2,
        Uniq = 3,
    }
}
