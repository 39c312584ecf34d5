/*
 * Daily task panel that fetches the task list, builds one row per daily task under grid, and
 * relays prize claims. OnEnable subscribes to events, clears old rows and requests the list half a
 * second later. OnDisable cancels that request, unsubscribes, clears rows and hides the loading
 * overlay. List replies (5003) and prize replies (5002) are queued in dataCallback and handled one
 * per frame in Update. Rows call getTaskPrize on this object, which sends request 5002; the prize
 * reply is broadcast to all rows as getPrizeFinished before a tip is shown.
 */
using UnityEngine;
using YZSocket;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace SYNEVAN
{
    public class DailyTaskList : AbstractNetCallback
    {
        /// <summary>
        /// The tasktype value for daily tasks; list entries of any other type are skipped, and rows
        /// are stamped with this type.
        /// </summary>
        private const int DAILY_TASK = 1;

        public GameObject grid;
        public GameObject itemPrefabs;
        public UIScrollBar scrollbar;
		public GameObject loadingWidget;

		/// <summary>
		/// Keeps repeated OnEnable calls from subscribing twice, and OnDisable from unsubscribing
		/// what was never subscribed.
		/// </summary>
		private bool bInitDelegate = false ;
        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();
		
		private void addDelegate()
		{
			if (!bInitDelegate)
			{
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
				
				initNetWork ();
				sclient.CallBack_Task_Prize_Event += new Constant.CallBack_Task_Prize_Delegate(dataCallback);
				
				bInitDelegate = true ;
			}
		}
		
		private void removeDelegate()
		{
			if (bInitDelegate)
			{
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate (connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
				
				sclient.CallBack_Task_Prize_Event -= new Constant.CallBack_Task_Prize_Delegate(dataCallback);
				
				bInitDelegate = false ;
			}
		}
		
		private void OnEnable()
		{
			addDelegate ();
			clearList () ;
            // Clears the daily task notice marker whenever the panel opens.
            Extends.setTipsState(TipsID.kDailyTask, NewTipsEvent.kTaskTips, NewTipsType.kNone);

            // The request is delayed half a second; OnDisable cancels a pending call, and
            // getDailyTaskList rechecks that the panel is still active.
            Invoke("getDailyTaskList" , 0.5f);
		}
		
		private void OnDisable()
        {
			CancelInvoke("getDailyTaskList");

			removeDelegate ();
            clearList();

			if( loadingWidget != null )
			{
				loadingWidget.SetActive( false );
			}
		}

        /// <summary>
        /// 请求每日任务列表
        /// </summary>
        private void getDailyTaskList()
        {
            // Skips the request if the panel was deactivated during the delay.
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }

            Hashtable table = new Hashtable();
            sclient.send(5003, table);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

		public override void netError ()
		{
			
		}
		
		public void connectCallback (bool success, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback (bool success, Erro_Socket error, string exeption)
		{
		}

        private void Update()
        {
            // At most one queued reply is handled per frame.
            if (messageList.Count > 0)									//消息处理
            {
                Message msg = messageList[0];
                this.handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// 数据回调
        /// </summary>
        /// <param name="msg"></param>
        public void dataCallback(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
            case 5003:
                YZDebug.Log("get daily task list data call back");
                messageList.Add(msg);
                break;
            case 5002:
                YZDebug.Log("get daily task prize call back");
                messageList.Add(msg);
                break;
            default:
                break;
            }
        }

        private void handleUIMessage( Message msg)
        {
            switch (msg.cid)
            {
            case 5003:
                this.getDailyTaskListCallback(msg.getJData());
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
                break;
            case 5002:
                this.getDailyTaskPrizeCallback(msg.getJData());
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
                break;
            default:
                break;
            }
        }
        /// <summary>
        /// 获取任务列表回调
        /// </summary>
        /// <param name="data"></param>
        public void getDailyTaskListCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32( data[ "code" ] );
            // Any code but 1, or a missing results field, shows a generic tip and leaves the
            // current rows in place.
            if (nCode != 1 || data[ "results" ] == null )
            {
                TipsWidget.showTip(0);
                return;
            }

            JsonData taskDataList = data["results"];
            // Old rows are cleared before new ones are added, so a repeated reply does not
            // duplicate rows.
            this.clearList();
            for (int i = 0; i < taskDataList.Count; i++)
            {
                JsonData taskData = taskDataList[i];
                if (taskData["tasktype"] == null || ConvertUtil.ToInt32(taskData["tasktype"]) != DAILY_TASK)
                {
                    continue;
                }

                TaskItem item;
                parseTaskItem(taskData, out item);
                // parseTaskItem does not read tasktype, so the type is set here for the claim
                // request.
                item.m_nType = DAILY_TASK;
                // Each row gets this object as listener, so its claim reaches getTaskPrize. It is
                // anchored to the grid's parent with top and bottom anchors removed, which leaves
                // only horizontal anchoring.
                GameObject prefabs = NGUITools.AddChild(grid, itemPrefabs);
                prefabs.SetActive(true);
                if (prefabs != null)
                {
                    prefabs.GetComponent<DailyTaskInfoMgr>().setTaskInfo(item, gameObject);
                    UIWidget widget = prefabs.GetComponent<UIWidget>();
                    Transform parent = grid.transform.parent;
                    widget.SetAnchor(parent);
                    widget.bottomAnchor.target = null;
                    widget.topAnchor.target = null;
                }
            }

            // Runs once after all rows are added; rows also call it by message after removing
            // themselves.
            this.flushDailyTaskList();
        }
        private void flushDailyTaskList()
        {
            // Repositions at once and flags the grid to reposition again on its next update. It
            // then refreshes the parent scroll view's bars and resets the scrollbar to 0.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
        }

        /// <summary>
        /// 解析任务项
        /// </summary>
        /// <param name="data"></param>
        /// <param name="item"></param>
        private void parseTaskItem(JsonData data, out TaskItem item)
        {
            // Fields missing from the JSON keep TaskItem's defaults; a recqual of 1 means the
            // prize can be received now.
            item = new TaskItem();
            if (data["taskid"] != null)
            {
                item.m_nID = ConvertUtil.ToInt32(data["taskid"]);
            }
            if (data["recqual"] != null)
            {
                item.m_bCanReceive = ConvertUtil.ToInt32( data[ "recqual" ] ) == 1;
            }
            if (data["maxgrade"] != null)
            {
                item.m_nMaxGrade = ConvertUtil.ToInt32(data["maxgrade"]);
            }
            if (data["grade"] != null)
            {
                item.m_nGrade = ConvertUtil.ToInt32(data["grade"]);
            }
            if (data["rectime"] != null)
            {
                item.m_strLastTime = ConvertUtil.ToString(data["rectime"]);
            }
        }

        /// <summary>
        /// 领取奖励回调
        /// </summary>
        /// <param name="data"></param>
        private void getDailyTaskPrizeCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            // A reply without taskid returns without notifying rows or showing a tip.
            if (data["taskid"] == null)
            {
                return;
            }
            int nTaskID = ConvertUtil.ToInt32(data["taskid"]);

            GetTaskPrizeResult result = new GetTaskPrizeResult();
            result.nTaskID = nTaskID;
            result.nCode = code;
            // BroadcastMessage reaches this object and every child row; each row ignores results
            // for other task IDs.
            this.BroadcastMessage("getPrizeFinished", result);

            // On code 1 the user's data is refreshed from the user field when present. The codes
            // -400, -401 and -402 only show tips, and other codes show nothing.
            switch (code)
            {
            case 1:
                if (data["user"] != null)
                {
                    UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                }
                TipsWidget.showTip("奖励领取成功，您向富豪又迈近了一步！");
                break;
            case -400:
                TipsWidget.showTip("您还没有达到领取此奖励的条件，再去努力吧！");
                break;
            case -401:
                TipsWidget.showTip("您还没有达到领取此奖励的条件，再去努力吧!");
                break;
            case -402:
                TipsWidget.showTip("您今天已经领取过奖励了哦，明天再来看看吧！");
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// 清理列表
        /// </summary>
        private void clearList()
        {
            if (grid != null)
            {
                // Children are destroyed by index, which works because Destroy is deferred and
                // childCount stays fixed during the loop. DetachChildren then removes them from
                // the grid at once, so a following Reposition does not see them.
                int nCount = grid.transform.childCount;
                for (int i = 0; i < nCount; i ++)
                {
                    Transform child = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(child.gameObject);
                }

                grid.transform.DetachChildren();
            }
        }

        /// <summary>
        /// 领取任务
        /// </summary>
        /// <param name="data"></param>
        private void getTaskPrize(Hashtable data)
        {
            // Forwards a row's table of taskid, tasktype and grade unchanged as request 5002, and
            // shows the overlay until the reply is handled.
            sclient.send(5002, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
    }
}
