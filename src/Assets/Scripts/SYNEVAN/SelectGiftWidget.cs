/*
 * Gift picker used when adding a friend. The select methods set the gift id, and addFriend sends
 * request 2002 with the current user, the target user and that id, then shows the loading widget.
 * dataCallback only queues replies with cid 2002, and Update handles one queued reply per frame:
 * it closes the dialog and the loading widget and shows a tip or a recharge prompt based on the
 * reply code. The network subscriptions exist only while the object is enabled, so a reply that
 * arrives after it is hidden is not queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class SelectGiftWidget : AbstractNetCallback
    {
        /// <summary>
        /// Gift id sent with the request; it defaults to 1, the same value that selectflower sets.
        /// </summary>
        int nGiftID  = 1;
        /// <summary>
        /// Prevents a second subscription when OnEnable runs again, and an unsubscribe when nothing
        /// was added.
        /// </summary>
        private bool bInitDelegate = false;
        private long m_nUserTo = 0;
        public GameObject loadingWidget;
        public GameObject tipsWidget;
        public GameObject recommandRechargeWidget;
        private List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();
                sclient.CallBack_Friend_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -=  connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Friend_Event -= dataCallback;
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
        }

        void Awake()
        {
            if(loadingWidget == null || tipsWidget == null)
            {
                Debug.LogError("there are some object no to set");
            }
        }
        void Start()
        {
        }

        void Update()
        {
            // Only one message is handled per frame; the rest wait for later frames in arrival
            // order.
            if(messageList.Count > 0)
            {
                YZSocket.Message msg  = messageList[0];
                handleUIMessage(msg);
                // Remove drops the first matching entry, which is the one just handled at index 0.
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// Target user id, sent as "fuid"; it stays 0 until it is set.
        /// </summary>
        public void setUserTo(long nUserTo)
        {
            m_nUserTo = nUserTo;
        }

        public void selectflower()
        {
            nGiftID = 1;
        }
		
		public void selectCar()
		{
			nGiftID = 5;
		}
		
		public void selectShip()
		{
			nGiftID = 6;
		}

        public void addFriend()
        {
            Hashtable table = new Hashtable();
            table.Add("uid",UserInfo.getInstance().getUserId());

            table.Add("fuid",m_nUserTo);
            table.Add("giftid",nGiftID);
            // Request id 2002 matches the case that dataCallback and handleUIMessage look for.
            sclient.send(2002,table);
            if(loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        public override void netError()
        {
        }

        public void connectCallback(bool success,Erro_Socket error,string exception)
        {
        }
        public void disconnectCallback(bool success,Erro_Socket error,string exeption)
        {
        }

        public void dataCallback(YZSocket.Message msg)
        {
            int nCommand = msg.cid;
            // Messages with any other cid are dropped without being queued.
            switch(nCommand)
            {
            case 2002:
            {
                messageList.Add(msg);
            }
                break;
            }
        }

        private void handleUIMessage(YZSocket.Message msg)
        {
            int nCommand = msg.cid;
            switch(nCommand)
            {
            case 2002:
            {
                // The dialog and loading widget are hidden for every 2002 reply, including replies
                // whose code shows no feedback.
                addFriendCallback(msg.getJData());
                this.gameObject.SetActive(false);
                if(loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
            }
            break;
            }
        }

        private void addFriendCallback(JObject data)
        {
            JToken jtoken = null;
            if(data == null)
                return;
            if(!data.TryGetValue("code",out jtoken))
                return;
            // The code is parsed from the token's string form as a 16-bit integer; -1003 through
            // -1000 and -99 all fit.
            int code = Convert.ToInt16(jtoken.ToString());
            // Without the tips widget, no outcome is shown, not even the recharge prompts.
            if(tipsWidget == null)
                return;
            TipsWidget tipsscript = tipsWidget.GetComponent<TipsWidget>();
            // On success, a "user" object in the reply, when present, refreshes the local user
            // info before the success tip. Codes not listed below produce no feedback.
            if(code == 1)
            {
                if(data.TryGetValue("user",out jtoken))
                {
                    UserInfo.getInstance().updateUserInfoByJson(jtoken);
                }
                tipsscript.addFriendSuccess();
            }
            else if(code == -1000)
            {
                tipsscript.alreadyFriends();
            }else if(code == -1001  || code == -99)
            {
                if(recommandRechargeWidget != null)
                {
                    RecommandRechargeWidget rechargescript = recommandRechargeWidget.GetComponent<RecommandRechargeWidget>();
                    rechargescript.setDesc("由于你的金币不足，无法赠送礼物，添加好友失败，是否立即充值？");
                    recommandRechargeWidget.SetActive(true);
                }
                
            }
            else if(code == -1002)
            {
                tipsscript.userNotExist();
            }
            else if(code == -1003)
            {
                if(recommandRechargeWidget != null)
                {
                    RecommandRechargeWidget rechargescript = recommandRechargeWidget.GetComponent<RecommandRechargeWidget>();
                    rechargescript.setDesc("添加好友失败，您的好友数量已达上限。充值并提升VIP等级可添加更多的好友");
                    recommandRechargeWidget.SetActive(true);
                }
            }
        }

        public void close()
        {
			this.gameObject.SetActive(false);
        }

    }
}
