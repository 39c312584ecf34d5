/*
 * Shows a scrolling list of lottery winners, and no more than 20 when live updates add rows.
 * Enabling the component subscribes to network events, empties the grid and sends request 5030,
 * which asks for the whole list. Network callbacks only queue messages with cid 5030 or 110.
 * Update then handles one queued message per frame. A 5030 reply rebuilds the rows in bulk. Each
 * 110 push adds one winner, and the current user's own win is held back 14 seconds before it
 * appears. Every row gets a running number from nResultID, which is reset on each enable.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
	public class PointsLotteryList : AbstractNetCallback {
		public GameObject grid;
		public GameObject itemPrefabs;
		public UIScrollBar scrollbar;
		public GameObject loadingWidget;
		
		/// <summary>
		/// Keeps subscribing and unsubscribing to one time each, however many times the component
		/// is enabled and disabled.
		/// </summary>
		private bool bInitDelegate = false;
		protected List<Message> messageList = new List<Message> ();
		/// <summary>
		/// The current user's own wins, waiting for delayShowResult; the oldest is first.
		/// </summary>
		protected List<LotteryResult> resultList = new List<LotteryResult> ();
		/// <summary>
		/// Sequence number handed to each new or overwritten row and then incremented; OnEnable
		/// sets it back to 0.
		/// </summary>
		private long nResultID = 0;
		
		public PointsLotteryList()
		{
		}
		
		
		private void addDelegate() {
			if( !bInitDelegate ) {
				Constant.callBack_Connect+= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect+= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);

				initNetWork();
                sclient.CallBack_Get_Points_Lottery_List_Event += new Constant.CallBack_Get_Points_Lottery_List_Delegate(dataCallback);

				bInitDelegate = true;
			}
		}
		
		private void removeDelegate() {
			if( bInitDelegate ) {
				// Unsubscribing with a new delegate instance works because delegates compare equal
				// when their target and method match.
				Constant.callBack_Connect-= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect-= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Get_Points_Lottery_List_Event -= new Constant.CallBack_Get_Points_Lottery_List_Delegate(dataCallback);
				
				bInitDelegate = false;
			}
		}
		
		void OnEnable() {
			addDelegate();
			
			// Clears the grid and resets the counter before the request, so the 5030 reply builds
			// the list from empty.
			clearList();
			nResultID = 0;
			getPointsLotteryList();
		}
		
		void OnDisable() {
			removeDelegate ();
			
			clearList ();
			
			if (loadingWidget != null) {
				loadingWidget.SetActive (false);
			}
		}
		
		private void clearList() {
			if (grid != null) {
				// The child count is read once. Destroy only takes effect at the end of the frame,
				// so the children can still be indexed here. DetachChildren then brings childCount
				// to 0 at once, and addPointsLotteryItem's 20-row check relies on that count.
				for (int i = grid.transform.childCount, n = 0; n < i ; n++) {
					Transform child = grid.transform.GetChild(n);
					Destroy(child.gameObject);
				}
				
				grid.transform.DetachChildren();
			}
			
			resultList.Clear ();
		}

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
			// Handles at most one message per frame, in arrival order.
			if (messageList.Count > 0) {
				Message msg = messageList [0];
				
				handleUIMessage (msg);
				
				// msg is element 0, so Remove takes out that first entry.
				messageList.Remove (msg);
			}
		}
		
		public void dataCallback(Message msg) {
			
			// Only list replies (5030) and winner pushes (110) are queued; every other cid is
			// dropped.
			switch (msg.cid) {
				case 5030:
					messageList.Add(msg);
					break;
				case 110:
					messageList.Add(msg);
					break;
				default:
				break;
			}
		}
		
		private void handleUIMessage(Message msg) {
			switch (msg.cid) {
			case 5030:
				getPointsLotteryListCallback(msg.getJData());
				if (loadingWidget != null) {
					loadingWidget.SetActive (false);
				}
				
				break;
			case 110:
				handlePointsLotteryResult(msg.getJData());
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// The request has no parameters. The loading widget stays up until a 5030 reply is handled
		/// or the component is disabled.
		/// </summary>
		private void getPointsLotteryList () {
			Hashtable hashtable = new Hashtable ();
			
			sclient.send (5030, hashtable);
			
			if (loadingWidget != null) {
				loadingWidget.SetActive (true);
			}
		}
		
		private void getPointsLotteryListCallback(JsonData data) {
			
			if (data == null || data ["code"] == null) {
				return;
			}
			
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			
			// Only code 1 with a results array goes on; any other reply leaves the grid as it is.
			if (nCode != 1 || data["results"] == null) {
				return;
			}
			
			JsonData results = data["results"];
			
			// Walks the results from last to first, so grid children are created in reverse server
			// order. Entries missing uid, uname or name are skipped and use up no nResultID.
			for (int i = results.Count - 1; i >= 0; i --) {
				JsonData result = results[i];
				
				if (result == null || result["uname"] == null || result["uid"] == null || result["name"] == null) {
					continue;
				}
				
				long nUID = ConvertUtil.ToInt64(result["uid"]);
				String strUserName = ConvertUtil.ToString (result ["uname"]);
				String strPrizeName = ConvertUtil.ToString (result ["name"]);
				
				GameObject itemObject = NGUITools.AddChild (grid, itemPrefabs);
				itemObject.GetComponent<PointLotteryItem>().setItemInfo(nUID, strUserName, strPrizeName, nResultID ++);
				
				UIWidget widget = itemObject.GetComponent<UIWidget> ();
				// SetAnchor ties all four sides to the scroll view. Clearing top and bottom keeps
				// only the horizontal anchoring, so UIGrid stays free to place each row
				// vertically.
				widget.SetAnchor (grid.transform.parent);
				widget.bottomAnchor.target = null;
				widget.topAnchor.target = null;
			}
			
			UIGrid uigrid = grid.GetComponent<UIGrid> ();
			
			uigrid.Reposition ();
			
			grid.transform.parent.GetComponent<UIScrollView> ().UpdateScrollbars ();
			
			// Resets the scroll position to the start of the list after the rebuild.
			scrollbar.value = 0.0f;
		}
		
		private void handlePointsLotteryResult (JsonData data) {
			if (data == null || data ["code"] == null) {
				return;
			}
			
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			
			if (nCode != 1 || data ["results"] == null) {
				return;
			}
			
			JsonData lotteryResultData = data ["results"];
			
			// Unlike the 5030 reply, results here is a single winner object, not an array.
			if (lotteryResultData ["uid"] == null || lotteryResultData ["name"] == null || lotteryResultData ["uname"] == null) {
				return;
			}
			
			long nUID = ConvertUtil.ToInt64 (lotteryResultData ["uid"]);
			String strUserName = ConvertUtil.ToString (lotteryResultData ["uname"]);
			String strPrizeName = ConvertUtil.ToString (lotteryResultData ["name"]);

			// The current user's win goes to the queue and is shown 14 seconds later; anyone
			// else's win is added at once.
			if( nUID == UserInfo.getInstance().getUserId()) {
				LotteryResult lr = new LotteryResult();
				lr.m_nUID = nUID;
				lr.m_strUserName = strUserName;
				lr.m_strPrizeName = strPrizeName;
				resultList.Add(lr);

				// Each Invoke pops only the oldest queued win. Two quick wins make two Invokes,
				// and they appear in the order they came.
				Invoke ("delayShowResult", 14.0f);
			} else {
				addPointsLotteryItem(nUID, strUserName, strPrizeName);
			}
		}

		private void delayShowResult() {
			if (resultList.Count > 0) {
				LotteryResult lr = resultList[0];

				addPointsLotteryItem(lr.m_nUID, lr.m_strUserName, lr.m_strPrizeName);

				resultList.Remove(lr);
			}
		}
		
		/// <summary>
		/// Below 20 children a new row is added. At 20 or more, the last child is overwritten
		/// instead, so these updates never make the grid grow past 20.
		/// </summary>
		private void addPointsLotteryItem(long nUID, string strUserName, string strPrizeName) {
			int childCount = grid.transform.childCount;
			
			if (childCount < 20) {
				GameObject itemObject = NGUITools.AddChild (grid, itemPrefabs);
				itemObject.GetComponent<PointLotteryItem>().setItemInfo(nUID, strUserName, strPrizeName, nResultID ++);
				
				UIWidget widget = itemObject.GetComponent<UIWidget> ();
				widget.SetAnchor (grid.transform.parent);
				widget.bottomAnchor.target = null;
				widget.topAnchor.target = null;
			} else {
				Transform transform = grid.transform.GetChild(childCount-1);
				transform.GetComponent<PointLotteryItem>().setItemInfo(nUID, strUserName, strPrizeName, nResultID ++);
			}
			
			grid.GetComponent<UIGrid> ().Reposition ();
			// Besides the immediate Reposition, this asks UIGrid to lay out again on its next
			// update.
			grid.GetComponent<UIGrid> ().repositionNow = true;
			
			NGUITools.SetDirty (grid);
			
			grid.transform.parent.GetComponent<UIScrollView> ().UpdateScrollbars ();
			
			scrollbar.value = 0.0f;
		}
		
		/// <summary>
		/// Network errors, connects and disconnects are all ignored by this list.
		/// </summary>
		public override void netError () {
			
		}
		
		
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback(bool success, Erro_Socket error, string exeption)
		{
		}
	}
}
