/*
 * Drives one driver card in the driver list. setDriverInfo stores an ID and a day count, then
 * updateUI draws the background, name, portrait, type and days from DriverInfo. It compares the ID
 * with UserInfo's current driver to choose whether the pick-up or the put-off button shows. The
 * pick-up and put-off handlers pass the request to the DriverList three levels up and register
 * this card with DriverInfo as the operated driver, so the reply can later flip its buttons
 * through setDriverState.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class DriverInfoMgr : MonoBehaviour
    {
        /// <summary>
        /// The default of 1 is what getDrinverID returns before setDriverInfo runs.
        /// </summary>
        private int m_nDriverID = 1;
        private int m_nEndDay;

        private Transform bg;
        private Transform driver;
        private Transform driverName;
        private Transform pickup;
        private Transform putoff;
        private Transform endDay;
        private Transform limitbg;
        private Transform driverType;

        #region Unity

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Caches each child once; a missing child leaves its field null, and updateUI then skips
        /// that part.
        /// </summary>
        private void Awake()
        {
            if (bg == null)
            {
                bg = transform.FindChild("bg");
            }

            if (driver == null)
            {
                driver = transform.FindChild("driver");
            }

            if (endDay == null)
            {
                endDay = transform.FindChild("endDay");
            }

            if (limitbg == null)
            {
                limitbg = transform.FindChild("limit_bg");
            }

            if (driverName == null)
            {
                driverName = transform.FindChild("name");
            }

            if (pickup == null)
            {
                pickup = transform.FindChild("pickup");
            }

            if (putoff == null)
            {
                putoff = transform.FindChild("putoff");
            }

            if (driverType == null)
            {
                driverType = transform.FindChild("type");
            }
        }

        private void Update()
        {

        }

        #endregion

        public void setDriverInfo(int nDriverID, int nEndDay)
        {
            m_nDriverID = nDriverID;
            m_nEndDay = nEndDay;
            updateUI();
        }

        public int getDrinverID()
        {
            return m_nDriverID;
        }

        private void updateUI()
        {
            // IDs outside 1 to 30 leave the card unchanged, including its buttons.
            if (m_nDriverID < 1 || m_nDriverID > 30)
            {
                return;
            }

            DriverInfo di = DriverInfo.getInstance();

            if (bg != null)
            {
                int nLevel = di.GetDriverLevel(m_nDriverID);
                bg.GetComponent<UISprite>().spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (driverName != null)
            {
                // Produces an NGUI color-tagged name, "[color]name[-]", with both the color and
                // the name taken from DriverInfo.
                driverName.GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", di.getDriverNameColor(m_nDriverID), di.getDriverName(m_nDriverID));
            }

            if (driver != null)
            {
                driver.GetComponent<UISprite>().spriteName = string.Format("driver{0}", m_nDriverID);
            }

            int nCurDriver = UserInfo.getInstance().getCurrentDriver();
            bool bCurDriver = (m_nDriverID == nCurDriver);

            // Registering the card of the user's current driver lets DriverList reset that card to
            // its pick-up button when a change is confirmed.
            if (bCurDriver)
            {
                DriverInfo.getInstance().setCurrentDriver(gameObject);
            }

            if (pickup != null)
            {
                pickup.gameObject.SetActive(!bCurDriver);
            }

            if (putoff != null)
            {
                putoff.gameObject.SetActive(bCurDriver);
            }

            if (endDay != null && limitbg != null)
            {
                // An end day of 0 hides both the day label and the limit background; any other
                // value, e.g. 7, shows "7天".
                bool bActivity = (m_nEndDay != 0);
                endDay.gameObject.SetActive(bActivity);
                limitbg.gameObject.SetActive(bActivity);

                if (bActivity)
                {
                    endDay.GetComponent<UILabel>().text = string.Format("{0}天", m_nEndDay);
                }
            }

            if (driverType != null)
            {
                int type = di.GetDriverType(m_nDriverID);
                driverType.GetComponent<UISprite>().spriteName = string.Format("type{0}", type);
            }
        }

        public void pickupDriver()
        {
            // Reads the ID this card was given, or 1 if setDriverInfo has not run.
            int nDriverID = this.transform.GetComponent<DriverInfoMgr>().getDrinverID();

            // Expects the card to sit three levels below the object that carries DriverList; if no
            // DriverList is found there, no request is sent, but the card is still recorded as
            // operated.
            Transform parent = this.transform.parent.parent.parent;

            if (parent != null)
            {
                DriverList driverList = parent.GetComponent<DriverList>();

                if (driverList != null)
                {
                    driverList.setUserDriver(nDriverID);
                }
            }

            DriverInfo.getInstance().setOperateDriver(gameObject);
        }

        public void putoffDriver()
        {
            Transform parent = this.transform.parent.parent.parent;

            if (parent != null)
            {
                DriverList driverList = parent.GetComponent<DriverList>();

                if (driverList != null)
                {
                    // ID 0 asks the server to clear the user's driver.
                    driverList.setUserDriver(0);
                }
            }

            DriverInfo.getInstance().setOperateDriver(gameObject);
        }

        /// <summary>
        /// Called by DriverList once a change is confirmed; true shows put-off, false shows
        /// pick-up.
        /// </summary>
        public void setDriverState(bool bCurrent)
        {
            if (pickup != null)
            {
                pickup.gameObject.SetActive(!bCurrent);
            }

            if (putoff != null)
            {
                putoff.gameObject.SetActive(bCurrent);
            }
        }
    }
}
