/*
 * Lists the user's cars that can be auctioned and hands the chosen one to the price-setting panel.
 * On enable it subscribes to the socket events, finds its child controls once, empties the grid
 * and requests the list with command 7004. Replies for 7004 and 3012 are queued by dataCallback
 * and handled from Update, one per frame. On OK, if the chosen car is the one currently equipped,
 * the user confirms and a 3012 request unequips it. The 3012 reply then updates DriverInfo and
 * UserInfo and opens the price panel. Otherwise the panel opens at once. m_oCurrSelect holds the
 * chosen car; it is set to the first item when the list is built and can be changed through
 * setCurrDriver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;
using YZDedug;
using LitJson;

namespace SYNEVAN
{
	public class MyAcutionDriverWidget : AbstractNetCallback
	{
		/// <summary>
		/// These private controls are found by path under this transform in initControl, not
		/// assigned in the inspector.
		/// </summary>
		private GameObject grid;
		private GameObject itemPrefabs;
		private UIScrollBar scrollbar;
		private GameObject noAcutionTips;
		private UIButton btnCancle;
		private UIButton btnOk;
		private UIButton btnClose;
		public GameObject loadingWidget;

		public SetAcutionPriceWidget setAcutionPriceWidget;

		/// <summary>
		/// Makes sure the child lookups run only on the first enable.
		/// </summary>
		private bool bInitControl = false;
		private bool bInitDelegate = false;
		private List<Message> messageList = new List<Message>();
		/// <summary>
		/// The car that OK acts on and that is passed to the price panel.
		/// </summary>
		private MyAcutionDriverInfo m_oCurrSelect;

		#region mono logic
		void addDelegate() {
			if(!bInitDelegate) {
				initNetWork();
				Constant.callBack_Connect += connectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				sclient.CallBack_My_Driver_Acution_Event += dataCallback;
				sclient.CallBack_Get_Driver_Data_Event += dataCallback;
				bInitDelegate = true;
			}
		}

		void removeDelegate() {
			if(bInitDelegate) {
				Constant.callBack_Connect -= connectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_My_Driver_Acution_Event -= dataCallback;
				sclient.CallBack_Get_Driver_Data_Event -= dataCallback;
				bInitDelegate = false;
			}
		}

		void OnEnable() {
			// Subscribing comes before the 7004 request, so the reply has a listener when it
			// arrives.
			addDelegate();
			if(!bInitControl) {
				initControl();
				bInitControl = true;
			}
			clearList();
			getMyAcutionDriverList();
		}

		private void initControl() {
			grid = Extends.findGameObject(transform,"Scroll View/Grid");
			itemPrefabs = Extends.findGameObject(transform,"Scroll View/my_acution_item");
			scrollbar = Extends.findComponent<UIScrollBar>(transform,"scrollbar");
			noAcutionTips = Extends.findGameObject(transform,"no_acution_tips");
			btnCancle = Extends.findComponent<UIButton>(transform,"widget/cancle");
			btnOk = Extends.findComponent<UIButton>(transform,"widget/ok");
			btnClose = Extends.findComponent<UIButton>(transform,"no_acution_tips/close");
		}
		
		/// <summary>
		/// Destroy only takes effect later in the frame, so DetachChildren is what empties the grid
		/// at once; the list callback depends on this when it checks childCount == 1 to find the
		/// first new item.
		/// </summary>
		private void clearList() {
			if(grid != null) {
				int childCount = grid.transform.childCount;
				for (int i = 0; i < childCount; i++) {
					Transform child = grid.transform.GetChild(i);
					Destroy(child.gameObject);
				}
				grid.transform.DetachChildren();
			}
		}
		
		void OnDisable() {
			removeDelegate();
			clearList();
			if(loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
		}
		
		public void dataCallback(Message msg) {
			// One handler serves two socket events, so only the two command ids this panel uses
			// are queued.
			switch(msg.cid) {
			case 3012:
			case 7004:
				messageList.Add(msg);
				break;
			default:
				break;
			}
		}
		
		void Update() {
			if(messageList.Count > 0) {
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}
		
		private void handleUIMessage(Message msg) {
			switch(msg.cid) {
			case 7004: //查询拥有座驾列表
				YZDebug.Log("get my acution driver list call back");
				getMyAcutionDriverListCallback(msg.getJData());
				if(loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			case 3012:
				YZDebug.Log("set user driver call back");
				setDriverDataCallback(msg.getJData());
				if(loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
				break;
			default:
				break;
			}
		}
		#endregion

		//user defined method,not in Mono
		#region user fuction

		void Start() 
		{		
			// The buttons are bound by method name through NGUI's EventDelegate, so renaming ok,
			// cancle or close would unbind them; Start runs after the first OnEnable, so the
			// buttons have already been found.
			EventDelegate btnOkclick = new EventDelegate(this, "ok");
			btnOk.onClick.Add(btnOkclick);
			
			EventDelegate btnCanclick = new EventDelegate(this, "cancle");
			btnCancle.onClick.Add(btnCanclick);

			EventDelegate btnClosclick = new EventDelegate(this, "close");
			btnClose.onClick.Add(btnClosclick);
		}

		private void cancle() 
		{			
			gameObject.SetActive(false);
		}

		private void ok() 
		{
			long currDriverID = UserInfo.getInstance().getCurrentDriver();
			// An equipped car must be unequipped before it can be auctioned.
			if(m_oCurrSelect.m_nDriverID == currDriverID) {
				//装备中的座驾,先取消再拍卖
				int nDriverSortID=UserInfo.getInstance().getCurrentDriverSortID();
				string sDriveName=DriverInfo.getInstance().getDriverNameWithColor(nDriverSortID);
				string sMessage=string.Format("[512605]你的座驾\"{0}\"正在装备状态,是否卸载并进行拍卖？[-]",sDriveName);
				ConfirmWidget.query(sMessage,delegate(bool bOK) {
					if(bOK) {
						//取消装备
						Hashtable data = new Hashtable();
						// id 0 and drivid 0 ask to unequip; the reply handler treats an id of 0 or
						// below as "no current car".
						data.Add("id",0);
						data.Add("drivid",0);
						sclient.send(3012,data);
						if(loadingWidget != null) {
							loadingWidget.SetActive(true);
						}
					}
				});
			}
			else {
				//设置拍卖价格
				if (setAcutionPriceWidget != null)
				{
					setAcutionPriceWidget.showAcutionPriceSettingWidget(m_oCurrSelect);
				}
				gameObject.SetActive(false);
			}
		}
		
		private void close() 
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Acts only on code 1 with an id present. The previously driven item is switched off, and
		/// the item being operated on is marked driving only if the new id is above 0. With id 0
		/// (unequip), no item is left driving, DriverInfo's current car becomes null and UserInfo
		/// stores 0. After that the price panel opens for m_oCurrSelect. On other codes the panel
		/// stays open; the loading widget is still hidden by handleUIMessage.
		/// </summary>
		private void setDriverDataCallback(JsonData data) {
			if(data == null || data["code"] == null) {
				return;
			}
			DriverInfo driverInfo = DriverInfo.getInstance ();
			int code = ConvertUtil.ToInt32(data["code"]);
			
			if(code == 1) {
				if(data["id"] == null) {
					return;
				}
				long driverid = ConvertUtil.ToInt64(data["id"]);
				int driverSortID = ConvertUtil.ToInt32(data["drivid"]);
				
				//将之前的驾驶状态设置为false
				GameObject currentDriver = driverInfo.getCurrentDriver();
				if(currentDriver != null) {
					currentDriver.GetComponent<DriverItem>().setDriverState(false);
				}
				
				//将选中的座驾类型设置成当前驾驶
				GameObject operateDriver = driverInfo.getOperateDriver();
				if(operateDriver != null) {
					DriverItem driverItem = operateDriver.GetComponent<DriverItem>();
					driverItem.setDriverState(driverid > 0);
				}
				
				driverInfo.setCurrentDriver(driverid > 0 ? operateDriver : null);
				UserInfo.getInstance().setCurrentDriver(driverid);
				UserInfo.getInstance().setCurrentDriverSotrID(driverSortID);		

				if (setAcutionPriceWidget != null)
				{
					setAcutionPriceWidget.showAcutionPriceSettingWidget(m_oCurrSelect);
				}
				gameObject.SetActive(false);
			}
		}

		//获取自己拥有拍卖权限的座驾
		private void getMyAcutionDriverList()
		{
			Hashtable query = new Hashtable();
			query.Add("uid",UserInfo.getInstance().getUserId());
			// The loading widget stays up until the 7004 reply is handled.
			sclient.send(7004,query);
			if(loadingWidget != null) {
				loadingWidget.SetActive(true);
			}
		}

		private void getMyAcutionDriverListCallback(JsonData data) {
			if(data == null || data["code"] == null) {
				return;
			}
			int code = ConvertUtil.ToInt32(data["code"]);
			// Any code other than 1 shows an error tip and leaves the grid as it is.
			if(code != 1) { //失败
				TipsWidget.showTip("加载数据时发生错误,请检查网络后重试!");	
				return;
			}
			LitJson.JsonData results = data["results"];
			// No results shows the empty-list tip with its close button and hides the grid;
			// otherwise the tip is hidden and the grid is rebuilt.
			bool bHasAcution = (results.Count > 0);
			if(bHasAcution) {
				noAcutionTips.SetActive(!bHasAcution);
				grid.SetActive(bHasAcution);
				btnClose.gameObject.SetActive(!bHasAcution);
				clearList();
				for(int i=0;i < results.Count;++i)
				{
					MyAcutionDriverInfo info = null;
					this.parseMyAcutionDriverInfo(results[i],out info);
					// Entries whose sort id is 0 or below get no item; a missing "drivingid"
					// leaves it at 0, so such entries are skipped.
					if(info.m_nDriverSortID <= 0) {
						continue;
					}
					GameObject item = NGUITools.AddChild(grid, itemPrefabs);
					item.GetComponent<MyAcutionDriverItem>().setItemInfo(info, gameObject);
					// The first item actually added is toggled on and becomes the selection;
					// skipped entries do not count toward this.
					if(grid.transform.childCount == 1) {
						item.GetComponent<UIToggle>().value = true;
						m_oCurrSelect = info;
					}
				}
				flushMyAcutionDriverList();
			}else {
				grid.SetActive(bHasAcution);
				noAcutionTips.SetActive(!bHasAcution);
				btnClose.gameObject.SetActive(!bHasAcution);
			}
		}

		private void parseMyAcutionDriverInfo(JsonData data, out MyAcutionDriverInfo info) {
			info = new MyAcutionDriverInfo();
			// Fields missing from the JSON keep their defaults of 0.
			if(data == null || data.Count == 0) {
				info = null;
				return;
			}
			if(data["id"] != null) {
				info.m_nDriverID = ConvertUtil.ToInt32(data["id"]);
			}
			if(data["drivingid"] != null) {
				info.m_nDriverSortID = ConvertUtil.ToInt32(data["drivingid"]);
			}
		}

		/// <summary>
		/// 刷新已方的座驾列表
		/// </summary>
		private void flushMyAcutionDriverList() {
			// Reposition lays out the items now, and repositionNow asks for another layout pass
			// later. The scroll bars are then refreshed, and the bar is reset to 0 so the list
			// starts at its beginning.
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);			
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();	
			scrollbar.value = 0;
		}

		//记录选中的座驾
		private void setCurrDriver(MyAcutionDriverInfo info) {
			m_oCurrSelect = info;
			// The OK button is enabled only while a car is selected.
			btnOk.isEnabled = (m_oCurrSelect != null);
		}
		#endregion
		
		/**************** Override或实现YZSocket中的方法***************/
		#region overried and realize about YZSocket
		public override void netError()
		{			
		}
		
		public void connectCallback(bool success ,Erro_Socket error,string exception) 
		{
		}
		
		public void disconnectCallback(bool success,Erro_Socket error,string exeption) 
		{
		}
		#endregion
	}
}
