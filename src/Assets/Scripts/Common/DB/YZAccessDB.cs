/*
 * Keeps one shared SQLite connection to the configuration database and runs SQL against it. The
 * first call that needs a path sets DATA_PATH from Unity's persistent data path, creates the
 * directory and, if the file is missing, builds it by running an embedded schema script.
 * getConfigDB opens the connection on first use and leaves it open. initDBPath closes it, so the
 * next query reopens it at the new location. Every step takes the same static lock, so queries
 * from different threads run one at a time, and a query's callback runs while that lock is held.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// 游戏配置数据库(可写资源目录下的configure.db), 首次使用时按内嵌的config.sql建表
/// </summary>
public class YZAccessDB
{
    /// <summary>
    /// 查询回调, 查询失败时sdr为null
    /// </summary>
    public delegate void QueryDelegate(SqliteDataReader sdr);

    private const string CONFIG_DB = "configure.db";
    private const string SCHEMA = "config.sql";

    /// <summary>
    /// 数据库所在的可写目录, 为空表示还未初始化
    /// </summary>
    public static string DATA_PATH = string.Empty;

    /// <summary>
    /// This is the single connection that getConfigDB hands out, and all callers share it. It is
    /// replaced only after initDBPath sets it to null.
    /// </summary>
    private static SqliteConnection m_configDB = null;
    private static readonly object m_locker = new object();

    /// <summary>
    /// 设置数据库目录(persistentDataPath), 已打开的库会关闭, 下次查询时重新打开
    /// </summary>
    public static void initDBPath(string dataPath, string persistentDataPath)
    {
        lock (m_locker)
        {
            if (m_configDB != null)
            {
                m_configDB.Close();
                m_configDB = null;
            }
            DATA_PATH = persistentDataPath;
        }
    }

    /// <summary>
    /// 数据库文件路径, 文件不存在时按config.sql建立
    /// </summary>
    public static string getDatabasePath(string strName)
    {
        lock (m_locker)
        {
            if (string.IsNullOrEmpty(DATA_PATH))
            {
                // Monitor locks are reentrant, so calling initDBPath while this thread already
                // holds m_locker does not block.
                initDBPath(Application.dataPath, Application.persistentDataPath);
            }
            Directory.CreateDirectory(DATA_PATH);
            string strPath = Path.Combine(DATA_PATH, strName);
            // An existing file is used as it is; the schema runs only when the file is missing, so
            // tables are not recreated on later starts.
            if (!File.Exists(strPath))
            {
                createDB(strPath);
            }
            return strPath;
        }
    }

    /// <summary>
    /// 配置库的连接(一直打开, 调用者不要关闭)
    /// </summary>
    public static SqliteConnection getConfigDB()
    {
        lock (m_locker)
        {
            if (m_configDB == null)
            {
                SqliteConnection conn = new SqliteConnection("URI=file:" + getDatabasePath(CONFIG_DB));
                conn.Open();
                m_configDB = conn;
            }
            return m_configDB;
        }
    }

    /// <summary>
    /// 在配置库上执行sql(可用;隔开多条), callback为null时只执行
    /// </summary>
    public static void QueryConfig(string sql, QueryDelegate callback = null)
    {
        Query(sql, getConfigDB(), callback);
    }

    /// <summary>
    /// 查询任务、商城等静态数据表, 与QueryConfig同一个库
    /// </summary>
    public static void QueryTask(string sql, QueryDelegate callback = null)
    {
        Query(sql, getConfigDB(), callback);
    }

    /// <summary>
    /// 在指定连接上执行sql, 有callback时把结果交给它, 回调返回后关闭结果
    /// </summary>
    public static void Query(string sql, SqliteConnection conn, QueryDelegate callback = null)
    {
        lock (m_locker)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                // Without a callback the SQL runs as a non-query and errors are only logged, so
                // the caller cannot tell a failure from a success.
                if (callback == null)
                {
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        YZDebug.Log("execute sql failed: " + sql + "\n" + e.ToString());
                    }
                    return;
                }

                SqliteDataReader sdr = null;
                try
                {
                    sdr = cmd.ExecuteReader();
                }
                catch (Exception e)
                {
                    YZDebug.Log("query sql failed: " + sql + "\n" + e.ToString());
                }

                // The callback runs even when ExecuteReader threw, and then it receives null. The
                // finally closes the reader whether or not the callback throws, so the reader must
                // not be kept after the callback.
                try
                {
                    callback(sdr);
                }
                finally
                {
                    if (sdr != null)
                    {
                        sdr.Close();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 新建数据库文件, 执行内嵌的建表脚本
    /// </summary>
    private static void createDB(string strPath)
    {
        string strSchema;
        // If no resource by this name is embedded, the stream is null and the StreamReader
        // constructor throws before any connection opens, so no database file is made.
        using (StreamReader reader = new StreamReader(typeof(YZAccessDB).Assembly.GetManifestResourceStream(SCHEMA)))
        {
            strSchema = reader.ReadToEnd();
        }

        using (SqliteConnection conn = new SqliteConnection("URI=file:" + strPath))
        {
            conn.Open();
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = strSchema;
                cmd.ExecuteNonQuery();
            }
        }
        YZDebug.Log("create database: " + strPath);
    }
}
