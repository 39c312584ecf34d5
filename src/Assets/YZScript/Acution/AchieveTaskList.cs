/*
 * Shows the achievement task list in an NGUI grid and sends prize claims to the server. OnEnable
 * subscribes to network events, clears the grid and, after half a second, sends a list request
 * with command 5003; OnDisable cancels that request and unsubscribes. Replies reach dataCallback,
 * which only queues 5003 and 5002 messages. Update takes that queue one message per frame and
 * passes each to a handler that either rebuilds the rows or reports a prize result. A loading
 * widget is shown while a request is pending and hidden once its reply is handled.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using LitJson;
using System.Collections.Generic;

namespace SYNEVAN{
	public class AchieveTaskList : AbstractNetCallback 
	{
		/// <summary>
		/// Only entries whose task type equals this value are listed, and every item built from the
		/// reply is stamped with it.
		/// </summary>
		private const int ACHIEVE_TASK = 3;
		//==========UI管理
		public GameObject grid;
		public GameObject itemPrefabs;
		public UIScrollBar scrollbar;
		//===========加载中未读取数据前一般 loading不显示
		public GameObject loadingWidget;
		//===========
		private bool   bInitDelegate = false;
	
		/// <summary>
		/// Replies queued by dataCallback and consumed in Update; the first element is handled
		/// first.
		/// </summary>
		protected List<Message> messageList = new List<Message>();
		//===================初始化设置
		private void addDelegate()
		{
			if(!bInitDelegate){
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				this.initNetWork();
				sclient.CallBack_Task_Prize_Event += new Constant.CallBack_Task_Prize_Delegate(dataCallback);
				bInitDelegate = true;
			}
		}
		
		private void removeDelegate()
		{
			if(bInitDelegate){
				// Removing with new delegate instances works because C# delegates compare equal
				// when their target and method match.
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				sclient.CallBack_Task_Prize_Event -= new Constant.CallBack_Task_Prize_Delegate(dataCallback);
				bInitDelegate = false;
			}
		}
		
		void OnEnable()
		{
			addDelegate();
			// The grid is emptied at once, and the list request only follows 0.5 s later.
			// OnDisable cancels that delayed call, and getAchieveTaskList checks again that the
			// object is still active when it fires.
			clearList();
			//移掉红点
			Extends.setTipsState(TipsID.kAchieveTask,NewTipsEvent.kTaskTips,NewTipsType.kNone);
			//获取任务
			Invoke("getAchieveTaskList", 0.5f);
		}
		
		void OnDisable()
		{
			CancelInvoke("getAchieveTaskList");
			removeDelegate();
			clearList();
			if(loadingWidget != null){
				loadingWidget.SetActive(false);
			}
		}
		//==========数据处理
		private void getAchieveTaskList()
		{
            if (NGUITools.GetActive(this.gameObject) == false)
            {
                return;
            }
			Hashtable data = new Hashtable();
			sclient.send(5003,data);
			if(loadingWidget != null){
				loadingWidget.SetActive(true);
			}
		}
		//处理UI数据
		void Update(){
			// Handles at most one message per frame, so two replies that arrive together are
			// processed over two frames.
			if(messageList.Count > 0){
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}
		
		private void handleUIMessage(Message msg)
		{
			switch(msg.cid)
			{
			case 5003:
				{
					getAchieveTaskListCallback(msg.getJData());
					if(loadingWidget != null){
						loadingWidget.SetActive(false);
					}
				}
				break;
			case 5002:
				{
					getAchieveTaskPrizeCallback(msg.getJData());
					if(loadingWidget != null){
						loadingWidget.SetActive(false);
					}
				}
				break;
			default:
				break;
			}
		}
		//===========获取任务回调
		private void getAchieveTaskListCallback(JsonData data)
		{
			if(data == null || data[Constant.CODE] == null){
				return ;
			}
			int code = ConvertUtil.ToInt32(data[Constant.CODE]);
			// Any code other than 1, or a missing results field, shows tip 0 and keeps the rows
			// already shown.
			if(code != 1 || data[Constant.RESULTS] == null){
				TipsWidget.showTip(0);
				return ;
			}
			JsonData results = data[Constant.RESULTS];
			
			// Old rows are removed only after a valid reply, just before the rebuild.
			clearList();
			
			TaskInfo taskInfoMgr = TaskInfo.getInstance();
			for(int i = 0; i < results.Count; i ++){
				JsonData temp = results[i];
				// Skips entries that have no type or a type other than ACHIEVE_TASK.
				if(temp[Constant.TASKTYPE] == null || ConvertUtil.ToInt32(temp[Constant.TASKTYPE]) != ACHIEVE_TASK){
					continue;
				}
				
				TaskItem itemData = null;
				parseTaskItem(temp, out itemData);
				itemData.m_nType = ACHIEVE_TASK;
				int nLimit = taskInfoMgr.getAchieveTaskLimit(itemData.m_nID);
				// Tasks whose grade has reached the limit from TaskInfo are hidden. With a limit
				// of 5, grade 4 is shown and grade 5 is not.
				if(itemData.m_nGrade >= nLimit){
					continue;
				}
				
				GameObject item = NGUITools.AddChild(grid, itemPrefabs);
				item.SetActive(true);
				if(item != null){
					item.GetComponent<AchieveTaskInfoMgr>().setTaskInfo(itemData, this.gameObject);
					//处理位置
					UIWidget widget = item.GetComponent<UIWidget>();
					Transform parentScroll =(grid.transform.parent);
					//强行让锚点的位置
					widget.SetAnchor(parentScroll);
					widget.bottomAnchor.target = null;
					widget.topAnchor.target = null;
				}	
			}
			flushAchieveTaskList();
		}
		//获取任务进度
		private void getAchieveTaskPrizeCallback(JsonData data)
		{
			if(data == null || data[Constant.CODE] == null){
				return;
			}
			int code = ConvertUtil.ToInt32(data[Constant.CODE]);
			
			if(data[Constant.TASKID] == null){
				return ;
			}
			int taskID = ConvertUtil.ToInt32(data[Constant.TASKID]);
			GetTaskPrizeResult result = new GetTaskPrizeResult();
			result.nTaskID = taskID;
			result.nCode = code;
			// Sent to this object and its children for every code, before any tip, so each row can
			// react to the claim for its task id. A reply without a task id returns earlier and is
			// never broadcast.
			BroadcastMessage("getPrizeFinished", result);
			switch(code)
			{
			case 1:
				{
					// On success the user's data is refreshed from the reply's user field, but
					// only when that field is present.
					if(data[Constant.USER] != null){
						UserInfo ui = UserInfo.getInstance();
						ui.updateUserInfoByJson(data[Constant.USER]);
					}
					TipsWidget.showTip("奖励领取成功，您向富豪又迈近了一步！");
				}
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
		//清除列表
		private void clearList()
		{
			
			if(grid != null){
				// Destroy only takes effect at the end of the frame, so the indices stay valid
				// during the loop. DetachChildren then unparents the rows at once, so a following
				// Reposition does not lay them out.
				int count = grid.transform.childCount;//没有更新列表前获取
				for(int i = 0; i < count; i ++){
					Transform child = grid.transform.GetChild(i);
					Destroy(child.gameObject);
				}
				grid.transform.DetachChildren();
			}
		}
		//解析任务数据
		private void parseTaskItem(JsonData data, out TaskItem item)
		{
			// Fields missing from the JSON keep TaskItem's defaults; the receive flag becomes true
			// only when its value is 1.
			item = new TaskItem();
			if(data[Constant.TASKID] != null){
				item.m_nID = ConvertUtil.ToInt32(data[Constant.TASKID]);
			}
			if(data[Constant.RECQUAL] != null){
				item.m_bCanReceive = ConvertUtil.ToInt32(data[Constant.RECQUAL]) == 1;
			}
			if(data[Constant.MAX_GRADE] != null){
				item.m_nMaxGrade = ConvertUtil.ToInt32(data[Constant.MAX_GRADE]);
			}
			if(data[Constant.GRADE] != null){
				item.m_nGrade = ConvertUtil.ToInt32(data[Constant.GRADE]);
			}
			if(data[Constant.RECTIME] != null){
				item.m_strLastTime = ConvertUtil.ToString(data[Constant.RECTIME]);
			}
		}
		
		/// <summary>
		/// Only queues 5003 and 5002 messages for Update; any other cid is logged and dropped.
		/// </summary>
		public void dataCallback(Message msg){
			switch(msg.cid)
			{
			case 5003:
				YZDebug.Log("get achieve task list data call back");
				messageList.Add(msg);
				break;
			case 5002:
				YZDebug.Log("get achieve task prize call back");
				messageList.Add(msg);
				break;
			default:
				YZDebug.Log("there is  no handle function to cid=" + msg.cid);
				break;
			}
		}
		
		////////////获取奖励
		private void getTaskPrize(Hashtable data)
		{
			// The reply comes back through dataCallback as cid 5002 and is handled by
			// getAchieveTaskPrizeCallback.
			sclient.send(5002, data);
			if(loadingWidget != null){
				loadingWidget.SetActive(true);
			}
		}
		
		//排序
		private void flushAchieveTaskList()
		{
			// Reposition lays out the rows now, and repositionNow asks the grid to lay them out
			// again on its next update.
			grid.GetComponent<UIGrid>().Reposition();
			//强行让他刷新显示
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);
			
			(grid.transform.parent).GetComponent<UIScrollView>().UpdateScrollbars();
			
			// After the scroll view's bars are updated, the value 0 moves the scrollbar to its
			// start, so a rebuilt list is shown from its first row.
			scrollbar.value = 0;
		}
		//====================网络部分处理
		public override void netError() {
			
		}
		
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback(bool success, Erro_Socket error, string exeption)
		{	
		}
	}
}
