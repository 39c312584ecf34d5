/*
 * Drives one entry in a driver list. setDriverInfo stores the instance id, type id, trial days,
 * lock state and a listener. updateUI then fills the background, icon, colored name, trial badge
 * and lock from DriverInfo lookups. The pickup, put-off and delete buttons send setUserDriver or
 * deleteDriver to the listener through SendMessage, each with a Hashtable, and record this item as
 * DriverInfo's operate driver. Delete first asks for confirmation, and an item whose id equals the
 * user's current driver registers itself as DriverInfo's current driver.
 */
using System.Collections;
using Mono.Data.Sqlite;
using UnityEngine;

namespace SYNEVAN
{
    public class DriverItem : MonoBehaviour
    {
        public UISprite driverBg;
        public UISprite driverIcon;
        public UILabel driverName;
        public UIButton btnPickup;
        public UIButton btnPutoff;
        public UILabel labLimit;
        public GameObject limitBg;
        public UISprite spriteLock;
        public UIButton btnDelete;

        public DriverWidget driverWidget;
        public TipsScript tipsScript;

        /// <summary>
        /// The type id keys the driver table lookups and the sprite names. m_nDriverID is the owned
        /// instance id, compared with the user's current driver and sent in button messages.
        /// </summary>
        public int m_nDriverTypeID = 1;
        public long m_nDriverID = 1;
        int m_nLimit = 0;
        int m_nLockState = 0; //0:正常  1:不可拍卖  2:不可使用
        /// <summary>
        /// While this is null, no button sends anything or changes the operate driver.
        /// </summary>
        GameObject eventListener;

        void Start()
        {
            // EventDelegate binds by method name given as a string, so these strings must keep
            // matching pickupDriver, putoffDriver and deleteDriverConfirm.
            var onPickup = new EventDelegate(this, "pickupDriver");
            btnPickup.onClick.Add(onPickup);

            var onPutoff = new EventDelegate(this, "putoffDriver");
            btnPutoff.onClick.Add(onPutoff);

            var onDelete = new EventDelegate(this, "deleteDriverConfirm");
            btnDelete.onClick.Add(onDelete);
        }

        /// <summary>
        /// All fields are set before updateUI because it reads every one of them. The object is
        /// activated only after the UI is filled.
        /// </summary>
        public void setDriverInfo(long nDriverID, int nDriverTypeID, int nLimit, GameObject listener, int nLockState)
        {
            m_nDriverID = nDriverID;
            m_nDriverTypeID = nDriverTypeID;
            m_nLimit = nLimit;
            eventListener = listener;
            m_nLockState = nLockState;
            updateUI();

            gameObject.SetActive(true);
        }

        public long getDriverID()
        {
            return m_nDriverID;
        }

        public int getDriverTypeID()
        {
            return m_nDriverTypeID;
        }

        void updateUI()
        {
            DriverInfo di = DriverInfo.getInstance();
            if (driverBg != null)
            {
                int nLevel = di.GetDriverLevel(m_nDriverTypeID);
                driverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (driverName != null)
            {
                driverName.text = string.Format("[{0}]{1}[-]",
                     di.getDriverNameColor(m_nDriverTypeID),
                     di.getDriverName(m_nDriverTypeID));
            }

            if (driverIcon != null)
            {
                driverIcon.spriteName = string.Format("driver{0}", m_nDriverTypeID);
            }

            //设置座驾状态: 标示使用, 标识点击上架
            long curDriver = UserInfo.getInstance().getCurrentDriver();
            // Compares the instance id, not the type id, so two owned drivers of the same type are
            // told apart.
            bool currentUsingDriver = (m_nDriverID == curDriver);
            if (currentUsingDriver)
            {
                // Only sets the current driver; nothing in this class clears it when an item stops
                // being the one in use.
                DriverInfo.getInstance().setCurrentDriver(gameObject);
            }

            setDriverState(currentUsingDriver);

            //试驾时间
            if (labLimit != null && limitBg != null)
            {
                // A limit of 0 means no trial period and hides the badge; for example, 7 shows 7
                // followed by the day unit.
                bool showLimit = m_nLimit == 0 ? false : true;

                labLimit.gameObject.SetActive(showLimit);
                limitBg.gameObject.SetActive(showLimit);

                if (showLimit)
                {
                    labLimit.text = string.Format("{0}天", m_nLimit);
                }
            }

            //锁
            if (spriteLock != null)
            {
                // Only lock state 2 shows the lock sprite, so state 1 looks like a normal item
                // here.
                spriteLock.gameObject.SetActive(m_nLockState == 2 ? true : false);
            }
        }

        void pickupDriver()
        {
            if (eventListener != null)
            {
                Hashtable ht = new Hashtable();
                // The listener receives the instance id under id and the type id under drivid.
                ht.Add("id", m_nDriverID);
                ht.Add("drivid", m_nDriverTypeID);
                eventListener.SendMessage("setUserDriver", ht, SendMessageOptions.DontRequireReceiver);

                DriverInfo.getInstance().setOperateDriver(gameObject);
            }
        }

        void putoffDriver()
        {
            Hashtable ht = new Hashtable();
            // Zero for both ids is the put-off request, sent through the same setUserDriver
            // message that pickup uses.
            ht.Add("id", 0);
            ht.Add("drivid", 0);
            if (eventListener != null)
            {
                eventListener.SendMessage("setUserDriver", ht, SendMessageOptions.DontRequireReceiver);

                DriverInfo.getInstance().setOperateDriver(gameObject);
            }
        }

        /// <summary>
        /// Shows exactly one of the two buttons: put-off for the driver in use, pickup for all
        /// others.
        /// </summary>
        public void setDriverState(bool bCurrent)
        {
            if (btnPickup != null)
            {
                btnPickup.gameObject.SetActive(!bCurrent);
            }

            if (btnPutoff != null)
            {
                btnPutoff.gameObject.SetActive(bCurrent);
            }
        }

        void deleteDriverConfirm()
        {
            UserInfo ui = UserInfo.getInstance();
            long curDriver = ui.getCurrentDriver();

            DriverInfo di = DriverInfo.getInstance();
            // May be null for an unknown type id, in which case string.Format inserts nothing.
            string nameDriver = di.getDriverNameWithColor(m_nDriverTypeID);

            string strDesc = string.Format("您确定要删除座驾 {0} 吗?", nameDriver);
            // The driver in use gets a different prompt saying it will be unequipped as well as
            // deleted.
            if (curDriver == m_nDriverID)
            {
                strDesc = string.Format("{0} 正在装备使用,您确定要卸载并删除它?", nameDriver);
            }
            // deleteDriver runs only on confirmation; cancelling does nothing.
            ConfirmWidget.query(strDesc, (bOK) =>
            {
                if (bOK)
                {
                    deleteDriver();
                }
            });
        }

        void deleteDriver()
        {
            // The message carries the user id under uid and the instance id under did.
            Hashtable ht = new Hashtable();
            ht.Add("uid", UserInfo.getInstance().getUserId());
            ht.Add("did", m_nDriverID);
            if (eventListener != null)
            {
                eventListener.SendMessage("deleteDriver", ht, SendMessageOptions.DontRequireReceiver);

                DriverInfo.getInstance().setOperateDriver(gameObject);
            }
        }
    }
}
