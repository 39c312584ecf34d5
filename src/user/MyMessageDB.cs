/*
 * Stores the current user's mail messages in a local SQLite table, userMessage, through
 * YZAccessDB.QueryConfig. QueryConfig runs a SQL string and can hand the rows to a reader
 * callback. Each query is built with string.Format; text values pass through escapeSql first. The
 * read methods return a local variable that the callback sets, so they expect the rows to be read
 * before QueryConfig returns. A small dbver table holds the schema version used by the migration
 * helpers.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using YZDedug;

namespace SYNEVAN
{
	public class MyMessageItem
	{
		public long m_nUID;
		public long m_nMessageID;
		public string m_strMessage;
		public string m_gift;
		public int m_state;
		public string m_id;
		public string m_strSendTime;
	}
	
	public partial class MyMessageDB
	{
		private static MyMessageDB _instance = null;
		public static MyMessageDB getInstance()
		{
			if(_instance == null)
			{
				_instance = new MyMessageDB();
			}
			return _instance;
		}

		/// <summary>
		/// Zero-based page index for getMessageList; page 2 reads rows 40 to 59.
		/// </summary>
		public int m_nMailPages;

		private static string escapeSql(string value)
		{
			// Doubles single quotes so text fits inside a quoted SQL literal, for example O'Neil
			// becomes O''Neil; null stays null and is formatted as an empty string.
			return value == null ? null : value.Replace("'", "''");
		}

		public int MailMessageCount()
		{
			int nCount = 0;
			string strUID = UserInfo.getInstance().getUserId().ToString();
			string sql1=string.Format("select count(*) from userMessage where uid ='{0}' ",strUID);
			YZAccessDB.QueryConfig(sql1,delegate(SqliteDataReader sdr) {
				// The count query returns one row, so nCount ends as that row's value, or 0 if
				// nothing is read.
				while(sdr != null && sdr.Read()) {
					try {
						nCount = sdr.GetInt32(0);
					}catch(Exception e) {
						YZDebug.Log("query user message count failed!\n" + e.ToString());
					}
				}
			});
			return nCount;
		}

		public List<MyMessageItem> getMessageList() 
		{			
			List<MyMessageItem> list = new List<MyMessageItem>();
			string strUID = UserInfo.getInstance().getUserId().ToString();
			// Rows with a higher state come first and newest first within each state, 20 per page;
			// after a gift is claimed, updateGiftMessageReward sets state to 0, which moves the
			// message down.
			string sql1=string.Format("select msgID,uid,msg,gift,state from userMessage where uid ='{0}' order by state desc,sendtime desc limit 20 offset " +(m_nMailPages*20),strUID);
			YZAccessDB.QueryConfig(sql1,delegate(SqliteDataReader sdr) {
				while(sdr != null && sdr.Read()) 
				{
					try {
						MyMessageItem item=new MyMessageItem();
						item.m_nMessageID = sdr.GetInt64(0);
						item.m_nUID = sdr.GetInt64(1);
						item.m_strMessage = sdr.GetString(2);
						// gift and state can be NULL in rows that existed before those columns
						// were added, so they fall back to an empty string and 0.
						item.m_gift = sdr.IsDBNull(3) ? string.Empty : sdr.GetString(3);
						item.m_state = sdr.IsDBNull(4) ? 0 : sdr.GetInt32(4);

						list.Add(item);
					}
					catch(Exception e) {
						YZDebug.Log("get message list failed!\n" + e.ToString());
					}
				}
			});
			return list;
		}
		
		public void addeMessage(MyMessageItem item) 
		{
			// "insert or replace" overwrites a row that collides on a unique key instead of
			// failing.
			string sql=string.Format("insert or replace into userMessage(msgID,uid,msg,gift,state,sendtime) values('{0}','{1}','{2}','{3}','{4}','{5}')",item.m_nMessageID,
                                           item.m_nUID,escapeSql(item.m_strMessage),escapeSql(item.m_gift),item.m_state,escapeSql(item.m_strSendTime));
			YZAccessDB.QueryConfig(sql);
		}

		public string getMessageGift(long id)
		{
			string strGift = string.Empty;
			string sql = string.Format("select gift from userMessage where msgID='{0}'", id);
			YZAccessDB.QueryConfig (sql, delegate(SqliteDataReader sdr) {
				// Only the first matching row is read; with no match the result stays empty.
				if (sdr != null && sdr.Read ()) {
					try {
						strGift = sdr.GetString (0);
					} catch (Exception e) {
						YZDebug.Log ("query message gift failed!\n" + e.ToString ());
					}
				}
			});
			return strGift;
		}

		public void updateGiftMessageReward(long id)
		{
			string sql = string.Format("update userMessage set state = 0 where msgID='{0}'",id);
			YZAccessDB.QueryConfig(sql);
		}
		
		public void deleteMessage(string id) 
		{
            long uid = UserInfo.getInstance().getUserId();
			// Deletion is limited to the current user's rows.
			string sql=string.Format("delete from userMessage where uid='{0}' and msgID='{1}'",uid,escapeSql(id));
			YZAccessDB.QueryConfig(sql);
		}

		public void addColumnWhenUpdate0To1()
		{
			// Adds the gift, state and sendtime columns that version-0 tables lack; SQLite leaves
			// these columns NULL in existing rows.
			string sql = string.Format(
				"ALTER TABLE userMessage ADD COLUMN \"gift\" VARCHAR(200);\r\nALTER TABLE userMessage ADD COLUMN \"state\" INT;\r\nALTER TABLE userMessage ADD COLUMN \"sendtime\" VARCHAR(64);\r\n" );
			YZAccessDB.QueryConfig (sql);
		}

		public void updateDBVersion(int ver)
		{
			string sql = string.Format ("update dbver set ver={0}",ver);
			YZAccessDB.QueryConfig (sql);
		}

		public int getDBVersion()
		{
			int ver = 0;
			// The table is checked first. If dbver is missing, it is created with version 0. If it
			// exists but has no row, a 0 row is inserted. In both cases 0 is returned.
			string sql = string.Format ("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='dbver'");
			YZAccessDB.QueryConfig (sql, delegate(SqliteDataReader sdr) {
				if (sdr != null && sdr.Read ()) {
					try {
						int count = sdr.GetInt32 (0);
						if (count > 0) {
							YZAccessDB.QueryConfig ("select ver from dbver", delegate(SqliteDataReader reader) {
								if (reader != null && reader.Read ()) {
									ver = reader.GetInt32 (0);
								} else {
									//之前没有该版本控制，新增账号记录中没有数据
									YZAccessDB.QueryConfig ("insert into dbver values(0)");
								}
							});

						} else {
							createVer ();
						}

					} catch (Exception e) {
						YZDebug.Log ("get db version failed!\n" + e.ToString ());
					}
				}
			});
			return ver;
		}

		private void createVer()
		{
			YZAccessDB.QueryConfig ("CREATE  TABLE \"dbver\" (\"ver\" int)");
			YZAccessDB.QueryConfig ("insert into dbver values(0)");
		}
	}
}
