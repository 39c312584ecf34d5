namespace SYNEVAN
{
    /// <summary>
    /// 家族成员信息(成员列表 8004、荣耀排行 8017)
    /// </summary>
    public class FamilyMemberInfo
    {
        public string m_strUID = string.Empty;      // 玩家ID
        public int m_nSex;                          // 性别
        public string m_strName = string.Empty;     // 昵称
        public string m_strIconUrl = string.Empty;  // 头像
        public int m_nStatus;                       // 家族中的身份: 0成员 1副族长 2族长
        public int m_nState;                        // 是否在线
        public int m_nVipLevel;                     // VIP等级
        public int m_nHonour;                       // 荣誉点
        public int m_nHistoryHonour;                // 历史荣誉点
        public int m_nPrestige;                     // 缘分值
        public string m_strLastTime = string.Empty; // 上次在线时间
        public int m_nRankID;                       // 排行名次
    }
}
