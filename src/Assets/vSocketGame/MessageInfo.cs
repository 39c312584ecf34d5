/*
 * Keeps the current user's messages, at most 50, both in memory and in the userMessage table of a
 * local SQLite database. The single shared instance loads the user's rows the first time it is
 * requested. addeMessage appends a message, evicting the oldest in memory when full, and writes it
 * under an id that cycles from 0 to 49. deleteMessage removes a message from both memory and the
 * database. Each database operation opens its own connection and closes it again.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;

namespace SYNEVAN
{ 
    public class MessageInfo 
    {

        private string strDBFile;
        private DbAccess db;

        /// <summary>
        /// Serializes addeMessage and getMessageList; the other members do not take this lock.
        /// </summary>
        private static object locker = new object();
        private static MessageInfo _instance = null;

        private int m_nMessageCount;
        /// <summary>
        /// Last id handed out, restored from the last loaded row so new ids continue from there.
        /// </summary>
        private long m_nCurrMsgID;
        private List<MyMessageItem> messageList = new List<MyMessageItem>();

        public static MessageInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new MessageInfo();
                _instance.initMessageList();
            }
            return _instance;
        }

        public void initDB()
        {
            if (strDBFile == null)
            {
                strDBFile = DbAccess.getDatabasePath("configure.db");
            }
        }

        void openDB()
        {
            if (db == null)
            {
                string dbsouce = "data source=" + strDBFile;
                db = new DbAccess(dbsouce);
            }

            if (db == null)
            {
                Debug.LogError(string.Empty);
            }
        }

        void closeDB()
        {
            if (db != null)
            {
                db.CloseSqlConnection();
                db = null;
            }
        }

        /// <summary>
        /// Doubles single quotes so text can sit inside a quoted SQL literal, turning it's into
        /// it''s; null stays null.
        /// </summary>
        static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void initMessageList()
        {
            initDB();
            openDB();

            try
            {
                string strUserId = UserInfo.getInstance().getUserId().ToString();
                // Rows come back in insertion order, and columns 0 to 2 are read as user id,
                // message id and text.
                string sql = string.Format("select * from userMessage where uid ='{0}' order by rowid asc", strUserId);
                SqliteDataReader reader = db.ExecuteQuery(sql);
                m_nCurrMsgID = 0;
                while (reader.Read())
                {
                    MyMessageItem item = new MyMessageItem();
                    item.m_nUID = reader.GetInt64(0);
                    item.m_nMessageID = reader.GetInt64(1);
                    item.m_strMessage = reader.GetString(2);
                    messageList.Add(item);
                }

                m_nMessageCount = messageList.Count;
                if (m_nMessageCount > 0)
                {
                    // If the last loaded row has id 7, the next added message gets id 8.
                    m_nCurrMsgID = messageList[m_nMessageCount - 1].m_nMessageID;
                }

                reader.Close();
                closeDB();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                closeDB();
            }
        }

        public long addeMessage(string strMsg)
        {
            MyMessageItem item = new MyMessageItem();
            item.m_nUID = UserInfo.getInstance().getUserId();
            item.m_strMessage = strMsg;

            lock (locker)
            {
                // At 50 messages the oldest in-memory one is dropped before adding, so the list
                // never exceeds 50. Its database row is kept until its id slot is reused.
                if (m_nMessageCount >= 50)
                {
                    messageList.RemoveAt(0);
                    m_nMessageCount--;
                }

                m_nCurrMsgID = m_nCurrMsgID + 1;

                // Ids wrap modulo 50: after id 49 the counter reaches 50, and the next id is 0,
                // reusing that slot.
                item.m_nMessageID = m_nCurrMsgID % 50;

                messageList.Add(item);
                m_nMessageCount++;

                updateMessageDB(item);

                return item.m_nMessageID;
            }
        }

        void updateMessageDB(MyMessageItem item)
        {
            try
            {
                openDB();
                // An existing row for the same user and id is deleted before the insert, so a
                // reused id replaces the older message instead of adding a second row.
                string sql = string.Format("select * from userMessage where uid='{0}' and msgID='{1}'", item.m_nUID, item.m_nMessageID);
                SqliteDataReader reader = db.ExecuteQuery(sql);
                if (reader.Read())
                {
                    sql = string.Format("delete from userMessage where uid='{0}' and msgID='{1}'", item.m_nUID, item.m_nMessageID);
                    db.ExecuteQuery(sql);
                }
                sql = string.Format("insert into userMessage values('{0}','{1}','{2}')", item.m_nUID, item.m_nMessageID, escapeSql(item.m_strMessage));
                db.ExecuteQuery(sql);
                reader.Close();
                closeDB();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                closeDB();
            }
        }

        public List<MyMessageItem> getMessageList()
        {
            // Returns a new list holding the same item objects, so callers can iterate it while
            // messages are being added.
            List<MyMessageItem> newMsgList = new List<MyMessageItem>();

            lock (locker)
            {
                for (int i = 0; i < messageList.Count; i++)
                {
                    newMsgList.Add(messageList[i]);
                }
            }
            return newMsgList;
        }

        public void deleteMessage(long nMsgID)
        {

            // Removes only the first in-memory item with this id, then deletes the current user's
            // matching row if one exists.
            for (int i = 0; i < messageList.Count; i++)
            {
                MyMessageItem item = messageList[i];
                if (item.m_nMessageID == nMsgID)
                {
                    messageList.Remove(item);
                    m_nMessageCount--;
                    break;
                }
            }

            long nUID = UserInfo.getInstance().getUserId();
            openDB();
            string sql = string.Format("select * from userMessage where uid='{0}' and msgID='{1}'", nUID , nMsgID );
            SqliteDataReader reader = db.ExecuteQuery(sql);
            if (reader.Read())
            {
                sql = string.Format("delete from userMessage where uid='{0}' and msgID='{1}'",nUID,nMsgID);
                db.ExecuteQuery(sql);
            }
            reader.Close();
            closeDB();
        }

        public void clear()
        {
            // Empties only the in-memory list; the database rows stay.
            messageList.Clear();
            m_nMessageCount = 0;
        }
    }
}
