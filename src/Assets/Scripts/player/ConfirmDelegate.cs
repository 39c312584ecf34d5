namespace SYNEVAN
{
    /// <summary>
    /// 确认框的回调:bOK 为 true 表示点了确定(或关闭提示框),false 表示点了取消
    /// </summary>
    public delegate void ConfirmDelegate(bool bOK);
}
