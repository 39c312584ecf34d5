/*
 * A Unity component for one gold-for-crystal trade entry: Awake caches child transforms by name,
 * setTradeInfo stores a TradeItem, fills the labels and shows either the buy or the take-down
 * button, and the getters read fields of that stored item back. purchase and putOff send the item
 * up the hierarchy to components with handlers named purchaseUserGold or putoffUserGold.
 * setTradeInfo must run before any getter or button call, since they all read m_oItemInfo.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class GoldTradeInfoMgr : MonoBehaviour
    {
        private TradeItem m_oItemInfo;

        private Transform labelCrystal;
        private Transform labelGold;
        private Transform labelSeller;
        private Transform labelDesc;
        private Transform btnPurchase;
        private Transform btnPutOff;
        
        void Awake()
        {

            // Existing references are kept; a child that is not found leaves its field null, and
            // setTradeInfo then skips that widget.
            if (labelCrystal == null)
            {
                labelCrystal = transform.FindChild("crystal_value");
            }

            if (labelGold == null)
            {
                labelGold = transform.FindChild("gold_coins_value");
            }

            if (labelSeller == null)
            {
                labelSeller = transform.FindChild("seller");
            }

            if (labelDesc == null)
            {
                labelDesc = transform.FindChild("desc");
            }

            if (btnPurchase == null)
            {
                btnPurchase = transform.FindChild("buy_in");
            }

            if (btnPutOff == null)
            {
                btnPutOff = transform.FindChild("put_off");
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


        public void setTradeInfo(TradeItem item)
        {
            m_oItemInfo = item;

            if (labelCrystal != null)
            {
                labelCrystal.GetComponent<UILabel>().text = m_oItemInfo.m_nCrystal.ToString() + "个";
            }

            if (labelGold != null)
            {
                labelGold.GetComponent<UILabel>().text = Extends.addUnit(m_oItemInfo.m_nGold);
            }

            if (labelSeller != null)
            {
                labelSeller.GetComponent<UILabel>().text = string.Format("{0}", m_oItemInfo.m_strSellerName);
            }

            if (labelDesc != null)
            {
                // With m_nUnitPrice 500, the label reads "1 黄钻 = 500 金币".
                labelDesc.GetComponent<UILabel>().text = string.Format("1 黄钻 = {0} 金币", m_oItemInfo.m_nUnitPrice);
            }

            // Exactly one of the two buttons is shown: put_off when the entry is the user's own
            // sale, buy_in otherwise.
            if (btnPurchase != null)
            {
                btnPurchase.gameObject.SetActive(!m_oItemInfo.m_bUserSellOff);
            }

            if (btnPutOff != null)
            {
                btnPutOff.gameObject.SetActive(m_oItemInfo.m_bUserSellOff);
            }

            UISprite sptrite = gameObject.GetComponent<UISprite>();
            // Looks three parent levels up for an item_bg child to size this row's sprite against.
            Transform trans = gameObject.transform.parent.parent.parent;
            if (trans != null)
            {
                Transform temp = trans.FindChild("item_bg");
                if (temp != null)
                {
                    // SetAnchor ties every side of the sprite to item_bg. Clearing the top and
                    // bottom targets leaves only left and right anchored, so the width follows
                    // item_bg while the height stays the sprite's own.
                    sptrite.SetAnchor(temp);

                    sptrite.bottomAnchor.target = null;
                    sptrite.topAnchor.target = null;
                }
            }
        }

        public long getTradeID()
        {
            return m_oItemInfo.m_nTradeID;
        }

        public long getSellerID()
        {
            return m_oItemInfo.m_nSellerID;
        }

        public string getSellerName()
        {
            return m_oItemInfo.m_strSellerName;
        }

        public long getCrystal()
        {
            return m_oItemInfo.m_nCrystal;
        }

        public long getGold()
        {
            return m_oItemInfo.m_nGold;
        }

        public bool isUserSellOff()
        {
            return m_oItemInfo.m_bUserSellOff;
        }

        public void purchase()
        {
            // SendMessageUpwards calls the named method on this object and on each ancestor's
            // components, passing the stored TradeItem.
            this.transform.SendMessageUpwards("purchaseUserGold", m_oItemInfo);
        }

        public void putOff()
        {
            this.transform.SendMessageUpwards("putoffUserGold", m_oItemInfo);
        }

    }
}
