/*
 * Lists the gold packages from the local SQLite table shop_gold as one GoldShopItem row per
 * record, ordered by crystal, and sends gold purchases to the server. Each enable subscribes to
 * the purchase reply event, finds the grid, template and scroll bar by child path, and rebuilds
 * the list. Each disable unsubscribes and clears the list. dataCallback queues the replies, and
 * Update handles them one per frame, which hides the loading indicator shown by
 * purchaseOfficalGold and reports the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using LitJson;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public class GoldShopWidget : AbstractNetCallback
    {
        //列表成员
        GameObject grid;
        /// <summary>
        /// Template row cloned once for each table record.
        /// </summary>
        GameObject prefabsItem;

        UIScrollBar scrollbar;

        public GameObject loadingWidget;
        private bool bInitControl = false;

        private bool bInitDelegate = false;
        #region Delegate

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += conncetCallback;
                Constant.callBack_Disconnect += disconectCallback;
                sclient.CallBack_Purchase_Gold_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= conncetCallback;
                Constant.callBack_Disconnect -= disconectCallback;
                sclient.CallBack_Purchase_Gold_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        #endregion
        /// <summary>
        /// Purchase replies waiting for Update, oldest first.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        // Use this for initialization
        void Start()
        {
        }

        void OnEnable()
        {
            addDelegate();
            if (!bInitControl)
            {
                initControl();
                bInitDelegate = true;
            }

            // The old rows are cleared before the rebuild, so reopening does not duplicate them.
            clearList();
            initGoldList();
        }

        void initControl()
        {
            //控件初始化
            grid = Extends.findGameObject(this.transform, "Scroll View/Grid");
            // The paths are relative to this widget's transform.
            prefabsItem = Extends.findGameObject(this.transform, "Scroll View/gold_item");

            scrollbar = Extends.findComponent<UIScrollBar>(this.transform, "scrollbar");
        }

        void OnDisable()
        {
            // Because of the unsubscribe, a reply arriving while the panel is closed is not
            // queued.
            removeDelegate();

            clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {

            // One reply per frame, removed only after it has been handled.
            if (0 < messageList.Count)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        private void handleUIMessage(Message msg)	//处理接收过来的消息放到这里来处理
        {
            switch (msg.cid)
            {
                case (int)REQ_COMMANDS.SC_BUY_GOLD:
                    YZDebug.Log("purcharse offical gold call back");
                    purchaseOfficalGoldCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        public override void netError()
        {
        }

        public void conncetCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconectCallback(bool succees, Erro_Socket error, string excepton)
        {
        }

        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                // Only the buy-gold reply is queued.
                case (int)REQ_COMMANDS.SC_BUY_GOLD:
                    messageList.Add(msg);
                    break;
                default:
                    break;
            }
        }

        private void purchaseOfficalGoldCallback(JsonData data)
        {
            // Replies without a code are ignored.
            if (null == data || null == data["code"])
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            // -98 offers to open recharge. Code 1 refreshes the user and shows the gold bought,
            // formatted by Extends.addUnit, or 0 when the reply has no gold field. Any other code
            // shows the generic failure tip.
            if (code == -98)
            {
                ConfirmWidget.query("你的黄钻不足,购买失败,是否立即充值?", delegate(bool bOK)
                {
                    if (bOK)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
            else if (1 == code)
            {
                if (data["user"] != null)
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }

                long nGold = 0;
                if (data["gold"] != null)
                {
                    nGold = ConvertUtil.ToInt64(data["gold"]);
                }
                TipsWidget.showTip(string.Format("恭喜，您成功购买了[fff100]{0}[-]金币，您迈向富豪又近了一步！", Extends.addUnit(nGold)));
            }
            else
            {
                TipsWidget.showTip(TipsWidget.TIPS_OPERATERFAILED);
            }
        }

        private void initGoldList()
        {
            clearList();
            // Columns 0 to 2 are read as crystal, gold and pregold, and ordering by crystal sets
            // the list order.
            string sqlText = string.Format("select crystal,gold,pregold from shop_gold order by crystal");
            YZAccessDB.QueryTask(sqlText, delegate(SqliteDataReader sdr)
            {
                while (null != sdr && sdr.Read())
                {
                    // A record that fails to read or build is logged and skipped, and the loop
                    // moves on to the next one.
                    try
                    {
                        long lShopCrystal = sdr.GetInt64(0);
                        long lShopGold = sdr.GetInt64(1);
                        long lShopPreGold = sdr.GetInt64(2);

                        GameObject goItem = NGUITools.AddChild(grid, prefabsItem);
                        goItem.SetActive(true);
                        if (goItem != null)
                        {
                            //创建对象
                            goItem.GetComponent<GoldShopItem>().setGoldInfo(lShopCrystal, lShopGold, lShopPreGold, this.gameObject);
                            //设置位置
                            UIWidget wgt = goItem.GetComponent<UIWidget>();
                            // The row is anchored to the scroll view, and then its top and bottom
                            // anchors are cleared. Only its sides follow the scroll view, while
                            // the grid places it vertically.
                            Transform parent = grid.transform.parent;
                            wgt.SetAnchor(parent);
                            wgt.bottomAnchor.target = null;
                            wgt.topAnchor.target = null;
                        }
                    }
                    catch (System.Exception exp)
                    {
                        YZDebug.Log("query shop info failed!\n" + exp.ToString());
                    }
                }
            });
            // Lays out the rows, refreshes the scroll bars and scrolls back to the start.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
        }

        private void clearList()
        {
            if (grid != null)
            {
                // Destroy is deferred to the end of the frame, so DetachChildren empties the grid
                // at once and the rebuild does not count old rows.
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(child.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        private void purchaseOfficalGold(long nGold)
        {
            Hashtable param = new Hashtable();
            // Sends the requested gold amount and shows the loading indicator until the reply is
            // handled.
            param.Add("gold", nGold);
            sclient.send((int)REQ_COMMANDS.SC_BUY_GOLD, param);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
    }
}
