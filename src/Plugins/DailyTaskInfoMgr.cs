/*
 * One row in the daily task list that shows a task's icon, name, description and coin prize. It
 * also shows exactly one of three indicators: claim button, in progress, or claimed. setTaskInfo
 * fills the row from a TaskItem and its TaskDesc and works out the state. The claim button sends a
 * request table to the listener. The list later broadcasts getPrizeFinished to every row, and only
 * the row whose task ID matches updates its cached item and state.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Globalization;
namespace SYNEVAN
{
    public class DailyTaskInfoMgr : MonoBehaviour
    {
        /// <summary>
        /// Row states; setTaskState shows only the indicator that matches the state.
        /// </summary>
        public const int state_ready_get = 0;
		public const int state_can_get = 1;
		public const int state_had_get = 2;

		private  TaskItem m_oItemInfo ;
        public UISprite spriteIcon;
        public UILabel labName;
        public UILabel labDesc;
        public UILabel labPrize;

        public UIButton btnGetPrize;
		public GameObject flagProcessing ;
		public GameObject flagHadGet ;

        private GameObject eventListener;


        public int getTaskID()
        {
            return m_oItemInfo.m_nID;
        }

        void Start()
        {
            EventDelegate getTaskPrize = new EventDelegate(this, "getDailyTaskPrize");
            btnGetPrize.onClick.Add(getTaskPrize);
        }

		public void setTaskInfo( TaskItem item , GameObject listener)
        {
            if (item == null)
            {
                return;
            }
            eventListener = listener;
            // The item and listener are stored before the description lookup, so getTaskID and
            // claiming still use this item if the lookup fails and the row stays unfilled.
            m_oItemInfo = item;

            TaskDesc desc = TaskInfo.getInstance().getTaskDescByID(item.m_nID);
            if (desc == null)
            {
                //错误	退出
                return;
            }

            if (spriteIcon != null)
            {
                spriteIcon.spriteName = string.Format("task{0}", item.m_nID);
            }
            if (labName != null)
            {
                labName.text = desc.strName;
            }
            if (labDesc != null)
            {
                labDesc.text = desc.strDetail;
            }
            if (labPrize != null)
            {
                labPrize.text = string.Format("奖：{0}金币" , desc.strPrize.addUnit() );
            }

			// A receivable item is claimable; otherwise it counts as claimed only when its last
			// claim date is today, and as in progress in every other case.
			int nTaskState = state_ready_get ;
			if (item.m_bCanReceive)
            {
				nTaskState = state_can_get ;
            }
            else
            {
				string lastTime = m_oItemInfo.m_strLastTime ;
				if( !string.IsNullOrEmpty(lastTime) )
				{
					try
					{
						// The last time must parse as yyyy-MM-dd, with whitespace allowed; on
						// failure the error is logged and the row stays in progress.
						IFormatProvider fp = new CultureInfo("en-us");
						string format = "yyyy-MM-dd";
						DateTime time = DateTime.ParseExact(m_oItemInfo.m_strLastTime, format, fp, DateTimeStyles.AllowWhiteSpaces);
						// Both sides are midnight values, so equality means the last claim was
						// today.
						bool bGotToday = DateTime.Today.CompareTo(time) == 0;

						nTaskState = bGotToday ? state_had_get : state_ready_get ;
					}
					catch (Exception e)
					{
						Debug.Log(e.Message);
					}
				}
				else
				{
					nTaskState = state_ready_get;
				}
            }

            setTaskState(nTaskState);
        }

        private void setTaskState(int nState)
        {
            if (btnGetPrize != null)
            {
                btnGetPrize.gameObject.SetActive(nState == state_can_get);
            }
            if (flagProcessing != null)
            {
                flagProcessing.gameObject.SetActive(nState == state_ready_get);
            }
            if (flagHadGet != null)
            {
                flagHadGet.gameObject.SetActive(nState == state_had_get);
            }
        }

        /// <summary>
        /// 领取任务，发送协议
        /// </summary>
        public void getDailyTaskPrize()
        {
            // The request asks for the grade one above the current one.
            int nGrade = m_oItemInfo.m_nGrade + 1;
            Hashtable table = new Hashtable();
            table.Add("taskid", m_oItemInfo.m_nID);
            table.Add("tasktype", m_oItemInfo.m_nType);
            table.Add("grade", nGrade);

            if (eventListener != null)
            {
                eventListener.SendMessage("getTaskPrize", table, SendMessageOptions.DontRequireReceiver);
            }
        }


        /// <summary>
        /// 领取任务回调
        /// </summary>
        /// <param name="result"></param>
        private void getPrizeFinished(GetTaskPrizeResult result)
        {
            if (result.nTaskID != m_oItemInfo.m_nID)
            {
                return;
            }
            switch (result.nCode)
            {
            // Success and already-claimed-today both record today as the last claim time and show
            // the row as claimed.
            case -402:
            case 1:
                m_oItemInfo.m_strLastTime = System.DateTime.Today.ToString();
                m_oItemInfo.m_bCanReceive = false;
                setTaskState(state_had_get);
                break;
            case -400:
                // Removes this row and asks the listener to lay the list out again.
                UIGrid grid = transform.parent.GetComponent<UIGrid>();
                UnityEngine.Object.Destroy(gameObject);

                if (eventListener != null)
                {
                    eventListener.SendMessage("flushDailyTaskList", null, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case -401:
                // Clears the last claim time and shows the row as in progress.
                m_oItemInfo.m_strLastTime = string.Empty;
                m_oItemInfo.m_bCanReceive = false;
                setTaskState(state_ready_get);
                break;
            default:
                break;
            }
        }
    }
}
