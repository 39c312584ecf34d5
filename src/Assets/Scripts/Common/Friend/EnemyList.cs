/*
 * Shows the player's enemy list in an NGUI scroll view and handles joining or deleting an enemy
 * through socket commands. When the object is enabled, it subscribes to socket events and finds
 * its child controls once. It then clears the grid and, half a second later, sends command 2101 to
 * ask for the list. Socket replies are only queued by dataCallback, and Update applies them one
 * per frame. The reply handlers build item rows, show tips or confirm dialogs, or load the game
 * scene. Disabling cancels the pending request, unsubscribes and empties the grid.
 */
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;
using UnityEngine;

namespace SYNEVAN
{
    public class EnemyList : AbstractNetCallback
    {
        /// <summary>
        /// Replies waiting for Update; dataCallback adds to the end and Update takes from the
        /// front, so replies are handled in arrival order.
        /// </summary>
        private List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        private GameObject grid;
        private GameObject itemPrefabs;
        private UIScrollBar scrollbar;
        private GameObject noEnemyTips;
        public GameObject loadingWidget;
        public PlayerInfoWidget playerInfoWidget;
        /// <summary>
        /// Set once initControl has run, so child lookups happen only on the first enable.
        /// </summary>
        private bool bInitControl;
        /// <summary>
        /// Guards against subscribing or unsubscribing twice when the object is enabled and
        /// disabled repeatedly.
        /// </summary>
        private bool bInitDelegate;
        /// <summary>
        /// Number of rows shown. It is set from the list reply, counted down by
        /// flushEnemyList(true) and reset by clearList.
        /// </summary>
        private long m_nTotalNum;
        public JoinGame joinGame;
        public SwitchWidget backpack_widget;
        public GameObject friendWidget;
        /// <summary>
        /// initNetWork runs before the subscriptions, and only on the first call after each
        /// removeDelegate.
        /// </summary>
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                YZSocket.Constant.callBack_Connect += new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect += new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Enemy_Event += new global::YZSocket.Constant.CallBack_Enemy_Delegate(dataCallback);
                bInitDelegate = true;
            }

        }

        /// <summary>
        /// Also detaches the friend-event handler that joinEnemyGame may have added, so no handler
        /// outlives the disable.
        /// </summary>
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect -= new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect -= new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Enemy_Event -= new global::YZSocket.Constant.CallBack_Enemy_Delegate(dataCallback);
                sclient.CallBack_Friend_Event -= new global::YZSocket.Constant.CallBack_Friend_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// The request is delayed by Invoke rather than sent at once. OnDisable cancels it if the
        /// widget closes within the 0.5 s.
        /// </summary>
        void OnEnable()
        {
            addDelegate();
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Clears rows left from the last time the widget was open, before the new reply adds
            // rows.
            clearList();
            Invoke("getEnemyList", 0.5f);
        }

        void initControl()
        {
            grid = transform.findGameObject("Scroll View/Grid");
            itemPrefabs = transform.findGameObject("Scroll View/enemy_item");
            scrollbar = transform.findComponent<UIScrollBar>("scrollbar");
            noEnemyTips = transform.findGameObject("no_enemy_tips");
        }

        private void OnDisable()
        {
            CancelInvoke("getEnemyList");
            removeDelegate();
            clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
            
        }

        /// <summary>
        /// At most one queued reply is handled per frame. Two replies in one frame are split across
        /// two frames.
        /// </summary>
        private void Update()
        {
            if (messageList.Count > 0)
            {
                YZSocket.Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// Reached from the delayed Invoke and from reflushEnemyList. The active check stops a
        /// request from a widget that is no longer shown.
        /// </summary>
        private void getEnemyList()
        {
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            // Command 2101 carries only the user id. The reply returns through dataCallback and
            // Update to getEnemyListCallback.
            sclient.send(2101, ht);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Routes a queued reply by its command id. The list and delete replies also hide the
        /// loading widget, while the join reply leaves that to joinEnemyGameCallback.
        /// </summary>
        private void handleUIMessage(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case 2101:
                    {
                        YZDebug.Log("get enemy list call back");
                        getEnemyListCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                        break;
                    }
                case 2102:
                    {
                        YZDebug.Log("delete enemy call back");
                        deleteEnemyCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                        break;
                    }
                case 2010:
                    {
                        YZDebug.Log("join enemy game call back");
                        joinEnemyGameCallback(msg.getJData());
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// Any reply without code 1 or without results is ignored, and the grid keeps whatever
        /// state it had.
        /// </summary>
        void getEnemyListCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            if (code != 1 || data["results"] == null)
            {
                return;
            }
            JsonData enemyDataList = data["results"];
            bool bHasEnemy = enemyDataList.Count > 0;
            if (bHasEnemy)
            {
                noEnemyTips.SetActive(false);
                grid.SetActive(true);
                m_nTotalNum = enemyDataList.Count;
                // One row is created from the item prefab for each result, in server order.
                for (int i = 0; i < enemyDataList.Count; i++)
                {
                    EnemyItem enemyItem;
                    parseEnemyInfo(enemyDataList[i], out enemyItem);
                    if (itemPrefabs != null)
                    {
                        GameObject enemyItemGo = NGUITools.AddChild(grid, itemPrefabs);
                        enemyItemGo.GetComponent<EnemyInfoMgr>().setEnemyInfo(enemyItem, gameObject);
                        UIWidget widget = enemyItemGo.GetComponent<UIWidget>();
                        Transform parent = grid.transform.parent;
                        // SetAnchor ties the row to the scroll view on all sides. Clearing the top
                        // and bottom targets keeps only the horizontal anchors, so the UIGrid
                        // still places rows vertically.
                        widget.SetAnchor(parent);
                        widget.bottomAnchor.target = null;
                        widget.topAnchor.target = null;
                    }
                }
                // False is passed so the row count is not decremented; this call only lays out the
                // new rows and resets the scroll position.
                flushEnemyList(false);
            }
            else
            {
                noEnemyTips.SetActive(true);
                grid.SetActive(false);
            }

        }

        /// <summary>
        /// Returns a null item when the entry is empty. Fields missing from the entry keep the
        /// defaults of a new EnemyItem.
        /// </summary>
        void parseEnemyInfo(JsonData data, out EnemyItem enemyItem)
        {
            enemyItem = new EnemyItem();
            if (data == null || data.Count == 0)
            {
                enemyItem = null;
                return;
            }
            if (data["fuid"] != null)
            {
                enemyItem.m_nEnemyID = ConvertUtil.ToInt64(data["fuid"]);
            }
            if (data["img"] != null)
            {
                enemyItem.m_strIconUrl = ConvertUtil.ToString(data["img"]);
            }
            // Default colour used for the name tag. For example, color "ff0000" and nickname "Bob"
            // give "[ff0000]Bob[-]", which NGUI shows as a red "Bob".
            string strRGB = "ffffff";
            if (data["color"] != null)
            {
                strRGB = ConvertUtil.ToString(data["color"]);
            }
            if (data["nickname"] != null)
            {
                enemyItem.m_strName = string.Format("[{0}]{1}[-]", strRGB, ConvertUtil.ToString(data["nickname"]));
            }
            if (data["online"] != null)
            {
                enemyItem.m_nState = ConvertUtil.ToInt32(data["online"]);
            }
            // The room name and player count are read only when the online state is 2. For other
            // states they keep their defaults.
            if (enemyItem.m_nState == 2)
            {
                if (data["roomname"] != null)
                {
                    enemyItem.m_strRoomName = ConvertUtil.ToString(data["roomname"]);
                }
                if (data["roomuser"] != null)
                {
                    enemyItem.m_nPlayerNum = ConvertUtil.ToInt32(data["roomuser"]);
                }
            }
            if (data["sex"] != null)
            {
                enemyItem.m_nSex = ConvertUtil.ToInt32(data["sex"]);
            }

            if (data["egold"] != null)
            {
                enemyItem.m_nEMoney = ConvertUtil.ToInt32(data["egold"]);
            }
        }

        /// <summary>
        /// A reply counts as a success only when code is 1 and fuid is non-zero. The id is then
        /// broadcast as deleteEnemyFinished to this object and its children.
        /// </summary>
        void deleteEnemyCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            long id = 0;
            if (data["fuid"] != null)
            {
                id = ConvertUtil.ToInt64(data["fuid"]);
            }
            if (code == 1 && id != 0)
            {
                TipsWidget.showTip("删除仇人成功");
                BroadcastMessage("deleteEnemyFinished", id);
            }
            else
            {
                TipsWidget.showTip("删除仇人失败");
            }
        }

        /// <summary>
        /// Any code other than 1 hides the loading widget here. On code 1 it stays visible while
        /// Loader loads the game scene.
        /// </summary>
        void joinEnemyGameCallback(JsonData data)
        { 
            YZDebug.Log("joinEnemyGameCallback");
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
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
                    Loader.GetInstance().LoadGameSence(this);
                    break;
                // Asks the user, and if they confirm, opens the recharge widget.
                case -99:
                    {
                        string txtContent = string.Format("您的金币不足,无法加入仇人所在的房间，立即充值？");
                        ConfirmWidget.query(txtContent, delegate(bool bOK)
                        {
                            if (bOK)
                            {
                                ShowRechargeWidget.showWidgetST();
                            }
                        });
                    }
                    break;
                // The limit shown in the message comes from param, or "0" if the reply has none,
                // and is formatted with addUnit.
                case -95:
                    {
                        string param = "0";
                        if (data["param"] != null)
                        {
                            param = ConvertUtil.ToString(data["param"]);
                        }
                        string txtContent = string.Format("您携带的金币超出入场限制{0},可以选择:\n1.将金币存入钱包；\n2.去更高级的场次.", param.addUnit());
                        // The first button runs joinGame.fastJoinGame. The second hides
                        // friendWidget and opens page 3 of backpack_widget.
                        ConfirmWidget.query(txtContent, "存钱", "换场", delegate(bool bOK)
                            {
                                if (bOK)
                                {
                                    if (joinGame != null)
                                    {
                                        joinGame.fastJoinGame();
                                    }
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
                    }
                    break;
                case -108:
                    {
                        TipsWidget.showTip("您的仇人己退出游戏房间，加入游戏失败!");
                    }
                    break;
                case -111:
                    {
                        TipsWidget.showTip("您的仇人所在房间人数己满，加入失败!");
                    }
                    break;
                case -128:
                    {
                        TipsWidget.showTip("您的仇人所在房间已开始比赛，加入失败!");
                    }
                    break;           
                case -124:
                    {
                        TipsWidget.showTip("您已超过比赛次数限制，明天再来吧!");
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame. DetachChildren removes the rows from
        /// the grid right away, so a later Reposition or a new list does not count the old rows.
        /// </summary>
        void clearList()
        {
            if (grid != null)
            {
                int childCount = grid.transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    Destroy(child.gameObject);
                }
                grid.transform.DetachChildren();
            }
            m_nTotalNum = 0;
        }

        /// <summary>
        /// Repositions the rows, refreshes the scroll bars and scrolls back to the top. When
        /// bUpdateEnemyNum is true it also removes one from the count, for example 1 becomes 0, and
        /// then shows the empty tip in place of the grid.
        /// </summary>
        void flushEnemyList(bool bUpdateEnemyNum)
        {
            UIGrid itemGird = grid.GetComponent<UIGrid>();
            itemGird.Reposition();
            itemGird.repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
            if (bUpdateEnemyNum)
            {
                m_nTotalNum--;
                bool bHasEnemy = m_nTotalNum > 0;
                if (!bHasEnemy)
                {
                    grid.SetActive(false);
                    noEnemyTips.SetActive(true);
                }
            }

        }

        /// <summary>
        /// Subscribed to both the enemy and friend events. Only list (2101) and join (2010) replies
        /// are queued; every other id is dropped.
        /// </summary>
        public void dataCallback(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                case 2101:        //获取仇人列表
                    {
                        messageList.Add(msg);
                        break;
                    }
                case 2010:     //加入仇人比赛
                    {
                        messageList.Add(msg);
                        break;
                    }
                default: break;
            }


        }

        /// <summary>
        /// Opens playerInfoWidget on this enemy's id, with setPlayerEnemyInfo(true) called before
        /// it is shown.
        /// </summary>
        void showEnemyInfo(EnemyItem item)
        {
            if (playerInfoWidget != null)
            {
                playerInfoWidget.setPlayerInfo(false, item.m_nEnemyID);
                playerInfoWidget.setPlayerEnemyInfo(true);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The handler is removed and then added again, so repeated joins leave only one
        /// friend-event subscription for removeDelegate to undo.
        /// </summary>
        void joinEnemyGame(long nEnemyID)
        {
            sclient.CallBack_Friend_Event -= new global::YZSocket.Constant.CallBack_Friend_Delegate(dataCallback);
            sclient.CallBack_Friend_Event +=new global::YZSocket.Constant.CallBack_Friend_Delegate(dataCallback);
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            ht.Add("fuid", nEnemyID);
            sclient.send(2010, ht);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Drops the current rows before asking again, so the reply does not add rows on top of the
        /// old ones.
        /// </summary>
        public void reflushEnemyList()
        {
            clearList();
            getEnemyList();
        }

        public override void netError()
        {

        }

        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exeption)
        {
        }
    }
}
