/*
 * Fills one gold shop entry's labels from the given amounts and, when its buy button is clicked,
 * passes the gold amount to the listener object given to setGoldInfo.
 */
using UnityEngine;
using SYNEVAN;

namespace SYNEVAN
{
    public class GoldShopItem : MonoBehaviour {

        private long m_nGold;
        public UILabel labGold;
        public UILabel labCrystal;
        public UILabel labHandsel;
        public UIButton buttonBuy;

        GameObject eventListener;

        public void setGoldInfo(long nCrystal, long nGold, long nPreGold, GameObject listener){
            m_nGold = nGold;
            eventListener = listener;
            if (labGold != null)
            {
                labGold.text = Extends.addUnit(nGold);
            }
            if (labCrystal != null)
            {
                labCrystal.text = nCrystal.ToString() + "个";
            }
            if (labHandsel != null)
            {
                string des = string.Format("赠送 {0}金币",Extends.addUnit(nPreGold));
                labHandsel.text = des;
            }
        }

        void Start(){
            // The click is bound by method name, so renaming Purchase would quietly stop the
            // button from working.
            EventDelegate d = new EventDelegate(this, "Purchase");
            buttonBuy.onClick.Add(d);
        }
        
        void Purchase(){
            if(eventListener != null){
                // The listener gets the gold amount, not the crystal price, and
                // DontRequireReceiver means a listener without purchaseOfficalGold raises no
                // error.
                eventListener.SendMessage("purchaseOfficalGold",m_nGold,SendMessageOptions.DontRequireReceiver);
            }
        }

    }
}
