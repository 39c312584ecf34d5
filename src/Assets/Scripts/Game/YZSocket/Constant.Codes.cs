namespace YZSocket
{
    /// <summary>
    /// 协议数据的字段名
    /// </summary>
    public partial class Constant
    {
        public const string CODE = "code";          // 返回码
        public const string RESULTS = "results";    // 结果列表
        public const string USER = "user";          // 用户信息
        public const string TASKID = "taskid";      // 任务ID
        public const string TASKTYPE = "tasktype";  // 任务类型
        public const string GRADE = "grade";        // 当前进度
        public const string MAX_GRADE = "maxgrade"; // 最大进度
        public const string RECQUAL = "recqual";    // 是否可领取
        public const string RECTIME = "rectime";    // 上次领取时间
    }
}
