/*
 * Holds one entry of the friend list and turns its numeric state into display text.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 好友列表里每个好友的信息
    /// </summary>
	public class FriendItem
	{
		public long m_nFriendID;							// 好友ID
		public string m_strName;							// 好友昵称
		public string m_strIconUrl;							// 头像地址
		public int m_nState;								// 好友状态 0 离线 1 在线 2 游戏中
		public string m_strRoomName;						// 所在游戏的房间名 
		public int m_nPlayerNum;							// 好友所在房间现有人数
		public int m_nSex;									// 性别
		
		public string getState(){
			string strState = string.Empty;
			// Any state other than 0 or 1 is shown as the room and its player count, for example
			// room A with 3 players gives "A (3人)".
			if(this.m_nState == 0){
				strState = "离线";
			} else if(this.m_nState == 1) {
				strState = "在线";
			} else {
				strState = string.Format ("{0} ({1}人)", m_strRoomName, m_nPlayerNum);
			}
			return strState;
		}
	}
}
