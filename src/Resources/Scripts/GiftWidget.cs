/*
 * Shows the player's gift backpack. When enabled, it hooks socket and user-info events and clears
 * the grid; 0.3 s later it refreshes the gold, crystal and charm labels and sends a gift-list
 * request. The socket callback only queues gift-list replies in messageList. Update handles one
 * queued reply per frame, building one grid item per gift and writing each count to the local
 * user_gift table. Disabling cancels the pending refresh, unhooks the socket handlers, empties the
 * grid and hides the loading widget.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Mono.Data.Sqlite;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
    public class GiftWidget : AbstractNetCallback
    {
        /// <summary>
        /// Set after the first initControl, so the transform searches for labels and grid run only
        /// on the first enable.
        /// </summary>
        private bool bInitControl = false;
        /// <summary>
        /// Tracks whether dataCallback and the connect handlers are attached, so addDelegate and
        /// removeDelegate pair up and a handler is never added twice.
        /// </summary>
        private bool bInitDelegate = false;
        public GameObject loadingWidget = null;
        private UILabel labGold = null;
        private UILabel labCrystal = null;
        private UILabel labCharms = null;
        private GameObject grid = null;
        private GameObject itemPrefabs = null;
        /// <summary>
        /// Replies handed over by dataCallback; Update drains them so grid and database work runs
        /// from Update rather than inside the socket callback.
        /// </summary>
        private List<Message> messageList = new List<Message>();

        private void OnEnable()
        {
            addDelegate();

            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            Extends.setTipsState(TipsID.kBackpackGift, NewTipsEvent.kBackpackTips, NewTipsType.kNone);

            UserInfo.addEventListener(UserInfoEvent.kGoldChange, updateUserGold);
            UserInfo.addEventListener(UserInfoEvent.kCharmChange, updateCharm);
            // The grid is emptied before the delayed load so items from a previous opening are not
            // shown next to the new list.
            clearList();
            // The delay means labels and request wait 0.3 s; OnDisable cancels this call if the
            // widget closes first.
            Invoke("initData", 0.3f);
        }

        private void initControl()
        {
            labGold = transform.findComponent<UILabel>("gold/Label");
            labCrystal = transform.findComponent<UILabel>("crystal/Label");
            labCharms = transform.findComponent<UILabel>("Charms/Label");
            grid = transform.findGameObject("Scroll View/drag_widget/Grid");
            // This child is the template that getGiftListCallback clones once per gift entry.
            itemPrefabs = transform.findGameObject("Scroll View/drag_widget/gift");

        }

        //清空列表
        private void clearList()
        {
            if (grid != null)
            {
                // 删除列中已有item
                int count = grid.transform.childCount;
                // Destroy only takes effect at the end of the frame, so childCount and GetChild
                // stay valid through the loop; DetachChildren then removes the items from the grid
                // at once so a layout in the same frame does not count them.
                for (int i = 0; i < count; i++)
                {
                    Transform tmpT = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(tmpT.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        private void initData()
        {
            updateUserGold();
            updateCharm();
            getGiftList();
        }

        private void OnDisable()
        {
            // Stops a pending initData so no request is sent after the widget is hidden.
            CancelInvoke("initData");

            ///删除用户金币通知
            UserInfo.removeEventListener(UserInfoEvent.kGoldChange, updateUserGold);
            // 删除委托
            removeDelegate();
            clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        /// <summary>
        /// 添加委托
        /// </summary>
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                // Called before subscribing, since the next line attaches to sclient's event.
                initNetWork();
                sclient.CallBack_Assets_Event += dataCallback;
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnetCallback;
                bInitDelegate = true;
            }
        }

        /// <summary>
        /// 移除委托
        /// </summary>
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                sclient.CallBack_Assets_Event -= dataCallback;
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnetCallback;
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// 向服务器请求玩家的礼物列表
        /// </summary>
        private void getGiftList()
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            // The request carries only the current uid; the reply comes back through dataCallback
            // with cid kGiftList.
            sclient.send((int)MessageID.kGiftList, ht);

            if (loadingWidget != null)
            {
                // Stays visible until handleUIMessage processes the reply or OnDisable hides it.
                loadingWidget.SetActive(true);
            }
        }

        private void Update()
        {
            // At most one message is handled per frame; with three queued replies they are handled
            // over three frames, oldest first.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                messageList.Remove(msg);
                handleUIMessage(msg);
            }
        }

        /// <summary>
        /// 处理界面的回调函数
        /// </summary>
        /// <param name="msg"></param>
        private void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                case (int)MessageID.kGiftList:
                    {
                        getGiftListCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// 礼物列表请求回调
        /// </summary>
        /// <param name="data"></param>
        private void getGiftListCallback(JsonData data)
        {
            // A reply missing code or gifts is dropped, leaving the grid empty and the loading
            // widget already hidden by the caller.
            if (data == null ||
                data["code"] == null ||
                data["gifts"] == null)
            {
                return;
            }

            int nCode = data["code"].ToInt32();
            // Only code 1 counts as success; any other value leaves charm and grid untouched.
            if (nCode != 1)
            {
                return;
            }

            if (data["charm"] != null)
            {
                // The server's charm value replaces the cached one and the label is refreshed at
                // once.
                long nCharms = data["charm"].ToInt64();
                UserInfo.getInstance().setCharms(nCharms);
                updateCharm();
            }

            int nUserID = UserInfo.getInstance().getUserId();
            SqliteConnection sqlite = YZAccessDB.getConfigDB();

            JsonData jArr = data["gifts"];
            for (int i = 0; i < jArr.Count; i++)
            {
                JsonData item = jArr[i];
                if (item["id"] == null &&
                    item["num"] == null)
                {
                    continue;
                }

                int nGiftID = item["id"].ToInt32();
                int nNum = item["num"].ToInt32();

                // 更新数库数据
                string sql = string.Format("update user_gift set gift_num={0} " +
                                           "where uid={1} and gift_id={2} and gift_num <>{0}",
                    nNum, nUserID, nGiftID);

                // The update only touches an existing row for this user and gift whose count
                // differs; for id 5, num 3, uid 100 a row already holding 3 is skipped, and no row
                // is inserted when none exists.
                YZAccessDB.Query(sql, sqlite, null);

                if (grid != null && itemPrefabs != null)
                {
                    GameObject item2 = NGUITools.AddChild(grid, itemPrefabs);
                    if (item2 != null)
                    {
                        // Naming the item by its gift id is what lets updateGiftNum find it later.
                        item2.name = nGiftID.ToString();
                        item2.GetComponent<BackpackGiftItem>().setItemInfo(nGiftID, nNum);
                    }
                }
            }

            UIGrid gridScript = grid.GetComponent<UIGrid>();
            if (gridScript != null)
            {
                // Asks the grid to lay out the newly added children.
                gridScript.repositionNow = true;
            }
        }

        /// <summary>
        /// 网络连接异常处理回调
        /// </summary>
        public override void netError()
        {
        }

        /// <summary>
        /// Attached and detached with the other handlers; no action is taken on connect or
        /// disconnect.
        /// </summary>
        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        public void disconnetCallback(bool success, Erro_Socket error, string exception)
        {

        }

        /// <summary>
        /// 数据请求回调
        /// </summary>
        public void dataCallback(YZSocket.Message msg)
        {
            // Only gift-list replies are queued; other message ids arriving on the shared event
            // are ignored.
            switch (msg.cid)
            {
                case (int)MessageID.kGiftList:
                    {
                        messageList.Add(msg);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// 更新用户金币
        /// </summary>
        private void updateUserGold()
        {

            UserInfo userinfo = UserInfo.getInstance();

            // Each label is written only if initControl found it.
            if (labGold != null)
            {
                labGold.text = userinfo.getGoldCoinsCarry().ToGold();
            }

            if (labCrystal != null)
            {
                labCrystal.text = userinfo.getCrystals().ToGold();
            }
        }

        /// <summary>
        /// 更新魅力值
        /// </summary>
        private void updateCharm()
        {
            UserInfo userInfo = UserInfo.getInstance();
            if (labCharms != null)
            {
                // Charm is shown after the 魅力 prefix, with the number formatted by addUnitEx.
                labCharms.text = string.Format("魅力: {0}", userInfo.getCharms().addUnitEx());
            }
        }

        /// <summary>
        /// 刷新物品数量
        /// </summary>
        public void updateGiftNum(int nGiftID)
        {
            if (grid != null)
            {
                // Finds the grid child by the name set in getGiftListCallback; an id with no shown
                // item leaves the grid unchanged.
                BackpackGiftItem gift = grid.transform.findScript<BackpackGiftItem>(nGiftID.ToString());
                if (gift != null)
                {
                    gift.updateGiftNum();
                }
            }
        }
    }
}
