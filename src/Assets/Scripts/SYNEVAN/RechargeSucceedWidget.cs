/*
 * Recharge result popup. setRechargeInfo builds the description text and OnEnable copies it into
 * the "desc" label, so setRechargeInfo has to run before the popup is shown for the text to
 * appear.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class RechargeSucceedWidget : MonoBehaviour
    {
        private Transform labDesc;
        private string m_strDesc;

        void Awake()
        {
            if (labDesc == null)
            {
                labDesc = transform.FindChild("desc");
            }
        }

        void OnEnable()
        {
            if (labDesc != null)
            {
                labDesc.GetComponent<UILabel>().text = m_strDesc;
            }
        }
        void Start()
        {
        }

        void Update()
        {
        }

        public void setRechargeInfo(long nGold, long nCrystal, long nAmount)
        {
            // Gold wins when both amounts are non-zero. When both are zero, m_strDesc keeps
            // whatever an earlier call left in it.
            if(nGold != 0)
            {
                m_strDesc = String.Format("充值成功\r\n您获得[fff100][金币+{0}][-]",Extends.addUnit(nGold));
            }else if(nCrystal != 0)
            {
                m_strDesc = String.Format("充值成功\r\n 您获得[fff100][黄钻+{0}][-]",Extends.addUnit(nCrystal));
            }

        }

        public void ok()
        {
            this.gameObject.SetActive(false);
        }

    }
}
