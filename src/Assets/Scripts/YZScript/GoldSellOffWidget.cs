/*
 * Lets the player pick one of eight fixed gold amounts to sell for crystals, edit the crystal
 * count within that amount's limit, and send the sale. The chosen tier is nCurrIndex. Each tier
 * change sets the crystal limit to gold divided by 10000 and the crystal count to that limit, then
 * updateUI redraws the input, labels, stepper buttons and fee text. OnEnable resets to the first
 * tier, and ok checks the carried gold against the amount plus the fee before sending the request
 * and showing the loading widget.
 */
using System.Collections;
using UnityEngine;
using System;
using YZSocket;

namespace SYNEVAN
{
    /*
     * 出售金币
     */ 
    public class GoldSellOffWidget : AbstractNetCallback
    {
        /// <summary>
        /// Fee as a whole percent of the gold sold; ok computes it with integer division and
        /// updateUI shows it.
        /// </summary>
        public static int nTax = 5;

        public GameObject tipsWidget;
        public GameObject loadingWidget;

        private Transform labelGoldCoins;
        private Transform labelCrystals;
        private Transform btnAdd;
        private Transform btnMinus;
        private Transform inputCrystals;
        private Transform labTax;

        /// <summary>
        /// Selectable gold amounts in ascending order; the stepper buttons move nCurrIndex through
        /// them.
        /// </summary>
        private long[] nGoldCoins = new long[8] { 100000L, 500000L, 1000000L, 3000000L, 5000000L, 10000000L, 50000000L, 100000000L };

        /// <summary>
        /// Highest crystal count allowed for the current tier, equal to gold / 10000, so the 500000
        /// tier allows 50.
        /// </summary>
        private long nMaxCrystal = 0;

        /// <summary>
        /// Crystal count sent with the sale; it is reset to nMaxCrystal on each tier change and
        /// clamped by crystalChange.
        /// </summary>
        private long nCrystal = 0;

        private int nCurrIndex = 0;

        private bool bInitDelegate = false;

        public long getGoldCoins()
        {
            return nGoldCoins[nCurrIndex];
        }

        public string getGoldCoinsString()
        {
            // Shows the amount in units of 10000 with the suffix from the format string, so
            // 3000000 becomes 300 followed by that suffix.
            return string.Format("{0}万金币", nGoldCoins[nCurrIndex] / 10000L);
        }

        /// <summary>
        /// Moves up one tier unless already at the last and resets the crystal count to the new
        /// tier's limit. At the top nothing changes and no redraw happens.
        /// </summary>
        public void addIndex()
        {
            if (nCurrIndex < nGoldCoins.Length - 1)
            {
                nCurrIndex++;

                nMaxCrystal = getGoldCoins() / (10000L);
                nCrystal = nMaxCrystal;

                updateUI();
            }
        }

        public void minusIndex()
        {
            if (nCurrIndex > 0)
            {
                nCurrIndex--;

                nMaxCrystal = getGoldCoins() / 10000L;
                nCrystal = nMaxCrystal;

                updateUI();
            }
        }

        /// <summary>
        /// Each part is skipped when its child was not found in Awake. The add button turns off on
        /// the last tier and minus on the first, matching the limits in addIndex and minusIndex.
        /// </summary>
        private void updateUI()
        {
            if (inputCrystals != null)
            {
                inputCrystals.GetComponent<UIInput>().value = nCrystal.ToString();
            }

            if (labelCrystals != null)
            {
                labelCrystals.GetComponent<UILabel>().text = nCrystal.ToString();
            }

            if (labelGoldCoins != null)
            {
                //获取对应的金币数量
                labelGoldCoins.GetComponent<UILabel>().text = getGoldCoinsString();
            }

            if (btnAdd != null)
            {
                btnAdd.GetComponent<UIButton>().isEnabled = nCurrIndex < nGoldCoins.Length - 1;
            }

            if (btnMinus != null)
            {
                btnMinus.GetComponent<UIButton>().isEnabled = nCurrIndex > 0;
            }

            if (labTax != null)
            {
                labTax.GetComponent<UILabel>().text = string.Format("提示：出售金币需要支付{0}%的手续费", nTax);
            }
        }
        
