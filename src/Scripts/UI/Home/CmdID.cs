namespace SYNEVAN
{
    /// <summary>
    /// 家族主页的命令号
    /// </summary>
    public enum CmdID
    {
        kGiftInfo = 3004,               // 用户礼物信息
        kFamilyQuit = 8003,             // 退出家族
        kFamilyModifyName = 8005,       // 修改家族名
        kFamilyDonate = 8006,           // 捐献荣誉
        kFamilyUpgrade = 8007,          // 家族升级
        kFamilyInfo = 8008,             // 家族信息
        kFamilyModifyPrefix = 8010,     // 修改家族前缀
        kFamilyModifyManifesto = 8011,  // 修改家族宣言
    }
}
