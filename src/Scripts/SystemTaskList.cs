/*
 * Shows the player's claimable system tasks (tasktype 2) in a scrolling grid and claims their
 * prizes through the socket client. Enabling subscribes to the task event, clears the grid and
 * requests the list (5003) after half a second; disabling cancels that request, unsubscribes and
 * clears again. Socket callbacks only queue messages, and Update handles them one per frame: a
 * 5003 reply builds the rows, and a 5002 reply is sent on to the rows as getPrizeFinished. Rows
 * built here send getTaskPrize back to this object, which issues the 5002 request.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
    public class SystemTaskList : AbstractNetCallback
    {
        /// <summary>
        /// Only entries whose tasktype equals this value are listed, and the rows built from them
        /// are given it as their type.
        /// </summary>
        private const int SYSTEM_TASK = 2;
        public GameObject grid;
        public GameObject itemPrefabs;

        public UIScrollBar scrollbar;

        public GameObject loadingWidget;
        public GameObject noTaskTips;

        /// <summary>
        /// Stops repeated OnEnable calls from subscribing twice, which would queue every reply
        /// twice.
        /// </summary>
        private bool bInitDelegate = false;

        /// <summary>
        /// Filled by dataCallback and drained by Update in arrival order, one message per frame.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                // initNetWork runs before sclient's event is subscribed to; removeDelegate does
                // not call it again.
                initNetWork();
                sclient.CallBack_Task_Prize_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Task_Prize_Event -= dataCallback;
                bInitDelegate = false;
            }
        }
        
        void Start()
        {
        }

        void OnEnable()
        {
            addDelegate();

            clearList();

            Extends.setTipsState(TipsID.kSystemTask, NewTipsEvent.kTaskTips, NewTipsType.kNone);

            // The request is delayed by half a second; OnDisable cancels it if the panel closes
            // first.
            Invoke("getSystemTaskList", 0.5f);
        }

        void OnDisable()
        {
            CancelInvoke("getSystemTaskList");

            removeDelegate();

            clearList();

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        private void getSystemTaskList()
        {
            // 如果被隐藏了则不操作
            if (!NGUITools.GetActive(gameObject))
            {
                return;
            }

            Hashtable data = new Hashtable();
            // The list request carries no parameters; its reply arrives as cid 5003 through
            // dataCallback.
            sclient.send(5003, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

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

        public void dataCallback(YZSocket.Message msg)
        {
            // Only list (5003) and prize (5002) replies are queued; any other ID is logged and
            // dropped.
            switch (msg.cid)
            {
                case 5003:
                    YZDebug.Log("get system task list data call back");
                    messageList.Add(msg);
                    break;
                case 5002:
                    YZDebug.Log("get system task prize call back");
                    messageList.Add(msg);
                    break;
                default:
                    YZDebug.Log("there is  no handle function to cid=" + msg.cid);
                    break;
            }
        }

        private void handleUIMessage(YZSocket.Message msg)
        {
            switch (msg.cid)
            {
                // get system task list
                case 5003:
                    // The loading widget is hidden after either kind of reply is handled, even
                    // when the handler returns early on bad data.
                    getSystemTaskListCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                // getSystemTaskPrize
                case 5002:
                    getSystemTaskPrizeCallback(msg.getJData());
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        private void clearList()
        {
            if (grid != null)
            {
                // 防止任务界面没有正确关闭时，任务领取界面被清掉
                // 导致领奖成功后没有刷新每日任务界面
                int nChildNum = grid.transform.childCount;
                for (int i = 0; i < nChildNum; ++i)
                {
                    Transform childTrans = grid.transform.GetChild(i);
                    Destroy(childTrans.gameObject);
                }
                // Destroy only takes effect at the end of the frame, so DetachChildren removes the
                // rows from the grid at once and a Reposition later in the same frame does not
                // count them.
                grid.transform.DetachChildren();
            }
        }

        private void getSystemTaskListCallback(JsonData data)
        {
            // A reply without a code is ignored with no tip, and the grid stays as it was.
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            // Any code other than 1, or a reply with no results, shows tip 0 and keeps the current
            // rows.
            if (nCode != 1 || data["results"] == null)
            {
                TipsWidget.showTip(0);
                return;
            }

            JsonData datas = data["results"];
            bool bHasInit = false;
            for (int i = 0; i < datas.Count; ++i)
            {
                JsonData item = datas[i];
                if (item["tasktype"] == null)
                {
                    continue;
                }
                int nType = ConvertUtil.ToInt32(item["tasktype"]);
                if (nType != SYSTEM_TASK)
                {
                    continue;
                }

                TaskItem taskItem;
                // Fields missing from the entry keep TaskItem's defaults, and recqual must be
                // exactly 1 for the task to count as claimable.
                parseTaskItem(item, out taskItem);
                taskItem.m_nType = SYSTEM_TASK;

                if (!taskItem.m_bCanReceive)
                {
                    continue;
                }

                // Old rows are cleared only when the first claimable task is found. If none is
                // found, the old rows are kept, but the grid is hidden and the no-task tip is
                // shown.
                if (!bHasInit)
                {
                    bHasInit = true;
                    noTaskTips.SetActive(!bHasInit);
                    grid.SetActive(bHasInit);
                    clearList();
                }

                GameObject obj = NGUITools.AddChild(grid, itemPrefabs);
                if (obj != null)
                {
                    obj.GetComponent<SystemTaskInfoMgr>().setTaskInfo(taskItem, gameObject);
                    UIWidget widget = obj.GetComponent<UIWidget>();
                    Transform parentTrans = grid.transform.parent;
                    // SetAnchor ties all four sides to the grid's parent. Clearing the top and
                    // bottom targets leaves only left and right anchored, so the row's width
                    // follows the parent while its height stays its own.
                    widget.SetAnchor(parentTrans);

                    widget.bottomAnchor.target = null;
                    widget.topAnchor.target = null;
                }
            }

            if (bHasInit)
            {
                flushSystemTaskList();
            }
            else
            {
                grid.SetActive(bHasInit);
                noTaskTips.SetActive(!bHasInit);
            }
        }

        private void parseTaskItem(JsonData data, out TaskItem item)
        {
            item = new TaskItem();
            if (data["taskid"] != null)
            {
                item.m_nID = ConvertUtil.ToInt32(data["taskid"]);
            }
            if (data["recqual"] != null)
            {
                item.m_bCanReceive = ConvertUtil.ToInt32(data["recqual"]) == 1;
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
        /// Rows call this through SendMessage with taskid, tasktype and grade, and the table is
        /// sent as it is in request 5002.
        /// </summary>
        private void getTaskPrize(Hashtable data)
        {
            // 发送消息 请求领取奖励
            sclient.send(5002, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        private void getSystemTaskPrizeCallback(JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            // The code is read first, but without a taskid nothing is sent to the rows and no tip
            // is shown.
            if (data["taskid"] == null)
            {
                return;
            }

            int nTaskId = ConvertUtil.ToInt32(data["taskid"]);

            // The result goes to this object and its descendants, which reaches the rows when the
            // grid sits beneath it. The matching row removes itself whatever the code, before any
            // tip is shown.
            GetTaskPrizeResult result = new GetTaskPrizeResult();
            result.nTaskID = nTaskId;
            result.nCode = nCode;

            // 领取奖励后续处理
            BroadcastMessage("getPrizeFinished", result);

            // Only code 1 updates user data from the user field. The other listed codes just show
            // a tip, and any unlisted code shows nothing.
            switch (nCode)
            {
                // 领取成功！
                case 1:
                    if (data["user"] != null)
                    {
                        UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                    }
                    TipsWidget.showTip("奖励领取成功，您向富豪又迈近了一步！");
                    break;
                // 该任务已失效
                case -400:
                    TipsWidget.showTip("您还没有达到领取此奖励的条件，再去努力吧！");
                    break;
                // 已经达到任务领取的最高等级,不能在领取
                case -401:
                    TipsWidget.showTip("您还没有达到领取此奖励的条件，再去努力吧!");
                    break;
                // 距离上次领取奖励时间不到20小时,不能领取
                case -402:
                    TipsWidget.showTip("您今天已经领取过奖励了哦，明天再来看看吧！");
                    break;
                default:
                    break;
            }
        }

        private void flushSystemTaskList()
        {
            // Reposition lays the rows out now, and repositionNow repeats this on the grid's next
            // update. The scroll view on the grid's parent then refreshes its bars, and setting
            // the value to 0 moves the scrollbar to its start.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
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
    }
}
