/// <summary>
/// 好友与礼物的命令号
/// </summary>
public enum MessageID
{
    kGetFriendList = 2001,      // 好友列表
    kJoinFriendGame = 2010,     // 加入好友的游戏
    kNoEvaluate = 2016,         // 是否可以评价客服
    kGiftList = 3004,           // 礼物列表
    kGiftExchange = 5017,       // 兑换码兑换礼包
}
