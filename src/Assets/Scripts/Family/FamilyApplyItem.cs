/*
 * Shows one join request with the applicant's icon, name and VIP level, and reports accept or
 * refuse for it through a callback. setItemInfo stores the request and the callback, then
 * activates the object, which runs OnEnable. Controls and click handlers are set up once, while
 * the labels and the icon download are refreshed on every enable.
 */
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyApplyItem : MonoBehaviour
    {
        private GameObject btnAccept;
        private GameObject btnRefuse;
        private UITexture texUserIcon;
        private UILabel labName;
        private UILabel labLevel;

        private bool bInitControl = false;

        private FamilyApplyInfo m_oItemInfo;
        private HandleFamilyApplyDelegate callback;

        private void initControl()
        {
            btnAccept = this.transform.findGameObject("btnAccpet");
            btnRefuse = this.transform.findGameObject("btnRefuse");
            texUserIcon = this.transform.findComponent<UITexture>("icon");
            labName = this.transform.findComponent<UILabel>("name");
            labLevel = this.transform.findComponent<UILabel>("level");

            if(btnAccept != null)
            {
                // Accept passes 1 and refuse passes 0, each with the stored request's m_nID; the
                // callback and the request are read at click time, so a later setItemInfo changes
                // what the buttons report.
                UIEventListener.Get(btnAccept).onClick = (GameObject go) =>
                    {
                        if(callback != null)
                        {
                            callback(1, m_oItemInfo.m_nID);
                        }
                    };
            }

            if(btnRefuse != null)
            {
                UIEventListener.Get(btnRefuse).onClick = (GameObject go) =>
                    {
                        if(callback != null)
                        {
                            callback(0, m_oItemInfo.m_nID);
                        }
                    };
            }
                    
        }

        void OnEnable()
        {
            if(!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            initUI();
        }

        /// <summary>
        /// m_oItemInfo is read without a null check, so setItemInfo must run before the object is
        /// first enabled.
        /// </summary>
        private void initUI()
        {
            if(texUserIcon != null)
            {
                downloadUserTexture(m_oItemInfo.m_strUID, m_oItemInfo.m_strIcon);
            }

            if(labName != null)
            {
                labName.text = m_oItemInfo.getUserName();
            }

            if(labLevel != null)
            {
               // For a VIP level of 3, the label reads "VIP 3".
               labLevel.text = string.Format("VIP {0}", m_oItemInfo.m_nVipLevel);
            }
        }

        public void setItemInfo(FamilyApplyInfo oInfo, HandleFamilyApplyDelegate callback)
        {
            this.m_oItemInfo = oInfo;
            this.callback = callback;
            this.gameObject.SetActive(true);
        }

        private void downloadUserTexture(string strUID, string strIconUrl)
        {
            string strIconDir = YZSocket.Constant.getFaceDir();
            string strIconName = UserInfo.getUrlFileName(strIconUrl);
            // An icon URL with no file name skips the download and leaves the texture as it is.
            if(string.IsNullOrEmpty(strIconName))
            {
                return;
            }

            // The icon is saved in the face directory as user_<name>.png, and the UserTexture is
            // told to wait for the resource keyed by that same name, which the download task also
            // uses as its key.
            string strIconPath = string.Format("{0}user_{1}.png", strIconDir, strIconName);
            UserTexture uUserTexture = texUserIcon.GetComponent<UserTexture>();
            uUserTexture.setWaitForUpdate(true, strIconName);

            DownloadTask task = new DownloadTask();
            task.m_strUrl = strIconUrl;
            task.m_strResPath = strIconPath;
            task.m_strResName = string.Format("common/user_{0}", strIconName);
            task.m_strResKey = strIconName;
            DownloadMgr.getInstance().addTask(task);
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
