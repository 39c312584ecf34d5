/*
 * Holds a family's display data and its medal records. clear resets every field and rebuilds the
 * medal list with one entry per MedalType from kWorldCup through kEuropeCup, in ascending order.
 * setMedalInfo relies on that layout to index the list, so clear must run before it. getFamilyName
 * wraps the name in a color tag chosen from the family level.
 */
using System.Collections.Generic;

namespace SYNEVAN
{
    /// <summary>
    /// One medal record, keyed by medal type.
    /// </summary>
    public class MedalInfo
    {
        public int m_nID = 0;				//ID:1世界杯,2欧洲杯
        public int m_nState = 0;			//状态:0未激活,1已激活(未达标),2已激活(已达标)
        public int m_nTimes = 0;			//冠军次数
    }

    public class FamilyInfo
    {
        public int m_nID = 0;					//家族ID
        public string m_strName = string.Empty;  //家族名称
        public string m_strPrefix = string.Empty;
        public long m_nPrestige = 0;			//缘分值
        public long m_nHonour = 0;			//荣耀值
        public long m_nMemberNum = 0;		//成员数
        public int m_nLevel = 0;				//家族级别
        public string m_strManifesto = string.Empty;	//家族宣言
        public List<string> m_listShaikhName = new List<string>();	//族长&副族长名称
        public List<int> m_listShaikhVip = new List<int>();			//族长&副族长VIP等级
        public List<MedalInfo> m_listMedal = new List<MedalInfo>();

        public FamilyInfo()
        {
        }

        /// <summary>
        /// 清理家族信息
        /// </summary>
        public void clear()
        {
            m_nID = 0;
            m_strName = string.Empty;
            m_strPrefix = string.Empty;
            m_nPrestige = 0;
            m_nHonour = 0;
            m_nMemberNum = 0;
            m_nLevel = 0;
            m_strManifesto = string.Empty;
            m_listShaikhName.Clear();
            m_listShaikhVip.Clear();
            m_listMedal.Clear();
            // List position equals id minus kWorldCup, which setMedalInfo depends on.
            for (int i = (int)Define.MedalType.kWorldCup; i <= (int)Define.MedalType.kEuropeCup; ++i)
            {
                MedalInfo oInfo = new MedalInfo();
                oInfo.m_nID = i;
                oInfo.m_nState = (int)Define.MedalState.kNoActive;
                oInfo.m_nTimes = 0;
                m_listMedal.Add(oInfo);
            }
        }

        public void setMedalInfo(int nID,int nTimes)
        {
            // Ids outside this range are ignored.
            if (nID > (int)Define.MedalType.kNone && nID <= (int)Define.MedalType.kEuropeCup)
            {
                // With the ids 1 and 2 from the field comment, id 2 reads position 1.
                MedalInfo oInfo = m_listMedal[nID - (int)Define.MedalType.kWorldCup];
                // Any accepted call marks the medal active, whatever nTimes is.
                oInfo.m_nState = (int)Define.MedalState.kActive;
                oInfo.m_nTimes = nTimes;
            }
        }

        public string getFamilyName()
        {
            string strColor = FamilyWidget.getNameColor(m_nLevel);
            // Builds "[color]name[-]", where "[-]" closes the color tag so text after the name
            // keeps its own color.
            return string.Format("[{0}]{1}[-]", strColor, m_strName);
        }
    }
}
