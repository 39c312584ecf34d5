/*
 * Runs a panel where the player either buys a time-limited subscription or, while it has days
 * left, claims a daily gold reward. Server replies come in through datacallback, which only queues
 * them; Update then handles one queued message per frame and sends cid 5100 to getRewardSucces. A
 * successful purchase reaches the panel through the recharge manager calling rechargeSuccess,
 * which sets the remaining days and switches the views. Whether today's reward is already claimed
 * is kept in PlayerPrefs under "goldmine_get_" plus the user id, holding the date string from
 * UserInfo.getDate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;

public class GoldmineWidgetScript : AbstractNetCallback 
{

    private bool bInitControl;

    public GameObject buyView;

    public GameObject timeView;

    public UILabel dayLbl;

    public systemRechargeScript rechargeMgr;

    public GoldmineButton goldMineBtn;

    public UIButton getBtn;

    private List<Message> messageList = new List<Message>();

    public UIButton showDescBtn;

    public UILabel descLbl;



    private bool bInitDelegate;

    private Message o;

	/// <summary>
	/// Each flag makes its setup run once. bInitDelegate is cleared in OnDisable, so the server
	/// event is subscribed again on every enable. bInitControl is never cleared, so the click
	/// handler is added only once.
	/// </summary>
	void OnEnable () 
	{
        if (!bInitDelegate)
        {
            initNetWork();
            sclient.CallBack_Get_Goldmine_Event += datacallback;
            bInitDelegate = true;
        }
        if (!bInitControl)
        {
            initControl();
            bInitControl = true;
        }       
	}

    void OnDisable()
    {
        if (bInitDelegate)
        {
            sclient.CallBack_Get_Goldmine_Event -= datacallback;
            bInitDelegate = false;
        }
    }

    void Awake()
    {
        // The purchase callback is wired in Awake, so it is in place before any recharge started
        // from this panel can finish.
        rechargeMgr.buy_goldmine_callback = rechargeSuccess;
        initNetWork();
    }

    void Start()
    {
        int uid = SYNEVAN.UserInfo.getInstance().getUserId();
        string key = PlayerPrefs.GetString("goldmine_get_" + uid);
        // The button stays enabled unless the stored date equals today's, for example when a claim
        // already succeeded earlier today, even before a restart.
        getBtn.isEnabled = key != SYNEVAN.UserInfo.getDate();
        int vip = SYNEVAN.UserInfo.getInstance().getVipLevel();
        // The bonus shown is (vip + 1) * 50000, so VIP 2 shows 150000.
        descLbl.text = string.Format("[fff400]连续30天内,破产保护金币x10倍[-][ffffae]\n(您当前VIP{0}，破产时可奖励金币{1})[-]", vip, (vip + 1) * 50000);
    }

    void Update()
    {      
        // Only one queued message is handled per frame. A burst of replies is spread over several
        // frames.
        if (messageList.Count > 0)
        {
            o = messageList[0];
            messageList.Remove(o);
            try
            {
                dataCallbackProcess(o);
            }
            catch (System.Exception e)
            {
                // The message was already removed before processing, so a failing message is
                // logged and dropped, not retried.
                Debug.Log(o.cid + " data: " + o.getJData());
                Debug.LogException(e);
            }
        }
    }
    void initControl()
    {
        EventDelegate del = new EventDelegate(this, "showDesc");
        if(showDescBtn != null)
        {
            showDescBtn.onClick.Add(del);
        }
    }
    void showDesc()
    {
        string str = string.Format("破产奖励领取条件：\n    1、当前金币为0\n    2、钱包金币为0\n    3、邮件没有可领取金币\n    4、交易市场没有正在出售的金币\n    5、每天破产保护金币发放次数为{0}次",SYNEVAN.UserInfo.getInstance().getProtectTimes());
        SYNEVAN.ConfirmWidget.confirm(str);
    }
    public void datacallback(Message message)
    {
        messageList.Add(message);
    }

    private void dataCallbackProcess(Message msg)
    {
        int cid = msg.cid;
        switch (cid)
        {
            case 5100:
                getRewardSucces(msg);
                break;
        }
    }

    private void getRewardSucces(Message msg)
    {
        JsonData jd = msg.getJData();
        int code = ConvertUtil.ToInt32(jd["code"]);

        // Codes 1, -517 and -519 each show their own tip and disable the button. Any other code
        // leaves the button as it was.
        if (code == 1)
        {
            JsonData userData = jd["user"];
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(userData);
            SYNEVAN.TipsWidget.showTip("恭喜您，领取了" + jd["gold"] + "金币，明天再来吧！");
            getBtn.isEnabled = false;
        }
        else if (code == -517)
        {
            SYNEVAN.TipsWidget.showTip("今日已领取，明天再来吧！");
            getBtn.isEnabled = false;
        }
        else if (code == -519)
        {
            SYNEVAN.TipsWidget.showTip("您没有购买聚宝盆或聚宝盆已过期，请购买或续费");
            getBtn.isEnabled = false;
        }

        int uid = SYNEVAN.UserInfo.getInstance().getUserId();
        // Only codes 1 and -517 store today's date. After a -519 reply, the next Start enables the
        // button again.
        if (code == 1 || code == -517)
            PlayerPrefs.SetString("goldmine_get_" + uid,SYNEVAN.UserInfo.getDate());      
    }

    public void openWidget()
    {
        chkShowView();
        gameObject.SetActive(true);
    }

    private void chkShowView()
    {
        int days = SYNEVAN.UserInfo.getInstance().Days;
        dayLbl.text = days.ToString();
        // Zero or negative days shows the buy view. Any positive count shows the remaining-time
        // view with the day count.
        buyView.SetActive(days <= 0);
        timeView.SetActive(days > 0);
    }

    public void click_buy()
    {
        rechargeMgr.doRecharge(Common.RECHARGE_SDK,30,2);
    }

    public void click_getReward()
    {
        sclient.send(5100, new Hashtable());
    }

    /// <summary>
    /// Copies the new gold, crystals and days into UserInfo, then switches to the time view
    /// directly. It does not call chkShowView, so the time view is shown whatever the days value
    /// is.
    /// </summary>
    public void rechargeSuccess(long gold, int crystal, int amount, int days)
    {
        SYNEVAN.UserInfo.getInstance().Days = days;
        SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
        SYNEVAN.UserInfo.getInstance().setCrystals(crystal);
        dayLbl.text = days.ToString();
        buyView.SetActive(false);
        timeView.SetActive(true);
        if (goldMineBtn != null)
        {
            goldMineBtn.updateState();
        }
    }

    public void closeWin()
    {
        this.gameObject.SetActive(false);
    }

    public override void netError()
    {
    }
}
