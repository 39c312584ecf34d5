namespace SYNEVAN
{
    /// <summary>
    /// 家族命令的错误码(服务器返回其负值)
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// The server sends these negated: a reply of -604 is kFamilyNameUsed, so negate it before
        /// comparing.
        /// </summary>
        kNotActiveSystemError = 1,          // 操作失败
        kInValidParams = 2,                 // 参数错误
        kInSufficientYellowDiamond = 98,    // 黄钻不足
        kInSufficientGold = 99,             // 金币不足
        /// <summary>
        /// Values from 600 up match YZConstant's family codes without the sign.
        /// </summary>
        kFamilyNotExist = 600,              // 家族不存在
        kFamilyNameUsed = 604,              // 家族名重复
        kInvalidFamilyName = 605,           // 名字非法
        kOutOfRange = 606,                  // 家族名过长
        kFamilyQuitFailed = 607,            // 退出家族失败
        kFamilyPrefixUsed = 608,            // 前缀重复
        kFamilyPermissionError = 610,       // 没有权限
        kFamilyManifestoTooLong = 611,      // 宣言过长
        kFamilyPrefixTooLong = 612,         // 前缀过长
        kNoFamilyError = 615,               // 用户没有家族
        kFamilyTodayDonateLimit = 616,      // 今日不能再捐献
        kNotEnoughHonor = 617,              // 荣誉点不够
        kMaxFamilyLevel = 618,              // 家族等级达到最高
        kFamilyLevelNotReachability = 619,  // 等级不够,暂未开放
        kMaxFamilyDonate = 620,             // 点数过大
    }
}
