namespace SYNEVAN
{
    /// <summary>家族主页的按钮</summary>
    public delegate void ButtonDelegate();

    /// <summary>捐献荣誉点数</summary>
    public delegate void DonateDelegate(int nNum);

    /// <summary>确认升级家族</summary>
    public delegate void FamilyUpgradeDelegate(bool bOK);

    /// <summary>发放家族红包的金币</summary>
    public delegate void SendRedPacketDelegate(long nGold);

    /// <summary>下拉框选中的项(转让族长的UID / 禁言的分钟数)</summary>
    public delegate void TransferDelegate(string strSelect, bool bOK);

    /// <summary>处理家族申请: 1同意 0拒绝</summary>
    public delegate void HandleFamilyApplyDelegate(int nState, long nID);

    /// <summary>查看家族成员</summary>
    public delegate void ViewMemberInfoDelegate(FamilyMemberInfo oInfo);

    /// <summary>查看家族简介中的成员</summary>
    public delegate void MemberInfoDelegate(MemberInfo oInfo);

    /// <summary>管理成员: 0解散 1转让 2任命副族长 3解除职务 4开除</summary>
    public delegate void MemberManagerDelegate(string strUID, int nOption);

    /// <summary>家族标题切换: 0竞技场 1我的家族</summary>
    public delegate void StateChangeDelegate(int nState);
}
