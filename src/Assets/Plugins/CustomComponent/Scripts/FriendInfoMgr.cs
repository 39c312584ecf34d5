/*
 * FriendInfoMgr drives one row of a friend list. setFriendInfo shows a default avatar chosen by
 * sex, queues a download of the friend's icon, fills the name and state, and shows the join button
 * only for state 2. Clicks on the row, on join and on delete, and a matching finished deletion,
 * are forwarded by SendMessage to the listener passed in. Giving a car goes through
 * GiveWidgetScript and giving a gift through WidgetMgr. The row, join and give-car handlers are
 * added once in Start, while the gift handler is added in OnEnable and removed in OnDisable,
 * guarded by flags.
 */
using UnityEngine;

namespace SYNEVAN
{
	public class FriendInfoMgr : MonoBehaviour
	{
		#region member
		public UITexture texIcon;
		public UILabel labName;
		public UILabel labState;
		public UIButton btnJoinGame;

		public UIButton btnGiveDriver;					// 赠送车辆
		
		public GameObject eventListener;				// 事件监听
		
		/// <summary>
		/// Set by setFriendInfo and read by every click handler.
		/// </summary>
		private FriendItem m_oItemInfo;					// 子项的相关信息
		/// <summary>
		/// Resources path of the avatar shown until the downloaded icon replaces it.
		/// </summary>
		private string m_strDefTexture;					// 默认加载的图片
		public GiveWidgetScript giveWidgetScript;		// 送车的
		#endregion

        #region start
        // Use this for initialization
		void Start ()
		{
			// 注册事件
			EventDelegate deleagteOnClick = new EventDelegate (this, "viewFriendInfo");
			// The row's own UIButton opens the friend's info through the listener.
			this.transform.GetComponent<UIButton>().onClick.Add(deleagteOnClick);
			
			EventDelegate eDelegateJoinGame = new EventDelegate(this, "joinFriendsGame");
			this.btnJoinGame.onClick.Add(eDelegateJoinGame);

			EventDelegate eDelegateGiveDriver = new EventDelegate(this, "giveDriver");
			btnGiveDriver.onClick.Add(eDelegateGiveDriver);
		}
        #endregion
		
		#region private member
        private UIButton btnGiveGift;               // 赠送礼物按钮

        private bool m_bInitControl = false;
        private bool m_bInitListener = false;

        private void OnEnable()
        {
            this.initControl();
            this.addListener();
        }

        private void OnDisable()
        {
            this.removeListener();
        }

        private void initControl()
        {
            if (this.m_bInitControl)
            {
                return;
            }

            this.m_bInitControl = true;

            this.btnGiveGift = transform.findComponent<UIButton>("btnGiveGift");
        }

        private void addListener()
        {
            if (this.m_bInitListener)
            {
                return;
            }

            this.m_bInitListener = true;

            EventDelegate deleagteOnClick = new EventDelegate(this, "giveGift");
            // Adds the gift handler. removeListener builds a new EventDelegate for the same target
            // and method to remove it.
            this.btnGiveGift.onClick.Add(deleagteOnClick);
        }

        private void removeListener()
        {
            EventDelegate deleagteOnClick = new EventDelegate(this, "giveGift");
            // Removal relies on the new EventDelegate matching the one added in addListener.
            this.btnGiveGift.onClick.Remove(deleagteOnClick);
            this.m_bInitListener = false;
        }
		#endregion
		
		#region public member function
		// 设置信息
		public void setFriendInfo(FriendItem item, GameObject listener){
			if(item == null){
				return ;
			}
			
			m_oItemInfo = item;
			
			// 图像文件路径
			string imagePath = item.m_strIconUrl;
			
			// 默认图片
			m_strDefTexture = string.Format("common/user_{0}", item.m_nSex);
			
			// The default avatar is shown at once. For example, sex 1 loads "common/user_1" from
			// Resources.
			if(texIcon != null){
				texIcon.mainTexture = Resources.Load<Texture>(m_strDefTexture);
			}
			
			// An empty icon URL keeps the default avatar and starts no download.
			if(!string.IsNullOrEmpty(imagePath)){
				downloadFriendTexture(item.m_nFriendID.ToString(),imagePath); // 异步查找和显示图片
			}
			
			if(labName != null){
				labName.text = item.m_strName;
			}
			
			if(labState != null){
				labState.text = m_oItemInfo.getState();
			}
			
			if(btnJoinGame != null){
				// The join button is shown only when the friend's state is 2.
				btnJoinGame.gameObject.SetActive(m_oItemInfo.m_nState == 2);
			}
			
			eventListener = listener;
			
			this.gameObject.SetActive(true);
		}
		#endregion
		
		#region event response
		// Item被点击
		public void viewFriendInfo(){
			if(eventListener != null){
				eventListener.SendMessage("showFriendInfo", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public void joinFriendsGame(){
			if(eventListener != null){
				eventListener.SendMessage("joinFriendsGame", m_oItemInfo.m_nFriendID, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public void deleteFriend(){
			if(eventListener != null){
				eventListener.SendMessage("confirmDeleteFriend", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// 接收到删除好友的消息
		private void deleteFriendFinished(long nFriendID){
			// Every row receives deletion notices, and only the row whose friend id matches
			// destroys itself.
			if(m_oItemInfo.m_nFriendID != nFriendID){
				return ;
			}
			
			// 删除
			GameObject.Destroy(this.gameObject);

			// Destroy takes effect at the end of the frame, so this row can still notify the
			// listener with true, meaning the friend count changed.
			if(eventListener != null){
				eventListener.SendMessage("flushFriendList", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		#endregion
		
		#region private member function
		// 异步加载图片	
		private void downloadFriendTexture(string strUID, string strIconUrl){
			
			// 头像文件夹
			string facePath = YZSocket.Constant.getFaceDir();
			
			string urlFileName = UserInfo.getUrlFileName(strIconUrl);
			// When no file name can be taken from the URL, the default avatar stays and no
			// download is queued.
			if(string.IsNullOrEmpty(urlFileName)){
				return;
			}
			
			// 本地头像文件路径
			string faceFile = string.Format ("{0}user_{1}.png", facePath, urlFileName);
			
			// The icon's UserTexture is told to wait for the resource key urlFileName. The task
			// saves the file as "user_<name>.png" in the face folder under that same key.
			UserTexture userTexture = texIcon.GetComponent<UserTexture>();
			userTexture.setWaitForUpdate(true, urlFileName);
			
			DownloadTask task = new DownloadTask ();
			task.m_strUrl = strIconUrl;
			task.m_strResPath = faceFile;
			task.m_strResName = string.Format ("common/user_{0}", urlFileName);
			task.m_strResKey = urlFileName;
			
			DownloadMgr.getInstance ().addTask (task);
		}

		private void giveDriver()
		{
			giveWidgetScript.giveWhichDriver(m_oItemInfo.m_nFriendID);
		}

        /// <summary>
        /// 赠送礼物
        /// </summary>
        private void giveGift()
        {
            // Does nothing until setFriendInfo has stored an item.
            if (this.m_oItemInfo != null)
            {
                WidgetMgr.getInstance().chooseGiftToPlayer(this.m_oItemInfo.m_nFriendID);
            }
        }
		#endregion
	}
}
