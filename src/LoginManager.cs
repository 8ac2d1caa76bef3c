/// <summary>
/// Login channel codes; GUEST and GOOGLE share CHANNEL_TYPE's values 0 and 1.
/// </summary>
public class LoginManager
{
    // 로그인 채널. (PlayerManager.ChannelType)
    public enum CHANNELS
    {
        GUEST = 0,
        GOOGLE = 1,
        GAMECENTER = 2,
    }
}
