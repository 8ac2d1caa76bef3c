// 탐험 대기 상태. (CharacterOwn.m_iExploreWaitType)
public enum CHARACTER_EXPLORE_WAIT_TYPE
{
    eNONE = 0,
    eEXPLORE = 1,           // 탐험 대기중
    eINTENSIONALLY = 2,     // 대기열에 새로 들어옴
}
