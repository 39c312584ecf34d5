/*
 * Fills one row of the points-lottery message panel with a masked uid, user name and prize name;
 * LotteryResult holds the same three values for a winner.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 积分抽奖消息面板中，每条消息的动态数据
    /// </summary>
    public class PointLotteryItem : MonoBehaviour
    {
        public void setItemInfo(long nUID, string strUserName, string strPrizeName, long nResultID)
        {
            m_nResultID = nResultID;

            if (labUID != null)
            {
                string strUID = nUID.ToString();

                int nLen = strUID.Length;

                // Hides two middle digits. For example, uid 12345678 has length 8 and nMod 4, so
                // it shows "1234" + "**" + "78". The uid needs at least two digits.
                int nMod = nLen / 2;

                string strPrex = strUID.Substring(0, nMod);

                string strNext = strUID.Substring(nMod + 2);

                labUID.text = string.Format("{0}**{1}", strPrex, strNext);
            }

            if (labUserName != null)
            {
                labUserName.text = strUserName;
            }

            if (labPrizeName != null)
            {
                labPrizeName.text = strPrizeName;
            }

            this.gameObject.SetActive(true);
        }

        public UILabel labUID;
        public UILabel labUserName;
        public UILabel labPrizeName;

        public long m_nResultID = 0;
    }

    /// <summary>
    /// 中奖用户信息
    /// </summary>
    public class LotteryResult
    {
        public long m_nUID = 0;
        public string m_strUserName;
        public string m_strPrizeName;
    }
}
