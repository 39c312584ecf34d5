/*
 * Shows a family's chat and broadcast history from the local SQLite store as a paged NGUI table,
 * and sends new chat messages over the family socket. On enable it binds push and network
 * handlers, empties the table and resets to the chat view, then half a second later counts the
 * stored rows, works out the last page and loads it. Each page's rows are grouped by day: a split
 * item is added for each new day, and one split item carries the button that loads the previous
 * page. m_nState selects the view: 0 shows chat plus broadcasts, and 1 shows broadcasts only. Both
 * the page queries and the item-adding methods check m_nState, so switching views or re-enabling
 * must clear the table, dayList and btnPrev together.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System;

namespace SYNEVAN
{
    public class FamilyChatWidget : MonoBehaviour
    {
        /// <summary>
        /// Parent of every row and split item; clearList empties it and refreshList lays it out.
        /// </summary>
        private GameObject table;
        private UITable uiTable;
        /// <summary>
        /// Templates cloned into the table with NGUITools.AddChild, one per chat row, broadcast row
        /// or day separator.
        /// </summary>
        private GameObject chatItem;
        private GameObject broadcastItem;
        private UIScrollBar scrollbar;
        private GameObject splitItem;
        private GameObject btnViewChat;
        private GameObject btnViewBroadcast;
        /// <summary>
        /// Paging state set by initList. Pages are 1-based and count from the oldest rows (queries
        /// order by send_time ascending), so the last page holds the newest rows. m_nCurrCount is
        /// the row count on that last page.
        /// </summary>
        private int m_nTotalPage;
        private int m_nTotalCount;
        private int m_nCurrPage;
        private int m_nCurrCount;
        /// <summary>
        /// The split item currently showing the previous-page button; it is null until a page adds
        /// its first day, and it is reset whenever the table is cleared.
        /// </summary>
        private FamilySplitItem btnPrev;
        private GameObject btnSend;
        private UIInput inputContent;
        public GameObject loadingWidget;
        public PlayerInfoWidget playerInfoWidget;
        private UIScrollView scrollview;
        /// <summary>
        /// Makes initControl run once, on the first enable; the looked-up controls are kept across
        /// later disables.
        /// </summary>
        private bool bInitControl = false;
        /// <summary>
        /// 0 is the chat view, which shows chat and broadcasts, and 1 is the broadcast-only view.
        /// </summary>
        private int m_nState = 0;
        /// <summary>
        /// Days in yyyy-MM-dd form that already have a split item in the table, so later pages
        /// don't add a second separator for the same day.
        /// </summary>
        private List<string> dayList = new List<string>();
        /// <summary>
        /// Rows per page, used both for the page arithmetic and for the SQL limit and offset.
        /// </summary>
        private int m_nLimit = 20;

        /// <summary>
        /// Routes the server's reply to a chat send to sendFamilyChatCallback; OnDisable removes
        /// the same pairing.
        /// </summary>
        private void addNetworkDelegate()
        {
            FamilyMineWidget.addNetworkDelegate((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, sendFamilyChatCallback);
        }

        private void removeNetworkDelegate()
        {
            FamilyMineWidget.removeNetworkDelegate((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, sendFamilyChatCallback);
        }

        private void OnEnable()
        {
            // Controls are looked up and button handlers bound only on the first enable.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Live pushes add single rows through the same methods that build rows from the
            // database.
            PushListener.addPushEventDelegate<AddFamilyChatDelegate>(PushEvent.kFamilyChat, addFamilyChatItem);
            PushListener.addPushEventDelegate<AddFamilyBroadcastDelegate>(PushEvent.kFamilyBroadcast, addFamilyBroadcastItem);
            addNetworkDelegate();
            // The reset runs before initList because initList reads m_nState, and the page code
            // reads dayList and btnPrev.
            clearList();
            m_nState = 0;
            initUI();
            dayList.Clear();
            btnPrev = null;
            // The list is loaded half a second after enabling rather than in this call.
            Invoke("initList", 0.5f);
            // Opening the chat clears its tip badge and marks the stored chat rows read.
            Extends.setTipsState(TipsID.kFamilyChat, NewTipsEvent.kFamilyTips, 0);
            readMessage();
        }

        private void OnDisable()
        {
            // Undoes each registration made in OnEnable.
            PushListener.removePushEventDelegate<AddFamilyChatDelegate>(PushEvent.kFamilyChat, addFamilyChatItem);
            PushListener.removePushEventDelegate<AddFamilyBroadcastDelegate>(PushEvent.kFamilyBroadcast, addFamilyBroadcastItem);
            removeNetworkDelegate();
            clearList();
            // Hides the loading indicator so that a send still waiting for its reply doesn't leave
            // it shown when the widget is reopened.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        private void initControl()
        {
            // Paths are relative to this widget. A failed lookup leaves the field null, and the
            // null checks here and in later methods skip that control.
            table = Extends.findGameObject(transform, "Scroll View/Table");
            uiTable = Extends.findComponent<UITable>(transform, "Scroll View/Table");
            chatItem = Extends.findGameObject(transform, "Scroll View/chat_item");
            broadcastItem = Extends.findGameObject(transform, "Scroll View/broadcast_item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
            scrollview = Extends.findComponent<UIScrollView>(transform, "Scroll View");
            splitItem = Extends.findGameObject(transform, "Scroll View/split_item");
            btnViewChat = Extends.findGameObject(transform, "type_switch/btnChat");
            btnViewBroadcast = Extends.findGameObject(transform, "type_switch/btnBroadcast");
            btnSend = Extends.findGameObject(transform, "bottom/btnSend");
            inputContent = Extends.findComponent<UIInput>(transform, "bottom/inputMsg");

            if (btnViewBroadcast != null)
            {
                UIEventListener.Get(btnViewBroadcast).onClick = switchToBroadcast;
            }
            if (btnViewChat != null)
            {
                UIEventListener.Get(btnViewChat).onClick = switchToChat;
            }
            if (btnSend != null)
            {
                UIEventListener.Get(btnSend).onClick = sendFamilyChat;
            }
        }

        /// <summary>
        /// Empties the table of all row and split items.
        /// </summary>
        private void clearList()
        {
            if (table != null)
            {
                int nCount = table.transform.childCount;
                for (int i = 0; i < nCount; ++i)
                {
                    Transform child = table.transform.GetChild(i);
                    Destroy(child.gameObject);
                }
                // Destroy only takes effect at the end of the frame, so detaching empties the
                // child list at once and a Reposition in the same frame lays out only the new
                // items.
                table.transform.DetachChildren();
            }
        }

        private void refreshList()
        {
            // Lays the table out again after items are added. Reposition runs now and
            // repositionNow requests another pass, and the scrollbar value 1 moves the view to the
            // end of the list.
            GridAid gridAid = table.GetComponent<GridAid>();
            if (gridAid != null)
            {
                gridAid.reset();
            }
            if (uiTable != null)
            {
                uiTable.Reposition();
                uiTable.repositionNow = true;
            }
            if (scrollbar != null)
            {
                scrollbar.value = 1.0f;
            }
            if (scrollview != null)
            {
                scrollview.UpdatePosition();
            }
        }

        private void refreshListAndToTop()
        {
            GridAid gridAid = table.GetComponent<GridAid>();
            if (gridAid != null)
            {
                gridAid.reset();
            }
            if (uiTable != null)
            {
                uiTable.Reposition();
                uiTable.repositionNow = true;
            }
            if (scrollbar != null)
            {
                // Same as refreshList except that it scrolls to the opposite end; prevPage uses it
                // after adding an earlier page.
                scrollbar.value = 0.0f;
            }
            if (scrollview != null)
            {
                scrollview.UpdatePosition();
            }
        }

        /// <summary>
        /// Puts the buttons in the chat-view state: the broadcast button is shown so the user can
        /// switch, the chat button is hidden, and the input is emptied.
        /// </summary>
        private void initUI()
        {
            if (btnViewChat != null)
            {
                btnViewChat.SetActive(false);
            }
            if (btnViewBroadcast != null)
            {
                btnViewBroadcast.SetActive(true);
            }
            if (inputContent != null)
            {
                inputContent.value = null;
            }
        }

        private void initList()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int userid = userInfo.getUserId();
            int nChatTotalCount = getChatTotal();
            int nBroadCastTotalCount = getBroadCastTotal();
            m_nTotalCount = nChatTotalCount + nBroadCastTotalCount;
            // The broadcast view pages over broadcasts alone, matching the broadcast-only query in
            // addCurrPageItem.
            if (m_nState == 1)
            {
                m_nTotalCount = nBroadCastTotalCount;
            }
            // Example: 45 rows give 5 on the last page and 2 full pages, so there are 3 pages and
            // the current page is 3. With 40 rows the remainder is 0, so the last page holds a
            // full 20 and the current page is 2.
            m_nCurrCount = m_nTotalCount % m_nLimit;
            m_nTotalPage = m_nTotalCount / m_nLimit;
            if (m_nCurrCount > 0)
            {
                m_nTotalPage++;
                m_nCurrPage = m_nTotalPage;
            }
            else
            {
                m_nCurrCount = m_nLimit;
                m_nCurrPage = m_nTotalPage;
            }

            addCurrPageItem();
            refreshList();
        }

        private int getChatTotal()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int userid = userInfo.getUserId();
            int nTotal = 0;
            // Counts only the current user's rows, which are keyed by ownid.
            string s_data = string.Format("select count(*) from family_chat where ownid={0}", userid);
            YZAccessDB.QueryConfig(s_data, delegate (SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nTotal += sdr.GetInt32(0);
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log(e.ToString());
                    }
                }
            });

            // Stays 0 when no row is read or the read throws.
            return nTotal;
        }

        private int getBroadCastTotal()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int userid = userInfo.getUserId();
            int nTotal = 0;
            string s_data = string.Format("select count(*) from family_broadcast where ownid={0}", userInfo.getUserId());
            YZAccessDB.QueryConfig(s_data, delegate (SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nTotal = sdr.GetInt32(0);
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log(e.ToString());
                    }
                }
            });

            return nTotal;
        }

        /// <summary>
        /// Loads page m_nCurrPage. It first reads only the send times of that page's rows to get a
        /// time range and the new days, then adds the full chat and broadcast rows inside that
        /// range, and finally adds split items for the new days and sets up the previous-page
        /// button.
        /// </summary>
        private void addCurrPageItem()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int userid = userInfo.getUserId();
            // Page 3 starts at offset 40.
            int nStartIndex = (m_nCurrPage - 1) * m_nLimit;
            // The union merges both tables' times into one ascending order, so the limit and
            // offset page over chat and broadcasts together.
            string s_data = string.Format("select * from (select send_time,content from family_chat where ownid = {0} union select send_time,content from family_broadcast where ownid ={0}) order by send_time limit {1} offset {2}", userid, m_nLimit, nStartIndex);
            if (m_nState == 1)
            {
                s_data = string.Format("select send_time from family_broadcast where ownid={0} order by send_time limit {1} offset {2}", userid, m_nLimit, nStartIndex);
            }
            List<DateTime> timeList = new List<DateTime>();
            List<string> splitList = new List<string>();

            YZAccessDB.QueryConfig(s_data, delegate (SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        DateTime dtTemp = sdr.GetDateTime(0);
                        string strday = string.Format("{0:yyyy-MM-dd}", dtTemp);
                        // A day is collected only if it has no split item in the table yet and is
                        // not already collected on this page.
                        if (!dayList.Contains(strday) && !splitList.Contains(strday))
                        {
                            splitList.Add(strday);
                        }
                        timeList.Add(dtTemp);
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log(e.ToString());
                    }
                }
            });

            // With a single row the range runs from that row's time to tomorrow, as given by
            // LoginPrizeInfo.
            if (timeList.Count == 1)
            {
                DateTime dtBegin = timeList[0];
                DateTime dtEnd = LoginPrizeInfo.getInstance().getTomorrow();
                addChatItem(dtBegin, dtEnd);
                addBroadcastItem(dtBegin, dtEnd);
            }
            else if (timeList.Count > 1)
            {
                DateTime dtBegin = timeList[0];
                // The bounds are formatted to whole seconds, so the extra second keeps rows
                // stamped within the last row's second inside the range.
                DateTime dtEnd = timeList[timeList.Count - 1].AddSeconds(1.0);
                addChatItem(dtBegin, dtEnd);
                addBroadcastItem(dtBegin, dtEnd);
                timeList.Clear();
            }
            if (splitList.Count > 0)
            {
                // yyyy-MM-dd strings sort chronologically, so the separators are added oldest
                // first.
                splitList.Sort(string.Compare);
                for (int i = 0; i < splitList.Count; ++i)
                {
                    string strday = splitList[i];
                    bool bAddBtnPrev = false;
                    // With no previous-page holder yet, the first new separator takes the button.
                    if (btnPrev == null)
                    {
                        bAddBtnPrev = true;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            string strTemp = strday.Replace("-", string.Empty);
                            // The first new day, with its dashes removed, is compared with
                            // splitItem's name. If it sorts lower, the old holder's button is
                            // hidden and this separator takes the button over.
                            if (strTemp.CompareTo(splitItem.name) < 0)
                            {
                                bAddBtnPrev = true;
                                btnPrev.showPrevButton(false);
                            }
                        }
                    }
                    FamilySplitItem fsi = addSplitItem(strday);
                    if (bAddBtnPrev)
                    {
                        // The button is shown only while an earlier page exists.
                        fsi.showPrevButton(m_nCurrPage > 1);
                        btnPrev = fsi;
                    }
                    dayList.Add(strday);
                }
                splitList.Clear();
            }
            else
            {
                // When the page adds no new day, the existing holder's button is still updated, so
                // reaching page 1 hides it.
                if (btnPrev != null)
                {
                    btnPrev.showPrevButton(m_nCurrPage > 1);
                }
            }
        }

        private void addChatItem(DateTime dtBegin, DateTime dtEnd)
        {
            // Chat rows are not shown in the broadcast view.
            if (m_nState != 0)
            {
                return;
            }
            long userid = UserInfo.getInstance().getUserId();
            // The reader below takes columns by index 0–7 in this select order, so reordering the
            // columns breaks the reads.
            string s_data = string.Format("select send_time,uid,icon,sex,name,viplevel,content,status from family_chat where ownid = {0} and send_time between '{1:yyyy-MM-dd HH:mm:ss}' and '{2:yyyy-MM-dd HH:mm:ss}'", userid, dtBegin, dtEnd);
            YZAccessDB.QueryConfig(s_data, delegate (SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        FamilyChatInfo oInfo = new FamilyChatInfo();
                        oInfo.m_dtSend = sdr.GetDateTime(0);
                        oInfo.m_strUID = sdr.GetString(1);
                        oInfo.m_strIcon = sdr.GetString(2);
                        oInfo.m_nSex = sdr.GetInt32(3);
                        oInfo.m_strName = sdr.GetString(4);
                        oInfo.m_nVipLevel = sdr.GetInt32(5);
                        oInfo.m_strContent = sdr.GetString(6);
                        oInfo.m_nStatus = sdr.GetInt32(7);
                        // The false flag skips the relayout after each row; the caller lays the
                        // table out once after the page is loaded.
                        addFamilyChatItem(oInfo, false);
                    }
                    catch (Exception e)
                    {
                        // A failing row is logged and skipped, and the loop goes on to the next
                        // row.
                        YZDebug.Log("query family chat failed!\n" + e.ToString());
                    }
                }
            });
        }

        private void addBroadcastItem(DateTime dtBegin, DateTime dtEnd)
        {
            long userid = UserInfo.getInstance().getUserId();
            // Broadcast rows are added in both views, with the same range and the same per-row
            // error handling as addChatItem.
            string s_data = string.Format("select send_time,content,state from family_broadcast where ownid = {0} and send_time between '{1:yyyy-MM-dd HH:mm:ss}'  and '{2:yyyy-MM-dd HH:mm:ss}'", userid, dtBegin, dtEnd);
            YZAccessDB.QueryConfig(s_data, delegate (SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        FamilyBroadcastInfo oInfo = new FamilyBroadcastInfo();
                        oInfo.m_dtSend = sdr.GetDateTime(0);
                        oInfo.m_strContent = sdr.GetString(1);
                        oInfo.m_nState = sdr.GetInt32(2);
                        addFamilyBroadcastItem(oInfo, false);
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log("query family broadcast failed!\n" + e.ToString());
                    }
                }
            });
        }

        private FamilySplitItem addSplitItem(string strSplitDay)
        {
            // Returns null when the table or template is missing or the day string is empty.
            if (table == null || splitItem == null || string.IsNullOrEmpty(strSplitDay))
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(table, splitItem);
            if (go == null)
            {
                return null;
            }
            FamilySplitItem fsi = go.GetComponent<FamilySplitItem>();
            if (fsi != null)
            {
                // The name is the day without dashes (yyyy-MM-dd becomes yyyyMMdd), and
                // addCurrPageItem compares it as a string.
                fsi.name = strSplitDay.Replace("-", string.Empty);
                // Clicking the separator's previous button calls prevPage.
                fsi.setItemInfo(strSplitDay, prevPage);
            }
            return fsi;
        }

        /// <summary>
        /// 添加家族聊天项
        /// </summary>
        private void addFamilyChatItem(FamilyChatInfo oInfo, bool bRefresh)
        {
            // Chat rows are ignored in the broadcast view, and this includes pushed messages.
            if (m_nState == 1)
            {
                return;
            }
            if (table == null || chatItem == null || oInfo == null)
            {
                return;
            }
            GameObject go = NGUITools.AddChild(table, chatItem);
            if (go == null)
            {
                return;
            }
            FamilyChatItem fci = go.GetComponent<FamilyChatItem>();
            if (fci != null)
            {
                // Clicking a row's sender opens showPlayerInfo, and the item reports messages
                // through showTips.
                fci.setItemInfo(oInfo, showPlayerInfo, showTips);
            }
            // Callers that add a single row pass true to lay the table out at once; page loads
            // pass false.
            if (bRefresh)
            {
                refreshList();
            }
        }

        /// <summary>
        /// 添加家族公告项
        /// </summary>
        private void addFamilyBroadcastItem(FamilyBroadcastInfo oInfo, bool bRefresh)
        {
            // Unlike chat rows, broadcast rows are added whatever the view.
            if (table == null || broadcastItem == null || oInfo == null)
            {
                return;
            }
            GameObject go = NGUITools.AddChild(table, broadcastItem);
            if (go == null)
            {
                return;
            }
            FamilyBroadcastItem fci = go.GetComponent<FamilyBroadcastItem>();
            if (fci != null)
            {
                fci.setItemInfo(oInfo);
            }
            if (bRefresh)
            {
                refreshList();
            }
        }

        /// <summary>
        /// 查看说话玩家身份信息
        /// </summary>
        private void showPlayerInfo(FamilyChatInfo oInfo)
        {
            if (playerInfoWidget != null)
            {
                // Convert.ToInt64 throws if m_strUID is not a number.
                long userid = System.Convert.ToInt64(oInfo.m_strUID);
                playerInfoWidget.setPlayerInfo(false, userid);
                playerInfoWidget.gameObject.SetActive (true);
            }
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        private void showTips(string strTips)
        {
            TipsWidget.showTip(strTips);
        }

        private void sendFamilyChat(GameObject go)
        {
            // Nothing is sent without the input control.
            if (inputContent == null)
            {
                YZDebug.Log("the input control is null!");
                return;
            }
            string strMsg = inputContent.value;
            // An empty message shows a confirmation box and is not sent.
            if (string.IsNullOrEmpty(strMsg))
            {
                ConfirmWidget.confirm("发送的内容不能为空!");
                return;
            }
            UserInfo userInfo = UserInfo.getInstance();
            Hashtable hash = new Hashtable();
            hash.Add("uid", userInfo.getUserId());
            hash.Add("content", inputContent.value);
            // The loading indicator stays up until sendFamilyChatCallback hides it.
            FamilyMineWidget.sendNetworkCmd((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, hash);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        private void sendFamilyChatCallback(JsonData data)
        {
            // The loading indicator is hidden first, whatever the reply holds.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
            if (data == null || data["code"] == null)
            {
                YZDebug.Log("send family chat error!");
                return;
            }
            int nCode = ConvertUtil.ToInt32(data["code"]);
            switch (nCode)
            {
                case (int)CMD_ERROR_CODE.CEC_Parameter: //参数错误
                    {
                        TipsWidget.showTip("参数错误,发送失败!");
                    }
                    break;
                case (int)CMD_ERROR_CODE.CEC_NotInFamily: //没有家族
                    {
                        TipsWidget.showTip("您还没有家族,发送失败!");
                    }
                    break;
                case -625: //禁止刷屏
                    {
                        TipsWidget.showTip("对不起,禁止刷屏!");
                    }
                    break;
                case -626: //禁言
                    {
                        TipsWidget.showTip("对不起,您被族长禁言了!");
                    }
                    break;
                // Success only clears the input; the table is not changed here.
                case 1:
                    {
                        if (inputContent != null)
                        {
                            inputContent.value = string.Empty;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void switchToChat(GameObject go)
        {
            if (btnViewBroadcast != null)
            {
                btnViewBroadcast.SetActive(true);
            }
            if (btnViewChat != null)
            {
                btnViewChat.SetActive(false);
            }
            // Repeats the reset from OnEnable for the chat view, then reloads at once without the
            // delay.
            m_nState = 0;
            clearList();
            btnPrev = null;
            dayList.Clear();
            initList();
        }

        private void switchToBroadcast(GameObject go)
        {
            if (btnViewBroadcast != null)
            {
                btnViewBroadcast.SetActive(false);
            }
            if (btnViewChat != null)
            {
                btnViewChat.SetActive(true);
            }
            // Same reset as switchToChat but for the broadcast-only view, so initList pages over
            // broadcasts alone.
            m_nState = 1;
            clearList();
            btnPrev = null;
            dayList.Clear();
            initList();
        }

        private void valueChange()
        {
        }

        /// <summary>
        /// 查看上一页记录
        /// </summary>
        private void prevPage(GameObject go)
        {
            // Only runs while an earlier page exists. The earlier rows are added to the existing
            // table, and dayList keeps the days already shown from getting a second separator.
            if (m_nCurrPage > 1)
            {
                m_nCurrPage--;
                addCurrPageItem();
                refreshListAndToTop();
            }
        }
        /// <summary>
        /// 阅读信息
        /// </summary>
        public void readMessage()
        {
            // Marks every chat row of the current user as read; the callback is null because no
            // result is read.
            string owndid = string.Empty + UserInfo.getInstance().getUserId();
            string s_data = "update family_chat set read=1 where ownid='" + owndid + "'";
            YZAccessDB.QueryConfig(s_data, null);
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
};
