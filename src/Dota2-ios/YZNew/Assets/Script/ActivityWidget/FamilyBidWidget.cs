/*
 * Shows a paged ranking of family recruit entries fetched over the socket, and lets the player
 * search for a family by its number. OnEnable subscribes the socket callbacks once, resets the
 * page state and rows, and schedules the first request. Replies from dataCallback are queued and
 * handled one per frame in Update. getFamilyRankCallback then clones a row template into the grid
 * for each result. A finished drag near the list's lower edge asks for the next page until
 * totalPage is reached. Family detail requests go out through FamilyArenaWidget, and
 * getFamilyInfoCallback passes a successful reply to familyIntroWidget.
 */
using System.Collections.Generic;
using UnityEngine;
using YZCommonDefine;
using System.Collections;
using YZSocket;
using LitJson;

//! 排行榜
namespace SYNEVAN
{
	public class FamilyBidWidget : AbstractNetCallback
	{
		public GameObject loadingWidget;
		
		/// <summary>
		/// saveInfoToList treats the default 4 the same as FAMILY_TOP.
		/// </summary>
		public int rankType = 4;
		
		public TipsScript tipsScript;		//滑屏游戏的TipsScript主物体 输入增援输入框TIPS
		
		public FamilyIntroWidget familyIntroWidget;	//Tips界面 家族的简介子界面 先隐藏FamilyIntroList下的主界面 再调用家族简介主界面
		
		public GameObject family_widget;
		
		/// <summary>
		/// Within this class only saveInfoToList and the setters fill these two; the rank callback
		/// builds rows without storing them here.
		/// </summary>
		private FamilyRankInfo myFamilyRankInfo = new FamilyRankInfo();
		private List<FamilyRankInfo> familyRankInfoList = new List<FamilyRankInfo> ();
		
		/// <summary>
		/// Guards one-time setup, because OnEnable runs on every activation. The family-info flag
		/// survives OnDisable and is cleared only in OnDestroy.
		/// </summary>
		private bool bInitControl = false;
		private bool bInitDelegate = false;
		private bool bInitFamilyInfoDelegate = false;
		
		//! 自动生成的物体
		private GameObject familyRankItem;
		private GameObject grid;
		private UIScrollView scrollView;
		private UIScrollBar scrollbar;
		private GameObject noFamilyBidTips;
		private UIButton btnResearch;
		
		/// <summary>
		/// Without the flag, each re-enable would add the handlers again and one reply would be
		/// queued several times.
		/// </summary>
		void addDelegate()
		{
			if(false == bInitDelegate)
			{
				initNetWork();
				
				YZSocket.Constant.callBack_Connect += connectCallback;
				YZSocket.Constant.callBack_Disconnect += disconnectCallback;
				
				sclient.CallBack_Family_Recruit_Rank_Event += dataCallback;
				
				bInitDelegate = true;
			}
		}
		
		/// <summary>
		/// Leaves the family-info delegate in place; OnDestroy removes that one.
		/// </summary>
		void removeDelegate()
		{
			if(true == bInitDelegate)
			{
				YZSocket.Constant.callBack_Connect -= connectCallback;
				YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
				
				sclient.CallBack_Family_Recruit_Rank_Event -= dataCallback;
				
				bInitDelegate = false;
			}
		}
		
		//--------------- 组件相关的内容 ---------------
		//! 初始化控件
		void initControl()
		{
			// Paths are relative to this object. familyRankItem is a template that is cloned per
			// row and never shown itself.
			grid = Extends.findGameObject(transform, "Scroll View/Grid");
			familyRankItem = Extends.findGameObject(transform, "Scroll View/family_rank_item");
			scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
			noFamilyBidTips = Extends.findGameObject(transform, "no_family_bid_tips");
			btnResearch = Extends.findComponent<UIButton>(transform, "no_family_bid_tips/btnResearch");
			scrollView = Extends.findComponent<UIScrollView>(transform, "Scroll View");
			
			// NGUI finds the handler by the method name "research", so renaming that method
			// silently breaks the button.
			EventDelegate onClick_Research = new EventDelegate(this, "research");
			btnResearch.onClick.Add(onClick_Research);
		}
		
