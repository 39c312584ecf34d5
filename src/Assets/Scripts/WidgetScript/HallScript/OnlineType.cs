namespace SYNEVAN
{
    /// <summary>
    /// 在线人数的类型: 1~8 为各房间(与房间号相同), 其余为大厅按钮上的合计
    /// </summary>
    public enum OnlineType
    {
        kProps = 2,         // 道具场
        kPrimary = 3,       // 初级场
        kMiddle = 4,        // 中级场
        kAdvance = 5,       // 高级场
        kRegal = 6,         // 富豪场
        kImperial = 7,      // 帝王场
        kUltimate = 8,      // 至尊场

        kHallMiddle = 101,  // 大厅进阶场按钮: 中级+高级+道具
        kHallRegal = 102,   // 大厅富豪场按钮: 富豪+帝王+至尊
        kHallLottery = 103, // 大厅彩票按钮
    }

    /// <summary>
    /// 在线人数变更的回调
    /// </summary>
    public delegate void numChangeDelegate(int nTotal);
}
