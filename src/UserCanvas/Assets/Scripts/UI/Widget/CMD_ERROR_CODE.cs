namespace SYNEVAN
{
    /// <summary>
    /// 家族管理的返回码
    /// </summary>
    public enum CMD_ERROR_CODE
    {
        CEC_Success = 1,                    // 成功
        CEC_Error = -1,                     // 处理失败
        CEC_Parameter = -2,                 // 参数错误
        CEC_NotExistProp = -300,            // 道具不存在
        CEC_NotEnoughProp = -306,           // 道具不足
        CEC_FamilyNoExist = -600,           // 家族不存在
        CEC_NoSetActionRole = -610,         // 没有权限
        CEC_NotInFamily = -615,             // 用户没有家族
        CEC_FamilyLowLevel = -619,          // 家族等级不够
        CEC_ExceedViceShaikhMax = -621,     // 副族长已满
        CEC_TargetNoVip6 = -622,            // 对方不是VIP6
        CEC_TargetNotViceShaikh = -623,     // 对方不是副族长
    }
}
