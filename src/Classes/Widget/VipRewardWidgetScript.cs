/*
 * Drives the VIP daily-reward panel: shows today's gold and points, the perks of the next VIP
 * tier, and a claim button. OnEnable binds the socket handlers and the VIP-level listener, then
 * runs init. init fills the labels from UserInfo and a local SQLite vip table, then sends request
 * 5203. datacallback only queues replies with code 5001 or 5203 into messageList, and Update
 * handles them later, so UI changes happen in Update rather than inside the socket callback.
 * LoginPrizeInfo.m_nGetVip is the shared "already claimed" flag that decides whether the claim
 * button is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SYNEVAN;
using YZSocket;
using Mono.Data.Sqlite;

public class VipRewardWidgetScript : AbstractNetCallback
{
    #region cocos control

    public GameObject noneVipUser;
    public GameObject vipUser;

    public UILabel labRewardGoldNum;
    public UILabel labRewardPointNum;
    public UILabel labNextVip;
    public UILabel labNextVipContent;
    public UIButton btnGetReward;

    public UIButton butVipHelp;
    public SYNEVAN.SwitchWidget helpWidget;

    public UILabel labVipCurr;
    public UILabel labVipNext;

    public UIScrollBar barProgress;

    #endregion

    #region public data

    public GameObject loadingWidget;

    #endregion
    /// <summary>
    /// Queue filled by datacallback and drained by Update, one message per frame, oldest first.
    /// </summary>
    protected List<Message> messageList = new List<Message>();

    #region  API

    /// <summary>
    /// Taken from the "finish" field of the 5203 reply; it decides which text the claim-success tip
    /// shows.
    /// </summary>
    private bool m_bFinish = false;
    #endregion
    #region system

    void Awake()
    {
        // OnEnable calls initNetWork again whenever its delegates are not yet bound.
        initNetWork();
    }

    void Start()
    {
        EventDelegate delegate_helpicon = new EventDelegate(this, "showVipHelp");
        butVipHelp.onClick.Add(delegate_helpicon);
    }
    // Update is called once per frame
    void Update()
    {
        // Only one message is handled per frame, so a burst of replies is spread over several
        // frames.
        if (messageList.Count > 0)
        {
            Message msg = messageList[0];
            handleUIMessage(msg);
            messageList.Remove(msg);
        }
    }

    #endregion
    #region 

    /// <summary>
    /// Keeps the socket handlers from being added twice across enable cycles; OnDisable removes
    /// them and clears this flag.
    /// </summary>
    private bool bInitDelegate = false;

    /// <summary>
    /// Runs on every enable and on every kVipLevelChange event. It leaves the claim button disabled
    /// and the amounts at zero until the 5203 reply arrives.
    /// </summary>
    void init()
    {
        LoginPrizeInfo prize_info = LoginPrizeInfo.getInstance();
        int nVipLevel = UserInfo.getInstance().getVipLevel();
        if (nVipLevel > 0)
        {
            noneVipUser.SetActive(false);
            vipUser.SetActive(true);
            btnGetReward.isEnabled = false;
            labRewardGoldNum.text = string.Format("日领[{0}]{1}[-]金币", "ffff00", 0);
            labRewardPointNum.text = string.Format("日领[{0}]{1}[-]积分", "ffff00", 0);

        }
        else
        {
            noneVipUser.SetActive(true);
            vipUser.SetActive(false);
        }
        UserInfo info = UserInfo.getInstance();
        long lVipMoney = info.getVipMoney();
        string strDesc = string.Format("再充值{0}元即可享受以下特权", lVipMoney);
        // Level 18 is treated as the top tier, so the top-up prompt is replaced by a status line.
        if (nVipLevel == 18)
        {
            strDesc = string.Format("你是尊贵的VIP{0}用户,可享受以下特权", nVipLevel);
        }
        labNextVip.text = strDesc;
        labNextVipContent.text = string.Empty;
        
        // Clamp keeps the queried tier between 1 and 18: level 0 shows tier 1, and level 18 (18 +
        // 1 = 19) shows tier 18 again.
        int nNext = nVipLevel + 1;
        nNext = Mathf.Clamp(nNext, 1, 18);



        if (labVipCurr != null)
        {
            labVipCurr.text = string.Format("VIP{0}", nVipLevel);
        }
        if (labVipNext != null)
        {
            labVipNext.text = string.Format("VIP{0}", nNext);
        }
        if (barProgress != null)
        {
            barProgress.barSize = info.getVipPrecent();
        }
        // Columns are read by index 0 to 3 below, so their order here must match those reads.
        string sql = string.Format("select day_gold,day_points,bank_limit,friend_limit from vip where vip_level={0}", nNext);
        YZAccessDB.QueryTask(sql, delegate(SqliteDataReader sdr)
        {
            // Each row overwrites the label, so the last row wins. If a row fails to read, the
            // error is logged and the label keeps its previous text.
            while (sdr != null && sdr.Read())
            {
                try
                {
                    // bank_limit is multiplied by 10000 before addUnit formats it.
                    labNextVipContent.text =
                        "1.每天赠送金币" + sdr.GetInt64(0).ToString().addUnit() + "\n" +
                        "2.每天赠送积分" + sdr.GetInt64(1).ToString() + "分\n" +
                        "3.钱包上限增加至" + ((sdr.GetInt64(2)*10000).addUnit()) + "\n" +
                        "4.好友上限增加至" + sdr.GetInt16(3).ToString() + "人";
                }
                catch (System.Exception e)
                {
                    YZDebug.Log("query task vip_level failed!\n" + e.ToString());
                }
            }
        });

        // Each init ends by requesting fresh reward info, which shows the loading widget until the
        // reply is handled.
        getVipRewardInfo();
    }
    void showVipHelp()
    {
        helpWidget.showAndSwitchTo(2);
    }

    /// <summary>
    /// Must handle the same codes that datacallback lets into the queue.
    /// </summary>
    void handleUIMessage(Message msg)
    {
        switch (msg.cid)
        {
            case 5001:
                getRewardSuccess(msg);
                break;
            case 5203:
                getVipRewardInfoCallback(msg);
                break;
            default:
                break;
        }
    }


    public void setBroadCast(string name)
    {

    }
    
    /// <summary>
    /// The level listener is re-added on every enable, paired with its removal in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        UserInfo.addEventListener(UserInfoEvent.kVipLevelChange, init);
        if (!bInitDelegate)
        {
            YZSocket.Constant.callBack_Connect += connectCallback;
            YZSocket.Constant.callBack_Disconnect += disconnectCallback;
            initNetWork();
            sclient.CallBack_Login_Prize_Event += datacallback;
            bInitDelegate = true;
        }

        init();
    }
    private void OnDisable()
    {
        UserInfo.removeEventListener(UserInfoEvent.kVipLevelChange, init);
        if (bInitDelegate)
        {
            YZSocket.Constant.callBack_Connect -= connectCallback;
            YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
            sclient.CallBack_Login_Prize_Event -= datacallback;
            bInitDelegate = false;
        }
    }
    public override void netError()
    {

    }
    public void connectCallback(bool success, Erro_Socket error, string exception)
    {

    }

    public void disconnectCallback(bool success, Erro_Socket error, string exception)
    {

    }

    /// <summary>
    /// Replies with any code other than 5001 or 5203 are dropped here and never reach the UI.
    /// </summary>
    public void datacallback(Message msg)
    {
        switch (msg.cid)
        {
            case 5001:
            case 5203:
                messageList.Add(msg);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the reply to a claim. Code 1 means success, -200 means already claimed today, and
    /// any other code shows tip 0. If data or its code is missing, the method returns early and the
    /// tips notification is skipped.
    /// </summary>
    void getRewardSuccess(Message msg)
    {
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(false);
        }

        LitJson.JsonData data = msg.getJData();
        long lGold = 0;
        long lPoint = 0;

        if (data == null || data["code"] == null)
            return;

        SYNEVAN.UserInfo info = SYNEVAN.UserInfo.getInstance();
        LoginPrizeInfo prize_info = LoginPrizeInfo.getInstance();
        int msgCode = data["code"].ToInt32();

        if (msgCode == 1)
        {
            if (data["result"] != null)
            {
                LitJson.JsonData result = data["result"];
                if (result["gold"] != null)
                {
                    lGold = result["gold"].ToInt64();
                }
                if (result["score"] != null)
                {
                    lPoint = result["score"].ToInt64();
                }
            }
            if (data["user"] != null)
            {
                info.updateUserInfoByJson(data["user"]);
            }

            // Marking the reward as claimed before initButtonState makes that call disable the
            // button.
            prize_info.m_nGetVip = 1;

            initButtonState();
            string strPrize = string.Format("领取奖励成功\r\n您获得[fff100][金币+{0}][积分+{1}][-]", lGold, lPoint);
            // When the day's task is not finished, a fixed message replaces the one listing the
            // gold and points.
            if (!m_bFinish)
            {
                strPrize = string.Format("领取奖励成功,今天多多玩牌,明天即可领取到今天奖金的5倍哟!");
            }
            SYNEVAN.TipsWidget.showTip(strPrize);
        }
        else if (msgCode == -200)
        {
            prize_info.m_nGetVip = 1;
            initButtonState();
            SYNEVAN.TipsWidget.showTip("您今天已经领取过奖励了哦，明天再来看看吧！");
        }
        else
        {
            SYNEVAN.TipsWidget.showTip(0);
        }
        NewTipsManager.notifyTipsEvent(NewTipsEvent.kVipRewardTips);
    }

    void getVipRewardInfo()
    {
        SYNEVAN.UserInfo info = SYNEVAN.UserInfo.getInstance();
        Hashtable ht = new Hashtable();
        ht.Add("uid", info.getUserId());
        sclient.send(5203, ht);
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(true);
        }
    }
    void getVipRewardInfoCallback(Message msg)
    {
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(false);
        }
        LitJson.JsonData data = msg.getJData();

        // A missing field or any code other than 1 leaves the amounts at zero and the button
        // disabled as init set them.
        if (data == null || data["code"] == null || data["result"] == null)
            return;

        int msgCode = data["code"].ToInt32();

        if (msgCode != 1)
            return;

        LitJson.JsonData result = data["result"];
        long lGold = 0;
        if (result["gold"] != null)
        {
            lGold = result["gold"].ToInt64();
        }
        long lPoint = 0;
        if (result["score"] != null)
        {
            lPoint = result["score"].ToInt64();
        }
        m_bFinish = false;
        if (data["finish"] != null)
        {
            m_bFinish = data["finish"].ToBoolean();
        }

        LoginPrizeInfo prize_info = LoginPrizeInfo.getInstance();
        // The button is enabled only if today's reward has not been claimed yet.
        if (prize_info.m_nGetVip == 0)
        {
            btnGetReward.isEnabled = true;
        }

        // lGold and lPoint are both passed through addUnit for display.
        labRewardGoldNum.text = string.Format("日领[{0}]{1}[-]金币", "ffff00", lGold.addUnit());
        labRewardPointNum.text = string.Format("日领[{0}]{1}[-]积分", "ffff00", lPoint.addUnit());
    }
    /// <summary>
    /// Only changes the button for VIP users; for non-VIP users the button is left as it is.
    /// </summary>
    void initButtonState()
    {
        UserInfo info = UserInfo.getInstance();
        int nVipLevel = info.getVipLevel();
        if (nVipLevel > 0)
        {
            bool bGetVipPrize = LoginPrizeInfo.getInstance().m_nGetVip == 1;
            btnGetReward.isEnabled = !bGetVipPrize;
        }
    }
    //vip奖励
    public void Click_get_vip_reward()
    {
        // Claims today's reward by sending request 5001 with the user id; getRewardSuccess handles
        // the reply.
        SYNEVAN.UserInfo info = SYNEVAN.UserInfo.getInstance();
        Hashtable ht = new Hashtable();
        ht.Add("uid", info.getUserId());
        sclient.send(5001, ht);
        if (loadingWidget != null)
        {
            loadingWidget.SetActive(true);
        }
    }
    #endregion
}
