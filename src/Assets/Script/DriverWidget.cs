/*
 * Shows the player's drivers as a grid of items and handles the server replies for listing,
 * setting and deleting them. Enabling the widget subscribes to network events, clears the grid and
 * asks for the list 0.3 s later. Socket callbacks only queue messages in messageList. Update then
 * handles one queued message per frame, so all UI changes happen in Unity's frame loop. Item
 * objects are built from a template child, and DriverInfo and UserInfo hold which driver is
 * current and which item is being operated on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
	public class DriverWidget : AbstractNetCallback
	{
		#region values
		/// <summary>
		/// Set once initControl has cached the child references; later enables reuse them.
		/// </summary>
		private bool bInitControl = false;
		/// <summary>
		/// Guards against subscribing twice. A second += would make each reply get queued twice.
		/// </summary>
		private bool bInitDelegate = false;
		private List< Message > messageList = new List<Message>();

		private GameObject grid;
		private GameObject driverPrefabs;
		private UIScrollBar scrollbar;
		private GameObject noDriverTips;

		private UIWidget dragWidget;

		public GameObject loadingWidget;
		public GameObject joinCrystalMatchWidget;
		#endregion

		#region delegate

		private void addDelegate () {
			if ( !bInitDelegate ) {
				// initNetWork runs before sclient is used for subscribing.
				initNetWork();	
				sclient.CallBack_Get_Driver_Data_Event += new Constant.CallBack_Get_Driver_Data_Delegate(dataCallback);
				sclient.CallBack_Delete_Driver_Event += new Constant.CallBack_Delete_Driver_Delegate(dataCallback);
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate( connectCallback );
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate( disconnectCallback );
				bInitDelegate = true;
			}
		}
		
		private void removeDelegate () {
			if ( bInitDelegate ) {
				// Removing with a new delegate still works because C# delegates with the same
				// target and method compare equal.
				sclient.CallBack_Get_Driver_Data_Event -= new Constant.CallBack_Get_Driver_Data_Delegate(dataCallback);
				sclient.CallBack_Delete_Driver_Event -= new Constant.CallBack_Delete_Driver_Delegate(dataCallback);
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate( connectCallback );
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate( disconnectCallback );
				bInitDelegate = false;
			}
		}
		
		#endregion

		private void OnEnable () {
			// Subscribes before the request is sent, so the reply cannot arrive unheard.
			addDelegate();
			if ( !bInitControl ) {
				initControl();
				bInitControl = true;
			}
			Extends.setTipsState( TipsID.kBackpackDriver, NewTipsEvent.kBackpackTips, 0 );
			// Drops the items left from the last time the widget was shown, before fresh data
			// comes in.
			clearList();
			Invoke("getDriverData",0.3f);
		}

		private void initControl () {
			grid = Extends.findGameObject( transform,"Scroll View/drag_widget/Grid" );
			driverPrefabs = Extends.findGameObject( transform,"Scroll View/drag_widget/backpack_driver_item" );
			scrollbar = Extends.findComponent<UIScrollBar>( transform,"scrollbar" );
			noDriverTips = Extends.findGameObject( transform,"no_driver_tips");
			dragWidget = Extends.findComponent<UIWidget>(transform, "Scroll View/drag_widget");

		}
		private void OnDisable () {
			// Cancels a pending delayed request so it cannot fire after the widget is hidden.
			CancelInvoke("getDriverData");
			removeDelegate();
			clearList();
			hideLoadingWidget();
		}

		public void getDriverData () {
			// The delayed Invoke can still land after deactivation, so an inactive widget sends
			// nothing.
			if ( !NGUITools.GetActive(gameObject) ) {
				return;
			}
			Hashtable data = new Hashtable();
			// Request 3011 has no parameters. Its reply comes back through dataCallback and then
			// Update.
			sclient.send( 3011, data );
			if ( loadingWidget != null ) {
				loadingWidget.SetActive(true);
			}
		}

		#region uiupdate

		private void Update () {
			if ( messageList.Count > 0 ) {
				Message msg = messageList[0];
				handleUIMessage(msg);
				// Removes the message after handling it, so only one message is processed per
				// frame.
				messageList.Remove(msg);
			}
		}

		private void handleUIMessage ( Message msg ) {
			switch ( msg.cid ) {
				case 3011:{
						getDriverDataCallback( msg.getJData() );
						hideLoadingWidget();
					}
					break;

				case 3012: {
					setDriverDataCallback( msg.getJData() );
					hideLoadingWidget();
				}
					break;
				case 7007 : {
					deleteDriverCallback( msg.getJData() );
					hideLoadingWidget();
				}
					break;

				default: break;
			}
		}

		private void  getDriverDataCallback ( LitJson.JsonData data ) {
			if ( data == null || data["code"] == null ) {
				return ;
			}
			int nCode = ConvertUtil.ToInt32( data["code"] );
			// Needs code 1 and a results array. Any other reply leaves the current grid untouched.
			if ( nCode != 1 || data["results"] == null ) {
				return;
			}
			LitJson.JsonData result = data["results"];
			bool result_ok = result.Count > 0;
			if ( result_ok ) {
				noDriverTips.SetActive(!result_ok);
				grid.SetActive(result_ok);
				// The old items are cleared before new ones are added, so repeated replies do not
				// stack.
				clearList();
				addDriverByJson(result);
				flushDriverList();
				updateDragWidgetSize(result.Count);
			} else {
				grid.SetActive(result_ok);
				noDriverTips.SetActive(!result_ok);

			}
		}

		public void flushDriverList () {
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);
			// Grid sits under drag_widget, which sits under Scroll View, matching the paths in
			// initControl.
			UIScrollView scrollview = grid.transform.parent.parent.GetComponent<UIScrollView>();
			scrollview.UpdateScrollbars();
			// Resets the scroll position to the start after the list changes.
			scrollbar.value = 0;
		}

		private void updateDragWidgetSize ( int nCount ) {
			UIGrid grid1 = grid.GetComponent<UIGrid>();
			// Rows are rounded up. With 7 items and maxPerLine 3: 7/3 = 2, and 7%3 = 1 adds one
			// row, giving 3 rows. With cellHeight 100 the height is 300.
			int nLineCnt = nCount/grid1.maxPerLine + (nCount%grid1.maxPerLine > 0 ? 1 : 0);
			int height = (int)(nLineCnt*grid1.cellHeight);
			dragWidget.SetDimensions(dragWidget.width,height);
		}

		private void setDriverDataCallback ( LitJson.JsonData data ) {
			if ( data == null || data["code"] == null ) {
				return;
			}
			DriverInfo driverInfo = DriverInfo.getInstance();
			int code = ConvertUtil.ToInt32(data["code"]);
			// On success the old current item is turned off and the operated item is turned on. An
			// id of 0 means no current driver, so the operated item is switched off and none is
			// recorded.
			if ( code == 1 ) {
				if ( data["id"] == null ) {
					return ;
				}
				long nCurrDriverID = ConvertUtil.ToInt64(data["id"]);
				int driver_id = ConvertUtil.ToInt32( data["drivid"] );
				GameObject current_driver = driverInfo.getCurrentDriver();
				if ( current_driver != null ) {
					current_driver.GetComponent<DriverItem>().setDriverState(false);
				}
				GameObject operate_driver = driverInfo.getOperateDriver();
				if(operate_driver != null) {
					DriverItem driver_item = operate_driver.GetComponent<DriverItem>();
					driver_item.setDriverState( nCurrDriverID > 0 );
				}
				driverInfo.setCurrentDriver( nCurrDriverID > 0 ? operate_driver : null );
				UserInfo.getInstance().setCurrentDriver(nCurrDriverID);
				UserInfo.getInstance().setCurrentDriverSotrID(driver_id);
			}
		}


		private void clearList () {
			if ( grid != null ) {
				int nCnt = grid.transform.childCount;
				for ( int i = 0; i < nCnt; ++i ) {
					Transform tr = grid.transform.GetChild(i);
					GameObject.Destroy(tr.gameObject);
				}
				// Destroy only takes effect at the end of the frame. Detaching right away keeps
				// the dying items out of a Reposition in the same frame.
				grid.transform.DetachChildren();
			}
		}

		private void addDriverByJson(LitJson.JsonData resultSet){
			for (int i=0;i < resultSet.Count;i++)
			{
				LitJson.JsonData data = resultSet[i];
				if(data!=null)
				{
					// A missing field falls back to a default: endday -1, ids 0, state 0.
					int endday = -1;
					long driverID = 0;
					int nDriverTypeID = 0;
					if ( data["endday"] != null ) {
						endday = ConvertUtil.ToInt32( data["endday"] );
					}
					if ( data["id"] != null ) {
						// The row's "id" is passed as the type id and "drivid" as the driver id.
						nDriverTypeID = ConvertUtil.ToInt32( data["id"] );
					}
					if ( data["drivid"] != null ) {
						driverID = ConvertUtil.ToInt64( data["drivid"] );
					}
					int state = 0;
					if(data["state"] !=  null){
						state = ConvertUtil.ToInt32(data["state"]);
					}
					if ( grid != null && driverPrefabs != null ) {
						GameObject go = NGUITools.AddChild( grid, driverPrefabs );
						if ( go != null ) {
							DriverItem item = go.GetComponent<DriverItem>();
							// Each item gets this widget's gameObject as its owner.
							item.setDriverInfo( driverID, nDriverTypeID, endday, gameObject,state );
						}
					}
				}
			}
		}

		private void hideLoadingWidget () {
			if ( loadingWidget != null ) {
				loadingWidget.SetActive(false);
			}
		}

		#endregion

		/// <summary>
		/// net work 
		/// </summary>
		public override void netError ()
		{
			;
		}

		#region Net
		public void connectCallback(bool success, Erro_Socket error, string exception )
		{
			;
		}
		
		public void disconnectCallback( bool success, Erro_Socket error, string exception )
		{
			;
		}

		public void dataCallback( Message msg ) {
			// Only replies 3011, 3012 and 7007 are queued; any other cid is dropped.
			switch ( msg.cid ) {
				case 3011 : 
				{
					YZDebug.Log ("get driver data call back");
					messageList.Add(msg);
					break;
				}
				case 3012:
				{
					YZDebug.Log("set user driver call back");
					messageList.Add(msg);
					break;
				}
				case 7007:
				{
					YZDebug.Log("delete driver call back");
					messageList.Add(msg);
					break;
				}
				default: break;
			}
		}
		#endregion

		private void setUserDriver ( Hashtable data ) {
			sclient.send( 3012, data );
			if ( loadingWidget != null ) {
				loadingWidget.SetActive(true);
			}
		}

		public void takePartInCrystalGame () {
			if ( joinCrystalMatchWidget != null ) {
				joinCrystalMatchWidget.SetActive(true);
			}
		}

		private void deleteDriver ( Hashtable data ) {
			sclient.send(7007, data);
			if ( loadingWidget != null ) {
				loadingWidget.SetActive(true);
			}
		}
		private void deleteDriverCallback ( LitJson.JsonData data ) {
			if ( data == null || data["code"] == null || data["did"] == null) {
				return;
			}
			UserInfo userInfo = UserInfo.getInstance();
			long current_driver = userInfo.getCurrentDriver();
			int code = ConvertUtil.ToInt32( data["code"] );
			long did = ConvertUtil.ToInt64( data["did"] );
			if ( code == 1 ) {
				// Deleting the driver in use also resets the user's current driver and sort id to
				// 0.
				if ( current_driver == did ) {
					userInfo.setCurrentDriver(0);
					userInfo.setCurrentDriverSotrID(0);
				}
				DriverInfo driverInfo = DriverInfo.getInstance();
				GameObject operate_driver = driverInfo.getOperateDriver();
				if ( operate_driver != null ) {
					GameObject.Destroy(operate_driver);
					// Destroy is deferred, so this Reposition can still count the deleted item
					// until the next list refresh.
					flushDriverList();
				}
				TipsWidget.showTip("删除成功");
			}else if(code == -500){
				TipsWidget.showTip("座驾不存在");
			}
		}
	}
}
