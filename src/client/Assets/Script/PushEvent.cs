namespace SYNEVAN
{
    /// <summary>
    /// PushListener 派发的推送事件
    /// </summary>
    public enum PushEvent
    {
        kMailMessage,           // 新邮件
        kFamilyApply,           // 家族申请
        kFamilyBroadcast,       // 家族广播
        kFamilyChat,            // 家族聊天
        kFamilyMemberDelete,    // 删除成员
        kFamilyStatusChange,    // 成员身份变化
        kFamilyShaikhChange,    // 转让族长
        kFamilyHonourChange,    // 家族荣誉变化
        kFamilyMedalChange,     // 家族勋章变化
    }
}
