/// <summary>
/// 牌局中发出的命令号
/// </summary>
public enum REQ_COMMANDS
{
    SC_BAG = 3004,                  // 背包(礼物与道具)
    SC_BUY_GOLD = 3007,             // 购买金币
    SC_BUY_PROPS = 3008,            // 购买道具
    SC_TICKET = 5005,               // 彩票押注
    SC_REG_TICKET_SCREEN = 5006,    // 开关彩票界面
}
