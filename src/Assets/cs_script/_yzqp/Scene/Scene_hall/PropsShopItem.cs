/*
 * Shows one prop for sale and passes its purchase on. setPropsInfo stores the prop, price and
 * resource IDs, fills any assigned widgets from AssetsInfo and keeps a listener. Start hooks the
 * buy button to purchaseProps, which hands this item to that listener, so clicks do nothing until
 * setPropsInfo has run.
 */
using UnityEngine;
using Extensions;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    public class PropsShopItem : MonoBehaviour
    {
        public int m_nPropsID;
        public long m_nPrice;
        public int m_nResID;
        public UILabel labName;
        public UILabel labDesc;
        public UISprite spriteIcon;
        public UILabel labPrice;
        public UIButton btnBuy;
        private GameObject eventListener = null;

        // Use this for initialization
        void Start()
        {
            // The method is found by its name string, so renaming purchaseProps silently unhooks
            // the button.
            EventDelegate enevnt = new EventDelegate(this, "purchaseProps");
            btnBuy.onClick.Add(enevnt);
        }

        /// <summary>
        /// 设值显示
        /// </summary>
        /// <param name="nPropsID">公共道具ID</param>
        /// <param name="nPrice">道具价格</param>
        /// <param name="nResID">数据库ID</param>
        /// <param name="listener">监听对像</param>
        public void setPropsInfo(int nPropsID, long nPrice, int nResID, GameObject listener)
        {
            m_nPropsID = nPropsID;
            m_nPrice = nPrice;
            m_nResID = nResID;

            eventListener = listener;

            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            if (labName != null) { labName.text = assetsInfo.getPropName(nPropsID); }
            if (labDesc != null) { labDesc.text = assetsInfo.getPropDesc(nPropsID); }
            // An icon ID of 3 gives the sprite name "props3".
            if (spriteIcon != null) { spriteIcon.spriteName = string.Format("props{0}", assetsInfo.getPropIconID(nPropsID)); }
            if (labPrice != null) { labPrice.text = this.m_nPrice.ToString() + "个"; }
        }

        private void purchaseProps()
        {
            if (eventListener != null)
            {
                // The listener gets this whole component and can read the prop and price from it;
                // if it has no matching method, nothing happens.
                eventListener.SendMessage("confirmPurchaseProps", this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
