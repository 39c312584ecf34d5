/*
 * Builds the official gold shop list and runs the buy-gold request and reply cycle. Start creates
 * one OfficalGoldInfoMgr row per shop gold item. A row's Purchase reaches purchaseOfficalGold,
 * which sends SC_BUY_GOLD and shows the loading widget. Replies arrive through dataCallback, which
 * only queues them, and Update handles one queued reply per frame by updating user info or showing
 * tips, then hiding the loading widget. Socket subscriptions exist only while the object is
 * enabled.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class OfficalGoldList : AbstractNetCallback
    {
        public GameObject goldGrid = null;  // UI 列表显示
        public GameObject prefabsItem = null;// 官方金币item模板
        public GameObject tipsWidget = null; // 提示框widget
        public GameObject loadingWidget = null; // loading效果

        /// <summary>
        /// Guards against subscribing twice and against unsubscribing handlers that were never
        /// added.
        /// </summary>
        private bool bInitDelegate = false;

        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

        #region 添加/删除委托回调
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += conncetCallback;
                Constant.callBack_Disconnect += disconectCallback;
                initNetWork();

                sclient.CallBack_Purchase_Gold_Event += new Constant.CallBack_Purchase_Gold_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= conncetCallback;
                Constant.callBack_Disconnect -= disconectCallback;

                // A new delegate instance still removes the earlier one, because delegate equality
                // compares the target and the method.
                sclient.CallBack_Purchase_Gold_Event -= new Constant.CallBack_Purchase_Gold_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }
        #endregion

        void Awake()
        {
            // Only logs; execution continues, and later code checks some of these fields for null
            // itself.
            if (loadingWidget == null || tipsWidget == null || goldGrid == null || prefabsItem == null)
            {
                Debug.LogError("there is some object is not to set");
            }
        }
        void Start()
        {
            initGoldList(); ;
        }

        void OnEnable()
        {
            addDelegate();
        }
        void OnDisable()
        {
            removeDelegate();
            // Hiding the loading widget here keeps it from staying on if the object is disabled
            // before the reply arrives.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        void Update()
        {
            // Only the head of the queue is processed each frame, so a burst of replies is spread
            // over several frames.
            if (messageList.Count > 0)
            {
                YZSocket.Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        void handleUIMessage(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case (int)REQ_COMMANDS.SC_BUY_GOLD:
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

        #region 数据回调
        public override void netError()
        {
        }

        public void conncetCallback(bool success, Erro_Socket error, string exception)
        {

        }
        public void disconectCallback(bool succees, Erro_Socket error, string excepton)
        {

        }
        // 消息处理
        public void dataCallback(YZSocket.Message msg)
        {
            // Runs from the socket event and only enqueues, so the UI work happens later in
            // Update.
            switch (msg.cid)
            {
                case (int)REQ_COMMANDS.SC_BUY_GOLD:
                    messageList.Add(msg);
                    break;

                default:
                    break;
            }
        }

        #endregion

        #region 购买金币 回调
        private void purchaseOfficalGoldCallback(JObject data)
        {
            JToken outValue = null;
            // A null payload or a missing code returns silently; handleUIMessage still hides the
            // loading widget afterward.
            if (data == null || !data.TryGetValue("code",out  outValue))
            {
                return ;
            }
            TipsWidget tipsMgr = tipsWidget.GetComponent<TipsWidget>();
            Int16 nResult = Convert.ToInt16(outValue.ToString());
            // 需要充值
            if (nResult == -98)
            {
                // The server's crystal value is passed to the recharge flow, and the other two
                // arguments are fixed.
                Int32 nNeedCrystal = Convert.ToInt32(data["crystal"]);
                GetComponent<systemRechargeScript>().doRecharge(2, nNeedCrystal, 1);
            }
            else if (nResult == 1)
            {
                if (data.TryGetValue("user",out outValue))                
                {
                    parseUserInfo(outValue);
                }

                // Stays 0 when the reply has no gold field, so the success tip would then show 0.
                Int64 nGold = 0;
                if (data.TryGetValue("gold",out outValue))
                {
                    nGold = Convert.ToInt64(outValue.ToString());
                }

                TipsWidget.showTip(String.Format("恭喜，您成功购买了[fff100]{0}[-]金币，您迈向富豪又近了一步！",nGold.addUnit()));
            }
            else
            {
                tipsMgr.operaterFailed();
            }
        }

        // 解析用户信息
        void parseUserInfo(JToken userData)
        {
            if (userData == null)
            {
                return ;
            }
            // Writes crystal, gold and score into the UserInfo instance, then calls
            // waitForUpdateAllUserInfo once all three are set.
            UserInfo userInfo = UserInfo.getInstance();
            Int64 nCrystal = userData.Value<Int64>("crystal");
            userInfo.setCrystals(nCrystal);
            Int64 nGold = userData.Value<Int64>("gold");
            userInfo.setGoldCoinsCarry(nGold);
            Int64 nScore = userData.Value<Int64>("score");
            userInfo.setPoints(nScore);

            userInfo.waitForUpdateAllUserInfo();
        }

        #endregion

        #region 初始化官方金币列表
        // 初始化官方金币列表
        void initGoldList()
        {
            ShopInfo shopInfo = ShopInfo.getInstance();

            if (goldGrid == null || prefabsItem == null)
            {
                return;
            }
            // 遍历数据
            for (int i = 0; i < shopInfo.getGoldItemCount(); ++i)
            {
                OfficalGoldItem item = shopInfo.getGoldItem(i);
                if (item == null)
                {
                    continue;
                }

                GameObject goldItem = NGUITools.AddChild(goldGrid, prefabsItem);
                if (goldItem != null)
                {
                    OfficalGoldInfoMgr goldInfoMgr = goldItem.GetComponent<OfficalGoldInfoMgr>();

                    // Index i becomes the row's control ID, which sets its vertical offset in
                    // OfficalGoldInfoMgr.
                    goldInfoMgr.setGoldInfo(i, item.crystal, item.gold, item.preGold);
                }
            }
            
            // Called once after all rows are added, so the grid lays out the full set together.
            goldGrid.GetComponent<UIGrid>().Reposition();
        }

        #endregion
        #region 购买道具
        // 购买官方金币
        public void purchaseOfficalGold(Int64 nGold)
        {
            System.Collections.Hashtable hashTable = new System.Collections.Hashtable();
            // The request body carries only the requested gold amount, under the key gold.
            hashTable.Add("gold", nGold);
            sclient.send((int)REQ_COMMANDS.SC_BUY_GOLD, hashTable);
            if (loadingWidget != null)
            {
                // The loading widget stays visible until handleUIMessage handles the SC_BUY_GOLD
                // reply or the object is disabled.
                loadingWidget.SetActive(true);
            }                        
        }

        #endregion

    }
}
