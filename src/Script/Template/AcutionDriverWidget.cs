/*
 * Shows a paged list of car auctions and sends the player's auction actions to the socket server.
 * Enabling the widget subscribes to the auction event, finds its child controls once, clears the
 * grid and requests the current page with command 7000. Replies for commands 7000, 7003 and 7005
 * are queued by dataCallback and handled one per frame in Update. Each reply clears the loading
 * indicator and is routed to a callback. The list callback rebuilds the grid from the results. The
 * 7003 callback splits by state into redeem, bid and buy results and broadcasts item updates. A
 * successful 7005 reply reloads the page. m_nCurrPage and m_nTotalPage are shared by paging,
 * reload and button state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
    public class AcutionDriverWidget : AbstractNetCallback
    {
        private GameObject grid;
        private GameObject itemPrefabs;
        private UIScrollBar scrollbar;
        private GameObject btnPrevPage;
        private GameObject btnNextPage;
        private GameObject btnReflush;
        private GameObject btnAcution;

        private GameObject noAcutionTips;

        public GameObject loadingWidget = null;

        public BuyAcutionDriverWidget buyActionDriverWidget = null;
        public MyAcutionDriverWidget myAcutionDriverWidget = null;

        /// <summary>
        /// The current page starts at 1 and is kept across disable and enable, so reopening the
        /// widget reloads the page the player left.
        /// </summary>
        private int m_nCurrPage = 1;
        private int m_nTotalPage = 1;

        //异步消息
        private List<Message> messageList = new List<Message>();

        /// <summary>
        /// Number of items still listed on the current page. flushAcutionList counts it down and
        /// reloads the page when it reaches zero.
        /// </summary>
        private int nFlushPage;
        /// <summary>
        /// Set once the child lookups are done, so initControl and its button listeners run only on
        /// the first enable.
        /// </summary>
        private bool bInitControl = false;
        private bool bInitDelegate = false;

        /// <summary>
        /// 添加事件监听
        /// </summary>
        void addButtonListener()
        {
            // Each button is wired only if it was found by name. Assigning onClick replaces any
            // earlier handler instead of adding another one.
            if (btnPrevPage != null)
            {
                UIEventListener.Get(btnPrevPage).onClick = prevpage;
            }
            if (btnNextPage != null)
            {
                UIEventListener.Get(btnNextPage).onClick = nextPage;
            }
            if (btnReflush != null)
            {
                UIEventListener.Get(btnReflush).onClick = reflushAcutionDriverList;
            }
            if (btnAcution != null)
            {
                UIEventListener.Get(btnAcution).onClick = showAcutionMyDriverWidget;
            }
        }
        #region 添加或移除消息
        private void addDelegate()
        {
            // The flag keeps a second enable from subscribing the same handlers twice, which would
            // queue each reply twice.
            if (!bInitDelegate)
            {
                initNetWork();

                //连接回调
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                sclient.CallBack_Driver_Auction_Event += dataCallback;

                bInitDelegate = true;
            }
        }
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                //连接回调
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Driver_Auction_Event -= dataCallback;
                bInitDelegate = false;
            }
        }
        #endregion
        private void OnEnable()
        {
            addDelegate();
            // Controls must be found before clearList and the request below use grid and the
            // buttons.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            clearList();
            getAcutionDriverList();
        }
        /// <summary>
        /// 初始化组件
        /// </summary>
        private void initControl()
        {
            // Paths are relative to this widget's transform. A missing child leaves the field
            // null, which the null checks in clearList, addButtonListener and updateControlState
            // allow for.
            grid = transform.findGameObject("Scroll View/Grid");
            itemPrefabs = transform.findGameObject("Scroll View/acution_item");
            scrollbar = transform.findComponent<UIScrollBar>("scrollbar");
            btnPrevPage = transform.findGameObject("prev_page");
            btnNextPage = transform.findGameObject("next_page");
            btnReflush = transform.findGameObject("reflush");
            btnAcution = transform.findGameObject("acution");
            noAcutionTips = transform.findGameObject("no_acution_tips");
            addButtonListener();
        }
        private void clearList()
        {
           if(grid != null)
            {
                int nCount = grid.transform.childCount;
                // The child count is read once before the loop. Destroy only removes the objects
                // at the end of the frame, so GetChild(i) still reaches every child.
                // DetachChildren then empties the grid at once, so a reposition does not see the
                // dying items.
                for (int i = 0; i < nCount; ++i)
                {
                    Transform item = grid.transform.GetChild(i);
                    GameObject.Destroy(item.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }
        private void OnDisable()
        {
            removeDelegate();
            clearList();
            // Hides the loading indicator so it is not left showing for a request whose reply will
            // no longer be received.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        /// <summary>
        /// 接收消息回调
        /// </summary>
        /// <param name="msg"></param>
        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                // Only these three commands are queued. Everything else on the auction event is
                // ignored.
                case 7000:
                case 7003:
                case 7005:
                    messageList.Add(msg);
                    break;
            }
        }
        void Update()
        {
            // One reply per frame, oldest first. Remove takes the first matching entry, which is
            // the one just handled.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        private void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                case 7000:
                    {
                        YZDebug.Log("get driver shop list call back");
                        getAuctionDriverListCallback(msg.getJData());
                        // The loading widget is hidden after each handled reply, even when the
                        // callback returned early on missing data.
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
                case 7003:
                    {
                        YZDebug.Log("acution driver call back");
                        auctionDriverCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
                case 7005:
                    {
                        YZDebug.Log("acution my driver call back");
                        acutionMyDriverCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// 获取座驾拍卖列表
        /// </summary>
        private void getAcutionDriverList()
        {
            // Clamps the page before sending. For example, with a current page of 5 and a total of
            // 3, page 3 is requested; a total of 0 is raised to 1 first.
            if(m_nCurrPage < 1)
            {
                m_nCurrPage = 1;
            }
            if(m_nTotalPage < 1)
            {
                m_nTotalPage = 1;
            }
            if(m_nCurrPage > m_nTotalPage)
            {
                m_nCurrPage = m_nTotalPage;
            }
            // The reply arrives as command 7000 and is handled by getAuctionDriverListCallback.
            Hashtable data = new Hashtable();
            data.Add("pi", m_nCurrPage);
            sclient.send(7000, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        private void getAuctionDriverListCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }
            int nCode = ConvertUtil.ToInt32(data["code"]);
            // Any code other than 1 keeps the old grid contents and page count and shows a network
            // error tip.
            if (nCode != 1)
            {
                TipsWidget.showTip("加载数据时发生错误,请检查网络后重试!");
                return;
            }
            if (data["tp"] != null)
            {
               // A missing tp keeps the previous total. A value below 1 is raised to 1, so paging
               // always has at least one page.
               m_nTotalPage = ConvertUtil.ToInt32(data["tp"]);
                if(m_nTotalPage < 1)
                {
                    m_nTotalPage = 1;
                }
            }
            if (data["results"] != null)
            {
                LitJson.JsonData results = data["results"];
                int count = results.Count;
                bool bHas = count > 0;
                // Only a non-empty result replaces the grid contents. An empty result hides the
                // grid and shows the no-auction tip, but does not clear the old children.
                if(bHas)
                {
                    noAcutionTips.SetActive(!bHas);
                    grid.SetActive(bHas);
                    clearList();
                    for (int i = 0; i < count; ++i)
                    {
                        LitJson.JsonData itemData = results[i];
                        AcutionInfo acutionInfo = null;
                        // parseAcutionInfo yields null for an empty entry, and that null is passed
                        // to the item unchanged.
                        parseAcutionInfo(itemData, out acutionInfo);
                        GameObject itemInstance = NGUITools.AddChild(grid, itemPrefabs);
                        // Each item gets this widget's gameObject so it has a reference back to
                        // this list.
                        itemInstance.GetComponent<AcutionItem>().setItemInfo(acutionInfo, gameObject);

                        //防止Grid中的背景图resize
                        UIWidget widget = itemInstance.GetComponent<UIWidget>();
                        Transform parent = grid.transform.parent;
                        // SetAnchor ties all four edges to the scroll view. Clearing the top and
                        // bottom targets leaves only the horizontal anchors, so height is not
                        // stretched.
                        widget.SetAnchor(parent);
                        widget.bottomAnchor.target = null;
                        widget.topAnchor.target = null;
                    }
                    // Records how many items the page holds before the first layout pass.
                    nFlushPage = count;
                    flushAcutionList(0);
                }
                else
                {
                    grid.SetActive(bHas);
                    noAcutionTips.SetActive(!bHas);
                }
                // Runs for empty and non-empty pages alike, so the buttons reflect the new
                // m_nTotalPage.
                updateControlState();
            }
        }
        /// <summary>
        /// A zero delta always re-lays out the grid. A negative delta first drops one from the
        /// remaining count. For example, from 3 the count goes to 2 and 1, re-laying out each time;
        /// at 0 the page is reloaded. If that was the last page it steps back one first. With one
        /// page in total, the page becomes 0 and getAcutionDriverList clamps it back to 1. A
        /// positive delta with nothing remaining does nothing.
        /// </summary>
        private void flushAcutionList(int nDetal)
        {
            if(nDetal < 0)
            {
                nFlushPage--;
            }
            if(nDetal == 0 || nFlushPage > 0)
            {
                // Reposition lays out the items now, and repositionNow also queues a layout for
                // the next update, once the new children are fully set up.
                grid.GetComponent<UIGrid>().Reposition();//重新排布
                grid.GetComponent<UIGrid>().repositionNow = true;
                NGUITools.SetDirty(grid);
                grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();//更新ScrollView
                // Resets the scroll position so a new page starts at its beginning.
                scrollbar.value = 0;//设定ScrollView的显示初始位置
            }
            else if(nFlushPage == 0)
            {
                if(m_nCurrPage == m_nTotalPage)
                {
                    m_nCurrPage--;
                }
                getAcutionDriverList();
            }
        }
        private void parseAcutionInfo(LitJson.JsonData data, out AcutionInfo info)
        {
            // Starts from a new AcutionInfo. Any key missing from the entry keeps that field's
            // default value.
            info = new AcutionInfo();
            if (data == null || data.Count == 0)
            {
                // Null or empty entries give null instead of a blank record.
                info = null;
                return;
            }
            if (data["id"] != null)
            {
                info.m_nAcutionID = ConvertUtil.ToInt32(data["id"]);
            }
            if (data["uid"] != null)
            {
                info.m_nSellerId = ConvertUtil.ToInt32(data["uid"]);
            }
            if (data["did"] != null)
            {
                info.m_nDriverID = ConvertUtil.ToInt32(data["did"]);
            }
            if (data["drivid"] != null)
            {
                info.m_nDriverSortID = ConvertUtil.ToInt32(data["drivid"]);
            }
            if (data["fixprice"] != null)
            {
                info.m_nFixPrice = ConvertUtil.ToInt64(data["fixprice"]);
            }
            if (data["sellprice"] != null)
            {
                info.m_nCurrPrice = ConvertUtil.ToInt64(data["sellprice"]);
            }
            // The countdown parts are zeroed explicitly, so a missing day, hour, min or sec key
            // reads as 0.
            info.m_nDays = 0;
            if (data["day"] != null)
            {
                info.m_nDays = ConvertUtil.ToInt64(data["day"]);
            }
            info.m_nHours = 0;
            if (data["hour"] != null)
            {
                info.m_nHours = ConvertUtil.ToInt64(data["hour"]);
            }
            info.m_nMinutes = 0;
            if (data["min"] != null)
            {
                info.m_nMinutes = ConvertUtil.ToInt64(data["min"]);
            }
            info.m_nSeconds = 0;
            if (data["sec"] != null)
            {
                info.m_nSeconds = ConvertUtil.ToInt64(data["sec"]);
            }
            if (data["uname"] != null)
            {
                info.m_strSellerName = data.getData<string>("uname");
            }
            if (data["unamecolor"] != null)
            {
                info.m_strSellerNameColor = data.getData<string>("unamecolor");
            }
            // Family data is a nested object. Each of its fields is read only when present.
            if (data["family"] != null)
            {
                LitJson.JsonData family = data["family"];
                if (family["id"] != null)
                {
                    info.m_nSellerFamilyID = family.getData<long>("id");
                }
                if (family["fname"] != null)
                {
                    info.m_strSellerFamilyName = family.getData<string>("fname");
                }
                if (family["flevel"] != null)
                {
                    info.m_nSellerFamilyLevel = family.getData<int>("flevel");
                }
            }
        }
        /// <summary>
        /// Example: with page 1 of 3, previous is disabled and next is enabled. On page 3 of 3,
        /// next is disabled.
        /// </summary>
        private void updateControlState()
        {
            if (btnPrevPage != null)
            {
                UIButton pUIButton = btnPrevPage.GetComponent<UIButton>();
                pUIButton.isEnabled = (m_nCurrPage > 1);
            }
            if (btnNextPage != null)
            {
                UIButton pUIButton = btnNextPage.GetComponent<UIButton>();
                pUIButton.isEnabled = (m_nCurrPage < m_nTotalPage);
            }
        }
        private void nextPage(GameObject go)
        {
            // At the last page the index does not move, but the page is still requested again, so
            // the button acts as a refresh.
            if(m_nCurrPage < m_nTotalPage)
            {
                ++m_nCurrPage;
            }
            getAcutionDriverList();
        }

        private void prevpage(GameObject go)
        {
            if(m_nCurrPage >= 2)
            {
                --m_nCurrPage;
            }
            getAcutionDriverList();
        }
        private void reflushAcutionDriverList(GameObject go)
        {
            getAcutionDriverList();
        }
        private void auctionDriverCallback(LitJson.JsonData data)
        {
            // All three fields are required. A reply missing one is dropped without a tip, though
            // the loading widget still hides.
            if (data == null || data["code"] == null || data["state"] == null)
            {
                return;
            }
            int nState = ConvertUtil.ToInt32(data["state"]);
            int nCode = ConvertUtil.ToInt32(data["code"]);
            // The state echoes the operation that was sent: 0 is the redeem request built in
            // showPutOffAcutionDriverWidget. Other values are ignored.
            switch(nState)
            {
                case 0:
                    putoffCallback(data, nCode);
                    break;
                case 1:
                    acutionCallback(data, nCode);
                    break;
                case 2:
                    buyCallback(data, nCode);
                    break;
            }
        }
        private void putoffCallback(LitJson.JsonData data, int nCode)
        {
            switch (nCode)
            {
                //Result.CODE_SEVER_ERROR
                case 0:
                    {
                        TipsWidget.showTip("赎回操作失败，请稍候重试!");
                    }
                    break;
                //Result.CODE_EXCUTE_SUCCESS
                case 1:
                    {
                        // did is read without a null check, unlike most fields in this class.
                        long nDriverID = ConvertUtil.ToInt64(data["did"]);
                        string msg = string.Format("你的座驾己被赎回，可在\"背包\"中查看");
                        if (data["user"] != null)
                        {
                            UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                        }
                        // BroadcastMessage reaches this object and every child item.
                        // DontRequireReceiver lets objects without deleteAcutionItem be skipped
                        // without errors.
                        BroadcastMessage("deleteAcutionItem", nDriverID, SendMessageOptions.DontRequireReceiver);
                        TipsWidget.showTip(msg);
                    }
                    break;

                //Result.CODE_PARAMETER
                case -2:
                    {
                       TipsWidget.showTip("参数错误,请重试!");
                    }
                    break;
                    //Result.CODE_NOT_SUFFICIENT_FUNDS
                case -99:
                    {
                        string msg = string.Format("金币不足，赎回座驾失败，是否立即充值？");
                        // Recharge opens only if the player confirms the prompt.
                        ConfirmWidget.query(msg, (bool bOK) =>
                        {
                            if (bOK)
                            {
                                ShowRechargeWidget.showWidgetST();
                            }
                        });
                    }
                    break;
                //DRIVER_OUT_OF_DATE
                case -203:
                    {
                        TipsWidget.showTip("该座驾己经下架,赎回操作失败!");
                    }
                    break;
                    //DRIVER_SHOP_NOT_EXIST
                case -500:
                    {
                        TipsWidget.showTip("该座架不存在,赎回操作失败!");
                    }
                    break;
                //DRIVER_AUTION_OUT_OF_DATE
                case -502:
                    {
                        TipsWidget.showTip("该座驾己经被拍卖出去,无法赎回!");
                    }
                    break;
                default:
                    break;

            }
        }
        private void acutionCallback(LitJson.JsonData data, int nCode)
        {
            switch (nCode)
            {
                //Result.CODE_SEVER_ERROR
                case 0:
                    {
                        TipsWidget.showTip("竟拍操作失败，请稍候重试!");
                    }
                    break;
                //Result.CODE_EXCUTE_SUCCESS
                case 1:
                    {
                        long nDriverID = ConvertUtil.ToInt64(data["did"]);
                        long nPrice = ConvertUtil.ToInt64(data["price"]);
                        string msg = string.Format("竟拍成功,当前的竟拍价是{0}", nPrice);
                        if (data["user"] != null)
                        {
                            UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                        }
                        // The driver id and the server's accepted price are bundled into one
                        // Hashtable, because BroadcastMessage passes a single argument.
                        Hashtable result = new Hashtable();
                        result.Add("did",nDriverID);
                        result.Add("price", nPrice);
                        BroadcastMessage("acutionFinished",result, SendMessageOptions.DontRequireReceiver);
                        TipsWidget.showTip(msg);
                    }
                    break;
                //Result.CODE_PARAMETER
                case -2:
                    {
                        TipsWidget.showTip("参数错误,请重试!");
                    }
                    break;
                    //Result.CODE_NOT_SUFFICIENT_FUNDS
                case -99:
                    {
                        string msg = string.Format("金币不足，竟拍座驾失败，是否立即充值？");
                        ConfirmWidget.query(msg, (bool bOK) =>
                        {
                            if (bOK)
                            {
                                ShowRechargeWidget.showWidgetST();
                            }
                        });
                    }
                    break;
                //DRIVER_AUTION_OUT_OF_DATE
                //DRIVER_SHOP_NOT_EXIST
                //DRIVER_OUT_OF_DATE
                case -502:
                case -500:
                case -203:
                    {
                        TipsWidget.showTip("该座驾己经被拍卖出去,竟拍操作失败!");
                    }
                    break;
                    //Result.CODE_DROP_IN_ERROR
                case -503:
                    {
                        // When the server reports the current did and price with the rejection,
                        // they are broadcast the same way as a successful bid. Otherwise only the
                        // tip is shown.
                        if(data["did"] != null && data["price"] != null)
                        {
                            long nDriverID = ConvertUtil.ToInt64(data["did"]);
                            long nPrice = ConvertUtil.ToInt64(data["price"]);
                            Hashtable result = new Hashtable();
                            result.Add("did", nDriverID);
                            result.Add("price", nPrice);
                            BroadcastMessage("acutionFinished", result, SendMessageOptions.DontRequireReceiver);
                        }
                        TipsWidget.showTip("竟拍的价格小于当前的最高出价,竟拍失败!");
                    }
                    break;
                case -504:
                    {
                        TipsWidget.showTip("竟拍的加价幅度不能小于1万!");
                    }
                    break;
                case -506:
                    {
                        TipsWidget.showTip("你己是目前竟拍此座驾的最高出价者,在其他人加价竟拍前，您无法再次加价竟拍!");
                    }
                    break;
                default:
                    break;

            }
        }
        private void buyCallback(LitJson.JsonData data, int nCode)
        {
            switch(nCode)
            {
                //Result.CODE_SEVER_ERROR
                case 0:
                    {
                        TipsWidget.showTip("购买操作失败，请稍候重试!");
                    }
                    break;
                //Result.CODE_EXCUTE_SUCCESS
                case 1:
                    {
                        long nDriverID = ConvertUtil.ToInt64(data["did"]);
                        long nPrice = ConvertUtil.ToInt64(data["price"]);
                        string msg = string.Format("购买成功,可在\"背包\"中查看");
                        if (data["user"] != null)
                        {
                            UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                        }
                        // Sends the same deleteAcutionItem broadcast as a successful redeem.
                        BroadcastMessage("deleteAcutionItem", nDriverID, SendMessageOptions.DontRequireReceiver);
                        TipsWidget.showTip(msg);
                    }
                    break;
                //Result.CODE_PARAMETER
                case -2:
                    {
                        TipsWidget.showTip("参数错误,请重试!");
                    }
                    break;
                    //Result.CODE_NOT_SUFFICIENT_FUNDS
                case -99:
                    {
                        string msg = string.Format("金币不足，购买座驾失败，是否立即充值？");
                        ConfirmWidget.query(msg, (bool bOK) =>
                        {
                            if (bOK)
                            {
                                ShowRechargeWidget.showWidgetST();
                            }
                        });
                    }
                    break;
                //DRIVER_AUTION_OUT_OF_DATE
                //DRIVER_SHOP_NOT_EXIST
                //DRIVER_OUT_OF_DATE
                case -502:
                case -500:
                case -203:
                    {
                        TipsWidget.showTip("该座驾己经被拍卖出去,购买操作失败!");
                    }
                    break;
                default:
                    break;

            }
        }
        /// <summary>
        /// The reply comes back as command 7003 and is split by its state in auctionDriverCallback.
        /// </summary>
        private void executeAuctionDriver(Hashtable data)
        {
            sclient.send(7003, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        private void showBuyAcutionDriverWidget(AcutionInfo info)
        {
            if(buyActionDriverWidget != null)
            {
                buyActionDriverWidget.showBuyAcutionDriverWidget(info, gameObject);
            }
        }
        private void showPutOffAcutionDriverWidget(AcutionInfo info)
        {
            // The request is built only inside the confirm callback, so nothing is sent if the
            // player declines.
            string msg = string.Format("您确定要赎回此拍卖中的座驾？");
            ConfirmWidget.query(msg, (bool bOK) =>
            {
                if(bOK)
                {
                    //putoff driver
                    Hashtable data = new Hashtable();
                    data.Add("state", 0);//赎回操作
                    data.Add("uid", UserInfo.getInstance().getUserId());
                    data.Add("did", info.m_nDriverID);
                    // The redeem request always carries price 0, along with the auction id from
                    // the listed entry.
                    data.Add("price", 0);//赎回操作价格为0
                    data.Add("auctionId", info.m_nAcutionID);
                    executeAuctionDriver(data);
                }
            });
        }
        public void showAcutionMyDriverWidget(GameObject go)
        {
            // Only activates the other widget. This list stays enabled and keeps its own
            // subscriptions.
            if(myAcutionDriverWidget != null)
            {
                myAcutionDriverWidget.gameObject.SetActive(true);
            }
        }
        private void acutionMyDriver(Hashtable data)
        {
            // The reply comes back as command 7005 and is handled by acutionMyDriverCallback.
            sclient.send(7005, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        private void acutionMyDriverCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }
            int nCode = ConvertUtil.ToInt32(data["code"]);
            switch(nCode)
            {
                //Result.CODE_SEVER_ERROR
                case 0:
                    TipsWidget.showTip("拍卖操作失败，请稍候重试!");
                    break;
                //Result.CODE_EXCUTE_SUCCESS
                case 1:
                    if (data["user"] != null)
                    {
                        UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                    }
                    // On success, the current page is reloaded instead of editing the grid in
                    // place.
                    getAcutionDriverList();
                    break;
                //Result.CODE_PARAMETER
                case -2:
                    TipsWidget.showTip("参数错误，拍卖操作失败!");
                    break;
                // Both codes share one tip. Codes not listed here are ignored without a tip.
                case -502:
                case -500:
                    TipsWidget.showTip("座驾不存在，拍卖操作失败!");
                    break;
                default:
                    break;



            }
        }
        #region implements of AbstractNetCallback
        /// <summary>
        /// Left empty: network errors cause no UI change here, so the loading indicator stays up
        /// until a handled reply or disable hides it.
        /// </summary>
        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }
        public void disconnectCallback(bool success, Erro_Socket error, string exeption)
        {

        }
        #endregion
    }
}
