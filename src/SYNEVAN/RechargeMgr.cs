/*
 * Drives the recharge panel. On enable it finds the six amount buttons once, subscribes to socket,
 * connection and VIP-level events, shows the VIP progress and asks the server for bonus text per
 * amount. NetworkMgr routes the 5204 reply to getRechargeGiveInfoCallback, which hands each
 * amount's text to the matching button. dataCallback queues recharge-success messages with cid
 * 105, and Update takes them one per frame. OnDisable removes the subscriptions so the next enable
 * can add them again without duplicates.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using System.Collections.Generic;
using SYNEVAN;

namespace SYNEVAN
{
	public class RechargeInfo
	{
		/// <summary>
		/// Values for m_nType, passed unchanged to systemRecharge.doRecharge together with
		/// m_nAmount.
		/// </summary>
		public const int Type_Phone = 1;
		public const int Type_Other = 2;

		public int m_nType;
		public int m_nAmount;// 人民币大小
	}

	public class RechargeMgr : AbstractNetCallback
	{
		// 充值系统对象
		public systemRechargeScript systemRecharge;

		/// <summary>
		/// Guards addDelegate and removeDelegate so each handler is added at most once while the
		/// panel is enabled.
		/// </summary>
		private bool bInitDelegate = false;

		// 个人状态控件
		public UILabel labTips;
		public UISprite spriteNextVip;
		public GameObject vipTips;
		public UISprite spriteVip;
		public UILabel labPoints;
		public UISprite spriteNext;

		public SwitchWidget helpWidget;

		private RechargeButton rechargeButton1;
		private RechargeButton rechargeButton2;
		private RechargeButton rechargeButton3;
		private RechargeButton rechargeButton4;
		private RechargeButton rechargeButton5;
		private RechargeButton rechargeButton6;

		//------------------------------------------------------------------
		private bool m_bInitControl;
		
		/// <summary>
		/// Queue between dataCallback and Update.
		/// </summary>
		protected List<Message> messageList = new List<Message>();

		void Awake()
		{
			initNetWork();
		}
		
		// Update is called once per frame
		void Update () {
			
			if (messageList.Count > 0)
			{
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}

		void handleUIMessage(Message msg)
		{
			if(msg.cid == 105)
			{


			}
		}
		
		void addDelegate()
		{
			if(!bInitDelegate)
			{
				sclient.CallBack_recharge_success_Event += new Constant.CallBack_recharge_success_Delegate(dataCallback);


				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				// The 5204 reply goes straight to getRechargeGiveInfoCallback rather than through
				// messageList.
				NetworkMgr.addNetworkDelegate(5204, getRechargeGiveInfoCallback);
				bInitDelegate = true;
			}
		}

		void removeDelegate()
		{
			if(bInitDelegate)
			{
				sclient.CallBack_recharge_success_Event -= new Constant.CallBack_recharge_success_Delegate(dataCallback);

				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				NetworkMgr.removeNetworkDelegate(5204, getRechargeGiveInfoCallback);
				bInitDelegate = false;
			}
		}
		void OnEnable()
		{
			initControl();
			addDelegate();
			
			UpdateInfo();
			// UpdateInfo runs now and again whenever the VIP level changes; the listener is
			// removed in OnDisable.
			UserInfo.addEventListener(UserInfoEvent.kVipLevelChange, UpdateInfo);

			getRechargeGiveInfo(); // 请求充值赠送数据
		}

		void OnDisable()
		{
			removeDelegate();

			UserInfo.removeEventListener(UserInfoEvent.kVipLevelChange, UpdateInfo);
		}

		void initControl()
		{
			if(m_bInitControl)
				return;
			m_bInitControl = true;
			// A successful recharge reported by systemRecharge opens the shared success widget.
			systemRecharge.callback = WidgetMgr.getInstance().showRechargeSucceedWidget;

			rechargeButton1 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge10");
			rechargeButton2 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge30");
			rechargeButton3 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge50");
			rechargeButton4 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge100");
			rechargeButton5 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge500");
			rechargeButton6 = Extends.findComponent<RechargeButton>(transform, "Grid/recharge2000");
		}
		
		//initWidget
		void UpdateInfo()
		{
			UserInfo user = UserInfo.getInstance();
			int nVip = user.getVipLevel();
			long nCost = user.getVipMoney();
			int nDestVip = 2;
			if(nVip >= 10)
			{
				nDestVip = 3;
			}
			
			// Levels above 5 show the VIP panel with the current and next level sprites; levels 0
			// to 5 show only the plain tip. Level 7 shows level_vip7 and level_vip8, with the cost
			// formatted by addUnitEx. Level 3 shows the raw cost and level_vip4.
			bool bVipUser = nVip > 5;
			labTips.gameObject.SetActive(!bVipUser);
			vipTips.gameObject.SetActive(bVipUser);
			
			if(bVipUser)
			{
				if(spriteVip != null)
					spriteVip.spriteName = string.Format("level_vip{0}", nVip);
				if(spriteNext != null)
				{
					// The next-level sprite is shown for levels up to and including 18.
					spriteNext.gameObject.SetActive(nVip <= 18);
					spriteNext.spriteName = string.Format("level_vip{0}", nVip + 1);
				}
				if(labPoints != null)
				{
					// From level 18 the text drops the amount still to pay.
					if (nVip >= 18)
					{
						labPoints.text = "[512605]用户:[-]";
					}
					else
					{
						labPoints.text = string.Format("[512605]用户, 再充值[ffff00]{0}[-]元即可升级至[-]", Extends.addUnitEx(nCost));
					}
					labPoints.MakePixelPerfect();
				}
			}
			else
			{
				if(labTips != null)
				{
					labTips.text = string.Format("[512605]再充值[ffff00]{0}[-]元即可升级至[-]", nCost);
					labTips.MakePixelPerfect();
				}
				if(spriteNextVip != null)
					spriteNextVip.spriteName = string.Format("level_vip{0}", nVip + 1);
			}
		}

		void executeRecharge(RechargeInfo info)
		{
			if(systemRecharge != null)
			{
				YZDebug.Log("充值类型：" + info.m_nType + "  金额:" + info.m_nAmount);
				// Does nothing when no systemRecharge is assigned.
				systemRecharge.doRecharge(info.m_nType, info.m_nAmount);
			}
		}

		#region 逻辑相关方法
		public override void netError ()
		{
		}
		
		public void connectCallback(bool succcess, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback(bool succcess, Erro_Socket error, string exception)
		{
		}
		
		public void dataCallback(Message msg)
		{
			if (msg.cid == 105)
			{
				messageList.Add(msg);
			}
		}
		
		public void show()
		{
			gameObject.SetActive(true);
		}
		public void close()
		{
			gameObject.SetActive(false);
		}

		public void showVIPHelp()
		{
			gameObject.SetActive(false);
			// Hides this panel and switches the help widget to page index 2.
			helpWidget.showAndSwitchTo(2);
		}

		void getRechargeGiveInfo()
		{
			System.Collections.Hashtable h = new System.Collections.Hashtable();
			
			h.Add("uid", UserInfo.getInstance().getUserId());
			// The amount list matches the six buttons found in initControl, and setGiveTips
			// matches the reply back to them by amount.
			h.Add("amount", "10,30,50,100,500,2000");

			NetworkMgr.sendNetworkCmd(5204, h);

			WidgetMgr.getInstance().showLoading(true);
		}
		void getRechargeGiveInfoCallback(LitJson.JsonData data)
		{
			// The loading view is hidden here whatever code comes back, including a null reply.
			WidgetMgr.getInstance().showLoading(false);
			if(data == null || data["code"] == null)
			{
				YZDebug.Log("RechargeMgr's getRechargeGiveInfoCallback's data is null or code is null");
				return;
			}
			// Code 1 carries a results array of amount and text pairs; any other code is only
			// logged with its error text.
			int code = Extends.getData<int>(data, "code"); 
			switch(code)
			{
			case 1:
				{
					LitJson.JsonData resultsInfo = data["results"];
					if(resultsInfo == null)
					{
						YZDebug.Log("RechargeMgr's getRechargeGiveInfoCallback's results is null");
						return;
					}

					for (int i = 0; i < resultsInfo.Count; i++)
					{
						// Missing fields become 0 and an empty string; an amount of 0 matches no
						// button.
						int nAmount = Extends.getData<int>(resultsInfo[i], "amount", 0); // 充值数额
						string strContent = Extends.getData<string>(resultsInfo[i], "text", string.Empty); // 赠送描述
						setGiveTips(nAmount, strContent);
					}
				}
				break;
			default:
				YZDebug.Log(InfoMgr.getInstance().getErrorInfo(code));
				break;
			}
		}

		void setGiveTips(int nAmount, string strContent)
		{
			// Only the six known amounts reach a button: 100 goes to rechargeButton4, and an
			// amount of 20 is ignored.
			if(nAmount == 10)
			{
				rechargeButton1.setGiveTipsContent(strContent);
			}
			else if(nAmount == 30)
			{
				rechargeButton2.setGiveTipsContent(strContent);
			}
			else if(nAmount == 50)
			{
				rechargeButton3.setGiveTipsContent(strContent);
			}
			else if(nAmount == 100)
			{
				rechargeButton4.setGiveTipsContent(strContent);
			}
			else if(nAmount == 500)
			{
				rechargeButton5.setGiveTipsContent(strContent);
			}
			else if(nAmount == 2000)
			{
				rechargeButton6.setGiveTipsContent(strContent);
			}
		}
		#endregion
	}
}
