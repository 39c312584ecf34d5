/*
 * Shows one trade listing in labeled UI fields and forwards its button clicks to a listener
 * object. Call setTradeInfo before any click or getter, since they all read the stored record and
 * listener. Clicks reach the listener through SendMessage, carrying the whole TradeItem.
 */
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
	public class TradeItem{
		public long m_nTradeID = 0;
		public long m_nSellerID = 0;
		public string m_strSellerName;
		public long m_nCrystal = 0;
		public long m_nGold = 0;
		public bool m_bUserSellOff = false;
		public long m_nUnitPrice = 0;
	}
	public class UserTradeItem : MonoBehaviour {
		
		private TradeItem m_oItemInfo;

		public UILabel labCrystal;
		public UILabel labGold;
		public UILabel labSeller;
		public UILabel labDesc;		// 描述价格

		public UIButton btnPurchase;
		public UIButton btnPutOff;

		// 事件监听器
		private GameObject eventListener;

		public bool isUserSellOff(){
			return m_oItemInfo.m_bUserSellOff;
		}

		public long getTradeID(){
			return m_oItemInfo.m_nTradeID;
		}
		// Use this for initialization
		void Start () {
			// NGUI binds these handlers by method name, so renaming purchase or putOff silently
			// unhooks the buttons.
			EventDelegate purchaseCallback = new EventDelegate(this, "purchase");
			btnPurchase.onClick.Add (purchaseCallback);

			EventDelegate putOffCallback = new EventDelegate(this, "putOff");
			btnPutOff.onClick.Add (putOffCallback);
		}

		public void setTradeInfo(TradeItem item, GameObject listener){
			m_oItemInfo = item;
			eventListener = listener;

			// Each widget is null-checked, so a prefab may leave any of them unassigned.
			if(labCrystal != null){
				labCrystal.text=m_oItemInfo.m_nCrystal + "个";
			}

			if(labGold != null){
				labGold.text = m_oItemInfo.m_nGold.addUnit();
			}

			if(labSeller != null){
				labSeller.text = string.Format("{0}", m_oItemInfo.m_strSellerName);
			}
			if(labDesc != null){
				labDesc.text = string.Format("1黄钻={0}金币", m_oItemInfo.m_nUnitPrice);
			}

			// The flag picks exactly one button: true shows only put-off, false shows only
			// purchase.
			if(btnPurchase != null){
				btnPurchase.gameObject.SetActive(!m_oItemInfo.m_bUserSellOff);
			}

			if(btnPutOff != null){
				btnPutOff.gameObject.SetActive(m_oItemInfo.m_bUserSellOff);
			}
		}

		private void purchase(){
			if(eventListener != null){
				// With DontRequireReceiver, a listener lacking this method ignores the click
				// without error.
				eventListener.SendMessage("purchaseUserGold", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void putOff(){
			if(eventListener != null){
				eventListener.SendMessage("putoffUserGold", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
