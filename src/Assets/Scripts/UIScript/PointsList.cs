/*
 * Fills a fixed layout of points-exchange items and handles the exchange reply. Start maps each
 * shop score item onto an existing child found by name and sets up its PointsInfoMgr.
 * exchangePoints opens the confirm widget with the chosen item's market ID, name and price.
 * dataCallback queues replies with message id 3009, and Update handles one per frame: it updates
 * user info, raises a new-asset flag, shows a tip for the result code and closes the confirm
 * widget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class PointsList : AbstractNetCallback
    {
        public GameObject confirmWidget = null; // 确认按钮集合
        public GameObject tipsWidget = null;    // 提示框widget
        public GameObject loadingWidget = null; // loading效果

        private bool bInitDelegate = false;
        // 道具名称
        private string[] strItemName = new string[]
        {
            "props_kicked",
            "props_change",
            "props_speaker",
            "props_5times",
            "props_10times",
            "props_forbid",
            "driver_23",
            "driver_24"
        };

        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        #region 委托回调
        public override void netError()
        {
 	        
        }
        // 连接回调
        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }
        // 断开链接回调
        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {

        }
        // 数据接受回调
        public void dataCallback(YZSocket.Message msg)
        {
            // Only id 3009 is queued; the handling itself waits for Update.
            switch (msg.cid)
            {
                case 3009:
                    messageList.Add(msg);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 积分兑换回调
        // 兑换回调
        private void exchangePointsCallback(JObject data)
        {
            JToken outValue = null;
            // Without a code the reply is dropped before the confirm widget is closed, so the
            // dialog stays open.
            if (data == null || !data.TryGetValue("code",out outValue))
            {
                return ;
            }
            // 提示框
            TipsWidget tipsMgr = tipsWidget.GetComponent<TipsWidget>();

            Int16 nExchangeCode = Convert.ToInt16(outValue.ToString());
            if (nExchangeCode == 1)
            {
                // 兑换成功
                if (data.TryGetValue("user",out outValue))
                {
                    parseUserInfo(outValue);
                }
                TipsWidget.showTip("购买成功 已到您的\"名下资产\"中。");

                // Type stays 0 when absent, and that adds no child flag.
                Int32 nType = 0;
                if(data.TryGetValue("type",out outValue))
                {
                    nType = Convert.ToInt16(outValue.ToString());
                }
                // Marks userAssets as new. Type 4 also flags userProps and type 3 flags
                // userDriver, and the flag is broadcast by method name to the scene's objects.
                FlagInfo flagInfo = new FlagInfo();
                flagInfo.strKey = "userAssets";
                flagInfo.nValue = 1;
                if (nType == 4)
                {
                    flagInfo.childList.Add("userProps");
                }
                else if (nType == 3)
                {
                    flagInfo.childList.Add("userDriver");
                }
                NGUITools.Broadcast("updateNewFlag",flagInfo);

            }
            else if (nExchangeCode == -97)
            {
                // 积分不足
                tipsMgr.noEnoughtPoints();
            }
            else if (nExchangeCode == -206)
            {
                tipsMgr.canNotExchangeTwice();
            }
            else
            {
                // 操作未成功
                tipsMgr.operaterFailed();
            }
            // 关闭购买UI
            confirmWidget.SetActive(false);
        }
        // 解析用户信息
        void parseUserInfo(JToken userData)
        {
            if (userData == null)
            {
                return ;
            }
            // Sets all three balances in UserInfo, then calls waitForUpdateAllUserInfo.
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
        #region 添加 / 删除委托函数
        void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();

                sclient.CallBack_Exchange_Points_Event += new Constant.CallBack_Exchange_points_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;

                // Removal matches the earlier subscription by target and method, so the fresh
                // delegate instance still unsubscribes it.
                sclient.CallBack_Exchange_Points_Event -= new Constant.CallBack_Exchange_points_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            addDelegate();
        }

        void OnDisable()
        {
            removeDelegate();
            // Hides the loading widget if the object is disabled while a reply is still pending.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        
        #endregion
	    // Use this for initialization
        void Awake()
        {
            // Only logs; nothing stops the component from running with these fields unset.
            if (loadingWidget == null || tipsWidget == null || confirmWidget == null)
            {
                Debug.LogError("there ars some object is not to set");
            }
        }
	    void Start () 
        {
            // The points layout is filled once here, unlike PropsList, which rebuilds on each
            // enable.
            initPointsList();
	    }
	
	    // Update is called once per frame
	    void Update () 
        {
            // Handles at most one queued reply per frame, oldest first.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
	    }

        void handleUIMessage(Message msg)
        {
            // Any other id is ignored, and the loading widget is hidden only after a 3009 reply.
            if (msg.cid == 3009)
            {
                exchangePointsCallback(msg.getJData());
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
            }
        }

        // 初始化积分物品列表
        void initPointsList()
        { 
            ShopInfo shopInfo = ShopInfo.getInstance();
            // 遍历数据
            for (int i = 0; i < shopInfo.getScoreItemCount(); ++i)
            {
                ScoreItem item = shopInfo.getScoreItem(i);
                if(item == null)
                {
                    continue;
                }
                // Item ids must be 1 to 8: id 1 selects props_kicked and id 8 selects driver_24.
                // An item whose child is missing is skipped.
                Transform label = transform.FindChild(strItemName[item.id - 1]);
                if (label != null)
                {
                    PointsInfoMgr infoMgr = label.GetComponent<PointsInfoMgr>();

                    // The item's position i in the shop list is passed along with its id, price
                    // and resource fields.
                    infoMgr.setPointsInfo(i, item.id, item.price, item.resId,item.resType);
                }
            }
        }
        // 确认兑换积分物品
        public void exchangePoints(GameObject pointsItem)
        {
            // Does nothing when either the clicked item or the confirm widget is missing.
            if (pointsItem == null || confirmWidget == null)
            {
                return ;
            }
            PointsInfoMgr pointsMgr = pointsItem.GetComponent<PointsInfoMgr>();
            // No request is sent here; this only loads the confirm dialog with the item's data and
            // shows it.
            confirmWidget.GetComponent<ExchangePoints>().setExchangePointInfo(pointsMgr.getMarketID(), pointsMgr.getItemName(), pointsMgr.getPrice());
            confirmWidget.SetActive(true);
        }
	}
}
