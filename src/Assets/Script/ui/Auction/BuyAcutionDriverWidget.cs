/*
 * Shows one auction entry for a driver and turns the player's choice into a request for another
 * object. showBuyAcutionDriverWidget stores the entry and a listener, fills the sprites and
 * labels, and enables buying only when a fixed price exists and bidding only when a current price
 * exists. It then makes the widget visible. The button handlers registered in Start read the
 * stored entry, build a Hashtable and pass it to the listener's executeAuctionDriver method
 * through SendMessage, so showBuyAcutionDriverWidget must run before either button is pressed.
 */
using UnityEngine;
using System.Collections;
using YZNetWork;
using SYNEVAN;
using LitJson;

namespace SYNEVAN
{
    public class BuyAcutionDriverWidget : MonoBehaviour
    {
        public UILabel labFixPrice;
        public UIInput inputMyPrice;

        public UISprite spriteDriverBg;
        public UISprite spriteDriver;
        public UILabel labDriverName;

        public UIButton btnBuy;
        public UIButton btnAcution;

        public UILabel labCurrPrice;
        public UILabel labMyPriceDesc;
        /// <summary>
        /// Entry from the last showBuyAcutionDriverWidget call; both handlers read its IDs and
        /// current price from here.
        /// </summary>
        private AcutionInfo m_oItemInfo;
        /// <summary>
        /// Receives executeAuctionDriver; when it is null, both handlers send nothing and skip
        /// validation, but still hide the widget.
        /// </summary>
        private GameObject eventListener;

        // Use this for initialization
        void Start()
        {
            // The handlers are bound by method name, so buyDriver and acutionDriver must keep
            // these exact names.
            EventDelegate buyEvent = new EventDelegate(this, "buyDriver");
            btnBuy.onClick.Add(buyEvent);
            EventDelegate acutionEvent = new EventDelegate(this, "acutionDriver");
            btnAcution.onClick.Add(acutionEvent);
        }

        public void showBuyAcutionDriverWidget(AcutionInfo info, GameObject listener)
        {
            m_oItemInfo = info;
            eventListener = listener;
            DriverInfo driverInfo = DriverInfo.getInstance();
            if (null != spriteDriverBg)
            {
                int iLevel = driverInfo.GetDriverLevel(info.m_nDriverSortID);
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", iLevel);
            }
            if (null != spriteDriver)
            {
                spriteDriver.spriteName = string.Format("driver{0}", info.m_nDriverSortID);
            }
            if (null != labDriverName)
            {
                labDriverName.text = driverInfo.getDriverNameWithColor(info.m_nDriverSortID);
            }
            if (null != labFixPrice)
            {
                // A fixed price of zero or less means the entry can't be bought outright. The buy
                // button is only updated when labFixPrice is assigned.
                if (info.m_nFixPrice <= 0)
                {
                    labFixPrice.text = string.Empty;
                    btnBuy.isEnabled = false;
                }
                else
                {
                    labFixPrice.text = info.m_nFixPrice.addUnitK();
                    btnBuy.isEnabled = true;
                }
            }
            // A current price of zero or less hides the bidding controls and disables the bid
            // button.
            if (info.m_nCurrPrice <= 0)
            {
                if (null != labCurrPrice)
                {
                    labCurrPrice.gameObject.SetActive(false);
                }
                if (null != inputMyPrice)
                {
                    inputMyPrice.value = string.Empty;
                    inputMyPrice.enabled = false;
                }
                if (null != labMyPriceDesc)
                {
                    labMyPriceDesc.gameObject.SetActive(false);
                }

                if (null != btnAcution)
                {
                    btnAcution.isEnabled = false;
                }
            }
            else
            {

                if (null != inputMyPrice)
                {
                    inputMyPrice.enabled = true;
                    // Suggests the smallest bid acutionDriver accepts, one step of 10000 above the
                    // current price; e.g. 50000 gives 60000.
                    long nMyPrice = info.m_nCurrPrice + 10000;
                    inputMyPrice.value = nMyPrice.ToString();
                    if (null != labMyPriceDesc)
                    {
                        labMyPriceDesc.gameObject.SetActive(true);
                        labMyPriceDesc.text = string.Format("你出的竟价是：{0}金币", nMyPrice.addUnit());
                    }
                }

                if (null != labCurrPrice)
                {
                    labCurrPrice.gameObject.SetActive(true);
                    labCurrPrice.text = string.Format("当前价格：{0}金币,竟拍1万金币/次", m_oItemInfo.m_nCurrPrice.addUnitEx());
                }

                if (null != btnAcution)
                {
                    btnAcution.isEnabled = true;
                }
            }


            this.gameObject.SetActive(true);
        }

        void buyDriver()
        {
            if (null != eventListener)
            {
                Hashtable paraHash = new Hashtable();
                // State 2 marks an outright purchase with price 0, unlike the bid request, which
                // uses state 1 and the entered amount.
                paraHash.Add("state", 2);
                paraHash.Add("uid", UserInfo.getInstance().getUserId());
                paraHash.Add("did", m_oItemInfo.m_nDriverID);
                paraHash.Add("price", 0);
                paraHash.Add("auctionId", m_oItemInfo.m_nAcutionID);
                // With DontRequireReceiver, a listener that lacks executeAuctionDriver raises no
                // error.
                eventListener.SendMessage("executeAuctionDriver", paraHash, SendMessageOptions.DontRequireReceiver);
            }
            this.gameObject.SetActive(false);
        }

        void acutionDriver()
        {
            if (null != eventListener)
            {
                Hashtable paraHash = new Hashtable();
                paraHash.Add("state", 1);
                paraHash.Add("uid", UserInfo.getInstance().getUserId());
                paraHash.Add("did", m_oItemInfo.m_nDriverID);
                paraHash.Add("auctionId", m_oItemInfo.m_nAcutionID);

                // With a current price of 50000, an entry of 50000 fails the first check, 55000
                // fails the second, and 60000 or more is sent.
                string strMyPrice = inputMyPrice.value.verifyNum();
                long nMyPrice = ConvertUtil.ToInt64(strMyPrice);
                if (nMyPrice <= m_oItemInfo.m_nCurrPrice)
                {
                    TipsWidget.showTip("竟拍价不能小于当前价格!");
                    // Returning before the hide keeps the widget open so the player can correct
                    // the bid.
                    return;
                }
                if (nMyPrice < (m_oItemInfo.m_nCurrPrice + 10000))
                {
                    TipsWidget.showTip("竟拍的加价幅度不能小于1万金币!");
                    return;
                }
                paraHash.Add("price", nMyPrice);
                eventListener.SendMessage("executeAuctionDriver", paraHash, SendMessageOptions.DontRequireReceiver);
            }
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes the bid description from the input text. Empty input, or input that parses
        /// below zero, is shown as 0; otherwise the raw text, not the parsed number, goes to
        /// addUnit.
        /// </summary>
        void myPriceChange()
        {
            string strPrice = inputMyPrice.value;
            if (string.IsNullOrEmpty(strPrice))
            {
                strPrice = "0";
            }
            long nPrice = ConvertUtil.ToInt64(strPrice);
            if (nPrice < 0)
            {
                strPrice = "0";
            }
            if (null != labMyPriceDesc)
            {
                labMyPriceDesc.text = string.Format("你出的竟价是：{0}金币", strPrice.addUnit());
            }
        }

        void myPriceFocus()
        {

        }
    }
}
