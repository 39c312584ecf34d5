namespace SYNEVAN
{
    /// <summary>
    /// 服务器返回的命令号
    /// </summary>
    public enum TCPGameServerProtocol
    {
        AS_RECEIVE_MESSAGE_GIFT = 2014,     // 领取邮件礼物
        AS_HAPPY_LAND_EXCHANGE = 3010,      // 奖章兑换商品
    }
}
