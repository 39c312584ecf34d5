namespace SYNEVAN
{
    /// <summary>
    /// 家族成员与申请的返回码
    /// </summary>
    public enum FamilyError
    {
        /// <summary>
        /// Success is 1 and every failure is negative. Replies carry an int "code", so members are
        /// cast with (int) when compared, as with kNoGold in bidForFamilyCallback.
        /// </summary>
        kSuccess = 1,                   // 成功
        kSystemError = -1,              // 处理失败
        kParam = -2,                    // 参数错误
        kNoGold = -99,                  // 金币不足
        kNoFamily = -600,               // 家族不存在
        kNoPermission = -610,           // 没有权限
        kFull = -613,                   // 家族已满
        kApplyOut = -614,               // 申请无效
        kNoBelong = -615,               // 用户没有家族
        kNotOpen = -619,                // 等级不够,暂未开放
        kNobody = -629,                 // 没有成员
        kLeaderOnly1000 = -632,         // 红包数额太小
        KFamilyisForbiddenRed = -633,   // 今日发红包太多
    }
}
