/*
 * Hall shortcuts that forward a driver id or player id to the matching serialized widget. The gift
 * chooser receives the player id before its object is activated, so the id is already set when it
 * appears.
 */
using UnityEngine;
using SYNEVAN;

/// <summary>
/// 大厅界面管理: 座驾说明、名车车主、选礼物送给玩家
/// </summary>
public partial class WidgetMgr
{
    // 座驾说明
    public DriverIntroductionWidget driverIntroductionWidget;

    // 名车车主
    public DriverOwnerWidget driverOwnerWidget;

    // 选礼物送给玩家
    public ChooseGiftToPlayerWidget chooseGiftToPlayerWidget;

    /// <summary>
    /// 显示座驾说明
    /// </summary>
    public void showDriverDescWidget(int nDriverID)
    {
        driverIntroductionWidget.showDriverDescWidget(nDriverID);
    }

    /// <summary>
    /// 显示拥有这种名车的车主列表
    /// </summary>
    public void showFamousDriverOwnerWidget(int nDriverID)
    {
        driverOwnerWidget.showWidget(nDriverID);
    }

    /// <summary>
    /// 选一个礼物送给玩家
    /// </summary>
    public void chooseGiftToPlayer(long nPlayerID)
    {
        // Set first, so the widget has the target player before it becomes active.
        chooseGiftToPlayerWidget.setPlayInfo(nPlayerID);
        chooseGiftToPlayerWidget.gameObject.SetActive(true);
    }
}
