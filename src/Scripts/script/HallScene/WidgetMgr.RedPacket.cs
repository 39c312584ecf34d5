using UnityEngine;

/// <summary>
/// 大厅界面管理: 红包界面
/// </summary>
public partial class WidgetMgr
{
    // 发红包界面
    public RedPacketWidget redPacketWidget;

    // 红包领取列表界面
    public RedPacketGainerWidget redPacketGainerWidget;

    /// <summary>
    /// 显示发红包界面(打开时取发红包参数)
    /// </summary>
    public void showRedPacketWidget()
    {
        // An unassigned field throws here. Activating the object runs the widget's OnEnable.
        redPacketWidget.gameObject.SetActive(true);
    }

    /// <summary>
    /// 显示红包领取列表界面(打开时取领取列表)
    /// </summary>
    public void showRedPacketGainerWidget()
    {
        redPacketGainerWidget.gameObject.SetActive(true);
    }
}
