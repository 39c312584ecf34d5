/*
 * Sends one gift to a chosen user and shows the result. setUserTo sets the recipient first;
 * giveGiftToUser then shows the loading widget and sends the request. The reply reaches
 * dataCallback and is queued, and Update hands it to handleUIMessage, which applies it through
 * giveGiftCallback and hides the loading widget. Handlers are attached in OnEnable and detached in
 * OnDisable, while initNetWork runs once in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using YZSocket;

namespace SYNEVAN
{

    public class GiveGiftWidget : AbstractNetCallback
    {

        public GameObject loadingWidget;
        public GameObject tipsWidget;
        public GameObject recommandRechargeWidget;

        /// <summary>
        /// Recipient id sent as "fuid"; it stays 0 until setUserTo is called.
        /// </summary>
        long m_nUserTo;

        private bool bInitDelegate = false;

        /// <summary>
        /// Replies queued by dataCallback; Update handles the front one each frame.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        // Use this for initialization
        void Awake()
        {
            if (loadingWidget == null)
            {
                UnityEngine.Debug.LogError("didn't set the loading widget in giveGiftWidget");
            }

            initNetWork();
        }


        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// Any message other than 3013, the id giveGiftToUser sends, is ignored. For a 3013 reply
        /// the loading widget is hidden even when its data is missing or its code matches no
        /// branch.
        /// </summary>
        void handleUIMessage(Message msg)
        {
            if (msg.cid != 3013)
            {
                return;
            }

            giveGiftCallback(msg.getJData());

            //close loading panel
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

        }

        void giveGiftCallback(JObject data)
        {
            if (data == null)
            {
                return;
            }

            JToken valueToken = null;
            if (!data.TryGetValue("code", out valueToken))
            {
                return;
            }

            int nCode = Convert.ToInt16(valueToken.ToString());

            // Without a tips widget no branch runs, so the recharge prompt and the UserInfo update
            // are skipped too.
            if (tipsWidget == null)
            {
                return;
            }

            TipsWidget tipsWidget_ = tipsWidget.GetComponent<TipsWidget>();

            // Code -114 shows the gift-missing tip. Code -99 sets the text on the recharge prompt
            // and shows it, but only when that widget is set. Code 1 shows the success tip and
            // reloads UserInfo from the reply's user object. Any other code leaves the panel
            // unchanged apart from the hidden loading widget.
            if (nCode == -114)
            {
                // 礼物不存在
                tipsWidget_.giftNotExist();
            }
            else if (nCode == -99 && recommandRechargeWidget != null)
            {
                // 你的金币不足，赠送礼物失败，是否立即充值？
                RecommandRechargeWidget rechargeWidget = recommandRechargeWidget.GetComponent<RecommandRechargeWidget>();
                rechargeWidget.setDesc("由于你的金币不足，赠送礼物失败，是否立即充值？");
                recommandRechargeWidget.SetActive(true);
            }
            else if (nCode == 1)
            {
                tipsWidget_.giveGiftToUserSucceed();

                if (data.TryGetValue("user", out valueToken))
                {
                    UserInfo.getInstance().updateUserInfoByJson(valueToken);
                }

            }

        }

        /******************* the call back function for net ***********/
        void AddDelegate()
        {
            // bInitDelegate keeps repeated OnEnable calls from attaching the same handlers twice;
            // removeDelegate clears it, so the next enable attaches them again.
            if (!bInitDelegate)
            {
                sclient.CallBack_Send_Gift_Event += new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                sclient.CallBack_Send_Gift_Event -= new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            AddDelegate();
        }

        void OnDisable()
        {
            removeDelegate();
        }

        public void close()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The gift id is the item's name with "gift" removed and is sent as a string, so an item
        /// named "gift7" sends "7". The loading widget is shown before sending and hidden when the
        /// reply is handled.
        /// </summary>
        public void giveGiftToUser(GameObject giftItem)
        {
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }

            string sName = giftItem.name;

            sName = sName.Replace("gift", string.Empty);

            Hashtable msgReq = new Hashtable();
            msgReq.Add("fuid", m_nUserTo);
            msgReq.Add("giftid", sName);
            sclient.send(3013, msgReq);
        }

        public void setUserTo(long nUserTo)
        {
            m_nUserTo = nUserTo;
        }

        /**************************** net callback ***********************/
        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, String exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, String exception)
        {
        }


        /// <summary>
        /// Only queues reply 3013; UI changes wait for Update.
        /// </summary>
        public void dataCallback(Message msg)
        {
            if (msg.cid == 3013)
            {
                messageList.Add(msg);
            }
        }
    }
}
