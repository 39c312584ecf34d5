/*
 * Drives the gifting panel in one of two modes, chosen before it is shown: style 1 gives one
 * driver to many checked friends, and style 2 gives several checked drivers to one friend.
 * Enabling the panel subscribes to the socket events and, half a second later, requests either the
 * friend list (7008) or the driver shop list (7001). dataCallback queues the replies, and Update
 * handles them one per frame, filling the grid with GiveItemScript rows. Row toggles feed
 * updateTotalCost and selectAll, and give gathers the checked rows into a 7006 request. Disabling
 * clears the rows, cancels pending requests and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using YZSocket;
using SYNEVAN;

public class GiveWidgetScript :AbstractNetCallback{
	public GameObject grid;
	public GameObject item;
	/// <summary>
	/// Makes addDelegate subscribe at most once and removeDelegate unsubscribe only what was
	/// subscribed.
	/// </summary>
	private bool bInitDelegate = false;
	public GameObject loadingWidget;
	public UIScrollBar scrollbar;

	/// <summary>
	/// Replies queued by dataCallback and drained by Update, oldest first, one per frame.
	/// </summary>
	private List<Message> messageList = new List<Message>();

	/// <summary>
	/// 1 means one driver to many friends, and 2 means many drivers to one friend. OnEnable,
	/// updateTotalCost, give and selectAll all branch on it.
	/// </summary>
	private int iStyle = 1;
	/// <summary>
	/// The driver being given in style 1, set by giveDriver(DriverShopInfo). Style 1 code reads its
	/// state, remaining count, price and ID.
	/// </summary>
	private DriverShopInfo m_oDriverItemInfo;
	/// <summary>
	/// The friend receiving the gift in style 2, set by giveWhichDriver.
	/// </summary>
	private long lUserID;
	/// <summary>
	/// Which shop page the next 7001 request asks for. It starts at 0, moves to 1 after the first
	/// reply and goes back to 0 after the second.
	/// </summary>
	private int iDriverLimit;

	public GameObject noFriend;
	public GameObject friend;
	public GameObject driver;

	public UIToggle togSelectAll;
	public UILabel labTotalCost;

	public UIWidget widget;

	// Use this for initialization
	void Start () {
	}

	public int getStyle(){
		return this.iStyle;
	}

	public void setStyle(int iStyle){
		this.iStyle = iStyle;
	}
	
	private void addDelegate()
	{
		if (!bInitDelegate) {
			initNetWork ();
			Constant.callBack_Connect += connectCallback;
			Constant.callBack_Disconnect += disconnectCallback;
			sclient.CallBack_Give_Driver_Friend_List_Event += dataCallback;
			sclient.CallBack_Give_Driver_Event += dataCallback;
			sclient.CallBack_Driver_Shop_Event += dataCallback;
			bInitDelegate = true;
		}
	}

	private void removeDelegate()
	{
		if (bInitDelegate) {
			Constant.callBack_Connect -= connectCallback;
			Constant.callBack_Disconnect -= disconnectCallback;
			sclient.CallBack_Give_Driver_Friend_List_Event -= dataCallback;
			sclient.CallBack_Give_Driver_Event -= dataCallback;
			sclient.CallBack_Driver_Shop_Event -= dataCallback;
			bInitDelegate = false;
		}
	}

	void OnEnable() //当该函数运行的时候意味着这个wedget被激活了
	{
		InitData ();
		addDelegate ();
		// Style 1 insets the panel 611 units from each side, so it is narrower than style 2 at
		// 435. The request is delayed with Invoke so that OnDisable can cancel it by name.
		if (iStyle == 1) {
			friend.SetActive(true);
			driver.SetActive(false);
			widget.leftAnchor.Set(0f, 611f);
			widget.rightAnchor.Set(1f, -611f);
			Invoke ("getFriendList", 0.5f);
		} else if (iStyle == 2) {
			friend.SetActive(false);
			driver.SetActive(true);
			widget.leftAnchor.Set(0f,435f);
			widget.rightAnchor.Set(1f,-435f);
			Invoke ("getDriverShopList", 0.5f);
		}
	}

	void InitData(){
		noFriend.SetActive (false);
		// Unchecks select-all so a reopened panel does not show a stale selection.
		togSelectAll.value = false;
	}

	void OnDisable()  //当该函数运行的时候意味着这个wedget关闭了
	{
		clearList ();
		// Cancels a request still waiting on its half-second delay, so no list is fetched for a
		// closed panel.
		CancelInvoke ("getFriendList");
		CancelInvoke ("getDriverShopList");
		removeDelegate ();
		if (loadingWidget != null) {
			loadingWidget.SetActive (false);
		}
	}

	void Update () {
		// The front message is removed only after it has been handled.
		if (0 < messageList.Count) {
			Message msg = messageList [0];
			handleUIMessage (msg);
			messageList.Remove (msg);
		}
	}

	private void getFriendList(){
		Hashtable param = new Hashtable ();
		param.Add("uid",UserInfo.getInstance().getUserId());
		sclient.send (7008, param);
		if(loadingWidget != null) {
			loadingWidget.SetActive(true);
		}
	}

	private void giveDriver(){
	}

	private void handleUIMessage(Message msg)   //处理接收过来的消息放到这里来处理
	{
		// Each handled reply also hides the loading indicator that its request showed.
		switch (msg.cid) {
		case 7008:
			YZDebug.Log("get friend list call back");
			getFriendListCallback(msg.getJData());
			if(loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
			break;
		case 7006:
			YZDebug.Log("give driver call back");
			giveDriverCallback(msg.getJData());
			if(loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
			break;

		case 7001:
			YZDebug.Log("get driver shop list call back");
			getDriverShopListCallback(msg.getJData());
			if(loadingWidget != null) {
				loadingWidget.SetActive(false);
			}
			break;
		default:
			break;
		}
	}

	private void getFriendListCallback(JsonData data){
		// A reply without a code is ignored and the current rows stay. Otherwise the old rows go
		// first, so an empty result leaves only the no-friend notice.
		if (data == null || data ["code"] == null) {
			return;
		}
		clearList ();
		int code = ConvertUtil.ToInt32 (data ["code"]);
		JsonData jo = data ["results"];
		if (jo.Count <= 0) {
			noFriend.SetActive(true);
		}else {
			noFriend.SetActive(false);
			for(int i=0; i<jo.Count; i++){
				FriendItem friendItem = null;
				parseFriendInfo(jo[i],out friendItem);
				// Setting transform.parent keeps world scale, so local scale is reset to 1
				// afterwards to match the grid.
				GameObject go = (GameObject)Instantiate(item) as GameObject;
				go.transform.parent = grid.transform;
				go.transform.localScale = new Vector3(1f,1f,1f);
				go.SetActive(true);
				go.GetComponent<GiveItemScript>().SetFriendName(friendItem.m_strName);
				go.GetComponent<GiveItemScript>().SetFriendItem(friendItem);
			}
			flushList ();
		}
	}

	private void giveDriverCallback(JsonData data){
		if (data == null || data ["code"] == null) {
			return;
		}
		int code = ConvertUtil.ToInt32 (data ["code"]);
		// Code 1 is success: it shows a tip, deactivates the panel (which runs OnDisable and
		// clears it) and refreshes the user from the reply. -98 offers to open recharge. The other
		// listed codes only show a tip, and unknown codes do nothing.
		switch (code) {
		case 1:
			TipsWidget.showTip("赠送成功！");
			this.gameObject.SetActive(false);
			if(data["user"] !=null)
			{
				SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
			}
			break;
		case -507:
			TipsWidget.showTip("赠送失败！");
			break;
		case -501:
			TipsWidget.showTip("座驾数量不足！");
			break;
		case -98:
			string des = string.Format("由于你的黄钻不足,购买座驾失败,是否立即充值？");
			ConfirmWidget.query(des,delegate(bool bOK) {
				if(bOK)
				{
					ShowRechargeWidget.showWidgetST();
				}
			});
			break;
		default:
			break;
		}
	}

	private void getDriverShopList(){
		// Uses the page held in iDriverLimit, which is 0 on a first open.
		getDriverShopListLimit (iDriverLimit);
	}

	private void getDriverShopListLimit(int iDriverLimit){
		// Skipped while the panel is inactive, so the chained second request is not sent after
		// closing.
		if (!NGUITools.GetActive (gameObject)) {
			return;
		}
		Hashtable param = new Hashtable ();
		// This parameter shadows the field of the same name, but the reply handler checks the
		// field.
		param.Add("state",iDriverLimit);
		sclient.send (7001, param);
		if(loadingWidget != null) {
			loadingWidget.SetActive(true);
		}
	}

	private void getDriverShopListCallback(JsonData data){
		if (data == null || data ["code"] == null) {
			return;
		}
		int code = ConvertUtil.ToInt32(data ["code"]);
		// A failed reply returns without touching iDriverLimit, so the page stays where it was.
		if (code != 1 || data ["results"] == null) {
			return;
		}
		JsonData jo = data ["results"];
		// Page 0 is filtered and then triggers the page 1 request. All page 1 rows are shown with
		// a seven-day suffix, and the page is reset to 0. Rows are not cleared between the two
		// replies, so both pages share one grid.
		if (iDriverLimit == 0) {
			for (int i=0; i<jo.Count; i++) {
				DriverInfo driverInfo = DriverInfo.getInstance ();
				DriverShopInfo item_driver_shop = null;
				parseDriverInfo (jo [i], out item_driver_shop);
				// A page 0 row is kept when its state is 0 and some remain, or when its state is 1
				// whatever the count. For example, state 0 with num 0 is dropped.
				if ((item_driver_shop.m_nRemainNum > 0 && item_driver_shop.m_nState == 0)
				    || item_driver_shop.m_nState == 1) {
					GameObject goItem = (GameObject)Instantiate (item) as GameObject;
					goItem.transform.parent = grid.transform;
					goItem.transform.localScale = new Vector3 (1f, 1f, 1f);
					goItem.SetActive (true);
					goItem.GetComponent<GiveItemScript> ().SetDriverName (driverInfo.getDriverNameWithColor (item_driver_shop.m_nDriverSotrID));
					goItem.GetComponent<GiveItemScript> ().SetDriverCost (item_driver_shop.m_nPrice.ToString () + "黄钻");
					// The row keeps the parsed record so that updateTotalCost and give can later
					// read its price and ID.
					goItem.GetComponent<GiveItemScript>().SetDriverShopInfo(item_driver_shop, gameObject);
				}
			}
			// Set before the next request so that its reply takes the page 1 branch.
			iDriverLimit = 1;
			getDriverShopListLimit (iDriverLimit);
		}
		else if (iDriverLimit == 1) {
			for (int i=0; i<jo.Count; i++) {
				DriverInfo driverInfo = DriverInfo.getInstance ();
				DriverShopInfo item_driver_shop = null;
				parseDriverInfo (jo [i], out item_driver_shop);
				GameObject goItem = (GameObject)Instantiate (item) as GameObject;
				goItem.transform.parent = grid.transform;
				goItem.transform.localScale = new Vector3 (1f, 1f, 1f);
				goItem.SetActive (true);
				goItem.GetComponent<GiveItemScript> ().SetDriverName (driverInfo.getDriverNameWithColor (item_driver_shop.m_nDriverSotrID) + " *7天");
				goItem.GetComponent<GiveItemScript> ().SetDriverCost (item_driver_shop.m_nPrice.ToString () + "黄钻");
				goItem.GetComponent<GiveItemScript>().SetDriverShopInfo(item_driver_shop, gameObject);
			}
			iDriverLimit = 0;
		}
		flushList ();

	}

	private void parseDriverInfo(JsonData data, out DriverShopInfo info) {
		// Fields missing from the JSON keep their defaults, and null or empty data yields null.
		info = new DriverShopInfo ();
		if(null == data || data.Count ==0) {
			info = null;
			return;
		}
		if(data["id"] != null) {
			info.m_nDriverID = ConvertUtil.ToInt32(data["id"]);
		}
		if(data["drivid"] != null) {
			info.m_nDriverSotrID = ConvertUtil.ToInt32(data["drivid"]);
		}
		if(data["price"] != null) {
			info.m_nPrice = ConvertUtil.ToInt32(data["price"]);
		}
		if(data["days"] != null) {
			info.m_nLimit = ConvertUtil.ToInt32(data["days"]);
		}
		if(data["num"] != null) {
			info.m_nRemainNum = ConvertUtil.ToInt32(data["num"]);
		}
		if(data["cycle"] != null) {
			info.m_nCycle = ConvertUtil.ToInt32(data["cycle"]);
		}
		if(data["state"] != null) {
			info.m_nState = ConvertUtil.ToInt32(data["state"]);
		}
	}

	private void flushList()
	{
		// Lays out the grid again, refreshes the scroll bars and scrolls back to the start.
		UIGrid uigrid = grid.GetComponent<UIGrid> ();
		uigrid.Reposition ();
		uigrid.repositionNow = true;
		NGUITools.SetDirty (grid);
		grid.transform.parent.GetComponent<UIScrollView> ().UpdateScrollbars ();
		scrollbar.value = 0;
	}

	private void clearList()
	{
		// Destroy only takes effect at the end of the frame, so DetachChildren is what drops
		// childCount to zero at once. Without it, new rows would be counted together with the
		// dying ones.
		if (grid != null) {
			int count = grid.transform.childCount;
			for (int i=0; i<count; i++) {
				Transform child = grid.transform.GetChild(i);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			grid.transform.DetachChildren();
		}
	}

	private void parseFriendInfo(JsonData data, out FriendItem friendItem) {
		friendItem = new FriendItem ();
		if (null == data || data.Count == 0) {
			friendItem = null;
			return;
		}
		if (data ["uid"] != null) {
			friendItem.m_nFriendID = ConvertUtil.ToInt64 (data ["uid"]);
		}
		if (data ["img"] != null) {
			friendItem.m_strIconUrl = ConvertUtil.ToString (data ["img"]);
		}
		 // White is the fallback colour. The nickname is wrapped in NGUI colour markup, so color
		 // ff0000 and nickname abc give [ff0000]abc[-].
		 string color = "ffffff";
		if (data ["color"] != null) {
			color = ConvertUtil.ToString (data ["color"]);
		}
		if (data ["nickname"] != null) {
			friendItem.m_strName = string.Format ("[{0}]{1}[-]", color, ConvertUtil.ToString (data ["nickname"]));
		}
		if (data ["online"] != null) {
			friendItem.m_nState = ConvertUtil.ToInt32 (data ["online"]);
		}
		// Room name and player count are read only when online is 2.
		if (friendItem.m_nState == 2) {
			if (data["roomname"] != null) {
				friendItem.m_strRoomName = ConvertUtil.ToString (data ["roomname"]);
			}
			if (data["roomuser"] != null) {
				friendItem.m_nPlayerNum = ConvertUtil.ToInt32 (data ["roomuser"]);
			}
		}
		if (data ["sex"] != null) {
			friendItem.m_nSex = ConvertUtil.ToInt32 (data ["sex"]);
		}
	}

	public void dataCallback(Message msg){
		// One handler serves all three subscribed events, and only these three reply ids are
		// queued.
		switch (msg.cid) {
		case 7008:
		case 7006:
		case 7001:
			messageList.Add(msg);
			break;
		default:
			break;
		}
	}

	public override void netError ()
	{		
	}

	public void connectCallback(bool success, Erro_Socket error, string exception){
	}
	
	public void disconnectCallback(bool success, Erro_Socket error, string exeption){
	}

	/// <summary>
	/// Re-enables every toggle first, then recomputes the cost label and the select-all state from
	/// the checked active rows.
	/// </summary>
	public void updateTotalCost(){
		int count = 0;
		for (int i=0; i<grid.transform.childCount; i++) {
			Transform t = grid.transform.GetChild(i);
			t.GetComponent<GiveItemScript>().SetToggleEnable(true);
		}
		if (iStyle == 1) {
			for(int i=0; i<grid.transform.childCount; i++){
				Transform t = grid.transform.GetChild(i);
				if(t.gameObject.activeSelf && t.GetComponent<GiveItemScript>().GetToggleValue()){
					// In state 0, only as many checked rows as remain are counted, and
					// toggleEnable locks the unchecked rows once that cap is reached. For example,
					// with price 100, 2 remaining and two of three rows checked, count is 2, cost
					// is 200 and the third toggle is disabled. State 1 counts every checked row.
					if(m_oDriverItemInfo.m_nState == 0 && count < m_oDriverItemInfo.m_nRemainNum){
						count++;
						toggleEnable(count, m_oDriverItemInfo.m_nRemainNum);
					}
					else if(m_oDriverItemInfo.m_nState == 1){
						count++;
					}
				}
			}
			labTotalCost.text = "[5b2100]花费：[-][fef500]" + m_oDriverItemInfo.m_nPrice*count + "黄钻[-]";
		}
		else if(iStyle == 2){
			long lSum = 0;
			// Style 2 adds up each checked row's own price in a long.
			for(int i=0; i<grid.transform.childCount; i++){
				if(grid.transform.GetChild(i).gameObject.activeSelf && grid.transform.GetChild(i).GetComponent<GiveItemScript>().GetToggleValue()){
					lSum = lSum + grid.transform.GetChild(i).GetComponent<GiveItemScript>().GetDriverShopInfo().m_nPrice;
					count++;
				}
			}
			labTotalCost.text = "[5b2100]花费：[-][fef500]" + lSum + "黄钻[-]";
		}

		// Select-all shows as checked only when every grid child, active or not, was counted.
		if (grid.transform.childCount == count)
        {
            togSelectAll.value = true;
        }
        else
        {
            togSelectAll.value = false;
        }
	}

	/// <summary>
	/// At or past the cap, unchecked active rows are disabled and checked ones stay enabled. Below
	/// the cap, unchecked active rows are enabled again.
	/// </summary>
	private void toggleEnable(int count, int remainNum){
		if (count >= remainNum) {
			for(int i=0; i<grid.transform.childCount; i++){
				Transform t = grid.transform.GetChild(i);
				if(t.gameObject.activeSelf){
					if(!t.GetComponent<GiveItemScript>().GetToggleValue()){
						t.GetComponent<GiveItemScript>().SetToggleEnable(false);
					}
					else{
						t.GetComponent<GiveItemScript>().SetToggleEnable(true);
					}
				}
			}
		}
		else{
			for (int i=0; i<grid.transform.childCount; i++) {
				Transform t = grid.transform.GetChild(i);
				if(t.gameObject.activeSelf){
					if(!t.GetComponent<GiveItemScript>().GetToggleValue()){
						t.GetComponent<GiveItemScript>().SetToggleEnable(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Joins the IDs of checked active rows with commas and trims the trailing comma, so friends 11
	/// and 22 give "11,22".
	/// </summary>
	public void give(){
		string strSendIDList = string.Empty;
		string strDriverList = string.Empty;
		if (iStyle == 1) {
			for (int i=0; i<grid.transform.childCount; i++) {
				if (grid.transform.GetChild (i).gameObject.activeSelf && grid.transform.GetChild (i).GetComponent<GiveItemScript> ().GetToggleValue ()) {
					strSendIDList = strSendIDList + grid.transform.GetChild (i).GetComponent<GiveItemScript> ().GetFriendItem ().m_nFriendID;
					strSendIDList = strSendIDList + ",";
				}
			}
			if(strSendIDList.Length>0){
				strSendIDList = strSendIDList.Substring(0, strSendIDList.Length-1);
			}
			// Style 1 sends the driver's ID parsed from the id field, not from drivid.
			strDriverList = m_oDriverItemInfo.m_nDriverID.ToString();
		}
		else if (iStyle == 2) {
			for (int i=0; i<grid.transform.childCount; i++) {
				if (grid.transform.GetChild (i).gameObject.activeSelf && grid.transform.GetChild (i).GetComponent<GiveItemScript> ().GetToggleValue ()) {
					strDriverList = strDriverList + grid.transform.GetChild (i).GetComponent<GiveItemScript> ().GetDriverShopInfo ().m_nDriverID;
					strDriverList = strDriverList + ",";
				}
			}
			if(strDriverList.Length>0){
				strDriverList = strDriverList.Substring(0, strDriverList.Length-1);
			}
			// Style 2 sends a single friend ID. As a number string it is never empty, so only the
			// driver check can block sending.
			strSendIDList = lUserID.ToString();
		}
		Debug.Log (strSendIDList);
		// Nothing is sent while either list is empty, and the tip says which one is missing.
		if (strSendIDList == string.Empty) {
			SYNEVAN.TipsWidget.showTip ("请选择要赠送的好友");
		}
		else if (strDriverList == string.Empty) {
			SYNEVAN.TipsWidget.showTip ("请选择要赠送的座驾");
		}
		else {
			Hashtable param = new Hashtable ();
			param.Add ("uid", UserInfo.getInstance ().getUserId ());
			param.Add ("fuid", strSendIDList);
			param.Add ("marketid", strDriverList);
			sclient.send (7006, param);
			if (loadingWidget != null) {
				loadingWidget.SetActive (true);
			}
		}
	}

	public void selectAll(){
		if (togSelectAll != null) {
			// In style 1 with state 0, if fewer drivers remain than there are rows, a notice is
			// shown and no toggle changes. Otherwise every active row follows the select-all
			// toggle.
			if (iStyle == 1 && m_oDriverItemInfo.m_nState == 0) {
				if (m_oDriverItemInfo.m_nRemainNum < grid.transform.childCount) {
					DriverInfo driverInfo = SYNEVAN.DriverInfo.getInstance();
					string strDrivName = driverInfo.getDriverNameWithColor(m_oDriverItemInfo.m_nDriverSotrID);
					string strPrompt = string.Format("座驾：{0}只剩[ffffff]{1}[-]辆，不足以赠送所有好友", strDrivName, m_oDriverItemInfo.m_nRemainNum);
					SYNEVAN.ConfirmWidget.confirm(strPrompt);
				}
				else{
					for(int i=0; i<grid.transform.childCount; i++){
						if(grid.transform.GetChild(i).gameObject.activeSelf){
							grid.transform.GetChild(i).GetComponent<GiveItemScript>().SetToggleValue(togSelectAll.value);
						}
					}
				}
			}
			else{
				for(int i=0; i<grid.transform.childCount; i++){
					if(grid.transform.GetChild(i).gameObject.activeSelf){
						grid.transform.GetChild(i).GetComponent<GiveItemScript>().SetToggleValue(togSelectAll.value);
					}
				}
			}
		}
	}

	public void giveDriver(DriverShopInfo m_ItemInfo){
		// Data and style are set before SetActive(true) because activation runs OnEnable, which
		// branches on iStyle.
		this.m_oDriverItemInfo = m_ItemInfo;
		this.setStyle (1);
		this.gameObject.SetActive (true);
	}

	public void giveWhichDriver(long lUserID){
		Debug.Log ("要赠送的好友ID：" + lUserID);
		// Same order as in giveDriver: the friend ID and style 2 must be in place before OnEnable
		// runs.
		this.lUserID = lUserID;
		this.setStyle (2);
		this.gameObject.SetActive (true);
	}
}
