/*
 * Runs a player-to-player gold market page: paged offer listing, buying an offer, listing gold for
 * sale and withdrawing an offer. Requests go out through sclient.send with one of four protocol
 * ids. dataCallback queues replies with those ids and drops others, and Update handles one queued
 * reply per frame, so list and widget changes happen in Update rather than inside the socket
 * callback. Every handled reply hides the loading overlay; buy and withdraw replies and a
 * successful listing then request the current page again. OnEnable registers callbacks, resolves
 * child controls once and schedules the first list request after half a second, and OnDisable
 * cancels that request and unregisters.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
	public class UserTradeWidget : AbstractNetCallback {

		// 协议号
		private const int kTradeMarket = 2005;		// 获取交易列表
		private const int kTradeSell = 2006;		// 挂牌卖金币
		private const int kTradePurchase = 2007;	// 购买金币
		private const int kTradePullOff = 2008;		// 下架金币

		// 错误码
		private const int kUserTradeGoldInsufficientCredits = -98;
		/// <summary>
		/// The four codes from -201 to -204 all show the same already-sold tip in both the buy and
		/// withdraw handlers.
		/// </summary>
		private const int kUserTradeGoldAlreadyGetup = -201;
		private const int kUserTradeGoldNotForSale = -202;
		private const int kUserTradeGoldSoldout = -203;
		private const int kUserTradeGoldBeingGetup = -204;

		private GameObject grid;
		private GameObject tradePrefabs;
		private UIScrollBar scrollbar;
		private GameObject noTradesTips;

		private UIButton checkShowCanBuyIn;
		private UIButton btnPrevPage;
		private UIButton btnNextPage;

		private bool bInitControl = false;			// 是否初始化了控件
		private bool bInitDelegate = false;			// 是否初始化了回调
		/// <summary>
		/// When true, list requests add crystal=1 to the request.
		/// </summary>
		private bool bShowCanBuyIn = false;			// 仅显示可买入

		public GameObject loadingWidget;			// 数据加载界面

		private List<Message> messageList = new List<Message>();

		private int nTax = 5;						// 从1黄钻等值金币找到的税率，要注意如果税率变化尽快反馈美工修改界面

		private int nTotalPage = 1;					// 总共有多少页面
		/// <summary>
		/// Both values are clamped before each list request, so the page sent always lies between 1
		/// and nTotalPage.
		/// </summary>
		private int nCurrentPage = 1;				// 当前在第几页，从1开始计算

		/// <summary>
		/// Read by putoffUserGoldCallback to show the returned amount in the success tip.
		/// </summary>
		private long lSellGoldNum = 0;				// 提交保存待下架时保存此值

		public ConfirmSelloffGoldWidget confirmSelloffGoldWidget;

		// 子界面回调
		private void addDelegate(){
			// The flag keeps repeated enables from adding each handler twice; initNetWork runs
			// before the handler is added to sclient's event.
			if(!bInitDelegate){
				Constant.callBack_Connect += connectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				initNetWork();
				sclient.CallBack_Get_Trade_Data_Event += dataCallback;
				bInitDelegate = true;
			}
		}

		private void removeDelegate(){
			if(bInitDelegate){
				Constant.callBack_Connect -= connectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_Get_Trade_Data_Event -= dataCallback;
				bInitDelegate = false;
			}
		}

		void OnEnable(){
			addDelegate();
			if(!bInitControl){
				initControl();
				bInitControl = true;
			}
			// Removes rows left from the previous visit before the delayed request refills the
			// grid.
			clearList();
			// Invoke and the CancelInvoke in OnDisable both find the method by this name string,
			// so a rename of getGoldTradeList must be matched in both strings.
			Invoke("getGoldTradeList", 0.5f);
		}

		private void initControl(){
			grid = transform.findGameObject("Scroll View/Grid");
			tradePrefabs = transform.findGameObject("Scroll View/user_trade_item");
			scrollbar = transform.findComponent<UIScrollBar>("scrollbar");
			noTradesTips = transform.findGameObject("no_trades_tips");
			checkShowCanBuyIn = transform.findComponent<UIButton>("see_can_buy");
			btnPrevPage = transform.findComponent<UIButton>("prev_page");
			btnNextPage = transform.findComponent<UIButton>("next_page");
			addButtonListener();
		}

		void OnDisable(){
			CancelInvoke("getGoldTradeList");
			removeDelegate();
			clearList();
			if(loadingWidget != null){
				loadingWidget.SetActive(false);
			}
		}

		// 注册按钮事件
		private void addButtonListener(){
			// EventDelegate binds these public methods by name, so renaming nextPage, prevpage or
			// onlyShowCanBuyin must be matched in these strings.
			EventDelegate nextCallback = new EventDelegate(this, "nextPage");
			btnNextPage.onClick.Add (nextCallback);
			EventDelegate prevCallback = new EventDelegate(this, "prevpage");
			btnPrevPage.onClick.Add (prevCallback);
			EventDelegate onyShowCallback = new EventDelegate(this, "onlyShowCanBuyin");
			checkShowCanBuyIn.onClick.Add (onyShowCallback);
		}

		// 每帧调用一次
		void Update () {
			// Replies are handled in arrival order, one per frame, so a burst of replies takes
			// that many frames to clear.
			if(messageList.Count > 0){
				Message m = messageList[0];
				handleUIMessage(m);
				messageList.Remove(m);
			}
		}

		private void handleUIMessage(Message msg){
			switch (msg.cid) {
			case kTradeMarket:
				YZDebug.Log("get user trade gold data call back");
				getGoldTradeListCallback (msg.getJData ());
				if (loadingWidget != null) {
					loadingWidget.SetActive (false);
				}
				break;
			case kTradeSell:
				YZDebug.Log("sell off gold call back");
				sellOffGoldCallback (msg.getJData ());
				if (loadingWidget != null) {
					loadingWidget.SetActive (false);
				}
				break;
			case kTradePurchase:
				YZDebug.Log("purcharse gold call back");
				purchaseUserGoldCallback (msg.getJData ());
				if (loadingWidget != null) {
					loadingWidget.SetActive (false);
				}
				break;
			case kTradePullOff:
				YZDebug.Log("put off gold call back");
				putoffUserGoldCallback (msg.getJData ());
				if (loadingWidget != null) {
					loadingWidget.SetActive (false);
				}
				break;
			default:break;
			}
		}

		// 清空列表
		private void clearList(){
			// 清空原先的数据
			if(grid != null){
				// Destroy takes effect only at the end of the frame, so the children are also
				// detached at once to leave the grid empty for the rows added next and for
				// UIGrid.Reposition.
				int nSize = grid.transform.childCount;
				for(int i=0;i<nSize;++i){
					Transform tran = grid.transform.GetChild(i);
					Destroy(tran.gameObject);
				}
				grid.transform.DetachChildren();
			}
		}

		public override void netError()
		{}

		public void connectCallback(bool success, Erro_Socket error, string exception){
			
		}
		public void disconnectCallback(bool success, Erro_Socket error, string exception){
			
		}

		public void dataCallback(Message msg){
			switch (msg.cid) {
			case kTradeMarket:
				messageList.Add (msg);
				break;
			case kTradeSell:
				messageList.Add (msg);
				break;
			case kTradePurchase:
				messageList.Add (msg);
				break;
			case kTradePullOff:
				messageList.Add (msg);
				break;
			default:break;
			}
		}

		// 获得列表信息
		private void getGoldTradeList(){
			// Reply handlers and page buttons call this too; an inactive panel sends nothing.
			if (!NGUITools.GetActive (gameObject)) {
				return;
			}
			// Example: with nCurrentPage 5 and nTotalPage 3 the page sent is 3; with nTotalPage 0
			// both become 1.
			if(nCurrentPage < 1){
				nCurrentPage = 1;
			}
			if(nTotalPage < 1){
				nTotalPage = 1;
			}

			if(nCurrentPage > nTotalPage){
				nCurrentPage = nTotalPage;
			}
			Hashtable data = new Hashtable ();
			data.Add ("pi", nCurrentPage);
			if(bShowCanBuyIn){
				data.Add("crystal", 1);
			}
			sclient.send(kTradeMarket, data);

			if(loadingWidget != null){
				loadingWidget.SetActive(true);
			}
		}

		// 收到获取列表的消息
		private void getGoldTradeListCallback(JsonData data){
			if (data == null || data ["code"] == null) {
				return;
			}
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			// Any code other than 1 shows a network error tip and leaves the list, page count and
			// buttons unchanged.
			if (nCode != 1) {
				TipsWidget.showTip ("加载数据时发生错误,请检查网络后重试!");
				return;
			}

			if(data["tp"] != null){
				nTotalPage = ConvertUtil.ToInt32(data["tp"]);
				if(nTotalPage < 1){
					nTotalPage = 1;
				}
			}

			if(data["tax"] != null){
				// The tax arrives as a fraction and is stored as a truncated whole percent in a
				// static field of ConfirmSelloffGoldWidget: 0.05 gives 5, and 0.055 also gives 5.
				ConfirmSelloffGoldWidget.m_fTax = (int)(ConvertUtil.ToDouble(data["tax"]) * 100);
			}

			if(data["results"] != null){
				JsonData jsonList = data ["results"];
				// An empty results array hides the grid and shows the no-trades tip; without a
				// results field, rows and buttons keep their previous state.
				bool hasItems = jsonList.Count > 0;	// 是否有条目
				if (hasItems) {
					noTradesTips.SetActive (!hasItems);
					grid.SetActive (hasItems);
					clearList ();	// 更新之前先清空列表

					for (int i = 0; i < jsonList.Count; i++) {
						JsonData item = jsonList [i];
						addListItemByJson(item);
					}

					flushTradesList ();
				} else {
					grid.SetActive (hasItems);
					noTradesTips.SetActive (!hasItems);
				}
				updateControlState();
			}
		}
		// 刷新交易列表列表
		private void flushTradesList(){
			// 改变Grid的位置
			grid.GetComponent<UIGrid>().Reposition();
			// Reposition lays out the rows now, and repositionNow asks UIGrid for another pass on
			// its next update; the scroll view's scrollbars are then recomputed and the scrollbar
			// is put back to 0.
			grid.GetComponent<UIGrid>().repositionNow=true;
			NGUITools.SetDirty(grid);
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			scrollbar.value = 0;
		}

		// 添加商城家给物品列表
		private void addListItemByJson(JsonData data){
			if(data == null){
				return;
			}
			int userId = UserInfo.getInstance().getUserId();
			TradeItem item = new TradeItem ();
			if(data["crystal"] != null){
				item.m_nCrystal = ConvertUtil.ToInt64(data["crystal"]);
			}

			if(data["gold"] != null){
				item.m_nGold = ConvertUtil.ToInt64(data["gold"]);
			}

			if(data["id"] != null){
				item.m_nTradeID = ConvertUtil.ToInt64(data["id"]);
			}

			if(data["selluid"] != null){
				item.m_nSellerID = ConvertUtil.ToInt64(data["selluid"]);
			}

			if(data["unitprice"] != null){
				item.m_nUnitPrice = ConvertUtil.ToInt64(data["unitprice"]);
			}

			string nickColor="ffffff";
			if(data["color"]!=null){
				nickColor=ConvertUtil.ToString(data["color"]);
			}

			if(data["username"] != null){
				// Wraps the name in NGUI color markup, white unless a color is given: color
				// "ff0000" and username "abc" give "[ff0000]abc[-]".
				item.m_strSellerName = string.Format("[{0}]{1}[-]", nickColor, ConvertUtil.ToString(data["username"]));
			}
			// The int user id is widened to long for the comparison; a match marks the offer as
			// this player's own.
			item.m_bUserSellOff = item.m_nSellerID == userId;
			GameObject ch=NGUITools.AddChild (grid, tradePrefabs);
			ch.SetActive (true);
			ch.GetComponent<UserTradeItem> ().setTradeInfo(item, this.gameObject);

			//调整大小
			UIWidget gw = ch.GetComponent<UIWidget> ();
			Transform parent = grid.transform.parent;
			// SetAnchor ties all four sides to the scroll view; clearing top and bottom keeps only
			// horizontal stretching, so the row keeps its prefab height and UIGrid places it
			// vertically.
			gw.SetAnchor(parent);
			gw.bottomAnchor.target=null;
			gw.topAnchor.target=null;
		}

		// 下一页
		public void nextPage(){
			// The request is sent even on the last page, which reloads the same page.
			if(nCurrentPage < nTotalPage){
				nCurrentPage ++;
			}
			getGoldTradeList();
		}
		// 上一页
		public void prevpage(){
			if(nCurrentPage >= 2){
				nCurrentPage --;
			}
			getGoldTradeList();
		}

		// 处理控件状态
		private void updateControlState(){
			if(btnPrevPage != null){
				// Both buttons are refreshed only after a list reply with results, so they reflect
				// the page count from the server.
				btnPrevPage.isEnabled = nCurrentPage > 1;
			}

			if(btnNextPage != null){
				btnNextPage.isEnabled = nCurrentPage < nTotalPage;
			}
		}

		// 改变了CheckBox
		public void onlyShowCanBuyin(){
			// The page number is kept, and getGoldTradeList clamps it only against the previous
			// total.
			bShowCanBuyIn = !bShowCanBuyIn;
			getGoldTradeList();
		}

		// 点击列表的按钮，开始尝试购买金币
		public void purchaseUserGold(TradeItem item){
			string alertMsg = string.Format ("请确认此购买信息\n[ffffff][黄钻-{0}] 换取 [金币+{1}][-]", item.m_nCrystal.addUnit(), item.m_nGold.addUnit());
			// Nothing is sent unless the player confirms; the request carries only the trade id
			// under marketid.
			ConfirmWidget.query (alertMsg, delegate(bool bOK) {
				if(bOK){
					Hashtable data = new Hashtable();
					data.Add("marketid", item.m_nTradeID);
					executePurchaseGold(data);
				}
			});
		}

		private void executePurchaseGold(Hashtable data){
			sclient.send(kTradePurchase, data);
			if (loadingWidget != null) {
				loadingWidget.SetActive (true);
			}
		}

		// 点击列表的按钮，尝试下架
		private void putoffUserGold(TradeItem item){
			string alertMsg = string.Format("你确定下架此商品？");
			ConfirmWidget.query (alertMsg, delegate(bool bOK) {
				if(bOK){
					// The gold amount is saved on confirm, just before the request, so the reply
					// tip shows this item's amount.
					lSellGoldNum = item.m_nGold;
					Hashtable data = new Hashtable();
					data.Add("marketid", item.m_nTradeID);
					executePutoffGold(data);
				}
			});
		}

		private void executePutoffGold(Hashtable data){
			sclient.send(kTradePullOff, data);
			if (loadingWidget != null) {
				loadingWidget.SetActive (true);
			}
		}

		// 点击押金币卖给别的玩家
		public void selloffGold(){
			if(confirmSelloffGoldWidget != null){
				// The confirm widget receives this panel's GameObject.
				confirmSelloffGoldWidget.showConfirmSellOffWidget(gameObject);
			}
		}

		private void executeSelloffGold(Hashtable data){
			sclient.send(kTradeSell, data);
			if (loadingWidget != null) {
				loadingWidget.SetActive (true);
			}
		}

		private void purchaseUserGoldCallback(JsonData data){
			if (data == null || data ["code"] == null) {
				return;
			}
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			switch (nCode) {
			case 1:
				if(data["user"] != null){
					UserInfo user = UserInfo.getInstance();
					// On success the local UserInfo is refreshed from the returned user object
					// before the tip is shown.
					user.updateUserInfoByJson(data["user"]);
				}
				TipsWidget.showTip("购买成功!");
				break;
			// For a purchase, -98 offers to open the recharge screen instead of showing a plain
			// tip.
			case kUserTradeGoldInsufficientCredits:
				string sysMsg = string.Format("你的黄钻不足,购买失败,是否立即充值?");
				ConfirmWidget.query(sysMsg, delegate(bool bOK) {
					if(bOK){
						ShowRechargeWidget.showWidgetST();
					}
				});
				break;
			case kUserTradeGoldAlreadyGetup:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldNotForSale:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldSoldout:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldBeingGetup:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			default:break;
			}
			// Any reply with a code, including unknown codes, re-requests the current page; a
			// reply without a code returns earlier without refreshing.
			getGoldTradeList ();
		}

		private void putoffUserGoldCallback(JsonData data){
			if (data == null || data ["code"] == null) {
				return;
			}
			int nCode = ConvertUtil.ToInt32(data["code"]);
			switch (nCode) {
			// For a withdraw, -98 is reported as insufficient gold, again with the recharge offer.
			case kUserTradeGoldInsufficientCredits:
				string sysMsg = string.Format("你的金币不足,下架失败,是否立即充值?");
				ConfirmWidget.query(sysMsg, delegate(bool bOK) {
					if(bOK){
						ShowRechargeWidget.showWidgetST();
					}
				});
				break;
			case kUserTradeGoldAlreadyGetup:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldNotForSale:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldSoldout:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case kUserTradeGoldBeingGetup:
				TipsWidget.showTip("已经被别的玩家买走了，看看别的吧！");
				break;
			case 1:
				if(data["user"] != null){
					UserInfo user = UserInfo.getInstance();
					user.updateUserInfoByJson(data["user"]);
				}
				TipsWidget.showTip(string.Format("金币已成功下架,返还[fff100][金币+{0}][-]", lSellGoldNum.addUnit()));
				break;
			default:break;
			}
			getGoldTradeList ();
		}

		// 挂牌卖金币完成
		private void sellOffGoldCallback(JsonData data){
			if (data == null || data ["code"] == null) {
				return;
			}
			// 1 成功, 0 失败.-10003 操作过于频繁 -98 金币不足 -99 数据库繁忙
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			// The codes -10003, -98 and -99 listed above all fall into this single generic failure
			// tip, with no list refresh.
			if (nCode != 1) {
				TipsWidget.showTip (TipsWidget.TIPS_OPERATERFAILED);
				return;
			}

			if(data["user"] != null){
				UserInfo user = UserInfo.getInstance();
				user.updateUserInfoByJson(data["user"]);
			}
			TipsWidget.showTip ("金币已经上架，祝早日遇到买家。");
			getGoldTradeList ();
		}
	}
}
