/*
 * Hall UI manager reached through a static instance set in Awake. It shows the loading box, toasts
 * and queued driver bullet screens.
 */
using UnityEngine;

/// <summary>
/// 大厅界面管理:显示加载框、提示和各个弹出界面
/// </summary>
public partial class WidgetMgr : MonoBehaviour
{
    private static WidgetMgr _instance = null;

    // 加载框
    public GameObject loadingWidget;

    // 提示
    public ToastWidget toastWidget;

    // 座驾弹幕
    public DriverBulletScreenWidget driverBulletScreenWidget;

    public static WidgetMgr getInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        // The identity check keeps a newer manager's instance when an older manager is destroyed
        // later.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void showLoading(bool bShow)
    {
        showLoading(bShow, 0);
    }

    /// <summary>
    /// 显示或隐藏加载框,类型1为界面内的加载,同用一个加载框
    /// </summary>
    public void showLoading(bool bShow, int nType)
    {
        // nType does not change the behavior; both types toggle the same loading object.
        loadingWidget.SetActive(bShow);
    }

    public void showToastWidget(string strContent, bool bShowIcon)
    {
        toastWidget.showToast(strContent, bShowIcon);
    }

    /// <summary>
    /// 显示错误码对应的提示
    /// </summary>
    public void showToastWidget(int nCode, bool bShowIcon)
    {
        toastWidget.showErrorToast(nCode, bShowIcon);
    }

    /// <summary>
    /// 播放座驾弹幕,正在播放时等这条播完
    /// </summary>
    public void showDriverBulletScreen()
    {
        DriverBulletScreenInfo info = null;
        // Loops only while the widget is inactive, so an item is taken from the queue only when
        // nothing is playing. The finish callback hides the widget and calls this method again for
        // the next item.
        while (!driverBulletScreenWidget.gameObject.activeSelf && (info = DriverBulletScreenMgr.getInstance().getDriverBulletScreen()) != null)
        {
            driverBulletScreenWidget.showDriverBulletScreen(info.nDriverTypeID, info.strContent, onDriverBulletScreenFinish);
        }
    }

    private void onDriverBulletScreenFinish()
    {
        driverBulletScreenWidget.gameObject.SetActive(false);
        showDriverBulletScreen();
    }
}
