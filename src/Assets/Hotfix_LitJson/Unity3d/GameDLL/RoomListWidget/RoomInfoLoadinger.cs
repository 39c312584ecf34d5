/*
 * Room button that fills two labels: the entry limit from the cached room info for roomID on each
 * enable, and the player count whenever setUsers is called. Labels are looked up once, lazily, so
 * setUsers works even before the object has been enabled, and an unknown room leaves the limit
 * label unchanged.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 房间按钮: 房间号, 载入该房间的入场限制, 显示在玩人数
    /// </summary>
    public class RoomInfoLoadinger : MonoBehaviour
    {
        public int roomID;

        private UILabel labLimit;
        private UILabel labUsers;
        private bool bInitControl = false;

        void initControl()
        {
            if (bInitControl)
            {
                return;
            }
            bInitControl = true;
            labLimit = transform.findComponent<UILabel>("limitlbl");
            labUsers = transform.findComponent<UILabel>("playUserlbl");
        }

        void OnEnable()
        {
            initControl();
            RoomInfo info = UserInfo.getInstance().getRoomInfo(roomID);
            if (info != null && labLimit != null)
            {
                labLimit.text = string.Format("{0}入场", info.m_strMinLimit);
            }
        }

        public void setUsers(int count)
        {
            initControl();
            if (labUsers != null)
            {
                labUsers.text = string.Format("{0}人在玩", count);
            }
        }
    }
}
