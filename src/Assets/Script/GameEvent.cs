/// <summary>
/// EventManager 的事件类型
/// </summary>
public enum GameEvent
{
}
