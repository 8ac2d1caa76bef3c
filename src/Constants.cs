/// <summary>
/// 서버와 주고받는 타입값.
/// </summary>
public class Constants
{
    // 서버 에러 타입. 이 외의 타입은 각 API의 실패 처리로 넘어간다.
    public enum WEB_SERVER_ERROR_TYPE
    {
        RESTART = 100,      // 다시시작
        NORMAL = 101,       // 확인
        GAME_EXIT = 102,    // 게임종료
        UPDATE = 103,       // 업데이트 링크 연결
        INVITE_CODE = 104,
    }

    // character/remove 요청 타입.
    public enum REMOVE_TYPE
    {
        REMOVE_BY_CITIZEN_INSIDE = 1,   // 시민 리스트에서 제거
        REMOVE_BY_CITIZEN_WAIT = 2,     // 대기 시민 리스트에서 제거
        REMOVE_BY_MUTATION_WAIT = 3,    // 대기 돌연변이 리스트에서 제거
        REMOVE_BY_MUTATION_CURE = 4,    // 구출 인원 제거
        REMOVE_BY_CITIZEN = 5,          // 시민 정보에서 제거
        REMOVE_BY_MUTATION = 6,         // 시민 교체 선택에서 제거
    }
}
