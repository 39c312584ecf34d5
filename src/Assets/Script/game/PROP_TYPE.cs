/// <summary>
/// 道具ID
/// </summary>
public enum PROP_TYPE
{
    TICK_CARD = 1,      // 踢人卡
    CHG_CARD = 2,       // 换牌卡
    CQ_FANS = 4,
    COMPARE_CARD = 5,
    FLOWER_PIG = 6,
}
