using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 彩票记录的一期: 开出的各张牌
    /// </summary>
    public class ticketRecordsArray : MonoBehaviour
    {
        public GameObject[] TicketItem;

        /// <summary>
        /// 显示前 nCount 张牌, 其余隐藏
        /// </summary>
        public void OpenTicketRecordsItems(int nCount)
        {
            for (int i = 0; i < TicketItem.Length; i++)
            {
                TicketItem[i].SetActive(i < nCount);
            }
        }
    }
}
