/*
 * Shows the list of players who have claimed red packets. Each time the panel is enabled it looks
 * up its controls once, subscribes to the list reply and the close button, destroys the previous
 * rows, and requests the list for the current user id. The reply handler clones a hidden row
 * template under the table for each entry, then lays out the table and scroll view again.
 * Disabling the panel unsubscribes and hides the empty-list tip, so the same object can be
 * reopened repeatedly.
 */
using UnityEngine;
using System.Collections;
using SYNEVAN;
using LitJson;

/// <summary>
/// 红包领取列表界面
/// </summary>
public class RedPacketGainerWidget : MonoBehaviour
{
    GameObject          m_goTable           = null; // 列表
    GameObject          m_goItem            = null; // item
    GameObject          m_goNoData          = null; // 没有人领取提示
    UITable             m_oUITable          = null;
    UIScrollBar         m_oUIScrollBar      = null;
    UIScrollView        m_oUIScrollView     = null;
    UIButton            m_btnClose          = null;
    
    /// <summary>
    /// The control flag means controls are looked up once per component. The listener flag is
    /// cleared by removeListener, so the next enable subscribes again.
    /// </summary>
    bool                m_bInitControl  = false;
    bool                m_bInitListener = false;
    
	public RedPacketGainerWidget(){}
	
    /// <summary>
    /// 初始化控件
    /// </summary>
	void initControl()
	{
 	    if (m_bInitControl)
            return;
                
        m_bInitControl = true;

        m_goTable       = Extends.findGameObject(transform, "list/Scroll View/Table");
        m_goItem        = Extends.findGameObject(transform, "list/item");
        m_goNoData      = Extends.findGameObject(transform, "list/NoDataTip");
        m_oUITable      = Extends.findComponent<UITable>(transform, "list/Scroll View/Table");
        m_oUIScrollBar  = Extends.findComponent<UIScrollBar>(transform, "list/scrollbar");
        m_oUIScrollView = Extends.findComponent<UIScrollView>(transform, "list/Scroll View");
        m_btnClose      = Extends.findComponent<UIButton>(transform, "widget/close");
	}
    
    /// <summary>
    /// 添加监听事件
    /// </summary>
    void addListener()
    {
        if (m_bInitListener)
            return;

        m_bInitListener = true;

        // The reply arrives asynchronously and reaches getRedPacketGainerListCallback only while
        // this delegate is registered, between OnEnable and OnDisable.
        NetworkMgr.addNetworkDelegate((int)CommandID.kRedPacketGainerList, getRedPacketGainerListCallback);
        
        UIEventListener.Get(m_btnClose.gameObject).onClick = onClickClose;
    }
    
    /// <summary>
    /// 移除监听事件
    /// </summary>
    void removeListener()
    {
        m_bInitListener = false;

        NetworkMgr.removeNetworkDelegate((int)CommandID.kRedPacketGainerList, getRedPacketGainerListCallback);
        
        UIEventListener.Get(m_btnClose.gameObject).onClick = null;
    }
    
    /// <summary>
    /// 得到红包领取列表
    /// </summary>
    void getRedPacketGainerList()
    {
        Hashtable table = new Hashtable();
        table.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
        NetworkMgr.sendNetworkCmd((int)CommandID.kRedPacketGainerList, table);
        WidgetMgr.getInstance().showLoading(true);
    }
    
    /// <summary>
    /// 得到红包领取列表回调
    /// </summary>
    /// <param name="data"></param>
    void getRedPacketGainerListCallback(LitJson.JsonData data)
    {
        WidgetMgr.getInstance().showLoading(false);
        
        // A missing reply or code leaves the table empty and the tip unchanged. Any code other
        // than 1 is ignored silently.
        if (data == null || null == data["code"])
            return;
        
        int nCode = Extends.getData<int>(data, "code");
        switch (nCode)
        {
            case 1: // 1 = 成功
                LitJson.JsonData jd = data["list"];
                if (jd != null)
                {
                    for (int i = 0; i < jd.Count; i++)
                    {
                        LitJson.JsonData pdata      = jd[i];
                        long gainGold               = Extends.getData<long>(pdata, "gold");
                        SYNEVAN.UserVo pUserVo           = SYNEVAN.UserInfo.parseUserVo(pdata);
                        RedPacketGainerItemInfo pInfo = new RedPacketGainerItemInfo();
                        pInfo.m_nGainGold           = gainGold;
                        pInfo.m_oUserVo             = pUserVo;
                        // AddChild clones the template row under the table. The clone is activated
                        // only once it has a RedPacketGainerItem and its data.
                        GameObject goItem           = NGUITools.AddChild(m_goTable, m_goItem);
                        RedPacketGainerItem pItem   = goItem.GetComponent<RedPacketGainerItem>();
                        if (pItem != null)
                        {
                            pItem.setData(pInfo);
                            goItem.SetActive(true);
                        }
                    }
                    
                    // Toggled only when the reply carries a list: an empty array shows the tip, 3
                    // entries hide it.
                    m_goNoData.SetActive(jd.Count <= 0); 
                }

                refreshList();
                break;
        }
    }   
    
    /// <summary>
    /// 重置滑动条
    /// </summary>
    void resetScrollbar()
    {
        if (m_oUIScrollBar != null)
        {
            m_oUIScrollBar.value = 0;
        }
    }
    
    /// <summary>
    /// 清除列表
    /// </summary>
    void clearList()
    {
        if(m_goTable != null)
        {
            int nCount = m_goTable.transform.childCount;
            // Indexing by position holds during the loop because Destroy takes effect at the end
            // of the frame, so childCount and the children do not change yet.
            for(int i=0; i<nCount; ++i)
            {
                Transform oTransSub = m_goTable.transform.GetChild(i);
                Destroy(oTransSub.gameObject);
            }
            // Detaching removes the doomed rows from the table at once, so a layout pass before
            // their actual destruction does not count them.
            m_goTable.transform.DetachChildren();
        }
    }
    
    /// <summary>
    /// 刷新列表
    /// </summary>
    void refreshList()
    {   
        if(m_oUITable != null)
        {
            m_oUITable.Reposition();
            // Reposition lays rows out immediately, and repositionNow makes the table do it again
            // on its next update, once newly added rows have settled.
            m_oUITable.repositionNow = true;
            NGUITools.SetDirty(m_oUITable);
        }
        
        GridAid pGridAid = m_goTable.GetComponent<GridAid>();
        if(pGridAid != null)
        {
            pGridAid.reset();
        }
        
        if (m_oUIScrollView != null)
        {
            m_oUIScrollView.UpdatePosition();
            m_oUIScrollView.UpdateScrollbars();
        }

        resetScrollbar();
    }
    
    void onClickClose(GameObject go)
    {
        gameObject.SetActive(false);
    }
    
    void OnEnable()
    {
        initControl();
        addListener();
        clearList();
        getRedPacketGainerList();
    }
    
    void OnDisable()
    {
        removeListener();
        // Hidden here so a reopened panel does not show the previous list's tip while the new
        // request is pending.
        m_goNoData.SetActive(false);
    }
}
