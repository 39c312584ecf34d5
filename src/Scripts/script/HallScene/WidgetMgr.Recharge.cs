/*
 * Stores the recharged gold and crystals in UserInfo, then passes the same values to the success
 * widget and activates it.
 */
using SYNEVAN;

/// <summary>
/// 大厅界面管理:充值相关界面
/// </summary>
public partial class WidgetMgr
{
    // 充值成功界面
    public RechargeSucceedWidget rechargeSucceedWidget;

    /// <summary>
    /// 充值成功:更新携带金币和黄钻,显示充值成功界面
    /// </summary>
    public void showRechargeSucceedWidget(long lGold, int nCrystal, int nAmount)
    {
        UserInfo.getInstance().setGoldCoinsCarry(lGold);
        UserInfo.getInstance().setCrystals(nCrystal);
        rechargeSucceedWidget.setRechargeInfo(lGold, nCrystal, nAmount);
        rechargeSucceedWidget.gameObject.SetActive(true);
    }
}
