/*
 * Runs the props shop: on each enable it fills a scrolling grid from the local shop_props table,
 * and for a purchase it sends SC_BUY_PROPS with a market id and count. Replies for SC_BUY_PROPS
 * reach dataCallback, which only queues them. Update hands one per frame to handleUIMessage, which
 * applies the result through purchasePropsCallback and hides the loading overlay. A successful
 * reply raises the local prop count in AssetsInfo and, when user data is included, updates
 * UserInfo and closes the confirm window. Network delegates are tied to OnEnable and OnDisable,
 * guarded by bInitDelegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Extensions;
using Mono.Data.Sqlite;
using LitJson;
using YZSocket.YZBuffer;
using YZSocket;

namespace SYNEVAN
{
    public class PropsShopWidget : AbstractNetCallback
    {
        /// <summary>
        /// These three are public, but initControl overwrites them with children found under this
        /// transform.
        /// </summary>
        public GameObject grid;
        public GameObject propsPrefabs;
        public UIScrollBar scrollbar;

        /// <summary>
        /// Opened by confirmPurchaseProps, and hidden by purchasePropsCallback after a successful
        /// purchase that carries user data.
        /// </summary>
        public ConfirmBuyPorpsWidget confirmBuyPropsWidget;
        public GameObject loadingWidget;

        private bool bInitDelegate = false;
        private bool bInitControl = false;

        List<Message> messageList = new List<Message>();
        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                // Only SC_BUY_PROPS replies are queued. With no default case, any other cid is
                // ignored.
                case (int)REQ_COMMANDS.SC_BUY_PROPS:
                    messageList.Add(msg);
                    break;
            }
        }

        private void addDelegate()
        {
            if (bInitDelegate == false)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                // initNetWork runs here after the Constant subscriptions, but still before sclient
                // is used on the next line.
                initNetWork();
                sclient.CallBack_Purchase_Props_Event += dataCallback;

                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate == true)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Purchase_Props_Event -= dataCallback;

                bInitDelegate = false;
            }
        }

        private void OnEnable()
        {
            addDelegate();
            // bInitControl is never set to true in this class, so initControl runs on every enable
            // and the lookups are repeated each time.
            if (bInitControl == false)
            {
                initControl();
            }
            clearList();
            initPropsList();
        }

        private void initControl()
        {
            grid = SYNEVAN.Extends.findGameObject(transform, "Scroll View/Grid");
            propsPrefabs = SYNEVAN.Extends.findGameObject(transform, "Scroll View/probs_item");
            scrollbar = SYNEVAN.Extends.findComponent<UIScrollBar>(transform, "scrollbar");
        }

        private void OnDisable()
        {
            removeDelegate();
            clearList();

            if (loadingWidget != null) { loadingWidget.SetActive(false); }
        }

        private void clearList()
        {
            if (grid != null)
            {
                // Destroy only takes effect at the end of the frame, so indexing by i stays valid
                // through the loop. DetachChildren then empties the grid right away, ready for the
                // rows that initPropsList adds.
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform trans = grid.transform.GetChild(i);
                    Object.Destroy(trans.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }


        // Update is called once per frame
        void Update()
        {
            // One queued reply is handled per frame, oldest first.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        private void handleUIMessage(Message msg)
        {
            if (msg.cid == (int)REQ_COMMANDS.SC_BUY_PROPS)
            {
                YZDebug.Log("purchase props call back");
                purchasePropsCallback(msg.getJData());
                // The overlay is hidden after every purchase reply, whatever its code.
                if (loadingWidget != null) { loadingWidget.SetActive(false); }
            }
        }

        //请求商城物品列表
        private void initPropsList()
        {
            // Clearing here too means a call to initPropsList on its own still starts from an
            // empty grid.
            clearList();
            // Columns are read as id, price and resid, in id order.
            string sql = string.Format(@"select id,price,resid from shop_props order by id");
            YZAccessDB.QueryTask(sql, delegate(SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    int nID = sdr.GetInt32(0);
                    long nPrice = sdr.GetInt64(1);
                    int nResID = sdr.GetInt32(2);

                    GameObject go = NGUITools.AddChild(grid, propsPrefabs);
                    go.SetActive(true);

                    if (go != null)
                    {
                        // The row gets its resid, price, shop id and this widget's GameObject.
                        go.GetComponent<PropsShopItem>().setPropsInfo(nResID, nPrice, nID, this.gameObject);

                        UIWidget uiWidget = go.GetComponent<UIWidget>();
                        Transform transParent = grid.transform.parent;
                        // SetAnchor ties all four sides to the scroll view. Clearing the top and
                        // bottom targets leaves only horizontal anchoring, so row width follows
                        // the scroll view while UIGrid sets the vertical position.
                        uiWidget.SetAnchor(transParent);
                        uiWidget.bottomAnchor.target = null;
                        uiWidget.topAnchor.target = null;
                    }
                }
                // Runs after the loop inside the callback, so the layout includes every row.
                flushPropsList();
            });
        }

        //刷新
        private void flushPropsList()
        {
            // Lays the grid out now and again on its next update, recomputes the scroll bars, and
            // resets the scrollbar to its start.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0f;
        }

        private void confirmPurchaseProps(PropsShopItem item)
        {
            if (confirmBuyPropsWidget != null)
            {
                // Passes this widget's GameObject along with the chosen item.
                confirmBuyPropsWidget.showConfirmWidget(item, this.gameObject);
            }
        }

        //购买道具
        private void executePurchaseProbs(ConfirmBuyPorpsWidget item)
        {
            // A count of zero or less sends nothing and leaves the overlay hidden.
            if (item.getNum() <= 0) { return; }

            Hashtable ht = new Hashtable();
            // The request carries the confirm widget's resid as marketid and its chosen number as
            // count.
            ht.Add("marketid", item.getResID());
            ht.Add("count", item.getNum());
            sclient.send((int)REQ_COMMANDS.SC_BUY_PROPS, ht);

            if (loadingWidget != null) { loadingWidget.SetActive(true); }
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

        //处理兑换物品请求返回结果
        private void purchasePropsCallback(JsonData data)
        {
            // A reply without a body or code changes nothing.
            if (data == null || data["code"] == null) { return; }
            int code = ConvertUtil.ToInt32( data["code"]);

            if (code == 1)
            {
                // The reply's propid is a shop_props id. The query's callback sets the captured
                // nPropID to that row's resid, and it stays 0 if no row matches.
                int propid = 0;
                if (data["propid"] != null) { propid = ConvertUtil.ToInt32(data["propid"]); }
                int nPropID = 0;
                string sql = string.Format("select resid from shop_props where id={0}", propid);
                YZAccessDB.QueryTask(sql, delegate(SqliteDataReader sdr)
                {
                    if (sdr != null && sdr.Read())
                    {
                        nPropID = sdr.GetInt32(0);
                    }
                });

                int nPropNum = 0;
                if (data["count"] != null)
                {
                    nPropNum = ConvertUtil.ToInt32( data["count"]);
                }

                //更新本地数据
                AssetsInfo assetsInfo = SYNEVAN.AssetsInfo.getInstance();
                // Adds the bought count to the local prop total. For example, a count of 5 for a
                // shop row whose resid is 3 adds 5 to prop 3.
                assetsInfo.incrPropNum(nPropID, nPropNum);

                // Without user data the local count is still raised, but no tip is shown and the
                // confirm window stays open.
                if (data["user"] != null)
                {
                    SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                    TipsWidget.showTip("购买成功 已到您的\"背包\"中。");
                    confirmBuyPropsWidget.gameObject.SetActive(false);
                }
            }
            else if (code == -98)
            {
                // Code -98 asks whether to recharge after a failed purchase, and opens the
                // recharge window only on OK.
                ConfirmWidget.query("你的黄钻不足,购买失败,是否立即充值?", delegate(bool bOK)
                {
                    if (bOK == true)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
            else
            {
                // Any other code shows the generic tip 0.
                TipsWidget.showTip(0);
            }
        }
    }
}
