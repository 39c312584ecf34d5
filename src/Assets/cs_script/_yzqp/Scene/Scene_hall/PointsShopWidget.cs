/*
 * Runs the points shop: on each enable it rebuilds a scrolling list from the local shop_points
 * table, and it sends exchange requests under command id 3009. Replies to 3009 reach dataCallback,
 * which only queues them. Update then passes one queued message per frame to handleUIMessage,
 * which reports the result with a tip and hides the loading overlay. The network delegates are
 * added in OnEnable and removed in OnDisable, and bInitDelegate keeps either from happening twice.
 * The scene lookups in initControl run once per instance and must happen before clearList and
 * initPointsList, since both need grid.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using YZSocket;
using Mono.Data.Sqlite;
using LitJson;
using YZSocket.YZBuffer;
using Extensions;

namespace SYNEVAN
{
    public class PointsShopWidget : YZSocket.AbstractNetCallback
    {
        /// <summary>
        /// Shown while an exchange request is outstanding and hidden when the reply is handled or
        /// the widget is disabled. It may be null, and every use checks for that.
        /// </summary>
        public GameObject loadingWidget;

        private bool bInitControl = false;
        private bool bInitDelegate = false;

        private GameObject grid;
        private GameObject itemPrefabs;
        private UIScrollBar scrollbar;

        private string[] strItemName = new string[]
        {
            "props1","props2","props3","props4","props5","props6","driver_23","driver_24"
        };

        /// <summary>
        /// Display names looked up by item id minus one in showConfirmExchangeWidget, so id 1 shows
        /// the first name. The eight entries cover ids 1 to 8.
        /// </summary>
        private string[] strItemNameCN = new string[]
        {
            "踢人卡","换牌卡","喇叭","5倍卡","10倍卡","禁比卡","宝马X5","奥迪R8"
        };

        public PointsShopWidget()
        {
        }

        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        /// <summary>
        /// Filled by dataCallback and drained by Update. This moves each reply out of the network
        /// callback and into the frame loop before any UI is touched.
        /// </summary>
        List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        public void dataCallback(YZSocket.Message msg)
        {
            // Only cid 3009, the exchange reply, is queued. Any other message is dropped here.
            switch (msg.cid)
            {
                case 3009:
                    YZDebug.Log("get exchange points call back");
                    messageList.Add(msg);
                    break;
                default: break;
            }
        }

        //处理兑换物品请求返回结果
        private void exchangePointsCallback(JsonData data)
        {
            // Returns without a tip if the body or its code is missing. handleUIMessage still
            // hides the overlay afterwards.
            if(data == null || data["code"] == null) { return; }
            int code = ConvertUtil.ToInt32(data["code"]);
            // On code 1 the shared UserInfo is refreshed from data["user"] when present, so
            // balances change before the success tip. Code -97 shows the not-enough-points tip,
            // -206 the already-own-this-mount tip, and any other code the generic tip 0.
            if (code == 1)
            {
                if (data["user"] != null) { this.parseUserInfo(data["user"]); }
                TipsWidget.showTip("购买成功 已到您的\"背包\"中。");
            }
            else if (code == -97)
            {
                TipsWidget.showTip("对不起，您的积分不足!");
            }
            else if (code == -206)
            {
                TipsWidget.showTip("您已经有此坐驾了，不需要重复购买！");
            }
            else
            {
                TipsWidget.showTip(0);
            }
        }

        //处理用户信息
        private void parseUserInfo(JsonData userData)
        {
            if (userData == null) { return; }
            UserInfo userInfo = UserInfo.getInstance();
            userInfo.updateUserInfoByJson(userData);
        }

        private void addDelegate()
        {
            if (bInitDelegate == false)
            {
                // initNetWork is called before sclient is used on the following lines.
                initNetWork();
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Exchange_Points_Event += new Constant.CallBack_Exchange_points_Delegate(dataCallback);

                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate == true)
            {
                // Removal with a new delegate instance works because C# matches delegates by
                // target and method, so these lines undo exactly what addDelegate added.
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Exchange_Points_Event -= new Constant.CallBack_Exchange_points_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        private void OnEnable()
        {
            addDelegate();
            // Controls are looked up only once per instance. Clearing and reloading run on every
            // enable, so the list always reflects the current table.
            if (bInitControl == false) { initControl(); bInitControl = true; }
            clearList();
            initPointsList();
        }

        private void initControl()
        {
            // Paths are relative to this widget. itemPrefabs is a child template that is cloned
            // and activated for each row.
            grid = SYNEVAN.Extends.findGameObject(transform, "Scroll View/Grid");
            itemPrefabs = SYNEVAN.Extends.findGameObject(transform, "Scroll View/points_item");
            scrollbar = SYNEVAN.Extends.findComponent<UIScrollBar>(transform, "scrollbar");
        }

        private void OnDisable()
        {
            // Unsubscribing stops replies from being queued while hidden. Hiding the overlay keeps
            // it from staying up if the widget is closed mid-request.
            removeDelegate();
            clearList();

            if (loadingWidget != null) { loadingWidget.SetActive(false); }
        }

        // Use this for initialization
        void Start()
        {
        }

        private void clearList()
        {
            if (grid != null)
            {
                // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
                // valid through the loop. DetachChildren then empties the grid at once, so rows
                // added in the same frame are not mixed with the ones being destroyed.
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform trans = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(trans.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Only one message is handled per frame: with two queued replies, the second is
            // handled on the next frame.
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
                case 3009:
                    exchangePointsCallback(msg.getJData());
                    // The overlay is hidden after every reply, whatever its code.
                    if (loadingWidget != null) { loadingWidget.SetActive(false); }
                    break;
                default: break;
            }
        }

        //请求积分产品列表
        private void initPointsList()
        {
            // Rows come back in id order, with columns 0 to 3 read as id, price, resid and type.
            string sql = string.Format(@"select id,price,resid,[type] from shop_points order by id");
            YZAccessDB.QueryTask(sql, delegate(SqliteDataReader sdr)
            {
                // Each row becomes a ScoreItem and a cloned grid row. setPointsInfo receives the
                // item and this widget's GameObject.
                while (sdr != null && sdr.Read())
                {
                    ScoreItem item = new ScoreItem();
                    item.id = sdr.GetInt32(0);
                    item.price = sdr.GetInt64(1);
                    item.resId = sdr.GetInt32(2);
                    item.resType = sdr.GetInt32(3);
                    if (item != null)
                    {
                        GameObject go = NGUITools.AddChild(grid, itemPrefabs);
                        go.SetActive(true);
                        go.GetComponent<PointsShopItem>().setPointsInfo(item, this.gameObject);
                    }
                }
                // Called inside the query callback, after the loop, so layout runs once with all
                // rows present.
                flushPointsList();
            });
        }

        //刷新
        private void flushPointsList()
        {
            // Reposition lays out the grid now, and repositionNow asks for another layout on the
            // grid's next update. The scroll bars are then recomputed and the scrollbar reset to
            // 0, its start.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0f;
        }

        //弹出确认兑换窗口
        private void showConfirmExchangeWidget(ScoreItem item)
        {
            // The prompt shows the name and price wrapped in NGUI colour markup, so both appear
            // white. For example, id 4 at price 500 shows the fourth name and 500. Only a
            // confirmed prompt sends a request, with marketid set to the item id.
            ConfirmWidget.query(string.Format("商品名称：[ffffff]{0}[-]\n需要积分：[ffffff]{1}[-]", strItemNameCN[item.id - 1], item.price), delegate(bool bOK)
            {
                if (bOK == true)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("marketid", item.id);
                    executeExchange(ht);
                }
            });
        }

        //发送兑换东西请求
        private void executeExchange(Hashtable data)
        {
            // The overlay stays up until a 3009 reply is handled or the widget is disabled.
            sclient.send(3009, data);

            if (loadingWidget != null) { loadingWidget.SetActive(true); }
        }
    }
}
