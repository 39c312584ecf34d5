/*
 * Sends a broadcast message typed into the child input "broadcast_text" and handles the server's
 * answer. sendBroadcast checks the text and the count of prop 3. With props it sends at once;
 * without them it either offers to open the shop or, when no shop widget was found, asks to spend
 * crystals. exectueSend sends request 1002 and shows the loading widget. dataCallback queues the
 * reply and Update handles it: it refreshes the user info, prop count and input, shows tips for
 * known failure codes and hides the loading widget. Socket events are subscribed on enable and
 * removed on disable.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SYNEVAN
{
    public class SendBroadcastWidget : YZSocket.AbstractNetCallback
    {
        /// <summary>
        /// Optional; shown while a 1002 request is pending and hidden on any 1002 reply or on
        /// disable.
        /// </summary>
        public GameObject loadingWidget;
        private Transform inputContent;
        private bool bInitDelegate;
        /// <summary>
        /// Looked up once under transform.root; when it is absent, sendBroadcast takes the crystal
        /// path instead of offering the shop.
        /// </summary>
        private SwitchWidget shopWidget;
        private bool bInitControl;
        /// <summary>
        /// Filled by dataCallback and drained one per frame. Update does not run while the widget
        /// is disabled, so messages still queued then are handled after it is enabled again.
        /// </summary>
        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

        #region unity event
        void Awake()
        {
            if (inputContent == null)
            {
                // Awake runs before OnEnable, so the input is already found when OnEnable clears
                // it.
                inputContent = transform.FindChild("broadcast_text");
            }
        }
        // Use this for initialization
        void Start()
        {

        }
        // Update is called once per frame
        void Update()
        {
            if (messageList.Count > 0)
            {
                YZSocket.Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        private void handleUIMessage(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case 1002:
                    sendBroadcastCallback(msg.getJData());
                    // The loading widget is hidden after every 1002 reply, whatever its code.
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
            }
        }
        #endregion

        #region

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                YZSocket.Constant.callBack_Disconnect += new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                YZSocket.Constant.callBack_Connect += new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                initNetWork();
                sclient.CallBack_Send_Broadcast_Event += new YZSocket.Constant.CallBack_Send_Broadcast_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                sclient.CallBack_Send_Broadcast_Event -= new YZSocket.Constant.CallBack_Send_Broadcast_Delegate(dataCallback);
                YZSocket.Constant.callBack_Connect -= new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect -= new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = false;
            }
        }

        private void initControl()
        {
            shopWidget = Extends.findScript<SwitchWidget>(transform.root, "shop_widget");
        }
        #region
        private void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            addDelegate();
            if (inputContent != null)
            {
                // Each enable starts with an empty input.
                inputContent.GetComponent<UIInput>().value = string.Empty;
            }
        }
        private void OnDisable()
        {
            removeDelegate();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        #endregion

        #region implement AbstractNetCallback
        public override void netError()
        {
        }


        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }
        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {

        }
        public void dataCallback(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case 1002:
                    messageList.Add(msg);
                    break;
            }
        }
        #endregion
        #endregion
        public void sendBroadcast()
        {
            if (inputContent == null)
            {
                Debug.LogError(" the input control cann't find");
            }
            string strMsg = inputContent.GetComponent<UIInput>().value;
            if (string.IsNullOrEmpty(strMsg))
            {
                return;
            }
            // The count of prop 3 picks the path; only exactly 0 leads to the shop or crystal
            // branch.
            int propNum = AssetsInfo.getInstance().getpropNum(3);
            if (propNum == 0)
            {
                if (shopWidget != null)
                {
                    // Confirming opens the shop and switches it to tab 1; the message itself is
                    // not sent.
                    ConfirmWidget.query("您没有喇叭,无法发送消息哦!是否进入商场购买?", delegate(bool bOK) {
                        if (bOK)
                        {
                            shopWidget.showAndSwitchTo(1);
                        }
                    });
                }
                else
                {
                    long lTotal = UserInfo.getInstance().getCrystals();
                    if (lTotal > 0)
                    {
                        // strMsg is captured here, so the text sent is the one read when the
                        // button was pressed, even if the input changes before the user confirms.
                        ConfirmWidget.query("您没有喇叭,发送消息将花费1黄钻,立即发送?", delegate(bool bOK)
                        {
                            if (bOK)
                            {
                                exectueSend(strMsg);
                            }
                        });
                    }
                    else
                    {
                        TipsWidget.showTip("您的喇叭或黄钻不足,发送广播失败!");
                    }
                    
                }
                return; 
            }
            exectueSend(strMsg);
        }

        /// <summary>
        /// No checks happen here; the caller has already rejected empty text.
        /// </summary>
        private void exectueSend(string strMsg)
        {
            Hashtable ht = new Hashtable();
            ht.Add("msg", strMsg);
            sclient.send(1002, ht);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        /// <summary>
        /// 发送广播回调
        /// </summary>
        /// <param name="data"></param>
        public void sendBroadcastCallback(JsonData data)
        {
            // A reply without "code" changes nothing here, but handleUIMessage still hides the
            // loading widget.
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            // Code -98 shows a shortage tip, 1 and -303 are treated as success, and -307 shows a
            // ban tip; any other code shows nothing.
            if (code == -98)
            {
                TipsWidget.showTip("广播发送失败，您没有足够的道具或黄钻");
            }
            else if (code == 1 || code == -303)
            {
                if (data["user"] != null)
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }
                // Both success codes refresh the user from "user" and clear the input, but only
                // code 1 lowers the local prop-3 count by one; -303 leaves it unchanged.
                if (code == 1)
                {
                    AssetsInfo.getInstance().incrPropNum(3, -1);
                }
                if (inputContent != null)
                {
                    inputContent.GetComponent<UIInput>().value = string.Empty;
                }
            }
            else if (code == -307)
            {
                TipsWidget.showTip("您已被禁发广播消息，请稍候再试");
            }
        }
    }
}