        /// <summary>
        /// Looks up child transforms by path under this object: the crystal input, its label, the
        /// gold label, both stepper buttons and the fee text.
        /// </summary>
        void Awake()
        {
            if (this.inputCrystals == null)
            {
                inputCrystals = transform.FindChild("crystalV");
            }

            if (labelGoldCoins == null)
            {
                labelGoldCoins = transform.FindChild("goldV");
            }

            if (labelCrystals == null)
            {
                labelCrystals = transform.FindChild("crystalV/Label");
            }

            if (btnAdd == null)
            {
                btnAdd = transform.FindChild("btnAdd");
            }

            if (btnMinus == null)
            {
                btnMinus = transform.FindChild("btnMinus");
            }

            if (labTax == null)
            {
                labTax = transform.FindChild("desc");
            }

            if (loadingWidget == null || tipsWidget == null)
            {
                UnityEngine.Debug.LogError("there ars some object not set yet");
            }
        }


        /// <summary>
        /// Registers connect and disconnect handlers and runs initNetWork once per enable;
        /// bInitDelegate prevents duplicate registration.
        /// </summary>
        void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                initNetWork();
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// Each enable starts from the first tier, so the panel opens at 100000 gold with a limit
        /// and count of 10 crystals.
        /// </summary>
        void OnEnable()
        {
            addDelegate();

            nCurrIndex = 0;
            nMaxCrystal = getGoldCoins() / 10000L;
            nCrystal = nMaxCrystal;

            updateUI();
        }

        void OnDisable()
        {
            // The loading widget shown by ok is hidden here when the panel closes.
            removeDelegate();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }


        public void cancle()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Two checks run before sending, each with its own tip: the carried gold must cover the
        /// amount, and then the amount plus the fee. For the 100000 tier the fee is 100000 * 5 /
        /// 100 = 5000, so carrying 103000 passes the first check and fails the second, while 105000
        /// passes both.
        /// </summary>
        public void ok()
        {
            UserInfo userInfo_ = UserInfo.getInstance();

            long nGoldCoinsCarry = userInfo_.getGoldCoinsCarry();
            long nGoldCoinsAmount = getGoldCoins();
            long tax = nGoldCoinsAmount * nTax / 100;

            if (nGoldCoinsCarry < nGoldCoinsAmount)
            { 
                // 金币不足，不能出售
                if (tipsWidget != null)
                {
                    tipsWidget.GetComponent<TipsWidget>().noEnoughtGold();
                }
                return ;
            }
            else if (nGoldCoinsCarry < nGoldCoinsAmount + tax)
            { 
                if (tipsWidget != null)
                {
                    tipsWidget.GetComponent<TipsWidget>().noEnoughtTax();
                }
                return ;
            }

            // The request carries the tier's gold and the current crystal count under command id
            // 2006.
            Hashtable msgReq = new Hashtable();
            msgReq.Add("gold", getGoldCoins());
            msgReq.Add("crystal", nCrystal);
            sclient.send(2006, msgReq);

            //打开loading界面
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Validates the typed crystal count. Empty input falls back to the current count with a
        /// tip, a value above the limit drops to the limit with a tip, and 0 becomes 1 with a tip.
        /// Text that is not a number makes Convert.ToInt64 throw. The result is written back as
        /// both the value and the default text.
        /// </summary>
        public void crystalChange()
        {
            TipsWidget tipsWidget_ = tipsWidget.GetComponent<TipsWidget>();

            if (this.inputCrystals != null)
            {
                string textCrystals = this.inputCrystals.GetComponent<UIInput>().value;
                if (string.IsNullOrEmpty(textCrystals))
                {
                    textCrystals = nCrystal.ToString();
                    tipsWidget_.dataMustGaterThanOne();
                }

                nCrystal = Convert.ToInt64(textCrystals);
                if (nCrystal > nMaxCrystal)
                {
                    tipsWidget_.priceIsTooHeight(nMaxCrystal);
                    nCrystal = nMaxCrystal;
                    textCrystals = nCrystal.ToString();
                }
                else if (nCrystal == 0)
                {
                    nCrystal = 1;
                    textCrystals = nCrystal.ToString();
                    tipsWidget_.dataMustGaterThanOne();
                }

                inputCrystals.GetComponent<UIInput>().value = textCrystals;
                inputCrystals.GetComponent<UIInput>().defaultText = textCrystals;
            }
        }

        /**************************** net callback ***********************/
        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, String exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, String exception)
        {
        }
    }
}
