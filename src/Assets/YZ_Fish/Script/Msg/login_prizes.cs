/*
 * Drives the daily login reward panel, with a six-day normal prize strip and a VIP bonus chosen by
 * user level. On enable it subscribes to socket events, reloads LoginInfoMgr data and redraws
 * every part of the UI. The claim buttons send request 5000 (daily) or 5001 (VIP) with the user id
 * and show the loading widget. dataCallback only queues the matching replies, and Update handles
 * one per frame. The reply handlers update LoginInfoMgr and UserInfo, redraw the strip and
 * buttons, and report the result through TipsWidget.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
	public class login_prizes : YZSocket.AbstractNetCallback
	{
		/// <summary>
		/// Sizes dayItem and must match the length of normalGold and normalPoints, which
		/// initPrizeInfo indexes with the same loop counter.
		/// </summary>
		public const int MAX_DAY = 6; 
		public GameObject tipsWidget = null;
		public GameObject noticeWidget = null;
		public GameObject loadingWidget = null;
		public GameObject rechargeWidget = null;
		
		/// <summary>
		/// Filled in Awake from children named "day0" to "day5".
		/// </summary>
		Transform[] dayItem = new Transform[MAX_DAY];		//天吧按钮
		Transform labVipGold = null;
		Transform labVipPoints = null;
		Transform btnComeTomorow = null;
		Transform btnGetPrize = null;
		Transform btnGetVipPrize = null;
		Transform btnBecomeVip = null;

		protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

		/// <summary>
		/// Keeps subscriptions paired, so repeated enable or disable calls never add or remove a
		/// handler twice.
		/// </summary>
		private bool bInitDelegate = false;

		long[] normalGold = { 4000,6000,8000,10000,12000,20000};
		long[] normalPoints = {400,600,800,1000,1200,2000};
		
		/// <summary>
		/// Indexed directly by user level: 16 entries cover levels 0 to 15, and level 0 yields a
		/// zero bonus.
		/// </summary>
		long[] vipGold = { 
			0,20000,30000,50000,80000,
			100000,200000,300000,400000,500000,
			600000,750000,900000,1500000,3500000, 
			6000000
		};
		
		long[] vipPoints = {
			0,400,500,600,700,
			800,1000,1200,1500,1800,
			2000,2500,3000,4500,6000,
			10000
		};
		
		void Awake ()
		{
			for (int i = 0; i < MAX_DAY; i++) {
				dayItem[i] = transform.FindChild("day"+i);
			}
			
			if(btnComeTomorow == null)
			{
				btnComeTomorow = transform.FindChild("come_tomorrow");
			}
			
			if(btnGetPrize == null)
			{
				btnGetPrize = transform.FindChild("get_prize");
			}

			
			if(labVipGold == null)
			{
				labVipGold = transform.FindChild("vip_prize/gold_coins");
			}
			
			if(labVipPoints == null)
			{
				labVipPoints = transform.FindChild("vip_prize/points");
			}
			
			if(btnGetVipPrize == null)
			{
				btnGetVipPrize = transform.FindChild("get_vip_prize");
			}
			
			if(btnBecomeVip == null)
			{
				btnBecomeVip = transform.FindChild("become_vip");
			}
			
			
			if(btnComeTomorow == null)
			{
				btnComeTomorow = transform.FindChild("come_tomorrow");
			}
			
			if(btnGetPrize == null)
			{
				btnGetPrize = transform.FindChild("get_prize");
			}
			
			
			// Only logs the problem; later code still checks most of these widgets for null before
			// use.
			if(noticeWidget == null || loadingWidget == null || tipsWidget == null || rechargeWidget == null)
			{
				Debug.LogError("there are some object not to set");
			}
		}
		
		void addDelegate()
		{
			if(!bInitDelegate)
			{
				YZSocket.Constant.callBack_Connect += connectCallback;
				YZSocket.Constant.callBack_Disconnect += disconnectCallback;
				initNetWork();
				
				sclient.CallBack_Login_Prize_Event += dataCallback;
				
				bInitDelegate = true;
			}
			
		}
		
		void removeDelegate()
		{			
			if(bInitDelegate)
			{
				YZSocket.Constant.callBack_Connect -= connectCallback;
				YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
				initNetWork();
				
				sclient.CallBack_Login_Prize_Event -= dataCallback;
				
				bInitDelegate = false;
			}
			
		}
		
		/// <summary>
		/// Subscribes first, then refreshes login data before redrawing, so the panel shows current
		/// state each time it is shown.
		/// </summary>
		void OnEnable()
		{
			addDelegate();
			LoginInfoMgr.getInstance().initLoginData();
			initUIData();
		}
		
		void OnDisable()
		{
			// Hides the loading overlay so a request still pending when the panel closes does not
			// leave it visible.
			removeDelegate();
			if (loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
		}

		// Use this for initialization
		void Start ()
		{
			initUIData();
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Takes the oldest queued reply and handles at most one per frame.
			if(messageList.Count > 0)
			{
				YZSocket.Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}
		
		/// <summary>
		/// Both reply types hide the loading overlay that was shown when the matching request was
		/// sent.
		/// </summary>
		void handleUIMessage(YZSocket.Message msg)
		{
			switch (msg.cid) {
			case 5001:
				getVipLoginPrizeCallback(msg.getJData());
				if (loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			case 5000:
				getLoginPrizeCallback(msg.getJData());
				if (loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			default:
				break;
			}
		}
		
		/// ui相关
		void initUIData()
		{
			initSubTitle();
			initVipInfo();
			initPrizeInfo();
			initButtonState();
		}
		
		//按天数是否显示
		void initSubTitle()
		{
			LoginInfoMgr mgr = LoginInfoMgr.getInstance();
			int day = mgr.getLoginDay();
			if (day > MAX_DAY) {
				day = MAX_DAY;
			}
		}
		
		//vip信息
		void initVipInfo()
		{
			LoginInfoMgr mgr = LoginInfoMgr.getInstance();
			int level = mgr.getUserLevel();
			
			if(labVipGold != null)
			{
				labVipGold.GetComponent<UILabel>().text = string.Format("+金币{0}", vipGold[level].addUnit());
			}
			
			if(labVipPoints != null)
			{
				labVipPoints.GetComponent<UILabel>().text = string.Format("+积分{0}", vipPoints[level].addUnit());
			}
			
			
		}

		/// <summary>
		/// Fills each day item with its fixed reward and a state derived from the login day and
		/// whether today's prize has been claimed.
		/// </summary>
		void initPrizeInfo()
		{
			LoginInfoMgr mgr = LoginInfoMgr.getInstance();
			int day = mgr.getLoginDay();
			bool bGetPrize = mgr.isGetPrize();
			if (day > MAX_DAY) {
				day = MAX_DAY;
			}
			for (int i = 0; i < MAX_DAY; i++) {
				dayPrizeItem item = dayItem[i].GetComponent<dayPrizeItem>();
				item.setItemInfo(i, normalPoints[i], normalGold[i]);
				int state = dayPrizeItem.state_no_priviage;
				// For example, day 3 with today unclaimed gives items 0 and 1 used, item 2
				// claimable, and items 3 to 5 locked; day 0 leaves every item locked.
				if(i < day - 1)
				{
					state = dayPrizeItem.state_had_useed_priviage;
				}else if(i == day - 1)
				{
					//当天的奖励
					state = bGetPrize?dayPrizeItem.state_had_useed_priviage:dayPrizeItem.state_has_priviage;
				}
				item.setItemState(state);
			}
		}
		
		void initButtonState()
		{
			UserInfo info = UserInfo.getInstance();
			// Level 0 is treated as non-VIP. It shows the become-VIP button and hides the VIP
			// prize button. For VIP levels, that button stays visible but is disabled once
			// claimed.
			int level = info.getUserLevel();
			if(btnBecomeVip != null)
			{
				btnBecomeVip.gameObject.SetActive(level == 0);
			}
			
			bool bGetVipPrize = LoginInfoMgr.getInstance().isGetVipPrize();
			if(btnGetVipPrize != null)
			{
				btnGetVipPrize.gameObject.SetActive((level > 0));
				btnGetVipPrize.GetComponent<UIButton>().isEnabled = !bGetVipPrize;
			}
			
			bool bGetPrize = LoginInfoMgr.getInstance().isGetPrize();
			// The claim button and the come-tomorrow button are shown in turn, never together.
			if(btnGetPrize != null)
			{
				btnGetPrize.gameObject.SetActive(!bGetPrize);
			}
			
			if(btnComeTomorow != null)
			{
				btnComeTomorow.gameObject.SetActive(bGetPrize);
			}
		}
		
		//ui操作
		public void becomeVip()
		{
			gameObject.SetActive(false);
		}
		
		public void getVipPrize()
		{
			UserInfo info = UserInfo.getInstance();
			Hashtable dic = new Hashtable ();
			dic.Add ("uid", info.getUserId());
			// The reply comes back through dataCallback with the same cid, 5000 for this request.
			sclient.send(5001, dic);
			
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		public void takePartInActivity()
		{
			if(rechargeWidget != null)
			{
				rechargeWidget.SetActive(true);
			}
			
		}
		
		public void getTodayPrize()
		{
			UserInfo info = UserInfo.getInstance();
			Hashtable dic = new Hashtable ();
			dic.Add ("uid", info.getUserId());
			sclient.send(5000, dic);
			if(loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		public void close()
		{
			gameObject.SetActive(false);
			// The static flag lets the notice panel open only once per run, on the first close.
			if(!NoticeWidget.bHasShow && noticeWidget != null)
			{
				noticeWidget.SetActive(true);
				NoticeWidget.bHasShow = true;
			}
		}
		
		// 网路回掉
		public override void netError ()
		{
			
		}
		
		public void connectCallback(bool bSuccess, YZSocket.Erro_Socket error, string exception)
		{
			
		}
		
		public void disconnectCallback(bool bSuccess, YZSocket.Erro_Socket error, string exception)
		{
			
		}
		
		public void dataCallback(YZSocket.Message msg)
		{
			// Replies with other cids are dropped, so they never reach handleUIMessage.
			switch (msg.cid) {
			case 5000:
			case 5001:
				messageList.Add(msg);
				break;
			default:
				break;
			}
		}
		
		///逻辑处理--------start
		void getLoginPrizeCallback(JObject data)
		{
			//解析接口返回的金币，积分 和天数，更新数据
			long gold = 0;
			long score = 0;
			int days = 0;
			JToken jvalue = null;
			// A missing reply or code returns without changes; handleUIMessage still hides the
			// loading overlay afterwards.
			if(data == null || !data.TryGetValue("code", out jvalue))
			{
				return ;
			}
			
			TipsWidget tweget = tipsWidget.GetComponent<TipsWidget>();
			UserInfo info = UserInfo.getInstance();
			LoginInfoMgr mgr = LoginInfoMgr.getInstance();
			// Code 1 means success, -200 means today's prize was already taken, and any other
			// value is reported as a failure.
			int code = Convert.ToInt16(jvalue.ToString());
			if (1 == code) {
				if(data.TryGetValue("result", out jvalue))
				{
					// The result token is re-parsed into its own object. Any of gold, score or
					// days that is absent stays at zero.
					JObject result = JObject.Parse(jvalue.ToString());
					if(result.TryGetValue("gold", out jvalue))
					{
						gold =  Convert.ToInt64(jvalue.ToString());
					}
					if(result.TryGetValue("score", out jvalue))
					{
						score =  Convert.ToInt64(jvalue.ToString());
					}
					if(result.TryGetValue("days", out jvalue))
					{
						days =  Convert.ToInt16(jvalue.ToString());
					}
				}
				if(data.TryGetValue("user", out jvalue))
				{
					info.updateUserInfoByJson(jvalue);
				}
				// Records the new login day before redrawing, so initPrizeInfo and initButtonState
				// read the updated state.
				mgr.getPrizeSucceed(days);
				initPrizeInfo();
				initButtonState();

				tweget.getPrizeSuccees(gold, score);
			}else if(tipsWidget != null && code == -200)
			{
				// In the already-claimed case, days is read from the top level of the reply rather
				// than from result, and only applied if present.
				mgr.hadGetPrize();
				tweget.prizeHasGet();
				if(data.TryGetValue("days", out jvalue))
				{
					days =  Convert.ToInt16(jvalue.ToString());
					
					mgr.getPrizeSucceed(days);
				}
				initPrizeInfo();
				initButtonState();
			}else if(tipsWidget != null)
			{
				tweget.operaterFailed();
			}
		}
		

		/// <summary>
		/// Same reply handling as getLoginPrizeCallback, without a day count. Success and
		/// already-claimed both mark the VIP prize as taken.
		/// </summary>
		void getVipLoginPrizeCallback(JObject data)
		{
			//解析接口返回的金币，积分 和天数，更新数据
			long gold = 0;
			long score = 0;
			JToken jvalue = null;
			if(data == null || !data.TryGetValue("code", out jvalue))
			{
				return ;
			}
			
			UserInfo info = UserInfo.getInstance();
			LoginInfoMgr mgr = LoginInfoMgr.getInstance();
			TipsWidget tweget = tipsWidget.GetComponent<TipsWidget>();
			int code = Convert.ToInt16(jvalue.ToString());
			if (1 == code) {
				if(data.TryGetValue("result", out jvalue))
				{
					JObject result = JObject.Parse(jvalue.ToString());
					if(result.TryGetValue("gold", out jvalue))
					{
						gold =  Convert.ToInt64(jvalue.ToString());
					}
					if(result.TryGetValue("score", out jvalue))
					{
						score =  Convert.ToInt64(jvalue.ToString());
					}
				}
				if(data.TryGetValue("user", out jvalue))
				{
					info.updateUserInfoByJson(jvalue);

				}
				mgr.getVipPrizeSucceed();
				initButtonState();
				if(tipsWidget != null)
				{
					
					tweget.getPrizeSuccees(gold, score);
				}
			}else if(tipsWidget != null && code == -200)
			{
				// Marks the VIP prize as taken here as well, so the VIP button is disabled even
				// though this request granted nothing.
				mgr.getVipPrizeSucceed();
				initButtonState();
				tweget.prizeHasGet();
			}else if(tipsWidget != null)
			{
				tweget.operaterFailed();
			}
		}
		///逻辑处理--------end
	}
}
