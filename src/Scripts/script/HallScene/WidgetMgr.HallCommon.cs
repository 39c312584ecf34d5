using UnityEngine;

/// <summary>
/// 大厅通用界面:小助手
/// </summary>
public partial class WidgetMgr
{
    // 小助手
    public LittleHelperWidget littleHelperWidget;

    /// <summary>
    /// 显示小助手
    /// </summary>
    public void showLittleHelperWidget()
    {
        littleHelperWidget.gameObject.SetActive(true);
    }
}
