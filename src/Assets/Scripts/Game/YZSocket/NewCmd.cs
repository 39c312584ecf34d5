namespace YZSocket
{
    /// <summary>
    /// 家族的命令号
    /// </summary>
    public enum NewCmd
    {
        /// <summary>
        /// raise() switches on these values, so changing one reroutes its replies.
        /// </summary>
        GET_FAMILY_INFO_CID = 8008,  // 家族详情
        KICK_OUT_MEMBER_CID = 8014,         // 踢出家族
        FAMILY_CHAT_SEND_CID = 8018,        // 家族聊天(禁言管理也走此命令,带state)
        GET_FAMILY_RECRUIT_RANK = 8019,     // 家族招募排行
    }
}
