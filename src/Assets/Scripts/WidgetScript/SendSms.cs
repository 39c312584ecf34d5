namespace SYNEVAN
{
    /// <summary>
    /// 发往平台的游戏日志步骤号(SdkScript.gameLog)
    /// </summary>
    public static class SendSms
    {
        public const int BTN_SHOP = 1;      // 点击了商城(快速充值)按钮
    }
}
