namespace SYNEVAN
{
    /// <summary>
    /// 家族招募中自己的家族身份: 解散/退出后没有家族, 创建后为族长(同 af_consts.kFamilyStatusShaikh)
    /// </summary>
    public enum FamilyStatusEntity
    {
        /// <summary>
        /// Stored through setFamilyStatus as an int. 1 has no member in this enum.
        /// </summary>
        NO_FAMILY = 0,      // 没有家族
        HAS_FAMILY = 2,     // 自己创建的家族(族长)
    }
}
