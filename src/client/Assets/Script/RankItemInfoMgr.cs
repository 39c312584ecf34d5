/*
 * Drives one leaderboard row widget. setItemInfo stores a RankItem and the object to notify, then
 * fills the sprites and labels. It also shows a default avatar chosen by the user's sex field and
 * queues a download of the user's icon when a URL is given. When a downloaded file path arrives
 * through downloadRankTextureFinished, a coroutine loads it from disk and swaps it in, falling
 * back to the default avatar. Clicking the row sends the user ID to the listener as a
 * viewRankUserInfo message.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace SYNEVAN
{
    public class RankItemInfoMgr : MonoBehaviour
    {
        RankItem m_oItemInfo;
        string m_strDefTexture;
        string m_strTexture;
        /// <summary>
        /// Sprite names for ranks 1 to 3, indexed by rank minus one, so rank 2 uses "rank2".
        /// </summary>
        string[] strRankName = { "rank1", "rank2", "rank3" };

        public UISprite spriteRank;
        public UISprite spriteRankBg;
        public UITexture texUserIcon;
        public UILabel labelRank;
        public UILabel labelName;
        public UILabel labelDesc;
        public UILabel labelDescEx;

        GameObject eventListener;


        // Use this for initialization
        void Start()
        {
            // Hooks the click handler by method name on the row's own UIButton, so the object
            // needs a UIButton and showPlayerInfo must keep this name.
            EventDelegate evt = new EventDelegate(this, "showPlayerInfo");
            transform.GetComponent<UIButton>().onClick.Add(evt);
        }

        //查看玩家信息
        public void showPlayerInfo()
        {
            if(eventListener != null)
            {
                // Nothing is sent until setItemInfo has supplied a listener; the receiver, such as
                // RankUserInfo, takes the user ID as a long.
                eventListener.SendMessage("viewRankUserInfo", m_oItemInfo.m_nUserID, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void setItemInfo(RankItem item, GameObject listener)
        {
            m_oItemInfo = item;
            // Default avatar resource path keyed by the sex value, e.g. sex 1 gives
            // "common/user_1".
            m_strDefTexture = string.Format("common/user_{0}", item.m_nUserSex);
            // Cleared so a reused row does not keep the previous user's loaded file path.
            m_strTexture = string.Empty;
            eventListener = listener;
            // The fields must be set before this call, since updateItemInfo reads them.
            updateItemInfo();
            gameObject.SetActive(true);
        }

        void updateItemInfo()
        {
            // Rank 0 counts as no rank, and the row's widgets are left as they were.
            if (m_oItemInfo.m_nRankID == 0)
            {
                return;
            }

            // Ranks 1 to 3 show a medal sprite and its background; rank 7, for example, hides them
            // and shows "7" in labelRank instead.
            bool bTop3 = ( m_oItemInfo.m_nRankID < 4 );
            if (spriteRank != null)
            {
                spriteRank.gameObject.SetActive(bTop3);
                // The background is toggled only when spriteRank is assigned.
                spriteRankBg.gameObject.SetActive(bTop3);
                if (bTop3)
                {
                    spriteRank.spriteName = strRankName[m_oItemInfo.m_nRankID - 1];
                }
            }

            if (labelRank != null)
            {
                labelRank.gameObject.SetActive(!bTop3);
                if (!bTop3)
                {
                    labelRank.text = m_oItemInfo.m_nRankID.ToString();
                }
            }

            if (labelName != null)
            {
                labelName.text = m_oItemInfo.m_strUserName;
            }

            if (labelDesc != null)
            {
                labelDesc.text = m_oItemInfo.m_strDesc;
            }

            if (labelDescEx != null)
            {
                labelDescEx.gameObject.SetActive(m_oItemInfo.bShowDescEx);
                if (m_oItemInfo.bShowDescEx)
                {
                    labelDescEx.text = m_oItemInfo.m_strDescEx;
                }
            }

            if (texUserIcon != null)
            {
                // The default avatar goes in first so the row has an icon while a download is
                // pending or if it fails.
                Texture tex = Resources.Load<Texture>(m_strDefTexture);
                if (tex != null)
                {
                    texUserIcon.mainTexture = tex;
                }

                if (!string.IsNullOrEmpty(m_oItemInfo.m_strIconUrl))
                {
                    downloadUserTexture(m_oItemInfo.m_nUserID.ToString(), m_oItemInfo.m_strIconUrl);
                }
            }
        }

        public int getRankID()
        {
            return m_oItemInfo.m_nRankID;
        }

        long getUserID()
        {
            return m_oItemInfo.m_nUserID;
        }

        void downloadUserTexture(string strUID, string strIconUrl)
        {
            string strDir = YZSocket.Constant.getFaceDir();
            // Without a usable file name from the URL, no download is queued and the default
            // avatar stays.
            string strPicName = UserInfo.getUrlFileName(strIconUrl);
            if (string.IsNullOrEmpty(strPicName))
            {
                return;
            }
            // Local cache path: the face directory followed by "user_", the file name and ".png",
            // e.g. "abc" gives user_abc.png.
            string strFile = string.Format("{0}user_{1}.png", strDir, strPicName);

            UserTexture kUserTexture = texUserIcon.GetComponent<UserTexture>();
            // Marks the icon widget as waiting for the image keyed by this file name, the same key
            // the task carries.
            kUserTexture.setWaitForUpdate(true, strPicName);

            DownloadTask pTask = new DownloadTask();
            pTask.m_strUrl = strIconUrl;
            pTask.m_strResPath = strFile;
            pTask.m_strResName = string.Format("common/user_{0}", strPicName);
            pTask.m_strResKey = strPicName;
            DownloadMgr.getInstance().addTask(pTask);
        }

        void downloadRankTextureFinished(string strTexture)
        {
            if (texUserIcon != null)
            {
                // A coroutine is needed because the WWW load is awaited across frames.
                StartCoroutine(WaitForRequest(strTexture));
            }
        }

        IEnumerator WaitForRequest(string strTexture)
        {
            Texture tex = null;
            // Only a non-empty path to an existing, non-zero-size file is read; anything else
            // falls through to the default avatar.
            if (!string.IsNullOrEmpty(strTexture) && File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0)
            {
                WWW res = new WWW("file://" + strTexture);
                yield return res;

                if (string.IsNullOrEmpty(res.error))
                {
                    tex = res.texture;
                    // Remembers the last file that loaded successfully.
                    m_strTexture = strTexture;
                }
                // Disposed only after the texture has been taken from it.
                res.Dispose();

            }
            if (tex == null)
            {
                tex = Resources.Load<Texture>(m_strDefTexture);
            }

            texUserIcon.mainTexture = tex;
        }
    }
}
