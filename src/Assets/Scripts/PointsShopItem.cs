/*
 * ScoreItem holds one shop entry: its price, resource id and resource type. PointsShopItem shows
 * the price and icon for that entry. When its exchange button is clicked, it passes the item to a
 * listener GameObject by calling showConfirmExchangeWidget with SendMessage. setPointsInfo must
 * run before any click, because exchange and updateUI both read the stored item.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class ScoreItem
	{
		public int id;
		public long price;
		public int resId;
		public int resType;
	}
	
	public class PointsShopItem : MonoBehaviour {
		private ScoreItem m_oItemInfo;
		private GameObject eventListener;
		
		public UISprite spriteIcon;
		public GameObject driverBg;
		public UILabel labPoints;
		public UIButton btnExchange;
		
		public PointsShopItem()
		{
		}

		// Use this for initialization
		void Start () {
			// The click handler is added in Start; every click calls exchange.
			EventDelegate ed = new EventDelegate(exchange);
					
			btnExchange.onClick.Add(ed);
		}
		
		public void setPointsInfo(ScoreItem item, GameObject listener) {
			m_oItemInfo = item;
			eventListener = listener;
			
			updateUI ();
		}
		
		private void updateUI() {
			if (labPoints != null) {
				labPoints.text = string.Format ("{0}积分", m_oItemInfo.price);
			}
			
			bool bdriver = false;
			string strSpriteName = string.Format ("props{0}", m_oItemInfo.resId);
			
			// Resource type 3 uses a "driver" sprite and shows the driver background; every other
			// type uses "props". For example, resId 7 gives "driver7" or "props7".
			if (m_oItemInfo.resType == 3) {
				strSpriteName = string.Format("driver{0}", m_oItemInfo.resId);
				bdriver = true;
			}
			
			if (spriteIcon != null) {
				spriteIcon.spriteName = strSpriteName;
			}
			
			if (driverBg != null) {
				driverBg.SetActive(bdriver);
			}
		}
		
		private void exchange() {
			if (eventListener != null) {
				// DontRequireReceiver prevents an error when the listener has no matching method.
				eventListener.SendMessage("showConfirmExchangeWidget", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}

	}
}
