namespace SYNEVAN
{
    /// <summary>
    /// 提示(红点)编号: 一组按钮里的子按钮(页签), 即 tips_state 的 other 列 (大于0)
    /// </summary>
    public enum TipsID
    {
        kDailyTask = 1,
        kSystemTask = 2,
        kAchieveTask = 3,
        kBackpackProps = 4,
        kBackpackDriver = 5,
        kBackpackGift = 6,
        kChatMessage = 7,
        kFriendApply = 8,
        kFamilyChat = 9,
        kMailMessage = 10,
        kNotice = 11,
    }

    /// <summary>
    /// 提示(红点)事件: 大厅上的一个按钮, 即 tips_state 的 cid 列 (TipsButton.m_nCid / TipsLeftButton.m_nCID)
    /// </summary>
    public enum NewTipsEvent
    {
        kTaskTips = 1001,
        kBackpackTips = 1002,
        kFriendTips = 1003,
        kFamilyTips = 1004,
        kMailMessageTips = 1005,
        kNoticeTips = 1006,
        kSignInRewardTips = 1007,
        kVipRewardTips = 1008,
    }

    /// <summary>
    /// 提示(红点)状态
    /// </summary>
    public static class NewTipsType
    {
        /// <summary>无提示</summary>
        public const int kNone = 0;
    }
}
