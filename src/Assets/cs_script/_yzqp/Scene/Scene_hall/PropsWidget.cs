/*
 * Shows the backpack. On enable it clears the grid and, 0.3 seconds later, refreshes the gold and
 * crystal labels, asks the server for the user's props with SC_BAG, and sets the backpack props
 * tip to none. The SC_BAG reply is queued by dataCallback and processed in Update. There
 * getPropsListCallback writes each prop count into the local user_prop table, adds a grid row per
 * prop and then appends three medal rows. While enabled, gold change events from UserInfo keep the
 * labels current. OnDisable undoes the listener, the network delegates and any pending initData
 * call.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;
using Extensions;
using Mono.Data.Sqlite;
using YZSocket;
using YZSocket.YZBuffer;

namespace SYNEVAN
{
    public class PropsWidget : YZSocket.AbstractNetCallback
    {
        private bool bInitControl = false;
        private bool bInitDelegate = false;

        public GameObject loadingWidget;

        private GameObject grid;
        private GameObject itemPrefabs;
        /// <summary>
        /// Template cloned for the three medal rows that follow the props.
        /// </summary>
        private GameObject itemMedalPrefabs;

        private UILabel labGold;
        private UILabel labCrystal;

        public PropsWidget()
        {
        }

        private void OnEnable()
        {
            addDelegate();
            if (bInitControl == false) { initControl(); bInitControl = true; }
            UserInfo.addEventListener(UserInfoEvent.kGoldChange, this.updateUserGold);
            clearList();

            // initData is delayed by method name. OnDisable cancels it by the same string, so both
            // strings must change together if it is renamed.
            this.Invoke("initData", 0.3f);
        }

        private void initData()
        {
            updateUserGold();
            getProbsList();

            SYNEVAN.Extends.setTipsState(TipsID.kBackpackProps, NewTipsEvent.kBackpackTips, NewTipsType.kNone);
        }

        private void initControl()
        {
            // All three templates and the grid sit under drag_widget inside the scroll view.
            grid = SYNEVAN.Extends.findGameObject(transform, "Scroll View/drag_widget/Grid");
            itemPrefabs = SYNEVAN.Extends.findGameObject(transform, "Scroll View/drag_widget/probs");
            itemMedalPrefabs = SYNEVAN.Extends.findGameObject(transform, "Scroll View/drag_widget/medal");
            labGold = SYNEVAN.Extends.findComponent<UILabel>(transform, "gold/Label");
            labCrystal = SYNEVAN.Extends.findComponent<UILabel>(transform, "crystal/Label");
        }

        private void clearList()
        {
            if (grid != null)
            {
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform trans = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(trans.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        private void OnDisable()
        {
            // Cancelling means a disable within 0.3 seconds of enabling sends no request and
            // touches no labels.
            this.CancelInvoke("initData");

            removeDelegate();
            // Removes the listener OnEnable added, so each enable holds exactly one registration.
            UserInfo.removeEventListener(UserInfoEvent.kGoldChange, this.updateUserGold);
            this.clearList();
        }

        //添加委托
        private void addDelegate()
        {
            if (bInitDelegate == false)
            {
                initNetWork();
                sclient.CallBack_Assets_Event += this.dataCallback;
                Constant.callBack_Connect += this.connectCallback;
                Constant.callBack_Disconnect += this.disconnetCallback;

                bInitDelegate = true;
            }
        }

        //移除委托
        private void removeDelegate()
        {
            if (bInitDelegate == true)
            {
                sclient.CallBack_Assets_Event -= this.dataCallback;
                Constant.callBack_Connect -= this.connectCallback;
                Constant.callBack_Disconnect -= this.disconnetCallback;

                bInitDelegate = false;
            }
        }

        /// <summary>
        /// 请求道具列表
        /// </summary>
        private void getProbsList()
        {
            Hashtable ht = new Hashtable();
            // The request carries only the current user id. The overlay stays up until the SC_BAG
            // reply is handled.
            ht.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send((int)REQ_COMMANDS.SC_BAG, ht);

            if (loadingWidget != null) { loadingWidget.SetActive(true); }
        }

        // Update is called once per frame
        void Update()
        {
            // One queued reply is handled per frame.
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
                case (int)REQ_COMMANDS.SC_BAG:
                    getPropsListCallback(msg.getJData());
                    if (loadingWidget != null) { loadingWidget.SetActive(false); }
                    break;
                default: break;
            }
        }

        //获取道具列表
        private void getPropsListCallback(JsonData data)
        {
            // A missing field or a code other than 1 leaves the grid empty. handleUIMessage still
            // hides the overlay.
            if (data == null || data["code"] == null || data["props"] == null) { return; }
            if (ConvertUtil.ToInt32(data["code"]) != 1) { return; }

            int nUserID = UserInfo.getInstance().getUserId();
            // One config connection is reused for every update in the loop.
            SqliteConnection conn = YZAccessDB.getConfigDB();
            JsonData propsData = data["props"];
            for (int i = 0; i < propsData.Count; i++)
            {
                JsonData itemData = propsData[i];
                // Entries without an id or num are skipped entirely, both for the database and for
                // the grid.
                if (itemData["id"] == null || itemData["num"] == null) { continue; }

                int nPropID = ConvertUtil.ToInt32(itemData["id"]);
                int nPropNum = ConvertUtil.ToInt32(itemData["num"]);

                //update
                string sql = string.Format("update user_prop set prop_num={0} where uid={1} and prop_id={2} and prop_num <>{0}",
                                            nPropNum, nUserID, nPropID);
                // Only changes an existing row for this user and prop whose count differs, and
                // never inserts one. For example, a stored 2 with a reply of 5 becomes 5, while a
                // stored 5 is left alone.
                YZAccessDB.Query(sql, conn);

                // The database update above still runs when the grid or template is missing.
                if (grid == null || itemPrefabs == null) { continue; }
                // Ids 7, 8 and 9 get no grid row, though their counts are still written to the
                // database.
                if ((nPropID > 6 && nPropID < 10)) { continue; }
                GameObject go = NGUITools.AddChild(grid, itemPrefabs);

                if (go != null)
                {
                    // The name uses the index in the reply array, so skipped entries leave gaps,
                    // such as item0 followed by item2.
                    go.name = string.Format("item{0}", i);
                    go.GetComponent<BackpackPropItem>().setItemInfo(nPropID, nPropNum);
                }
            }

            // After the props, three medal rows numbered 1 to 3 are appended, with counts from
            // getMedalNum(0) to getMedalNum(2).
            for (int i = 0; i < 3; i++)
            {
                GameObject go = NGUITools.AddChild(grid, itemMedalPrefabs);
                if (go != null)
                {
                    go.GetComponent<BackpackPropItem>().setMedalInfo(i + 1, UserInfo.getInstance().getMedalNum(i));
                }
            }

            UIGrid uiGrid = grid.GetComponent<UIGrid>();
            // Layout is deferred to the grid's next update. Nothing happens if the grid has no
            // UIGrid.
            if (uiGrid != null) { uiGrid.repositionNow = true; }
        }

        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnetCallback(bool success, Erro_Socket error, string exception)
        {
        }

        List<Message> messageList = new List<Message>();
        public void dataCallback(Message msg)
        {
            // Only SC_BAG replies are queued. Everything else is ignored.
            if (msg.cid == (int)REQ_COMMANDS.SC_BAG)
            {
                messageList.Add(msg);
            }
        }

        /// <summary>
        /// 更新用户金币信息
        /// </summary>
        private void updateUserGold()
        {
            UserInfo userinfo = UserInfo.getInstance();
            // Both labels are formatted with ToGold. This runs once from initData and again on
            // each kGoldChange event while the widget is enabled.
            labGold.text = userinfo.getGoldCoinsCarry().ToGold();
            labCrystal.text = userinfo.getCrystals().ToGold();
        }
    }
}
