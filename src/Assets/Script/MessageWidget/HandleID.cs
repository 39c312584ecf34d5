namespace SYNEVAN
{
    /// <summary>
    /// 请求的命令号
    /// </summary>
    public enum HandleID
    {
        RECEIVE_MESSAGE_GIFT = 2014,        // 领取邮件礼物
        EXCHANGE_GOODS_WITH_MEDAL = 3010,   // 奖章兑换商品
    }
}
