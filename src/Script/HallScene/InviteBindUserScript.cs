/*
 * Queues invite-binding replies from two socket events and handles one per frame in Update, so
 * reply handling runs in the frame loop and not inside the event callback. On each enable it
 * subscribes both events once and sends message 5016 with no data. A 5016 reply picks which
 * binding views are shown, and a 5015 reply answers the code submitted by Click_bind_invite. On a
 * 5015 reply it shows a tip for a known failure code, or on code 1 it shows the reward, updates
 * the user info and hides the input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;

public class InviteBindUserScript : AbstractNetCallback {

    public GameObject bindView;
    public GameObject inputView;

    public UILabel bindedLbl;
    public GameObject notBindView;

    public UIInput codeIpt;
    public SYNEVAN.ExchangeRewardScript rewardMgr;

    /// <summary>
    /// Makes sure the handlers are added only once per enable and removed only if they were added,
    /// so dataCallback never runs twice for one message.
    /// </summary>
    private bool bInitDelegate;
    private Message o;

    /// <summary>
    /// Filled by dataCallback and drained by Update, one message per frame, in arrival order.
    /// </summary>
    protected List<Message> messageList = new List<Message>();

    void Awake()
    {
        initNetWork();
    }
	
    void OnEnable()
    {
        if (!bInitDelegate)
        {
            bInitDelegate = true;
            sclient.CallBack_Invite_Bind_Event += dataCallback;
            sclient.CallBack_Invite_Bind_Info_Event += dataCallback;
        }
        // Sent on every enable, so the binding info is refreshed each time the panel opens.
        sclient.send(5016, new Hashtable());
    }
    void OnDisable()
    {
        if (bInitDelegate)
        {
            sclient.CallBack_Invite_Bind_Event -= dataCallback;
            sclient.CallBack_Invite_Bind_Info_Event -= dataCallback;
            bInitDelegate = false;
        }
    }
    public void dataCallback(Message message)
    {
        messageList.Add(message);
    }
	void Start () {

	}

    void Update()
    {
        if (messageList.Count > 0)
        {
            o = messageList[0];
            // Remove deletes the first equal entry, which here is the one at index 0.
            messageList.Remove(o);
            // The message is already removed, so a reply that throws is logged with its cid and
            // data and then dropped, not retried.
            try
            {
                dataCallbackProcess(o);
            }
            catch (System.Exception e)
            {
                Debug.Log(o.cid + " data: " + o.getJData());
                Debug.LogException(e);
            }
        }
    }
    private void dataCallbackProcess(Message msg)
    {
        int cid = msg.cid;
        switch (cid)
        {
            case 5016:
                this.bindInfo(msg.getJData());
                break;

            case 5015:
                this.bind(msg.getJData());
                break;
        }
    }

    /// <summary>
    /// Empty input shows a tip and sends nothing. Otherwise the text is sent as "code" in message
    /// 5015, and the reply reaches bind through Update.
    /// </summary>
    public void Click_bind_invite()
    {
        string code = codeIpt.value;
        if (string.IsNullOrEmpty(code))
        {
            SYNEVAN.TipsWidget.showTip("亲，邀请码还没写呢！");
            return;
        }
        Hashtable data = new Hashtable();
        data.Add("code", code);
        sclient.send(5015,data);
    }

    /// <summary>
    /// Acts only when code is 1. State 1 shows the input. State 2 shows the bound code (icode "X"
    /// puts "X" in bindedLbl) with the input hidden. Any other state shows notBindView instead.
    /// </summary>
    private void bindInfo(LitJson.JsonData data)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            int state = ConvertUtil.ToInt32(data["state"]);
            if (state == 1)
            {
                inputView.SetActive(true);
                bindView.SetActive(true);
            }
            else if (state == 2)
            {
                bindedLbl.text = ConvertUtil.ToString(data["icode"]);
                bindedLbl.gameObject.SetActive(true);
                inputView.SetActive(false);
                bindView.SetActive(true);
            }
            else
            {
                bindView.SetActive(false);
                notBindView.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Codes -518, -511, -516 and -510 each show their own tip and return. Code 1 is success. Any
    /// other code does nothing.
    /// </summary>
    private void bind(LitJson.JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == -518)
        {
            SYNEVAN.TipsWidget.showTip("亲，只有新注册的用户才能接受邀请哦！");
            return;
        }
        if (code == -511)
        {
            SYNEVAN.TipsWidget.showTip("啊呀！邀请码错了，重新输入吧！");
            return;
        }
        if (code == -516)
        {
            SYNEVAN.TipsWidget.showTip("对方已经邀请100人了，换一个邀请码吧！");
            return;
        }

        if (code == -510)
        {
            SYNEVAN.TipsWidget.showTip("亲，您的其他账号已接受过邀请了！");
            return;
        }
        if (code == 1)
        {

            rewardMgr.showWithJson(data["reward"]);

            // Reads the input as it is when the reply arrives, not the value that was sent.
            bindedLbl.text = codeIpt.value;
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson((data["user"] as LitJson.JsonData));
            bindedLbl.gameObject.SetActive(true);
            inputView.SetActive(false);
            return;
        }
    }
    #region Abstract members

    public override void netError()
    {
    }

    #endregion
}
