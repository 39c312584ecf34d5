using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 彩票记录中的一张牌: 点数与花色
    /// </summary>
    public class ticketRecordsInfoMgr : MonoBehaviour
    {
        public UILabel labNumber;
        public UISprite sprPoker;

        /// <summary>
        /// 牌号(0~51)转为点数: 0~8 为 2~10, 9 J, 10 Q, 11 K, 12 A
        /// </summary>
        public void TicketPokerNumber(int nCardId)
        {
            int mod = nCardId % 13;
            string str;
            switch (mod)
            {
                case 9: str = "J"; break;
                case 10: str = "Q"; break;
                case 11: str = "K"; break;
                case 12: str = "A"; break;
                default: str = (mod + 2).ToString(); break;
            }
            labNumber.text = str;
        }

        /// <summary>
        /// 花色(1 方块, 2 梅花, 3 红桃, 4 黑桃)
        /// </summary>
        public void TicketPoker(string strCardType)
        {
            sprPoker.spriteName = "poker" + strCardType;
        }
    }
}
