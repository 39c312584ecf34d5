/*
 * Drives one achievement-task row in a UI list. setTaskInfo stores the task and a listener object,
 * then fills the icon and labels from the description for the next grade. Pressing the prize
 * button sends "getTaskPrize" with the task id, type and next grade to the listener by
 * SendMessage. getPrizeFinished handles the server result: it advances the grade and either
 * redraws the row or destroys it and asks the listener to re-sort the list.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN{
	public class AchieveTaskInfoMgr : MonoBehaviour 
	{
		//================变量
		private TaskItem    m_oItemInfo;
		
		//===========UI管理器
		//任务图片
		public UISprite spriteIcon;
		//任务名称
		public UILabel  labName;
		//任务描述
		public UILabel labDesc;
		//任务奖励
		public UILabel labPrize;
		//任务攻略
		public UILabel labDriver;
		//进行中
		public GameObject flagProcessing;
		//获取
		public UIButton btnGetPrize;
		//接受谁的事件
		private GameObject eventListener;
		
		//==========函数
		public int getTaskID(){
			return m_oItemInfo.m_nID;
		}
		
		void Start(){
			// The delegate binds the button by method name, so renaming getAchieveTaskPrize would
			// unbind the click.
			EventDelegate de = new EventDelegate(this, "getAchieveTaskPrize");
			btnGetPrize.onClick.Add(de);
		}
		
		public void setTaskInfo(TaskItem item, GameObject listener)
		{
			if(item == null){
				return;
			}
			m_oItemInfo = item;
			eventListener = listener;
			
			updateTaskItem();
		}
		
		//更新每个小的显示
		private void updateTaskItem()
		{
			// Looks up the next grade, so a task at grade 2 shows its grade-3 description; if
			// there is none, the row is left unchanged.
			TaskDesc desc = TaskInfo.getInstance().getAchieveTaskDesc(m_oItemInfo.m_nID, m_oItemInfo.m_nGrade + 1);
			if(desc == null){
				return;
			}
			if(spriteIcon != null){
				spriteIcon.spriteName = string.Format("task{0}",m_oItemInfo.m_nID);
			}
			if(labName != null){
				labName.text = desc.strName;
			}
			if(labDesc != null){
				labDesc.text = desc.strDetail;
			}
			if(labPrize != null){
				labPrize.text = string.Format("奖：{0}金币", Extends.addUnit(desc.strPrize));
			}
			if(labDriver != null){
				labDriver.text = desc.strDriver;
			}
			// The prize button shows only while grade is below m_nMaxGrade; otherwise the
			// in-progress flag shows instead.
			bool canGetPrize = m_oItemInfo.m_nGrade < m_oItemInfo.m_nMaxGrade;
			setTaskState(canGetPrize);
		}
		
		private void setTaskState(bool bCanGetPrize)
		{
			if(btnGetPrize != null){
				btnGetPrize.gameObject.SetActive(bCanGetPrize);
			}
			if(flagProcessing != null){
				flagProcessing.gameObject.SetActive(!bCanGetPrize);
			}
		}
		
		//获取任务数据
		public void getAchieveTaskPrize()
		{
			if(eventListener != null){
				int nGrade = m_oItemInfo.m_nGrade + 1;
				Hashtable data = new Hashtable();
				data.Add("taskid", m_oItemInfo.m_nID);
				data.Add("tasktype", m_oItemInfo.m_nType);
				data.Add("grade",nGrade);
				
				eventListener.SendMessage("getTaskPrize", data, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		//得到服务器返回数据
		private void getPrizeFinished(GetTaskPrizeResult result)
		{
			// Results for any other task id are ignored.
			if(result.nTaskID != m_oItemInfo.m_nID){
				return;
			}
			
			switch(result.nCode)
			{
			// Codes 1 and -402 both advance the grade; reaching the limit from getAchieveTaskLimit
			// removes the row instead of redrawing it.
			case -402:
			case 1:
				{
					m_oItemInfo.m_nGrade ++;
					int nLimit = TaskInfo.getInstance().getAchieveTaskLimit(m_oItemInfo.m_nID);
					if(m_oItemInfo.m_nGrade >= nLimit){
						//将任务删除
						destoryTaskItem();
					}
					else{
						updateTaskItem();
					}
				}
				break;
			case -400:
				{
					//这个时候任务已经完全完成了
					destoryTaskItem();
				}
				break;
			case -401:
				{
					m_oItemInfo.m_nGrade ++;
					updateTaskItem();
				}
				break;
			default:
				break;
			}
		}
		
		//删除任务
		private void destoryTaskItem()
		{
			// Destroy takes effect at the end of the frame, so the listener notification below
			// still runs.
			UnityEngine.Object.Destroy(this.gameObject);
			if(eventListener != null){
				//重新排序
				eventListener.SendMessage("flushAchieveTaskList", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
