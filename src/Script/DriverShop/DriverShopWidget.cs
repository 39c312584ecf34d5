/*
 * Runs the vehicle shop list: it requests offers from the server, builds one DriverShopItem per
 * entry and handles purchases. On enable it subscribes to socket events, empties the grid and
 * schedules the list request half a second later; on disable it cancels that, unsubscribes and
 * empties the grid. Replies for command 7001 (list) and 7002 (buy) are queued by dataCallback and
 * handled one per frame in Update. Items report clicks back through SendMessage into
 * confirmBuyDriver and showDriverIntroduction, and a successful purchase is broadcast to the
 * children as finishedBuy.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
	public class DriverShopWidget : AbstractNetCallback
	{
		/// <summary>
		/// Sent to the server as state 1 when true, 0 when false.
		/// </summary>
		public bool hasLimit; 				//是否显示限时
		
		private bool bInitControl = false;
		private bool bInitDelegate = false;
		private GameObject grid;
		private GameObject itemPrefabs;
		private UIScrollBar scrollbar;
		public GameObject loadingWidget;
		public DriverIntroductionWidget driverIntroductionWidget;
		
		/// <summary>
		/// Replies wait here until Update removes and handles one per frame, so three queued
		/// replies take three frames.
		/// </summary>
		private List<Message> messageList = new List<Message>();
		
		/// <summary>
		/// bInitDelegate keeps the connect, disconnect and shop-event handlers from being added
		/// twice, and removeDelegate only removes them when they were added.
		/// </summary>
		private void addDelegate()
		{
			if (!bInitDelegate)
			{
				this.initNetWork();
				Constant.callBack_Connect += this.connectCallback;
				Constant.callBack_Disconnect += this.disconnectCallback;
				this.sclient.CallBack_Driver_Shop_Event += this.dataCallback;
				bInitDelegate = true;	
			}
		}
		
		private void removeDelegate()
		{
			if (bInitDelegate)
			{
				Constant.callBack_Connect -= this.connectCallback;
				Constant.callBack_Disconnect -= this.disconnectCallback;
				this.sclient.CallBack_Driver_Shop_Event -= this.dataCallback;
				bInitDelegate = false;
			}
		}
		
		void OnEnable()
		{
			this.addDelegate();
			
			if (!bInitControl)
			{
				initControl();
				bInitControl = true;
			}
			
			clearList();
			
			// OnDisable cancels this delayed call, and getDriverShopList also returns early if the
			// object is inactive when it fires.
			Invoke("getDriverShopList", 0.5f);
		}
		
		void initControl()
		{
			grid = transform.findGameObject("Scroll View/Grid");
			itemPrefabs = transform.findGameObject("Scroll View/driver_shop_item");
			scrollbar = transform.findComponent<UIScrollBar>("scrollbar");
		}
		
		/// <summary>
		/// Destroy only takes effect at the end of the frame, so the children are also detached at
		/// once; the grid then no longer counts or lays them out when new items are added in the
		/// same frame.
		/// </summary>
		void clearList()
		{
			// 断言无效参数, 跳出函数
			if (grid != null)
			{
				int nCount = grid.transform.childCount;
				for (int nIndex = 0; nIndex < nCount; ++nIndex)
				{
					Transform child = grid.transform.GetChild(nIndex);
					
					if (child != null)
					{
						UnityEngine.Object.Destroy(child.gameObject);
					}
				}
				
				grid.transform.DetachChildren();
			}
		}
		
		void OnDisable()
		{
			CancelInvoke("getDriverShopList");
			
			this.removeDelegate();
			
			clearList();
			
			if (loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}
		
		/// <summary>
		/// Only list and buy replies are queued; other command IDs on the shared event are dropped.
		/// </summary>
		public void dataCallback(Message msg)
		{
			switch (msg.cid)
			{
			case 7001:
			case 7002:
				this.messageList.Add(msg);
				break;
			default:
				break;
			}
		}
		
		void Update()
		{
			if (messageList.Count > 0)
			{
				Message msg = messageList[0];
				
				handleUIMessage(msg);
				
				messageList.Remove(msg);
			}
		}
		
		/// <summary>
		/// After either reply is processed, the loading indicator is hidden whatever the result
		/// code was.
		/// </summary>
		void handleUIMessage(Message msg)
		{
			switch (msg.cid)
			{
			case 7001:
			{
				YZDebug.Log("get driver shop list call back");
				
				getDriverShopListCallback(msg.getJData());
				
				if (loadingWidget != null)
				{
					loadingWidget.SetActive(false);
				}
			}
			break;
			case 7002:
			{
				YZDebug.Log("buy driver call back");
				
				buyDriverCallback(msg.getJData());
				
				if (loadingWidget != null)
				{
					loadingWidget.SetActive(false);
				}
			}
			break;
			default:
				break;
			}
		}
		
		void getDriverShopList()
		{
			if (!NGUITools.GetActive(gameObject))
			{
				return;
			}
			
			Hashtable data = new Hashtable();
			data.Add("state", hasLimit ? 1 : 0);
			sclient.send(7001, data);
			
			if (loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		/// <summary>
		/// Replies without a code, or with a code other than 1, add nothing. Each result is cloned
		/// from the item prefab under the grid. setItemInfo activates the clone, so its OnEnable
		/// draws it, and this widget becomes the listener for its clicks. The grid is emptied only
		/// in OnEnable and OnDisable, not here.
		/// </summary>
		void getDriverShopListCallback(JsonData data)
		{
			if (data == null || data["code"] == null)
			{
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data["code"]);
			
			if (nResultCode != 1 || data["results"] == null)
			{
				return;
			}
			
			JsonData jsResultData = data["results"];
			
			for (int nIndex = 0; nIndex < jsResultData.Count; ++nIndex)
			{
				JsonData jsDriverData = jsResultData[nIndex];
				
				DriverShopInfo oInfo;
				
				parseDriverInfo(jsDriverData, out oInfo);
				
				GameObject itemObject = NGUITools
					.AddChild(grid, itemPrefabs);
				
				itemObject
					.GetComponent<DriverShopItem>()
						.setItemInfo(oInfo, base.gameObject);
			}
			
			flushDriverShop();
		}
		
		/// <summary>
		/// Lays items out now and also flags a reposition for the next update, then recalculates
		/// the scroll bars of the grid's parent scroll view and resets the scrollbar to 0.
		/// </summary>
		void flushDriverShop()
		{
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			scrollbar.value = 0;
		}
		
		/// <summary>
		/// Keys map to fields as id, drivid, price, days, num, cycle and state. A missing key
		/// leaves that field at 0, and a null or empty entry yields null instead of an object.
		/// </summary>
		void parseDriverInfo(JsonData data, out DriverShopInfo info)
		{
			info = new DriverShopInfo();
			
			if (data == null || data.Count == 0)
			{
				info = null;
				return;
			}
			
			if (data["id"] != null)
			{
				info.m_nDriverID = ConvertUtil.ToInt32(data["id"]);
			}
			
			if (data["drivid"] != null)
			{
				info.m_nDriverSotrID = ConvertUtil.ToInt32(data["drivid"]);
			}
			
			if (data["price"] != null)
			{
				info.m_nPrice = ConvertUtil.ToInt32(data["price"]);
			}
			
			if (data["days"] != null)
			{
				info.m_nLimit = ConvertUtil.ToInt32(data["days"]);
			}
			
			if (data["num"] != null)
			{
				info.m_nRemainNum = ConvertUtil.ToInt32(data["num"]);
			}
			
			if (data["cycle"] != null)
			{
				info.m_nCycle = ConvertUtil.ToInt32(data["cycle"]);
			}
			
			if (data["state"] != null)
			{
				info.m_nState = ConvertUtil.ToInt32(data["state"]);
			}
		}
		
		/// <summary>
		/// Only code 1 changes state. It refreshes the user info from the user object and, when
		/// drivid and num are both present, broadcasts the new remaining count as finishedBuy to
		/// this object and its children. Code -98 asks whether to open recharge, and unlisted codes
		/// show nothing.
		/// </summary>
		void buyDriverCallback(JsonData data)
		{
			if (data == null || data["code"] == null)
			{
				return;
			}
			
			int nResultCode = ConvertUtil.ToInt32(data["code"]);
			
			switch (nResultCode)
			{
			case 0:
				TipsWidget.showTip("购买坐驾失败,请稍后重试!");
				break;
			case 1:
			{
				UserInfo ui = UserInfo.getInstance();
				
				if (data["user"] != null)
				{
					ui.updateUserInfoByJson(data["user"]);
				}
				
				TipsWidget.showTip("购买座驾成功，可以在\"背包\"中查看己购买的座驾。");
				
				if (data["drivid"] != null && data["num"] != null)
				{
					int nSortID = ConvertUtil.ToInt32(data["drivid"]);
					int nRemainNum = ConvertUtil.ToInt32(data["num"]);
					
					Hashtable hsData = new Hashtable();
					
					hsData.Add("sortID", nSortID);
					hsData.Add("remainNum", nRemainNum);
					
					BroadcastMessage("finishedBuy", hsData, SendMessageOptions.DontRequireReceiver);
				}
			}
			break;
			case -2:
				TipsWidget.showTip("参数错误,购买座驾失败!");
				break;
			case -98:
			{
				string strContent = string.Format("由于你的黄钻不足,购买座驾失败,是否立即充值？");
				
				ConfirmWidget.query(strContent, delegate(bool bOK) {
					
					if (bOK)
					{
						ShowRechargeWidget.showWidgetST();
					}
					
				});
			}
			
			break;
			case -203:
				TipsWidget.showTip("该座驾己下驾,购买失败!");
				break;
			case -500:
				TipsWidget.showTip("座驾不存在,购买失败!");
				break;
			case -501:
				TipsWidget.showTip("该座驾己经售完,明日请早!");
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Reached from an item by SendMessage. The request is built only once the user confirms;
		/// state is 1 for a time-limited vehicle (m_nLimit above 0), else 0, as in the list
		/// request. The captured info is read when the confirm callback runs.
		/// </summary>
		void confirmBuyDriver(DriverShopInfo info)
		{
			DriverInfo di = DriverInfo.getInstance();
			
			UserInfo ui = UserInfo.getInstance();
			
			string strDriverColor = di.getDriverNameWithColor(info.m_nDriverSotrID);
			string strWarning = string.Format("[512605]你确定要消费[ffff00]{0}[-] 黄钻购买座驾{1}吗？[-]", info.m_nPrice, strDriverColor);
			
			if (info.m_nLimit > 0)
			{
				strWarning = string.Format("[512605]你确定要消费[ffff00]{0}[-] 黄钻购买限时座驾{1}吗？[-]", info.m_nPrice, strDriverColor);
			}
			
			ConfirmWidget.query(strWarning, delegate(bool bOK) {
				
				if (bOK)
				{
					Hashtable hsData = new Hashtable();
					hsData.Add("state", info.m_nLimit > 0 ? 1 : 0);
					hsData.Add("uid", ui.getUserId());
					hsData.Add("drivid", info.m_nDriverSotrID);
					hsData.Add("price", info.m_nPrice);
					
					executeBuyDriver(hsData);
				}
				
			});
		}
		
		/// <summary>
		/// The loading indicator stays on until handleUIMessage processes the 7002 reply.
		/// </summary>
		void executeBuyDriver(Hashtable data)
		{
			sclient.send(7002, data);
			
			if (loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		void showDriverIntroduction(DriverShopInfo info)
		{
			if (driverIntroductionWidget != null)
			{
				// The second argument tells the introduction whether the vehicle is time-limited.
				driverIntroductionWidget.showIntroductionWidget(info.m_nDriverSotrID, info.m_nLimit > 0);
			}
		}
		
		public override void netError()
		{
		}
		
		/// <summary>
		/// Subscribed in addDelegate but empty, so connection changes leave the list as it is.
		/// </summary>
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback(bool success, Erro_Socket error,string exeption)
		{
		}
	}
}
