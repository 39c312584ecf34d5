namespace SYNEVAN
{
    /// <summary>
    /// 好友在线状态(online 字段)
    /// </summary>
    public enum OnlineState
    {
        kPlaying = 2,   // 游戏中
    }
}
