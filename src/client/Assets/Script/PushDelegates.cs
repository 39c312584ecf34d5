namespace SYNEVAN
{
    /// <summary>新邮件</summary>
    public delegate void AddMailMessageDelegate(MessageItem oItem, bool bRefresh);

    /// <summary>新的家族申请</summary>
    public delegate void AddFamilyApplyDelegate(FamilyApplyInfo oInfo, bool bRefresh);

    /// <summary>新的家族广播</summary>
    public delegate void AddFamilyBroadcastDelegate(FamilyBroadcastInfo oInfo, bool bRefresh);

    /// <summary>新的家族聊天</summary>
    public delegate void AddFamilyChatDelegate(FamilyChatInfo oInfo, bool bRefresh);

    /// <summary>成员被删除</summary>
    public delegate void DeleteMemberDelegate(string strUID);

    /// <summary>成员身份变化</summary>
    public delegate void StatusChangeDelegate(string strUID, int nStatus);

    /// <summary>族长转让</summary>
    public delegate void ShaikhChangeDelegate(string strHeadUID, string strTargetUID);

    /// <summary>家族荣誉变化</summary>
    public delegate void HonourChangeDelegate(long nHonour);

    /// <summary>家族勋章变化</summary>
    public delegate void MedalChangeDelegate(int nMedal, int nTimes);
}
