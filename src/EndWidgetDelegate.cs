/// <summary>
/// 界面关闭时的回调, bOK 为点了确定
/// </summary>
public delegate void EndWidgetDelegate(bool bOK);
