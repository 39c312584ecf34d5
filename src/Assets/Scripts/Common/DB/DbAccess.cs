using Mono.Data.Sqlite;

/// <summary>
/// 直接打开数据库文件的连接, 用完调用CloseSqlConnection关闭
/// </summary>
public class DbAccess
{
    private SqliteConnection m_dbConnection;

    /// <summary>
    /// 打开连接, 如 "data source=" + getDatabasePath("configure.db")
    /// </summary>
    public DbAccess(string connectionString)
    {
        m_dbConnection = new SqliteConnection(connectionString);
        m_dbConnection.Open();
    }

    /// <summary>
    /// 可写资源目录下数据库文件的路径, 文件不存在时建立(与YZAccessDB同一目录、同一建表脚本)
    /// </summary>
    public static string getDatabasePath(string strName)
    {
        return YZAccessDB.getDatabasePath(strName);
    }

    /// <summary>
    /// 执行sql, 返回结果(调用者Close); 增删改语句在返回前已执行
    /// </summary>
    public SqliteDataReader ExecuteQuery(string sqlQuery)
    {
        SqliteCommand cmd = m_dbConnection.CreateCommand();
        cmd.CommandText = sqlQuery;
        return cmd.ExecuteReader();
    }

    /// <summary>
    /// 关闭连接, 未关闭的结果随之释放
    /// </summary>
    public void CloseSqlConnection()
    {
        if (m_dbConnection != null)
        {
            m_dbConnection.Close();
            m_dbConnection = null;
        }
    }
}
