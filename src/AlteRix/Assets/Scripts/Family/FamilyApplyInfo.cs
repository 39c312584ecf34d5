/*
 * Holds one request to join a family: the request id, the applicant's id, nickname, icon, sex and
 * VIP level, and the request time. Instances come from either the full constructor or the empty
 * one. getUserName turns the nickname into coloured label text.
 */
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class FamilyApplyInfo
    {
        //申请ID
        public long m_nID;
        //玩家ID
        public string m_strUID;
        //玩家昵称
        public string m_strName;
        //玩家头像
        public string m_strIcon;
        //玩家性别
        public int m_nSex;
        //V级别
        public int m_nVipLevel;
        //申请时间 格式：yyyy-MM-dd HH:mm:ss
        public string m_strTime;

        public FamilyApplyInfo(long nID, string strUID, string strName, string strIcon, int nSex, int nLevel, string strTime)
        {
            m_nID = nID;
            m_strUID = strUID;
            m_strName = strName;
            m_strIcon = strIcon;
            m_nSex = nSex;
            m_nVipLevel = nLevel;
            m_strTime = strTime;
        }

        public FamilyApplyInfo() { }

        public string getUserName()
        {
            
            UserInfo info = UserInfo.getInstance();
            string strColor = info.getUserNameColor(m_nVipLevel);
            // The colour comes from UserInfo for this applicant's VIP level, not the local
            // player's. For example, colour "ff0000" and name "Ann" give "[ff0000]Ann[-]", where
            // "[-]" ends the colour.
            return string.Format("[{0}]{1}[-]", strColor, m_strName);
        }
    }
}
