/*
 * Popup for selling a preset amount of gold coins for crystals. The add and minus buttons step
 * through the ascending amounts in nGoldCoins. Each step resets the crystal price to its maximum,
 * the amount divided by 10000, and redraws. showConfirmSellOffWidget must run first: it resets the
 * index, stores the listener and computes the fee rate from the static base plus the current
 * driver's part. ok checks that the carried gold covers the amount plus the fee, reads the price
 * from the input, sends gold and crystal to the listener in a table and hides the popup.
 */
using System;
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
    public class ConfirmSelloffGoldWidget : MonoBehaviour
    {
        public UILabel labelGoldCoins;

        public UIButton btnAdd;
        public UIButton btnMinus;
        public UIButton btnOk;
        public UIButton btnCancle;

        public UIInput inputCrystals;

        /// <summary>
        /// Base fee percentage, static and so shared by every instance; showConfirmSellOffWidget
        /// adds the driver's share on top.
        /// </summary>
        public static float m_fTax = 50;
        public UILabel labTax;

        private GameObject eventListener;
        long nMaxCrystal;
        long nCrystal;
        int nCurrIndex;
        float m_fTradeTax;

        /// <summary>
        /// Sale amounts in coins, ascending; nCurrIndex selects one and the buttons keep it within
        /// 0 to Length-1.
        /// </summary>
        private long[] nGoldCoins = new long[] { 100000, 500000, 1000000 ,  3000000  , 5000000 , 10000000 , 50000000, 100000000  } ;

        /// <summary>
        /// Wires the four buttons to private methods by name through NGUI's EventDelegate, so
        /// renaming those methods silently breaks the clicks.
        /// </summary>
        void Start()
        {
            EventDelegate cancleEvent = new EventDelegate(this, "cancle");
            btnCancle.onClick.Add(cancleEvent);

            EventDelegate okEvent = new EventDelegate(this, "ok");
            btnOk.onClick.Add(okEvent);

            EventDelegate addEvent = new EventDelegate(this, "addIndex");
            btnAdd.onClick.Add(addEvent);

            EventDelegate minusEvent = new EventDelegate(this, "minusIndex");
            btnMinus.onClick.Add(minusEvent);

        }

        private long getGoldCoins()
        {
            return nGoldCoins[nCurrIndex];
        }

        private string getGoldCoinsString()
        {
            // The label shows units of ten thousand with integer division; for example, 500000
            // shows as 50.
            return string.Format("{0}万金币", nGoldCoins[nCurrIndex] / 10000);
        }

        private void addIndex()
        {
            if (nCurrIndex < nGoldCoins.Length - 1)
            {
                nCurrIndex += 1;
                // The maximum price is the amount over 10000; for example, 1000000 coins allows up
                // to 100 crystals, and the field is reset to that maximum.
                nMaxCrystal = this.getGoldCoins() / 10000;
                nCrystal = nMaxCrystal;
                this.updateUI();
            }
        }

        private void minusIndex()
        {
            if (nCurrIndex > 0)
            {
                nCurrIndex -= 1;
                nMaxCrystal = this.getGoldCoins() / 10000;
                nCrystal = nMaxCrystal;
                this.updateUI();
            }
        }

        private void updateUI()
        {
            if (inputCrystals != null)
            {
                inputCrystals.value = nCrystal.ToString();
            }

            if (labelGoldCoins != null)
            {
                labelGoldCoins.text = this.getGoldCoinsString();
            }

            if (btnAdd != null)
            {
                btnAdd.isEnabled = nCurrIndex < nGoldCoins.Length - 1;
            }

            if (btnMinus != null)
            {
                btnMinus.isEnabled = nCurrIndex > 0;
            }


            if (labTax != null)
            {
                labTax.text = string.Format("提示：出售金币需要支付{0:F1}%的手续费", m_fTradeTax);
            }

        }

        /// <summary>
        /// 出售金币界面
        /// </summary>
        /// <param name="listener"></param>
        public void showConfirmSellOffWidget( GameObject listener)
        {
            nCurrIndex = 0;
            nMaxCrystal = this.getGoldCoins() / 10000;
            nCrystal = nMaxCrystal;
            eventListener = listener;

            int driverSortID = UserInfo.getInstance().getCurrentDriverSortID();
            int nDriverTradeTax = DriverInfo.getInstance().getDriverTradeTax(driverSortID);

            // The driver value is divided by 10; for example, 25 adds 2.5, giving 52.5 with the
            // base of 50.
            m_fTradeTax = m_fTax + (nDriverTradeTax / 10f);

            this.updateUI();
            gameObject.SetActive(true);
        }

        private void cancle()
        {
            gameObject.SetActive(false);
        }

        private void ok()
        {
            UserInfo user = UserInfo.getInstance();
            //金币判断
            long nGold = user.getGoldCoinsCarry();
            long nSellGold = this.getGoldCoins();
            // The fee is that percentage of the sale amount; for example, 100000 at 52.5 gives
            // 52500 coins.
            long nFee = Convert.ToInt64(nSellGold * m_fTradeTax / 100f);

            // The first check covers the sale amount alone and the second adds the fee, so each
            // shortfall gets its own tip.
            if (nGold < nSellGold)
            {
                //金币不足
                TipsWidget.showTip("对不起，您的金币不足!");
                return;
            }
            if (nGold < nSellGold + nFee)
            {
                //金币不足
                TipsWidget.showTip("出售金币失败，您的金币不足以支付出售手续费。");
                return;
            }

            string crystalText = inputCrystals.value;
            if (string.IsNullOrEmpty(crystalText))
            {
                return;
            }

            int nCrystal = Convert.ToInt32(crystalText);
            // A zero or negative price returns without sending and leaves the popup open.
            if (nCrystal <= 0)
            {
                return;
            }

            Hashtable table = new Hashtable();
            table.Add("gold", this.getGoldCoins());
            table.Add("crystal", nCrystal);

            if (eventListener != null)
            {
                eventListener.SendMessage("executeSelloffGold", table, SendMessageOptions.DontRequireReceiver);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Normalizes the price field while it is edited. Empty becomes 1 and zero or negative
        /// becomes 0; a value above nMaxCrystal is clamped with a tip. Only the input text changes,
        /// and ok reads that text directly.
        /// </summary>
        private void crystalChange()
        {
            if (inputCrystals != null)
            {
                string strCrystal = inputCrystals.value;
                if (string.IsNullOrEmpty(strCrystal))
                {
                    inputCrystals.value = "1";
                    return;
                }

                long nCrystal = ConvertUtil.ToInt64(strCrystal);
                if (nCrystal <= 0)
                {
                    inputCrystals.value = "0";
                    return;
                }
                if( nCrystal > nMaxCrystal )
                {
                    inputCrystals.value = nMaxCrystal.ToString() ;
                    string strTips = string.Format("您设置的出售的价格己超出最高售价{0}", nMaxCrystal );
                    TipsWidget.showTip( strTips );
                }
            }
        }
    }
}
