/// <summary>
/// 牌局中的返回码
/// </summary>
public enum RESULT_CODE
{
    RESULT_OK = 1,          // 成功
    TICK_BY_VIP = -121,     // VIP等级低于对方
    PROP_NO_ENOUGH = -306,  // 道具不足
    HFC_NOT_OPEN = -403,    // 彩票功能已关闭
    HFC_OPEN = -404,        // 彩票还未开启,暂时无法押注
}
