/// <summary>
/// 红包的命令号
/// </summary>
public enum CommandID
{
    kSendRedPacket = 1501,          // 发红包
    kGetRedPacket = 1502,           // 抢红包
    kRedPacketGainerList = 1503,    // 抢到红包的玩家列表
    kRedPacketParamList = 1504,     // 发红包的参数
}
