/*
 * A purchase dialog for one shop item. initPurchaseInfo sets the item id, unit price and icon, and
 * starts the count at 1. The plus, minus and typed-input handlers change the count, and each of
 * them calls updateUI to redraw. ok() sends a buy request with the item id and count, then shows
 * the loading widget. purchasePropsCallback closes the dialog on code 1 or otherwise shows a tip.
 * Socket connect and disconnect handlers are attached on enable and detached on disable.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
	public class PurchaseProps : YZSocket.AbstractNetCallback
	{
		public GameObject labelNum = null;
		public GameObject labelTitle = null;
		public GameObject btnMinus = null;
		public GameObject propsIcon = null;
		/// <summary>
		/// Resolved in Awake from the child path instead of being set in the inspector.
		/// </summary>
		private Transform btnOk = null;
		
		private long			m_nNum = 0;
		private long			m_nPrice = 0;
		private int			m_nPropsID = 0;
		private string		m_strPropsIconName = string.Empty;
		
		public GameObject	tipsWidget = null;
		public GameObject	loadingWidget = null;
		
		/// <summary>
		/// Guards the static socket events against subscribing the same handlers twice.
		/// </summary>
		private bool bInitDelegate = false;

		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}

		/// <summary>
		/// Subscribes to the shared static events and calls initNetWork once, so repeated enables
		/// do not stack handlers.
		/// </summary>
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
		
		/// <summary>
		/// Detaches from the static events, so they stop referencing this dialog while it is
		/// disabled.
		/// </summary>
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
			
			updateUI ();
		}
		
		void OnDisable()
		{
			removeDelegate();
			// Hides the loading widget, so it does not stay visible when the dialog closes during
			// a request.
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}

		/// <summary>
		/// Awake runs before OnEnable, so btnOk is already found by the first updateUI.
		/// </summary>
		void Awake()
		{
			if (btnOk == null) {
				btnOk = this.transform.FindChild ("widget_bg/btnOk");
			}
			if(loadingWidget == null || tipsWidget == null)
			{
				Debug.LogError("there are some object is not to set yet");
			}
		}
		
		private void purchasePropsCallback(Newtonsoft.Json.Linq.JObject data)
		{
			Newtonsoft.Json.Linq.JToken oValue = null;
			if(data != null && data.TryGetValue( "code" , out oValue))
			{
				// The code is parsed from its text form. With no tipsWidget to report a failure,
				// the dialog closes as if the purchase had succeeded.
				int	nCode = System.Convert.ToInt16(oValue.ToString());
				if(nCode == 1 || tipsWidget == null)
				{
					this.gameObject.SetActive(false);
				}
				else
				{
					if(nCode == -98)//黄钻不足
					{
						tipsWidget.GetComponent<TipsWidget>().noEnoughtCrystal();
					}
					else
					{
						tipsWidget.GetComponent<TipsWidget>().operaterFailed();
					}
				}
			}
		}
		
		public override void netError ()
		{
		}

		public void connectCallback(bool succees, YZSocket.Erro_Socket error, string exception) {
		}
		
		public void disconnectCallback(bool succees, YZSocket.Erro_Socket error, string exception) {
		}

		void updateUI()
		{
			if (btnMinus != null)
			{
				// Minus is enabled only while the count is above 0. For example, count 1 leaves it
				// enabled, and one minus makes the count 0 and disables it.
				btnMinus.GetComponent < UIButton > ().enabled = (m_nNum > 0);
			}

			if (labelNum != null) {
				labelNum.GetComponent<UILabel> ().text = m_nNum.ToString();
				// Keeps the parent input field showing the same count as the label.
				labelNum.transform.parent.GetComponent < UIInput > ().value = m_nNum.ToString();
			}
			
			if (labelTitle != null) {
				// The total is count times unit price, for example 3 × 50 = 150.
				labelTitle.GetComponent<UILabel> ().text = string.Format("共需耗费 {0} 黄钻",m_nNum*m_nPrice);
			}
			
			if (propsIcon != null) {
				// An empty icon name keeps whatever sprite is already shown.
				if ( m_strPropsIconName != string.Empty ) {
					propsIcon.GetComponent<UISprite> ().spriteName = m_strPropsIconName;
				}
			}
			
			if (btnOk != null) {
				btnOk.GetComponent<UIButton>().enabled = (m_nNum > 0);
			}
		}

		public void initPurchaseInfo(int nPropsID, long nPrice, string strPropsIconName)
		{
			m_nPropsID = nPropsID;
			m_nNum   = 1;
			m_nPrice = nPrice;
			m_strPropsIconName = strPropsIconName;
			
			updateUI ();
		}

		public long getPurchaseNum()
		{
			return m_nNum;
		}

		public void numberAdd()
		{
			m_nNum ++;
			updateUI ();
		}

		public void numberMinus()
		{
			m_nNum --;
			updateUI ();
		}

		/// <summary>
		/// Takes the count from the label text. Empty text leaves the count unchanged but still
		/// refreshes the UI.
		/// </summary>
		public void numberChange()
		{
			if (labelNum != null) {
				string strLabel = labelNum.GetComponent<UILabel> ().text;
				if ( strLabel != string.Empty ) {
					m_nNum = long.Parse( strLabel );
				}
				
				updateUI ();
			}
		}

		public void cancle()
		{
			gameObject.SetActive(false);
		}

		public void ok()
		{
			// The request carries marketid and count. The loading widget stays visible until the
			// dialog is disabled.
			Hashtable data = new Hashtable();
			data.Add("marketid", m_nPropsID);
			data.Add ("count", m_nNum);
			sclient.send ((int)REQ_COMMANDS.SC_BUY_PROPS, data);
			
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
	}
}
