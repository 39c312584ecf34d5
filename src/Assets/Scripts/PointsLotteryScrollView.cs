/*
 * Runs the prize reel: a vertical strip of prizes that spins and then slows to stop on the prize
 * the server picked. Awake reads the prize rows from the local points_lottery table. Each enable
 * rebuilds the reel. startPointsLottery checks the player's points, sends request 5020 and starts
 * the spin. The reply is queued and handled in Update, which calls stopAnimation with the prize
 * id. FixedUpdate moves the grid and tracks which reel id is in view. On each change of id,
 * showingItem speeds the reel up, counts rounds, slows it down and finally opens the result popup.
 * Reel id k > 0 stands for itemList[k-1], and id 0 is the "sorry" entry.
 */
using UnityEngine;
using System.Collections;
using System;
using YZSocket;
using LitJson;
using System.Collections.Generic;


namespace SYNEVAN
{
	public class PointsLotteryScrollView : AbstractNetCallback {
		
		public GameObject grid;
		public GameObject itemPrefabs;
		public GameObject sorryItem;
		public Animator aniSilder;
		public PointsLotteryResult pointsLotteryWidget;
		public UIButton btnStart;
		public GameObject noEnoughPointWidget;
		
		private bool bInitDelegate = false;
		protected List<Message> messageList = new List<Message> ();
		private List<PointsLotteryInfo> itemList = new List<PointsLotteryInfo>();
		
		/// <summary>
		/// Height of one full cycle: the list items plus the sorry entry. FixedUpdate wraps the
		/// grid position at this value.
		/// </summary>
		private float m_fListHeight = 0.0f;
		/// <summary>
		/// Reel speed as a fraction of m_fListHeight per second.
		/// </summary>
		public float m_fSpeed = 0.0f;
		private float m_fDetal = 0.0f;
		private float m_fItemHeight = 0.0f;
		private bool m_bIncreadSpeed = false;
		private bool m_bDecreadSpeed = false;
		private bool m_bDecreadAble = false;
		/// <summary>
		/// Speed step. It climbs to itemList.Count while speeding up, then counts down from Count+1
		/// to 0 while slowing.
		/// </summary>
		private int m_nStep = 0;
		private bool m_bRunAnimation = false;
		/// <summary>
		/// Number of times the reel has come back to m_nStartID since the spin started.
		/// </summary>
		private int m_nCurrRound = 0;
		
		/// <summary>
		/// Reel id shown in the top row when the grid is at rest. It needs at least m_nStartID rows
		/// in itemList, because initScrollview reads itemList[m_nStartID-1].
		/// </summary>
		private int m_nStartID = 10;
		private int m_nCurrID = 9;
		/// <summary>
		/// The reel must complete this many rounds before slowing down can begin.
		/// </summary>
		private int m_nMinRound = 3;
		/// <summary>
		/// Prize id the reel should stop on; -1 means no stop has been requested.
		/// </summary>
		public int m_nStopID = -1;
		
		public PointsLotteryScrollView()
		{
		}

		void Awake() {
			initDBData ();
		}

		private void addDelegate() {
			if( !bInitDelegate ) {
				Constant.callBack_Connect+= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect+= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				
				initNetWork();
                sclient.CallBack_Start_Points_Lottery_Event += new Constant.CallBack_Start_Points_Lottery_Delegate(dataCallback);
				
				bInitDelegate = true;
			}
		}
		
		private void removeDelegate() {
			if( bInitDelegate ) {
				Constant.callBack_Connect-= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect-= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Start_Points_Lottery_Event -= new Constant.CallBack_Start_Points_Lottery_Delegate(dataCallback);
				
				bInitDelegate = false;
			}
		}
		
		void OnEnable() {
			addDelegate();
			
			clearScrollview();
			initScrollview ();
		}
		
		void OnDisable() {
			removeDelegate ();

			if (aniSilder != null) {
				aniSilder.enabled = false;
			}

			m_bIncreadSpeed = false;
			m_bDecreadAble = false;
			m_bDecreadSpeed = false;
			m_bRunAnimation = false;
			
			grid.transform.localPosition = Vector3.zero;

			clearScrollview ();

			if (btnStart != null) {
				btnStart.isEnabled = true;
			}
		}

		private void initDBData() {
			// Columns are read by ordinal below, so they must stay in this order.
			string sql = string.Format ("select id,name,desc,bg,icon,text,show_title from points_lottery order by id");
			
			YZAccessDB.QueryConfig(sql, delegate (Mono.Data.Sqlite.SqliteDataReader sdr) {
				if( sdr != null ) {
					itemList.Clear();
					
					while(sdr.Read()) {
						PointsLotteryInfo pli = new PointsLotteryInfo();
						
						try{
							pli.nID = sdr.GetInt32(0);
							pli.strSubjectDesc = sdr.GetString(1);
							pli.strDetailDesc = sdr.GetString(2);
							pli.strBgName = sdr.GetString(3);
							pli.strIconName = sdr.GetString(4);
							// Turns the two-character sequences \r and \n stored in the text
							// column into real control characters.
							pli.strText = sdr.GetString(5).Replace("\\r", "\r").Replace("\\n", "\n");
							pli.strShowTitle = sdr.GetString(6);
							
							itemList.Add(pli);
						}catch(Exception e) {
							YZDebug.Log("read data from points_lottery table failed! " + e.ToString());
						}
					}
				}
				
			});
		}
		
