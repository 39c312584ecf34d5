/*
 * Runs a friend request that comes with a gift: the caller sets the target friend, the player
 * picks a gift, and the request is sent to the socket server as command 2002. Replies with that
 * command arrive through dataCallback, are queued, and are handled one per frame in Update. The
 * handler decodes the result code, updates the local user, notifies the listener object on
 * success, and shows tips or recharge prompts on failure. Enabling the object subscribes the
 * callbacks and disabling it unsubscribes them, so replies are only received while the widget is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
    public class AddFriendGiftChooseWidget : AbstractNetCallback
    {
        /// <summary>
        /// Gift id sent with the request. It starts at 1, only the select methods change it, and it
        /// is not reset when the widget is closed and reopened, so the last choice carries over.
        /// </summary>
        private int nGiftID = 1;
        private long m_nFriendID;
        public GameObject loadingWidget;

        /// <summary>
        /// 异步消息
        /// </summary>
        private List<Message> messageList = new List<Message>();

        private bool bInitDelegate = false;
        private GameObject eventListener = null;

        #region send and receive data
        #region 添加或移除消息
        private void addDelegate()
        {
            // The flag keeps repeated OnEnable calls from adding the same handlers twice, which
            // would queue every reply twice.
            if (!bInitDelegate)
            {
                //连接回调
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                // initNetWork runs before sclient's event is used, and the flag is set only after
                // all three subscriptions succeed.
                initNetWork();
                sclient.CallBack_Friend_Event += dataCallback;

                bInitDelegate = true;
            }
        }
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                //连接回调
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Friend_Event -= dataCallback;
                bInitDelegate = false;
            }
        }
        #endregion
        /// <summary>
        /// Subscribing on enable and unsubscribing on disable means replies that arrive while the
        /// widget is hidden are dropped.
        /// </summary>
        private void OnEnable()
        {
            addDelegate();
        }
        private void OnDisable()
        {
            removeDelegate();
        }
        /// <summary>
        /// 接收消息回调
        /// </summary>
        /// <param name="msg"></param>
        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                // Only command 2002 is queued, and other commands on the friend event are ignored.
                // The actual UI work is done later in Update.
                case 2002:
                    messageList.Add(msg);
                    break;
            }
        }
        void Update()
        {
            // Handles at most one queued reply per frame. Update does not run while the object is
            // inactive, so anything still queued waits until the widget is enabled again.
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
                case 2002:
                    {
                        YZDebug.Log("add friend call back");
                        addFriendCallback(msg.getJData());
                        // The widget closes and the loading indicator hides after every 2002
                        // reply, whatever its code, including replies with no code at all.
                        this.gameObject.SetActive(false);
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
            }
        }
        #endregion 



        /// <summary>
        /// 礼物赠送界面,
        /// </summary>
        /// <param name="nFriendID"></param>
        public void setFriendID(long nFriendID, GameObject listener)
        {
            // Must be called before addFriend. Otherwise fuid is sent as 0 and no listener gets
            // the success notice.
            m_nFriendID = nFriendID;
            eventListener = listener;
        }
        /// <summary>
        /// 选择鲜花
        /// </summary>
        public void selectflower()
        {
            nGiftID = 1;
        }
        /// <summary>
        /// 选择跑车
        /// </summary>
        public void selectCar()
        {
            nGiftID = 5;
        }
        /// <summary>
        /// 选择游艇
        /// </summary>
        public void selectShip()
        {
            nGiftID = 6;
        }
        /// <summary>
        /// 赠送礼物并添加好友
        /// </summary>
        public void addFriend()
        {
            Hashtable data = new Hashtable();
            data.Add("uid", UserInfo.getInstance().getUserId());//用户ID
            data.Add("fuid", m_nFriendID);//要加的好友的唯一ID
            data.Add("giftid", nGiftID);
            // The reply comes back on the same command number through dataCallback. The loading
            // widget stays visible until handleUIMessage hides it.
            sclient.send(2002, data);
            //添加好友需要存储服务器处理，http调用方式比较耗时，需要提示用户等待
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }


        private void addFriendCallback(LitJson.JsonData data)
        {
            // A reply with no data or no code shows no tip, but the caller still closes the
            // widget.
            if (data == null || data["code"] == null)
            {
                return;
            }
            int nCode = ConvertUtil.ToInt32(data["code"]);
            if(nCode == 1)
            {
                //更新玩家的当前信息
                if (data["user"] != null)
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }
                // Defaults to 0 when the server omits cansend, so the listener always gets an int.
                int nLeftTimes = 0;
                if (data["cansend"] != null)
                {
                    nLeftTimes = ConvertUtil.ToInt32(data["cansend"]);
                }
                //通知好友列表添加新好友
                if (eventListener != null)
                {
                    // DontRequireReceiver lets the listener have no addFriendSucceed method
                    // without Unity logging an error.
                    eventListener.SendMessage("addFriendSucceed", nLeftTimes, SendMessageOptions.DontRequireReceiver);
                }
                TipsWidget.showTip("添加成功");
            }
            else if(nCode == -1000)
            {
                TipsWidget.showTip("此ID已在您的好友列表中。");
            }
            else if(nCode == -1001 || nCode == -99)
            {
                string msg = string.Format("由于你的金币不足，无法赠送礼物，添加好友失败，是否立即充值？");
                ConfirmWidget.query(msg, (bool bOK) =>
                {
                    if (bOK)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
            else if(nCode == -1002)
            {
                TipsWidget.showTip("对不起，您查找的用户不存在。");
            }
            else if(nCode == -1003)
            {
                string msg = string.Format("添加好友失败，您的好友数量已达上限。充值并提升VIP等级可添加更多的好友");
                ConfirmWidget.query(msg, (bool bOK) =>
                {
                    if (bOK)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
        }

        #region implements of AbstractNetCallback
        /// <summary>
        /// Left empty: network errors produce no UI reaction in this widget.
        /// </summary>
        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }
        public void disconnectCallback(bool success, Erro_Socket error, string exeption)
        {

        }
        #endregion
        /// <summary>
        /// 关闭界面
        /// </summary>
        public void close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
