public class BotMissile
{
    // 미사일 이동 타입. (MissileData.m_iMoveType) 1: 직선.
    public enum MatchType
    {
        Pass = 2,
        Guided = 3,
    }
}
