/// <summary>
/// 充值方式(发给充值服务器的 nature)
/// </summary>
public class Common
{
    public const int RECHARGE_PHONE = 1;    // 话费(短信)充值
    public const int RECHARGE_SDK = 2;      // 平台 SDK 充值
}
