/*
 * Fetches a wealth ranking from the server and fills an NGUI grid with one item per entry.
 * OnEnable subscribes to the rank-list event, clears the grid and requests the list half a second
 * later with message 5004. Replies are queued in dataCallback and handled one per frame in Update.
 * The handler drops failed or mismatched replies, rebuilds the grid from results and resets
 * scrolling. OnDisable cancels a pending request, unsubscribes and clears the grid again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using YZSocket;

namespace SYNEVAN
{
    public class WealthList : AbstractNetCallback
    {
        #region public data
        //common :
        public GameObject grid;
        public GameObject itemPrefabs;
        public GameObject loadingWidget;

        /// <summary>
        /// Rank type sent with each request and required to match in the reply; it is not changed
        /// within this class.
        /// </summary>
        private int m_nRankType = 1;
        private bool bInitDelegate = false;

        public UIScrollBar scrollbar;     //在排行榜切换  清除数据的时候  需重置滚动条返回最顶端
        #endregion
        #region  API

        /// <summary>
        /// Queue between dataCallback and Update, so that list rebuilding happens in the frame
        /// loop.
        /// </summary>
        private List<Message> messageList = new List<Message>();
        #endregion
        #region system

        void addDelegate()
        {
            if (!bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect += connectCallback;
                YZSocket.Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();
                sclient.CallBack_Get_Rank_List_Event += dataCallback;
                bInitDelegate = true;
            }
        }
        void removeDelegate()
        {
            if (bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect -= connectCallback;
                YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Get_Rank_List_Event -= dataCallback;
                bInitDelegate = false;
            }

        }
      
        void Awake()
        {
        }
        void Start()
        {
        }
        void OnEnable()
        {
            addDelegate();
            clearList();
            Invoke("getWealthList", 0.5f);
        }
        void OnDisable()
        {
            CancelInvoke("getWealthList");
            removeDelegate();
            clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        /// <summary>
        /// Skips the request if the object is no longer active when the delayed call fires; week is
        /// always sent as 0.
        /// </summary>
        void getWealthList()
        {
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }
            Hashtable ht = new Hashtable();
            ht.Add("ranktype", m_nRankType);
            ht.Add("week", 0);
            sclient.send(5004, ht);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        void Update()
        {
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        #endregion
        #region other
        void handleUIMessage(Message msg)
        {
            int msgId = msg.cid;
            switch (msgId)
            {
                case 5004:
                    {

                        YZDebug.Log("get wealth list data call back");
                        getWealthListCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Destroy is deferred to the end of the frame, so DetachChildren takes the items out of
        /// the grid at once; otherwise a Reposition after a rebuild in the same frame would still
        /// see the old items.
        /// </summary>
        void clearList()
        {
            if (grid != null)
            {
                int count = grid.transform.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform t = grid.transform.GetChild(i);
                    Destroy(t.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }
        void getWealthListCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
                return;
            int result = data["code"].ToInt32();
            // Code -208 ends handling and leaves the grid unchanged.
            if (result == -208)
            {
                return;
            }

            //两个参数都  用了int   不存在精度问题
            if (data["ranktype"] == null || data["ranktype"].ToInt32() != m_nRankType)
            {
                // A reply for another rank type is discarded, so a late answer cannot overwrite
                // the current list.
                return;
            }

            if (data["results"] == null)
                return;

            clearList();

            LitJson.JsonData results = data["results"];
            for (int i = 0; i < results.Count; ++i)
            {
                LitJson.JsonData temp = results[i];
                RankItem item = null;
                addWealthItemByJson(temp, out item);
                // Each entry is anchored to the grid's parent, then its top and bottom targets are
                // cleared so only the horizontal anchors follow the panel and the grid keeps
                // control of vertical position.
                GameObject go = NGUITools.AddChild(grid, itemPrefabs);
                go.GetComponent<RankItemInfoMgr>().setItemInfo(item, this.gameObject);
                UIWidget widget = go.GetComponent<UIWidget>();
                Transform t = grid.transform.parent;
                widget.SetAnchor(t);
                widget.bottomAnchor.target = null;
                widget.topAnchor.target = null;
            }

            // Reposition lays out the items once all are added, and the scroll view then
            // recomputes its bounds from the new content.
            grid.GetComponent<UIGrid>().Reposition();
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();       //列表重置后   滚动范围根据单元格重置
            scrollbar.value = 0f;       //赋予滚动条默认值
        }
        void addWealthItemByJson(JsonData data, out RankItem item)
        {
            // Fields absent from the JSON keep their RankItem defaults. The name is wrapped in an
            // NGUI colour tag, so color ff0000 and nickname abc give [ff0000]abc[-], with white
            // used when no color is given.
            item = new RankItem();
            if (data["uid"] != null)
            {
                item.m_nUserID = data["uid"].ToInt64();
            }
            string strColor = "ffffff";
            if (data["color"] != null)
                strColor = ConvertUtil.ToString(data["color"]);
            if (data["nickname"] != null)
            {
                item.m_strUserName = string.Format("[{0}]{1}[-]", strColor, ConvertUtil.ToString(data["nickname"]));
            }
            if (data["rank"] != null)
            {
                item.m_nRankID = data["rank"].ToInt32();
            }

            if (data["val"] != null)
            {
                string str = ConvertUtil.ToString(data["val"]);
                item.m_strDesc = string.Format("金币 : {0}", str);
            }
            if (data["img"] != null)
            {
                item.m_strIconUrl = ConvertUtil.ToString(data["img"]);
            }
			if (data["sex"] != null)
			{
				item.m_nUserSex = data["sex"].ToInt32();
            }
            //大厅财富榜，显示家族
            if (data["familyLevel"] != null && data["familyName"] != null)
            {
                // The family line is shown only when both family fields exist and the name is
                // non-empty; the level sets the name's colour through FamilyWidget.getColorName.
                string familyName = ConvertUtil.ToString(data["familyName"]);
                if (!string.IsNullOrEmpty(familyName))
                {
                    int familyLevel = ConvertUtil.ToInt32(data["familyLevel"]);
                    //标记颜色
                    familyName = FamilyWidget.getColorName(familyName, familyLevel);
                    item.m_strDescEx = string.Format("[ffff00]家族 : [-]{0}", familyName);
                    item.bShowDescEx = true;
                }
            }
        }

        #endregion
        #region server delegate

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
        /// Only message 5004 is queued, and other ids are ignored.
        /// </summary>
        public  void dataCallback(Message msg)
        {
            int msgId = msg.cid;
            switch (msgId)
            {
                case 5004:
                    {
                        messageList.Add(msg);
                    }
                    break;
            }
        }
        #endregion
    }
}
