/*
 * Keeps per-user tip button states in a config SQLite table and mirrors them in memory. The shared
 * instance loads the current user's rows on first access and groups the states by cid, then by the
 * other column. queryButtonState reads only this in-memory copy, while getZeroIndexButtonState
 * queries the table directly. changeButtonState writes the table and then the copy, so a later
 * queryButtonState sees the change without reloading.
 */
using System;
using System.Collections;
using UnityEngine;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public class TipsStateInfo
    {
        public TipsStateInfo()
        {
        }

        /// <summary>
        /// 按钮信息
        /// CID->(sortid->state)
        /// </summary>
        private Hashtable tipsState = new Hashtable();

        private static TipsStateInfo _instance = null;
        /// <summary>
        /// The cache is filled only when the instance is first created, for whatever user id
        /// UserInfo reports at that moment; later calls reuse it unchanged.
        /// </summary>
        public static TipsStateInfo getInstance()
        {
            if (_instance == null)
            {
                _instance = new TipsStateInfo();
                _instance.initDataFromDB();
            }
            return _instance;
        }

        /// <summary>
        /// 获取按钮状态
        /// </summary>
        private void initDataFromDB()
        {
            string strSql = string.Format("select cid,other,state from tips_state where uid='{0}'", UserInfo.getInstance().getUserId());
            YZAccessDB.QueryConfig(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (sdr != null)
                {
                    while (sdr.Read())
                    {
                        // Keys are stored as boxed long values, so lookups must also use long keys
                        // to match; queryButtonState and changeButtonState take long ids, which
                        // do.
                        long nCID = sdr.GetInt64(0);
                        long nIndex = sdr.GetInt64(1);
                        int nState = sdr.GetInt32(2);
                        // A repeated (cid, other) pair overwrites the earlier state instead of
                        // throwing, as Hashtable.Add would.
                        if (tipsState.ContainsKey(nCID))
                        {
                            Hashtable table = (Hashtable)tipsState[nCID];
                            if (table.ContainsKey(nIndex))
                            {
                                table[nIndex] = nState;
                            }
                            else
                            {
                                table.Add(nIndex, nState);
                            }
                        }
                        else
                        {
                            Hashtable new_table = new Hashtable();
                            new_table.Add(nIndex, nState);
                            tipsState.Add(nCID, new_table);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns 0 for any cid or index not in the cache.
        /// </summary>
        public int queryButtonState(long nCID,long nIndex)
        {
            int state = 0;

            if (tipsState.ContainsKey(nCID))
            {
                Hashtable table = (Hashtable)tipsState[nCID];
                if (table.ContainsKey(nIndex))
                {
                    state = (int)table[nIndex];
                }
            }
            return state;
        }

        public int getZeroIndexButtonState(int nCID)
        {
            int nState = 0;
            int nUID = UserInfo.getInstance().getUserId();

            // Only rows with other greater than 0 count. The result is 1 if their states sum above
            // zero, and 0 otherwise, including when there are no such rows.
            string strSql = string.Format("select sum(state),count(*) from tips_state where uid='{0}' and cid='{1}' and other > 0", nUID, nCID);

            YZAccessDB.QueryConfig(strSql,delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (sdr != null && sdr.Read())
                {
                    try
                    {
                        int nCount = sdr.GetInt32(1);
                        // With no matching rows, sum(state) is NULL, so the count is checked
                        // before the sum is read.
                        if (nCount > 0)
                        {
                            int sum = sdr.GetInt32(0);
                            if (sum > 0)
                            {
                                nState = 1;
                            }
                        }                        
                    }
                    catch (System.Exception ex)
                    {
                        YZDebug.Log("query tips state failed!\n" + ex.ToString());
                    }
                }
            });

            return nState;
        }


        //保存状态信息
        public void changeButtonState(long nCID, long nIndex, int nState)
        {
            int nUID = UserInfo.getInstance().getUserId();

            string strSql = string.Format("insert or replace into tips_state(uid,cid,other,state) values('{0}','{1}','{2}','{3}')",
                nUID, nCID, nIndex, nState);

            // The table is written before the cache. The cache update below follows the same merge
            // as initDataFromDB, creating the inner table for a new cid and overwriting an
            // existing index.
            YZAccessDB.QueryConfig(strSql, null);

            if (tipsState.ContainsKey(nCID))
            {
                Hashtable table = (Hashtable)tipsState[nCID];
                if (table.ContainsKey(nIndex))
                {
                    table[nIndex] = nState;
                }
                else
                {
                    table.Add(nIndex, nState);
                }
            }
            else
            {
                Hashtable new_table = new Hashtable();
                new_table.Add(nIndex,nState);
                tipsState.Add(nCID,new_table);
            }
        }
    }
}
