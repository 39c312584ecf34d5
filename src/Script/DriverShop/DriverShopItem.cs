/*
 * Displays one vehicle entry in the shop and forwards its clicks. The shop list calls setItemInfo
 * with the entry and a listener object, then activates the item. OnEnable then finds child
 * controls once, wires the click handlers and draws the entry, so setItemInfo must run first. Buy
 * and introduction clicks go to the listener by SendMessage, and give clicks go straight to
 * giveWidgetScript. finishedBuy arrives through the listener's BroadcastMessage after a purchase
 * and updates the remaining count in place.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
	public class DriverShopItem : MonoBehaviour
	{
		private DriverShopInfo m_oItemInfo;
		private UILabel labName;
		private UILabel labPrice;
		private UILabel labDesc;
		private UIButton btnBuy;
		private UIButton btnGiveDriver;
		private UIButton btnItem;
		private UISprite spriteDriveBg;
		private UISprite spriteDrive;
		private GameObject eventListener;
		
		public GiveWidgetScript giveWidgetScript;
		
		
		/// <summary>
		/// Child paths are relative to this item; a missing child leaves its field null, and every
		/// later use of these fields is null-checked.
		/// </summary>
		void initControl()
		{
			labName = transform.findComponent<UILabel>("name");
			labPrice = transform.findComponent<UILabel>("price");
			labDesc = transform.findComponent<UILabel>("remain/num");
			btnBuy = transform.findComponent<UIButton>("buy");
			btnGiveDriver = transform.findComponent<UIButton>("give");
			btnItem = transform.GetComponent<UIButton>();
			spriteDriveBg = transform.findComponent<UISprite>("driver_bg");
			spriteDrive = transform.findComponent<UISprite>("driver_bg/driver");
		}
		
		void Start()
		{
		}
		
		public void setItemInfo(DriverShopInfo info, GameObject listener)
		{
			m_oItemInfo = info;
			
			eventListener = listener;
			
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Set on the first enable, so lookups happen once while handlers and display are redone on
		/// each enable.
		/// </summary>
		bool bInitControl = false;
		void OnEnable()
		{
			if (!bInitControl)
			{
				initControl();
				bInitControl = true;
			}
			
			if (btnBuy != null)
			{
				// Handlers are assigned with =, not +=, so enabling again replaces them instead of
				// stacking them.
				UIEventListener.Get(btnBuy.gameObject).onClick = buyDriver;
			}
			
			if (btnGiveDriver != null)
			{
				UIEventListener.Get(btnGiveDriver.gameObject).onClick = giveDriver;
			}
			
			if (btnItem != null)
			{
				UIEventListener.Get(btnItem.gameObject).onClick = viewDriverIntroduction;
			}
			
			updateItem();
		}
		
		/// <summary>
		/// A positive m_nLimit takes precedence and leaves the buttons' enabled state untouched.
		/// Otherwise zero remaining disables buy and give. Any other count enables both and labels
		/// it per day, per week (cycle 1) or per month (cycle 2); e.g. limit 0, remain 3, cycle 2
		/// gives the monthly text with 3.
		/// </summary>
		void updateItem()
		{
			DriverInfo di = DriverInfo.getInstance();
			
			if (labName != null)
			{
				labName.text = di.getDriverNameWithColor(m_oItemInfo.m_nDriverSotrID);
			}
			
			if (labPrice != null)
			{
				labPrice.text = string.Format(
					"[512605]售价: [ffff00]{0}[-] 黄钻[-]", m_oItemInfo.m_nPrice);
			}
			
			string strRemain = string.Empty;
			
			if (m_oItemInfo.m_nLimit > 0)
			{
				strRemain = string.Format("限时{0}天", m_oItemInfo.m_nLimit);
			}
			else if (m_oItemInfo.m_nRemainNum == 0)
			{
				strRemain = string.Format("己售完");
				
				if (btnBuy != null)
				{
					btnBuy.isEnabled = false;
				}
				
				if (btnGiveDriver != null)
				{
					btnGiveDriver.isEnabled = false;
				}
			}
			else
			{
				strRemain = string.Format("今日剩余：{0}辆", m_oItemInfo.m_nRemainNum);
				if (m_oItemInfo.m_nCycle == 1)
				{
					strRemain = string.Format("本周剩余：{0}辆", m_oItemInfo.m_nRemainNum);
				}
				else if (m_oItemInfo.m_nCycle == 2)
				{
					strRemain = string.Format("本月剩余：{0}辆", m_oItemInfo.m_nRemainNum);
				}

				if (btnBuy != null)
				{
					btnBuy.isEnabled = true;
				}
				
				if (btnGiveDriver != null)
				{
					btnGiveDriver.isEnabled = true;
				}
			}
			
			if (labDesc != null)
			{
				labDesc.text = strRemain;
			}
			
			if (spriteDriveBg != null)
			{
				int nDriverLevel = di.GetDriverLevel(m_oItemInfo.m_nDriverSotrID);
				
				spriteDriveBg.spriteName = string.Format("driver_bg{0}", nDriverLevel);
			}
			
			if (spriteDrive != null)
			{
				spriteDrive.spriteName = string.Format("driver{0}", m_oItemInfo.m_nDriverSotrID);
			}
		}
		
		void buyDriver(GameObject go)
		{
			if (eventListener != null)
			{
				// With DontRequireReceiver, a listener lacking this method ignores the click.
				eventListener.SendMessage("confirmBuyDriver", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		void viewDriverIntroduction(GameObject go)
		{
			if (eventListener != null)
			{
				eventListener.SendMessage("showDriverIntroduction", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		void giveDriver(GameObject go)
		{
			giveWidgetScript.giveDriver(m_oItemInfo);
		}
		
		/// <summary>
		/// Every item receives the broadcast, and only the non-limited one with the matching sort
		/// ID updates. Remain 0 shows the sold-out text and disables only buy; a nonzero count
		/// changes the text but enables nothing.
		/// </summary>
		void finishedBuy(System.Collections.Hashtable data)
		{
			int nSortID = System.Convert.ToInt32(data["sortID"]);
			int nRemainNum = System.Convert.ToInt32(data["remainNum"]);
			
			if (m_oItemInfo.m_nDriverSotrID != nSortID || m_oItemInfo.m_nLimit > 0)
			{
				return;
			}
			
			m_oItemInfo.m_nRemainNum = nRemainNum;
			
			string strRemain = string.Format("今日剩余：{0}辆", nRemainNum);
			
			if (m_oItemInfo.m_nRemainNum == 0)
			{
				strRemain = string.Format("己售完");
				
				if (btnBuy != null)
				{
					btnBuy.isEnabled = false;
				}
			}
			else if (m_oItemInfo.m_nCycle == 1)
			{
				strRemain = string.Format("本周剩余：{0}辆", nRemainNum);
			}
			else if (m_oItemInfo.m_nCycle == 2)
			{
				strRemain = string.Format("本月剩余：{0}辆", nRemainNum);
			}
			
			if (labDesc != null)
			{
				labDesc.text = strRemain;
			}
		}
	}
}
