/*
 * Pages through a family leaderboard of kind rankType from the socket server and lists it as
 * FamilyRankItem rows in a scroll grid. On enable it subscribes socket callbacks and the
 * family-info reply, clears the grid and requests the first page half a second later. Dragging to
 * the bottom asks for the next page until totalPage is reached. Replies reach dataCallback, wait
 * in messageList and are handled in Update, which parses each result into a row numbered by page.
 * Row clicks come back as showFamilyInfo, whose reply fills familyIntroWidget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
		public class FamilyRankWidget : AbstractNetCallback
		{
				public GameObject loadingWidget;
				public TipsScript tipsScript;
				public FamilyIntroWidget familyIntroWidget;
		
				private bool bInitControl = false;
				private GameObject familyRankItem, grid;
				private UIScrollBar scrollbar;
				private UIScrollView scrollView;
				private GameObject noFamilyRankTips;
				private bool bInitDelegate = false;
				/// <summary>
				/// The paging path builds rows straight from each reply and does not use these two
				/// fields; only the setters and saveInfoToList write them.
				/// </summary>
				private FamilyRankInfo myFamilyRankInfo = new FamilyRankInfo ();
				private List<FamilyRankInfo> familyRankInfoList = new List<FamilyRankInfo> ();
				/// <summary>
				/// Pages are 1-based: 0 means nothing requested yet, and totalPage stays 1 until a
				/// reply supplies "tp".
				/// </summary>
				private int curPage = 0;
				private int totalPage = 1;
				/// <summary>
				/// Socket replies are queued here and handled later in Update instead of inside the
				/// socket callback.
				/// </summary>
				private List <YZSocket.Message> messageList = new List<YZSocket.Message> ();
				public int rankType = 1;
		
				private void addDelegate ()
				{
						// The flag stops a second enable from subscribing the same handlers twice.
						if (!bInitDelegate) {
								initNetWork ();

								Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate (connectCallback);
								Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
								sclient.CallBack_Family_Rank_Event += new Constant.CallBack_Family_Rank_Delegate (dataCallback);
								bInitDelegate = true;
						}
				}

				private void removeDelegate ()
				{
						if (bInitDelegate) {
								Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate (connectCallback);
								Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate (disconnectCallback);
								sclient.CallBack_Family_Rank_Event -= new Constant.CallBack_Family_Rank_Delegate (dataCallback);
								bInitDelegate = false;
						}
				}
		
				private void initControl ()
				{
						grid = Extends.findGameObject (transform, "Scroll View/Grid");
						familyRankItem = Extends.findGameObject (transform, "Scroll View/family_rank_item");
						scrollbar = Extends.findComponent<UIScrollBar> (transform, "scrollbar");
						scrollView = Extends.findComponent<UIScrollView> (transform, "Scroll View");
						noFamilyRankTips = Extends.findGameObject (transform, "no_family_rank_tips");
				}
		
				void OnEnable ()
				{
						addDelegate ();
						if (!bInitControl) {
								initControl ();
								bInitControl = true;
						}
						clearList ();
						// The first page is requested 0.5 s later; OnDisable cancels it if the
						// widget closes first.
						Invoke ("getFamilyRank", 0.5f);
						
						// Removed again in OnDisable; OnDragFinished may remove it earlier, and
						// removing an absent handler is harmless.
						scrollView.onDragFinished += OnDragFinished;

						FamilyArenaWidget.addNetworkDelegate ((int)CmdID.kFamilyInfo, getFamilyInfoCallback);

						// Reset after scheduling but before the delayed call runs, so the first
						// request is always page 1.
						curPage = 0;
						totalPage = 1;
						scrollbar.value = 0f;
				}
		
				void OnDisable ()
				{
					CancelInvoke("getFamilyRank");
					removeDelegate();
					
					if(loadingWidget != null)
					{
						loadingWidget.SetActive(false);
					}
					
					scrollView.onDragFinished -= OnDragFinished;

					FamilyArenaWidget.removeNetworkDelegate((int)CmdID.kFamilyInfo, getFamilyInfoCallback);
				}
		
				void Update ()
				{
						// Handles one queued message per frame.
						if (messageList.Count > 0) {
								YZSocket.Message msg = messageList [0];
								handleUIMessage (msg);
								messageList.Remove (msg);
						}
				}
		
				/**
     * 获取家族排行榜
     */
				private void getFamilyRank ()
				{
						// Advances, then clamps to totalPage. For example, with totalPage 3 and
						// curPage 3, it becomes 4 and then 3, so the last page is requested again.
						curPage++;
						if (curPage >= totalPage) {
								curPage = totalPage;
						}

						Hashtable reqData = new Hashtable ();
						reqData.Add ("state", rankType);
						reqData.Add ("pi", curPage);
						// The page size must match the 20 used to number rows in
						// getFamilyRankCallback.
						reqData.Add ("pagesize", 20);

						sclient.send (8102, reqData);
						
						if(loadingWidget != null)
						{
							loadingWidget.SetActive(true);
						}
				}
		
				public void checkFamilyDailyRankAward ()
				{
						tipsScript.showAlertPic ();
				}
		
				private void handleUIMessage (YZSocket.Message msg)
				{
						int cmd = msg.cid;
			
						switch (cmd) {
						
						case 8102:
								{
										YZDebug.Log ("get family rank call back");
										getFamilyRankCallback (msg.getJData ());
										
										if(loadingWidget != null)
									{
											  loadingWidget.SetActive(false);
									}
										
										break;
								}
						}
				}

				private void getFamilyRankCallback(JsonData data)
				{
						if (data == null || data ["code"] == null) {
								return;
						}
				
						int iRet = ConvertUtil.ToInt32 (data ["code"]);
				
						// Only code 1 is success; any other reply leaves the grid unchanged.
						if (iRet != 1) {
								return;
						}

						// Page 1 replaces the grid contents; later pages append below.
						if (curPage <= 1) {
								clearList ();
						}

						if (data["tp"] != null) {
							totalPage = ConvertUtil.ToInt32(data["tp"]);
						}

						if (data ["results"] == null || data ["results"].Count == 0) {
								// An empty page after page 1 shows the tip while the earlier rows
								// stay.
								noFamilyRankTips.SetActive (true);
						} else {
								noFamilyRankTips.SetActive (false);
				
								JsonData results = data ["results"];
								for (int i = 0; i < results.Count; i++) {
										FamilyRankInfo info;
										parseFamilyRankInfo (results [i], out info);
										// Global rank from the page position: the fifth entry (i
										// 4) of page 3 gets 4 + 1 + 2 × 20 = 45.
										info.iRank = i + 1 + (curPage - 1) * 20;
										GameObject obj = NGUITools.AddChild (grid, familyRankItem);
										// Passes this object as listener, so the row reads
										// rankType here and sends its clicks here.
										obj.GetComponent<FamilyRankItem> ().setItemInfo (info, gameObject);
								}
								flushRank ();

								if (curPage <= 1) {
									scrollbar.value = 0f;
								}
						}
				}
		
				private void flushRank ()
				{
						// Lays out the new rows at once and again on the next update, then
						// refreshes the scrollbar to the longer content.
						grid.GetComponent<UIGrid> ().Reposition ();
						grid.GetComponent<UIGrid> ().repositionNow = true;
						NGUITools.SetDirty (grid);
						grid.transform.parent.GetComponent<UIScrollView> ().UpdateScrollbars ();
				}
		
				private void clearList ()
				{
						if (grid != null) {
								int count = grid.transform.childCount;
				
								for (int i = 0; i < count; i++) {
										Transform trans = grid.transform.GetChild (i);
										// Destroy takes effect only at frame end, so
										// DetachChildren below removes the rows from the grid now,
										// before any new rows are added and laid out.
										UnityEngine.Object.Destroy (trans.gameObject);
								}
								grid.transform.DetachChildren ();
						}
				}
		
				private void parseFamilyRankInfo (JsonData data, out FamilyRankInfo info)
				{
						info = new FamilyRankInfo ();
			
						if (data == null || data.Count == 0) {
								// An empty entry yields null instead of a blank record.
								info = null;
								return;
						}
			
						if (data ["id"] != null) {
								// Any field missing from the reply keeps its default.
								info.iFamilyID = ConvertUtil.ToInt32 (data ["id"]);
						}
						
				
						if (data ["fname"] != null) {
								info.sFamilyName = ConvertUtil.ToString (data ["fname"]);
						}
						
						if (data ["level"] != null) {
								info.iFamilyLevel = ConvertUtil.ToInt32 (data ["level"]);
						}
						
						if (data ["size"] != null) {
								info.iSize = ConvertUtil.ToInt32 (data ["size"]);
						}
						
						if (data ["realsize"] != null) {
								info.iRealSize = ConvertUtil.ToInt32 (data ["realsize"]);
						}

						if (data ["headuid"] != null) {
								info.iPatriarchID = ConvertUtil.ToInt32 (data ["headuid"]);
						}
			
						if (data ["descript"] != null) {
								info.sManifesto = ConvertUtil.ToString (data ["descript"]);
						}
			
						if (data ["headname"] != null) {
								info.sPatriarchName = ConvertUtil.ToString (data ["headname"]);
						}
			
						if (data ["viplevel"] != null) {
								info.iPatriarchVip = ConvertUtil.ToInt32 (data ["viplevel"]);
						}

						if (data ["color"] != null) {
								info.sPatriarchNameColor = ConvertUtil.ToString (data ["color"]);
						}

						if (data ["prestige"] != null) {
								info.iReputation = ConvertUtil.ToInt64 (data ["prestige"]);
						}
				}

				//Socket协议回调
				public void dataCallback (YZSocket.Message msg)
				{
						int cmd = msg.cid;
			
						switch (cmd) {
						case 8102:
								// Only leaderboard replies are queued; other commands are ignored
								// here.
								messageList.Add (msg);
								break;
						}
				}

				public override void netError ()
				{
				}
		
				public void connectCallback (bool success, YZSocket.Erro_Socket error, string exception)
				{
				}
		
				public void disconnectCallback (bool success, YZSocket.Erro_Socket error, string exeption)
				{
				}
		
				public List<FamilyRankInfo> getFamilyRankInfoList ()
				{
						return familyRankInfoList;
				}
		
				public void setGamilyRankInfoList (List<FamilyRankInfo> familyRankInfoList)
				{
						this.familyRankInfoList = familyRankInfoList;
				}
		
				public FamilyRankInfo getMyFamilyRankInfo ()
				{
						return myFamilyRankInfo;
				}
		
				public void setMyFamilyRankInfo (FamilyRankInfo myFamilyRankInfo)
				{
						this.myFamilyRankInfo = myFamilyRankInfo;
				}
		
				/// <summary>
				/// Files the user's own family under myFamilyRankInfo and all others into the list.
				/// Types 1, 2 and 3 behave alike; any other type stores nothing.
				/// </summary>
				public void saveInfoToList (FamilyRankInfo info)
				{
		
						// 1等级榜 2财富榜
						if (rankType==1 || rankType==2) {
								if (UserInfo.getInstance ().getFamilyID () == info.iFamilyID) {
										myFamilyRankInfo = info;
								} else {
										familyRankInfoList.Add (info);
								}
						}
						else if (rankType == 3) {
								if (UserInfo.getInstance ().getFamilyID () == info.iFamilyID) {
										myFamilyRankInfo = info;
								}
								else {
										familyRankInfoList.Add (info);
								}
						}
				}

				void OnDragFinished ()
				{
						scrollView.UpdateScrollbars (true);
						// An offset of at most 1 on y is taken to mean the view is dragged to its
						// bottom edge.
						Vector3 constraint = scrollView.panel.CalculateConstrainOffset (scrollView.bounds.min, scrollView.bounds.min);
						if (constraint.y <= 1f) {
								if (curPage >= totalPage) {
										// At the last page, drags stop triggering loads until the
										// next enable adds the handler back.
										scrollView.onDragFinished -= OnDragFinished;
								} else {
										getFamilyRank ();
								}
						}
				}

				/**
     * 获取家族信息回调
     */
				private void getFamilyInfoCallback (JsonData data)
				{
						if (null != loadingWidget) {
								loadingWidget.SetActive (false);
						}
			
						if (null == data || null == data ["code"]) {
								return;
						}
			
						int iRet = ConvertUtil.ToInt32 (data ["code"]);
			
						// On success, the whole reply and this object go to the intro widget.
						if (iRet == 1) {
								familyIntroWidget.setFamilyIntroInfo (data, gameObject);
						} else {
								if (iRet == (int)FamilyError.kParam) { //表示有参数为空
										ConfirmWidget.confirm ("参数错误");
								} else if (iRet == (int)FamilyError.kNoFamily) { //家族ID不存在
										ConfirmWidget.confirm ("家族不存在");
								}
						}
				}

				/**
				 * 显示家族信息
				 **/
				public void showFamilyInfo (long familyId)
				{
						// Sent through FamilyArenaWidget, so the reply arrives in
						// getFamilyInfoCallback, registered in OnEnable.
						Hashtable reqData = new Hashtable ();
						reqData.Add ("fid", familyId);
						reqData.Add ("uid", UserInfo.getInstance ().getUserId ());
						if (null != loadingWidget) {
								loadingWidget.SetActive (true);
						}
						FamilyArenaWidget.sendNetworkCmd ((int)CmdID.kFamilyInfo, reqData);
				}
		}

}
