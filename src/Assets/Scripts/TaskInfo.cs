/*
 * Looks up task and achievement descriptions in a local SQLite task database through one shared
 * instance. Each lookup builds a SQL string and passes a row callback to YZAccessDB.QueryTask. It
 * returns whatever that callback has assigned by the time QueryTask comes back, or null, an empty
 * string or zero if no row was read. An achievement description is built in steps. The main row
 * gives a description-format id and a driver id, and two further queries turn these into text. For
 * the task ids in specialTask, a required number of games is then appended, taken from a table
 * indexed by grade.
 */
using System;
using UnityEngine;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public class TaskInfo
    {
		/// <summary>
		/// Task ids checked by isSpecialTask; their achievement text also states how many games
		/// must be played.
		/// </summary>
		private int[] specialTask = {8,9,10,12};
		/// <summary>
		/// Required games per achievement grade, indexed by grade minus one: grade 1 needs 3 and
		/// grade 15 needs 1000. The 15 entries cover grades 1 to 15 only.
		/// </summary>
		private int[] needPlayTimes = {3, 10, 30, 50, 80, 
									  120, 150, 180, 220, 260, 
									  300, 350, 500, 800, 1000}; //特殊成就对应需要的牌局
		
		public TaskInfo()
		{
		}
        private static TaskInfo _instance = null;
        /// <summary>
        /// Creates the shared instance lazily on the first call, with no locking.
        /// </summary>
        public static TaskInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new TaskInfo();
            }
            return _instance;
        }

		/// <summary>
		/// Linear scan of specialTask that stops at the first match.
		/// </summary>
		private bool isSpecialTask(int nTaskID) //是特殊成就
		{
			bool bRet = false;
			foreach( int i in specialTask)
			{
				if( nTaskID == i )
				{
					bRet = true;
					break;
				}
			}
			return bRet;
		}

        public TaskDesc getTaskDescByID(int nID)
        {
            TaskDesc desc = null;
            string strSql = string.Format("select task_name,prizes,detail, driver.name from task,driver where task_id ={0} and task_type != '3' and task.driver = driver.id", nID);
            // Each row read replaces desc, so if several rows match, the last one wins. If a
            // column fails to convert, the error is logged and desc keeps the new, partly filled
            // object. Tasks with task_type '3', or whose driver has no row in driver, give no row
            // and leave desc null.
            YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        desc = new TaskDesc();
                        desc.strName = sdr.GetString(0);
                        desc.strPrize =  sdr.GetInt64(1).ToString();
                        desc.strDetail = sdr.GetString(2);
                        desc.strDriver = sdr.GetString(3);
                    }
                    catch (Exception ex)
                    {
                        YZDebug.Log("query day task or system task failed!\n" + ex.ToString());
                    }
                }
            });
            return desc;
        }

        private string getDetailFormatByID(int nDescID)
        {
            string strDesc = string.Empty;
            // Only the first row is read, and string.Empty is returned when no row matches.
            string strSql = string.Format("select task_desc from [desc] where id={0}",nDescID);
            YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if(sdr!=null && sdr.Read())
                {
                    strDesc = sdr.GetString(0);
                }
            });
            return strDesc;
        }

        private string getDriverNameByID(int nDriverID)
        {
            string strName = string.Empty;
            string strSql = string.Format("select name from driver where id={0}",nDriverID);
            YZAccessDB.QueryTask(strSql,delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if(sdr!=null && sdr.Read())
                {
                    try
                    {
                        strName = sdr.GetString(0);
                    }
                    catch(Exception ex)
                    {
                        YZDebug.Log("get driver name failed!\n" + ex.ToString());
                    }
                }
            });
            return strName;
        }

        public TaskDesc getAchieveTaskDesc(int nTaskID, int nGrade)
        {
            TaskDesc task = null;
            // Joins the task to its row for this grade in achieve_task; the driver id comes from
            // achieve_task, not from task.
            string strSql = string.Format("select task_name,condition,prize,desc_id, achieve_task.driver from task,achieve_task where task.[task_id] = achieve_task.[task_id] and task.[task_id]={0} and achieve_task.grade={1}", nTaskID, nGrade);
            YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        string strTaskName = sdr.GetString(0);
                        string strCondition =sdr.GetString(1);
                        long nPrize = sdr.GetInt64(2);
                        int nDetailID = sdr.GetInt32(3);
                        int nDriverID = sdr.GetInt32(4);
                        task = new TaskDesc();
                        task.strName = strTaskName;
                        // The format and driver lookups are further queries, run from inside this
                        // row callback.
                        string strFormat = getDetailFormatByID(nDetailID);
                        if (strFormat != null)
                        {
                            // The condition, passed through Extends.addUnit, fills the {0} slot of
                            // the stored format.
                            task.strDetail = string.Format(strFormat, Extends.addUnit(strCondition));
							if( isSpecialTask(nTaskID) )
							{
								// Example: task 9 at grade 2 gets ",玩牌10局" appended from
								// needPlayTimes[1]. A grade outside 1 to 15 throws here instead.
								// The catch logs it, and task keeps its name and unsuffixed detail
								// but gets no prize or driver.
								task.strDetail = string.Format("{0},玩牌{1}局",task.strDetail,needPlayTimes[nGrade-1]);
							}
                        }
                        task.strPrize = nPrize.ToString();
                        task.strDriver = getDriverNameByID(nDriverID);
                    }
                    catch (Exception ex)
                    {
                        YZDebug.Log("query achieve task failed!\n" + ex.ToString());
                    }
                }
            });
            return task;
        }

        public int getAchieveTaskLimit(int nTaskID)
        {
            int nLimit = 0;
            // Returns 0 when no grade_limit row exists or its value cannot be read as an int.
            string strSql = string.Format("select max_limit from grade_limit where task_id={0}",nTaskID);
            YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        nLimit = sdr.GetInt32(0);
                    }
                    catch (Exception ex)
                    {
                        YZDebug.Log("query task max limit failed!\n" + ex.ToString());
                    }
                }
            });
            return nLimit;
        }
    }
}
