/*
 * Keeps track, per user, of the daily login prize and the VIP prize, using the loginPrize table in
 * the local SQLite file configure.db. initLoginData reads the user id and level from UserInfo and
 * then that user's row, working out the run of consecutive login days and whether today's prize
 * and VIP prize were already claimed. getPrizeSucceed and getVipPrizeSucceed stamp today into the
 * row, inserting one if it is absent. Dates are stored as the file-time value of DateTime.Today,
 * and resetShowFlag recomputes whether the reward panel should show.
 */
using UnityEngine;
using System;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    /// <summary>
    /// 该类用来检测当前用户是否已经登陆， 如果已经登陆则完成界面的显示
    /// </summary>
    public class LoginInfoMgr
    {
        /// <summary>
        /// Created on the first getInstance call and shared afterwards.
        /// </summary>
        private static LoginInfoMgr _instance = null;

        private int m_nLoginDays = 1;       // 当前用户累计登录天数

        private int m_nLevel;
        private bool m_bNeedShow = true;        // 标记是否需要显示登录奖励界面
        private bool m_bGetPrize;           // 标记今天是否已经领取过奖励了
        private bool m_bGetVipPrize;        // 标记今天是否已经领取过vip特权了

        private string m_strUid;

        private DbAccess db;
        private string strDBFile;

        public static LoginInfoMgr getInstance()
        {
            if (_instance == null)
            {
                _instance = new LoginInfoMgr();
            }

            return _instance;
        }

        public string getUserID()
        {
            return m_strUid;
        }

        public int getLoginDay()
        {
            return m_nLoginDays;
        }

        public int getUserLevel()
        {
            return m_nLevel;
        }

        public bool isNeedShow()
        {
            return m_bNeedShow;
        }

        public bool isGetPrize()
        {
            return m_bGetPrize;
        }

        public bool isGetVipPrize()
        {
            return m_bGetVipPrize;
        }

        /// <summary>
        /// initUserData must run first, because the query uses m_strUid.
        /// </summary>
        public void initLoginData()
        {
            initUserData();
            initDatabaseData();
        }

        void initUserData()
        {
            UserInfo userInfo = UserInfo.getInstance();
            m_strUid    = userInfo.getUserId().ToString();
            m_nLevel    = userInfo.getUserLevel();
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal. Null is returned
        /// unchanged.
        /// </summary>
        static string sqlEscape(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        void initDatabaseData()
        {
            if (strDBFile == null)
            {
                strDBFile = DbAccess.getDatabasePath("configure.db");
            }

            db = new DbAccess("data source=" + strDBFile);
            if (db == null)
            {
                Debug.LogError("init database failed!");
                return;
            }

            long nToday = DateTime.Today.ToFileTime();

            // The column order here fixes the indexes read below: last=0, day=1, getPrize=2,
            // getVipPrize=3, lastVip=4.
            string strSql = string.Format("select last,day,getPrize,getVipPrize,lastVip from loginPrize where uid='{0}'", sqlEscape(m_strUid));
            SqliteDataReader reader = db.ExecuteQuery(strSql);

            if (!reader.Read())
            {
                // 如果当前没有查询到记录， 表示是第一次登录
                m_bGetPrize         = false;
                m_bGetVipPrize      = false;

                // 累计登录天数为1
                m_nLoginDays        = 1;
            }
            else
            {
                long    timeLast        = reader.GetInt64(0);
                int     nLastLoginDay   = reader.GetInt16(1);
                bool    bGetPrize       = Convert.ToBoolean(reader.GetInt16(2));
                bool    bGetVipPrize    = Convert.ToBoolean(reader.GetInt16(3));
                long    timeVip         = reader.GetInt64(4);

                DateTime dtLastPrize = DateTime.FromFileTime(timeLast);
                // The "last" column is written only when a prize is claimed. For example, with
                // day=4: a stamp from yesterday gives 5 and the prize unclaimed; a stamp from
                // today gives 4 if the prize was claimed, otherwise 5; an older stamp restarts the
                // count at 1.
                if (isYesterday(dtLastPrize))
                {
                    // 如果最后一次登录是昨天， 没有领取过奖励
                    m_bGetPrize         = false;

                    m_nLoginDays        = nLastLoginDay + 1;
                }
                else if (isToday(dtLastPrize))
                {
                    // 今天已经登陆过了，是否领取过奖励， 如果已经领取过奖励的话， 累计登录天数不需要自增
                    m_bGetPrize         = bGetPrize;
                    m_nLoginDays        = m_bGetPrize ? nLastLoginDay : nLastLoginDay + 1;
                }
                else
                {
                    // 上次登录的时间为前天及以前， 重新恢复到第一天
                    m_bGetPrize         = false;
                    m_nLoginDays        = 1;
                }

                DateTime dtVip = DateTime.FromFileTime(timeVip);

                // The VIP prize counts as claimed only when its stamp is today.
                if (isYesterday(dtVip))
                {
                    m_bGetVipPrize      = false;
                }
                else if (isToday(dtVip))
                {
                    m_bGetVipPrize      = true;
                }
                else
                {
                    m_bGetVipPrize      = false;
                }
            }

            // Runs after both flags are set, because the show flag depends on them.
            resetShowFlag();

            reader.Close();
            db.CloseSqlConnection();
            db = null;
        }

        /// <summary>
        /// Stores nDays as the new day count. An insert relies on the table's column order (uid,
        /// last, day, getPrize, getVipPrize, lastVip), which here leaves the VIP columns at 0.
        /// </summary>
        public void getPrizeSucceed(int nDays)
        {
            m_nLoginDays        = nDays;

            if (strDBFile == null)
            {
                strDBFile = DbAccess.getDatabasePath("configure.db");
            }

            string strSql = string.Format("select * from loginPrize where uid='{0}'", sqlEscape(m_strUid));

            db = new DbAccess("data source=" + strDBFile);
            if (db == null)
            {
                Debug.LogError("open database failed");
                return;
            }

            long nToday = DateTime.Today.ToFileTime();

            // 更新数据库中的数据
            SqliteDataReader reader = db.ExecuteQuery(strSql);
            if (reader.Read())
            {
                reader.Close();
                strSql = string.Format("update loginPrize set last='{0}',day={1},getPrize='1' where uid='{2}'", nToday, m_nLoginDays, sqlEscape(m_strUid));
                db.ExecuteQuery(strSql);
            }
            else
            {
                reader.Close();

                strSql = string.Format("insert into loginPrize values('{0}','{1}','{2}','{3}','{4}','{5}')", sqlEscape(m_strUid), nToday, m_nLoginDays, 1, 0, 0);
                db.ExecuteQuery(strSql);
            }

            db.CloseSqlConnection();
            m_bGetPrize = true;
            resetShowFlag();
        }

        /// <summary>
        /// Reads the level again from UserInfo. The panel shows when the daily prize is unclaimed,
        /// or when the level is above 0 and the VIP prize is unclaimed. For example, level 0 with
        /// the daily prize claimed gives false, and level 2 with the VIP prize unclaimed gives
        /// true.
        /// </summary>
        public void resetShowFlag()
        {
            m_nLevel = UserInfo.getInstance().getUserLevel();
            m_bNeedShow = (!m_bGetPrize) || (m_nLevel > 0 && !m_bGetVipPrize);
        }

        /// <summary>
        /// Updates memory only and writes nothing to the database.
        /// </summary>
        public void hadGetPrize()
        {
            m_bGetPrize = true;
            resetShowFlag();
        }

        public void getVipPrizeSucceed()
        {
            if (strDBFile == null)
            {
                strDBFile = DbAccess.getDatabasePath("configure.db");
            }

            string strSql = string.Format("select * from loginPrize where uid='{0}'", sqlEscape(m_strUid));

            db = new DbAccess("data source=" + strDBFile);
            if (db == null)
            {
                Debug.LogError("open database failed");
                return;
            }

            long nToday = DateTime.Today.ToFileTime();

            // 更新数据库中的数据
            SqliteDataReader reader = db.ExecuteQuery(strSql);
            if (reader.Read())
            {
                reader.Close();
                strSql = string.Format("update loginPrize set lastVip='{0}',getVipPrize='1' where uid='{1}'", nToday, sqlEscape(m_strUid));
                db.ExecuteQuery(strSql);
            }
            else
            {
                reader.Close();
                // A row created this way has last=0, day=1 and getPrize=0, so the next
                // initDatabaseData treats the daily prize as unclaimed.
                strSql = string.Format("insert into loginPrize values('{0}','{1}','{2}','{3}','{4}','{5}')", sqlEscape(m_strUid), 0, 1, 0, 1, nToday);
                db.ExecuteQuery(strSql);
            }

            db.CloseSqlConnection();
            m_bGetVipPrize = true;
            resetShowFlag();
        }

        public void hadGetVipPrize()
        {
            m_bGetVipPrize = true;
            resetShowFlag();
        }

        /// <summary>
        /// Compares calendar dates only, so any time on the previous day matches.
        /// </summary>
        bool isYesterday(DateTime dtLast)
        {
            DateTime dtNow = DateTime.Now;
            if (dtNow.Date != dtLast.Date.AddDays(1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares exact file-time values, so it matches only a stamp taken from today's midnight.
        /// That is how this class writes its stamps.
        /// </summary>
        bool isToday(DateTime dtLast)
        {
            long nToday = DateTime.Today.ToFileTime();
            long nLastToday = dtLast.ToFileTime();

            if (nToday == nLastToday)
            {
                return true;
            }

            return false;
        }
    }
}
