/*
 * Shows the current page of system messages from MyMessageDB as a vertical list of
 * MyMessageItemScript rows, adds pushed messages at the top, and handles deletion, reward claims
 * and paging. MessageLoader events only queue or store their data; Update then applies one pushed
 * message and any pending user data per frame. updatePos recomputes row positions from each row's
 * getHeight, gated by the bUpd flag that addMessage and deleteMessage set. Paging uses
 * m_nMailPages in MyMessageDB: OnEnable resets it to 0, and MailPages moves it when the scrollbar
 * is released at either end twice in a row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// description:缓存public message相关的数据显示和相关操作处理
/// </summary>
public class MyMessageWidgetScript : MonoBehaviour
{
    private GameObject itemPerfabs;
    private GameObject grid;
    private GameObject noMessageTips;
    private UIScrollBar scrollbar;
    private UIScrollView uiScrollview;
    public MyMessageReciver reciver;
    public SYNEVAN.ExchangeRewardScript rewardMgr;
	/// <summary>
	/// Page size used to turn MailMessageCount into a page count; 41 mails give 3 pages.
	/// </summary>
	int m_EveryPageMails = 20;
    /// <summary>
    /// Set on the first release at a scroll end; a second release at the same end turns the page.
    /// </summary>
    private bool bTurnTheMailPage;
    List<SYNEVAN.MyMessageItem> messageList = new List<SYNEVAN.MyMessageItem>();
    /// <summary>
    /// Rows in display order, top first; updatePos stacks them in this order, and deleteMessage and
    /// updateState search it.
    /// </summary>
    List<MyMessageItemScript> list = new List<MyMessageItemScript>();
    private LitJson.JsonData user;
    private bool bInitControl = false;
    private bool bInitDelegate = false;
    /// <summary>
    /// Set when rows change; updatePos re-lays out the rows only while this is true and the grid is
    /// active, then clears it.
    /// </summary>
    private bool bUpd = false;
    private void addDelegate()
    {
        if (!bInitDelegate)
        {
            bInitDelegate = true;
            SYNEVAN.MessageLoader.getInstance().CallBack_Recived_My_Message_Event += this.onMessageRecived;
            SYNEVAN.MessageLoader.getInstance().CallBack_Recived_Message_User_Event += this.onUserChange;
            // Assigned with = rather than +=, so it replaces any handler the reciver held.
            reciver.on_Get_Message_Gift_CallBack = this.onGetMessageGiftCallBack;
        }
    }

    private void removeDelegate()
    {
        if (bInitDelegate)
        {
            SYNEVAN.MessageLoader.getInstance().CallBack_Recived_My_Message_Event -= this.onMessageRecived;
            SYNEVAN.MessageLoader.getInstance().CallBack_Recived_Message_User_Event -= this.onUserChange;
            bInitDelegate = false;
        }
    }


    void OnEnable()
    {
        addDelegate();
        if(!bInitControl)
        {
            initControl();
            bInitControl = true;
        }
        Extends.setTipsState(TipsID.kMailMessage, NewTipsEvent.kMailMessageTips, 0);
        // Each enable starts with an empty list on page 0; showMessageView must then be called to
        // fill it.
        clearList();
        SYNEVAN.MyMessageDB.getInstance().m_nMailPages = 0;
        messageList.Clear();
    }

    private void initControl()
    {
        grid = Extends.findGameObject(this.transform, "widget/ctx/Scroll View/Container");
        itemPerfabs = Extends.findGameObject(this.transform, "widget/ctx/Scroll View/my_message_item");
        scrollbar = Extends.findComponent<UIScrollBar>(this.transform, "widget/ctx/scrollbar");
        uiScrollview = Extends.findComponent<UIScrollView>(this.transform, "widget/ctx/Scroll View");
        noMessageTips = Extends.findGameObject(this.transform, "widget/no_message_tips");
    }


    void OnDisable()
    {
        removeDelegate();
        clearList();
    }

    private void clearList()
    {
        if (grid != null)
        {
            int cnt = grid.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                Transform tran = grid.transform.GetChild(i);
                GameObject.Destroy(tran.gameObject);
            }
            // Destroy only takes effect at the end of the frame, so the children are also detached
            // now to leave the grid empty straight away.
            grid.transform.DetachChildren();
        }
        list.Clear();
    }

    // Use this for initialization
    void Start()
    {
    }

    public void onUserChange(JsonData user)
    {
        this.user = user;
    }


    /// <summary>
    /// 接受到推送消息
    /// </summary>
    public void onMessageRecived(SYNEVAN.MyMessageItem msg)
    {
        // Only queues the message; Update adds at most one queued message per frame.
        grid.SetActive(true);
        noMessageTips.SetActive(false);
        messageList.Add(msg);
    }

    // Update is called once per frame
    void Update()
    {
        // Any left-button release over a UI object other than the delete or get buttons triggers a
        // paging check.
        if (Input.GetMouseButtonUp(0) && UICamera.hoveredObject != null && UICamera.hoveredObject.name != "delbutton" && UICamera.hoveredObject.name != "getbutton")
        {
            MailPages();
        }
        if(messageList.Count > 0)
        {
            SYNEVAN.MyMessageItem item = messageList[0];
            addRecivedMessage(item);
            messageList.Remove(item);
        }
        if(user != null)
        {
            // User JSON is applied once and then cleared, so if several updates arrive within one
            // frame only the latest is applied.
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(user);
            user = null;
        }
    }

    /// <summary>
    /// 外部调用，显示信息
    /// </summary>
    public void showMessageView()
    {
        this.gameObject.SetActive(true);
        List<SYNEVAN.MyMessageItem> dbList = SYNEVAN.MyMessageDB.getInstance().getMessageList();
        int nCount = dbList.Count;
        if (nCount > 0)
        {
            noMessageTips.SetActive(false);
            grid.SetActive(true);
            // Rows are appended in the order getMessageList returns them.
            for (int i = 0; i < nCount; i++)
            {
                addMessage(dbList[i], false);
            }
            updatePos();
            uiScrollview.UpdateScrollbars();
        }
        else
        {
            grid.SetActive(false);
            noMessageTips.SetActive(true);
        }
    }

    public void addRecivedMessage(SYNEVAN.MyMessageItem item)
    {
        // A pushed message goes to the top of the list, and the whole list is laid out again at
        // once.
        addMessage(item, true);
        updatePos();
    }

    private void addMessage(SYNEVAN.MyMessageItem item, bool bFrist)
    {
        bUpd = true;
        GameObject messageobj = NGUITools.AddChild(grid, itemPerfabs);
        messageobj.SetActive(true);
        MyMessageItemScript messagescript = messageobj.GetComponent<MyMessageItemScript>();
        //首次应该插到最上方，此路径判定确定为接收到的推送消息
        if (bFrist)
        {
            // Inserting at index 0 makes updatePos place this row first, at y=0, and push the
            // older rows down.
            list.Insert(0, messagescript);
        }
        else
        {
            list.Add(messagescript);
        }
        messagescript.setData(item);
        messagescript.delClicked_Callback = deleteMessage;
        messagescript.getClicked_Callback = getMessageReward;
    }

    private void deleteMessage(string id, MyMessageItemScript item)
    {
        int cnt = SYNEVAN.MyMessageDB.getInstance().MailMessageCount();
        // The scroll position is saved before the row goes away and restored after relayout, so
        // the view does not jump.
        float val = scrollbar.value;
        list.Remove(item);
        GameObject.Destroy(item.gameObject);
        SYNEVAN.MyMessageDB.getInstance().deleteMessage(id);
        // When the last row on the page goes, UpdataMail reloads a page, unless no mail was
        // counted, in which case the empty-state tip is shown.
        if(list.Count == 0)
        {
            if (cnt == 0)
            {
                grid.SetActive(false);
                noMessageTips.SetActive(true);
            }
            else
            {
                UpdataMail();
            }
        }
        else
        {
            bUpd = true;
            updatePos();
            scrollbar.value = val;
            uiScrollview.UpdatePosition();
        }
    }

    private void getMessageReward(long id)
    {        
        reciver.getMessageReward(id);        
    }

    /// <summary>
    /// 领取奖励，回调
    /// </summary>
    /// <param name="data"></param>
    private void onGetMessageGiftCallBack(LitJson.JsonData data)
    {
        long id = ConvertUtil.ToInt64(data["id"]);
        // The reply's id switches the matching row to its delete button whether or not code is 1.
        updateState(id);
        if(ConvertUtil.ToInt32(data["code"]) == 1)
        {
            string items = ConvertUtil.ToString(data["items"]);
            try
            {
                // The items string is unescaped the same way as gift data in setData and then
                // shown by rewardMgr; a parse error is logged, and the DB and user updates still
                // run.
                if(!string.IsNullOrEmpty(items))
                {
                    string s = items.Replace("\\", string.Empty);
                    LitJson.JsonData gift = LitJson.JsonMapper.ToObject(s);
                    rewardMgr.showWithJson(gift);
                }
            }
            catch (System.Exception e)
            {
                YZDebug.Log(e.ToString());
            }            
            SYNEVAN.MyMessageDB.getInstance().updateGiftMessageReward(id);
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
        }
        else
        {
            SYNEVAN.TipsWidget.showTip("啊呀，领完了！");
        }
    }

    private void updateState(long id)
    {
        // Every row with that id is updated, not just the first.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].sysId == id)
            {
                list[i].updateState(false);
            }
        }
    }

    private void updatePos()
    {        
        if (grid.activeInHierarchy && bUpd)
        {
            bUpd = false;
            float pos = 0;
            foreach (MyMessageItemScript item in list)
            {
                // Each row keeps its x and is placed below the previous one with a 30-unit gap;
                // rows of height 235 and 115 get y=0 and y=-265.
                item.transform.localPosition = new Vector3(item.transform.localPosition.x, pos);
                float height = item.getHeight();
                pos += -(height) - 30;
            }
        }
    }

    /// <summary>
    /// 处理页面显示
    /// </summary>
    public void MailPages()
    {
        int mailCount = SYNEVAN.MyMessageDB.getInstance().MailMessageCount();
        int currentMailPage = SYNEVAN.MyMessageDB.getInstance().m_nMailPages;
        // Ceiling division: 40 mails give 2 pages and 41 give 3.
        int pages = (mailCount % m_EveryPageMails == 0) ? (mailCount / m_EveryPageMails) : (mailCount / m_EveryPageMails + 1);
        // A value above 0.98 means the list is scrolled to the bottom; pages are zero-based, so a
        // next page exists only when pages is greater than currentMailPage+1 (41 mails on page 1:
        // 3 > 2).
        if (scrollbar.value > 0.98f && pages > currentMailPage + 1)
        {
            if(bTurnTheMailPage)
            {
                SYNEVAN.MyMessageDB.getInstance().m_nMailPages += 1;
                clearList();
                showMessageView();
                // The new page starts at the top; going back sets the value to 1.0 so the previous
                // page opens at its bottom.
                scrollbar.value = 0.0f;
                bTurnTheMailPage = false;
            }
            else
            {
                bTurnTheMailPage = true;
            }
        }
        else if (scrollbar.value < 0.01f && currentMailPage > 0)
        {
            if (bTurnTheMailPage)
            {
                SYNEVAN.MyMessageDB.getInstance().m_nMailPages -= 1;
                clearList();
                showMessageView();
                scrollbar.value = 1.0f;
                bTurnTheMailPage = false;
            }
            else
            {
                bTurnTheMailPage = true;
            }
        }
        else
        {
            // Any release away from both ends cancels a pending page turn.
            bTurnTheMailPage = false;
        }
        // Layout and scrollbars are refreshed at the end of the frame.
        StartCoroutine(m_UpdateScrollbars());
    }


    IEnumerator m_UpdateScrollbars()
    {
        yield return new WaitForEndOfFrame();
        updatePos();
        uiScrollview.UpdateScrollbars();
    }

    /// <summary>
    /// 删除信件时，刷新一次UI跟数据(logic.sqlite)
    /// </summary>
    private void UpdataMail()
    {
        int mailCount = SYNEVAN.MyMessageDB.getInstance().MailMessageCount();
        int currentMailPage = SYNEVAN.MyMessageDB.getInstance().m_nMailPages;
        int pages = (mailCount % m_EveryPageMails == 0) ? (mailCount / m_EveryPageMails) : (mailCount / m_EveryPageMails + 1);
        // Reloads the current page if it still exists; if it is now past the last page (page 2
        // with 40 mails, which is 2 pages), it first steps back one page.
        if (pages > currentMailPage)
        {
            showMessageView();
            updatePos();
            uiScrollview.UpdateScrollbars();
        }
        else if(currentMailPage > 0 && currentMailPage >= pages)
        {
            SYNEVAN.MyMessageDB.getInstance().m_nMailPages -= 1;
            showMessageView();
            updatePos();
            uiScrollview.UpdateScrollbars();
        }
        // With no mail at all, the empty-state tip replaces the grid.
        if (mailCount == 0)
        {
            grid.SetActive(false);
            noMessageTips.SetActive(true);
        }
    }
}
