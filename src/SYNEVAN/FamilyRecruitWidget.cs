/*
 * Shows a paged ranking of families that are recruiting, and lets the player create, quit or
 * dissolve a family, bid gold for their family's rank, and look up a family's details. Requests go
 * out through sclient. Their replies reach dataCallback, which only queues them; Update takes one
 * queued message per frame, and handleUIMessage routes it by command id to the matching callback,
 * which updates UserInfo and the UI. Family detail requests go through FamilyArenaWidget instead,
 * and their replies come straight to getFamilyInfoCallback. getFamilyRank, its callback, Timer and
 * OnDragFinished share the paging state in curPage and totalPage, and a countdown taken from the
 * server's time field reloads the first page when it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;
using SYNEVAN;
using LitJson;
namespace SYNEVAN {
/// <summary>
/// Subscriptions are made in OnEnable and undone in OnDisable, so replies reach this widget only
/// while it is active. initControl must have run before anything uses the cached controls.
/// </summary>
public class FamilyRecruitWidget :AbstractNetCallback{

	//家族招募排行榜控件
	public int rankType = YZConstant.FAMILY_TOP;//3

	/// <summary>
	/// Small indicator shown while a ranking or detail request is pending. Every use checks it for
	/// null, so it may be left unassigned.
	/// </summary>
	public GameObject loadingWidget;
	/// <summary>
	/// Blocking indicator shown while a create, quit, dissolve or bid request is pending. It is
	/// also null-checked at every use.
	/// </summary>
	public GameObject fullscreenloadingWidget;
	public TipsScript tipsScript;
	public RechargeMgr rechargeMgr;
	public FamilyIntroWidget familyIntroWidget;
	/// <summary>
	/// Activated by checkNext and by confirming a successful bid, after this widget has dropped its
	/// network subscriptions.
	/// </summary>
	public FamilyBidWidget familyBidWidget;

	//自己家族排名信息
	private FamilyRankInfo myFamilyRankInfo = new FamilyRankInfo();
	//家族排行榜数据列表
	private List<FamilyRankInfo> familyRankInfoList = new List<FamilyRankInfo>();
	//家族列表项模板
	private GameObject familyRankItem;
	//家族列表项父节点
	private GameObject grid;
	//右侧滚动条
	private UIScrollBar scrollbar;
	//相应按键
	private UIButton btnCreateFamily;
	private UIButton btnResearch;
	private UIButton btnCheckNext;
	//出价按键
	private UIButton btnBid;
	//无家族排行显示
	private GameObject noFamilyRecruitTips;
	private UILabel labTime;
	//控件是否初始化
	private bool bInitControl = false;
	/// <summary>
	/// Seconds left on the countdown. The ranking reply's time field sets it, and Timer decrements
	/// it once a second.
	/// </summary>
	private int iTime;
	//消息队列
	private List<Message> messageList = new List<Message>();
	/// <summary>
	/// Guards addDelegate and removeDelegate so the events are subscribed at most once and a second
	/// unsubscribe does nothing.
	/// </summary>
	private bool bInitDelegate;
	private UIScrollView scrollView;

	/// <summary>
	/// curPage is the last page requested. getFamilyRank increments it before sending, so a value
	/// of 0 means the next request asks for page 1.
	/// </summary>
	int curPage = 0 ;  //当前请求的页数
	/// <summary>
	/// Starts at 1 so the first request is capped at page 1 until a reply's tp field gives the real
	/// page count.
	/// </summary>
	int totalPage = 1;  //当前总页数


	//添加网络请求回调
	void addDelegate(){
		// Subscribes only once per enable cycle, and initNetWork runs before the sclient events
		// are touched.
		if(!bInitDelegate){
			initNetWork();
			Constant.callBack_Connect+=connectCallback;
			Constant.callBack_Disconnect+=disconnectCallback;
			// All five server replies share dataCallback, which filters them by command id.
			sclient.CallBack_Family_Recruit_Rank_Event +=dataCallback;
			sclient.CallBack_Create_Family_Event +=dataCallback;
			sclient.CallBack_Quit_Family_Event +=dataCallback;
			sclient.CallBack_Bid_For_Family_Event +=dataCallback;
			sclient.CallBack_Dissolution_Event+=dataCallback;
			bInitDelegate = true;
		}
	}

	void removeDelegate(){
		// Also called from checkNext and from the bid confirmation while the widget stays enabled.
		// The flag then turns the later call from OnDisable into a no-op.
		if(bInitDelegate){
			Constant.callBack_Connect-=connectCallback;
			Constant.callBack_Disconnect-=disconnectCallback;
			sclient.CallBack_Family_Recruit_Rank_Event -=dataCallback;
			sclient.CallBack_Create_Family_Event -=dataCallback;
			sclient.CallBack_Quit_Family_Event -=dataCallback;
			sclient.CallBack_Bid_For_Family_Event -=dataCallback;
			sclient.CallBack_Dissolution_Event-=dataCallback;
			bInitDelegate = false;
		}
	}


	//初始化家族信息列表排行控件
	//当点击到家族信息页面时再显示，请求数据
	void initControl(){
		// Paths are relative to this widget's transform. The item template found here is cloned
		// into Grid once for each ranked family.
		grid = Extends.findGameObject(this.transform,"Scroll View/Grid");
		familyRankItem = Extends.findGameObject(this.transform,"Scroll View/family_rank_item");
		scrollbar = Extends.findComponent<UIScrollBar>(this.transform,"scrollbar");

		btnCreateFamily = Extends.findComponent<UIButton>(this.transform,"content_bg/head_bg/btnCreate");
		btnResearch = Extends.findComponent<UIButton>(this.transform,"bottom_bg/btnResearch");
		btnCheckNext = Extends.findComponent<UIButton>(this.transform,"bottom_bg/btnCheckNext");
		btnBid = Extends.findComponent<UIButton>(this.transform,"bottom_bg/btnBid");
		labTime = Extends.findComponent<UILabel>(this.transform,"bottom_bg/countDownTime");
		noFamilyRecruitTips = Extends.findGameObject(this.transform,"no_family_recruit_tips");
		scrollView = Extends.findComponent<UIScrollView>(this.transform,"Scroll View");

		// NGUI resolves these delegates by method name on this component, so renaming
		// createFamily, research, checkNext or bid stops the buttons from working.
		EventDelegate eventDelegate = new EventDelegate(this,"createFamily");
		btnCreateFamily.onClick.Add(eventDelegate);

		EventDelegate eventDelegate1 = new EventDelegate(this,"research");
		btnResearch.onClick.Add(eventDelegate1);

		EventDelegate eventDelegate2 = new EventDelegate(this,"checkNext");
		btnCheckNext.onClick.Add(eventDelegate2);

		EventDelegate eventDelegate3 = new EventDelegate(this,"bid");
		btnBid.onClick.Add(eventDelegate3);

		// The bid button is shown only when the player's family ID is not 0. familyIDChangeEvent
		// repeats this check when the ID changes.
		if(UserInfo.getInstance().getFamilyID() != 0){
			btnBid.gameObject.SetActive(true);
		}else{
			btnBid.gameObject.SetActive(false);
		}

		labTime.text = "00:00:00";
	}

	/// <summary>
	/// 当家族id变化时重新请求排行榜
	/// </summary>
	public void familyIDChangeEvent(){
		// Registered with UserInfo for kFamilyIDChange in OnEnable. getFamilyRank advances
		// curPage, so this refresh asks for the next page (capped at totalPage) rather than
		// restarting at page 1.
		if(UserInfo.getInstance().getFamilyID() != 0){
			btnBid.gameObject.SetActive(true);
		}else{
			btnBid.gameObject.SetActive(false);
		}
		getFamilyRank();
	}

	/// <summary>
	/// 申请家族状态改变
	/// </summary>
	/// <param name="iApplyFID">申请的家族id</param>
	public void familyApplyStatusChangeEvent(long iApplyFID){
		// Every child of grid is expected to carry a FamilyRankItem, and each item decides how to
		// show its button for the given applied family ID.
		int iCount = grid.transform.childCount;
		for(int i=0;i<iCount;i++){
			Transform item = grid.transform.GetChild(i);
			item.gameObject.GetComponent<FamilyRankItem>().updateBtn(iApplyFID);
		}
	}

	void OnEnable(){
		addDelegate();
		// Controls are looked up and wired to their buttons only on the first enable.
		if(!bInitControl){
			initControl();
			bInitControl = true;
		}

		// Ranking state and the shown items are reset on every enable, so a reopened widget starts
		// with an empty list.
		myFamilyRankInfo = new FamilyRankInfo();
		familyRankInfoList.Clear();

		clearList();
		//0.5秒后请求数据
		Invoke("getFamilyRank",0.5f);

		UserInfo.addEventListener(UserInfoEvent.kFamilyIDChange,familyIDChangeEvent);
		FamilyArenaWidget.addNetworkDelegate(YZConstant.FAMILY_INFO_GET,getFamilyInfoCallback);

		// Added again on every enable because OnDragFinished removes itself once the last page has
		// been reached.
		scrollView.onDragFinished += OnDragFinished;
		 // Resetting the paging after scheduling the request is fine, because getFamilyRank runs
		 // 0.5 seconds later and then asks for page 1.
		 curPage = 0;
		 totalPage = 1 ;
		 scrollbar.value = 0;
	}

	void OnDisable(){
		// Stops a pending first request and the countdown so that neither runs while the widget is
		// hidden.
		CancelInvoke("getFamilyRank");
		CancelInvoke("Timer");
		removeDelegate();

		if(loadingWidget!= null){
			loadingWidget.SetActive(false);
		}
		if(fullscreenloadingWidget!= null){
			fullscreenloadingWidget.SetActive(false);
		}

		UserInfo.removeEventListener(UserInfoEvent.kFamilyIDChange,familyIDChangeEvent);

		FamilyArenaWidget.removeNetworkDelegate(YZConstant.FAMILY_INFO_GET,getFamilyInfoCallback);


		scrollView.onDragFinished -= OnDragFinished;
	}

	void Update () {
		//处理主线程消息队列
		if(messageList.Count>0){
			// Only the oldest message is handled each frame, so a burst of replies is drained over
			// several frames.
			Message msg = messageList[0];
			handleUIMessage(msg);
			messageList.Remove(msg);
		}
	}

	//倒计时计时器
	void Timer()
	{
		// Example: with iTime at 3725, the decrement gives 3724, shown as 01:02:04 (3724/3600 = 1,
		// 3724%3600 = 124, 124/60 = 2, 124%60 = 4).
		iTime--;
		if(iTime >=0)
		{
			labTime.text =  string.Format("{0:00}:{1:00}:{2:00}",iTime/3600,(iTime%3600)/60,(iTime%3600)%60);
			}else{
			// Once the countdown passes zero, the timer stops and curPage goes back to 0.
			// getFamilyRank then asks for page 1, and its callback clears the list.
			CancelInvoke("Timer");
			curPage = 0;
			getFamilyRank();
		}
	}

	//获取家族排行榜信息
	void getFamilyRank(){
		// Example: with totalPage 3 and curPage 2, this requests page 3. A further call stays at
		// page 3, because the value is capped at totalPage.
		curPage++;
		if(curPage >= totalPage)
		{
			curPage = totalPage;
		}
		Hashtable value = new Hashtable();
		value.Add("pi",curPage); //分页显示  当前家族排名显示支持分页返回  pi（1） pagesize（20）
		value.Add("pagesize",20);
		value.Add("state",0);
		value.Add("uid",UserInfo.getInstance().getUserId());
		sclient.send(YZConstant.FAMILY_RECRUIT_RANK,value);

		if(loadingWidget!= null){
			loadingWidget.SetActive(true);
		}
	}

	//为家族出价
	void bidForFamily(string value){
		// Empty input and non-numeric input each show a tip and send nothing.
		if(!string.IsNullOrEmpty(value)){
			int gold = 0;
			if(int.TryParse(value, out gold)){
				Hashtable param = new Hashtable();
				param.Add("uid",UserInfo.getInstance().getUserId());
				param.Add("fid",UserInfo.getInstance().getFamilyID());
				// TryParse only validates the input; the gold field carries the original string,
				// not the parsed number.
				param.Add("gold",value);
				sclient.send(YZConstant.BID_FOR_FAMILY,param);

				if(fullscreenloadingWidget!= null){
					fullscreenloadingWidget.SetActive(true);
				}

			}else{
				TipsWidget.showTip("只能输入数字");
			}
		}else{
			TipsWidget.showTip("请输入金额");
		}
	}


	//是否解散家族
	void dissolutioinFamily(){
		// Sends the same dissolution request as the two-argument overload below.
		Hashtable value = new Hashtable();
		value.Add("fid",UserInfo.getInstance().getFamilyID());
		value.Add("headuid",UserInfo.getInstance().getUserId());
		sclient.send(YZConstant.DISSOLUTION_FAMILY,value);
		
		if(fullscreenloadingWidget!= null){
			fullscreenloadingWidget.SetActive(true);
		}
	}

	//是否解散家族
	void dissolutioinFamily(bool yes,object o){
		// This overload fits the confirm callback that createFamily passes to tipsScript.confirm.
		// It ignores both arguments and always sends the request.
		Hashtable value = new Hashtable();
		value.Add("headuid",UserInfo.getInstance().getUserId());
		value.Add("fid",UserInfo.getInstance().getFamilyID());
		sclient.send(YZConstant.DISSOLUTION_FAMILY,value);
		
		if(fullscreenloadingWidget!= null){
			fullscreenloadingWidget.SetActive(true);
		}
	}

	//处理网络消息
	void handleUIMessage(Message msg){
		// Each reply hides the indicator its request showed: the small one for the ranking, the
		// full-screen one for the other four.
		switch (msg.cid) {
		case YZConstant.FAMILY_RECRUIT_RANK :
			YZDebug.Log ("get family recruit rank call back");
			getFamilyRankCallback (msg.getJData ());

			if(loadingWidget!= null){
				loadingWidget.SetActive(false);
			}
			break;        
		case YZConstant.CREATE_FAMILY:
			YZDebug.Log("create family call back");
			createFamilyCallback(msg.getJData());

			if(fullscreenloadingWidget!= null){
				fullscreenloadingWidget.SetActive(false);
			}
			break;
		case YZConstant.QUIT_FAMILY:
			YZDebug.Log("quit family call back");
			quitFamilyCallback(msg.getJData());
			
			if(fullscreenloadingWidget!= null){
				fullscreenloadingWidget.SetActive(false);
			}
			break;
		case YZConstant.BID_FOR_FAMILY:
			YZDebug.Log("bid for family call back");
			bidForFamilyCallback(msg.getJData());
			
			if(fullscreenloadingWidget!= null){
				fullscreenloadingWidget.SetActive(false);
			}
			break;
		case YZConstant.DISSOLUTION_FAMILY:
			YZDebug.Log ("siddolution family call back");
			dissolutionFamilyCallback(msg.getJData());
			if(fullscreenloadingWidget!= null){
				fullscreenloadingWidget.SetActive(false);
			}
			break;
		default:
			break;
		}
	}
	//解散家族回调
	void dissolutionFamilyCallback(JsonData data){
		if(data == null){
			return;
		}
		// A reply without a code is ignored and changes no state.
		if(data["code"] == null){
			return;
		}
		int iCode = ConvertUtil.ToInt32(data["code"]);
		switch(iCode){
		case YZConstant.SUCCEED:
			tipsScript.show("解散家族成功",null);
			UserInfo.getInstance().setFamilyID(0);
			UserInfo.getInstance().setFamilyStatus((int)FamilyStatusEntity.NO_FAMILY);

			//清空保存家族申请数据
			long iUID = UserInfo.getInstance().getUserId();
			// After leaving the family, the family chat, broadcast and apply rows stored locally
			// for this user are deleted in one batch of statements.
			string sql = string.Format("delete from family_chat where ownid = {0};\r\n",iUID);
			sql += string.Format("delete from family_broadcast where ownid = {0};\r\n",iUID);
			sql += string.Format("delete from family_apply where ownid = {0};\r\n",iUID);
			YZAccessDB.QueryConfig(sql,null);

			break;
		case YZConstant.DB_UPDATE_ERROR:
			tipsScript.show("处理失败",null);
			break;
		case YZConstant.ERROR_PARAM:
			tipsScript.show("参数错误",null);
			break;
		case YZConstant.ERROR_NO_RIGHT:
			tipsScript.show("没有权限",null);
			break;
		case YZConstant.FAMILY_IS_NOT_EXIST:
			tipsScript.show("家族不存在",null);
			break;
		case YZConstant.USER_DONT_HAVE_FAMILY:
			tipsScript.show("用户没有家族",null);
			break;
		default:
			break;
		}
	}

	//出价回调
	void bidForFamilyCallback(JsonData data){
		if(data == null){
			return;
		}
		if(data["code"] == null){
			return;
		}
		int iCode = ConvertUtil.ToInt32(data["code"]);
		switch(iCode){
		case YZConstant.SUCCEED:
			//更新金币
			if(data["user"] != null){
				JsonData users = data["user"];
				if(users["gold"] != null){
					// The bid reply carries the player's gold after the bid, and that value
					// replaces the cached carried gold.
					UserInfo.getInstance().setGoldCoinsCarry(ConvertUtil.ToInt64(users["gold"]));
				}
			}

			tipsScript.closeTips();

			// When the dialog callback receives true, the widget switches to familyBidWidget the
			// same way checkNext does, dropping its network subscriptions first.
			ConfirmWidget.query("出价成功","确定","查看下期",delegate(bool bOk){
				if(bOk){
					removeDelegate();
					FamilyArenaWidget.removeNetworkDelegate(YZConstant.FAMILY_INFO_GET,getFamilyInfoCallback);
					familyBidWidget.gameObject.SetActive(true);
					tipsScript.closeTips();
				}
			});


			break;
		case YZConstant.USER_DONT_HAVE_FAMILY:
			tipsScript.show("用户没有家族",null);
			break;
		case YZConstant.FAMILY_IS_NOT_EXIST:
			tipsScript.show("该家族不存在",null);
			break;
		case (int)FamilyError.kNoGold:
			tipsScript.show("金币不足",null);
			break;
		case YZConstant.FAMILY_RECRUIT_CLOSE:
			tipsScript.show("招募关闭",null);
			break;
		default:
			break;
		}

	}

	//家族排行榜回调
	void getFamilyRankCallback(JsonData data){
		if(data == null){
			return;
		}
		if(data["code"] == null){
			return;
		}
		int code = ConvertUtil.ToInt32(data["code"]);
		// Any code other than 1 leaves the list, the countdown and the paging untouched.
		if(code != 1){
			return;
		}
		// Only a reply for page 1 replaces the shown items; later pages are appended below the
		// ones already there.
		if(curPage <= 1)
		{
			clearList();
		}
		// The list and the own-family entry are reset here but not refilled by this method; only
		// saveInfoToList adds to them.
		familyRankInfoList.Clear();
		myFamilyRankInfo = new FamilyRankInfo();

		if(data["time"] != null){
			// Any running countdown restarts from the server's value, first ticking after 1 second
			// and then every second.
			CancelInvoke("Timer");
			iTime = ConvertUtil.ToInt32(data["time"]);
			InvokeRepeating("Timer",1,1);
		}

		if(data["tp"]!=null)
		{
			// totalPage bounds both getFamilyRank's page cap and OnDragFinished's decision to load
			// more.
			totalPage = ConvertUtil.ToInt32(data["tp"]);
		}

		if(data["results"] == null || data["results"].Count == 0){
			noFamilyRecruitTips.SetActive(true);
		}else{
			noFamilyRecruitTips.SetActive(false);
			JsonData recruits = data["results"];
			for(int i=0;i<recruits.Count;i++){
				FamilyRankInfo info = null;
				parseFamilyRankInfo(recruits[i],out info);
				// Each entry gets a fresh clone of the template as a child of grid, and the clone
				// is given this widget's GameObject.
				GameObject recuritItem = grid.AddChild(familyRankItem);
				FamilyRankItem fri = recuritItem.GetComponent<FamilyRankItem>();
				fri.setItemInfo(info,gameObject);
			}
			// Layout is refreshed once, after all new items have been added.
			flushRecruit();
			if(curPage <= 1)
			{
				scrollbar.value = 0;
			}
		}

		if(rankType == YZConstant.FAMILY_TOP ){
			if(labTime!= null && data["time"] != null){
				// For FAMILY_TOP the countdown is set again from the same time field; for other
				// rank types it keeps the value set above.
				iTime = ConvertUtil.ToInt32(data["time"]);
			}
		}

	}

	/// <summary>
	/// 刷新招募排行
	/// </summary>
	void flushRecruit(){
		// Repositions the items now and again on NGUI's next update, then recalculates the
		// scrollbars of the scroll view that is grid's parent.
		grid.GetComponent<UIGrid>().Reposition();
		grid.GetComponent<UIGrid>().repositionNow = true;
		NGUITools.SetDirty(grid);
		grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
	}

	/// <summary>
	/// 清除家族招募排行
	/// </summary>
	void clearList(){
		if(grid != null){
			int count = grid.transform.childCount;
			for (int i=0;i<count;i++){
				Transform child = grid.transform.GetChild (i);
				// Destroy takes effect only at the end of the frame, so DetachChildren empties
				// grid at once and keeps the later Reposition and childCount from seeing the old
				// items.
				GameObject.Destroy (child.gameObject);
			}
			grid.transform.DetachChildren();
		}
	}

	void parseFamilyRankInfo(JsonData data,out FamilyRankInfo info){
		info = new FamilyRankInfo();
		// A null or empty entry gives null rather than an empty object. Fields missing from the
		// entry keep the defaults of FamilyRankInfo.
		if((data == null) || data.Count == 0){
			info = null;
			return;
		}

		//parse 
		if(data["id"] != null){
			info.iFamilyID = ConvertUtil.ToInt64(data["id"]);
		}
		if(data["fname"] != null){
			info.sFamilyName = ConvertUtil.ToString(data["fname"]);
		}
		if(data["level"] != null){
			info.iFamilyLevel = ConvertUtil.ToInt32(data["level"]);
		}
		if(data["size"] != null){
			info.iSize = ConvertUtil.ToInt32(data["size"]);
		}
		if(data["realsize"] != null){
			info.iRealSize = ConvertUtil.ToInt32(data["realsize"]);
		}
		if(data["headuid"] != null){
			info.iPatriarchID = ConvertUtil.ToInt32(data["headuid"]);
		}
		if(data["descript"] != null){
			info.sManifesto = ConvertUtil.ToString(data["descript"]);
		}
		if(data["headname"] != null){
			info.sPatriarchName = ConvertUtil.ToString(data["headname"]);
		}
		if(data["viplevel"] != null){
			info.iPatriarchVip = ConvertUtil.ToInt32(data["viplevel"]);
		}
		if(data["color"] != null){
			info.sPatriarchNameColor = ConvertUtil.ToString(data["color"]);
		}
		if(data["applyfid"] != null){
			info.applyFId = ConvertUtil.ToInt32(data["applyfid"]);
		}

	}


	public void dataCallback(Message msg){
		switch (msg.cid) {
		case YZConstant.FAMILY_RECRUIT_RANK:
		case YZConstant.CREATE_FAMILY :
		case YZConstant.QUIT_FAMILY :
		case YZConstant.BID_FOR_FAMILY :
		case YZConstant.DISSOLUTION_FAMILY :
			// Only these five command ids are queued and any other is dropped. The work is left to
			// Update rather than done in this callback.
			messageList.Add(msg);
			break;
		}
	}

	public override void netError(){

	}

	public void connectCallback(bool success, Erro_Socket error, string exception){
	}

	public void disconnectCallback(bool success, Erro_Socket error, string exeption){
	}
	//getter / setter
	public List<FamilyRankInfo> getFamilyRankInfoList(){
		// Returns the live list rather than a copy, so callers see later clears.
		return this.familyRankInfoList;
	}

	public void setGamilyRankInfoList(List<FamilyRankInfo> familyRankInfoList){
		this.familyRankInfoList = familyRankInfoList;
	}

	public FamilyRankInfo getMyFamilyRankInfo(){
		return this.myFamilyRankInfo;
	}

	public void setMyFamilyRankInfo(FamilyRankInfo myFamilyRankInfo){
		this.myFamilyRankInfo = myFamilyRankInfo;
	}

	public void saveInfoToList(FamilyRankInfo info){
		FamilyRankInfo fri = info;
		// Both branches split entries the same way: the player's own family goes to
		// myFamilyRankInfo, and every other family is appended to the list. Any other rankType
		// stores nothing.
		if(this.rankType == YZConstant.FAMILY_DAY || this.rankType == YZConstant.FAMILY_CURRENT_ALL){
			if(UserInfo.getInstance().getFamilyID() == fri.iFamilyID){
				this.myFamilyRankInfo = fri; 
			}else{
				familyRankInfoList.Add(fri);
			}
		}else if(this.rankType == YZConstant.FAMILY_TOP){
			if(UserInfo.getInstance().getFamilyID() == fri.iFamilyID){
				myFamilyRankInfo = fri;
			}else{
				familyRankInfoList.Add(fri);
			}
		}
	}

	//创建家族
	public void createFamily(){
		// A player already in a family must leave it first. A player whose status is HAS_FAMILY is
		// offered dissolution, and anyone else is offered quitting.
		if(UserInfo.getInstance().getFamilyID() != 0){
			if(UserInfo.getInstance().getFamilyStatus() == (int)FamilyStatusEntity.HAS_FAMILY){
				tipsScript.confirm("您已经创建了其他家族，如需另立门户，请先解散家族。","取消","解散家族",dissolutioinFamily);
				return;
			}else{
				tipsScript.confirm("您已经加入其他家族，如需另立门户，请先退出家族。","取消","退出家族",quitFamily);
				return;
			}
		}
		tipsScript.showLIptRBut("请给你的家族取名，6个字内", "提示：成为族长要求VIP6以上；创建需支付300黄钻","创建",false,createFamilyBtnCallback);
	}

	void createFamilyBtnCallback(string value){
		// Only emptiness is checked here. Illegal, over-long or duplicate names come back as reply
		// codes handled in createFamilyCallback.
		if(string.IsNullOrEmpty(value)){
			TipsWidget.showTip("请输入家族名");
		}else{
			Hashtable param = new Hashtable();
			param.Add("headuid",UserInfo.getInstance().getUserId());
			param.Add("fname",value);
			sclient.send(YZConstant.CREATE_FAMILY,param);		

			if(fullscreenloadingWidget!= null){
				fullscreenloadingWidget.SetActive(true);
			}
		}

	}

	//创建家族回调
	private void createFamilyCallback(JsonData data){
		if(data == null){
			return;
		}
		if(data["code"] == null){
			return;
		}
		int code = ConvertUtil.ToInt32(data["code"]);
		switch (code) {
		case YZConstant.SUCCEED :
			// fname stays empty if the reply omits it, and the success message then shows an empty
			// name.
			string fname = string.Empty;
			if(data["fname"] != null){
				fname = ConvertUtil.ToString(data["fname"]);
			}

			if(data["user"] != null){
				JsonData user = data["user"];
				if(user["gold"]!= null){
					UserInfo.getInstance().setGoldCoinsCarry(ConvertUtil.ToInt64(user["gold"]));
				}
				if(user["crystal"]!= null){
					UserInfo.getInstance().setCrystals(ConvertUtil.ToInt64(user["crystal"]));
				}
				if(user["score"]!= null){
					UserInfo.getInstance().setPoints(ConvertUtil.ToInt64(user["score"]));
				}
			}

			if(data["fid"] != null){
				UserInfo.getInstance().setFamilyID(ConvertUtil.ToInt64(data["fid"]));
			}

			UserInfo.getInstance().setFamilyStatus((int)FamilyStatusEntity.HAS_FAMILY);

			tipsScript.show("恭喜！你已经成功创建[ffe92d]"+fname+"[-]家族。\n你已经成为族长，现在可以开始家族招募了！\n另获得5个开除卡奖励（开除卡可以开除族里的人）",
			                "知道了",null);
			break;
		case YZConstant.ERROR_PARAM:
			TipsWidget.showTip("参数错误");
			break;
		case YZConstant.FAMILY_NAME_ERRO:
			// Name errors go to the tip line of the input panel, which is still open, so the
			// player can retry without reopening it.
			tipsScript.setLIptRButPanelTips("您的家族名中包含非法字符");
			break;
		case YZConstant.VIP_LOW:
			tipsScript.show("您还没有达到VIP6，无法创建家族，是否前去充值？","充值",rechargeMgr.show);
			break;
		case -98:
			tipsScript.show("您的黄钻余额少于300，无法创建家族，是否进入充值界面？","充值",rechargeMgr.show);
			break;
		case YZConstant.FAMILY_NAME_EXIST:
			tipsScript.setLIptRButPanelTips("已有家族取了这个名称，请换一个。");
			break;
		case YZConstant.FAMILY_NAME_LONG:
			tipsScript.setLIptRButPanelTips("家族名过长，家族名不能超过6个字");
			break;
		case YZConstant.FAMILY_NAME_REPEAT:
			tipsScript.setLIptRButPanelTips("已有家族用了这个前缀，请换一个。");
			break;
		case YZConstant.CAN_NOT_CREATE_THIS_FAMILY:
			tipsScript.show("抱歉！你已经创建了其他家族\n每人只能创建一个家族哦！","知道了",null);
			break;
		}
	}

	//退出家族
	private void quitFamily(bool yes , object go){
		// Sends the same request as quitFamilyNoP. This signature fits tipsScript.confirm, and
		// both arguments are ignored.
		Hashtable param = new Hashtable();
		param.Add("fid",UserInfo.getInstance().getFamilyID());
		param.Add("uid",UserInfo.getInstance().getUserId());
		sclient.send(YZConstant.QUIT_FAMILY,param);
		
		if(fullscreenloadingWidget!= null){
			fullscreenloadingWidget.SetActive(true);
		}
	}

	//退出家族
	private void quitFamilyNoP(){
		Hashtable param = new Hashtable();
		param.Add("fid",UserInfo.getInstance().getFamilyID());
		param.Add("uid",UserInfo.getInstance().getUserId());
		sclient.send(YZConstant.QUIT_FAMILY,param);
		
		if(fullscreenloadingWidget!= null){
			fullscreenloadingWidget.SetActive(true);
		}
	}

	//退出家族回调
	private void quitFamilyCallback(JsonData data){
		if(data == null){
			return;
		}
		if(data["code"] == null){
			return;
		}
		int code = ConvertUtil.ToInt32(data["code"]);
		switch (code) {
		case YZConstant.SUCCEED :
			// On success the family ID is cleared, and the same local rows as after a dissolution
			// are removed.
			UserInfo.getInstance().setFamilyID(0);
			UserInfo.getInstance().setFamilyStatus((int)FamilyStatusEntity.NO_FAMILY);

			//清空保存家族申请数据
			long iUID = UserInfo.getInstance().getUserId();
			string sql = string.Format("delete from family_chat where ownid = {0};\r\n",iUID);
			sql += string.Format("delete from family_broadcast where ownid = {0};\r\n",iUID);
			sql += string.Format("delete from family_apply where ownid = {0};\r\n",iUID);
			YZAccessDB.QueryConfig(sql,null);

			TipsWidget.showTip("退出家族成功");
			break;
		case YZConstant.ERROR_PARAM:
			TipsWidget.showTip("参数错误");
			break;
		case YZConstant.FAMILY_IS_NOT_EXIST:
			TipsWidget.showTip("家族不存在");
			break;
		case YZConstant.Quit_FAMILY_FAILED:
			TipsWidget.showTip("退出家族失败");
			break;
		}
	}

	/**家族详情回调**/
	private void getFamilyInfoCallback(JsonData data){
		// Hidden before any check, so the indicator shown by a detail request does not stay up
		// even when the reply is null or has no code.
		if(loadingWidget!= null){
			loadingWidget.SetActive(false);
		}
		if(data == null){
			return;
		}
		if(data["code"] == null){
			return;
		}
		int code = ConvertUtil.ToInt32(data["code"]);
		if(code == YZConstant.SUCCEED){
			// The raw reply is passed to familyIntroWidget together with this widget's GameObject.
			familyIntroWidget.setFamilyIntroInfo(data,gameObject);
		}else if(code == YZConstant.ERROR_PARAM){
			ConfirmWidget.confirm("参数错误");
		}else if(code == YZConstant.FAMILY_IS_NOT_EXIST){
			ConfirmWidget.confirm("家族不存在");
		}
	}
	/**显示家族详情**/
	private void showFamilyIntroWidget(long iFamilyId){
		Hashtable ht = new Hashtable();
		ht.Add("fid",iFamilyId);
		ht.Add("uid",UserInfo.getInstance().getUserId());
		FamilyArenaWidget.sendNetworkCmd(YZConstant.FAMILY_INFO_GET,ht);

		if(loadingWidget!= null){
			loadingWidget.SetActive(true);
		}
	}

	/**显示家族详情**/
	private void showFamilyIntroWidget(string sFamilyId){
		// The ID comes from the search box opened by research and is sent as the typed string.
		if(sFamilyId == string.Empty){
			TipsWidget.showTip("请输入要搜索的家族编号");
			return;
		}
		Hashtable ht = new Hashtable();
		ht.Add("fid",sFamilyId);
		ht.Add("uid",UserInfo.getInstance().getUserId());
		FamilyArenaWidget.sendNetworkCmd(YZConstant.FAMILY_INFO_GET,ht);

		if(loadingWidget!= null){
			loadingWidget.SetActive(true);
		}

		// The input panel is closed only after the request has been sent.
		tipsScript.closeTips();
	}


	private void research (){
		// UIInput.Validation.Integer limits the search box to integer input.
		tipsScript.showLIptRBut("请输入您要加入的家族编号",string.Empty,"搜索家族",false,
		                        showFamilyIntroWidget,9,UIInput.Validation.Integer);
	}

	private void checkNext(){
		// Unsubscribing first keeps ranking and detail replies away from this widget while the bid
		// widget is open.
		removeDelegate();
		FamilyArenaWidget.removeNetworkDelegate(YZConstant.FAMILY_INFO_GET,getFamilyInfoCallback);
		familyBidWidget.gameObject.SetActive(true);
	}

	private void bid(){
		tipsScript.showLIptRBut("请输入金额","提示：为家族招募（出价越多，排名越靠前）","确认出价",false,
		                        bidForFamily,0,UIInput.Validation.Integer);
	}

	private void OnDragFinished()
	{
		scrollView.UpdateScrollbars(true);
		// A vertical constrain offset of 1 or less is taken to mean the list has been dragged to
		// its end.
		UnityEngine.Vector3 v3_pannel = scrollView.panel.CalculateConstrainOffset(scrollView.bounds.min,scrollView.bounds.min);
		if(v3_pannel.y <= 1)
		{
			if(curPage >= totalPage)
			{
				// At the last page the handler removes itself, so no further page is requested
				// until OnEnable adds it again.
				scrollView.onDragFinished -= OnDragFinished;
			}
			else
			{
				getFamilyRank();
			}
		}
	}

	/**获取家族详情**/
	public void showFamilyInfo(long familyId){
		// Sends the same request as showFamilyIntroWidget(long) but is public, and the reply
		// arrives in getFamilyInfoCallback.
		Hashtable ht = new Hashtable();
		ht.Add("fid",familyId);
		ht.Add("uid",UserInfo.getInstance().getUserId());
		FamilyArenaWidget.sendNetworkCmd(YZConstant.FAMILY_INFO_GET,ht);

		if(loadingWidget!= null){
			loadingWidget.SetActive(true);
		}
	}
}
}
