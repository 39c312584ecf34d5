namespace SYNEVAN
{
    /// <summary>
    /// 命令号(ACMDnnnn 即 nnnn)
    /// </summary>
    public class ACMD
    {
        public const int ACMD1004 = 1004;   // 提交反馈
        public const int ACMD2009 = 2009;   // 处理好友申请
        public const int ACMD2012 = 2012;   // 好友申请列表
    }
}
