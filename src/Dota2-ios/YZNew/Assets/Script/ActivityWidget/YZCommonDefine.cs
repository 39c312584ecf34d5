namespace YZCommonDefine
{
    /// <summary>
    /// 点击聊天玩家,显示其信息
    /// </summary>
    public delegate void ShowPlayerInfoDelegate(SYNEVAN.FamilyChatInfo oInfo);

    /// <summary>
    /// 显示提示
    /// </summary>
    public delegate void ShowTipsDelegate(string strTips);
}
