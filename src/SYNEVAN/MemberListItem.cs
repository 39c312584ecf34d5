/*
 * Fills one family-member row from a MemberInfo: name, position label, VIP level, contribution and
 * last online time. The head picture starts as a bundled default chosen by sex. If the member has
 * a picture URL, a download is queued and the row's UserTexture is told which key to wait for.
 * Clicking the row calls viewMemberInfo on the FamilyIntroWidget, which must be on the listener
 * object passed to setItemInfo.
 */
using YZDedug;
using YZSocket;
using UnityEngine;

namespace SYNEVAN
{
    //家族成员信息
    public class MemberInfo
    {
        public int iUserID;            //玩家ID
        public int iUserSex;           //性别
        public string sHeadPicUrl;     //头像图片
        public string sName;           //玩家名字
        /// <summary>
        /// Compared with FamilyPosition values in setItemInfo to pick the label text.
        /// </summary>
        public int iPosition;          //玩家在家族中的职位
        public int iVipLevel;          //玩家Vip等级
        public int iContribution;      //玩家家族贡献度
        public string sLastOnlineTime; //玩家上次在线时间
    }

    public class MemberListItem : MonoBehaviour
    {
        public MemberInfo memberInfo;

        /// <summary>
        /// Resources path of the default head picture chosen by sex; e.g. sex 1 gives
        /// "common/user_1".
        /// </summary>
        string m_strDefTexture = string.Empty;
        string m_strTexture = string.Empty;

        public UITexture texHeadPic;             //玩家的头像
        public UILabel labName;                  //玩家的名字
        public UILabel labPosition;              //玩家的职位标示
        public UILabel labVIPLevel;              //玩家的vip等级
        public UILabel labContribution;          //玩家贡献的族币
        public UILabel labLastOnlineTime;        //玩家上次登录的时间
        
        private MemberInfoDelegate callback = null;

        //设置Item的信息
        public void setItemInfo(MemberInfo info, GameObject listener)
        {
            memberInfo = info;
            labName.text = info.sName;
            // A position matching none of the three values leaves whatever text the label already
            // had.
            if (info.iPosition== (int)FamilyPosition.kFamilyPosMember)
            {
                labPosition.text = "成员";
            }
            else if (info.iPosition == (int)FamilyPosition.kFamilyPosViceShaikh)
            {
                labPosition.text = "副族长";
            }
            else if (info.iPosition == (int)FamilyPosition.kFamilyPosCap)
            {
                labPosition.text = "族长";
            }

            // E.g. level 3 shows "VIP3".
            labVIPLevel.text = "VIP"+info.iVipLevel.ToString();
            labContribution.text = info.iContribution.ToString();

            labLastOnlineTime.text = info.sLastOnlineTime;

            m_strDefTexture = string.Format("common/user_{0}", memberInfo.iUserSex);
            m_strTexture = string.Empty;

            if (texHeadPic != null)
            {
                // The default goes on first, so the row has a picture while a download runs or if
                // none starts.
                Texture oTex = Resources.Load<Texture>(m_strDefTexture);
                if (oTex != null)
                {
                    texHeadPic.mainTexture = oTex;
                }
                    
                if (!string.IsNullOrEmpty(memberInfo.sHeadPicUrl))
                {
                    downloadUserTexture(memberInfo.iUserID.ToString(), memberInfo.sHeadPicUrl);
                }
            }

            //脚本关联窗口函数
            callback = new MemberInfoDelegate(listener.GetComponent<FamilyIntroWidget>().viewMemberInfo);
            // Replaces any earlier click handler; the handler passes this call's info to the
            // stored callback.
            UIEventListener.Get(gameObject).onClick = (GameObject go) =>
            {
                if (callback != null)
                {
                    callback(info);
                }
            };
        }
        //下载玩家的头像
        private void downloadUserTexture(string strUID, string strIconUrl)
        {
            string strDir = YZSocket.Constant.getFaceDir();
            string strName = UserInfo.getUrlFileName(strIconUrl);
            // When no file name can be taken from the URL, nothing is downloaded and the default
            // picture stays.
            if (string.IsNullOrEmpty(strName))
            {
                return;                
            }

            // E.g. a URL whose file name is "abc" is saved as "user_abc.png" inside the face
            // directory.
            string strPath = string.Format("{0}user_{1}.png", strDir, strName);
            UserTexture script = texHeadPic.GetComponent<UserTexture>();
            // texHeadPic must carry a UserTexture; it is told to wait for the same key that is set
            // as m_strResKey on the task.
            script.setWaitForUpdate(true, strName);

            DownloadTask oTask = new DownloadTask();
            oTask.m_strUrl = strIconUrl;
            oTask.m_strResPath = strPath;
            // Resource name follows the same "common/user_" pattern as the default picture, keyed
            // by the file name.
            oTask.m_strResName = string.Format("common/user_{0}", strName);
            oTask.m_strResKey = strName;
            DownloadMgr.getInstance().addTask(oTask);
        }
    }
}
