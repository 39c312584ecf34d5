/*
 * Shows one page of the player's friends in a scrolling NGUI grid, with a customer-service entry
 * ahead of the friend rows and a VIP hint line. Requests go out through sclient to fetch a list
 * page, to join a friend's game, or to run the no-evaluation check. The network callback only
 * queues the replies in messageList, and Update passes one per frame to handleUIMessage, which
 * routes it by message id. OnEnable subscribes, clears the grid and schedules the first page
 * request; OnDisable undoes all three. The paging buttons, the request and the reply share the
 * page counters m_nCurrPage and m_nTotalPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
    public partial class FriendList : AbstractNetCallback
    {
        private GameObject grid = null;
        private GameObject friendPrefabs = null;
        private UIScrollBar scrollbar = null;
        private GameObject noFriendTips = null;
        private GameObject customServicePrefabs = null;
        private UIButton btnPrevPage = null;
        private UIButton btnNextPage = null;
        private UIButton btnEvaluate = null;
        /// <summary>
        /// Replies waiting to be handled from the main loop. dataCallback fills it, and Update
        /// drains it oldest first, one entry per frame.
        /// </summary>
        private List<Message> messageList = new List<Message>();

        // 当前页码
        private int m_nCurrPage = 1;

        // 总页数
        private int m_nTotalPage = 1;

        /// <summary>
        /// Optional overlay shown while a request is pending. Every use is null-checked.
        /// </summary>
        public GameObject loadingWidget = null;

        public PlayerInfoWidget playerInfoWidget;
        public MyChatDetailScript chatMgr;
        public EvaluateWidget evaluateWidget;
        private GameObject btnGotoVip = null;

        /// <summary>
        /// Makes initControl's lookups and its evaluate click handler run only once, so re-enabling
        /// the panel does not add a second onClick entry.
        /// </summary>
        private bool bInitControl = false;
        /// <summary>
        /// Tracks whether the handlers are attached, so repeated enables or disables never add or
        /// remove a handler twice.
        /// </summary>
        private bool bInitDelegate = false;
        public UILabel labVipContent = null;

        public JoinGame joinGame;
        public SwitchWidget backpack_widget = null;
        public GameObject friendWidget = null;

        /// <summary>
        ///  添加委托
        /// </summary>
        private void addDelegate()
        {
            // initNetWork runs before sclient's events are touched, and the flag limits each
            // handler to one attachment.
            if (!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                // One dataCallback serves both the friend event stream and the no-evaluation event
                // stream. It filters by message id.
                sclient.CallBack_Friend_Event += dataCallback;
                sclient.CallBack_No_Evaluate_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        /// <summary>
        /// 移除委托
        /// </summary>
        private void removeDelegate()
        {
            // Detaches exactly what addDelegate attached, and only if it was attached.
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Friend_Event -= dataCallback;
                sclient.CallBack_No_Evaluate_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// The order matters. Handlers go on before any request is sent, so no reply is missed. The
        /// grid is emptied of the previous page. The request itself waits 0.5 s through Invoke,
        /// which OnDisable cancels by the same method name.
        /// </summary>
        private void OnEnable()
        {
            addDelegate();
            // Keeps the VIP hint current while the panel is open. OnDisable removes this listener
            // again.
            UserInfo.addEventListener(UserInfoEvent.kVipLevelChange, setVipContent);
            // Control lookups happen on the first enable only; later enables reuse the cached
            // references.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // 清空列表
            clearList();

            // 这个延迟主要是为了界面的刷新
            Invoke("getFriendList", 0.5f);
            setVipContent();
        }

        /// <summary>
        /// Builds the VIP hint from the friend limit of the next VIP level. Level 18 is treated as
        /// the top: the next level stays 18, the text states the current limit, and the go-to-VIP
        /// button is hidden. Example: at level 5 the line names VIP6 and getFriendLimit(6); at
        /// level 18 it names VIP18 and getFriendLimit(18).
        /// </summary>
        void setVipContent()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int nLevel = userInfo.getVipLevel();
            int nNextLevel = nLevel + 1;
            if (nLevel == 18)
            {
                nNextLevel = nLevel;
            }
            int nFriendLimit = userInfo.getFriendLimit(nNextLevel);
            // The bracketed hex codes and [-] are NGUI color markup, with the level and the limit
            // drawn in yellow inside the base text color.
            string content = String.Format("[381300]达到[ffff00]VIP{0}[-]后,好友上限可以达到[ffff00]{1}[-]人.[-]", nNextLevel, nFriendLimit);
            if (nLevel == 18)
            {
                content = String.Format("[381300]尊贵的[ffff00]VIP{0}[-]用户,您的好友上限为[ffff00]{1}[-]人.[-]", nNextLevel, nFriendLimit);
            }
            labVipContent.text = content;
            if (btnGotoVip != null)
            {
                btnGotoVip.SetActive(nLevel < 18);
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void initControl()
        {
            // Paths are relative to this panel. friend_item and custom_service are templates
            // cloned into the grid, not rows themselves.
            grid = transform.findGameObject("Scroll View/Grid");
            friendPrefabs = transform.findGameObject("Scroll View/friend_item");
            customServicePrefabs = transform.findGameObject("Scroll View/custom_service");
            noFriendTips = transform.findGameObject("no_friend_tips");
            scrollbar = transform.findComponent<UIScrollBar>("scrollbar");
            btnPrevPage = transform.findComponent<UIButton>("prev_page");
            btnNextPage = transform.findComponent<UIButton>("next_page");
            btnEvaluate = transform.findComponent<UIButton>("Scroll View/custom_service/btnEvaluate");
            btnGotoVip = transform.findGameObject("btn_vip");

            // 添加评价客服的点击事件
            EventDelegate onClickEvaluate = new EventDelegate(this, "noEvaluate");
            // NGUI binds this handler to the method by its name string, so noEvaluate must keep
            // that name.
            btnEvaluate.onClick.Add(onClickEvaluate);
        }

        /// <summary>
        /// Cancelling the pending Invoke keeps a request from going out after the panel closes. The
        /// listener removal and clearList mirror OnEnable.
        /// </summary>
        private void OnDisable()
        {
            // 取消延迟请求
            CancelInvoke("getFriendList");

            // 删除委托
            removeDelegate();
            UserInfo.removeEventListener(UserInfoEvent.kVipLevelChange, setVipContent);

            // 清空列表
            clearList();

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        /// <summary>
        /// Handles at most one queued reply per frame, in arrival order, so UI changes run from
        /// Unity's main loop.
        /// </summary>
        private void Update()
        {
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// Requests page m_nCurrPage after clamping it into 1..m_nTotalPage; the reply then updates
        /// m_nTotalPage. Example: on page 3 of 3, nextPage raises the page to 4 and the clamp
        /// brings it back to 3. From page 1, prevPage gives 0, which is clamped to 1.
        /// </summary>
        private void getFriendList()
        {
            // 如果界面不存在,就不向服务器发出请求
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }

            if (m_nCurrPage < 1)
            {
                m_nCurrPage = 1;
            }

            if (m_nTotalPage < 1)
            {
                m_nTotalPage = 1;
            }

            if (m_nCurrPage > m_nTotalPage)
            {
                m_nCurrPage = m_nTotalPage;
            }

            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            // "pi" carries the clamped page number.
            ht.Add("pi", m_nCurrPage);
            // 查询该玩家的好友列表
            ht.Add("flag", 1);
            sclient.send((int)MessageID.kGetFriendList, ht);

            // The overlay stays up until handleUIMessage processes the kGetFriendList reply.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Dispatches a queued reply by its cid. The list reply and the no-evaluate reply always
        /// hide the overlay after their callback. The join reply leaves the overlay to
        /// joinFriendGameCallback, which keeps it up on success while the game scene loads.
        /// </summary>
        private void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                case (int)MessageID.kGetFriendList:
                    YZDebug.Log("get friend list call back");
                    getFriendListCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                case (int)MessageID.kJoinFriendGame:
                    YZDebug.Log("join friend game call back");
                    joinFriendGameCallback(msg.getJData());
                    break;
                case (int)MessageID.kNoEvaluate:
                    YZDebug.Log("no evaluate call back");
                    noEvaluateCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;

            }
        }

        /// <summary>
        /// 获取好友列表回调
        /// </summary>
        /// <param name="data"></param>
        private void getFriendListCallback(JsonData data)
        {
            // A reply without a code is dropped entirely, leaving the page buttons and the grid as
            // they were.
            if (data == null ||
                data["code"] == null)
            {
                return;
            }

            int code = data["code"].ToInt32();
            // 总页数，默认不返回
            m_nTotalPage = 1;
            if (data["tp"] != null)
            {
                m_nTotalPage = data["tp"].ToInt32();
                if (m_nTotalPage < 1)
                {
                    m_nTotalPage = 1;
                }

            }
            // The buttons are updated even when the code reports failure. Example: page 2 of 3
            // enables both buttons; page 3 of 3 disables next.
            if (btnNextPage != null)
            {
                btnNextPage.isEnabled = m_nCurrPage < m_nTotalPage;
            }
            if (btnPrevPage != null)
            {
                btnPrevPage.isEnabled = m_nCurrPage > 1;
            }
            // A failed code or a missing "results" leaves the grid empty, without the service
            // entry either.
            if (code != 1 ||
                data["results"] == null)
            {
                return;
            }

            // 添加客服评价
            GameObject customItem = NGUITools.AddChild(grid, customServicePrefabs);
            // The service clone is activated explicitly and is added before any friend row.
            customItem.SetActive(true);
            CustomServiceItem customScript = customItem.GetComponent<CustomServiceItem>();
            if (customScript != null)
            {
                customScript.setChatWidget(chatMgr);
            }

            // 解析好友信息
            JsonData jArr = data["results"];
            for (int i = 0; i < jArr.Count; i++)
            {
                FriendItem friendItem = null;
                // Entries that parse to null, meaning null or empty objects, are skipped without
                // adding a row.
                parseFriendInfo(jArr[i], out friendItem);
                if (friendItem != null)
                {
                    GameObject item = NGUITools.AddChild(grid, friendPrefabs);
                    // Each row receives this panel's GameObject along with its data.
                    item.GetComponent<FriendInfoMgr>().setFriendInfo(friendItem, gameObject);
                    UIWidget widget = item.GetComponent<UIWidget>();
                    Transform anchorObj = grid.transform.parent;
                    // SetAnchor ties every side to the scroll view. Clearing the top and bottom
                    // targets leaves only the horizontal sides anchored, so the width follows the
                    // view while the grid sets each row's vertical position.
                    widget.SetAnchor(anchorObj);
                    widget.bottomAnchor.target = null;
                    widget.topAnchor.target = null;
                }
            }

            // Passes false, so only the layout and the scroll position are refreshed.
            flushFriendList(false);
        }

        /// <summary>
        /// 解析好友信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="friendItem"></param>
        private void parseFriendInfo(JsonData data, out FriendItem friendItem)
        {
            // Returns through the out parameter: null for a null or empty entry, otherwise a
            // FriendItem filled from whichever keys are present. Absent keys keep FriendItem's own
            // defaults.
            friendItem = new FriendItem();
            // 空对象返回null
            if (data == null ||
                data.Count == 0)
            {
                friendItem = null;
                return;
            }
            if (data["fuid"] != null)
            {
                friendItem.m_nFriendID = data["fuid"].ToInt64();
            }

            if (data["img"] != null)
            {
                friendItem.m_strIconUrl = data["img"].ToString();
            }
            // 默认白色
            string color = "ffffff";
            if (data["color"] != null)
            {
                color = data["color"].ToString();
            }
            if (data["nickname"] != null)
            {
                // The name is wrapped in NGUI color markup and is white when there is no "color"
                // key. Example: color "ff0000" with nickname "A" gives "[ff0000]A[-]".
                friendItem.m_strName = String.Format("[{0}]{1}[-]", 
                    color, data["nickname"].ToString());
            }

            // 默认离线
            if (data["online"] != null)
            {
                friendItem.m_nState = data["online"].ToInt32();
            }
            // Room name and player count are read only for friends whose state is kPlaying.
            if (friendItem.m_nState == (int)OnlineState.kPlaying)
            {
                if (data["roomname"] != null)
                {
                    friendItem.m_strRoomName = data["roomname"].ToString();
                }
                if (data["roomuser"] != null)
                {
                    friendItem.m_nPlayerNum = data["roomuser"].ToInt32();
                }
            }

            if (data["sex"] != null)
            {
                friendItem.m_nSex = data["sex"].ToInt32();
            }
        }

        /// <summary>
        /// 加入好友游戏回调
        /// </summary>
        /// <param name="data"></param>
        private void joinFriendGameCallback(JsonData data)
        {
            // A reply without a code returns here without touching the overlay.
            if (data == null ||
                data["code"] == null)
            {
                return;
            }

            int code = data["code"].ToInt32();
            // Any code other than 1 hides the overlay here. On 1 the overlay stays up while
            // LoadGameSence runs.
            if (code != 1)
            {
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
            }
            switch (code)
            {
                case 1:
                    // 如果成功，加载游戏场景
                    Loader.GetInstance().LoadGameSence(this);
                    break;
                case -99:
                    //金币不足
                    string tips = string.Format("您的金币不足,无法加入好友所在的房间，立即充值？", "0");
                    ConfirmWidget.query(tips, (bool bOK) =>
                    {
                        if (bOK)
                        {
                            ShowRechargeWidget.showWidgetST();
                        }
                    });
                    break;
                case -95:
                    //金币上限
                    string gold = "0";
                    // "param" holds the entry limit shown in the tip. Without it "0" is shown;
                    // either way the value is formatted with addUnit.
                    if (data["param"] != null)
                    {
                        gold = data["param"].ToString();
                    }
                    string tip = string.Format("您携带的金币超出入场限制{0},可以选择:\n1.将金币存入钱包；\n2.去更高级的场次.", gold.addUnit());
                    // Confirming calls joinGame.fastJoinGame when it is set. Declining closes the
                    // friend panel and opens backpack_widget on index 3.
                    ConfirmWidget.query(tip, "存钱", "换场", (bool bOK) =>
                    {
                        if (bOK)
                        {
                            if (joinGame != null)
                                joinGame.fastJoinGame();
                        }
                        else
                        {
                            if (friendWidget != null)
                            {
                                friendWidget.SetActive(false);
                            }
                            backpack_widget.showAndSwitchTo(3);
                        }
                    });
                    break;
                case -108:
                    //退出游戏
                    TipsWidget.showTip("您的好友己退出游戏房间，加入游戏失败!");
                    break;
                case -111:
                    //人数已满
                    TipsWidget.showTip("您的好友所在房间人数己满，加入失败!");
                    break;
                case -128:
                    //比赛已开始
                    TipsWidget.showTip("您的好友所在房间已开始比赛，加入失败!");
                    break;
                case -124:
                    TipsWidget.showTip("您已超过比赛次数限制，明天再来吧!");
                    break;
                // Other codes show no message; the overlay was already hidden above.
                default:
                    break;
            }
        }

        /// <summary>
        /// Empties the grid. Destroy only takes effect at the end of the frame, so the children
        /// stay indexable during the loop. DetachChildren then removes them from the grid at once,
        /// so rows added or repositioned in the same frame do not count them.
        /// </summary>
        private void clearList()
        {
            if (grid != null)
            {
                // 删除列表中已有的item
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform tmpT = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(tmpT.gameObject);
                }

                grid.transform.DetachChildren();
            }
        }

        /// <summary>
        /// 刷新好友列表
        /// </summary>
        private void flushFriendList(bool bUpdateFriendNum)
        {
            // Reposition lays the rows out immediately, and repositionNow requests another pass on
            // the grid's next update. SetDirty and UpdateScrollbars then bring the scroll view
            // into step, and a scrollbar value of 0 returns to the start of the list.
            UIGrid gridScript = grid.GetComponent<UIGrid>();
            gridScript.Reposition();
            gridScript.repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;

            if (bUpdateFriendNum)
            {
                updateFriendNum();
            }
        }

        /// <summary>
        /// 每条数据回调
        /// </summary>
        /// <param name="msg"></param>
        public void dataCallback(YZSocket.Message msg)
        {
            // Queues only the three reply ids this panel handles. Every other cid is logged and
            // dropped. Handling waits for Update.
            Debug.Log("Friend msg.cid:" + msg.cid);
            switch (msg.cid)
            {
                case (int)MessageID.kGetFriendList:
                    messageList.Add(msg);
                    break;
                case (int)MessageID.kJoinFriendGame:
                case (int)MessageID.kNoEvaluate:
                    messageList.Add(msg);
                    break;

            }
        }

        /// <summary>
        /// 显示玩家信息
        /// </summary>
        /// <param name="item"></param>
        private void showFriendInfo(FriendItem item)
        {
            // Opens playerInfoWidget on the friend's id. Does nothing if no widget is assigned.
            if (playerInfoWidget != null)
            {
                playerInfoWidget.setPlayerInfo(true, item.m_nFriendID);
                playerInfoWidget.setPlayerEnemyInfo(false);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 加入好友游戏
        /// </summary>
        /// <param name="nfriendID"></param>
        private void joinFriendsGame(long nfriendID)
        {
            // Asks to join the room the friend is in. The answer arrives as kJoinFriendGame and
            // ends in joinFriendGameCallback.
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            ht.Add("fuid", nfriendID);
            sclient.send((int)MessageID.kJoinFriendGame, ht);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// 刷新好友列表
        /// </summary>
        public void reflushFriendList()
        {
            // Reloads the current page. The grid is emptied first so the reply's rows are not
            // appended after the old ones.
            clearList();
            getFriendList();
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public void nextPage()
        {
            // No bound check here. getFriendList clamps the page, and the reply disables next on
            // the last page.
            m_nCurrPage++;
            clearList();
            getFriendList();
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public void prevPage()
        {
            // Going below 1 is undone by the clamp in getFriendList, and the reply disables prev
            // on page 1.
            m_nCurrPage--;
            clearList();
            getFriendList();
        }

        /// <summary>
        /// 更新好友人数信息
        /// </summary>
        private void updateFriendNum()
        {
        }

        public override void netError()
        {

        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, string exeption)
        {
        }

        /// <summary>
        /// Bound to the evaluate button in initControl. Asks whether there is a customer-service
        /// session to evaluate; the reply is queued like the others and ends in noEvaluateCallback.
        /// </summary>
        public void noEvaluate()
        {
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send((int)MessageID.kNoEvaluate, ht);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// 无评价客服回调
        /// </summary>
        /// <param name="data"></param>
        private void noEvaluateCallback(JsonData data)
        {
            if (data == null ||
                data["code"] == null)
            {
                return;
            }

            // Code 1 opens evaluateWidget, and -421 shows a tip that no service was used today.
            // Other codes change nothing. handleUIMessage hides the overlay in every case.
            int code = data["code"].ToInt32();
            if (code == 1)
            {
                evaluateWidget.gameObject.SetActive(true);
            }
            else if (code == -421)
            {
                TipsWidget.showTip("今日未接受客服服务，无需评价");
            }
            
        }
    }
}
