/*
 * Holds one auction listing's data (AcutionInfo) and shows it as a row (AcutionItem). setItemInfo
 * must run first: it stores the info and listener, fills the sprites and labels, starts the
 * countdown, and shows either the bid or the reclaim button. Button clicks pass the stored info to
 * the listener object by SendMessage. The price-update and removal methods act only when the
 * driver ID matches; removal destroys the row and sends -1 to the listener's flushAcutionList.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
//竟拍信息
    public class AcutionInfo
    {
        public long m_nAcutionID = 0;//竟拍的唯一ID
        public long m_nDriverID = 0;//座驾的唯一ID
        public int m_nDriverSortID = 0;//座驾的种类ID
        public long m_nFixPrice = 0;//一口价
        public long m_nCurrPrice = 0;//当前的竟拍价
        public long m_nSellerId = 0;//卖家的ID
        public string m_strSellerName = string.Empty;//卖家的名称
        public string m_strSellerNameColor = string.Empty;//卖家名字的颜色值
        public long m_nSellerFamilyID = 0;//卖家的家族ID
        public string m_strSellerFamilyName = string.Empty;//卖家的家族名
        public int m_nSellerFamilyLevel = 0;//卖家家族的等级
        /// <summary>
        /// These four parts of the remaining time go unchanged into TimeCountDown.beginCountDown in
        /// setItemInfo.
        /// </summary>
        public long m_nDays = 0;//距离过期的天数
        public long m_nHours = 0;//距离过期的小时数
        public long m_nMinutes = 0;//距离过期的分钟数
        public long m_nSeconds = 0;//距离过期的秒钟数
        public AcutionInfo()
        {

        }

    }
    public class AcutionItem : MonoBehaviour
    {
        public UISprite spriteDriverBg;//座驾的背景图
        public UISprite spriteDriver;//座驾图片
        public UILabel labName;//座驾的名称
        public UILabel labFixPrice;//一口价
        public UILabel labCurrPrice;//当前的价格
        public UILabel labRemainTime;//剩余的时间
        public UIButton btnAcution;//竟拍的按钮
        public UIButton btnPutOff;//赎回按钮
        private UILabel labSellerName;//卖家的名称
        private UILabel labSellerFamilyName;//卖家的家族名
        /// <summary>
        /// Makes initControl run its lookups once, whether it is reached through onEnable or
        /// setItemInfo.
        /// </summary>
        private bool m_bInitControl = false;

        //竟拍数据
        private AcutionInfo m_oItemInfo = null;

        /// <summary>
        /// Receives every SendMessage from this row; while null, clicks and removals notify nobody.
        /// </summary>
        private GameObject eventListener = null;

        void Start()
        {
            // The delegates bind by method-name string, so renaming acutionDriver or putoffDriver
            // breaks the click binding without a compile error.
            EventDelegate pBuyeventDelegate = new EventDelegate(this, "acutionDriver");
            btnAcution.onClick.Add(pBuyeventDelegate);
            EventDelegate pPutoffEventDelegate = new EventDelegate(this, "putoffDriver");
            btnPutOff.onClick.Add(pPutoffEventDelegate);
        }
        void onEnable()
        {
            initControl();
        }
        private void initControl()
        {
            if(m_bInitControl)
            {
                return;
            }
            m_bInitControl = true;
            // A label that is not found stays null, and every later use in setItemInfo checks for
            // null and skips it.
            labSellerName = transform.findComponent<UILabel>("labSellerName");
            labSellerFamilyName = transform.findComponent<UILabel>("labSellerFamilyName");
            if (labSellerName != null)
            {
                labSellerName.text = string.Empty;
            }
            if(labSellerFamilyName != null)
            {
                labSellerFamilyName.text = string.Empty;
            }
        }
        public void setItemInfo(AcutionInfo info, GameObject listener)
        {
            // Called here as well so the seller labels are found even when the row is filled
            // before it is enabled.
            initControl();
            m_oItemInfo = info;
            eventListener = listener;
            DriverInfo pDriverInfo = DriverInfo.getInstance();
            //座驾背景图
            if (spriteDriverBg != null)
            {
                // The background is picked by the driver's level: level 3 gives the sprite
                // "driver_bg3". The driver sprite uses the sort ID, so 105 gives "driver105".
                int nLevel = pDriverInfo.GetDriverLevel(m_oItemInfo.m_nDriverSortID);
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }
            //座驾图片
            if (spriteDriver != null)
            {
                spriteDriver.spriteName = string.Format("driver{0}", m_oItemInfo.m_nDriverSortID);
            }
            //座驾名字
            if (labName != null)
            {
                labName.text = pDriverInfo.getDriverNameWithColor(m_oItemInfo.m_nDriverSortID);
            }
            //固定价格
            if (labFixPrice != null)
            {
                // A zero or negative price shows an empty label instead of a number.
                if (m_oItemInfo.m_nFixPrice <= 0)
                {
                    labFixPrice.text = string.Empty;
                }
                else
                {
                    labFixPrice.text = m_oItemInfo.m_nFixPrice.addUnitK();
                }
            }
            //当前价格
            if (labCurrPrice != null)
            {
                if (m_oItemInfo.m_nCurrPrice <= 0)
                {
                    labCurrPrice.text = string.Empty;
                }
                else
                {
                    labCurrPrice.text = m_oItemInfo.m_nCurrPrice.addUnitK();
                }
            }
            //剩余时间
            if (labRemainTime != null)
            {
                TimeCountDown pTimer = labRemainTime.GetComponent<TimeCountDown>();
                if(pTimer != null)
                {
                    pTimer.beginCountDown(m_oItemInfo.m_nDays, m_oItemInfo.m_nHours, m_oItemInfo.m_nMinutes, m_oItemInfo.m_nSeconds);
                }
            }
            //卖家nick
            if(labSellerName != null)
            {
                labSellerName.text = UserInfo.getInstance().getNickNameWithColor(m_oItemInfo.m_strSellerNameColor, m_oItemInfo.m_strSellerName);
            }
            //卖家家族名
            if(labSellerFamilyName != null)
            {
                labSellerFamilyName.text = FamilyWidget.getColorName(m_oItemInfo.m_strSellerFamilyName, m_oItemInfo.m_nSellerFamilyLevel);
            }
            //操作按钮
            bool isCurrUserSell = isUserSell();
            // isUserSell decides which button shows: the seller sees only the reclaim button, and
            // everyone else sees only the bid button.
            if (btnAcution != null)
            {
                btnAcution.gameObject.SetActive(!isCurrUserSell);
            }
            if (btnPutOff != null)
            {
                btnPutOff.gameObject.SetActive(isCurrUserSell);
            }

            gameObject.SetActive(true);
        }
        public bool isUserSell()
        {
            // Reads m_oItemInfo, so it needs setItemInfo to have run first, or it throws.
            return (UserInfo.getInstance().getUserId() == m_oItemInfo.m_nSellerId);
        }
        private void acutionDriver()
        {
            if(eventListener != null)
            {
                // DontRequireReceiver means that no error is raised if the listener has no method
                // with this name.
                eventListener.SendMessage("showBuyAcutionDriverWidget", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
            }
        }
        private void putoffDriver()
        {
            if(eventListener != null)
            {
                eventListener.SendMessage("showPutOffAcutionDriverWidget", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
            }
        }
        private void acutionFinished(Hashtable result)
        {
            // The casts unbox, so both values must be stored as boxed long; a boxed int here
            // throws InvalidCastException.
            long nDriverID = (long)result["did"];
            long nPrice = (long)result["price"];
            if(m_oItemInfo.m_nDriverID != nDriverID)
            {
                return;
            }
            // Updates the stored info as well as the label, so a later bid click passes the new
            // price to the listener.
            m_oItemInfo.m_nCurrPrice = nPrice;
            labCurrPrice.text = nPrice.addUnitK();
        }
        private void deleteAcutionItem(long nDriverID)
        {
            if(m_oItemInfo.m_nDriverID != nDriverID)
            {
                return;
            }
            // Unity destroys the object at the end of the frame, so the listener message below is
            // still sent.
            GameObject.Destroy(gameObject);
            if(eventListener != null)
            {
                eventListener.SendMessage("flushAcutionList", -1, SendMessageOptions.DontRequireReceiver);
            }
        }
        public long getAcutionID()
        {
            // Needs setItemInfo to have run first, because m_oItemInfo starts as null.
            return m_oItemInfo.m_nAcutionID;
        }
        public void acutionOutOfDate()
        {
            // Same removal as deleteAcutionItem, but with no driver-ID check, so it always
            // destroys this row.
            GameObject.Destroy(gameObject);
            if (eventListener != null)
            {
                eventListener.SendMessage("flushAcutionList", -1, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
