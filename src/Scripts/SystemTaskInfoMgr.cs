/*
 * Binds one task row to a TaskItem and passes its prize claim on to a listener object. The list
 * calls setTaskInfo with the item and its own GameObject as listener. The Get button then calls
 * getSystemTaskPrize, which sends getTaskPrize to that listener. When the list later sends
 * getPrizeFinished, the row whose task ID matches destroys itself and asks the listener to run
 * flushSystemTaskList.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
    public class SystemTaskInfoMgr : MonoBehaviour
    {
        private TaskItem m_oItemInfo = null;

        public UISprite spriteIcon;
        public UILabel labName;
        public UILabel labDesc;
        public UILabel labPrize;
        public UILabel labDriver;

        public UIButton btnGet;

        private GameObject eventListener = null;

        public int getTaskID()
        {
            return m_oItemInfo.m_nID;
        }

	    void Start () 
        {
            // NGUI's EventDelegate finds the method by its name on this component, so renaming
            // getSystemTaskPrize silently unhooks the button.
            EventDelegate eventDelegate = new EventDelegate(this, "getSystemTaskPrize");
            btnGet.onClick.Add(eventDelegate);
        }

        public void setTaskInfo(TaskItem item, GameObject listener)
        {
            if (item == null)
            {
                return;
            }

            // Item and listener are kept even when no description is found below, but the row is
            // only activated once a description exists.
            m_oItemInfo = item;
            eventListener = listener;

            // 显示任务信息
            TaskDesc desc = TaskInfo.getInstance().getTaskDescByID(item.m_nID);
            if (desc == null)
            {
                return;
            }
            if (spriteIcon != null)
            {
                // Icon sprite names follow the task ID, e.g. task ID 7 uses the sprite task7.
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
                labPrize.text = string.Format("奖：{0}金币", Extends.addUnit(desc.strPrize));
            }
            if (labDriver != null)
            {
                labDriver.text = desc.strDriver;
            }

            gameObject.SetActive(true);
        }

        public void getSystemTaskPrize()
        {
            // Asks for the next grade: a task now at grade 2 requests grade 3.
            int nGrade = m_oItemInfo.m_nGrade + 1;

            Hashtable data = new Hashtable();
            data.Add("taskid", m_oItemInfo.m_nID);
            data.Add("tasktype", m_oItemInfo.m_nType);
            data.Add("grade", nGrade);

            if (eventListener != null)
            {
                eventListener.SendMessage("getTaskPrize", data, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void getPrizeFinished(GetTaskPrizeResult result)
        {
            // The result is sent to every row, so only the row with the same task ID reacts, and
            // it does so for every result code, not just success.
            if (result.nTaskID != m_oItemInfo.m_nID)
            {
                return;
            }

            // 摧毁自身
            Destroy(gameObject);

            // 刷新每日任务界面
            if (eventListener != null)
            {
                eventListener.SendMessage("flushSystemTaskList", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
