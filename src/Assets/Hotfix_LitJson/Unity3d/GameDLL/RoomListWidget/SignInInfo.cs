/*
 * Holds one sign-in reward: its day index, reward type and prize value.
 */
using UnityEngine;


namespace SYNEVAN
{
    /// <summary>
    /// 签到信息
    /// </summary>
    public class SignInInfo
    {
        public int m_nDayIndex;
        public int m_nType;
        public int m_nPrize;
    }

}
