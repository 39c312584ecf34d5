/*
 * Confirmation dialog for trading crystals for gold. A caller stores the trade id and both amounts
 * with setPurchaseGoldInfo before activating the object, because OnEnable writes them into the
 * "content" label only once per activation. Enabling also subscribes the socket connect and
 * disconnect handlers and calls initNetWork. Disabling unsubscribes them and hides the loading
 * widget. ok sends message 2007 keyed by "marketid" and shows the loading widget, while cancle
 * deactivates the dialog and so triggers that cleanup.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
	public class PurchaseGoldConfirm : YZSocket.AbstractNetCallback
	{
		private long m_nTradeID = 0;
		private long m_nCrystal = 0;
		private long m_nGold = 0;
		
		private Transform labelContent = null;
		
		/// <summary>
		/// Set by addDelegate and cleared by removeDelegate, so handlers are added at most once
		/// between disables and removed only if they were added.
		/// </summary>
		private bool bInitDelegate = false;
		
		public GameObject loadingWidget= null;
		
		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
		
		void addDelegate()
		{
			if (bInitDelegate == false)
			{
				YZSocket.Constant.callBack_Connect	+= connectCallback;
				YZSocket.Constant.callBack_Disconnect	+= disconnectCallback;
				
				initNetWork();
				
				bInitDelegate = true;
			}
		}
		
		void removeDelegate()
		{
			if (bInitDelegate)
			{
				YZSocket.Constant.callBack_Connect	-= connectCallback;
				YZSocket.Constant.callBack_Disconnect	-= disconnectCallback;
				
				bInitDelegate = false;
			}
		}

		void Awake()
		{
			if (labelContent == null)
			{
				labelContent = this.transform.FindChild("content");
			}
			
			if(loadingWidget == null)
			{
				Debug.LogError("the loadingWidget or tipsWidget is not set");
			}
		}
		
		void OnEnable()
		{
			addDelegate();

			// With no prior setPurchaseGoldInfo call, both placeholders come from
			// Extends.addUnit(0), since the fields default to zero.
			string	strContent = string.Format("请确认此购买信息\r\n[fff100][黄钻-{0}][-] 换取 [fff100][金币+{1}][-]"
		                                           		,Extends.addUnit( m_nCrystal )
		                                           		,Extends.addUnit( m_nGold ));
			// A missing "content" child leaves the text unset without an error.
			if (labelContent != null) {
				labelContent.GetComponent<UILabel> ().text = strContent;
			}
		}
		
		void OnDisable()
		{
			removeDelegate();
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}

		public void setPurchaseGoldInfo(long nTradeId, long nCrystal, long nGold)
		{
			m_nTradeID = nTradeId;
			m_nCrystal = nCrystal;
			m_nGold = nGold;
		}

		public void ok()
		{
			Hashtable data = new Hashtable();
			data.Add("marketid", m_nTradeID);
			// The loading widget is shown right after sending; nothing in this class hides it
			// except OnDisable.
			sclient.send (2007, data);
			
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}

     	public void cancle()
     	{
    		gameObject.SetActive(false);
    	}
		
		public override void netError()
		{
		}
		public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
		{
			
		}
		public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
		{
			
		}
	}
}
