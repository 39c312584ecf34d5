/*
 * Builds the props shop list and handles the buy-props reply. Each OnEnable subscribes to the
 * socket events, destroys the old rows and creates one PropsInfoMgr row per shop props item, so
 * the list matches ShopInfo every time it is shown. confirmPurchaseProps fills and opens the
 * PurchaseProps confirm widget. dataCallback queues the SC_BUY_PROPS reply and Update processes
 * one per frame; a success with user data updates balances, flags the new asset and closes the
 * confirm widget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class PropsList : AbstractNetCallback
    {
        public GameObject grid = null;               // UI 列表显示
        public GameObject propsPrefabs = null;       // 列表项模板
        public GameObject confirmWidget = null;      // 购买道具确认提示
        public GameObject tipsWidget = null;         // 提示框
        public GameObject loadingWidget = null;      // 等待widget

        private bool bInitDelegate = false;          // 是否添加过委托
        /// <summary>
        /// Holds replies queued by dataCallback until Update takes them.
        /// </summary>
        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        // 道具名称翻译
        private string[] strPropsName = new string[]
        {
            "喇叭",
            "踢人卡",
            "换牌卡",
            "5倍卡",
            "10倍卡",
            "禁比卡",
            "大礼包",
            "豪华礼包",
            "富豪礼包"
        };

        #region 添加/删除委托回调
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();

                sclient.CallBack_Purchase_Props_Event += new Constant.CallBack_Purchase_Props_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;

                // Delegate equality compares target and method, so this new instance removes the
                // one added in addDelegate.
                sclient.CallBack_Purchase_Props_Event -= new Constant.CallBack_Purchase_Props_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }
        #endregion

        void AWake()
        {
            if (grid == null || propsPrefabs == null || confirmWidget == null ||
                tipsWidget == null || loadingWidget == null)
            {
                Debug.LogError("there are some object not to set yet");
            }
        }

        void OnEnable()
        {
            addDelegate();
            // Clearing before initPropsList stops rows from piling up across repeated enables.
            clearList();
            initPropsList();
        }
        void OnDisable()
        {
            removeDelegate();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        void clearList()
        {
            if (grid != null)
            {
                UIGrid gridCmp = grid.GetComponent<UIGrid>();
                BetterList<Transform> items = gridCmp.GetChildList();
                for (int i = 0; i < items.size; ++i)
                {
                    // Destroy is deferred to the end of the frame, so DetachChildren below takes
                    // the rows out of the grid at once, and the new rows added in the same
                    // OnEnable are not mixed with them.
                    DestroyObject(items[i].gameObject);
                }
                grid.gameObject.transform.DetachChildren();
            }
            
            // Moves the grid's parent back to the origin, so the rebuilt list starts at its
            // initial position.
            Transform parent = grid.transform.parent;

            if (parent != null)
            {
                // 重置列表
                parent.localPosition = new Vector3(0, 0, 0);
            }
            
        }
	    // Use this for initialization
	    void Start () 
        {
		
	    }
	
	    // Update is called once per frame
	    void Update () 
        {
            // Only the oldest queued reply is handled per frame.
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
                // The loading widget is hidden after any SC_BUY_PROPS reply, including failures
                // and replies with no code.
                case (int)REQ_COMMANDS.SC_BUY_PROPS:
                    purchasePropsCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        // 初始化道具列表
        void initPropsList()
        { 
            ShopInfo shopInfo = ShopInfo.getInstance();

            // 遍历数据
            for (int i = 0; i < shopInfo.getPropsItemCount(); ++i)
            {
                PropsItem item = shopInfo.getPropsItem(i);
                if(item == null)
                {
                    continue;
                }

                // Rows go straight under the grid, and each PropsInfoMgr receives its position
                // index i.
                GameObject propsItem = NGUITools.AddChild(grid, propsPrefabs);
                if (propsItem != null)
                {
                    PropsInfoMgr propsMgr = propsItem.GetComponent<PropsInfoMgr>();

                    propsMgr.setPropsInfo(i, item.id, item.price, item.resId,item.resType);
                }
            }
        }
        // 显示购买 道具 ui
        public void confirmPurchaseProps(int nPropsID, Int64 nPrice,string strPropsIconName)
        {
            // With no confirm widget set, the call does nothing.
            if (confirmWidget != null)
            {
                confirmWidget.GetComponent<PurchaseProps>().initPurchaseInfo(nPropsID, nPrice,strPropsIconName);
                confirmWidget.SetActive(true);
            }
        }
        #region 数据回调
        public override void netError()
        {
        }
        #endregion

        #region 购买道具回调
        // 购买回调
        private void purchasePropsCallback(JObject data)
        {
            JToken outValue = null;
            // A null payload or a missing code returns here, leaving the confirm widget open.
            if (data == null || !data.TryGetValue("code",out  outValue))
            {
                return ;
            }
            TipsWidget tipsMgr = tipsWidget.GetComponent<TipsWidget>();
            Int16 nResult = Convert.ToInt16(outValue.ToString());
            if (nResult == 1)
            {
                // propid and count stay 0 when absent.
                Int32 nPropsID = 0;
                if(data.TryGetValue("propid",out outValue))
                {
                    nPropsID = Convert.ToInt16(outValue.ToString());
                }

                Int32 nCount = 0;
                if (data.TryGetValue("count", out outValue))
                {
                    nCount = Convert.ToInt16(outValue.ToString());
                }
                
                // A success without a user field shows no tip and leaves the confirm widget open.
                if (data.TryGetValue("user",out outValue))                
                {
                    parseUserInfo(outValue);
                    TipsWidget.showTip("购买成功 已到您的\"名下资产\"中。");
                    confirmWidget.SetActive(false);

                    FlagInfo flagInfo = new FlagInfo();
                    flagInfo.strKey = "userAssets";
                    flagInfo.nValue = 1;
                    // Only the userProps child flag is raised here, whereas PointsList picks the
                    // child by the reply's type.
                    flagInfo.childList.Add("userProps");
                    NGUITools.Broadcast("updateNewFlag", flagInfo);
                }
            }
            else if (nResult == -98)
            {
                // Code -98 gets the not-enough-crystal tip. Other non-success codes get the
                // generic failure tip, and both cases leave the confirm widget open.
                tipsMgr.noEnoughtCrystal();
            }
            else
            {
                tipsMgr.operaterFailed();
            }            
        }

        void parseUserInfo(JToken userData)
        {
            if (userData == null)
            {
                return ;
            }
            // Writes the three balances into UserInfo, then calls waitForUpdateAllUserInfo.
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
            // Only SC_BUY_PROPS is queued; other ids arriving on this event are dropped.
            switch (msg.cid)
            { 
                case (int)REQ_COMMANDS.SC_BUY_PROPS:
                    messageList.Add(msg);
                    break;

                default:
                    break;
            }
        }
	}
}
