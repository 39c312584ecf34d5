/*
 * Shows a dialog for entering a starting price and a fixed price for one driver entry, then passes
 * them on to another object. showAcutionPriceSettingWidget fills in the driver's art and name,
 * stores the entry, sets the default prices and makes the dialog visible. It must run before ok,
 * because ok reads the stored entry's driver ID. The buttons are wired in Start. ok checks the two
 * prices and forwards them through SendMessage, and prevStep and close only switch which panel is
 * active.
 */
using UnityEngine;
using System.Collections;


namespace SYNEVAN
{
    public class SetAcutionPriceWidget : MonoBehaviour 
    {
        public UISprite spriteDriverBg;
        public UISprite spriteDriver;
        public UILabel labName;

        public UILabel labBasePriceDesc;
        public UILabel labFixPriceDesc;

        public UIButton btnPrevStep;
        public UIButton btnOk;
        public UIButton btnClose;

        public UIInput inputFixPrice;
        public UIInput inputBasePrice;

        public GameObject myAcutionDriverWidget;
        public GameObject eventListener;

        private MyAcutionDriverInfo m_oItemInfo;


        /// <summary>
        /// The handlers are bound by method name strings, so renaming ok, prevStep or close without
        /// changing these strings breaks the wiring without any compile error.
        /// </summary>
        void Start()
        {
            EventDelegate ed0 = new EventDelegate(this, "ok");
            btnOk.onClick.Add(ed0);

            EventDelegate ed1 = new EventDelegate(this, "prevStep");
            btnPrevStep.onClick.Add(ed1);

            EventDelegate ed2 = new EventDelegate(this, "close");
            btnClose.onClick.Add(ed2);

        }

        public void showAcutionPriceSettingWidget(MyAcutionDriverInfo info)
        {
            // Kept for ok, which reads m_nDriverID from it when the player confirms.
            m_oItemInfo = info;

            DriverInfo driverInfo = DriverInfo.getInstance();

            // show driver info
            if(spriteDriverBg != null)
            {
                // The background sprite name follows the driver's level, so level 3 gives
                // "driver_bg3". The portrait sprite name follows the sort ID instead.
                int nLevel = driverInfo.GetDriverLevel(info.m_nDriverSortID);
                spriteDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
            }


            if (spriteDriver != null)
            {
                spriteDriver.spriteName = string.Format("driver{0}", info.m_nDriverSortID);
            }

            if (labName != null)
            {
                labName.text = driverInfo.getDriverNameWithColor(info.m_nDriverSortID);
            }

            // set input price
            if(inputBasePrice != null)
            {
                // Every time the dialog opens, both inputs are reset to these defaults: 100000 for
                // the starting price and 500000 for the fixed price.
                long lBasePrice = 100000;
                inputBasePrice.value = lBasePrice.ToString();

                if (labBasePriceDesc != null)
                {
                    labBasePriceDesc.text = string.Format("起拍价{0}金币", lBasePrice.addUnit());
                }
            }

            if (inputFixPrice != null)
            {
                long lFixPrice = 500000;
                inputFixPrice.value = lFixPrice.ToString();

                if (labFixPriceDesc != null)
                {
                    labFixPriceDesc.text = string.Format("一口价{0}金币", lFixPrice.addUnit());
                }
            }

            gameObject.SetActive(true);
        }

        void ok()
        {
            Hashtable param = new Hashtable();
            param.Add("uid", UserInfo.getInstance().getUserId());
            param.Add("did", m_oItemInfo.m_nDriverID);

            string fixValue = inputFixPrice.value.verifyNum();
            long lFixValue = ConvertUtil.ToInt64(fixValue);
            string baseValue = inputBasePrice.value.verifyNum();
            long lBaseValue = ConvertUtil.ToInt64(baseValue);

            // The two prices are only compared when both are positive. A starting price of 500000
            // with a fixed price of 300000 is rejected, while a fixed price of 0 with any positive
            // starting price passes this check.
            if (lFixValue > 0L && lBaseValue > 0L && lFixValue <= lBaseValue)
            {
                TipsWidget.showTip("一口价必须大于起拍价!");
                return;
            }

            // Rejects the case where neither price is above zero, so at least one price is always
            // positive once the checks pass.
            if (lFixValue <= 0L && lBaseValue <= 0L)
            {
                TipsWidget.showTip("起拍价或一口价至少要有一个大于0!");
                return;
            }

            // The cleaned strings are sent rather than the parsed numbers, so the receiver gets
            // text.
            param.Add("fixprice", fixValue);
            param.Add("baseprice", baseValue);

            if (eventListener != null)
            {
                // DontRequireReceiver means nothing happens if the listener has no acutionMyDriver
                // method. In every case where the checks pass, the dialog still closes.
                eventListener.SendMessage("acutionMyDriver", param, SendMessageOptions.DontRequireReceiver);
            }
            gameObject.SetActive(false);
        }

        void prevStep()
        {
            // Brings back the previous panel before hiding this one, which returns the flow one
            // step.
            if (myAcutionDriverWidget != null)
            {
                myAcutionDriverWidget.SetActive(true);
            }
            gameObject.SetActive(false);
        }

        void close()
        {
            gameObject.SetActive(false);
        }


        #region 价格输入框
        void fixPriceFocus()
        {
     
        }

        void fixPriceChange()
        {
            string fixValue = inputFixPrice.value;
            // Empty input counts as "0" before parsing.
            if (string.IsNullOrEmpty(fixValue))
            {
                fixValue = "0";
            }

            long lFixValue = ConvertUtil.ToInt64(fixValue);
            if (lFixValue < 0)
            {
                fixValue = "0";
            }

            if (labFixPriceDesc != null)
            {
                // The label is built from the parsed number, so it reflects what the player typed.
                labFixPriceDesc.text = string.Format("一口价{0}金币", lFixValue.addUnit());
            }
        }


        void basePriceFocus()
        {
          
        }

        void basePriceChange()
        {
            string baseValue = inputBasePrice.value;
            if (string.IsNullOrEmpty(baseValue))
            {
                baseValue = "0";
            }

            long lBaseValue = ConvertUtil.ToInt64(baseValue);
            if (lBaseValue < 0)
            {
                baseValue = "0";
            }

            if (labBasePriceDesc != null)
            {
                // Mirrors fixPriceChange for the starting-price label.
                labBasePriceDesc.text = string.Format("起拍价{0}金币", lBaseValue.addUnit());
            }
        }

        #endregion
    }
}
