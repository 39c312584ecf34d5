namespace SYNEVAN
{
    /// <summary>
    /// 其他玩家的简要信息
    /// </summary>
    public class UserVo
    {
        public int m_nUID;              // 用户id
        public string m_strName = string.Empty;          // 昵称
        public string m_strNameColor = string.Empty;     // 昵称颜色
        public string m_strFaceImg = string.Empty;       // 头像地址
        public int m_nSex;              // 性别
    }
}
