/*
 * Requests an ability ranking from the socket server and fills a scroll list with the result.
 * OnEnable subscribes to connection events and to the rank-list event, sends command 5004 and
 * shows a spinner. Replies for 5004 are queued by dataCallback and taken one per frame in Update,
 * so the rows are built inside the frame loop rather than in the event handler. OnDisable
 * unsubscribes, clears the rows and hides the spinner.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
    /*
	 * 能力排行列表
	 */
    public class AbilityList : YZSocket.AbstractNetCallback
    {
        /// <summary>
        /// Keeps the subscriptions from being added twice and lets removeDelegate skip
        /// unsubscribing when nothing was added.
        /// </summary>
        private bool bInitDelegate = false;

        public GameObject grid = null;
        public GameObject itemPrefabs = null;
        public GameObject loadingWidget = null;
        public UIScrollBar scrollbar = null;
        /// <summary>
        /// Sent as "ranktype" in the request. Replies whose ranktype differs are ignored.
        /// </summary>
        private int m_nRankType = 5;

        /// <summary>
        /// Holds received 5004 messages until Update processes them.
        /// </summary>
        List<Message> messageList = new List<Message>();

        //////////////////////////////////////////////////////////////////////////
        //网络请求代理相关
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);

                // Network setup from the base class runs here, before the rank-list event is
                // subscribed.
                this.initNetWork();

                sclient.CallBack_Get_Rank_List_Event += dataCallback;
                bInitDelegate = true;
            }


        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                // New delegate instances can remove the earlier ones because C# delegate equality
                // compares the target and the method.
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);

                sclient.CallBack_Get_Rank_List_Event -= dataCallback;

                bInitDelegate = false;
            }
        }

        //////////////////////////////////////////////////////////////////////////

        private void OnEnable()
        {
            this.addDelegate();
            this.clearList();
            this.getAbilityList();
        }

        private void OnDisable()
        {
            this.removeDelegate();
            this.clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        private void Awake()
        {
            if (grid == null || itemPrefabs == null || loadingWidget == null)
            {
                Debug.LogError("there are some object not to set");
            }
        }

        void getAbilityList()
        {
            Hashtable ht = new Hashtable();
            ht.Add("ranktype", m_nRankType);
            ht.Add("week", 0);
            // The request asks for the ranking set in m_nRankType, with week 0.
            sclient.send(5004, ht);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /**
		 *	清空能力榜列表
		 */
        private void clearList()
        {
            if (grid != null)
            {
                int length = grid.transform.childCount;
                for (int i = 0; i < length; i++)
                {
                    Transform item = grid.transform.GetChild(i);
                    Destroy(item.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        void Update()
        {
            if (messageList.Count > 0)
            {
                // Only one message is handled per frame, so a burst of replies is spread over
                // several frames in arrival order.
                Message info = messageList[0];
                handleUIMessage(info);
                messageList.Remove(info);
            }
        }

        private void handleUIMessage(Message msg)
        {
            if (msg.cid == 5004)
            {
                YZDebug.Log("get ability list data call back");
                this.getAbilityListCallback(msg.getJData());
                // The spinner is hidden after every 5004 reply, including ones the callback
                // ignores.
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
            }
        }

        /**
		 * 能力榜数据获取回调
		 * */
        private void getAbilityListCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            // A code of -208 is skipped without touching the current rows.
            if (nCode == -208)
            {
                return;
            }

            if (data["ranktype"] == null || ConvertUtil.ToInt32(data["ranktype"]) != m_nRankType)
            {
                return;
            }

            if (data["results"] == null)
            {
                return;
            }

            // The rows are cleared only once the reply passes every check, so a rejected reply
            // leaves the previous list showing.
            this.clearList();

            JsonData rankArray = data["results"];
            for (int i = 0; i < rankArray.Count; i++)
            {
                JsonData rankData = rankArray[i];
                RankItem item = null;
                addAbilityItemByJson(rankData, out item);

                GameObject itemObj = NGUITools.AddChild(grid, itemPrefabs);
                itemObj.GetComponent<RankItemInfoMgr>().setItemInfo(item, this.gameObject);

                UIWidget itemWidget = itemObj.GetComponent<UIWidget>();
                Transform scrollview = grid.transform.parent;
                // Anchoring to the scroll view and then dropping the top and bottom targets keeps
                // the row's width tied to the view. The grid stays free to place the row
                // vertically.
                itemWidget.SetAnchor(scrollview);
                itemWidget.bottomAnchor.target = null;
                itemWidget.topAnchor.target = null;

            }

            // These calls assume the grid has a UIGrid, its parent has a UIScrollView and
            // scrollbar is assigned; Awake does not check scrollbar.
            grid.GetComponent<UIGrid>().Reposition();
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;

            
        }

        /**
		 *	解析能力榜相关的Json数据
		 * */
        private void addAbilityItemByJson(JsonData data, out RankItem item)
        {
            item = new RankItem();

            if (data["uid"] != null)
            {
                item.m_nUserID = ConvertUtil.ToInt64(data["uid"]);
            }

            string strColor = "ffffff";
            if (data["color"] != null)
            {
                strColor = ConvertUtil.ToString(data["color"]);
            }
            if (data["nickname"] != null)
            {
                // The nickname is wrapped in an NGUI colour tag using the entry's colour, or white
                // by default. For example, colour ff0000 produces "[ff0000]name[-]".
                item.m_strUserName = string.Format("[{0}]{1}[-]", strColor, ConvertUtil.ToString(data["nickname"]));
            }

            if (data["rank"] != null)
            {
                item.m_nRankID = ConvertUtil.ToInt32(data["rank"]);
            }

            if (data["val"] != null)
            {
                string strValue = ConvertUtil.ToString(data["val"]);
                // "val" is shown as the description text, and the second description is cleared
                // and hidden.
                item.m_strDesc = string.Format("参赛场次 : {0}", strValue);
                item.m_strDescEx = string.Empty;

                item.bShowDescEx = false;
            }

            if (data["img"] != null)
            {
                item.m_strIconUrl = ConvertUtil.ToString(data["img"]);
            }

            if (data["sex"] != null)
            {
                item.m_nUserSex = ConvertUtil.ToInt32(data["sex"]);
            }
        }

        //////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////
        /**
         * 网络请求回调相关
         */
        public override void netError()
        {
            
        }

        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
           
        }

        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
            
        }

        public void dataCallback(YZSocket.Message msg)
        {
            // Only 5004 messages are queued; everything else is dropped here.
            if (msg.cid == 5004)
            {
                messageList.Add(msg);
            }
        }
    }
}
