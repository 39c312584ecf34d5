/*
 * Reads and writes the current user's gift and prop counts in SQLite tables through YZAccessDB,
 * and reads gift prices and prop names, descriptions and icon ids from static tables. Each read
 * builds a SQL string with the user id from UserInfo, hands a reader callback to YZAccessDB, and
 * returns whatever that callback stored in a local, or the default when no row is read. JSON
 * entries, in LitJson or Json.NET form, are turned into absolute count writes. A separate flag
 * records that the lobby's asset display needs refreshing until a caller clears it.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class AssetsInfo
    {
        // 常量

        public const int prop_kickout_card = 1;
        /// <summary>
        /// Prop ids, one per kind of prop; constants 1 to 6 in sequence.
        /// </summary>
        public const int prop_change_card = 2;
        public const int prop_small_speaker = 3;
        public const int prop_five_time = 4;
        public const int prop_ten_time = 5;
        public const int prop_forbid_card = 6;

        public static AssetsInfo _instance = null;
        /// <summary>
        /// Lazily creates one shared instance on first call and returns the same object afterwards.
        /// </summary>
        public static AssetsInfo getInstance()
        {
            if (_instance == null)
                _instance = new AssetsInfo();
            
            return _instance;
        }

        /** get user's gift num with the gift id */
        public int getGiftNum(int nGiftID)
        {
            // Stays 0 when no row matches, the reader is null, or GetInt32 throws, so callers
            // cannot tell "none owned" from "lookup failed".
            int nNum = 0;

            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            string strSql = string.Format("select gift_num from user_gift where uid={0} and gift_id={1}",
                    nUid, nGiftID);
            // User counts go through QueryConfig while gift and prop definitions go through
            // QueryTask, so the two kinds of data are read through separate YZAccessDB calls.
            YZAccessDB.QueryConfig(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            // Only the first row is read; if several rows matched, the rest are
                            // ignored.
                            nNum = sdr.GetInt32(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("get gift num failed!\n" + ex.ToString());
                        }
                    }
                }
            });
            
            return nNum;
        }

        /** get gift price */
        public long getGiftPrice(int nGiftID)
        {
            // Returns 0 for an unknown gift id or a failed read, the same as a free gift.
            long nPrice = 0;
            string strSql = string.Format("select buy_price from gift where id={0}",
                nGiftID);
            YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            nPrice = sdr.GetInt64(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("query gift price failed!\n" + ex.ToString());
                        }
                    }
                }
            });

            return nPrice;
        }

        /** get user's props num with the props id */
        public int getpropNum(int nPropsID)
        {
            // Same lookup pattern as getGiftNum, but against user_prop and prop_id.
            int nNum = 0;
            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            string strSql = string.Format("select prop_num from user_prop where uid={0} and prop_id={1}",
                                          nUid, nPropsID);
            YZAccessDB.QueryConfig(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            nNum = sdr.GetInt32(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("get props num failed!\n" + ex.ToString());
                        }
                    }
                }
            });

            return nNum;
        }

        /** set user's gift num to the new num */
        public void setGiftNum(int nGiftID, int nNum)
        {
            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            // Values go in by column position, so the table's columns must be ordered uid, id,
            // count; a row that conflicts on the table's key is replaced, which makes this an
            // absolute set rather than an add.
            string strSql = string.Format("insert or replace into user_gift values('{0}','{1}','{2}')",
                                         nUid, nGiftID, nNum);
            // A null callback means the statement runs for its effect only and nothing is read
            // back.
            YZAccessDB.QueryConfig(strSql, null);
        }

        /** increase the user's gift num */
        public void incrGiftNum(int nGiftType, int nNum)
        {
            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            string strIncrNum = string.Format("+{0}", nNum);
            if (nNum < 0)
            {
                strIncrNum = nNum.ToString();
            }

            // An UPDATE only changes an existing row, so a gift the user has no row for is not
            // created here; setGiftNum must have inserted it first.
            string strSql = string.Format(" update user_gift set gift_num=gift_num+{0} where uid={1} and gift_id={2}",
                                          strIncrNum, nUid, nGiftType);
            YZAccessDB.QueryConfig(strSql, null);
        }

        /** set user's props num to the new num */
        public void setPropNum(int nPropsId, int nNum)
        {
            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            string strSql = string.Format("insert or replace into user_prop values('{0}','{1}','{2}')",
                                         nUid, nPropsId, nNum);
            YZAccessDB.QueryConfig(strSql, null);
        }

        /** increase the user's props num */
        public void incrPropNum(int nPropsId, int nNum)
        {
            int nUid = SYNEVAN.UserInfo.getInstance().getUserId();
            // Builds the signed delta text, e.g. nNum 5 gives "+5" and nNum -3 gives "-3", so the
            // SQL below reads prop_num=prop_num+5 or prop_num=prop_num-3.
            string strIncrNum = string.Format("+{0}", nNum);
            if (nNum < 0)
            {
                strIncrNum = nNum.ToString();
            }

            // As with gifts, only an existing user_prop row is changed; the count is not clamped,
            // so a large negative delta can leave it below zero.
            string strSql = string.Format(" update user_prop set prop_num=prop_num{0} where uid={1} and prop_id={2}",
                                          strIncrNum, nUid, nPropsId);
            YZAccessDB.QueryConfig(strSql, null);
        }

        /** add gift info by json data, including gift id and gift num*/
        public void addGiftInfoByJsonData(LitJson.JsonData dataObject)
        {
            // A missing object or id stops before any write, so partial entries never reach the
            // table.
            if (null == dataObject || null == dataObject["id"])
                return;
            int nGiftId = ConvertUtil.ToInt32(dataObject["id"]);

            if (null == dataObject["num"])
                return;
            int nNum = ConvertUtil.ToInt32(dataObject["num"]);

            // The JSON count replaces the stored count rather than adding to it.
            setGiftNum(nGiftId, nNum);
        }

        public void addPropsInfoByJsonData(LitJson.JsonData dataObject)
        {
            if (null == dataObject || null == dataObject["id"])
                return;
            int nPropsId = ConvertUtil.ToInt32(dataObject["id"]);
            
            if (null == dataObject["num"])
                return;
            int nNum = ConvertUtil.ToInt32(dataObject["num"]);
            // Same checks and absolute write as the gift version, routed to user_prop.
            setPropNum(nPropsId, nNum);
        }
        
        public string getPropName(int nPropsID)
        {
            // Empty string when the prop id has no row or the read fails.
            string strName = string.Empty;
            // Column names are bracketed so names such as desc are read as identifiers, not SQL
            // keywords.
            string strSql = string.Format("select [name] from props where id={0}", nPropsID);
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            strName = sdr.GetString(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("query props name failed!\n" + ex.ToString());
                        }
                    }
                }
            });

            return strName;
        }

        public string getPropDesc(int nPropsID)
        {
            string strDesc = string.Empty;
            string strSql = string.Format("select [desc] from props where id={0}", nPropsID);
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            strDesc = sdr.GetString(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("query props desc failed!\n" + ex.ToString());
                        }
                    }
                }
            });
            
            return strDesc;
        }
        
        public int getPropIconID(int nPropsID)
        {
            // 0 when the prop id is unknown or the value is not readable as an integer.
            int nIconID = 0;
            string strSql = string.Format("select [iconid] from props where id={0}", nPropsID);
            YZAccessDB.QueryTask(strSql, delegate(SqliteDataReader sdr)
            {
                if (null != sdr)
                {
                    if (sdr.Read())
                    {
                        try
                        {
                            nIconID = sdr.GetInt32(0);
                        }
                        catch (Exception ex)
                        {
                            YZDebug.Log("query props iconid failed!\n" + ex.ToString());
                        }
                    }
                }
            });
            
            return nIconID;
        }

        /** the gift and props data as a Json.NET JObject, handed on as LitJson */
        public void addGiftInfoByJsonData(Newtonsoft.Json.Linq.JObject dataObject) { addGiftInfoByJsonData(LitJson.JsonMapper.ToObject(dataObject.ToString())); }
        /// <summary>
        /// Both Json.NET overloads serialise the object to text and reparse it with LitJson, so
        /// either JSON form goes through the same checks and write.
        /// </summary>
        public void addPropsInfoByJsonData(Newtonsoft.Json.Linq.JObject dataObject) { addPropsInfoByJsonData(LitJson.JsonMapper.ToObject(dataObject.ToString())); }

        // 资产变化后, 大厅(场景一)的资产显示需要刷新
        private bool m_bNeedUpdateInSenceOne = false;

        /** mark the assets shown changed */
        public void waitForUpdateAll()
        {
            // Set after asset changes; it stays true until finishUpdateInSenceOne is called, so
            // the lobby can poll it and refresh once.
            m_bNeedUpdateInSenceOne = true;
        }

        public bool isNeedUpdateInSenceOne()
        {
            return m_bNeedUpdateInSenceOne;
        }

        public void finishUpdateInSenceOne()
        {
            // The refreshing code must call this after redrawing, otherwise every later poll still
            // reports a pending update.
            m_bNeedUpdateInSenceOne = false;
        }
    };
}
