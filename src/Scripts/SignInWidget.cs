/*
 * Shows the daily sign-in prize panel and claims the day's prize by sending request 5202 over the
 * socket client. OnEnable subscribes socket callbacks, finds controls once, and fills ten prize
 * slots from LoginPrizeInfo and the local prize table. On the first opening in a session it also
 * schedules an automatic claim. Replies are queued by dataCallback and handed one per frame from
 * Update to getSignInPrizeCallback, which updates LoginPrizeInfo and the labels. OnDisable
 * unsubscribes and opens either the helper or the notice widget.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;
using YZSocket;
using System.Collections.Generic;

namespace SYNEVAN
{
    public class SignInWidget : AbstractNetCallback
    {
        private UILabel labSignTimes;
        private UIButton btnClose;
        private UIButton btnShowVipPrize;
        private GameObject loadingWidget;
        private GameObject goSignInButton;
        private GameObject goNoticeWidget;
        private GameObject goVipPrizeWidget;
        private UIScrollBar progressSignIn;
        private GameObject goTips;

        /// <summary>
        /// Slots for days 1 to 6, and special slots for days 7, 14, 21 and 28, filled by
        /// initControl in child-path order; a missing child leaves null, which initData skips.
        /// </summary>
        private SignInItem[] normalPrize = new SignInItem[6];
        private SignInItem[] specifyPrize = new SignInItem[4];

        /// <summary>
        /// Queue of socket replies waiting for Update; only cid 5202 is ever added.
        /// </summary>
        private List<Message> messageList = new List<Message>();

        /// <summary>
        /// Set by OnEnable's auto-claim setup and cleared by a reply that carries a code or by
        /// autoReset; while set, executeGetSignInPrize drops manual claims and the close button
        /// stays hidden.
        /// </summary>
        private bool m_bAutoGetPrize = false;

        /// <summary>
        /// Controls are looked up once for the object's life, while delegates are added and removed
        /// on each enable and disable, so the socket events are never subscribed twice.
        /// </summary>
        private bool bInitControl = false;
        private bool bInitDelegate = false;

        public SignInWidget()
        : base()
        {
        }

        private void initControl()
        {
            // The loading overlay, entry button, notice and VIP widgets are looked up under the
            // parent, so this panel's place in the hierarchy matters; the other controls are its
            // own children.
            loadingWidget = transform.parent.findGameObject("full_screen_loading_widget");
            goSignInButton = transform.parent.findGameObject("_UIContainer/left/sign_in_prize");
            goNoticeWidget = transform.parent.findGameObject("notice_widget");
            goVipPrizeWidget = transform.parent.findGameObject("vip_reward_widget");

            labSignTimes = transform.findComponent<UILabel>("labSignIn");
            btnClose = transform.findComponent<UIButton>("widget/close");
            btnShowVipPrize = transform.findComponent<UIButton>("btnVipPrize");
            goTips = transform.findGameObject("labTips");

            // Children are named day1..day6 and day1..day4, so array slot i maps to child
            // day(i+1).
            for (int i = 0; i < 6; ++i)
            {
                string strPath = string.Format("normal_prize/day{0}", i + 1);
                normalPrize[i] = transform.findComponent<SignInItem>(strPath);
            }

            for (int i = 0; i < 4; ++i)
            {
                string strPath = string.Format("specify_prize/day{0}", i + 1);
                specifyPrize[i] = transform.findComponent<SignInItem>(strPath);
            }

            progressSignIn = transform.findComponent<UIScrollBar>("progress");

            if (btnClose != null)
            {
                UIEventListener.Get(btnClose.gameObject).onClick = closeWidget;
            }
            if (btnShowVipPrize != null)
            {
                UIEventListener.Get(btnShowVipPrize.gameObject).onClick = showVipPrizeWidget;
            }
        }

        private void closeWidget(GameObject go)
        {
            gameObject.SetActive(false);
        }

        private void showVipPrizeWidget(GameObject go)
        {
            if (goVipPrizeWidget != null)
            {
                goVipPrizeWidget.SetActive(true);
            }
        }

        private void getPrize()
        {
            Hashtable args = new Hashtable();
            args.Add("uid", UserInfo.getInstance().getUserId());

            executeGetSignInPrize(args);
        }

        /// <summary>
        /// Awake runs before OnEnable, so the database path is set before initData's first queries.
        /// </summary>
        void Awake()
        {
            if (string.IsNullOrEmpty(YZAccessDB.DATA_PATH))
            {
                YZAccessDB.initDBPath(Application.dataPath, Application.persistentDataPath);
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Reads the prize type for a streak count from the local prize table; the result is
        /// whatever the callback assigned before QueryTask returned, and with no matching row or a
        /// failed read it stays 0.
        /// </summary>
        public int getPrizeType(int nTimes)
        {
            int nType = 0;

            string strSQL = string.Format("select [type] from prize where times={0}", nTimes);
            YZAccessDB.QueryTask(strSQL, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nType = sdr.GetInt32(0);
                    }
                    catch (System.Exception e)
                    {
                        YZDebug.Log("query prize type failed!\n" + e.ToString());
                    }
                }
            });

            return nType;
        }

        /// <summary>
        /// Same lookup as getPrizeType but for the num column, also defaulting to 0.
        /// </summary>
        public int getPrizeNum(int nTimes)
        {
            int nNum = 0;

            string strSQL = string.Format("select num from prize where times={0}", nTimes);
            YZAccessDB.QueryTask(strSQL, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nNum = sdr.GetInt32(0);
                    }
                    catch (System.Exception e)
                    {
                        YZDebug.Log("query prize num failed!\n" + e.ToString());
                    }
                }
            });

            return nNum;
        }

        /// <summary>
        /// initNetWork runs before sclient is touched, and subscribing only when unsubscribed keeps
        /// dataCallback from firing twice per reply.
        /// </summary>
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                sclient.CallBack_Sign_In_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Sign_In_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            addDelegate();
            // Control lookup happens here rather than in Awake, once, guarded by bInitControl.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // 初始化数据
            initData();

            // 签到奖励已显示时不再自动领取签到奖励
            if (StartShow.bShowToday)
            {
                // When StartShow.Start opens this panel, Unity runs OnEnable inside
                // SetActive(true) before bShowToday is set, so that first opening takes the
                // auto-claim path and later openings in the session stop here.
                return;
            }
            if (btnClose != null)
            {
                btnClose.gameObject.SetActive(false);
            }

            // The close button stays hidden and manual claims stay blocked until a reply or
            // autoReset at 6 seconds; Invoke takes method names as strings, so renaming
            // autoGetPrize or autoReset silently stops them.
            m_bAutoGetPrize = true;
            // 自动领签到奖励
            Invoke("autoGetPrize", 2.0f);

            // 恢复手动领取按钮
            Invoke("autoReset", 6.0f);
        }


        /// <summary>
        /// Besides unsubscribing, hides any loading overlay left by an unanswered request and asks
        /// the entry button to refresh its state.
        /// </summary>
        void OnDisable()
        {
            removeDelegate();

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
            // 關閉了签到界面等待直接检测领取状况
            if (goSignInButton != null)
            {
                goSignInButton.SendMessage("updateState", null, SendMessageOptions.DontRequireReceiver);
            }

            // Registration date and today are compared as short date strings: a user registered
            // today gets the helper widget and no notice; otherwise the notice opens only while
            // NoticeWidget.bHasShow is false, and the flag is set so it shows once.
            if (UserInfo.getInstance().getRegisterTime().ToShortDateString().CompareTo(DateTime.Today.ToShortDateString()) == 0)
            {
                WidgetMgr.getInstance().showLittleHelperWidget();
            }
            else if (!NoticeWidget.bHasShow && goNoticeWidget != null)
            {
                goNoticeWidget.SetActive(true);
                NoticeWidget.bHasShow = true;
            }
        }

        /// <summary>
        /// Only sign-in replies (cid 5202) are kept, and they are queued rather than handled here,
        /// so UI changes happen in Update.
        /// </summary>
        public void dataCallback(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case 5202:
                    messageList.Add(msg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles one queued reply per frame in arrival order; the head is removed after handling,
        /// so the next frame takes the next one.
        /// </summary>
        void Update()
        {
            // process messageEvent
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);

                // remove header message
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// After the reply is applied, hides the loading overlay shown by the request and raises
        /// the sign-in reward tips event.
        /// </summary>
        private void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                // get sign in data
                case 5202:
                    YZDebug.Log("get sign in prize call back");

                    getSignInPrizeCallback(msg.getJData());

                    // hide loading
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }

                    NewTipsManager.notifyTipsEvent(NewTipsEvent.kSignInRewardTips);

                    break;
            }
        }
        private void initData()
        {
            LoginPrizeInfo info = LoginPrizeInfo.getInstance();
            if (labSignTimes != null)
            {
                labSignTimes.text = string.Format("连续签到{0}天", info.m_nTimes);
            }

            // nCurrDayIndex is the day to highlight: the position within the week, except that
            // multiples of 7 keep their place in the 28-day cycle, plus one if today is unclaimed.
            // E.g. 9 days unclaimed gives 9%7+1=3; 14 claimed gives 14; 28 claimed gives 0.
            int nCurrDayIndex = 0;
            int nTimes = info.m_nTimes;
            if (nTimes == 0)
            {
                nCurrDayIndex = 0;
            }
            else if (nTimes % 7 == 0)
            {
                nCurrDayIndex = nTimes % 28;
            }
            else
            {
                nCurrDayIndex = nTimes % 7;
            }
            if (info.m_nGetSignIn == 0)
            {
                nCurrDayIndex++;
            }

            // Index 0 occurs only when the streak is 0 or a multiple of 28 and today is already
            // claimed, and only then is the tip shown.
            if (goTips != null)
            {
                goTips.SetActive(nCurrDayIndex == 0);
            }

            // Day slots take type and amount from prize rows times=1..6, and getPrize is passed in
            // as their claim handler.
            for (int i = 1; i <= 6; ++i)
            {
                SignInInfo prizeInfo = new SignInInfo();
                prizeInfo.m_nDayIndex = i;
                prizeInfo.m_nType = getPrizeType(i);
                prizeInfo.m_nPrize = getPrizeNum(i);

                if (normalPrize[i - 1] != null)
                {
                    normalPrize[i - 1].setNormalItemInfo(prizeInfo, info.m_nTimes,
                        nCurrDayIndex, getPrize);
                }
            }

            // Special slots use days 7, 14, 21 and 28; with m_bAllGold set, all four show the
            // times=35 row instead.
            for (int i = 1; i <= 4; ++i)
            {
                SignInInfo prizeInfo = new SignInInfo();
                prizeInfo.m_nDayIndex = i * 7;
                // 全金币额外奖品
                if (info.m_bAllGold)
                {
                    prizeInfo.m_nType = getPrizeType(35);
                    prizeInfo.m_nPrize = getPrizeNum(35);
                }
                else
                {
                    prizeInfo.m_nType = getPrizeType(prizeInfo.m_nDayIndex);
                    prizeInfo.m_nPrize = getPrizeNum(prizeInfo.m_nDayIndex);
                }

                if (specifyPrize[i - 1] != null)
                {
                    specifyPrize[i - 1].setSpecifyItemInfo(prizeInfo, info.m_nTimes,
                        info.m_bAllGold, nCurrDayIndex, getPrize);
                }
            }

            if (progressSignIn != null)
            {
                // The bar fills over a 28-day cycle: 14 days gives 0.5.
                progressSignIn.barSize = nTimes * 1.0f / 28.0f;
            }
        }

        // 明天再来 后续处理的接口（）
        private void executeGetSignInPrize(Hashtable data)
        {
            // Manual claims from getPrize are ignored while an auto-claim is pending, so only one
            // 5202 request goes out; otherwise the request is sent and the loading overlay waits
            // for the reply.
            if (m_bAutoGetPrize)
            {
                return;
            }
            sclient.send(5202, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Runs 2 seconds after OnEnable and calls sclient.send directly, because
        /// executeGetSignInPrize would drop the request while m_bAutoGetPrize is set.
        /// </summary>
        private void autoGetPrize()
        {
            // widget被隐藏，则不自动领取签到奖励
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }

            Hashtable args = new Hashtable();
            args.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send(5202, args);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// A reply without a code changes nothing, not even m_bAutoGetPrize, so the close button
        /// returns only when autoReset runs; any coded reply ends the auto-claim state before the
        /// code is examined.
        /// </summary>
        private void getSignInPrizeCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (m_bAutoGetPrize)
            {
                if (btnClose != null)
                {
                    btnClose.gameObject.SetActive(true);
                }
                m_bAutoGetPrize = false;
            }
            switch (nCode)
            {
                // 领取奖励失败
                case 0:
                    TipsWidget.showTip("领取奖励失败，请稍候重试!");
                    break;
                // 领取奖励成功
                case 1:
                    // Missing result fields default to 0; without results, only the user block
                    // below is applied.
                    if (data["results"] != null)
                    {
                        JsonData results = data["results"];

                        long gold = 0;
                        if (results["gold"] != null)
                        {
                            gold = ConvertUtil.ToInt64(results["gold"]);
                        }

                        long crystal = 0;
                        if (results["crystal"] != null)
                        {
                            crystal = ConvertUtil.ToInt64(results["crystal"]);
                        }

                        int nCarID = 0;
                        if (results["drivingid"] != null)
                        {
                            nCarID = ConvertUtil.ToInt32(results["drivingid"]);
                        }

                        int nSignInTimes = 0;
                        if (results["days"] != null)
                        {
                            nSignInTimes = ConvertUtil.ToInt32(results["days"]);
                        }

                        // Today is marked claimed and the server's streak count stored before the
                        // broadcast, so getPrizeFinished receivers on this object and its children
                        // read the new state.
                        LoginPrizeInfo info = LoginPrizeInfo.getInstance();
                        Hashtable args = new Hashtable();
                        args.Add("currTimes", nSignInTimes);
                        // 领取奖励成功
                        info.m_nGetSignIn = 1;
                        info.m_nTimes = nSignInTimes;

                        // 领取奖励成功 后续处理
                        BroadcastMessage("getPrizeFinished", args, SendMessageOptions.DontRequireReceiver);

                        // Only one reward is named, checked as gold, then crystal, then vehicle:
                        // gold 500 with crystal 10 shows only the gold.
                        string strPrize = "领取奖励成功!";
                        if (gold > 0)
                        {
                            strPrize = string.Format("领取奖励成功，获得金币+{0}", Extends.addUnit(gold));
                        }
                        else if (crystal > 0)
                        {
                            strPrize = string.Format("领取奖励成功，获得黄钻+{0}", Extends.addUnit(crystal));
                        }
                        else if (nCarID > 0)
                        {
                            strPrize = string.Format("领取奖励成功，您获得了座驾\"{0}\"",
                                    DriverInfo.getInstance().getDriverNameWithColor(nCarID));
                        }

                        TipsWidget.showTip(strPrize);

                        // 领取奖励成功，更新物品
                        if (goSignInButton != null)
                        {
                            goSignInButton.SendMessage("updateState", null, SendMessageOptions.DontRequireReceiver);
                        }

                        // 签到天数+1
                        if (labSignTimes != null)
                        {
                            labSignTimes.text = string.Format("连续签到{0}天", info.m_nTimes);
                        }
                    }

                    if (data["user"] != null)
                    {
                        UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                    }
                    break;
                // 参数错误
                case -2:
                    TipsWidget.showTip("参数错误，领取奖励失败!");
                    break;
                // 已经领取过奖励，请明天再来
                case -200:
                    {
                        // Already claimed: the local flag is synced to claimed while the streak
                        // count is kept, so slots refresh with the current count.
                        LoginPrizeInfo info = LoginPrizeInfo.getInstance();
                        Hashtable args = new Hashtable();
                        args.Add("currTimes", info.m_nTimes);

                        // 领取奖励成功
                        info.m_nGetSignIn = 1;

                        // 领取奖励成功 后续处理
                        BroadcastMessage("getPrizeFinished", args, SendMessageOptions.DontRequireReceiver);

                        TipsWidget.showTip("你今天己经领取过奖励了，请明天再来!");

                        // 领取奖励成功，更新物品
                        if (goSignInButton != null)
                        {
                            goSignInButton.SendMessage("updateState", null, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    break;
                case -220:
                    TipsWidget.showTip("3天内玩牌局数低于20局，无法领取登录奖励");
                    break;
            }
        }

        /// <summary>
        /// Runs 6 seconds after OnEnable as a fallback when no coded reply arrived: restores the
        /// close button and lets manual claims through.
        /// </summary>
        private void autoReset()
        {
            if (btnClose != null)
            {
                btnClose.gameObject.SetActive(true);
            }
            m_bAutoGetPrize = false;
        }

        /// <summary>
        /// The error and connection callbacks take no action; the latter two exist for
        /// addDelegate's subscriptions.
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
    };
}
