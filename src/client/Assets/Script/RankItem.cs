/*
 * Plain data record for one leaderboard row: rank, user identity, icon URL and two description
 * texts, the second shown only when its flag is set.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class RankItem
    {
        public int m_nRankID = 0;
        public int m_nUserSex = 0;
        public long m_nUserID = 0;
        public string m_strUserName = string.Empty;
        public string m_strIconUrl = string.Empty;
        public string m_strDesc = string.Empty;
        public string m_strDescEx = string.Empty;
        public bool bShowDescEx = false;
    };
}
