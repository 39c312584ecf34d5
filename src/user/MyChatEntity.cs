namespace SYNEVAN
{
	/// <summary>
	/// 一条私聊记录(MyMessageDB 的 userChat 表)
	/// </summary>
	public class MyChatEntity
	{
		public long nUID;			// 聊天对象的ID
		public int nSend;			// 1 本人发出, 0 对方发来
		public string strUName;		// 对方昵称
		public string strImg;		// 对方头像地址
		public int nSex;			// 对方性别
		public string strCtx;		// 内容
		public string strTime;		// 发送时间 yyyy-MM-dd HH:mm:ss
	}
}
