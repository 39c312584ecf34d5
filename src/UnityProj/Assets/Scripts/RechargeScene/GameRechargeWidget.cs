/*
 * Runs the recharge panel. When enabled it subscribes to socket, connection and command-5204
 * callbacks, finds its child controls once, and fills the VIP tip area from UserInfo. It then
 * requests the extra-gift text for the six fixed amounts; the reply is routed to the matching
 * button by amount. Messages with cid 105 from the recharge-success event are queued by
 * dataCallback and taken off the queue one per frame in Update. OnDisable removes the
 * subscriptions that OnEnable added, and bInitDelegate keeps the two calls paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using SYNEVAN;
using YZSocket;

public class GameRechargeWidget : AbstractNetCallback
{
    //是否已初始化回调
    private bool bInitDelegate = false;

    //人民币充值
    private systemRechargeScript systemRecharge = null;

    //用户信息
    private UILabel labCommonUserTips = null;
    private UISprite imgCommonUserVip = null;
    private GameObject goVipUserTips = null;
    private UISprite imgVipUserVip = null;
    private UILabel labVipUserTips = null;
    private UISprite imgVipUserNextVip = null;

    //按钮控件
    private RechargeButton rechargeButton1 = null;
    /// <summary>
    /// These buttons and rechargeButton1 are bound in initControl, in order, to the Grid children
    /// recharge10 through recharge2000. setGiveTips picks one of them by amount.
    /// </summary>
    private RechargeButton rechargeButton2 = null;
    private RechargeButton rechargeButton3 = null;
    private RechargeButton rechargeButton4 = null;
    private RechargeButton rechargeButton5 = null;
    private RechargeButton rechargeButton6 = null;

    //是否已初始化控件
    private bool bInitControl = false;

    //消息队列
    protected List<Message> messageList = new List<Message>();

    /// <summary>
    /// Unity calls Awake once, before the first OnEnable of an active object, so initNetWork runs
    /// before any delegate is added.
    /// </summary>
    void Awake()
    {
         initNetWork(); 
    }

    //刷新
    void Update()
    {
        // Only the oldest message is handled each frame, and later ones wait for later frames. The
        // handled message is removed by reference after handling.
        if (messageList.Count > 0)
        {
            Message msg = messageList[0];
            handleUIMessage(msg);
            messageList.Remove(msg);
        }
    }

    private void initControl()
    {
        // OnEnable calls this every time the panel is shown, so the flag keeps the child lookups
        // to the first showing.
        if (this.bInitControl)
        {
            return;
        }

        // The recharge script is found under the parent transform, not this one. Its callback
        // opens the recharge-succeeded widget.
        systemRecharge = transform.parent.findComponent<systemRechargeScript>("headTool/buy_btn");
        systemRecharge.callback = WidgetMgr.getInstance().showRechargeSucceedWidget;

        labCommonUserTips = this.transform.findComponent<UILabel>("tips");
        imgCommonUserVip = this.transform.findComponent<UISprite>("tips/vip_icon");
        goVipUserTips = this.transform.findGameObject("vip_tips");
        imgVipUserVip = this.transform.findComponent<UISprite>("vip_tips/level_icon");
        labVipUserTips = this.transform.findComponent<UILabel>("vip_tips/level_points");
        imgVipUserNextVip = this.transform.findComponent<UISprite>("vip_tips/next_vip");
        rechargeButton1 = this.transform.findComponent<RechargeButton>("Grid/recharge10");
        rechargeButton2 = this.transform.findComponent<RechargeButton>("Grid/recharge30");
        rechargeButton3 = this.transform.findComponent<RechargeButton>("Grid/recharge50");
        rechargeButton4 = this.transform.findComponent<RechargeButton>("Grid/recharge100");
        rechargeButton5 = this.transform.findComponent<RechargeButton>("Grid/recharge500");
        rechargeButton6 = this.transform.findComponent<RechargeButton>("Grid/recharge2000");
        this.bInitControl = true;
    }

    /** handleUIMessage */
    private void handleUIMessage(Message msg)
    {
        // dataCallback queues only cid 105, so every queued message passes this check. After the
        // check nothing more is done with it.
        if (105 != msg.cid)
        {
            return;
        }
    }

    private void addDelegate()
    {
        // The flag stops a second enable from subscribing the same handlers twice, which would run
        // each callback twice per event.
        if (this.bInitDelegate == false)
        {
            sclient.CallBack_recharge_success_Event += new Constant.CallBack_recharge_success_Delegate(dataCallback);
            Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
            Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
            NetworkMgr.addNetworkDelegate(5204, getRechargeGiveInfoCallback);
            this.bInitDelegate = true;
        }
    }
    /** removeDelegate() */
    private void removeDelegate()
    {
        if (this.bInitDelegate == true)
        {
            // A newly created delegate still removes the earlier subscription, because delegate
            // equality compares the target and the method.
            sclient.CallBack_recharge_success_Event -= new Constant.CallBack_recharge_success_Delegate(dataCallback);
            Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
            Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
            NetworkMgr.removeNetworkDelegate(5204, getRechargeGiveInfoCallback);
            this.bInitDelegate = false;
        }
    }

    /// <summary>
    /// Delegates are added first so that the 5204 reply already has a handler when
    /// getRechargeGiveInfo sends the request. initControl must run before UpdateInfo, because
    /// UpdateInfo uses labCommonUserTips and goVipUserTips without null checks.
    /// </summary>
    private void OnEnable()
    {
        addDelegate();
        initControl();

        UpdateInfo();
        UserInfo.addEventListener(UserInfoEvent.kVipLevelChange, UpdateInfo);
        getRechargeGiveInfo();
    }

    /// <summary>
    /// This reverses OnEnable's subscriptions. The controls stay cached for the next enable.
    /// </summary>
    private void OnDisable()
    {
        removeDelegate();

        UserInfo.removeEventListener(UserInfoEvent.kVipLevelChange, UpdateInfo);
    }

    /** 更新用户信息 */
    private void UpdateInfo()
    {
        UserInfo mgr = UserInfo.getInstance();
        int nVipLevel = mgr.getVipLevel();
        long nVipMoney = mgr.getVipMoney();
        int nDestVip = 2;

        if (nVipLevel >= 10)
        {
            nDestVip = 3;
        }

        // Levels above 5 use the VIP layout. For example, level 5 shows the common tip and level 6
        // shows the VIP tip.
        bool bVipUser = nVipLevel > 5;

        labCommonUserTips.gameObject.SetActive(!bVipUser);
        goVipUserTips.gameObject.SetActive(bVipUser);

        if (bVipUser)
        {
            if (imgVipUserVip != null)
            {
                imgVipUserVip.spriteName = string.Format("level_vip{0}", nVipLevel);
            }

            if (imgVipUserNextVip != null)
            {
                // The next-level icon stays visible through level 18. At level 18 it shows
                // level_vip19.
                imgVipUserNextVip.gameObject.SetActive(nVipLevel <= 18);
                imgVipUserNextVip.spriteName = string.Format("level_vip{0}", (nVipLevel + 1));
            }

            if (labVipUserTips != null)
            {
                // At level 18 or above the tip omits the remaining amount.
                if (nVipLevel >= 18)
                {
                    labVipUserTips.text = "[512605]用户:[-]";
                }
                else
                {
                    // The VIP branch formats nVipMoney through Extends.addUnitEx, while the common
                    // branch below prints the raw number.
                    labVipUserTips.text = string.Format("[512605]用户, 再充值[ffff00]{0}[-]元即可升级至[-]",
                        Extends.addUnitEx(nVipMoney));
                }
                labVipUserTips.MakePixelPerfect();
            }
        }
        else
        {
            if (labCommonUserTips != null)
            {
                labCommonUserTips.text = string.Format("[512605]再充值[ffff00]{0}[-]元即可升级至[-]", nVipMoney);
                labCommonUserTips.MakePixelPerfect();
            }

            if (imgCommonUserVip != null)
            {
                // The common layout shows the icon of the next level. For example, level 3
                // displays level_vip4.
                imgCommonUserVip.spriteName = string.Format("level_vip{0}", nVipLevel + 1);
            }
        }
    }

    /// <summary>
    /// If the recharge script was not found, nothing happens. Otherwise the type and amount go
    /// straight to doRecharge.
    /// </summary>
    private void executeRecharge(RechargeInfo info)
    {
        if (systemRecharge != null)
        {
            YZDebug.Log("充值类型：" + info.m_nType + "  金额:" + info.m_nAmount);
            systemRecharge.doRecharge(info.m_nType, info.m_nAmount);
        }
    }

    public override void netError()
    {
    }

    /** connectCallback回调事件 */
    public void connectCallback(bool succcess, Erro_Socket error, String exception)
    {
    }

    /** disconnectCallback回调事件 */
    public void disconnectCallback(bool succcess, Erro_Socket error, String exception)
    {
    }
    /** 数据回调事件 */
    public void dataCallback(Message msg)
    {
        // Messages with any other cid are dropped. Queueing defers the handling to Update.
        if (105 == msg.cid)
        {
            this.messageList.Add(msg);
        }
    }

    public void show()
    {
        this.gameObject.SetActive(true);
    }

    public void close()
    {
        this.gameObject.SetActive(false);
    }

    /** 获取充值额外赠送信息 */
    private void getRechargeGiveInfo()
    {
        // The amount list names the same six values that setGiveTips maps to buttons.
        Hashtable table = new Hashtable();
        table.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
        table.Add("amount", "10,30,50,100,500,2000");
        NetworkMgr.sendNetworkCmd(5204, table);

        // The loading indicator stays up until getRechargeGiveInfoCallback hides it.
        WidgetMgr.getInstance().showLoading(true);
    }

    /** 获取充值额外赠送信息 */
    private void getRechargeGiveInfoCallback(JsonData data)
    {
        // The indicator is hidden before any check, so it clears on every return path, including
        // error replies.
        WidgetMgr.getInstance().showLoading(false);

        if (data == null || data["code"] == null)
        {
            YZDebug.Log("RechargeMgr's getRechargeGiveInfoCallback's data is null or code is null");
            return;
        }

        int code = Extends.getData<int>(data, "code");
        switch (code)
        {
            // Code 1 is treated as success. Any other code is logged through InfoMgr's error text.
            case 1:
                {
                    JsonData json = data["results"];
                    if (json == null)
                    {
                        YZDebug.Log("RechargeMgr's getRechargeGiveInfoCallback's results is null");
                        return;
                    }

                    for (int i = 0; i < json.Count; i++)
                    {
                        // A missing amount defaults to 0, which matches no button, so that entry
                        // is ignored. For example, an entry with amount 50 updates
                        // rechargeButton3.
                        int nAmount = Extends.getData<int>(json[i], "amount", 0);
                        string strContent = Extends.getData<string>(json[i], "text", string.Empty);
                        setGiveTips(nAmount, strContent);
                    }
                }
                break;
            default:
                YZDebug.Log(InfoMgr.getInstance().getErrorInfo(code));
                break;
        }
    }

    /** 设置文案内容 */
    private void setGiveTips(int nAmount, string strContent)
    {
        // An amount outside the six listed values leaves every button unchanged.
        if (nAmount == 10)
        {
            rechargeButton1.setGiveTipsContent(strContent);
        }
        else if (nAmount == 30)
        {
            rechargeButton2.setGiveTipsContent(strContent);
        }
        else if (nAmount == 50)
        {
            rechargeButton3.setGiveTipsContent(strContent);
        }
        else if (nAmount == 100)
        {
            rechargeButton4.setGiveTipsContent(strContent);
        }
        else if (nAmount == 500)
        {
            rechargeButton5.setGiveTipsContent(strContent);
        }
        else if (nAmount == 2000)
        {
            rechargeButton6.setGiveTipsContent(strContent);
        }
    }
}
