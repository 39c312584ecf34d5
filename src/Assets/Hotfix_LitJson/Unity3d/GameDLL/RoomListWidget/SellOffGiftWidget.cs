/*
 * Builds a list of sellable gifts, sends sell requests to the server and applies the reply to
 * local user and asset data. Enabling subscribes the socket callbacks, looks up child objects
 * once, clears the grid and creates one item per entry in nGiftID, each given selloffGift as its
 * sell action. selloffGift sends command 3005 and shows the loading widget. dataCallback only
 * queues 3005 replies in messageList, and Update handles one queued reply per frame: it updates
 * user, gift, charm and GiftWidget data, resets the items and hides the loading widget. Disabling
 * unsubscribes, clears the grid and hides the loading widget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using YZSocket;
using LitJson;


namespace SYNEVAN
{
    public class SellOffGiftWidget : AbstractNetCallback
    {
        public GameObject loadingWidget;

        /// <summary>
        /// Queue between dataCallback and Update, handled oldest first, one message per frame.
        /// </summary>
        protected List<Message> messageList = new List<Message>();
        private GameObject grid;
        private GameObject itemPrefabs;

        private bool bInitControl = false;
        /// <summary>
        /// Keeps the socket callbacks from being added twice when OnEnable runs again, and lets
        /// removeDelegate do nothing if they were never added.
        /// </summary>
        private bool bInitDelegate = false;

        /// <summary>
        /// One list item is created for each of these ids, in this order.
        /// </summary>
        private int[] nGiftID = 
        {
            5, 6, 7, 8
        };

        GiftWidget giftWidget;



        void addDelegate()
        {
            if (!bInitDelegate)
            {
                // initNetWork from the base class runs first, ahead of the subscription to
                // sclient's sell-gift event.
                initNetWork();
                YZSocket.Constant.callBack_Connect += connectCallback;
                YZSocket.Constant.callBack_Disconnect += disconnectCallback;

                sclient.CallBack_Sell_Gift_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect -= connectCallback;
                YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Sell_Gift_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            addDelegate();
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // Clearing before initData keeps a reopened widget from showing a second copy of every
            // item.
            clearList();

            initData();
        }

        void initControl()
        {
            grid = transform.findGameObject("Scroll View/drag_widget/Grid");

            itemPrefabs = transform.findGameObject("Scroll View/drag_widget/gift");

            // May come back null; the reply handler checks it before updating the backpack count.
            giftWidget = transform.root.findScript<GiftWidget>("backpack_widget/list_right/gifts");

        }


        void OnDisable()
        {
            removeDelegate();
            clearList();

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame, so DetachChildren is what empties the
        /// grid right away. Without it the old items would still be counted by the grid and by
        /// updateList when new ones are added in the same frame.
        /// </summary>
        void clearList()
        {
            if (grid != null)
            {
                int nSize = grid.transform.childCount;
                for (int i = 0; i < nSize; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    if (child != null)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                }
                grid.transform.DetachChildren();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Handling only the first message per frame spreads several queued replies over
            // several frames.
            if (messageList.Count > 0)
            {
                Message messageInfo = messageList[0];
                handleUIMessage(messageInfo);
                messageList.Remove(messageInfo);
            }
        }


        private void handleUIMessage(Message msg)
        {
            if (msg.cid == 3005)
            {
                YZDebug.Log("sell off gift call back");
                selloffGiftCallback(msg.getJData());
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
            }
        }


        private void initData()
        {
            // The tax comes from the current driver's sort id; with no driver (sort id 0 or less)
            // it stays 0.
            int sortID = UserInfo.getInstance().getCurrentDriverSortID();
            int nTax = 0;
            if (sortID > 0)
            {
                nTax = DriverInfo.getInstance().getDriverGiftTax(sortID);
            }

            AssetsInfo giftInfo = AssetsInfo.getInstance();

            foreach (int giftID in nGiftID)
            {
                int nCount = giftInfo.getGiftNum(giftID);
                long lValue = giftInfo.getGiftPrice(giftID);

                if (grid != null && itemPrefabs != null)
                {
                    GameObject gobj = NGUITools.AddChild(grid, itemPrefabs);

                    gobj.name = giftID.ToString();
                    GiftSellItem item = gobj.GetComponent<GiftSellItem>();
                    if (item == null)
                    {
                        // Returning here leaves the remaining gifts unbuilt and skips the grid
                        // reposition below.
                        return;
                    }
                    item.setGiftSellItem(giftID, nCount, lValue, nTax, selloffGift);
                }
            }

            // Asks the UIGrid to lay out the items just added.
            grid.GetComponent<UIGrid>().repositionNow = true;
        }



        /// <summary>
        /// Given to every item as its sell action. Selling 3 of gift 6 sends {giftid: 6, num: 3}
        /// under command 3005, and the loading widget stays visible until handleUIMessage processes
        /// the reply.
        /// </summary>
        void selloffGift(int nGiftID, int nGiftNum)
        {
            Hashtable data = new Hashtable();
            data.Add("giftid", nGiftID);
            data.Add("num", nGiftNum);

            sclient.send(3005, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }

        }


        #region AbstractNetCallback
        public override void netError()
        {
            // do nothing
        }
        #endregion

        #region NetWork

        public void connectCallback(bool succees, Erro_Socket error, string exception)
        {
            // do nothing

        }

        public void disconnectCallback(bool succees, Erro_Socket error, string exception)
        {
            // do nothing
        }

        public void dataCallback(Message msg)
        {
            // Only queues the reply; all UI work waits for Update.
            if (msg.cid == 3005)
            {
                messageList.Add(msg);
            }
        }

        /// <summary>
        /// A code of 1 means success: user data, gift counts, charm and the backpack's count for
        /// the sold gift are each updated only if present in the reply, then the existing items are
        /// refreshed in place. Any other code only shows TipsWidget.showTip(0).
        /// </summary>
        private void selloffGiftCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int code = ConvertUtil.ToInt32(data["code"]);
            if (code == 1)
            {
                // 更新金币数量
                if (data["user"] != null)
                {
                    parseUserInfo(data["user"]);
                }

                // 更新物品数
                if (data["gifts"] != null)
                {
                    parseGiftInfo(data["gifts"]);
                }

                // update charm
                if (data["charm"] != null)
                {
                    long charms = ConvertUtil.ToInt64(data["charm"]);
                    UserInfo userinfo = UserInfo.getInstance();
                    userinfo.setCharms(charms);
                }

                if (data["giftid"] != null && giftWidget != null)
                {
                    int giftid = ConvertUtil.ToInt32(data["giftid"]);
                    giftWidget.updateGiftNum(giftid);
                }

                TipsWidget.showTip("出售成功。");

                // 更新右边的列表
                updateList();
            }
            else
            {
                TipsWidget.showTip(0);
            }
        }

        private void parseUserInfo(JsonData userData)
        {
            if (userData == null)
            {
                return;
            }
            UserInfo info = UserInfo.getInstance();
            info.updateUserInfoByJson(userData);
        }

        private void parseGiftInfo(JsonData giftset)
        {
            if (giftset == null)
            {
                return;
            }

            AssetsInfo giftInfo = AssetsInfo.getInstance();

            // Each element of the gifts array is handed to AssetsInfo separately.
            for (int i = 0; i < giftset.Count; i++)
            {
                JsonData giftData = giftset[i];
                giftInfo.addGiftInfoByJsonData(giftData);
            }
        }


        /// <summary>
        /// Calls resetItem on each existing item instead of rebuilding the list, so item order and
        /// the grid layout stay as they are.
        /// </summary>
        private void updateList()
        {
            if (grid != null)
            {
                int nSize = grid.transform.childCount;
                for (int i = 0; i < nSize; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    if (child != null)
                    {
                        GiftSellItem giftItem = child.GetComponent<GiftSellItem>();
                        if (giftItem != null)
                        {
                            giftItem.resetItem();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
