/*
 * Shows one driver entry. setDriverInfo stores the id, level and name, picks sprite names from the
 * level and id, sets the label text and activates the object. A click then passes those stored
 * values to the callback that setDriverInfo supplied. The click handler is set in Awake, so a
 * click before setDriverInfo reaches a null callback and does nothing.
 */
using Mono.Data.Sqlite;
using UnityEngine;

namespace SYNEVAN
{
    public class DriverDescInfo : MonoBehaviour
    {
        public UISprite driverBg;
        public UISprite driverIcon;
        public UILabel driverName;

        /// <summary>
        /// Stays null until setDriverInfo runs, so showDesc is a no-op before then.
        /// </summary>
        showDescWidgetFun callback;
        int m_nID;
        int m_nLevel;
        string m_strName = string.Empty;

        void Awake()
        {
            UIEventListener.Get(gameObject).onClick = showDesc;
        }

        public void setDriverInfo(int nID, int nLevel, string strName, showDescWidgetFun showFun)
        {
            m_nID = nID;
            m_nLevel = nLevel;
            m_strName = strName;

            callback = showFun;
            if (driverBg != null)
            {
                // For example, level 3 selects "driver_bg3". Widgets that are not assigned are
                // skipped.
                driverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }

            if (driverIcon != null)
            {
                driverIcon.spriteName = string.Format("driver{0}", nID);
            }

            if (driverName != null)
            {
                driverName.text = strName;
            }

            gameObject.SetActive(true);
        }

        void showDesc(GameObject go)
        {
            if (callback != null)
            {
                callback(m_nID, m_nLevel, m_strName);
            }
        }
    }
}
