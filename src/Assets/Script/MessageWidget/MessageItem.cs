/*
 * Plain record for one stored message row, filled from the database.
 */
namespace SYNEVAN
{
	public class MessageItem
	{
		public string m_strUID;
		public string m_strMsgID;
		public string m_strContent;
		public string m_strGoods;
		public int m_nState;
		public System.DateTime m_dtTime;
	}
}
