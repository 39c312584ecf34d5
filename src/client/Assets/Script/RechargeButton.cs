/*
 * Sends a recharge request of a set type and amount when clicked, and shows an optional bonus tip.
 * Both btnRecharge and a UIButton on this object, when present, call rechargeClicked, which passes
 * a RechargeInfo to listener as an executeRecharge message.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class RechargeButton : MonoBehaviour
    {
        public int m_nType = 0;
        public int m_nAmount = 0;
        public UILabel labCrystal;
        public UILabel labMoney;
        public UILabel labGive;
        public UIButton btnRecharge;
        public GameObject listener;
        UILabel labGiveTips;
        bool m_bInitControl = false;
        

        void Start()
        {
            EventDelegate evt = new EventDelegate(this, "rechargeClicked");
            if(btnRecharge != null)
            {
                btnRecharge.onClick.Add(evt);
            }

            UIButton btn = GetComponent<UIButton>();
            if (btn != null)
            {
                btn.onClick.Add(evt);
            }
            // Unity runs OnEnable before Start, so initControl has already looked up labGiveTips
            // here; the tip starts hidden.
            labGiveTips.parent.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            initControl();
        }

        void initControl()
        {
            // OnEnable runs on every activation, and this flag limits the child lookup to the
            // first one.
            if (m_bInitControl)
            {
                return;
            }
            m_bInitControl = true;
            labGiveTips  = Extends.findComponent<UILabel>(transform, "imgGiveTips/labGiveTips");
        }

        public void rechargeClicked()
        {

            RechargeInfo info = new RechargeInfo();
            info.m_nType = m_nType;
            info.m_nAmount = m_nAmount;

            if (listener != null)
            {
                listener.SendMessage("executeRecharge", info, SendMessageOptions.DontRequireReceiver);
            }
        }

        public 	void setGiveTipsContent( string strContent )
        {
            if (labGiveTips == null)
            {
                return;
            }

            // A null or empty text hides the tip's parent object; any other text shows it.
            labGiveTips.parent.gameObject.SetActive(!string.IsNullOrEmpty(strContent));
            labGiveTips.text = strContent;
        }

    }
}
