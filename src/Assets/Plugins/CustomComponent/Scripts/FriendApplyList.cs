/*
 * FriendApplyList shows pending friend requests one page at a time. It sends ACMD2012 with the
 * user id, a 1-based page index and a page size of 10, and gets replies through sclient's
 * friend-apply event. dataCallback only queues ACMD2012 and ACMD2009 messages, and Update handles
 * one queued message per frame, so rows and buttons change in Update rather than in the callback.
 * Each result becomes a cloned apply_item row that receives its ApplyItem and this panel's
 * GameObject. Agree and refuse send ACMD2009, whose reply is broadcast to the rows so the matching
 * one removes itself. Delegates are attached on OnEnable and detached on OnDisable, and both also
 * clear the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using YZSocket;

namespace SYNEVAN
{
	public class FriendApplyList : AbstractNetCallback
	{
		#region member
		/// <summary>
		/// Parent of the request rows; its parent carries the UIScrollView that flushApplyList
		/// updates.
		/// </summary>
		private GameObject grid;
		/// <summary>
		/// Template row cloned once for each request in a reply.
		/// </summary>
		private GameObject applyPrefabs;
		private UIScrollBar scrollbar;
		private GameObject noApplyTips;
		private UIButton btnPrevPage;
		private UIButton btnNextPage;
		
		public GameObject loadingWidget;							// 请求时等待界面
		private bool bInitControl = false;                   		// 控件是否初始化
		private bool bInitDelegate = false;							// 是否初始化回调
		
		/// <summary>
		/// Despite the existing comment, this holds the number of rows on the current page. It is
		/// set from the results count, decremented by flushApplyList(true) and reset to 0 by
		/// clearList.
		/// </summary>
		private long m_nTotalNum = 0;								// 总笔数
		/// <summary>
		/// Pages start at 1. getApplyList clamps this value into the range 1 to m_nTotalPage before
		/// sending.
		/// </summary>
		private int m_nCurrPage = 1;								// 当前页
		private int m_nTotalPage = 1;								// 总页数
		
		/// <summary>
		/// Filled by dataCallback and drained one message per frame by Update, first in, first out.
		/// </summary>
		private List<Message> messageList = new List<Message>();	// 回调数据
		#endregion
		
		#region delegate
		private void addDelegate(){
			
			if (!bInitDelegate) {
				// initNetWork runs before the handler is subscribed to sclient's friend-apply
				// event.
				initNetWork();
				
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				sclient.CallBack_Friend_Apply_Event += new Constant.CallBack_Friend_Apply_Delegate (dataCallback);
				
				bInitDelegate = true;
			}
		}
		
		private void removeDelegate(){
			
			if (bInitDelegate) {
				// Unsubscribing with new delegate instances works because delegates compare equal
				// when their target and method match.
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				sclient.CallBack_Friend_Apply_Event -= new Constant.CallBack_Friend_Apply_Delegate (dataCallback);

				bInitDelegate = false;
			}
		}
		#endregion
		
		#region private member function
		private void OnEnable(){
			addDelegate ();
			
			if (bInitControl == false) {
				initControl();
				bInitControl = true;
			}

			// The friend-apply tip is set to state 0 each time the panel opens. The first request
			// is then delayed 0.5 s through Invoke.
			Extends.setTipsState(TipsID.kFriendApply, NewTipsEvent.kFriendTips, 0);

			// 清除掉列表
			clearList();

			// 读取页面
			Invoke("getApplyList", 0.5f);
		}
		
		void initControl(){
			grid = transform.findGameObject ("Scroll View/Grid");
			applyPrefabs = transform.findGameObject ("Scroll View/apply_item");
			scrollbar = transform.findComponent<UIScrollBar> ("scrollbar");
			noApplyTips = transform.findGameObject ("no_apply_tips");
			btnPrevPage = transform.findComponent<UIButton>("prev_page");
			btnNextPage = transform.findComponent<UIButton>("next_page");
		}
		
		void OnDisable(){
			// Cancels a pending delayed request so it does not run after the panel closes.
			CancelInvoke("getApplyList");
			
			removeDelegate ();
			
			clearList();
			
			if (loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Only one message is handled per frame. Several queued replies are processed over
			// successive frames in arrival order.
			if(messageList.Count > 0){
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}



		// 获取申请列表
		void getApplyList(){
			
			// Requests are only sent while the panel is active in the hierarchy, including calls
			// from the public paging methods.
			if (!NGUITools.GetActive (gameObject)) {
				return ;
			}
			
			// Clamping example: with 3 total pages, a current page of 4 from nextPage is sent as
			// 3, and a current page of 0 from prevPage is sent as 1.
			if(m_nCurrPage < 1){
				m_nCurrPage = 1;
			}
			
			if(m_nTotalPage < 1){
				m_nTotalPage = 1;
			}
			
			if(m_nCurrPage > m_nTotalPage){
				m_nCurrPage = m_nTotalPage;
			}
			
			Hashtable ht = new Hashtable();
			ht.Add("uid", UserInfo.getInstance().getUserId());			
			ht.Add("pi", m_nCurrPage);
			// The page size is fixed at 10 rows per request.
			ht.Add("pagesize", 10);
			
			sclient.send (ACMD.ACMD2012, ht);
			
			if(loadingWidget != null){			
				loadingWidget.SetActive(true);
			}
		}
		
		// 处理UI界面上的消息
		void handleUIMessage(Message msg){
			// Both reply types hide the loading widget after they are handled.
			switch(msg.cid){
			case ACMD.ACMD2012:
				{
					YZDebug.Log("get apply list call back");
					getApplyListCallback(msg.getJData());
					if(loadingWidget != null){
						loadingWidget.SetActive(false);
					}
				}
				break;
				
			case ACMD.ACMD2009:
				{
					YZDebug.Log("handle apply call back");
					handleApplyCallback(msg.getJData());
					if(loadingWidget != null){
						loadingWidget.SetActive(false);
					}
				}
				break;
				
			default:break;
			}
		}
		
		// 获取申请列表回调
		private void getApplyListCallback(JsonData data){
			if (data == null || data["code"] == null)
			{
				return;
			}
			
			int code = ConvertUtil.ToInt32(data["code"]);
			
			// 读取总页数
			m_nTotalPage = 1;
			// A missing or non-positive "tp" is treated as a single page.
			if(data["tp"] != null){
				m_nTotalPage = ConvertUtil.ToInt32(data["tp"]);				
				if(m_nTotalPage < 1){
					m_nTotalPage = 1;
				}
			}
			
			// Paging buttons follow the clamped page. For example, page 2 of 3 enables both
			// buttons, and page 1 of 1 disables both.
			if(btnNextPage != null){
				btnNextPage.isEnabled = (m_nCurrPage < m_nTotalPage) ? true : false;
			}
			
			if(btnPrevPage != null){
				btnPrevPage.isEnabled = (m_nCurrPage > 1) ? true : false;
			}
			
			// Without "results", the rows stay cleared and the visibility of the grid and the
			// empty tip is left as it was.
			if (data["results"] == null)
			{
				return;
			}
			
			JsonData applyParent = data["results"];
			bool bExist = applyParent.Count > 0 ? true : false;
			if(bExist){
				noApplyTips.SetActive(false);
				grid.SetActive(true);
				
				for(int i = 0; i < applyParent.Count; i++){
					ApplyItem temp = null;
					parseApplyInfo(applyParent[i], out temp);
					if(temp != null){
						GameObject apply = NGUITools.AddChild(this.grid, this.applyPrefabs);
						// The row gets its data together with this panel's GameObject.
						apply.GetComponent<ApplyInfoMgr>().setApplyInfo(temp, this.gameObject);
						UIWidget widget = apply.GetComponent<UIWidget>();
						Transform parent = grid.transform.parent;
						// The row is anchored to the scroll view, the grid's parent, and then its
						// top and bottom targets are cleared. Only the left and right edges follow
						// the parent, and the row keeps its own height.
						widget.SetAnchor(parent);
						widget.bottomAnchor.target = null;
						widget.topAnchor.target = null;
					}
				}
				
				// The row count of this page, which flushApplyList(true) counts down to decide
				// when to show the empty tip.
				m_nTotalNum = applyParent.Count;

				flushApplyList(false);
			}else{
				grid.SetActive(false);
				noApplyTips.SetActive(true);
			}
		}
		
		// 解析添加好友信息
		private void parseApplyInfo(JsonData data, out ApplyItem applyItem){
			
			applyItem = new ApplyItem();
			
			// A null or empty element yields a null item, and the caller skips it without adding a
			// row.
			if(data == null || data.Count == 0){
				applyItem = null;
				return ;
			}
			
			if (data["fuid"] != null) {
				applyItem.m_nID = ConvertUtil.ToInt64(data["fuid"]);
			}
			
			if (data["img"] != null) {
				applyItem.m_strIcon = ConvertUtil.ToString(data["img"]);
			}

			// 颜色
            string strColor = "ffffff";
            if (data["color"] != null)
            {
                strColor = ConvertUtil.ToString(data["color"]);
            }
			
			// 昵称
			if (data["nickname"] != null) {
				// The nickname is wrapped in NGUI colour markup. For example, colour "ff0000" and
				// nickname "abc" give "[ff0000]abc[-]", and the colour defaults to white.
				applyItem.m_strName = string.Format("[{0}]{1}[-]",strColor, ConvertUtil.ToString(data["nickname"]));
			}
			
			// 礼物ID
			if (data["giftid"] != null) {
				applyItem.m_nGiftID = ConvertUtil.ToInt32(data["giftid"]);
			}
			
			// 性别
			if (data["sex"] != null) {
				applyItem.m_nSex = ConvertUtil.ToInt32(data["sex"]);
			}
			
			// 申请ID
			if (data["id"] != null) {
				applyItem.m_nApplyID = ConvertUtil.ToInt64(data["id"]);
			}
		}
		
		// 处理同意/拒绝/忽略回调
		private void handleApplyCallback(JsonData data){
			if (data == null || data["code"] == null)
			{
				return;
			}
			
			int code = ConvertUtil.ToInt32(data["code"]);
			
			long nFriendID = 0;
			if (data["fuid"] != null) {
				nFriendID = ConvertUtil.ToInt64(data["fuid"]);
			}
			
			long nApplyID = 0;
			if (data["applyid"] != null) {
				nApplyID = ConvertUtil.ToInt64(data["applyid"]);
			}
			
			// For code 1 with flag 0 and a nonzero friend id, rows are removed by friend id.
			// Otherwise they are removed by apply id. The message is broadcast to this object and
			// all its children, and each row decides whether it matches.
			switch (code) {
			case 1:
				// Code 1 without a "flag" removes no row.
				if(data["flag"] != null){
					int nFlag = ConvertUtil.ToInt32(data["flag"]);
					if(nFlag == 0 && nFriendID != 0){ // 同意好友请求
						// 删除对应的好友申请
						this.BroadcastMessage("deleteApplyByFriendID", nFriendID);
					} else {
						// 删除对应的ID
						this.BroadcastMessage("deleteApplyByID", nApplyID);
					}
				}				
				break;
				
			case -1000:
				// Code -1000 makes the same choice as code 1 but ignores the flag.
				if(nFriendID != 0){ // 同意添加好友
					this.BroadcastMessage("deleteApplyByFriendID", nFriendID);
				} else {
					this.BroadcastMessage("deleteApplyByID", nApplyID);
				}
				break;
				
			case -1002: // 被添加的好友ID错误
				TipsWidget.showTip("对方的ID己不存在,添加失败");
				break;
				
			case -1003: // 好友人数已达上限
				{
					string confirmText = string.Format("你的好友人数己达上限,添加好友失败。充值成为vip,可增加好友的人数上限，是否立即充值？");
					// The recharge widget opens only if the user confirms the dialog.
					ConfirmWidget.query(confirmText, (bool bOK)=>{
						if(bOK) {
							ShowRechargeWidget.showWidgetST();
						}
					});
				}
				break;
				
			default:break;
			}
		}
		
		// 清除列表
		private void clearList() {
			if (grid != null) {
				int childCount = grid.transform.childCount;
				// childCount is read before the loop because Destroy only takes effect at the end
				// of the frame. DetachChildren then removes the rows from the grid at once.
				for(int i = 0; i < childCount; i++){
					Transform child = grid.transform.GetChild(i);
					GameObject.Destroy(child.gameObject);
				}
				grid.transform.DetachChildren();
			}
			
			// Resets the per-page row count together with the rows.
			m_nTotalNum = 0;
		}
		
		// 刷新申请列表
		private void flushApplyList(bool bApplyNumChange) {
			// Repositions the grid and scrolls back to the top. When bApplyNumChange is true, one
			// row counts as removed: with 2 rows, two such calls bring the count to 0, which hides
			// the grid and shows the empty tip.
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			scrollbar.value = 0f;

			// 好友申请发生改变
			if (bApplyNumChange) {
				m_nTotalNum--;
				bool bExist = m_nTotalNum > 0 ? true : false;
				if(!bExist){
					grid.gameObject.SetActive(false);
					noApplyTips.SetActive(true);
				}
			}
		}
		#endregion
		
		#region overload
		/// <summary>
		/// Only queues the message. Any command id other than 2012 or 2009 is dropped.
		/// </summary>
		public void dataCallback (Message msg)
		{
			switch(msg.cid){
			case ACMD.ACMD2012:
				messageList.Add(msg);
				break;
				
			case ACMD.ACMD2009:
				messageList.Add(msg);
				break;
				
			default:break;
			}
		}
		
		// 同意
		private void agreeApply(ApplyItem item){
			Hashtable ht = new Hashtable();
			ht.Add("uid", UserInfo.getInstance().getUserId());
			ht.Add("fuid", item.m_nID);
			// Flag 0 agrees to the request and flag 1 refuses it. Both go out as ACMD2009, and
			// handleApplyCallback reads the same flag back from the reply.
			ht.Add("flag", 0);
			ht.Add("applyid", item.m_nApplyID);
			
			sclient.send(ACMD.ACMD2009, ht);
			
			if(loadingWidget != null)
			{			
				loadingWidget.SetActive(true);
			}
		}
		
		// 拒绝
		private void refuseApply(ApplyItem item){
			Hashtable ht = new Hashtable();
			ht.Add("uid", UserInfo.getInstance().getUserId());
			ht.Add("fuid", item.m_nID);
			ht.Add("flag", 1);
			ht.Add("applyid", item.m_nApplyID);
			
			sclient.send(ACMD.ACMD2009, ht);
			
			if(loadingWidget != null)
			{			
				loadingWidget.SetActive(true);
			}
		}
		
		// 刷新
		public void reflushApplyList(){
			// Reloads the current page without changing m_nCurrPage.
			clearList ();
			getApplyList ();
		}
		
		// 下一页
		public void nextPage(){
			// Paging does no bounds check here; getApplyList clamps the page before sending.
			m_nCurrPage++;
			
			clearList();
			
			getApplyList();
		}
		
		// 上一页
		public void prevPage(){
			m_nCurrPage--;
			
			clearList();
			
			getApplyList();
		}
		#endregion
		
		#region overload
		public override void netError (){
		}
		#endregion
		
		#region call back
		public void connectCallback(bool success, Erro_Socket error, string exception) {
			
		}
		
		public void disconnectCallback(bool success, Erro_Socket error, string exeption) {
			
		}
		#endregion
	}
}
