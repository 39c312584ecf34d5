/*
 * Lets the player send a friend request by user ID with a chosen gift and reports the server's
 * answer. addFriend validates the input, sends command 2002 with uid, fuid and giftid, and shows
 * the loading widget. dataCallback queues replies with that command ID. Update handles one queued
 * reply per frame, hiding the loading widget and turning the reply code into a tip or a recharge
 * prompt. Network subscriptions are added on enable and removed on disable, and bInitDelegate
 * guards them so each is made at most once at a time.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using System;
using System.Collections.Generic;

namespace SYNEVAN
{
public class AddFriendWidget : YZSocket.AbstractNetCallback
{
    public GameObject loadingWidget;
    public UIInput inputFriendID;
    
    // for add friend message
    private int nGiftID = 1;
    
    /// <summary>
    /// Replies are stored here by dataCallback and drained by Update, so UI handling runs inside
    /// Update rather than in the network callback.
    /// </summary>
    private List<Message> messageList = new List<Message>();
    private bool bInitDelegate = false;
	
	// Update is called once per frame
	void Update ()
    {
        // Only the first message is handled each frame, so a burst of replies is spread over
        // several frames in arrival order.
        if (messageList.Count > 0)
        {
            Message msg = messageList[0];
            handleUIMessage(msg);
            messageList.Remove(msg);
        }
	}

    private void addDelegate()
    {
        if (!bInitDelegate)
        {
            // initNetWork runs before subscribing, on the first enable and on every enable that
            // follows a disable.
            initNetWork();
            YZSocket.Constant.callBack_Connect += connectCallback;
            YZSocket.Constant.callBack_Disconnect += disconnectCallback;
            sclient.CallBack_Friend_Event += dataCallback;
            bInitDelegate = true;
        }
    }

    private void removeDelegate()
    {
        if (bInitDelegate)
        {
            YZSocket.Constant.callBack_Connect -= connectCallback;
            YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
            sclient.CallBack_Friend_Event -= dataCallback;
            bInitDelegate = false;
        }
    }

    void OnEnable()
    {
        addDelegate();
        // Clears the ID field each time the widget opens.
        resetUIData();
    }

    void OnDisable()
    {
        removeDelegate();
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(false);
        }
    }

    private void handleUIMessage(Message msg)
    {
        int cmdID = msg.cid;
        switch (cmdID)
        {
        // add friend
        case 2002:
            YZDebug.Log("add friend call back");
            addFriendCallback(msg.getJData());
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
            break;

        default:
            break;
        }
    }

    private void addFriendCallback(LitJson.JsonData data)
    {
        // A reply without a code is ignored. The loading widget is still hidden by handleUIMessage
        // after this returns.
        if (null == data || null == data["code"])
        {
            return;
        }

        int code = ConvertUtil.ToInt32(data["code"]);
        switch (code)
        {
            // Code 1 is success: the returned user data updates UserInfo and the ID field is
            // cleared. Codes not listed here show nothing.
            case 1:
                if (null != data["user"])
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }
                TipsWidget.showTip("添加成功");
                resetUIData();
                break;

            case -1000:
                TipsWidget.showTip("此ID已在您的好友列表中。");
                resetUIData();
                break;

            // Both codes report too few coins for the gift. The dialog opens the recharge widget
            // only when the player confirms.
            case -1001:
            case -99:
            {
                string strTips = string.Format("由于你的金币不足，无法赠送礼物，添加好友失败，是否立即充值？");
                ConfirmWidget.query(strTips, delegate(bool bOK)
                {
                    if (bOK)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
                break;
            }

            case -1002:
                TipsWidget.showTip("对不起，您查找的用户不存在。");
                break;

            case -1003:
            {
                string strTips = string.Format("添加好友失败，您的好友数量已达上限。充值并提升VIP等级可添加更多的好友");
                ConfirmWidget.query(strTips, delegate(bool bOK){
                    if (bOK)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
                break;
            }

            case -1200:
                TipsWidget.showTip("该玩家是您的仇人，请先解除仇人关系。");
                break;
        }
    }

    private void resetUIData()
    {
        if (inputFriendID != null)
        {
            inputFriendID.value = string.Empty;
        }
    }

    public void addFriend()
    {
        string strFriendID = inputFriendID.value;
        if (string.IsNullOrEmpty(strFriendID))
        {
            TipsWidget.showTip("请输入要添加的用户ID");
            return;            
        }

        // This is a plain string comparison, so an input equal to the user's own ID as text is
        // refused.
        string strUserID = UserInfo.getInstance().getUserId().ToString();
        if (strFriendID.CompareTo(strUserID) == 0)
        {
            TipsWidget.showTip("不能添加自己为好友");
            return;
        }

        Hashtable data = new Hashtable();
        data.Add("uid", UserInfo.getInstance().getUserId());
        data.Add("fuid", strFriendID);
        data.Add("giftid", nGiftID);

        // uid is sent as the value getUserId returns, while fuid is the raw input string.
        sclient.send(2002, data);

        if (loadingWidget != null)
        {
            // Stays visible until handleUIMessage processes the 2002 reply or the widget is
            // disabled.
            loadingWidget.SetActive(true);
        }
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

    // ----------------------------------------------------------------------
    // listener
        public override void netError()
    {
    }

    public void connectCallback(bool success, Erro_Socket error, string exception)
    {
    }

    public void disconnectCallback(bool success, Erro_Socket error, string exeption)
    {
    }

    public void dataCallback(Message msg)
    {
        int cmdID = msg.cid;
        switch (cmdID)
        {
        // add friend
        case 2002:
            // Only add-friend replies are queued; other command IDs are dropped here.
            messageList.Add(msg);
            break;

        default:
            break;
        }
    }
};
}
