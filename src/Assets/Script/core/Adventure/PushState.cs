/// <summary>
/// 提示推送的状态(state 字段)
/// </summary>
public enum PushState
{
    ePushState_1 = 1,   // 破产保护,系统赠送金币
}
