namespace SYNEVAN
{
    /// <summary>
    /// 家族身份与家族礼物常量
    /// </summary>
    public enum af_consts
    {
        kFamilyStatusNormal = 0,    // 普通成员
        kFamilyStatusShaikh = 2,    // 族长
        kGiftIDFamilyPlane = 8,     // 大飞机的礼物ID
    }
}
