/*
 * Shows a paged list of invited users that comes from the server. On enable it subscribes to the
 * invite-list socket event, finds its controls once, empties the grid and requests page 1 with
 * command 5010. Replies from the socket callback are queued, and Update handles one per frame.
 * Each successful reply sets the count label and the next-button state and adds one cloned row per
 * result. The next and previous buttons change m_nPage, clear the grid and request again.
 * Disabling unsubscribes and empties the grid.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class InviteUserListScript : YZSocket.AbstractNetCallback {
    private bool bInitControl = false;
    private bool bInitDelegate = false;
    private GameObject grid;
    private GameObject itemPrefabs;
    private UILabel labNum;
    private UIButton btnNext;
    private UIButton btnPrev;
    
    /// <summary>
    /// dataCallback fills this queue and Update drains it, so setData and every change to the UI
    /// run from Update rather than from the socket callback.
    /// </summary>
    private System.Collections.Generic.List<YZSocket.Message> messageList = new System.Collections.Generic.List<YZSocket.Message>();
    private int m_nPage = 1;

    void addDelegate() {
        if (!bInitDelegate) {
            initNetWork();
            sclient.CallBack_Invite_User_List_Event += new YZSocket.Constant.CallBack_Invite_User_List_Delegate(dataCallback);
            bInitDelegate = true;
        }
    }
    void removeDelegate() {
        if (bInitDelegate) {
            // Removal with a new delegate still works because delegates compare equal when they
            // have the same target and method.
            sclient.CallBack_Invite_User_List_Event -= new YZSocket.Constant.CallBack_Invite_User_List_Delegate(dataCallback);
            bInitDelegate = false;
        }
    }

    void OnEnable() {
        addDelegate();
        if (!bInitControl) {
            initControl();
            bInitControl = true;
        }

        // Clearing before the request keeps rows from an earlier showing out of the new page.
        clearList();
        m_nPage = 1;
        loadData(m_nPage);
    }

    void initControl() {
        grid = Extends.findGameObject(transform, "ctx/Scroll View/Grid");
        itemPrefabs = Extends.findGameObject(transform, "ctx/Scroll View/invite_user_item");
        labNum = Extends.findComponent<UILabel>(transform, "numLabel");
        btnNext = Extends.findComponent<UIButton>(transform, "next_page");
        btnPrev = Extends.findComponent<UIButton>(transform, "prev_page");
    }

    void OnDisable() {
        removeDelegate();
        clearList();
    }

    public void dataCallback(YZSocket.Message message) {
        messageList.Add(message);
    }

    // Use this for initialization
    void Start() {

    }
    // Update is called once per frame
    void Update() {
        // Only one queued reply is processed per frame, so three queued replies take three frames.
        if (messageList.Count > 0) {
            YZSocket.Message message = messageList[0];
            dataCallbackProcess(message);
            messageList.Remove(message);
        }
    }

    void dataCallbackProcess(YZSocket.Message msg) {
        switch (msg.cid) {
            // Only replies with cid 5010 fill the list, and all other messages are dropped.
            case 5010: setData(msg.getJData()); break;
            default: break;
        }
    }

    void clearList() {
        if (grid != null) {
            // Destroy takes effect only at the end of the frame, so the children keep their
            // indices during the loop. DetachChildren then empties the grid at once, so new rows
            // and the reposition never see the dying ones.
            int n = grid.transform.childCount;
            for (int i = 0; i < n; i++) {
                Transform t = grid.transform.GetChild(i);
                Destroy(t.gameObject);
            }
            grid.transform.DetachChildren();
        }
    }

    void loadData(int pageIndex) {
        if (btnPrev != null) {
            // Previous is enabled only after page 1: page 1 gives false and page 2 gives true.
            btnPrev.isEnabled = pageIndex > 1;
        }
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht.Add("pi", pageIndex);
        sclient.send(5010, ht);
    }

    public void click_next_page() {
        // No upper bound is checked here. setData disables the next button once no further page
        // exists.
        m_nPage++;
        clearList();
        loadData(m_nPage);
    }
    public void click_prev_page() {
        // No lower bound is checked here either, so staying at page 1 or above depends on the
        // button being disabled there.
        m_nPage--;
        if (m_nPage == 1 && btnPrev != null) {
            btnPrev.isEnabled = false;
        }
        clearList();
        loadData(m_nPage);
    }

    void setData(JsonData data) {
        // With any code other than 1 the grid stays empty, because it was cleared before the
        // request, and both labels and buttons keep their old state.
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code != 1) {
            return;
        }
        int num = ConvertUtil.ToInt32(data["num"]);
        if (labNum != null) {
            // The count is shown against 100, and the number is wrapped in NGUI colour tags.
            labNum.text = "[ffff01]" + num + "[-]/100";
        }

        if (btnNext != null) {
            // Pages hold 10 rows. With num 25, page 2 gives 20 < 25 so next stays enabled; page 3
            // gives 30 < 25, which is false, so next is disabled.
            btnNext.isEnabled = m_nPage * 10 < num;
        }

        JsonData result = data["results"];
        for (int i = 0; i < result.Count; i++) {
            addItem(result[i]);
        }

        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) {
            // Setting repositionNow makes the UIGrid lay out the newly added rows.
            uiGrid.repositionNow = true;
        }
    }

    void addItem(JsonData data) {
        // The template row is cloned under the grid. The clone is activated at the end, so an
        // inactive template still produces visible rows.
        GameObject target = NGUITools.AddChild(grid, itemPrefabs);
        UILabel uiNick = Extends.findComponent<UILabel>(target.transform, "name");
        UILabel uiGold = Extends.findComponent<UILabel>(target.transform, "gold");
        UILabel uiTime = Extends.findComponent<UILabel>(target.transform, "state");

        if (uiNick != null) {
            uiNick.text = ConvertUtil.ToString(data["name"]);
        }
        if (uiGold != null) {
            uiGold.text = "金币：" + ConvertUtil.ToString(data["gold"]);
        }
        int state = ConvertUtil.ToInt32(data["state"]);
        // 0 不在线 1在线
        if (uiTime != null) {
             // A state of 1 shows the online text, and any other value shows the raw "lasttime"
             // string.
             uiTime.text = state == 1 ? "在线" : ConvertUtil.ToString(data["lasttime"]);
        }

        target.SetActive(true);
    }

    public override void netError() {
        
    }
}
