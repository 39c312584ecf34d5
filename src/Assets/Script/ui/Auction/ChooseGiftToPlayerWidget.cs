/*
 * Lists gifts from the local database and sends the chosen one to a player through the socket
 * client, then reports the server's answer. Call setPlayInfo first so that the request carries the
 * target player's id. Enabling the widget subscribes to network events, clears the grid and builds
 * one ChooseGiftItem for each gift row. Clicking an item calls giveGiftToPlayer, which shows the
 * loading widget and sends command 3013. dataCallback queues the replies in messageList, and
 * Update passes them one per frame to giveGiftCallback, which shows a tip or a recharge prompt and
 * closes the widget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using YZSocket;
using YZNetWork;
using LitJson;
using System;

namespace SYNEVAN
{
    public class ChooseGiftToPlayerWidget : AbstractNetCallback
    {
        public GameObject loadingWidget;
        private GameObject grid;
        private GameObject itemPrefabs;

        /// <summary>
        /// Optional comma-separated gift ids; when it is empty, every row of the gift table is
        /// listed.
        /// </summary>
        public string m_strGiftID = string.Empty;
        private bool bInitControl = false;

        private long m_nPlayerID = 0;

        private bool bInitDelegate = false;
        /// <summary>
        /// Replies captured by dataCallback, waiting for Update to handle them.
        /// </summary>
        private List<Message> messageList = new List<Message>();
        void Awake()
        {
            if (null == loadingWidget)
            {
                Debug.LogError("didn't set the loading widget in giveGiftWidget");
            }
        }

        void Update()
        {
            if (messageList.Count > 0)
            {
                // Only the oldest message is handled in each frame, so three queued replies take
                // three frames to clear.
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        void handleUIMessage(Message msg)
        {
            if (msg.cid == 3013)
            {
                giveGiftCallback(msg.getJData());
                if (null != loadingWidget)
                {
                    loadingWidget.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Any reply that has a code field closes the widget, whatever the code is; a null reply or
        /// a missing code returns early and leaves the widget open. Code -114 shows a tip, -99 asks
        /// whether to open recharge, and 1 shows a tip and refreshes the local user from the
        /// reply's user object.
        /// </summary>
        void giveGiftCallback(JsonData data)
        {
            if (null == data)
                return;
            if (null == data["code"])
                return;
            int nStatus = ConvertUtil.ToInt32(data["code"]);
            if (nStatus == -114)
            {
                TipsWidget.showTip("礼物不存在");
            }
            else if (nStatus == -99)
            {
                string gift_fail_msg = string.Format("由于你的金币不足，赠送礼物失败，是否立即充值？");
                ConfirmWidget.query(gift_fail_msg, (bool bSure) =>
                {
                    if (bSure)
                    {
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
            else if (nStatus == 1)
            {
                TipsWidget.showTip("礼物赠送成功；赠人玫瑰，手有余香哦!");
                if (null != data["user"])
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }
            }
            this.gameObject.SetActive(false);
        }

        void AddDelegate()
        {
            // The flag stops the handlers from being attached twice when the widget is enabled
            // again and again.
            if (!bInitDelegate)
            {
                initNetWork();
                sclient.CallBack_Send_Gift_Event += new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                // Removing a newly created delegate works because C# delegates compare equal by
                // target and method.
                sclient.CallBack_Send_Gift_Event -= new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            AddDelegate();
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Old items are destroyed before initUI adds new ones, so reopening the widget does
            // not duplicate entries.
            clearList();
            initUI();
        }

        void OnDisable()
        {
            removeDelegate();
            clearList();
            if (null != loadingWidget)
            {
                loadingWidget.SetActive(false);
            }
        }

        void initControl()
        {
            grid = transform.findGameObject("widget/gift_list/Grid");
            itemPrefabs = transform.findGameObject("widget/gift_list/gift");
        }

        void initUI()
        {
            string strQuery = string.Format("select id,name,buy_price,icon from gift");
            if (!string.IsNullOrEmpty(m_strGiftID))
            {
                List<string> safeIds = new List<string>();
                // Only entries that parse as integers are kept, and they are rewritten as numbers.
                // For "3, x,7" the clause becomes id in (3,7).
                foreach (string strId in m_strGiftID.Split(','))
                {
                    int nId;
                    if (int.TryParse(strId.Trim(), out nId))
                    {
                        safeIds.Add(nId.ToString());
                    }
                }
                strQuery = string.Format("select id,name,buy_price,icon from gift where id in ({0})", string.Join(",", safeIds.ToArray()));
            }
            // Each row becomes one item whose click sends that row's gift id. The column indexes
            // follow the select order (id, name, buy_price, icon). A row that fails to read is
            // logged and skipped without stopping the loop.
            YZAccessDB.QueryTask(strQuery, delegate(SqliteDataReader sdr)
            {
                while (null != sdr && sdr.Read())
                {
                    try
                    {
                        int nGiftID = sdr.GetInt32(0);
                        string strName = sdr.GetString(1);
                        long nPrice = sdr.GetInt64(2);
                        string strIcon = sdr.GetString(3);
                        if(null == grid || null == itemPrefabs)
                            continue;
                        GameObject newItem = NGUITools.AddChild(grid, itemPrefabs);
                        ChooseGiftItem itemScrip = newItem.GetComponent<ChooseGiftItem>();
                        if (null != itemScrip)
                        {
                            itemScrip.setItemInfo(nPrice, strIcon, delegate(GameObject go)
                            {
                                // nGiftID is declared inside the loop body, so each callback
                                // captures the id of its own row.
                                giveGiftToPlayer(nGiftID);
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        YZDebug.Log("query gift info failed!\n" + ex.ToString());
                    }
                    // The grid is asked to reposition after every row so that new children are
                    // laid out.
                    UIGrid gridScrip = grid.GetComponent<UIGrid>();
                    if (null != gridScrip)
                    {
                        gridScrip.repositionNow = true;
                    }
                }

            });
        }

        void clearList()
        {
            if (null != grid)
            {
                int iSize = grid.transform.childCount;
                // Unity defers Destroy to the end of the frame, so the child count and the indexes
                // stay valid during the loop. DetachChildren then empties the grid at once, so new
                // items are not laid out next to the ones being destroyed.
                for (int i = 0; i < iSize; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    GameObject.Destroy(child.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        public void close()
        {
            this.gameObject.SetActive(false);
        }

        public void giveGiftToPlayer(int nGiftID)
        {
            if (null != loadingWidget)
            {
                loadingWidget.SetActive(true);
            }
            // fuid is the player id set by setPlayInfo; it stays 0 if that method was never
            // called.
            Hashtable sendData = new Hashtable();
            sendData.Add("fuid", m_nPlayerID);
            sendData.Add("giftid", nGiftID);
            sclient.send(3013, sendData);
        }

        public void setPlayInfo(long nPlayerID)
        {
            m_nPlayerID = nPlayerID;
        }

        #region NetCallback
        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void dataCallback(Message msg)
        {
            // Only gift replies are queued; other commands arriving on this event are ignored.
            if (msg.cid == 3013)
            {
                messageList.Add(msg);
            }
        }
        #endregion

    }
}
