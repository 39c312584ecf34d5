/*
 * Shows another player's profile and gift panel. When the object is enabled it clears the text
 * fields, shows either the add-friend or the delete-friend button, and sends request 3014 for the
 * stored user id while a loading widget is visible. Replies from the socket event are queued by
 * dataCallback and handled one per frame in Update. The handler checks the reply code, then fills
 * the profile labels from "result" and the gift slots from "gifts". Callers must call
 * setUserID(long), and optionally setAddFriend, before activating the object, because OnEnable
 * reads both values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using YZSocket;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
	public class UserInfoWidget : AbstractNetCallback
    {
		/// <summary>
		/// Replies queued by dataCallback and removed in arrival order by Update, which handles at
		/// most one per frame.
		/// </summary>
		protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();
		
		private int m_nSex = 0;
		/// <summary>
		/// Resource path of the fallback avatar. setUserSex sets it and setIconUrl reads it, so the
		/// sex has to be applied before the icon.
		/// </summary>
		private string m_strDefTexture = null;
		private string m_strTexture = null;
		private string m_strIconUrl = null;
		private long m_nUserID = 0;
		private string m_strFriendName = null;
		/// <summary>
		/// Decides in OnEnable which button is shown: true shows add-friend, false shows
		/// delete-friend.
		/// </summary>
		private bool m_bAddFriendWidget = false;
		/// <summary>
		/// Keeps addDelegate and removeDelegate from subscribing or unsubscribing twice.
		/// </summary>
		private bool bInitDelegate = false;
		
		public GameObject loadingWidget;
		public GameObject giveUserGiftWidget;
		public GameObject deleteConfirmWidget;
		public GameObject selectGiftWidget;
		
		private Transform ctrlUserIcon;
		private Transform ctrlUserSex;
		private Transform ctrlUserName;
		private Transform ctrlUserID;
		
		private Transform ctrlVipIcon;
		private Transform ctrlGold;
		private Transform ctrlCrystal;
		private Transform ctrlScore;
		
		private Transform ctrlGameLevelV;
		private Transform ctrlGameLevelIcon;
		
		private Transform ctrlSkillLevelV;
		private Transform ctrlSkillLevelIcon;
		
		private Transform ctrlWealthV;
		private Transform ctrlWealthN;

		private Transform ctrlRecordV;
		private Transform ctrlComment;
		private Transform ctrlAddr;
		private Transform ctrlContact;
		
        /// <summary>
        /// Three card slots named poker1..poker3, filled by setMaxCard.
        /// </summary>
        private Transform[] ctrlPoker = new Transform[3];
		
		private Transform giftList;
		private Transform giftTotalNum;
		/// <summary>
		/// Eight gift slots named gift1..gift8, indexed by gift id minus one.
		/// </summary>
		private Transform[] giftItems = new Transform[8];

		private Transform driver_blank;
		private Transform driver_bg;
		private Transform driver_name;
		private Transform driver_icon;
		private Transform driver_type;
		
		private Transform btnAddFriend;
		private Transform btnDeleteFriend;
		private Transform vipFlag;

		/// <summary>
		/// Indexed by the sex value from the server: 0 picks "sex_girl" and 1 picks "sex_boy".
		/// </summary>
		private string[] strSex = { "sex_girl", "sex_boy" };

        void Awake()
        {
            // FindChild returns null for a missing child, so most setters check their control for
            // null before writing to it.
            Transform bg = this.transform.FindChild("info_bg");
			ctrlUserIcon = bg.FindChild("user_icon");
			ctrlUserSex = bg.FindChild("user_sex");
			ctrlUserName = bg.FindChild("user_name");
			ctrlUserID = bg.FindChild("uidV");
			
			ctrlVipIcon = bg.FindChild("user_level");
			ctrlGold = bg.FindChild("goldV");
			ctrlCrystal = bg.FindChild("crystalV");
			ctrlScore = bg.FindChild("scoreV");
			
			ctrlGameLevelV = bg.FindChild("game_levelV");
			ctrlGameLevelIcon = bg.FindChild("game_level_icon");
			
			ctrlSkillLevelV = bg.FindChild("skill_levelV");
			ctrlSkillLevelIcon = bg.FindChild("skill_level_icon");
			
			ctrlWealthV = bg.FindChild("wealthV");
			ctrlWealthN = bg.FindChild("wealthN");
			
			ctrlRecordV = bg.FindChild("recordV");

			ctrlComment = bg.FindChild("commentV");
			ctrlContact = bg.FindChild("concantV");
			ctrlAddr = bg.FindChild("addrV");
			
			vipFlag = bg.FindChild("vip_flag");
			
			driver_blank = transform.FindChild("driver_info/blank");
			driver_bg = transform.FindChild("driver_info/driver_bg");
			driver_name = transform.FindChild("driver_info/driver_bg/name");
			driver_icon = transform.FindChild("driver_info/driver_bg/driver");
			driver_type = transform.FindChild("driver_info/driver_bg/type");
			
			btnAddFriend = transform.FindChild("add_friend");
			btnDeleteFriend = transform.FindChild("delete_friend");
			// Both buttons stay hidden until OnEnable picks one from m_bAddFriendWidget.
			if (btnAddFriend != null) btnAddFriend.gameObject.SetActive(false);
			if (btnDeleteFriend != null) btnDeleteFriend.gameObject.SetActive(false);
			
			for (int i = 0; i < 3; i++) {
				ctrlPoker[i] = bg.FindChild("poker" + (i + 1));
			}
			
			giftTotalNum = transform.FindChild("gift_list/num_bg/numV");
			for (int i = 0; i < 8; i++) {
				string strName = string.Format("gift_list/Scroll View/gifts/gift{0}", i + 1);
				giftItems[i] = transform.FindChild(strName);
			}
			
			// These four widgets are assigned in the inspector. A missing one is only logged, and
			// the methods that use it skip that step.
			if (loadingWidget == null || giveUserGiftWidget == null || deleteConfirmWidget == null || selectGiftWidget == null) 	
			{
				Debug.LogError("there are some object not to set");
			}
        }
		
		/// <summary>
		/// Clears only the text fields and the avatar, so a new user's identity doesn't show the
		/// previous user's. Gold, levels, cards, gifts and driver keep their old values until the
		/// reply arrives.
		/// </summary>
		private void resetUI()
		{
			setUserID(string.Empty);
			setUserName(string.Empty);
			setIconUrl(string.Empty);
			
			setComment(string.Empty);
			setContact(string.Empty);
			setAddress(string.Empty);
		}
		
		/// <summary>
		/// Loads no image from the network. It only looks for a cached file such as
		/// ".../Resources/user/user_abc.png" when getUrlFileName returns "abc". If there is no file
		/// name, or the cached file is missing, empty or can't be decoded, it shows the default
		/// avatar.
		/// </summary>
		private void setIconUrl(string strIconUrl)
		{
			m_strIconUrl = strIconUrl;
            if (ctrlUserIcon == null) return;
			
			string strCachePath = null;
			strCachePath = UnityEngine.Application.persistentDataPath + "/Resources/user";
			if (!Directory.Exists(strCachePath)) {
				Directory.CreateDirectory(strCachePath);
			}
			
			Texture iconTex = null;
			string strFileName = UserInfo.getUrlFileName(strIconUrl);
			if (string.IsNullOrEmpty(strFileName)) {
				iconTex = Resources.Load<Texture>(m_strDefTexture);
	            ctrlUserIcon.GetComponent<UITexture>().mainTexture = iconTex;
				
				return;
			}
			m_strTexture = string.Format("{0}/user_{1}.png", strCachePath, strFileName);
			if (!string.IsNullOrEmpty(m_strTexture)) {
				if (File.Exists(m_strTexture) && UserInfo.getFileSize(m_strTexture) > 0) {
					// The 2x2 size is a placeholder. LoadImage replaces the texture size with the
					// decoded image's size.
					Texture2D fileTex = new Texture2D(2, 2);
					if (fileTex.LoadImage(File.ReadAllBytes(m_strTexture))) {
						iconTex = fileTex;
				    }
				}
			}

			if (iconTex == null) {
				iconTex = Resources.Load<Texture>(m_strDefTexture);
			}
			
            ctrlUserIcon.GetComponent<UITexture>().mainTexture = iconTex;
		}
		
		private void setUserSex(int nSex)
		{
			if (ctrlUserSex != null) {
				ctrlUserSex.GetComponent<UISprite>().spriteName = strSex[nSex];
			}
			m_nSex = nSex;
			
			// With sex 1 the fallback becomes "common/user_1".
			m_strDefTexture = string.Format("common/user_{0}", nSex);
		}
		
		private void setUserName(string strName)
		{
			if (ctrlUserName != null) {
				ctrlUserName.GetComponent<UILabel>().text = strName;
			}
		}

		private void setUserID(string strUID)
		{
			if (ctrlUserID != null) {
				ctrlUserID.GetComponent<UILabel>().text = strUID;
			}
		}
		
		private void setGold(string strGold)
		{
			if (ctrlGold != null) {
				ctrlGold.GetComponent<UILabel>().text = strGold;
			}
		}
		private void setCrystal(string strCrystal)
		{
			if (ctrlCrystal != null) {
				ctrlCrystal.GetComponent<UILabel>().text = strCrystal;
			}
		}

		private void setScore(string strScore)
		{
			if (ctrlScore != null) {
				ctrlScore.GetComponent<UILabel>().text = strScore;
			}
		}
		
		private void setGameLevel(int nLevel)
		{
			if (ctrlGameLevelV != null) {
				// A level of 5 is shown as "L5".
				ctrlGameLevelV.GetComponent<UILabel>().text = string.Format("L{0}", nLevel);
			}
			
			if (ctrlGameLevelIcon != null) {
				ctrlGameLevelIcon.GetComponent<GameLevel>().setGameLevel(nLevel);
			}
		}
		
		private void setSkillLevel(int nLevel)
		{
			if (ctrlSkillLevelV != null) {
				ctrlSkillLevelV.GetComponent<UILabel>().text = string.Format("L{0}", nLevel);
			}
			
			if (ctrlSkillLevelIcon != null) {
				ctrlSkillLevelIcon.GetComponent<SkillLevel>().setSkillLevel(nLevel);
			}
		}

		private void setWealthLevel(int nLevel)
		{
			if (ctrlWealthV != null) {
				ctrlWealthV.GetComponent<UILabel>().text = string.Format("L{0}", nLevel);
			}

			if (ctrlWealthN != null) {
				// The wealth title for the level comes from UserInfo.
				ctrlWealthN.GetComponent<UILabel>().text = UserInfo.getInstance().getlWealthName(nLevel);
			}
		}
		
		private void setComment(string strComment)
		{
			if (ctrlComment != null) {
				ctrlComment.GetComponent<UILabel>().text = strComment;
			}
		}
		
		private void setContact(string strContact)
		{
			if (ctrlContact != null) {
				ctrlContact.GetComponent<UILabel>().text = strContact;
			}
		}
		
		private void setAddress(string strAddr)
		{
			if (ctrlAddr != null) {
				ctrlAddr.GetComponent<UILabel>().text = strAddr;
			}
		}
		
		/// <summary>
		/// An empty value shows the plain "poker" sprite in all three slots. Otherwise the value
		/// needs at least three comma-separated parts, each added to "poker_" to give a sprite
		/// name.
		/// </summary>
		private void setMaxCard(string strMaxCard)
		{
			if (string.IsNullOrEmpty(strMaxCard)) {
				for (int i = 0; i < 3; i++) {
					ctrlPoker[i].GetComponent<UISprite>().spriteName = "poker";
				}
				return;
			}
	
			string[] arrMaxCard = strMaxCard.Split(',');
			for (int i = 0; i < 3; i++) {
				ctrlPoker[i].GetComponent<UISprite>().spriteName = string.Format("poker_{0}", arrMaxCard[i]);
			}
		}
		
		/// <summary>
		/// The win rate is rounded down by integer division. For example, 3 wins and 1 loss gives
		/// 300/4 = 75. A player with no games shows 100.
		/// </summary>
		private void setRecord(long nWin, long nLose)
		{
        	int nRateWin = 0;
        	long nTotal = nWin + nLose;
        	if (nTotal == 0) {
        		nRateWin = 100;
        	} else {
        		nRateWin = (int)(nWin * 100 / nTotal);
        	}

			if (ctrlRecordV != null) {
				// Produces text such as "75%(3胜/1负)".
				ctrlRecordV.GetComponent<UILabel>().text = string.Format("{0}%({1}胜/{2}负)", nRateWin, nWin, nLose);
			}
		}
		
		/// <summary>
		/// Level 0 still sets the sprite "level_vip0" but hides the VIP flag.
		/// </summary>
		private void setVipLevel(int nLevel)
		{
			string strSprite = string.Format("level_vip{0}", nLevel);
			if (ctrlVipIcon != null) {
				ctrlVipIcon.GetComponent<UISprite>().spriteName = strSprite;
			}
			if (vipFlag != null) {
				vipFlag.gameObject.SetActive(nLevel > 0);
			}
		}
		
		private void setDriver(int driverid)
		{
			// A driver id of 0 means no driver, so the blank panel is shown in place of the driver
			// card.
			if (driverid == 0) {
				driver_bg.gameObject.SetActive(false);
				driver_blank.gameObject.SetActive(true);
				// 木有司机
			} else {
				// Removes the 『 』 brackets from the driver's colored name. The background,
				// portrait and type sprites are built from the driver's level, id and type.
				driver_name.GetComponent<UILabel>().text = DriverInfo.getInstance().getDriverColorName(driverid).Replace("『","").Replace("』","");
				driver_bg.GetComponent<UISprite>().spriteName = "driver_bg" + DriverInfo.getInstance().GetDriverLevel(driverid);
				driver_icon.GetComponent<UISprite>().spriteName = "driver" + driverid;
				driver_type.GetComponent<UISprite>().spriteName = "type" + DriverInfo.getInstance().GetDriverType(driverid);
				driver_bg.gameObject.SetActive(true);
				driver_blank.gameObject.SetActive(false);
			}
		}

		void Start () 
		{	
			
		}
		
		/// <summary>
		/// Handles one queued message per frame. The message is removed only after handleUIMessage
		/// returns.
		/// </summary>
		void Update () 
		{
			if (messageList.Count > 0) {
				YZSocket.Message data = messageList[0];
				handleUIMessage(data);
				messageList.Remove(data);
			}
		}
		
		private void handleUIMessage(YZSocket.Message msg) {
			if (msg.cid == 3014) {			
				getUserGiftDataCallback(msg.getJData());
				// The loading widget is hidden after any 3014 reply, even one whose code is
				// rejected.
				if (loadingWidget != null) {
					loadingWidget.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Continues only when "code" is present and parses to 1. Any other value returns without
		/// touching the UI. "result" and "gifts" are each optional.
		/// </summary>
		private void getUserGiftDataCallback(JObject data)
		{
			JToken t2 = null;
			
			if (data == null) {
				return;
			}
			
			if (data.TryGetValue("code", out t2) == false) { // 验证失败 code即是错误码
				return;
			}
			if (Convert.ToInt16(t2.ToString()) != 1) { // 验证失败 code即是错误码
				return;
			}
		
			if (data.TryGetValue("result", out t2)) {
				parseUserInfoByJson(t2.ToString());
			}
			
			if (data.TryGetValue("gifts", out t2)) {
				parseGiftInfoByJson(t2.ToString());
			}

			return;
		}

		/// <summary>
		/// The "result" object arrives as text and is parsed again here. Sex is read before "img"
		/// so that setIconUrl falls back to the correct default avatar.
		/// </summary>
		private void parseUserInfoByJson(string strJson)
		{
			if (strJson == null || strJson.Length == 0) {
				return;
			}
			JObject json = JObject.Parse(strJson);
			
			JToken t = null;

			if ( json.TryGetValue("sex", out t)) {
				setUserSex(Convert.ToInt16(t.ToString()));
			}
			
			if ( json.TryGetValue("uid", out t)) {
				setUserID(t.ToString());
			}
			
			if (json.TryGetValue("img", out t)) {
				setIconUrl(t.ToString());
			}
			
			if ( json.TryGetValue("nickname", out t)) {
				// Wraps the nickname in NGUI color markup, "[" + nicknameColor + "]" + name +
				// "[-]".
				setUserName("["+json["nicknameColor"]+"]" + t.ToString() + "[-]");
			}

			// Wealth is based on gold plus bank gold, and a missing key counts as 0. For example,
			// gold 1000 and bankgold 500 ask getlWealthLevel for 1500. Only gold is shown as a
			// label.
			long nGold = 0;
			long nBankGold = 0;
			if ( json.TryGetValue("gold", out t)) {
				nGold = Convert.ToInt64(t.ToString());
				setGold(Extends.ToGold(nGold));
			}

			if ( json.TryGetValue("bankgold", out t)) {
				nBankGold = Convert.ToInt64(t.ToString());
			}
			
			UserInfo uInfo = UserInfo.getInstance();
			int nWealthLevel = uInfo.getlWealthLevel(nGold + nBankGold);
			setWealthLevel(nWealthLevel);
			
			if (json.TryGetValue("crystal", out t)) {
				setCrystal(t.ToString());
			}
			
			if (json.TryGetValue("score", out t)) {
				setScore(t.ToString());
			}
			
			// A missing win or lose value counts as 0. The record, game level and skill level are
			// still always set from these values.
			long nWin = 0;
			if (json.TryGetValue("win", out t)) {
				nWin = Convert.ToInt64(t.ToString());
			}
			
			long nLose = 0;
			if (json.TryGetValue("lose", out t)) {
				nLose = Convert.ToInt64(t.ToString());
			}
			
			setRecord(nWin, nLose);
				
			int nGameLevel = uInfo.getLevel(nWin, nLose);
			setGameLevel(nGameLevel);
				
			int nSkillLevel = uInfo.getSkillLevel(nWin);
			setSkillLevel(nSkillLevel);
				
			if (json.TryGetValue("viplevel", out t)) {
				int viplevel = Convert.ToInt16(t.ToString());
				setVipLevel(viplevel);
			}

			if (json.TryGetValue("comment", out t)) {
				setComment(t.ToString());
			}
			
			if (json.TryGetValue("contact", out t)) {
				setContact(t.ToString());
			}
			
			if (json.TryGetValue("addr", out t)) {
				setAddress(t.ToString());
			}
			
			if (json.TryGetValue("maxcards", out t)) {
				setMaxCard(t.ToString());
			}
			// "drivid" is read with the indexer, not TryGetValue, so its value decides the driver
			// panel on every reply.
			setDriver(Convert.ToInt16( json["drivid"] ));
		}
		
		/// <summary>
		/// Each array element is parsed again as an object. A missing id or num counts as 0. For
		/// example, [{id:2,num:3},{id:5,num:1}] fills slots 2 and 5 and shows a total of 4. Gift
		/// ids must lie between 1 and 8.
		/// </summary>
		private void parseGiftInfoByJson(string strJson)
		{
			if (strJson == null || strJson.Length == 0) {
				return;
			}
			
			JToken t = null;
			JArray gifts = JArray.Parse(strJson);

			int nGiftTotal = 0;
            for (int i = 0; i < gifts.Count; i++)
            {
				JObject gift = JObject.Parse(gifts[i].ToString());
				
				int nGiftID = 0;
				if ( gift.TryGetValue("id", out t)) {
					nGiftID = Convert.ToInt16(t.ToString());
				}
			
				int nGiftNum = 0;
				if ( gift.TryGetValue("num", out t)) {
					nGiftNum = Convert.ToInt16(t.ToString());
				}
				
				nGiftTotal += nGiftNum;
				
				setGiftInfo(nGiftID, nGiftNum);
			}
			
			// Slots not listed in the reply keep whatever they showed before.
			setGiftTotlalNum(nGiftTotal);
		}
		
		private void setGiftInfo(int nGiftID, int nGiftNum)
		{
			// Gift id 1 maps to giftItems[0]. An id outside 1..8 falls outside the array.
			Transform giftItem = giftItems[nGiftID - 1];
			if (giftItem != null) {
				giftItem.GetComponent<UserGiftItem>().setGiftItemInfo(nGiftID, nGiftNum);
			}
		}
		
		private void setGiftTotlalNum(int nTotal)
		{
			if (giftTotalNum != null) {
				giftTotalNum.GetComponent<UILabel>().text = string.Format("礼物数量:{0}", nTotal);
			}
		}

		/// <summary>
		/// Subscribes before sending the request so the reply event is already being listened to.
		/// The request itself goes last, after the reset and the button choice.
		/// </summary>
		void OnEnable()
		{
			addDelegate();
			
			resetUI();
			
			if (btnAddFriend != null) {
				btnAddFriend.gameObject.SetActive(m_bAddFriendWidget);
			}
			
			if (btnDeleteFriend != null) {
				btnDeleteFriend.gameObject.SetActive(!m_bAddFriendWidget);
			}
			
			viewUserInfo();
		}
		
		private void viewUserInfo()
		{
			// The request carries only the target user id, under the key "userid".
			System.Collections.Hashtable message = new System.Collections.Hashtable();
            message.Add("userid", m_nUserID);
            sclient.send(3014, message);
			
			if (loadingWidget != null) {
				loadingWidget.SetActive(true);
			}
		}
		
		void OnDisable()
		{
			removeDelegate();
		}
		
		private void addDelegate()
		{
			// Registers the connect and disconnect handlers, calls initNetWork, then registers
			// dataCallback on sclient. The flag stops a second enable from adding the handlers
			// again.
			if (bInitDelegate == false) {
		        Constant.callBack_Connect += connectCallback;
		        Constant.callBack_Disconnect += disconnectCallback;
				initNetWork();
		        sclient.CallBack_game_Event += dataCallback;
		
		        bInitDelegate = true;
			}
		}
		
		private void removeDelegate()
		{
			// After this, dataCallback no longer queues replies. Messages already queued stay in
			// messageList and are handled once Update runs again.
			if (bInitDelegate == true) {
		        Constant.callBack_Connect -= connectCallback;
		        Constant.callBack_Disconnect -= disconnectCallback;
		        sclient.CallBack_game_Event -= dataCallback;
		
		        bInitDelegate = false;
			}
		}
		
		/// <summary>
		/// Public overload taking a number. It only stores the id for the next OnEnable request,
		/// unlike the private string overload, which writes the label.
		/// </summary>
		public void setUserID(long nUID)
		{
			m_nUserID = nUID;
		}
		
		/// <summary>
		/// Switches the buttons right away and also stores the flag, so the same choice is applied
		/// again on the next OnEnable.
		/// </summary>
		public void setAddFriend(bool bAddFriend, string strFriendName)
		{
			if (btnAddFriend != null) {
				btnAddFriend.gameObject.SetActive(bAddFriend);
			}
			
			if (btnDeleteFriend != null) {
				btnDeleteFriend.gameObject.SetActive(!bAddFriend);
			}
			
			m_strFriendName = strFriendName;
			m_bAddFriendWidget = bAddFriend;
		}
		
		
		//网络错误回调
        public override void netError()
        {
        }
		
		public void connectCallback(bool success, Erro_Socket error, string exception) {
		}
		
		public void disconnectCallback(bool success, Erro_Socket error, string exception) {
		}
		
		/// <summary>
		/// Only 3014 replies are queued. The UI is changed later in Update, not inside this event
		/// handler.
		/// </summary>
		public void dataCallback(YZSocket.Message msg) {
			if (msg.cid == 3014) {
				messageList.Add(msg);
			}
		}
		
		public void close()
		{
			this.gameObject.SetActive(false);
		}
		
		public void giveUserGift()
		{
			// Hides this panel before opening the gift widget for the same user id.
			this.gameObject.SetActive(false);
			
			if (giveUserGiftWidget != null) {
				giveUserGiftWidget.GetComponent<GiveGiftWidget>().setUserTo(m_nUserID);
				giveUserGiftWidget.SetActive(true);
			}
		}
		
		public void addFriend()
		{
			if (selectGiftWidget != null) {
				// Opens the gift-selection widget aimed at the displayed user.
				selectGiftWidget.GetComponent<SelectGiftWidget>().setUserTo(m_nUserID);
				selectGiftWidget.SetActive(true);
			}
		}
		
		public void deleteFriend()
		{
			if (deleteConfirmWidget != null) {
				// The confirmation widget receives the displayed user's id and the name given
				// earlier to setAddFriend.
				FriendItem item = new FriendItem();
				item.m_nFriendID = m_nUserID;
				item.m_strName = m_strFriendName;
				deleteConfirmWidget.GetComponent<DeleteFriendWidget>().setFriendInfo(item);
				deleteConfirmWidget.SetActive(true);
			}
		}
        
    }
}
