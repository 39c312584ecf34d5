/*
 * Two NGUI components build a famous-car list page. FamousDriverWidget sends network command 7009
 * each time it is enabled. For each entry in a successful reply it clones a template row under a
 * grid and passes it a FamousDriverItemInfo. FamousDriverItem fills its labels and sprites from
 * that info, and its buttons open the detail widget or the owner widget for the car. Both classes
 * look up their child controls once, guarded by a flag, and attach listeners in OnEnable and
 * detach them in OnDisable. The widget empties its grid both when enabled and when disabled, so
 * every opening is rebuilt from a fresh reply.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// 名车传奇 每个名车的Item
/// </summary>
public class FamousDriverItem : MonoBehaviour
{
    #region member
    /// <summary>
    /// Data from the last setData call. Both click handlers read the driver id from it and only log
    /// while it is still null.
    /// </summary>
    private FamousDriverItemInfo m_oInfo;    

    private UILabel m_labDriverName;         // 车辆名称
    private UILabel m_labSellNum;            // 已售数量
    private UIButton m_btnCheckOwner;        // 查看车主
    private UIButton m_btnCheckDriverDesc;   // 查看车辆详细信息

    private UISprite m_imgDriveBg;           // 车辆背景，根据品质来显示
    private UISprite m_imgDrive;             // 车辆显示

    /// <summary>
    /// Set by the first initControl call so the path lookups run once per instance, whether
    /// OnEnable or setData runs first.
    /// </summary>
    private bool m_bInitControl = false;
    /// <summary>
    /// Stops onClick from being assigned twice. removeListener resets it so the next OnEnable
    /// attaches the handlers again.
    /// </summary>
    private bool m_bInitListener = false;
    #endregion

    #region private member function
    private void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }

        m_bInitControl = true;

        m_labDriverName = transform.findComponent<UILabel>("labDriverName");
        m_labSellNum = transform.findComponent<UILabel>("sellNumBg/labSellNum");
        m_btnCheckOwner = transform.findComponent<UIButton>("btnCheckOwner");
        // The detail button is the UIButton on the item's own root object, not a child found by
        // path.
        m_btnCheckDriverDesc = GetComponent<UIButton>();

        m_imgDriveBg = transform.findComponent<UISprite>("imgDriverBg");
        m_imgDrive = transform.findComponent<UISprite>("imgDriverBg/imgDriver");
    }

    private void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;

        // onClick is assigned, not added, so it replaces any handler already on these objects.
        // removeListener sets both back to null.
        UIEventListener.Get(m_btnCheckDriverDesc.gameObject).onClick = showDriverDesc;
        UIEventListener.Get(m_btnCheckOwner.gameObject).onClick = showFamousDriverOwnerWidget;
    }

    private void removeListener()
    {
        m_bInitListener = false;
        UIEventListener.Get(m_btnCheckDriverDesc.gameObject).onClick = null;
        UIEventListener.Get(m_btnCheckOwner.gameObject).onClick = null;
    }
    #endregion

    /// <summary>
    /// 设置每个Item上的数据
    /// </summary>
    /// <param name="info"></param>
    public void setData(FamousDriverItemInfo info)
    {
        // A null info returns before initControl, so the item keeps whatever it showed before.
        if (info == null)
        {
            YZDebug.Log("FamousDriverItem's setData's info is null");
            return;
        }
        // The widget calls setData on a fresh clone before activating it, so setup is done here as
        // well. The flags turn the later OnEnable into a no-op.
        initControl();
        addListener();

        m_oInfo = info;
        SYNEVAN.DriverInfo driverInfo = SYNEVAN.DriverInfo.getInstance();

        if (m_labDriverName != null)
        {
            m_labDriverName.text = driverInfo.getDriverNameWithColor(m_oInfo.m_nDriverID);
        }

        if (m_labSellNum != null)
        {
            m_labSellNum.text = "已售数量：" + m_oInfo.m_nSellNum + "辆";
        }

        if (m_imgDriveBg != null)
        {
            // 根据品质等级来得到背景的图片
            int level = driverInfo.GetDriverLevel(m_oInfo.m_nDriverID);

            // The level picks the background frame. For example, level 3 gives sprite
            // "driver_bg3", so the atlas needs one sprite named for each level.
            m_imgDriveBg.spriteName = string.Format("driver_bg{0}", level);
        }

        if (m_imgDrive != null)
        {
            // The car image is named by its id. For example, id 105 gives "driver105".
            m_imgDrive.spriteName = string.Format("driver{0}", m_oInfo.m_nDriverID);
        }

        if (m_btnCheckOwner != null)
        {
            // The owner list is only reachable once at least one car is sold. A sell count of 0
            // disables the button.
            m_btnCheckOwner.isEnabled = m_oInfo.m_nSellNum > 0;
        }
    }

    #region event response
    /// <summary>
    /// 显示车辆详细信息
    /// </summary>
    /// <param name="go"></param>
    private void showDriverDesc(GameObject go)
    {
        if (m_oInfo == null)
        {
            YZDebug.Log("FamousDriverItem's showDriverDesc's m_oInfo is null");
            return;
        }

        WidgetMgr.getInstance().showDriverDescWidget(m_oInfo.m_nDriverID);
    }

    /// <summary>
    /// 查看车主
    /// </summary>
    /// <param name="go"></param>
    private void showFamousDriverOwnerWidget(GameObject go)
    {
        if (m_oInfo == null)
        {
            YZDebug.Log("FamousDriverItem's showOwner's m_oInfo is null");
            return;
        }

        WidgetMgr.getInstance().showFamousDriverOwnerWidget(m_oInfo.m_nDriverID);
    }
    #endregion

    #region private member
    /// <summary>
    /// OnEnable repeats setup so the handlers cleared by OnDisable return when the item is shown
    /// again.
    /// </summary>
    private void OnEnable()
    {
        initControl();
        addListener();
    }
    private void OnDisable()
    {
        removeListener();
    }
    #endregion
}









/// <summary>
/// 名车传奇 页面
/// </summary>
public class FamousDriverWidget : MonoBehaviour
{
    #region member
    /// <summary>
    /// Parent that receives one cloned row per reply entry. clearList destroys all of its children.
    /// </summary>
    private GameObject m_goGrid;                // 列表所放的容器
    /// <summary>
    /// Template row that sits beside Grid rather than inside it, so clearing the grid does not
    /// destroy it.
    /// </summary>
    private GameObject m_goItem;                // 列表里的item
    private UIScrollBar m_oScrollBar;           // 滚动条
    private UIScrollView m_oScrollView;         // 滚动窗口

    private bool m_bInitControl = false;
    private bool m_bInitListener = false;
    #endregion

    #region private member function
    private void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;

        m_goGrid = transform.findGameObject("Scroll View/Grid");
        m_goItem = transform.findGameObject("Scroll View/famousDriverItem");
        m_oScrollBar = transform.findComponent<UIScrollBar>("scrollbar");
        m_oScrollView = transform.findComponent<UIScrollView>("Scroll View");

    }

    private void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;

        // Handles replies to command 7009 only while enabled. The same method must be passed to
        // removeNetworkDelegate to detach it.
        NetworkMgr.addNetworkDelegate(7009, getFamousDriverListCallback);
    }

    private void removeListener()
    {
        m_bInitListener = false;
        NetworkMgr.removeNetworkDelegate(7009, getFamousDriverListCallback);
    }

    private void getFamousDriverList()
    {
        // The request carries no parameters. The loading indicator on channel 1 stays up until the
        // callback or OnDisable hides it.
        NetworkMgr.sendNetworkCmd(7009, new Hashtable());
        WidgetMgr.getInstance().showLoading(true, 1);
    }

    private void getFamousDriverListCallback(JsonData data)
    {
        // The indicator is hidden before validation, so it also goes away when the reply is
        // malformed.
        WidgetMgr.getInstance().showLoading(false, 1);

        if (data == null || data["code"] == null)
        {
            YZDebug.Log("FamousDriverWidget's getFamousDriverListCallback's data is null or code is null");
            return;
        }

        int code = data.getData<int>("code");
        // Only code 1 builds rows. Any other code leaves the grid empty without a message.
        switch (code)
        {
            // 返回了正取的名车传奇信息
            case 1:
                {
                    if (data["results"] != null)
                    {
                        JsonData infoArray = data["results"];
                        for (int i = 0; i < infoArray.Count; i++)
                        {
                            JsonData infoData = infoArray[i];
                            FamousDriverItemInfo info = new FamousDriverItemInfo();
                            // Each element of results is read for its "id" and its "counts"; the
                            // count is read as a long.
                            parseItemInfo(infoData, out info);

                            // Rows are cloned in the order of the results array, and the grid lays
                            // them out in that order when flushed.
                            GameObject item = NGUITools.AddChild(m_goGrid, m_goItem);
                            if (item != null)
                            {
                                item.GetComponent<FamousDriverItem>().setData(info);
                                item.SetActive(true);
                            }
                        }

                        // The layout is refreshed once, after all rows are added.
                        flush();
                    }
                }
                break;

            default:
                break;
        }
    }

    // 解析Item上的数据
    private void parseItemInfo(JsonData data, out FamousDriverItemInfo info)
    {
        info = new FamousDriverItemInfo();

        info.m_nDriverID    = data.getData<int>("id");
        info.m_nSellNum     = data.getData<long>("counts");
    }

    // 清除列表信息
    private void clearList()
    {
        if (m_goGrid != null)
        {
            // childCount is read before the loop because Destroy only takes effect at the end of
            // the frame, so children stay in the transform during the loop.
            int childCount = m_goGrid.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform child = m_goGrid.transform.GetChild(i);
                GameObject.Destroy(child.gameObject);
            }
            // DetachChildren removes the doomed children from the grid at once, so a reposition or
            // child count in the same frame no longer sees them.
            m_goGrid.transform.DetachChildren();
        }
    }

    // 刷新
    private void flush()
    {
        // Reposition lays the rows out now, and repositionNow asks the grid for another layout
        // pass on its next update.
        m_goGrid.GetComponent<UIGrid>().Reposition();
        m_goGrid.GetComponent<UIGrid>().repositionNow = true;
        NGUITools.SetDirty(m_goGrid);
        // Scrollbars are recomputed from the new content bounds, and a value of 0 moves the view
        // back to its start.
        m_oScrollView.UpdateScrollbars();
        m_oScrollBar.value = 0f;
    }
    #endregion

    #region private member
    private void OnEnable()
    {
        initControl();
        addListener();
        // Old rows are removed before the request, so stale entries are never shown while the
        // reply is pending.
        clearList();
        getFamousDriverList();
    }
    private void OnDisable()
    {
        removeListener();
        clearList();
        // Hides the indicator in case the panel closes before the reply arrives.
        WidgetMgr.getInstance().showLoading(false, 1);
    }
    #endregion
}
