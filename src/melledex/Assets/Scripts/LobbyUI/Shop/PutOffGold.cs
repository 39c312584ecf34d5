/*
 * Confirmation dialog that sends message 2008 for a stored market trade id. setPutOffGoldInfo
 * records the id and a gold amount, ok sends the id as "marketid" and shows the loading widget,
 * and cancle deactivates the object. Socket connect and disconnect handlers are subscribed on
 * enable and removed on disable, which also hides the loading widget.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
	public class PutOffGold : YZSocket.AbstractNetCallback
	{
		private long m_nTradeID = 0;
		/// <summary>
		/// Static, so every instance shares the amount from the most recent setPutOffGoldInfo call,
		/// and getPutOffGold returns it from any of them.
		/// </summary>
		public static long m_nGold = 0;
		
		private bool bInitDelegate = false;
		
		public GameObject	tipsWidget = null;
		public GameObject	loadingWidget = null;
		
		public GameObject		putOffFinishWidget = null;
		
		void addDelegate()
		{
			if (bInitDelegate == false)
			{
				YZSocket.Constant.callBack_Connect	+= connectCallback;
				YZSocket.Constant.callBack_Disconnect	+= disconnectCallback;
				
				initNetWork();
				
				// Prevents duplicate subscriptions if addDelegate runs again before
				// removeDelegate.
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
		
		void OnEnable()
		{
			addDelegate();
		}
		
		void OnDisable()
		{
			removeDelegate();
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}
		
		// Use this for initialization
		void Start()
		{
		
		}

		void Awake()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}

		public void cancle()
		{
			gameObject.SetActive(false);
		}

		public void ok()
		{
			Hashtable data = new Hashtable();
			data.Add("marketid", m_nTradeID);
			sclient.send (2008, data);
			
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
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

		public void setPutOffGoldInfo(long nTradeID, long nGold)
		{
			m_nTradeID = nTradeID;
			m_nGold = nGold;
		}

		public long getPutOffGold()
		{
			return m_nGold;
		}
	}
}
