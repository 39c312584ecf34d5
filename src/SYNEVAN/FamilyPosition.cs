namespace SYNEVAN
{
    /// <summary>
    /// 家族职位
    /// </summary>
    public enum FamilyPosition
    {
        /// <summary>
        /// Values rise with rank: member 0, vice leader 1, leader 2.
        /// </summary>
        kFamilyPosMember = 0,   // 成员
        kFamilyPosViceShaikh = 1,   // 副族长
        kFamilyPosCap = 2,      // 族长
    }
}
