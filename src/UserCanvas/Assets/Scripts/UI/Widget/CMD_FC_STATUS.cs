namespace SYNEVAN
{
    /// <summary>
    /// 家族中的身份
    /// </summary>
    public enum CMD_FC_STATUS
    {
        FC_MEMBER = 0,      // 成员
        FC_VICESHOTH = 1,   // 副族长
        FC_SHOTH = 2,       // 族长
    }
}