		private void initScrollview() {
			
			for (int i = 0; i < itemList.Count; i ++) {
				// Builds the rows in rotated order. For example, with 12 items and m_nStartID 10,
				// the list indices are 9, 10, 11, 0, 1, …, 8, and the sorry entry goes just before
				// index 0. Row 3 therefore has reel id (3+10)%13 = 0.
				int nID = (m_nStartID +i-1) % itemList.Count;
				
				if (nID == 0) {
					GameObject item0 = NGUITools.AddChild (grid, sorryItem);
					item0.SetActive(true);
					item0.name = string.Format("points_lottery_scrollview_item(clone)");
					
					UIWidget widget0 = item0.GetComponent<UIWidget> ();
					widget0.SetAnchor (grid.transform.parent);
					widget0.bottomAnchor.target = null;
					widget0.topAnchor.target = null;
				}
				
				GameObject item = NGUITools.AddChild (grid, itemPrefabs);
				item.SetActive (true);
				item.GetComponent<PointsLotteryScrollviewItem>().setItemInfo(itemList[nID]);
				
				UIWidget widget = item.GetComponent<UIWidget> ();
				widget.SetAnchor (grid.transform.parent);
				widget.bottomAnchor.target = null;
				widget.topAnchor.target = null;
			}
			
			// A copy of the first row (itemList[m_nStartID-1]) is appended, so the strip looks
			// unbroken when FixedUpdate jumps back by m_fListHeight.
			GameObject objItem = NGUITools.AddChild (grid, itemPrefabs);
			objItem.GetComponent<PointsLotteryScrollviewItem>().setItemInfo(itemList[m_nStartID-1]);
			
			UIWidget objWidget = objItem.GetComponent<UIWidget> ();
			objWidget.SetAnchor (grid.transform.parent);
			objWidget.bottomAnchor.target = null;
			objWidget.topAnchor.target = null;
			
			UIGrid uigrid = grid.GetComponent<UIGrid> ();
			
			uigrid.Reposition ();
			
			// Count+1 cells: all the items plus the sorry entry. The extra copy at the end is left
			// out.
			m_fListHeight = uigrid.cellHeight * (itemList.Count + 1);
			m_fItemHeight = uigrid.cellHeight;
			
			m_nCurrID = m_nStartID;
		}
		
		private void clearScrollview() {
			if (grid != null) {
				for (int i = grid.transform.childCount, n = 0; n < i ; n++) {
					Transform child = grid.transform.GetChild(n);
					Destroy(child.gameObject);
				}
				
				grid.transform.DetachChildren();
			}
		}
		
		/// <summary>
		/// Restarts the spin from rest at speed 0.05 and step 1. It clears any earlier stop request
		/// and restarts the slider animation from time 0.
		/// </summary>
		public void startAnimation() {
			if (aniSilder != null) {
				aniSilder.enabled = true;
				aniSilder.Play ("points_lottery_thumb", -1, 0.0f);
			}
			
			grid.transform.localPosition = Vector3.zero;
			
			m_nCurrRound = 0;
			m_nStep = 1;
			m_fSpeed = 0.05f;
			m_bIncreadSpeed = true;
			m_bDecreadAble = false;
			m_bDecreadSpeed = false;
			m_bRunAnimation = true;
			m_fDetal = 0.0f;
			m_nCurrID = m_nStartID;
			m_nStopID = -1;
		}
		
		/// <summary>
		/// Only records the target and requests slowing; showingItem decides when slowing actually
		/// starts.
		/// </summary>
		public void stopAnimation(int nStopID) {
			m_nStopID = nStopID;
			m_bDecreadAble = false;
			m_bDecreadSpeed = true;
		}

		// Update is called once per frame
		void Update () {
			
			if (messageList.Count > 0) {
				Message msg = messageList [0];
				
				handleUIMessage (msg);
				
				messageList.Remove (msg);
			}

		}
		
