namespace SYNEVAN
{
    /// <summary>
    /// 家族招募的命令号、返回码与排行类型
    /// </summary>
    public class YZConstant
    {
        // 命令号
        public const int CREATE_FAMILY = 8002;          // 创建家族
        public const int QUIT_FAMILY = 8003;            // 退出家族
        public const int FAMILY_INFO_GET = 8008;        // 家族详情
        public const int DISSOLUTION_FAMILY = 8016;     // 解散家族
        public const int FAMILY_RECRUIT_RANK = 8019;    // 家族招募排行
        public const int BID_FOR_FAMILY = 8020;         // 为家族招募出价

        // 返回码
        public const int SUCCEED = 1;                       // 成功
        public const int DB_UPDATE_ERROR = -1;              // 处理失败
        public const int ERROR_PARAM = -2;                  // 参数错误
        public const int FAMILY_IS_NOT_EXIST = -600;        // 家族不存在
        public const int CAN_NOT_CREATE_THIS_FAMILY = -602; // 不能创建家族
        public const int VIP_LOW = -603;                    // VIP等级不够
        public const int FAMILY_NAME_EXIST = -604;          // 家族名重复
        public const int FAMILY_NAME_ERRO = -605;           // 家族名非法
        public const int FAMILY_NAME_LONG = -606;           // 家族名过长
        public const int Quit_FAMILY_FAILED = -607;         // 退出家族失败
        public const int FAMILY_NAME_REPEAT = -608;         // 前缀重复
        public const int ERROR_NO_RIGHT = -610;             // 没有权限
        public const int USER_DONT_HAVE_FAMILY = -615;      // 用户没有家族
        public const int FAMILY_RECRUIT_CLOSE = -628;       // 招募关闭

        // 家族排行类型
        public const int FAMILY_DAY = 1;            // 日排行
        public const int FAMILY_CURRENT_ALL = 2;    // 总排行
        public const int FAMILY_TOP = 3;            // 招募排行

        /// <summary>
        /// 执行结果
        /// </summary>
        public enum EnumCode
        {
            /// <summary>
            /// Equals SUCCEED, so either can test a reply code.
            /// </summary>
            EXEC_SUCCESS = 1,
        }
    }
}