		void OnEnable()
		{
			addDelegate();
			
			if(false == bInitControl)
			{
				initControl();
				bInitControl = true;
			}
			
			// Clears the previous visit's data so a reopened panel starts from page one.
			myFamilyRankInfo = new FamilyRankInfo();
			familyRankInfoList.Clear();
			
			clearList();
			
			// Runs after half a second. OnDisable cancels it if the panel closes first.
			Invoke("getFamilyRank", 0.5f);
			
			// Added on each enable and removed in OnDisable. If OnDragFinished already removed it
			// on the last page, the extra removal does nothing.
			scrollView.onDragFinished += OnDragFinished;
			if(false == bInitFamilyInfoDelegate)
			{
				FamilyArenaWidget.addNetworkDelegate((int)YZSocket.NewCmd.GET_FAMILY_INFO_CID, getFamilyInfoCallback);
				bInitFamilyInfoDelegate = true;
			}
			
			// curPage starts at 0 so the first getFamilyRank increments it to 1.
			curPage = 0;
			totalPage = 1;
			scrollbar.value = 0;
		}
		
		void OnDisable()
		{
			CancelInvoke("getFamilyRank");
			removeDelegate();
			
			if(null != loadingWidget)
			{
				loadingWidget.SetActive(false);
			}
			
			scrollView.onDragFinished -= OnDragFinished;
		}
		
		void OnDestroy()
		{
			if(true == bInitFamilyInfoDelegate)
			{
				FamilyArenaWidget.removeNetworkDelegate((int)YZSocket.NewCmd.GET_FAMILY_INFO_CID, getFamilyInfoCallback);
				bInitFamilyInfoDelegate = false;
			}
		}
		
		/// <summary>
		/// Filled by dataCallback and drained one message per frame, so replies are handled inside
		/// Update.
		/// </summary>
		List<Message> messageList = new List<Message>();
		void Update()
		{
			//! 处理消息区域
			if(messageList.Count > 0)
			{
				Message msg = messageList[0];
				handleUIMessage(msg);
				// Removes the handled head; any further messages wait for later frames.
				messageList.Remove(msg);
			}
		}
		
