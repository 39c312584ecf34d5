/*
 * Handles recharge and gold-mine purchase messages with the game server. doRecharge sends a 1003
 * request. Server replies arrive through sclient events, and dataCallback queues them. Update
 * handles one queued reply per frame, choosing a handler by cid. The 1003 reply starts SDK
 * payment. Replies 105 and 108 pass the new gold and crystal to a delegate and update the VIP
 * level. The event handlers are added in OnEnable and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using SYNEVAN;
using YZSocket;
using LitJson;
using UnityEngine;

	/**
    *  充值系统消息下发
    */
	public class systemRechargeScript : YZSocket.AbstractNetCallback{

		public CallBack_recharge_Delegate callback;
        public CallBack_Buy_GoldMine_Delegate buy_goldmine_callback;

        /// <summary>
        /// Tracks whether the handlers are attached, so repeated OnEnable calls add them only once
        /// and OnDisable removes them only if they were added.
        /// </summary>
        bool bInitDelegate = false;

        /// <summary>
        /// Replies wait here until Update handles them.
        /// </summary>
        List<Message> messageList = new List<Message>();

        void Awake()
        {
            // Awake runs before OnEnable, so initNetWork is called before OnEnable touches
            // sclient.
            initNetWork();
        }

		void OnEnable () 
		{
			if(!bInitDelegate)
			{
                bInitDelegate = true;
				sclient.CallBack_recharge_success_Event += dataCallback;
				sclient.CallBack_request_recharge_Event += dataCallback;
			}
		}

		void OnDisable()
		{
			if(bInitDelegate)
			{
				sclient.CallBack_recharge_success_Event -= dataCallback;
				sclient.CallBack_request_recharge_Event -= dataCallback;
                bInitDelegate = false;
			}
		}

		void Start () {
			// Start runs before the first Update, so this delegate is set before any queued
			// recharge-success message is handled.
			callback = WidgetMgr.getInstance().showRechargeSucceedWidget;
		}

        void Update()
        {
            // Only one message is handled per frame, so three queued replies take three frames to
            // clear.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                dataCallbackProcess(msg);
                messageList.Remove(msg);
            }
        }

        public void dataCallback(Message msg)
        {
            messageList.Add(msg);
        }

        public void dataCallbackProcess(Message msg)
        {
            // An unknown cid matches no case, but Update still removes the message.
            switch(msg.cid)
            {
                case 1003:
                    requestRechargeCallBack(msg.getJData());
                    break;
                case 105:
                    rechargeSuccessCallBack(msg.getJData());
                    break;
                case 108:
                    buyGoldMineSuccessCallBack(msg.getJData());
                    break;
            }
        }

        /**************************充值平台调用*****************************/

        public void doRecharge( int type,int amount)
        {
            // golded is sent as 0 when the caller leaves it out.
            doRecharge(type, amount, 0);
        }

        public void doRecharge(int type,int amount,int golded)
        {
            Hashtable data = new Hashtable();
            data.Add("amount", amount);
            data.Add("nature", type);
            data.Add("golded", golded);
            // The os field is always sent as "android", whatever platform the game runs on.
            data.Add("os", "android");
            sclient.send(1003, data);
        }

        /** 充值服务器请求充值 */
        public void requestRechargeCallBack(JsonData data)
        {
            string orderId = ConvertUtil.ToString(data["orderid"]);
            string uId = ConvertUtil.ToString(data["uid"]);
            string realAmount = ConvertUtil.ToString(data["amount"]);
            string nature = ConvertUtil.ToString(data["nature"]);

            try
            {
                // If there are no cameras, indexing the empty array throws, and the catch below
                // only logs it.
                SdkScript.pay(Camera.allCameras[0], uId, orderId, realAmount, nature);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /** 购买金矿成功 */
        public void buyGoldMineSuccessCallBack(JsonData data)
        {
            JsonData user = data["user"];
            long gold = ConvertUtil.ToInt64(user["gold"]);
            int crystal = ConvertUtil.ToInt32(user["crystal"]);

            int amount = ConvertUtil.ToInt32(data["amount"]);
            int days = ConvertUtil.ToInt32(data["days"]);

            // If no listener is set, the purchase values are dropped, but the VIP level below is
            // still applied.
            if(buy_goldmine_callback != null)
                buy_goldmine_callback(gold, crystal, amount, days);
   

            // viplevel is optional in the reply and is applied only when the server sends it.
            if (data["viplevel"] != null)
            {
                int viplevel = ConvertUtil.ToInt32(data["viplevel"]);
                UserInfo.getInstance().setVipLevel(viplevel);
            }
        }


        /** 充值成功 */
        public void rechargeSuccessCallBack(JsonData data)
        {
            JsonData user = data["user"];
            long gold = ConvertUtil.ToInt64(user["gold"]);
            int crystal = ConvertUtil.ToInt32(user["crystal"]);

            int amount = ConvertUtil.ToInt32(data["amount"]);

            if(callback != null)
                callback(gold,crystal, amount);
            

            if (data["viplevel"] != null)
            {
                int viplevel = ConvertUtil.ToInt32(data["viplevel"]);
                UserInfo.getInstance().setVipLevel(viplevel);
            }
        }

        public delegate void CallBack_recharge_Delegate(long gold, int crystal, int amount);

        public delegate void CallBack_Buy_GoldMine_Delegate(long gold, int crystal, int amount, int days);

    

        /// <summary>
        /// Network errors are ignored here.
        /// </summary>
        public override void netError()
        {
       
        }
	}
