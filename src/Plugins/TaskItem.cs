/*
 * Holds data for a task's state and for the result of claiming a task prize. clone copies every
 * TaskItem field into a new instance.
 */
namespace SYNEVAN
{
	public class TaskItem
	{
		public int m_nID;
		public int m_nType;
		public bool m_bCanReceive;

		public int m_nMaxGrade;
		public int m_nGrade;

		public string m_strLastTime;

		public TaskItem clone()
		{
			return new TaskItem () {
				m_nID = m_nID ,
				m_nType = m_nType ,
				m_bCanReceive = m_bCanReceive ,
				m_nMaxGrade = m_nMaxGrade ,
				m_nGrade = m_nGrade ,
				m_strLastTime = m_strLastTime ,
			} ;
		}
	}

	public class GetTaskPrizeResult
	{
		public int nTaskID ;
		public int nCode;
	}
}
