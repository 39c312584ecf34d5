/*
 * Keeps private chat records in the local userChat table, each row tagged with the current user's
 * ID from UserInfo so that accounts sharing a device see only their own rows; addChat writes one
 * record and getChatList reads back the newest records with one contact, oldest first.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using YZDedug;

namespace SYNEVAN
{
	/// <summary>
	/// 私聊记录, 存在本地库的 userChat 表, 按本人ID(ownid)区分账号
	/// </summary>
	public partial class MyMessageDB
	{
		/// <summary>
		/// 每个聊天对象读出的最近记录数
		/// </summary>
		private const int CHAT_LIMIT = 20;

		public void addChat(MyChatEntity chat)
		{
			long ownid = UserInfo.getInstance().getUserId();
			string sql = string.Format("insert into userChat(ownid,uid,send,uname,img,sex,content,sendtime) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}')",
				ownid, chat.nUID, chat.nSend, escapeSql(chat.strUName), escapeSql(chat.strImg), chat.nSex, escapeSql(chat.strCtx), escapeSql(chat.strTime));
			YZAccessDB.QueryConfig(sql);
		}

		/// <summary>
		/// 与 nUID 的最近 CHAT_LIMIT 条记录, 先发的在前
		/// </summary>
		public List<MyChatEntity> getChatList(long nUID)
		{
			List<MyChatEntity> list = new List<MyChatEntity>();
			long ownid = UserInfo.getInstance().getUserId();
			// The inner select takes the newest CHAT_LIMIT rows by rowid, and the outer select
			// puts them back in rowid order: if this contact's rows have rowids 1 to 25, rows 6 to
			// 25 come back, 6 first.
			string sql = string.Format("select uid,send,uname,img,sex,content,sendtime from (select rowid as id,* from userChat where ownid='{0}' and uid='{1}' order by id desc limit {2}) order by id",
				ownid, nUID, CHAT_LIMIT);
			YZAccessDB.QueryConfig(sql, delegate(SqliteDataReader sdr) {
				// A null reader leaves the list empty.
				while(sdr != null && sdr.Read())
				{
					// A row that fails to read is logged and skipped, and the loop goes on with
					// the next row.
					try {
						MyChatEntity chat = new MyChatEntity();
						chat.nUID = sdr.GetInt64(0);
						chat.nSend = sdr.GetInt32(1);
						chat.strUName = sdr.GetString(2);
						chat.strImg = sdr.GetString(3);
						chat.nSex = sdr.GetInt32(4);
						chat.strCtx = sdr.GetString(5);
						chat.strTime = sdr.GetString(6);
						list.Add(chat);
					}
					catch(Exception e) {
						YZDebug.Log("get chat list failed!\n" + e.ToString());
					}
				}
			});
			return list;
		}
	}
}
