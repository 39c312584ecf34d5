namespace SYNEVAN
{
    /// <summary>
    /// 出售礼物的回调: 礼物ID, 出售数量
    /// </summary>
    public delegate void sellOffGiftDelegate(int nGiftID, int nGiftNum);
}