		void FixedUpdate() {
			if (!m_bRunAnimation) {
				return;
			}
			
			// Moves the grid by a share of one cycle height each fixed step. For example, at speed
			// 0.26 the reel travels 0.26 cycles per second.
			float fDetal = m_fListHeight * Time.fixedDeltaTime * m_fSpeed;
			
			grid.transform.localPosition += new Vector3(0.0f, fDetal, 0.0f);
			
			float fPositionY = grid.transform.localPosition.y;
			
			// Subtracting a full cycle keeps the position inside 0 up to m_fListHeight. The
			// duplicated last row makes this jump invisible.
			if (fPositionY >= m_fListHeight) {
				
				fPositionY -= m_fListHeight;
				
				grid.transform.localPosition = new Vector3(0.0f, fPositionY, 0.0f);
			}
			
			// Turns the position into a reel id. For example, with 12 items and y of 4.5 cells, (4
			// + 10) % 13 = 1, which is itemList[0].
			int nID = (int)(fPositionY / m_fItemHeight) + m_nStartID;
			
			nID = nID % (itemList.Count + 1);
			
			if (m_nCurrID != nID) {
				m_nCurrID = nID;
				
				showingItem();
			}
		}
		
		
		private void showingItem() {
			if (!m_bRunAnimation) {
				return;
			}
			
			// After five rounds, the reel is forced to stop on the sorry entry and a tip says a
			// network error occurred and 500 points will be taken.
			if( m_nCurrRound == 5 ) {
				stopAnimation(0);
				TipsWidget.showTip("发生网络异常,本次抽奖将扣取500积分!");
			}
			
			if (m_nCurrID == m_nStartID) {
				m_nCurrRound ++;
			}
			
			// While speeding up, each new item raises the step by one and sets speed to 0.02 +
			// 0.02·step, until step reaches itemList.Count. Slowing is only looked at after
			// speeding up has finished.
			if (m_bIncreadSpeed) {
				if (m_nStep < itemList.Count) {
					m_nStep ++;
					
					m_fSpeed = (0.02f  + m_nStep * 0.02f);
				} else {
					m_bIncreadSpeed = false;
				}
			} else if ( m_bDecreadSpeed && 
			   		    m_nCurrRound >= m_nMinRound ){
				
				// Slowing starts the first time the stop id comes into view after m_nMinRound
				// rounds. The step is then set to Count+1. After Count+1 more id changes, which is
				// one full cycle, speed reaches 0 with the stop id back in view.
				if (!m_bDecreadAble) {
					
					m_bDecreadAble = (m_nCurrID == m_nStopID) ? true : false;
					
					if (m_bDecreadAble) {
						m_nStep = itemList.Count + 1;
					}
				} else if (m_nStep > 0) {
					m_nStep --;
					
					m_fSpeed = m_nStep * 0.02f ;
					
					if (m_nStep == 0) {
						m_bDecreadSpeed = false;
						m_bDecreadAble = false;
						m_bRunAnimation = false;
						
						if (btnStart != null) {
							btnStart.isEnabled = true;
						}

						// A stop on id 0 (sorry, or an error) re-enables the button but shows no
						// popup.
						if (pointsLotteryWidget != null && m_nStopID > 0) {
							pointsLotteryWidget.showResultWidget(itemList[m_nStopID-1]);
						}
					}
				}
			}
		}
		
		private void handleUIMessage(Message msg) {
			if (msg.cid == 5020) {
				startPointsLotteryCallback (msg.getJData());
			}
		}
		
		public void dataCallback(Message msg) {
			
			if (msg.cid == 5020) {
				messageList.Add(msg);
			}
		}
		
		// 发送抽奖消息
		public void startPointsLottery() {
			// Below 500 points, nothing is sent. The player sees the not-enough-points widget if
			// one is set, otherwise a tip.
			long lPoint = UserInfo.getInstance ().getPoints ();
			
			if (lPoint < 500) {
				if(noEnoughPointWidget != null) {
					noEnoughPointWidget.SetActive (true);
				} else {
					TipsWidget.showTip ("您的积分不足,攒够500积分就可以抽一次奖哟!");
				}
				
				return;
			}
			
			Hashtable hashtable = new Hashtable ();
			hashtable.Add ("uid", UserInfo.getInstance().getUserId());

			sclient.send (5020, hashtable);

			if (btnStart != null) {
				btnStart.isEnabled = false;
			}
			
			// The reel starts spinning before the reply arrives. The reply only sets where it
			// stops.
			startAnimation ();
		}
		
		private void startPointsLotteryCallback(JsonData data) {
			if (data == null || data ["code"] == null) {
				stopAnimation(0);
				return;
			}
			
			int nCode = ConvertUtil.ToInt32 (data ["code"]);
			
			// -97 means not enough points and -410 means the lottery is closed. Both stop the reel
			// on the sorry entry with a tip, and any other code goes on to read the id.
			if (nCode == -97) {
				stopAnimation(0);
				TipsWidget.showTip ("您的积分不足,攒够500积分就可以抽一次奖哟!");
				return;
			} else if (nCode == -410) {
				stopAnimation(0);
				TipsWidget.showTip ("抽奖功能己关闭,请稍候再试!");
				return;
			}
			
			int nID = ConvertUtil.ToInt32 (data ["id"]);
			
			// Valid ids are 0 to itemList.Count, matching the reel ids. Anything outside that
			// stops on the sorry entry with an error tip.
			if (nID < 0 || nID > itemList.Count) {
				stopAnimation(0);
				
				TipsWidget.showTip ("抽奖功能发生未知错误,询稍候再试!");
				return;
			}
			
			if (data ["user"] != null) {
				UserInfo.getInstance().updateUserInfoByJson(data ["user"]);
			}
			
			// The user data from the reply has already been applied above, before the reel is told
			// where to stop.
			stopAnimation(nID);
		}
		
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
