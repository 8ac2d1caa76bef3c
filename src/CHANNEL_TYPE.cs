// 계정 연동 채널. (PlayerManager.ChannelType)
public enum CHANNEL_TYPE
{
    GUEST = 0,
    GOOGLE_PLAY = 1,
}
