/*
 * Displays one row of the family member list and reports clicks on it. setItemInfo stores the
 * member data and callback and activates the object. OnEnable then finds the child controls once
 * and fills them from that data, so the data must be set before the object becomes active. The row
 * shows the avatar, coloured name, VIP level, prestige, either a rank icon or a rank number, last
 * time and honour. updateStatus changes the stored status and redraws the row, and the two getters
 * expose the status and the VIP level.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyMemberItem : MonoBehaviour
    {
        private UITexture texUserIcon;
        
        private UILabel labRankID;
        
        private UISprite spriteRankID;
        
        private UILabel labName;
        
        private UILabel labVipLevel;
        
        private UILabel labPrestige;
        
        private GameObject rankIcon;
        
        private GameObject rankText;

        private UILabel labLastTime;

        private UILabel labHonour;

        private FamilyMemberInfo m_oItemInfo;

        private bool bInitControl;

        /// <summary>
        /// Invoked with the row's member data when the row is clicked; if it is left unset, clicks
        /// do nothing.
        /// </summary>
        private ViewMemberInfoDelegate callback;

        /// <summary>
        /// Runs each time the row is activated, so every re-enable redraws from the current
        /// m_oItemInfo and queues a new avatar download.
        /// </summary>
        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            initUI();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void initControl()
        {
            texUserIcon = transform.findComponent<UITexture>("icon");
            labRankID = transform.findComponent<UILabel>("rank_id");
            spriteRankID = transform.findComponent<UISprite>("rank_icon/icon");
            labName = transform.findComponent<UILabel>("name");
            labVipLevel = transform.findComponent<UILabel>("level");
            labPrestige = transform.findComponent<UILabel>("prestige");
            rankIcon = transform.findGameObject("rank_icon");
            rankText = transform.findGameObject("rank_id");
            labLastTime = transform.findComponent<UILabel>("last_time");
            labHonour = transform.findComponent<UILabel>("honour");
            // The handler is registered once, on the row itself, and reads m_oItemInfo and
            // callback at click time. Later setItemInfo calls therefore change what a click
            // reports without registering again.
            UIEventListener.Get(gameObject).onClick = (GameObject go) =>
            {
                if (callback != null)
                {
                    callback(m_oItemInfo);
                }
            };
        }

        /// <summary>
        /// 初始化UI界面
        /// </summary>
        private void initUI()
        {
            if (texUserIcon != null)
            {
                // The avatar is handed to the download queue rather than assigned here.
                downloadUserTexture(m_oItemInfo.m_strUID, m_oItemInfo.m_strIconUrl);
            }

            if (labName != null)
            {
                UserInfo userInfo = UserInfo.getInstance();
                string strColor = userInfo.getUserNameColor(m_oItemInfo.m_nVipLevel);
                // NGUI colour markup wraps the name in the VIP-dependent colour and closes it with
                // [-].
                labName.text = string.Format("[{0}]{1}[-]", strColor, m_oItemInfo.m_strName);
            }

            if (labVipLevel != null)
            {
                labVipLevel.text = string.Format("VIP {0}", m_oItemInfo.m_nVipLevel);
            }

            if (labPrestige != null)
            {
                labPrestige.text = m_oItemInfo.m_nPrestige.ToString();
            }

            // Ranks below 4 show the sprite: rank 2 uses sprite "rank2". Rank 7 hides the icon and
            // shows the text "7".
            bool bIsShowRankIcon = m_oItemInfo.m_nRankID < 4;
            if (rankIcon != null)
            {
                rankIcon.SetActive(bIsShowRankIcon);
            }

            if (rankText != null)
            {
                rankText.SetActive(!bIsShowRankIcon);
            }

            if (bIsShowRankIcon && spriteRankID != null)
            {
                spriteRankID.spriteName = string.Format("rank{0}", m_oItemInfo.m_nRankID);
            }

            if (!bIsShowRankIcon && labRankID != null)
            {
                labRankID.text = m_oItemInfo.m_nRankID.ToString();
            }
            
            if (labLastTime != null)
            {
                labLastTime.text = m_oItemInfo.m_strLastTime;
            }
            
            if (labHonour != null)
            {
                labHonour.text = m_oItemInfo.m_nHonour.ToString();
            }
        }

        /// <summary>
        /// 更新成员状态
        /// </summary>
        /// <param name="nStatus"></param>
        public void updateStatus(int nStatus)
        {
            m_oItemInfo.m_nStatus = nStatus;
            // The whole row is redrawn, which also queues the avatar download again.
            initUI();
        }
        
        // Use this for initialization
        void Start()
        {
        
        }
        
        // Update is called once per frame
        void Update()
        {
        
        }

        /// <summary>
        /// 设置itemde基本信息
        /// </summary>
        /// <param name="info">FamilyMemberInfo</param>
        public void setItemInfo(FamilyMemberInfo oInfo, ViewMemberInfoDelegate callback)
        {
            m_oItemInfo = oInfo;
            this.callback = callback;
            // Activation triggers OnEnable only if the object was inactive; a row that is already
            // active keeps its current display.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 下载用户头像
        /// </summary>
        /// <param name="strUID"></param>
        /// <param name="strIconUrl"></param>
        private void downloadUserTexture(string strUID, string strIconUrl)
        {
            string strUserIconPath = YZSocket.Constant.getFaceDir();
            string strFileName = UserInfo.getUrlFileName(strIconUrl);

            // An avatar URL that yields no file name leaves the texture unchanged and queues
            // nothing.
            if (string.IsNullOrEmpty(strFileName))
            {
                return;
            }

            // For a file name "abc", the image is saved as "<face dir>user_abc.png" and registered
            // as resource "common/user_abc" with key "abc".
            string strLocalPath = string.Format("{0}user_{1}.png", strUserIconPath, strFileName);
            UserTexture userTexture = texUserIcon.GetComponent<UserTexture>();
            // The icon object must carry a UserTexture; it is told which key to wait for before
            // the task is queued.
            userTexture.setWaitForUpdate(true, strFileName);
            DownloadTask task = new DownloadTask();
            task.m_strUrl = strIconUrl;
            task.m_strResPath = strLocalPath;
            task.m_strResName = string.Format("common/user_{0}", strFileName);
            task.m_strResKey = strFileName;
            DownloadMgr.getInstance().addTask(task);
        }

        /// <summary>
        /// 获取成员的状态
        /// </summary>
        /// <returns></returns>
        public int getItemStatus()
        {
            return m_oItemInfo.m_nStatus;
        }

        public int getItemLevel()
        {
            return m_oItemInfo.m_nVipLevel;
        }
    }
}
