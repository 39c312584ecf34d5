/*
 * Shows one date separator row whose optional previous button forwards clicks to a delegate
 * supplied by the caller. setItemInfo stores the date text and the delegate, then activates the
 * object. OnEnable finds the children once, writes the date into the label, and hides both the top
 * part and the previous button. Because of that reset, showPrevButton and enablePrevButton only
 * have a lasting effect when called after activation. getItemTime turns the stored date back into
 * a DateTime at midnight.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace SYNEVAN
{
    public class FamilySplitItem : MonoBehaviour
    {
        GameObject top;
        GameObject bottom;
        GameObject btnPrev;
        UILabel labDate;

        bool bInitControl = false;

        UIEventListener.VoidDelegate callback = null;

        string m_strDate = string.Empty;

        void initControl()
        {
            top = Extends.findGameObject(transform, "top");
            bottom = Extends.findGameObject(transform, "bottom");
            btnPrev = Extends.findGameObject(transform, "btnPrev");
            labDate = Extends.findComponent<UILabel>(transform, "date");
        }

        void OnEnable()
        {
            if(!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            if(top != null)
                top.SetActive(false);
            if(btnPrev != null)
            {
                btnPrev.SetActive(false);
                // Assigned with = rather than +=, so repeated enables keep a single handler. The
                // handler reads the callback field at click time, so it sees the delegate from the
                // latest setItemInfo.
                UIEventListener.Get(btnPrev).onClick = delegate(GameObject go)
                {
                    if (callback != null)
                        callback(go);
                };
            }
            if(labDate != null)
            {
                labDate.text = m_strDate;
            }
        }

        public void setItemInfo(string strDate, UIEventListener.VoidDelegate callback)
        {
            m_strDate = strDate;
            this.callback = callback;
            gameObject.SetActive(true);
        }

        public void enablePrevButton(bool bEnable)
        {
            if (btnPrev != null)
            {
                Extends.enableButton(btnPrev, bEnable);
            }
        }

        public void showPrevButton(bool bShow)
        {
            // top and btnPrev are shown alternately: one is visible exactly when the other is
            // hidden.
            if (top != null)
                top.SetActive(!bShow);
            if (btnPrev != null)
                btnPrev.SetActive(bShow);
        }

        public DateTime getItemTime()
        {
            // An empty date yields new DateTime(), which is DateTime.MinValue, the same value
            // returned when parsing fails.
            if (string.IsNullOrEmpty(m_strDate))
                return new DateTime();

            IFormatProvider provider = new CultureInfo("en-us");
            string strFormat = "yyyy-MM-dd HH:mm:ss";
            DateTime dtResult = new DateTime();
            try
            {
                // The stored date must be in yyyy-MM-dd form. Appending a midnight time lets one
                // format string cover it, and AllowWhiteSpaces accepts surrounding spaces.
                dtResult = DateTime.ParseExact(m_strDate + " 00:00:00", strFormat, provider, DateTimeStyles.AllowWhiteSpaces);
            }
            catch(Exception ex)
            {
                YZDebug.Log("conver datetime string failed!\n" + ex.ToString());
            }

            return dtResult;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
