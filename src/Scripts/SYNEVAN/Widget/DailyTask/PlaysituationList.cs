/*
 * A scrollable panel that lists past rounds: when it is enabled it clears old rows and labels,
 * subscribes to socket callbacks and sends request 10030 with the user id. dataCallback only
 * queues the reply, and Update takes one queued message per frame and hands it to handleUIMessage.
 * That message is parsed into the totals labels and one PlaysituationInfoMgr row per entry. An
 * OnlineNumTimer listener keyed by the room id keeps the online label current while the panel is
 * enabled, and OnDisable undoes both subscriptions.
 */
using System;
using UnityEngine;
using YZSocket;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
	public class PlaysituationList : AbstractNetCallback {
		
		private GameObject grid;
		private GameObject itemPrefabs;
		private UIScrollBar scrollbar;
		private UILabel labGold;
		private UILabel labTimes;

		private UILabel labOnline;
		//加载中... 提示组件
		public GameObject loadingWidget;

		/// <summary>
		/// Replies waiting for the UI; dataCallback appends and Update removes index 0 each frame,
		/// so replies are handled in arrival order.
		/// </summary>
		private List<Message> messageList = new List<Message> ();

		private UIGrid uiGrid;
		private bool bInitControl;
		private bool bInitDelegate;

		GameScript gameScrip;
		OnlineNumTimer onlineTimer;

		/// <summary>
		/// The bInitDelegate flag stops a second OnEnable from subscribing the same handlers twice;
		/// removeDelegate clears it so the next enable subscribes again.
		/// </summary>
		void addDelegate ()
		{
			if (!bInitDelegate) {
				initNetWork();
				Constant.callBack_Connect += connectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				sclient.CallBack_PlaysituationList_Event += dataCallback;
				
				bInitDelegate = true;
			}
		}

		void removeDelegate ()
		{
			if (bInitDelegate) {
				Constant.callBack_Connect -= connectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_PlaysituationList_Event -= dataCallback;
				
				bInitDelegate = false;
			}
		}

		void OnEnable ()
		{
			// The path lookups run once for the object's lifetime, because the child hierarchy is
			// assumed not to change.
			if (!bInitControl) {
				initControl ();
				bInitControl = true;
			}

			addDelegate ();

			if (gameScrip != null) {
				OnlineNumTimer.addOnlineListener ((OnlineType)(int)gameScrip.RoomId, updateOnlineNum);
			}

			
			// Rows from the previous opening are removed before the new request so stale entries
			// never mix with the reply.
			clearList ();

			if (labGold != null) {
				labGold.text = string.Empty;
			}
			if (labTimes != null) {
				labTimes.text = string.Empty;
			}
		
			if (labOnline != null && onlineTimer != null) {
				labOnline.text = "0";
				int num = onlineTimer.getOnlineNum ((OnlineType)(int)gameScrip.RoomId);
				labOnline.text = num.ToString ();
			}

			// The request goes out after addDelegate, so the reply cannot arrive before
			// dataCallback is subscribed.
			getplaysituationList ();
		}

		void OnDisable ()
		{
			removeDelegate ();

			if (gameScrip != null) {
				OnlineNumTimer.removeOnlineListener ((OnlineType)(int)gameScrip.RoomId, updateOnlineNum);
			}
		}

		private void initControl ()
		{
			grid = Extends.findGameObject (transform, "widget/list/ctx/Scroll View/Grid");
			itemPrefabs = Extends.findGameObject (transform, "widget/list/ctx/Scroll View/item");
			scrollbar = Extends.findComponent<UIScrollBar> (transform, "widget/list/ctx/scrollbar");
			labGold = Extends.findComponent<UILabel> (transform, "widget/border/Labels/Money_Label");
			labTimes = Extends.findComponent<UILabel> (transform, "widget/border/Labels/RoundsplayedCount_Label");
			labOnline = Extends.findComponent<UILabel> (transform, "widget/border/Labels/Online_Num_Label");
			uiGrid = Extends.findComponent<UIGrid> (transform, "widget/list/ctx/Scroll View/Grid");
			
			gameScrip = Extends.findScript<GameScript> (transform.root, "playCtx");
			onlineTimer = Extends.findScript<OnlineNumTimer> (transform.root, "playCtx");
		}

		void Update ()
		{
			// At most one message is handled per frame.
			if (messageList.Count > 0) {
				Message msg = messageList [0];
				
				handleUIMessage (msg);
				
				messageList.Remove (msg);
			}else{
					if(loadingWidget != null)
						loadingWidget.SetActive(false);
			}
		}

		//全部更新UI
		void handleUIMessage (Message msg)
		{
			switch (msg.cid) {
			case 10030:
				YZDebug.Log("get enemy list call back");
				getPlaysituationListCallback (msg.getJData ());
				if(loadingWidget != null)
					loadingWidget.SetActive(false);
				break;
			}
		}
		//获取战局列表
		void getplaysituationList ()
		{
			// Nothing is sent while the panel is inactive.
			if (!NGUITools.GetActive (gameObject)) {
				return;
			}

			Hashtable ht = new Hashtable ();
			ht.Add ("uid", UserInfo.getInstance ().getUserId ());

			sclient.send (10030, ht);
			
			if (loadingWidget != null)
				loadingWidget.SetActive (true);
		}
		/// <summary>
		/// 战局列表回调
		/// </summary>
		/// <param name="data">Data.</param>
		void getPlaysituationListCallback (JsonData data)
		{
			// Only code 1 with a results object updates the list; any other code leaves the
			// cleared list and labels as they are.
			if (data == null || data ["code"] == null)
				return;
			
			int code = ConvertUtil.ToInt32 (data ["code"]);
			
			if (code == 1 && data ["results"] != null) {
				clearList ();

				string total = string.Empty;
				string gold = string.Empty;




				JsonData content = data ["results"];
				if (content ["total"] != null) {
					total = ConvertUtil.ToString (content ["total"]);
				}
				// A missing total is written as an empty string rather than leaving the previous
				// value.
				labTimes.text = total;

				if (content ["gold"] != null) {
					gold = ConvertUtil.ToString (content ["gold"]);
				}
				labGold.text = "金币总数:" +gold;

				if (content ["detail"] == null)
					return;
				JsonData list = content ["detail"];


				// Each detail entry adds one instantiated prefab row under grid; an entry parsed
				// to null still gets a row, but setPlaysituationInfo returns early and leaves it
				// unfilled.
				for (int i = 0; i < list.Count; i++) {
					if (grid != null && itemPrefabs != null) {
						PlaysituationItem item = null;
						parsePlaysituationInfo (list [i], out item);
					
						GameObject o = NGUITools.AddChild (grid, itemPrefabs);
						if (o != null) {
							PlaysituationInfoMgr mgr = o.GetComponent<PlaysituationInfoMgr> ();
							if (mgr != null) {
								mgr.setPlaysituationInfo (item, gameObject);
							}
						}
					}
				}
				// Repositioning runs once after all rows are added, not per row.
				refreshList ();
			}
		}
		//解析战局列表实体类
		void parsePlaysituationInfo (JsonData data, out PlaysituationItem playsituationItem)
		{
			// An empty or null entry makes the out value null, which the row setter treats as
			// nothing to show.
			playsituationItem = new PlaysituationItem ();
			if (data == null || data.Count == 0) {
				playsituationItem = null;
				return;
			}

			string cards = string.Empty;
			if (data ["cards"] != null) {
				cards = ConvertUtil.ToString (data ["cards"]);
			}
			// With fewer than three comma-separated parts the card fields keep their defaults, 0
			// and null; a non-numeric part makes Convert.ToInt32 throw.
			string[] arrStr = System.Text.RegularExpressions.Regex.Split(cards, ",", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			if (arrStr.Length >= 3) {

			// The card value divided by 13 plus one picks the card sprite index, e.g. 25 gives
			// 25/13+1 = 2.
			playsituationItem.HandPoker1 = Convert.ToInt32(arrStr [0])/13+1;
			playsituationItem.HandPoker2 = Convert.ToInt32(arrStr [1])/13+1;
			playsituationItem.HandPoker3 = Convert.ToInt32(arrStr [2])/13+1;
			
			playsituationItem.PokerNumber1 =  strPokernumber(Convert.ToInt32(arrStr [0]));
			playsituationItem.PokerNumber2 = strPokernumber(Convert.ToInt32(arrStr [1]));
			playsituationItem.PokerNumber3 = strPokernumber(Convert.ToInt32(arrStr [2]));
			}

			
			if (data ["gold"] != null) {
				playsituationItem.m_useMoney = ConvertUtil.ToInt32 (data ["gold"]);
			}

			if (data ["type"] != null) {
				playsituationItem.Handpatterns = ConvertUtil.ToInt32 (data ["type"]);
			}

			if (data ["islooked"] != null) {
				int nIsLooked = ConvertUtil.ToInt32 (data ["islooked"]);
				playsituationItem.bIslook = nIsLooked == 1;
			}
		}
		// 把点数转换为对应的牌面点
		public string strPokernumber (int number)
		{
			string str = string.Empty;
			int mod = number % 13;
			switch(mod){
				case 9:
					str = "J";
					break;
				case 10:
					str = "Q";
					break;
				case 11:
					str = "K";
					break;
				case 12:
					str = "A";
					break;
				default:
					  
					str = (mod + 2).ToString();
					break;

			}

			return str;
		}
		void clearList ()
		{
			if (grid != null) {
				// The child count is read once, and Destroy is deferred to the end of the frame,
				// so indexes stay valid during the loop; DetachChildren then removes the children
				// from grid at once so Reposition does not lay them out.
				for (int i = grid.transform.childCount, j = 0; j < i; j++) {
					Transform child = grid.transform.GetChild (j);
					UnityEngine.Object.Destroy (child.gameObject);
				}
				grid.transform.DetachChildren ();
			}
		}

		void refreshList ()
		{
			if (uiGrid != null) {
				uiGrid.Reposition ();
				uiGrid.repositionNow = true;
			}

			if (grid != null) {
				// Requires the grid's parent to carry a UIScrollView.
				grid.transform.parent.GetComponent<UIScrollView> ().UpdateScrollbars ();
			}
			if (scrollbar != null)
				scrollbar.value = 0;
		}

		public void dataCallback (Message msg)
		{
			// Only id 10030 is queued; other ids are ignored here.
			switch (msg.cid) {
			case 10030:

				messageList.Add (msg);

				break;
			}
		}

		public void ClosePlaysituationList ()
		{
			gameObject.SetActive (false);
		}

		void updateOnlineNum (int nTotal)
		{
			if (labOnline != null) {
				labOnline.text = nTotal.ToString ();
			}
		}

		public override void netError(){
		}

		public void connectCallback(bool success,Erro_Socket error,string exception){}
		public void disconnectCallback(bool success,Erro_Socket error,string exeption){}
	}
}
