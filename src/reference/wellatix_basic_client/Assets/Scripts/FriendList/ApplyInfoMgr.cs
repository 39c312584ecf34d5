/*
 * Drives one row in a list of pending friend applications. setApplyInfo stores the ApplyItem and
 * the listener object, shows a default avatar chosen by sex, queues a download of the real icon,
 * and fills in the name and gift sprite. The agree and refuse buttons are wired by name in Start
 * and forward the stored item to the listener with SendMessage. Clicking the avatar opens that
 * player's info. deleteApplyByFriendID and deleteApplyByID destroy the row when an ID matches and
 * ask the listener to refresh its list.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class ApplyInfoMgr : MonoBehaviour 
    {
        public UITexture texIcon;
        public UILabel labName;
        public UISprite spriteGift;
        public UIButton btnAgree;
        public UIButton btnRefuse;
        public GameObject eventListener;

        private ApplyItem m_oItemInfo;
        private string m_strDefTexture;

	    // Use this for initialization
	    void Start () 
        {
            // NGUI's EventDelegate finds agree and refuse by method name, so renaming either
            // method breaks its button without a compile error.
            EventDelegate evAgree = new EventDelegate(this, "agree");
            btnAgree.onClick.Add(evAgree);
            EventDelegate evRefuse = new EventDelegate(this, "refuse");
            btnRefuse.onClick.Add(evRefuse);

            if (texIcon != null)
            {
                UIEventListener.Get(texIcon.gameObject).onClick = showPlayerInfo;
            }
	    }

        private void agree()
        {
            // Does nothing until setApplyInfo has stored both an item and a listener.
            // DontRequireReceiver keeps a listener that lacks agreeApply from raising an error.
            if (eventListener != null && m_oItemInfo != null)
            {
                eventListener.SendMessage("agreeApply", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void refuse()
        {
            if (eventListener != null && m_oItemInfo != null)
            {
                eventListener.SendMessage("refuseApply", m_oItemInfo, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void setApplyInfo(ApplyItem item, GameObject listener)
        {
            if (item == null)
            {
                return;
            }

            m_oItemInfo = item;
            string strIcon = item.m_strIcon;
            
            // Resource path of the default avatar, e.g. m_nSex 1 gives "common/user_1". It is
            // shown at once and stays if strIcon is empty or no download replaces it.
            m_strDefTexture = string.Format("common/user_{0}", item.m_nSex);
            if (texIcon != null)
            {
                Texture defTexture = Resources.Load<Texture>(m_strDefTexture);
                texIcon.mainTexture = defTexture;
            }
            
            if (!string.IsNullOrEmpty(strIcon))
            {
                downloadApplyTexture(item.m_nID.ToString(), strIcon);
            }

            if (null != labName)
            {
                labName.text = item.m_strName;
            }

            if (null != spriteGift)
            {
                spriteGift.spriteName = string.Format("gift{0}", item.m_nGiftID);
            }

            // The listener is replaced even with null, which turns off agree, refuse and the list
            // refresh for this row.
            eventListener = listener;
            // Activating last means the row appears only after all its fields are filled.
            gameObject.SetActive(true);
        }

        private void downloadApplyTexture(string strUID, string strIconUrl)
        {
            string filedir = YZSocket.Constant.getFaceDir();
            string strIconKey = UserInfo.getUrlFileName(strIconUrl);
            if (string.IsNullOrEmpty(strIconKey))
                return;

            // Local cache file, e.g. key "abc" gives the face directory plus "user_abc.png". An
            // empty key taken from the URL skips the download and keeps the default avatar.
            string strPath = string.Format("{0}user_{1}.png", filedir, strIconKey);

            // udpate texture
            UserTexture usertex = (texIcon.GetComponent<UserTexture>());
            // Tells the UserTexture on the avatar which resource key to wait for before the task
            // is queued.
            usertex.setWaitForUpdate(true, strIconKey);
            
            DownloadTask task = new DownloadTask();
            task.m_strUrl = strIconUrl;
            task.m_strResPath = strPath;
            task.m_strResName = string.Format("common/user_{0}", strIconKey);
            task.m_strResKey = strIconKey;

            DownloadMgr.getInstance().addTask(task);
        }

        /** when agree or refuse apply, delete the apply info */
        private void deleteApplyByFriendID(long nFriendID)
        {
            // Matches on the applicant's user ID, while deleteApplyByID below matches on the
            // application's own ID.
            if (m_oItemInfo.m_nID != nFriendID)
            {
                return;
            }

            // Destroy takes effect at the end of the frame, so the notification below still runs
            // from this object.
            Destroy(gameObject);
            if (eventListener != null)
            {
                eventListener.SendMessage("flushApplyList", true, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void deleteApplyByID(long nApplyID)
        {
            if (m_oItemInfo.m_nApplyID != nApplyID)
            {
                return;
            }
            
            Destroy(gameObject);
            if (eventListener != null)
            {
                eventListener.SendMessage("flushApplyList", true, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void showPlayerInfo(GameObject go) 
        {
            if (m_oItemInfo == null)
            {
                YZDebug.Log("ApplyInfoMgr's showPlayerInfo's m_oItemInfo is null");
                return;
            }

            WidgetMgr.getInstance().showPlayerInfo(m_oItemInfo.m_nID);
        }
    };

    public class ApplyItem
    {
        public string m_strName;
        public long m_nID;
        public int m_nGiftID;
        public string m_strIcon;
        public int m_nSex;
        public long m_nApplyID;
    };
}
