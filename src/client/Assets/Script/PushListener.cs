/*
 * Receives server pushes and replies on a socket client, queues them, and handles one per frame in
 * Update: it refreshes user data, stores mail, family applications, broadcasts and chat in local
 * SQLite tables, raises red-dot tips, and forwards new items to the single delegate registered per
 * PushEvent. OnEnable subscribes every socket event to dataCallback and either schedules the 1100
 * start request or asks for sign-in data. OnDisable undoes both. The static m_bStartPush flag
 * records whether the start request was accepted; switchAcount clears it, and it is shared across
 * all instances. Each message handled ends with a "tipsStateChange" broadcast down this object's
 * hierarchy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;
using Mono.Data.Sqlite;
using System.Globalization;
using PayCallback;

namespace SYNEVAN
{
    /// <summary>
    /// Sits on a scene GameObject and turns socket callbacks into UI state. It also acts as a
    /// static registry of push-event delegates for other screens.
    /// </summary>
    public class PushListener : AbstractNetCallback
    {
        /// <summary>
        /// Guards addDelegate and removeDelegate so the socket events are subscribed at most once
        /// per instance and only unsubscribed when subscribed.
        /// </summary>
        private bool bInitDelegate = false;
        /// <summary>
        /// Optional. When it is null or inactive, a successful 107 push raises the chat-message
        /// tip. When it is showing, no tip is raised.
        /// </summary>
        public GameObject friendMessageWidget;
        /// <summary>
        /// Optional. It is checked the same way for 109 pushes and the friend-apply tip.
        /// </summary>
        public GameObject friendApplyWidget;
		/// <summary>
		/// Must be assigned before exitHall is called, since exitHall dereferences it without a
		/// check.
		/// </summary>
		public SdkScript sdk;
        /// <summary>
        /// FIFO queue filled by dataCallback and drained by Update, one entry per frame.
        /// </summary>
        protected List<Message> messageList = new List<Message>();
        /// <summary>
        /// Reset to true on every OnEnable. receiveMessage clears it after the first mail item, so
        /// that item is stored but not forwarded to the mail delegate.
        /// </summary>
        private bool bFirstReceiveMessage = true;
        /// <summary>
        /// Static, so it survives disable/enable and is shared by every instance. It is set only by
        /// a 1100 reply with code 1 and cleared by switchAcount.
        /// </summary>
        private static bool m_bStartPush = false;

        /// <summary>
        /// Maps each PushEvent to exactly one delegate object. The key is the event, so a second
        /// registration replaces the first.
        /// </summary>
        private static Hashtable delegateMap = new Hashtable();
        /// <summary>
        /// Stores eventDelegate under kEvent, overwriting any delegate already registered for that
        /// event.
        /// </summary>
        public static void addPushEventDelegate<T>(PushEvent kEvent, T eventDelegate)
        {
            if (delegateMap.ContainsKey(kEvent))
            {
                delegateMap[kEvent] = eventDelegate;
            }
            else
            {
                delegateMap.Add(kEvent, eventDelegate);
            }
        }

        /// <summary>
        /// Removes whatever is stored under kEvent. The eventDelegate argument is not compared, so
        /// any caller can clear another caller's registration.
        /// </summary>
        public static void removePushEventDelegate<T>(PushEvent kEvent, T eventDelegate)
        {
            if (delegateMap.ContainsKey(kEvent))
            {
                delegateMap.Remove(kEvent);
            }
        }

        /// <summary>
        /// Returns the delegate stored for kEvent cast to T, or null/default when none is
        /// registered. Asking with a T different from the stored type throws InvalidCastException.
        /// </summary>
        public static T getPushEventDelegate<T>(PushEvent kEvent)
        {
            if (delegateMap.ContainsKey(kEvent))
            {
                return (T)delegateMap[kEvent];
            }

            return default(T);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a single-quoted SQLite literal; for
        /// example O'Neil becomes O''Neil. A null input is returned as null.
        /// </summary>
        static string sqlEscape(string strValue)
        {
            return strValue == null ? strValue : strValue.Replace("'", "''");
        }

        void Awake()
        {
        }
        /// <summary>
        /// initNetWork is called before the sclient events are used. All five sclient events feed
        /// the same dataCallback, so any cid they carry lands in messageList.
        /// </summary>
        void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                sclient.CallBack_Push_Data_Event += dataCallback;
                sclient.CallBack_Login_Event += dataCallback;
                sclient.CallBack_Driver_Auction_Event += dataCallback;
                sclient.CallBack_Push_Listener_Event += dataCallback;
                sclient.CallBack_Gold_Change_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        /// <summary>
        /// Unsubscribes exactly the handlers that addDelegate added, then allows a later
        /// addDelegate to subscribe again.
        /// </summary>
        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Push_Data_Event -= dataCallback;
                sclient.CallBack_Login_Event -= dataCallback;
                sclient.CallBack_Driver_Auction_Event -= dataCallback;
                sclient.CallBack_Push_Listener_Event -= dataCallback;
                sclient.CallBack_Gold_Change_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// Resets the first-mail flag on each enable. If the start request has not succeeded yet,
        /// it is sent after a 3 second delay. Otherwise only the sign-in data is refreshed.
        /// </summary>
        void OnEnable()
        {
            bFirstReceiveMessage = true;
            addDelegate();
            if (!m_bStartPush )
            {
                Invoke("startPush", 3);
            }
            else
            {
                updateLoginPrizeInfo();
            }
        }

        /// <summary>
        /// Cancels a startPush still waiting on its 3 second delay, so a quick disable sends
        /// nothing.
        /// </summary>
        void OnDisable()
        {
            CancelInvoke("startPush");
            removeDelegate();
        }

        /// <summary>
        /// Sends command 1100 with the current uid. The reply comes back through dataCallback and
        /// is handled in the 1100 case of handleUIMessage.
        /// </summary>
        void startPush()
        {
            UserInfo userInfo = UserInfo.getInstance();
            Hashtable ht = new Hashtable();
            ht.Add("uid", userInfo.getUserId());
            sclient.send(1100, ht);
        }

        /// <summary>
        /// Requests command 5201 only when LoginPrizeInfo reports it needs an update. The reply is
        /// handled by getSignInDataCallback.
        /// </summary>
        void updateLoginPrizeInfo()
        {
            LoginPrizeInfo prizeInfo = LoginPrizeInfo.getInstance();
            if (prizeInfo.needUpdate())
            {
                Hashtable ht = new Hashtable();
                ht.Add("uid", UserInfo.getInstance().getUserId());
                sclient.send(5201, ht);

            }

        }
        /// <summary>
        /// Handles at most one queued message per frame, oldest first, so a burst of 5 pushes is
        /// spread over 5 frames. Null entries are dropped without handling.
        /// </summary>
        void Update()
        {
            if(messageList.Count > 0)
            {
                Message message = messageList[0];
                messageList.RemoveAt(0);
                if (message != null)
                {
                    handleUIMessage(message);
                }            
            }
        }

        /// <summary>
        /// Dispatches on msg.cid. Most cases act only when "code" is 1. Whatever the cid, including
        /// unknown ones, it finishes by broadcasting "tipsStateChange" so tip widgets below this
        /// object can refresh.
        /// </summary>
        void handleUIMessage(Message msg)
        {
            TipsStateInfo kTipsStateInfo = TipsStateInfo.getInstance();
            JsonData jsonData = msg.getJData();
            switch (msg.cid)
            {
                case 11000:
                    // "code" is read without a null check here. The user block is applied only
                    // when code is 1 and "user" is present.
                    if (ConvertUtil.ToInt32(jsonData["code"]) == 1)
                    {
                        if (jsonData["user"] != null)
                        {
                            UserInfo.getInstance().updateUserInfoByJson(jsonData["user"]);
                        }
                    }

                    break;
                case 100:
                    {
                        // The user block is applied whenever "user" is present, whatever the code.
                        // receiveMessage then does its own code check.
                        if (jsonData["user"] != null)
                        {
                            UserInfo.getInstance().updateUserInfoByJson(jsonData["user"]);
                        }
                        
                        receiveMessage(jsonData);
                    }
                    break;
                case 102:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            // Task type 1, 2 or 3 selects the daily, system or achievement task
                            // tip. Any other type sets no tip.
                            if (nCode == 1 && jsonData["tasktype"] != null)
                            {
                                int nTaskType = ConvertUtil.ToInt32(jsonData["tasktype"]);
                                if (nTaskType == 1)
                                {
                                    Extends.setTipsState(TipsID.kDailyTask, NewTipsEvent.kTaskTips, 1);
                                }
                                else if (nTaskType == 2)
                                {
                                    Extends.setTipsState(TipsID.kSystemTask, NewTipsEvent.kTaskTips, 1);
                                }
                                else if (nTaskType == 3)
                                {
                                    Extends.setTipsState(TipsID.kAchieveTask, NewTipsEvent.kTaskTips, 1);
                                }
                            }
                        }
                    }
                    break;
                case (int)REQ_COMMANDS.SC_BUY_PROPS:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            // The backpack tip is raised only if a "backpack_widget" object exists
                            // under this object's root and the purchase code is 1.
                            GameObject backpackWidget = Extends.findGameObject(transform.root, "backpack_widget");
                            if (backpackWidget != null && nCode == 1)
                            {
                                Extends.setTipsState(TipsID.kBackpackProps, NewTipsEvent.kBackpackTips, 1);
                            }
                        }
                    }
                    break;
                case 7002:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            if (nCode == 1)
                            {
                                Extends.setTipsState(TipsID.kBackpackDriver, NewTipsEvent.kBackpackTips, 1);
                            }
                        }
                    }
                    break;
                case 5201:
                    {
                        if (jsonData["code"] != null)
                        {
                            int result = ConvertUtil.ToInt32(jsonData["code"]);
                            if (result == 1)
                            {
                                getSignInDataCallback(msg.getJData());
                            }
                        }
                    }
                    break;
                case 7003:
                    {
                        if (jsonData["code"] != null && jsonData["state"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            int nState = ConvertUtil.ToInt32(jsonData["state"]);
                            // Only state 2 with code 1 raises the driver backpack tip. Other
                            // states are ignored.
                            if (nCode == 1 && nState == 2)
                            {
                                Extends.setTipsState(TipsID.kBackpackDriver, NewTipsEvent.kBackpackTips, 1);
                            }
                        }
                    }
                    break;
                case 107:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            if (nCode == 1)
                            {
                                // No tip is raised while the chat widget is showing.
                                if (friendMessageWidget == null || !NGUITools.GetActive(friendMessageWidget))
                                {
                                    Extends.setTipsState(TipsID.kChatMessage, NewTipsEvent.kFriendTips, 1);
                                }
                            }
                        }
                    }
                    break;
                case 109:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            if (nCode == 1)
                            {
                                if (friendApplyWidget == null || !NGUITools.GetActive(friendApplyWidget))
                                {
                                    Extends.setTipsState(TipsID.kFriendApply, NewTipsEvent.kFriendTips, 1);
                                }
                            }
                        }
                    }
                    break;
                case 113:
                    {
                        receiveFamilyApply(jsonData);
                    }
                    break;
                case 111:
                    {
                        receiveFamilyBroadcast(jsonData);
                    }
                    break;
                case 112:
                    {
                        UserInfo customUser = UserInfo.getInstance();
                        // Family chat is processed only when the user currently belongs to a
                        // family, that is when the family ID is above zero.
                        if (customUser.getFamilyID() > 0)
                        {
                            receiveFamilyChat(jsonData);
                        }
                    }
                    break;
                case 1100:
                    {
                        if (jsonData["code"] != null)
                        {
                            int nCode = ConvertUtil.ToInt32(jsonData["code"]);
                            if (nCode == 1)
                            {
                                // Once set, later OnEnable calls skip startPush and go straight to
                                // updateLoginPrizeInfo.
                                m_bStartPush = true;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // SendMessageOptions.DontRequireReceiver keeps Unity from logging an error when no
            // component under this object has tipsStateChange.
            BroadcastMessage("tipsStateChange", null, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// Needs code 1 and a "results" array. Each entry is stored in family_apply for the current
        /// user and passed to the kFamilyApply delegate. A failing entry is logged and skipped
        /// without stopping the loop.
        /// </summary>
        void receiveFamilyApply(JsonData data)
        {
            if (data == null || data["code"] == null || data["results"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode != 1)
            {
                return;
            }

            JsonData jsonList = data["results"];
            for (int i = 0; i < jsonList.Count; ++i)
            {
                JsonData item = jsonList[i];
                if (item == null)
                {
                    continue;
                }

                try
                {
                    long nApplyID = ConvertUtil.ToInt64(item["id"]);
                    string strUID = ConvertUtil.ToString(item["uid"]);
                    string strUserName = ConvertUtil.ToString(item["uname"]);
                    // Sex defaults to 0 and the icon to an empty string when missing. The id, uid,
                    // uname and viplevel fields are required, and a failure on them lands in the
                    // catch.
                    int nSex = 0;
                    if (item["sex"] != null)
                    {
                        nSex = ConvertUtil.ToInt32(item["sex"]);
                    }

                    int nVipLevel = ConvertUtil.ToInt32(item["viplevel"]);
                    string strIcon = string.Empty;
                    if (item["img"] != null)
                    {
                        strIcon = ConvertUtil.ToString(item["img"]);
                    }

                    // dtSend holds a ready SQL literal: the bare word null when sendtime is
                    // missing, otherwise the sendtime text in single quotes. Since the argument is
                    // a string, the date pattern has no effect and the text is used as received.
                    string dtSend = "null";
                    if (item["sendtime"] != null)
                    {
                        dtSend = string.Format("'{0:yyyy-MM-dd HH:mm:ss}'", sqlEscape(ConvertUtil.ToString(item["sendtime"])));
                    }

                    long nownid = UserInfo.getInstance().getUserId();
                    int nCount = 0;
                    string sqlSelect = string.Format("select count(*) from family_apply where ownid={0} and id={1}", nownid, nApplyID);
                    // The callback reads count(*) into nCount. A count above zero means this
                    // application id is already stored for this owner, and the entry is skipped so
                    // it is neither re-inserted nor re-announced.
                    YZAccessDB.QueryConfig(sqlSelect, delegate(SqliteDataReader sdr)
                    {
                        if (sdr != null && sdr.Read())
                        {
                            try
                            {
                                nCount = sdr.GetInt32(0);
                            }catch( Exception e)
                            {
                                YZDebug.Log(e.ToString());
                            }
                        }
                    });
                    if (nCount > 0)
                        continue;
                    // Column order is id, uid, uname, img, sex, viplevel, sendtime, ownid. dtSend
                    // is left unquoted here because it already carries its quotes or is null.
                    string sql = string.Format("insert or replace into family_apply values('{0}','{1}','{2}','{3}','{4}','{5}',{6},'{7}')",
                        nApplyID, sqlEscape(strUID), sqlEscape(strUserName), sqlEscape(strIcon), nSex, nVipLevel, dtSend,nownid);
                    YZAccessDB.QueryConfig(sql, null);

                    AddFamilyApplyDelegate kEventsDelegate = getPushEventDelegate<AddFamilyApplyDelegate>(PushEvent.kFamilyApply);
                    if (kEventsDelegate != null)
                    {
                        // The delegate receives dtSend in its SQL-literal form, with quotes or the
                        // word null.
                        FamilyApplyInfo info = new FamilyApplyInfo(nApplyID, strUID, strUserName, strIcon, nSex, nVipLevel, dtSend);
                        kEventsDelegate(info, true);
                    }
                }
                catch (Exception e)
                {
                    YZDebug.Log("parser family apply error!\n" + e.ToString());
                }
            }
        }

        /// <summary>
        /// Fills the LoginPrizeInfo singleton from a 5201 reply with code 1. Each field is
        /// overwritten only if present, except the date fields, which are always set.
        /// </summary>
        void getSignInDataCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode != 1)
            {
                return;
            }

            LoginPrizeInfo prizeInfo = LoginPrizeInfo.getInstance();

            if (data["days"] != null)
            {
                prizeInfo.m_nTimes = ConvertUtil.ToInt32(data["days"]);
            }

            // The server "time" must match yyyy-MM-dd exactly, apart from white space. ParseExact
            // throws FormatException otherwise, and nothing here catches it. Without "time" the
            // device's local date is used.
            DateTime now = DateTime.Now;
            if(data["time"] != null)
            {
                string strTime = ConvertUtil.ToString(data["time"]);
                IFormatProvider provider = new CultureInfo("en-us");
                string formatStr = "yyyy-MM-dd";
                now = DateTime.ParseExact(strTime, formatStr, provider, DateTimeStyles.AllowWhiteSpaces);
            }
          
            prizeInfo.m_nYear = now.Year;
            prizeInfo.m_nToday = now.Day;
            // m_nDays is the length of the current month, for example 29 for February in a leap
            // year and 30 for April.
            prizeInfo.m_nDays = DateTime.DaysInMonth(now.Year, now.Month);
            prizeInfo.m_nMonth = now.Month;
            if (data["flag"] != null)
            {
                prizeInfo.m_nGetSignIn = ConvertUtil.ToInt32(data["flag"]);
            }

            if (data["vipflag"] != null)
            {
                prizeInfo.m_nGetVip = ConvertUtil.ToInt32(data["vipflag"]);
            }

             // Both tip events are raised after every successful reply, whether or not the flags
             // changed.
             NewTipsManager.notifyTipsEvent(NewTipsEvent.kSignInRewardTips);
             NewTipsManager.notifyTipsEvent(NewTipsEvent.kVipRewardTips);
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
        /// Only queues the message. All handling happens later in Update.
        /// </summary>
        public void dataCallback(Message msg)
        {
            messageList.Add(msg);
        }

        /// <summary>
        /// Clearing m_bStartPush makes the next OnEnable, in the reloaded scene, send the 1100
        /// start request again.
        /// </summary>
        public void switchAcount()
        {
            UserInfo.getInstance().setSwitchAccount(true);
            StartShow.bShowToday = false;
            Loader.GetInstance().LoadLoginSence(this);
            m_bStartPush = false;
            
        }
        /// <summary>
        /// Sends command 1005 with the current uid.
        /// </summary>
        void userLoginOut()
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send(1005, ht);

        }
        public void exitHall()
        {
			sdk.onFinish();
        }

        /// <summary>
        /// Needs code 1. Option 11 carries only a notice change, so no broadcast row is stored or
        /// announced for it. All other options store one row in family_broadcast and notify
        /// kFamilyBroadcast. Every code-1 push then goes to updateFamilyData.
        /// </summary>
        void receiveFamilyBroadcast(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                 YZDebug.Log("receive family broadcast error!");
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode != 1)
            {
                return;
            }

            int nOption = 0;
            if (data["option"] != null)
            {
                nOption = ConvertUtil.ToInt32(data["option"]);
            }

            if (nOption != 11)
            {
                try
                {
                    FamilyBroadcastInfo item = new FamilyBroadcastInfo();
                    item.m_strContent = ConvertUtil.ToString(data["msg"]);
                    item.m_dtSend = Extends.toDateTime(ConvertUtil.ToString(data["sendtime"]));
                    item.m_nState = ConvertUtil.ToInt32(data["state"]);
                    item.m_nID = ConvertUtil.ToInt64(data["id"]);

                    long nOwnId = UserInfo.getInstance().getUserId();
                    // Column order is sendtime, content, state, id, ownid. A parse failure on any
                    // field skips the insert and the delegate but still reaches updateFamilyData.
                    string strSql = string.Format("insert or replace into family_broadcast values('{0:yyyy-MM-dd HH:mm:ss}','{1}','{2}','{3}','{4}');\r\n",
                        item.m_dtSend, sqlEscape(item.m_strContent), item.m_nState, item.m_nID, nOwnId);
                    YZAccessDB.QueryConfig(strSql, null);

                    AddFamilyBroadcastDelegate kEventsDelegate = getPushEventDelegate<AddFamilyBroadcastDelegate>(PushEvent.kFamilyBroadcast);
                    if (kEventsDelegate != null)
                    {
                        kEventsDelegate(item, true);
                    } 
                }
                catch (Exception e)
                {
                    YZDebug.Log("parser family broadcast error!\n" + e.ToString());
                }
               
            }

            updateFamilyData(data);
        }

        /// <summary>
        /// Applies the family membership change named by "option" to UserInfo, the local tables and
        /// the registered delegates. It needs both "option" and "fid". A missing "uid" becomes 0,
        /// which matches no real user, so the self-only branches do nothing.
        /// </summary>
        void updateFamilyData(JsonData data)
        {
            if (data == null || data["option"] == null || data["fid"] == null)
            {
                return;
            }

            long nFID = ConvertUtil.ToInt64(data["fid"]);
            int nUID = 0;
            if (data["uid"] != null)
            {
                nUID = ConvertUtil.ToInt32(data["uid"]);
            }

            UserInfo userInfo = UserInfo.getInstance();
            int nSelfUID = userInfo.getUserId();
            int nOption = ConvertUtil.ToInt32(data["option"]);
            switch (nOption)
            {
                // 删除成员
                case 1:
                    {
                        DeleteMemberDelegate kDeleteMemberDelegate = getPushEventDelegate<DeleteMemberDelegate>(PushEvent.kFamilyMemberDelete);
                        if (nUID == nSelfUID)
                        {
                            // When the removed member is this user, the family, the application
                            // status, the notice and the locally stored family rows are all
                            // cleared. The delegate is still told for any member.
                            userInfo.setFamilyID(0);
                            userInfo.setFamilyApplicationStatus(0);
                            userInfo.setFamilyNotice(string.Empty);
                            deleteFamilyData();
                        }
                        if (kDeleteMemberDelegate != null)
                        {
                            kDeleteMemberDelegate(nUID.ToString());
                        }
                    }
                    break;
                    // 退出家族
                case 2:
                    {
                        if (nUID == nSelfUID)
                        {
                            deleteFamilyData();
                            userInfo.setFamilyNotice(string.Empty);
                        }
                        // The application status is cleared whoever left. Only this user's own
                        // departure wipes local family data and the notice; the family ID is not
                        // changed here.
                        userInfo.setFamilyApplicationStatus(0);
                    }
                    break;

                    // 启用
                case 3:
                    {
                        if (nUID == nSelfUID)
                        {
                            userInfo.setFamilyStatus(1);
                        }

                        StatusChangeDelegate kStatusChangeDelegate = getPushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange);
                        if (kStatusChangeDelegate != null)
                        {
                            kStatusChangeDelegate(nUID.ToString(), 1);
                        }
                    }
                    break;
                    // 禁用
                case 4:
                    {
                        if (nUID == nSelfUID)
                        {
                            userInfo.setFamilyStatus(0);
                        }

                        StatusChangeDelegate kStatusChangeDelegate = getPushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange);
                        if (kStatusChangeDelegate != null)
                        {
                            kStatusChangeDelegate(nUID.ToString(), 0);
                        }
                    }
                    break;
                    // 转让首领
                case 5:
                    {
                        string strOldUID = string.Empty;
                        if (data["headuid"] != null)
                        {
                            strOldUID = ConvertUtil.ToString(data["headuid"]);
                        }

                        // If this user is the old or new leader, the leader-change delegate gets
                        // both ids. Otherwise the status delegate is called twice: old leader to
                        // 0, new leader to 2.
                        if (strOldUID == nSelfUID.ToString() || nUID == nSelfUID)
                        {
                            ShaikhChangeDelegate kShaikhChangeDelegate = getPushEventDelegate<ShaikhChangeDelegate>(PushEvent.kFamilyShaikhChange);
                            if (kShaikhChangeDelegate != null)
                            {
                                kShaikhChangeDelegate(strOldUID, nUID.ToString());
                            }
                        }
                        else
                        {
                            StatusChangeDelegate kStatusChangeDelegate = getPushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange);
                            if (kStatusChangeDelegate != null)
                            {
                                kStatusChangeDelegate(strOldUID, 0);
                                kStatusChangeDelegate(nUID.ToString(), 2);
                            }
                        }
                    }
                    break;
                    // 解散
                case 6:
                    {
                        // Dissolution clears family data for this user whatever uid the push
                        // names.
                        deleteFamilyData();
                        userInfo.setFamilyID(0);
                        userInfo.setFamilyApplicationStatus(0);
                        userInfo.setFamilyNotice(string.Empty);
                        StatusChangeDelegate kStatusChangeDelegate = getPushEventDelegate<StatusChangeDelegate>(PushEvent.kFamilyStatusChange);
                        if (kStatusChangeDelegate != null)
                        {
                            kStatusChangeDelegate(nUID.ToString(), 0);
                        }
                    }
                    break;
                // 批准入伙
                case 7:
                    {
                        // Only the approved user joins. The family ID comes from "fid", the family
                        // status starts at 0, and the notice is copied from "headnotice", or empty
                        // when absent.
                        if (nUID == nSelfUID)
                        {
                            userInfo.setFamilyID(nFID);
                            userInfo.setFamilyStatus(0);
                            userInfo.setFamilyApplicationStatus(0);
                            string strNotice = string.Empty;
                            if (data["headnotice"] != null)
                            {
                                strNotice = ConvertUtil.ToString(data["headnotice"]);
                            }
                            userInfo.setFamilyNotice(strNotice);
                        }
                    }
                    break;
                // 家族光荣变化
                case 8:
                    {
                        if (data["honor"] != null)
                        {
                            // Honor is parsed as a 32-bit value and widened to long for the
                            // delegate.
                            long nHonor = ConvertUtil.ToInt32(data["honor"]);
                            HonourChangeDelegate kHonourChangeDelegate = getPushEventDelegate<HonourChangeDelegate>(PushEvent.kFamilyHonourChange);
                            if (kHonourChangeDelegate != null)
                            {
                                kHonourChangeDelegate(nHonor);
                            }
                        }
                    }
                    break;
                // 家族勋章变化
                case 9:
                    {
                        // Both "medal" and "level" must be present, or nothing is reported.
                        if (data["medal"] != null && data["level"] != null)
                        {
                            int nMedal = ConvertUtil.ToInt32(data["medal"]);
                            int nLevel = ConvertUtil.ToInt32(data["level"]);
                            MedalChangeDelegate kMedalChangeDelegate = getPushEventDelegate<MedalChangeDelegate>(PushEvent.kFamilyMedalChange);
                            if (kMedalChangeDelegate != null)
                            {
                                kMedalChangeDelegate(nMedal, nLevel);
                            }
                        }
                    }
                    break;
                case 10:
                    {
                        // Option 10 is accepted but changes nothing.
                        break;
                    }
                // 首领修改公告
                case 11:
                    {
                        string strNotice = string.Empty;
                        if (data["headnotice"] != null)
                        {
                            strNotice = ConvertUtil.ToString(data["headnotice"]);
                        }
                        // Every member's stored notice is replaced. A missing "headnotice" clears
                        // it to an empty string.
                        userInfo.setFamilyNotice(strNotice);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs three deletes as one batch. It removes only the current user's rows from the chat,
        /// broadcast and apply tables, so other accounts' data on this device stays.
        /// </summary>
        void deleteFamilyData()
        {
            long nOwnId = UserInfo.getInstance().getUserId();
            string strSql = string.Format("delete from family_chat where ownid = {0};\r\n", nOwnId);
            strSql += string.Format("delete from family_broadcast where ownid = {0};\r\n", nOwnId);
            strSql += string.Format("delete from family_apply where ownid = {0};\r\n", nOwnId);
            YZAccessDB.QueryConfig(strSql, null);
        }

        /// <summary>
        /// Needs code 1 and a "results" array. Each entry is stored in family_chat and forwarded to
        /// the kFamilyChat delegate. A failing entry is logged and skipped.
        /// </summary>
        void receiveFamilyChat(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                 YZDebug.Log("push family chat info error!\n");
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode != 1 || data["results"] == null)
            {
                return;
            }

            JsonData jsonList = data["results"];
            for (int i = 0; i < jsonList.Count; ++i)
            {
                JsonData item = jsonList[i];
                if (item == null)
                {
                    continue;
                }

                FamilyChatInfo chatInfo = new FamilyChatInfo();
                try
                {
                    chatInfo.m_dtSend = Extends.toDateTime(ConvertUtil.ToString(item["sendtime"]));
                    chatInfo.m_strUID = ConvertUtil.ToString(item["uid"]);
                    chatInfo.m_strName = ConvertUtil.ToString(item["uname"]);
                    chatInfo.m_strIcon = ConvertUtil.ToString(item["img"]);
                    chatInfo.m_strContent = ConvertUtil.ToString(item["content"]);
                    chatInfo.m_nSex = ConvertUtil.ToInt32(item["sex"]);
                    chatInfo.m_nVipLevel = ConvertUtil.ToInt32(item["viplevel"]);
                    chatInfo.m_nStatus = ConvertUtil.ToInt32(item["status"]);
                    long nOwnId = UserInfo.getInstance().getUserId();
                    // Ten values in order: sendtime, uid, img, sex, uname, viplevel, content,
                    // status, ownid, and a constant 0 for the last column.
                    string userSql = string.Format("insert or replace into family_chat values('{0:yyyy-MM-dd HH:mm:ss}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}');",
                        chatInfo.m_dtSend, sqlEscape(chatInfo.m_strUID), sqlEscape(chatInfo.m_strIcon), chatInfo.m_nSex, sqlEscape(chatInfo.m_strName), chatInfo.m_nVipLevel,
                        sqlEscape(chatInfo.m_strContent), chatInfo.m_nStatus, nOwnId, 0);
                    YZAccessDB.QueryConfig(userSql, null);

                    AddFamilyChatDelegate kEventsDelegate = getPushEventDelegate<AddFamilyChatDelegate>(PushEvent.kFamilyChat);
                    if (kEventsDelegate != null)
                    {
                        kEventsDelegate(chatInfo, true);
                    }

                }
                catch (Exception e)
                {
                    YZDebug.Log("push family chat info error!" + e.ToString());
                }

            }

            // The family-chat tip depends only on the list being non-empty and the family widget
            // being hidden. It is set even if every entry failed to parse.
            if (jsonList.Count > 0)
            {
                if (!WidgetMgr.getInstance().getFamilyWidgetActive())
                {
                    Extends.setTipsState(TipsID.kFamilyChat, NewTipsEvent.kFamilyTips, 1);
                }
            }
        }

        /// <summary>
        /// Stores mail entries from a code-1 push in userMessage with one batched query. It then
        /// reports the last entry's sendtime back to the server with command 2013.
        /// </summary>
        void receiveMessage(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode != 1 || data["results"] == null)
            {
                return;
            }

            int nUserID = UserInfo.getInstance().getUserId();
            JsonData jsonList = data["results"];
            int nLen = jsonList.Count;
            // The delegate is looked up once, so a registration made during this loop is not seen
            // until the next push.
            AddMailMessageDelegate kEventsDelegate = getPushEventDelegate<AddMailMessageDelegate>(PushEvent.kMailMessage);
            string strSql = string.Empty;
            for (int i = 0; i < nLen; ++i)
            {
                JsonData item = jsonList[i];
                // Entries without "content" are neither stored nor forwarded, and they do not
                // clear bFirstReceiveMessage.
                if (item != null && item["content"] != null)
                {
                    MessageItem mailItem = new MessageItem();
                    mailItem.m_strUID = nUserID.ToString();
                    mailItem.m_strContent = ConvertUtil.ToString(item["content"]);
                    mailItem.m_strMsgID = ConvertUtil.ToString(item["id"]);
                    mailItem.m_strGoods = ConvertUtil.ToString(item["items"]);
                    mailItem.m_nState = ConvertUtil.ToInt32(item["state"]);
                    mailItem.m_dtTime = Extends.toDateTime(ConvertUtil.ToString(item["sendtime"]));

                    string sql = string.Format("insert into userMessage(msgID,uid,msg,gift,state,sendtime) values('{0}','{1}','{2}','{3}','{4}','{5:yyyy-MM-dd HH:mm:ss}');\r\n",
                           sqlEscape(mailItem.m_strMsgID), nUserID, sqlEscape(mailItem.m_strContent), sqlEscape(mailItem.m_strGoods), mailItem.m_nState, mailItem.m_dtTime);
                    strSql += sql;
                    // For the first push after OnEnable with three valid entries, entry 0 is
                    // stored only and entries 1 and 2 are also forwarded. Later pushes forward
                    // every entry.
                    if (kEventsDelegate != null && !bFirstReceiveMessage )
                    {
                        kEventsDelegate(mailItem, true);
                    }
                    bFirstReceiveMessage = false;
                }
            }
            // All inserts go out in one call. When no entry qualified, strSql is still an empty
            // string.
            YZAccessDB.QueryConfig(strSql, null);
            if (nLen > 0)
            {
                Hashtable ht = new Hashtable();
                // Uses the sendtime of the last array entry, even when that entry lacked content
                // and was skipped above.
                ht.Add("msgdate", ConvertUtil.ToString(jsonList[nLen - 1]["sendtime"]));
                SocketClient.GetInstance().send(2013, ht);
            }

			// The mail tip is raised only when no mail delegate is registered, that is when no
			// screen is listening for live mail.
			if (kEventsDelegate == null)
			{
				Extends.setTipsState(TipsID.kMailMessage, NewTipsEvent.kMailMessageTips, 1);
			}
        }

    }
}