		private int curPage = 0;
		private int totalPage = 1;
		//--------------- 发送协议相关处理 ---------------
		void getFamilyRank()
		{
			// Advances and clamps the page. For example, curPage 2 and totalPage 3 requests page
			// 3; curPage 1 and totalPage 1 stays on page 1.
			curPage++;
			if(totalPage <= curPage)
			{
				curPage = totalPage;
			}
			
			Hashtable hash = new Hashtable();
			hash.Add("pi", curPage);
			// The rank formula in getFamilyRankCallback also assumes 20, so both places must
			// change together.
			hash.Add("pagesize", 20);		//!< 默认为20个
			hash.Add("state", 1);
			sclient.send((int)YZSocket.NewCmd.GET_FAMILY_RECRUIT_RANK, hash);
			
			if(null != loadingWidget)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		//--------------- 消息处理相关处理 ---------------
		//! 处理UI消息响应
		void handleUIMessage(Message msg)
		{
			switch(msg.cid)
			{
				case (int)YZSocket.NewCmd.GET_FAMILY_RECRUIT_RANK:
				{
					YZDebug.Log("get family recruit rank call back");
					// Loading is hidden after the callback, even when it returned early on a
					// failed reply.
					getFamilyRankCallback(msg.getJData());
					
					if(null != loadingWidget)
					{
						loadingWidget.SetActive(false);
					}
				}
				break;
			}
		}
		
		//! 炫富排行
		void getFamilyRankCallback(JsonData data)
		{
			if( (null == data)
				|| (null == data["code"]))
			{
				return;
			}
			
			int code = ConvertUtil.ToInt32(data["code"]);
			if(code != 1)
			{
				return;
			}
			
			// Page 1 replaces the rows; later pages append below the existing ones.
			if(curPage <= 1)
			{
				clearList();
			}
			
			// If "tp" is absent, the previous totalPage is kept.
			if(null != data["tp"])
			{
				totalPage = ConvertUtil.ToInt32(data["tp"]);
			}
			
			// 没有家族招募信息
			if ((data["results"] == null) || (data["results"].Count == 0)) 
			{
				// With an empty page after page 1, the earlier rows stay visible behind the tip.
				noFamilyBidTips.SetActive(true);
			}
			else
			{	
				noFamilyBidTips.SetActive(false);
				JsonData jdata = data["results"];
				for(int i = 0; i < jdata.Count; i++)
				{
					FamilyRankInfo info = new FamilyRankInfo();
					parseFamilyRankInfo(jdata[i], out info);
					// Overall rank from page and index: i = 4 on page 2 gives 5 + 20 = 25.
					info.iRank = ( i + 1 ) + ( curPage - 1 ) * 20;

					// 列表
					GameObject newItem = NGUITools.AddChild(grid, familyRankItem);
					// Each row gets this widget's object as its owner.
					newItem.GetComponent<FamilyRankItem>().setItemInfo(info, gameObject);
				}
				
				flushFamilyBid();
				
				if(curPage <= 1)
				{
					scrollbar.value = 0f;
				}
			}
		}
		
		//! 刷新家族炫富表
		void flushFamilyBid()
		{
			// Forces NGUI to lay out the new children now and to refresh the scrollbars. This
			// assumes the grid's parent holds the UIScrollView.
			grid.GetComponent<UIGrid>().Reposition();
			grid.GetComponent<UIGrid>().repositionNow = true;
			NGUITools.SetDirty(grid);
			
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
		}
		
		void clearList()
		{
			if(null != grid)
			{
				// Destroy is deferred to the end of the frame, so indices stay valid during the
				// loop. DetachChildren then empties the grid at once, so the next layout does not
				// count the dying rows.
				int nCount = grid.transform.childCount;
				for(int i = 0; i < nCount; i++)
				{
					Transform child = grid.transform.GetChild(i);
					Destroy(child.gameObject);
				}
				grid.transform.DetachChildren();
			}
		}

		//! 解析家族炫富排行信息
		void parseFamilyRankInfo(JsonData data, out FamilyRankInfo info)
		{
			// Keys missing from the JSON leave the defaults of a new FamilyRankInfo.
			info = new FamilyRankInfo();
			if((null == data) || (data.Count == 0))
			{
				info = null;
				return;
			}
			
			if(null != data["id"])
			{
				info.iFamilyID = ConvertUtil.ToInt64(data["id"]);
			}
			
			if(null != data["fname"])
			{
				info.sFamilyName = ConvertUtil.ToString(data["fname"]);
			}
			
			if(null != data["level"])
			{
				info.iFamilyLevel = ConvertUtil.ToInt32(data["level"]);
			}
			
			if(null != data["size"])
			{
				info.iSize = ConvertUtil.ToInt32(data["size"]);
			}
			
			if(null != data["realsize"])
			{
				info.iRealSize = ConvertUtil.ToInt32(data["realsize"]);
			}
			
			if(null != data["headuid"])
			{
				info.iPatriarchID = ConvertUtil.ToInt32(data["headuid"]);
			}
			
			if(null != data["descript"])
			{
				info.sManifesto = ConvertUtil.ToString(data["descript"]);
			}
			
			if(null != data["headname"])
			{
				info.sPatriarchName = ConvertUtil.ToString(data["headname"]);
			}
			
			if(null != data["viplevel"])
			{
				info.iPatriarchVip = ConvertUtil.ToInt32(data["viplevel"]);
			}
			
			if(null != data["color"])
			{
				info.sPatriarchNameColor = ConvertUtil.ToString(data["color"]);
			}
		}
		
		//! 网络回调
		public void dataCallback(Message msg)
		{
			// Only recruit-rank replies are queued; other command ids are ignored here.
			switch(msg.cid)
			{
				case (int)YZSocket.NewCmd.GET_FAMILY_RECRUIT_RANK:
				{
					// 添加消息区域
					messageList.Add(msg);
				}
				break;
			}
		}
		
		public override void netError ()
		{
		}
		
		public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback (bool success, YZSocket.Erro_Socket error, string exeption)
		{		
		}		

		public List<FamilyRankInfo> getFamilyRankInfoList() {
			return familyRankInfoList;
		}

		public void setGamilyRankInfoList(List<FamilyRankInfo> familyRankInfoList) {
			this.familyRankInfoList = familyRankInfoList;
		}

		public FamilyRankInfo getMyFamilyRankInfo() {
			return myFamilyRankInfo;
		}

		public void setMyFamilyRankInfo(FamilyRankInfo myFamilyRankInfo) {
			this.myFamilyRankInfo = myFamilyRankInfo;
		}

		
		//! 将炫富值存入列表
		public void saveInfoToList(FamilyRankInfo info)
		{
			// A row for the player's own family goes into myFamilyRankInfo, and any other row is
			// appended. Both rank-type branches do the same thing, and other rank types store
			// nothing.
			FamilyRankInfo rankInfo = info;
			if(rankType == YZConstant.FAMILY_DAY || rankType == YZConstant.FAMILY_CURRENT_ALL) 
			{
				if(UserInfo.getInstance().getFamilyID() == rankInfo.iFamilyID) 
				{
					myFamilyRankInfo= rankInfo;
				} else 
				{
					familyRankInfoList.Add(rankInfo);
				}
			} 
			else if(rankType == YZConstant.FAMILY_TOP || rankType == 4) 
			{
				if(UserInfo.getInstance().getFamilyID() == rankInfo.iFamilyID) 
				{
					myFamilyRankInfo = rankInfo;
				} 
				else 
				{
					familyRankInfoList.Add(rankInfo);
				}
			}
		}
		
		//! 家族简介回调
		void getFamilyInfoCallback(JsonData data)
		{
			// Hidden first, so a null or failing reply still clears the loading indicator.
			if(null != loadingWidget)
			{
				loadingWidget.SetActive(false);
			}
			
			if( null == data
				|| null == data["code"])
			{
				return;
			}
			
			int code =  ConvertUtil.ToInt32(data["code"]);
			// Codes other than these three are ignored without a message.
			if(YZConstant.SUCCEED == code)
			{
				familyIntroWidget.setFamilyIntroInfo(data, this.gameObject);
			}
			else if(YZConstant.ERROR_PARAM == code)
			{
				ConfirmWidget.confirm("参数错误");
			}
			else if(YZConstant.FAMILY_IS_NOT_EXIST == code)
			{
				ConfirmWidget.confirm("家族不存在");
			}
		}

		//! 显示家族简介
		void showFamilyIntroWidget(long iFamilyId)
		{
			Hashtable hash = new Hashtable();
			hash.Add("fid", iFamilyId);
			hash.Add("uid", UserInfo.getInstance().getUserId());
			FamilyArenaWidget.sendNetworkCmd((int)YZSocket.NewCmd.GET_FAMILY_INFO_CID, hash);
			
			if(null != loadingWidget)
			{
				loadingWidget.SetActive(true);
			}
		}

		/// <summary>
		/// Passed to tipsScript as the submit callback. On empty input it shows a tip and leaves
		/// the input open; otherwise it requests the family and closes the tips.
		/// </summary>
		void showFamilyIntroWidget(string sFamilyId)
		{
			if(sFamilyId == string.Empty)
			{
				TipsWidget.showTip("请输入要搜索的家族编号");
			}
			else 
			{
				Hashtable hash = new Hashtable();
				hash.Add("fid", sFamilyId);
				hash.Add("uid", UserInfo.getInstance().getUserId());
				FamilyArenaWidget.sendNetworkCmd((int)YZSocket.NewCmd.GET_FAMILY_INFO_CID, hash);
				
				if(null != loadingWidget)
				{
					loadingWidget.SetActive(true);
				}
				
				tipsScript.closeTips();	//关闭查找你要加入家族编号的Tips界面
			}
		}
		
		void research()
		{
			//！ TIPS弹出查找你要加入的家族编号
			tipsScript.showLIptRBut("请输入您要加入的家族编号", "", "搜索家族", false, showFamilyIntroWidget, 9, UIInput.Validation.Integer);
			// Hides this list while the search input is shown.
			gameObject.SetActive(false);
		}
		
		void OnDragFinished()
		{
			// A y offset of 1 or less is taken as the list having been dragged to its end.
			Vector3 vct = scrollView.panel.CalculateConstrainOffset(scrollView.bounds.min, scrollView.bounds.min);
			if(vct.y <= 1f)
			{
				if(curPage >= totalPage)
				{
					// On the last page the handler unsubscribes itself, so further drags do
					// nothing until the next OnEnable.
					scrollView.onDragFinished -= OnDragFinished;
				}
				else
				{
					getFamilyRank();
				}
			}
		}
		
		/*
		 * 点击炫富弹出框外的其他区域则关闭家族炫富界面
		 */
		public void close()
		{
			// Turning family_widget off and on again makes it run its OnDisable and OnEnable
			// before this panel closes.
			if (family_widget.activeSelf) {	
				family_widget.SetActive(false);	
				family_widget.SetActive(true);
				gameObject.SetActive(false);	
			} else {
				gameObject.SetActive(false);						
			}
		}

		/** 炫富（长生殿）查看家族界面 **/
        public void showFamilyInfo(long familyId)
        {
			// Sends the same request as showFamilyIntroWidget(long); the reply goes to
			// getFamilyInfoCallback, which OnEnable registered.
			Hashtable hash = new Hashtable();
			hash.Add ("fid", familyId);
			hash.Add ("uid", UserInfo.getInstance ().getUserId ());
			FamilyArenaWidget.sendNetworkCmd ((int)YZSocket.NewCmd.GET_FAMILY_INFO_CID, hash);

			if (null != loadingWidget) {
				loadingWidget.SetActive (true);
			}
        }
	}
}
