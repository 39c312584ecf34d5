/*
 * A family honour-point donation dialog, reached through static methods on the most recently
 * enabled instance. showWidget opens the panel for a family level with a callback that receives
 * the chosen count when OK is pressed. setErrorTips shows a failure and re-enables OK, and
 * hideWidget closes the panel. The count steps up and down within today's remaining allowance, and
 * the gold cost grows with each point already donated.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyDonateWidget : MonoBehaviour
    {
        private GameObject btnMinus;
        private GameObject btnAdd;
        private GameObject btnOK;
        private GameObject btnClose;

        private UIInput inputNum;
        private UILabel labMoney;
        private UILabel labTips;
        private GameObject panel;
        private bool bInitControl = false;
        private int m_nNum = 0;
        private int m_nLevel = 0;

        /// <summary>
        /// Set in OnEnable; the static methods do nothing until an instance has been enabled.
        /// </summary>
        private static FamilyDonateWidget _instance = null;

        private void OnEnable()
        {
            _instance = transform.GetComponent<FamilyDonateWidget>();
        }

        public static void showWidget(int nLevel, DonateDelegate callback)
        {
            if (_instance != null)
            {
                _instance.showPanel(nLevel, callback);
            }
        }

        private void showPanel(int nLevel, DonateDelegate callback)
        {
            m_nLevel = nLevel;
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Handlers are bound again on each call, so OK always uses the callback from the
            // latest showWidget.
            if (btnAdd != null)
            {
                UIEventListener.Get(btnAdd).onClick = numAdd;
            }
            if (btnMinus != null)
            {
                UIEventListener.Get(btnMinus).onClick = numMinus;
            }
            if (btnClose != null)
            {
                UIEventListener.Get(btnClose).onClick = delegate (GameObject go)
                {
                    if (panel != null)
                    {
                        panel.SetActive(false);
                    }
                };
            }
            if (btnOK != null)
            {
                Extends.enableButton(btnOK, true);
                UIEventListener.Get(btnOK).onClick = delegate (GameObject go)
                {
                    // OK disables itself after a click to block repeat donations, until
                    // setErrorTips or the next showPanel enables it again.
                    Extends.enableButton(btnOK, false);
                    if (callback != null)
                    {
                        callback(m_nNum);
                    }
                };
            }
            // Each opening starts from a count of zero with the default tips.
            m_nNum = 0;
            setTips();
            if (panel != null)
            {
                panel.SetActive(true);
            }
            updateUI();
        }

        public static void setErrorTips(string strTips)
        {
            if (_instance != null)
            {
                _instance.setPanelTips(strTips);
            }
        }

        private void setPanelTips(string strTips)
        {
            if (labTips != null)
            {
                labTips.text = strTips;
            }
            Extends.enableButton(btnOK, true);
            // After 5 seconds the error text is replaced by the default tips.
            Invoke("setTips", 5.0f);
        }

        private void setTips()
        {
            int nLimit = FamilyWidget.getDonateLimit(m_nLevel);
            string strTips = string.Format("提示:每日最多可捐献[ffff00]{0}[-]个荣誉点\r\n", nLimit);
            // Levels up to 8 get an extra line naming the next level that raises the daily limit.
            if (m_nLevel <= 8)
            {
                int nNextLevel = FamilyWidget.getNextDonateLimitLevel(m_nLevel);
                strTips += string.Format("家族升级至[ffff00]L{0}[-],每日可捐献的荣誉点+1\r\n", nNextLevel);
            }
            strTips += string.Format("每日赢牌10盘可获得1个荣誉点,限1次/日");
            if (labTips != null)
            {
                labTips.text = strTips;
            }
        }

        public static void hideWidget()
        {
            if (_instance != null)
            {
                _instance.hidePanel();
            }
        }

        private void hidePanel()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void initControl()
        {
            btnMinus = Extends.findGameObject(transform, "panel/btnMinus");
            btnAdd = Extends.findGameObject(transform, "panel/btnAdd");
            btnOK = Extends.findGameObject(transform, "panel/ok");
            btnClose = Extends.findGameObject(transform, "panel/widget/close");
            inputNum = Extends.findComponent<UIInput>(transform, "panel/num");
            labMoney = Extends.findComponent<UILabel>(transform, "panel/money/Label");
            labTips = Extends.findComponent<UILabel>(transform, "panel/labTips");
            panel = Extends.findGameObject(transform, "panel");
        }

		private void numberChange()
		{
		}

        private void numAdd(GameObject go)
        {
            m_nNum++;
            updateUI();
        }

        private void numMinus(GameObject go)
        {
            m_nNum--;
            updateUI();
        }

        private void updateUI()
        {
            UserInfo userInfo = UserInfo.getInstance();
            int nDonateHonour = userInfo.getDonateHonour();
            int nDonateLimit = FamilyWidget.getDonateLimit(m_nLevel);
            // Points the user can still donate today: the level's daily limit minus what has been
            // donated already.
            int nRestHonour = nDonateLimit - nDonateHonour;
            if (btnMinus != null)
            {
                UIButton button = btnMinus.GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = m_nNum > 0 && nRestHonour > 0;
                }
            }
            if (btnAdd != null)
            {
                UIButton button = btnAdd.GetComponent<UIButton>();
                if (button != null)
                {
                    // Example: with a limit of 5 and 2 already donated, the rest is 3, so add
                    // stays enabled for counts 0 to 2.
                    button.isEnabled = nRestHonour > 0 && m_nNum < nRestHonour;
                }
            }
            if (inputNum != null)
            {
                inputNum.value = m_nNum.ToString();
            }
            if (labMoney != null)
            {
                long nGold = 0;
                // Each extra point costs 100000 times its place in today's donations. With 2
                // donated and a count of 3, the cost is (3+4+5)*100000 = 1200000.
                for (int i = 1; i <= m_nNum; ++i)
                {
                    nGold += (nDonateHonour + i) * 100000;
                }
                labMoney.text = string.Format("[ffffff][ffff00]{0}[-]金币[-]", Extends.addUnit(nGold));
            }
            if (btnOK != null)
            {
                UIButton button= btnOK.GetComponent<UIButton>();
                if (button != null)
                {
                    // OK is enabled only for a positive count.
                    button.isEnabled = m_nNum > 0;
                }
            }
        }
    }
};
