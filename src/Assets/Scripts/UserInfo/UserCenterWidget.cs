/*
 * Fills a user profile panel from the UserInfo singleton each time it is enabled. While enabled,
 * it refreshes individual labels through UserInfo events. Half a second after enabling, it asks
 * the server for the user's treasure rank. Replies arrive through dataCallback, which only queues
 * them. Update then applies at most one queued reply per frame, setting the rank, win-rank and
 * win-count labels and hiding loadingWidget. OnDisable undoes every event subscription, the
 * pending request and the network delegates, so enable and disable must stay paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
	public class UserCenterWidget : AbstractNetCallback 
	{
        public SdkScript sdkScript;
        public UITexture texUserIcon;
        public UILabel labUUID;
        public UIButton btnAccountManager;
        public UIButton btnUploadIcon;
        public UILabel labTreasureRank;
        public UILabel labGold;
        public UILabel labCrystal;
        public UILabel labPoints;
        public UILabel labName;
        public UILabel labSexName;
        public UISprite spriteSex;
        public UILabel labComment;
        public UILabel labBirthday;
        public UILabel labAddr;
        public UILabel labGameLevel;
        public UILabel labWinTimes;
        public UILabel labPlayGameAge;
        public GameLevel gameLevel;
        public UILabel labSkillLevel;
        public SkillLevel skillLevel;
        public UILabel labWealthLevel;
        public UILabel labWealthName;
        public UILabel labRecord;
        public UILabel labVipLevel;
        public UIButton btnBecomeVip;
        public UIButton btnVipPriviage;
        public UIButton btnViewDriver;
        public GameObject noDriver;
        public UISprite driver_bg;
        public UISprite driver;
        public UISprite[] spriteCards;

        /// <summary>
        /// Both arrays are indexed by Convert.ToInt32(isBoy): false picks 0 (girl entries) and true
        /// picks 1 (boy entries).
        /// </summary>
        private String[] strSexIcon = { "sex_girl", "sex_boy" };
        private String[] strSexDesc = { "女生", "男生" };
        /// <summary>
        /// Guards addDelegate and removeDelegate so the network handlers are attached at most once.
        /// </summary>
        private bool bInitDelegate = false;
        public GameObject loadingWidget;

        private UILabel labWinTimeRank;
        private UILabel labWintTime;

        private bool m_bInitControl = false;
        private void initControl()
        {

            if (m_bInitControl)
            {
                return;
            }
            m_bInitControl = true;
            // These path lookups run once and overwrite any labWinTimes assigned in the inspector.
            labWinTimeRank = Extends.findComponent<UILabel>(transform, "content/top/winTimes/treasure_rank_num");
            labWinTimes = Extends.findComponent<UILabel>(transform, "content/bottom/winTimesV");
        }

		void OnEnable()
		{
            initControl();
            UserInfo userInfo = UserInfo.getInstance();
            // Each listener added here has a matching removal in OnDisable; an unmatched add would
            // fire the handler twice after re-enabling. kSexChange drives both the icon and the
            // sex label.
            UserInfo.addEventListener(UserInfoEvent.kGoldChange,setGoldInfo);
            UserInfo.addEventListener(UserInfoEvent.kNameChange,setUserName);
            UserInfo.addEventListener(UserInfoEvent.kSexChange,setUserIcon);
            UserInfo.addEventListener(UserInfoEvent.kSexChange,setUserSex);
            UserInfo.addEventListener(UserInfoEvent.kDetailInfoChange,setUserDetailInfo);

            setUid(userInfo.getUserId().ToString());
            setGoldInfo();
            setUserName();
            setUserSex();
            setUserDetailInfo();
            setUserIcon();

            // Zero placeholders until the server reply supplies real win data.
            setWinTimes(0);
            setWinTimesRank(0);

            setGameLevel(userInfo.getGameLevel());
            setSkillLevel(userInfo.getSkillLevel());
            setwealthLevel(userInfo.getWealthLevel(), userInfo.getWealthLevelName());
            setRecord(userInfo.getRecordString());
            setMaxCard(userInfo.getMaxCard());
            setVipLevel(userInfo.getVipLevel());
            setDriver(userInfo.getCurrentDriverSortID());

            addDelegate();
            // The delayed request is cancelled in OnDisable, so closing the panel within 0.5 s
            // sends nothing.
            Invoke("getTreasureRank", 0.5f);
		}

        void OnDisable()
        {
            UserInfo.removeEventListener(UserInfoEvent.kGoldChange, setGoldInfo);
            UserInfo.removeEventListener(UserInfoEvent.kNameChange, setUserName);
            UserInfo.removeEventListener(UserInfoEvent.kSexChange, setUserIcon);
            UserInfo.removeEventListener(UserInfoEvent.kSexChange, setUserSex);
            UserInfo.removeEventListener(UserInfoEvent.kDetailInfoChange, setUserDetailInfo);
            CancelInvoke("getTreasureRank");
            removeDelegate();
            // Hides the spinner in case the panel closes before the reply arrives.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        void setGoldInfo()
        {
            UserInfo userInfo = UserInfo.getInstance();
            // The numbers are turned into strings here and parsed back in setGoldCoins; a
            // non-numeric string would make Convert.ToInt64 throw.
            setGoldCoins(userInfo.getGoldCoinsCarry().ToString());
            setCrystal(userInfo.getCrystals().ToString());
            setPoints(userInfo.getPoints().ToString());
        }

        void setUserSex()
        {
            UserInfo userInfo = UserInfo.getInstance();
            setSex(userInfo.isBoy());
        }

        void setUserName()
        {
            UserInfo userInfo = UserInfo.getInstance();
            setNickName(userInfo.getNickNameWithColor());
        }

        void setUserDetailInfo()
        {
            UserInfo userInfo = UserInfo.getInstance();
            setComment(userInfo.getComment());
            setBirthday(userInfo.getBirthString());
            setAddr(userInfo.getAddress());
            setUserName();
        }

        void setUserIcon()
        {
            UserInfo userInfo = UserInfo.getInstance();
            setUserIcon(userInfo.getUserTexture(), userInfo.getDefTexture());
        }

        /// <summary>
		/// 设置游戏币
		/// </summary>
		/// <param name="strGoldCoins">字符串类型的数量</param>
        public void setGoldCoins(string strGoldCoins)
        {
            if (labGold != null)
            {
                labGold.text = Extends.ToGold(System.Convert.ToInt64(strGoldCoins));
            }
        }

        public void setUserIcon(string strTexture, string strDefTexture)
        {
            // Nothing happens only when both paths are empty; one path alone is enough to try.
            if (string.IsNullOrEmpty(strTexture) && string.IsNullOrEmpty(strDefTexture))
            {
                return;
            }
            // When the icon object is inactive no load starts, so the icon keeps its old texture
            // until a later call.
            if (texUserIcon.gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitForRequest(strTexture, strDefTexture));
            }
        }

        IEnumerator WaitForRequest(string strTexture, string defTxt)
        {
            Texture tex = null;
            // The local file is used only if it exists and has a positive size; otherwise, or when
            // the WWW load reports an error, the default resource named by defTxt is loaded
            // instead.
            if (!string.IsNullOrEmpty(strTexture) && File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0)
            {
                WWW res = new WWW("file://" + strTexture);
                yield return res;
                if (string.IsNullOrEmpty(res.error))
                {
                    tex = res.texture;
                }
                // Disposed after the texture has been taken, freeing the request whether or not it
                // succeeded.
                res.Dispose();
            }
            if (tex == null)
            {
                tex = Resources.Load<Texture>(defTxt);
            }
            if (texUserIcon != null && tex != null)
            {
                texUserIcon.mainTexture = tex;
            }
        }

        public void setCrystal(string strCrystal)
        {
            if (labCrystal != null)
            {
                labCrystal.text = strCrystal;
            }
        }

        public void setPoints(string strPoints)
        {
            if (labPoints != null)
            {
                labPoints.text = strPoints;
            }
        }

        public void setNickName(string strNickName)
        {
            if (labName != null)
            {
                int nAge = UserInfo.getInstance().getUserAge();
                // An age of 0 or less shows the bare name; e.g. age 20 appends a yellow "20" age
                // suffix after four spaces.
                if( nAge <= 0 )
                {
                    labName.text = strNickName;
                }
                else
                {
                    labName.text = string.Format("{0}    [ffff00]{1}岁[-]", strNickName, nAge);
                }
                
            }
        }

        public void setSex(bool bBoy)
        {
            int nBoy = Convert.ToInt32(bBoy);
            spriteSex.spriteName = strSexIcon[nBoy];
            labSexName.text = strSexDesc[nBoy];
        }

        public void setComment(string strComment)
        {
            if (labComment != null)
            {
                labComment.text = strComment;
            }
        }

        public void setBirthday(string strBirthday)
        {
            if (labBirthday != null)
            {
                labBirthday.text = strBirthday;
            }
        }

        public void setAddr(string strAddr)
        {
            if (labAddr != null)
            {
                labAddr.text = strAddr;
            }
        }

        private void setWinTimes(int nNumber)
        {
            if (labWinTimes != null)
            {
                labWinTimes.text = string.Format("[ffff00]{0}[-][681e0d] 次[-]", nNumber);
            }
        }

        private void setWinTimesRank(int nRank)
        {
            UserInfo info = UserInfo.getInstance();
            string strRank = string.Format("[b]{0}[-]", nRank);
            // Ranks above 99999 show "????", but 0 still shows "[b]0[-]"; unlike setTreasureRank,
            // values of 0 or less are not masked. The gradient colour still uses the raw rank.
            if (nRank > 99999)
            {
                strRank = "????";
            }

            if (labWinTimeRank != null)
            {
                labWinTimeRank.gradientBottom = info.getRankColor(nRank);
                labWinTimeRank.text = strRank;
            }

        }

        public void setGameLevel(int nLevel)
        {
            if (labGameLevel != null)
            {
                labGameLevel.text = "L" + nLevel;
            }
            if (gameLevel != null)
            {
                gameLevel.setGameLevel(nLevel);
            }
        }

        public void setSkillLevel(int nLevel)
        {
            if (labSkillLevel != null)
            {
                labSkillLevel.text = "L" + nLevel;
            }
            if (skillLevel != null)
            {
                skillLevel.setSkillLevel(nLevel);
            }
        }

        public void setwealthLevel(int nLevel, String strWealthName)
        {
            if (labWealthLevel != null)
            {
                labWealthLevel.text = "L" + nLevel;
            }
            if (labWealthName != null)
            {
                labWealthName.text = strWealthName;
            }
        }


        public void setRecord(String strRecordString)
        {
            if (labRecord != null)
            {
                labRecord.text = strRecordString;
            }
        }

        public void setVipLevel(int nLevel)
        {
            if (labVipLevel != null)
            {
                labVipLevel.text = string.Format("VIP等级:{0}", nLevel);
            }

            // Levels of 0 or less count as non-VIP: the become-VIP button shows and the privilege
            // button hides.
            bool bVip = nLevel > 0;
            if (btnBecomeVip != null)
            {
                btnBecomeVip.gameObject.SetActive(!bVip);
            }

            if (btnVipPriviage != null)
            {
                btnVipPriviage.gameObject.SetActive(bVip);
            }
        }

        public void setMaxCard(int[] maxCard)
        {
            // Exactly three entries are read, so both maxCard and spriteCards need at least three
            // elements. Values 0–51 give "poker_N"; anything else, e.g. -1, gives the plain
            // "poker" sprite.
            for (int i = 0; i < 3; i++)
            {
                string strIcon = "poker";
                if (maxCard[i] >= 0 && maxCard[i] < 52)
                {
                    strIcon = string.Format("poker_{0}", maxCard[i]);
                }

                if (spriteCards[i] != null)
                {
                    spriteCards[i].spriteName = strIcon;
                }
            }
        }

        public void setDriver(long driverid)
        {
            // An id of 0 means no driver. Otherwise the sprites are built from the id and its
            // level; e.g. id 3 at level 2 gives "driver_bg2" and "driver3".
            if (driverid == 0)
            {
                driver_bg.gameObject.SetActive(false);
                noDriver.gameObject.SetActive(true);
                btnViewDriver.gameObject.SetActive(false);
            }
            else
            {
                int nDriverLevel = DriverInfo.getInstance().GetDriverLevel(driverid);
                driver_bg.spriteName = string.Format("driver_bg{0}", nDriverLevel);
                driver.spriteName = string.Format("driver{0}", driverid);
                driver_bg.gameObject.SetActive(true);
                btnViewDriver.gameObject.SetActive(true);
                noDriver.gameObject.SetActive(false);
            }

        }
        public void setUid(string uid)
        {
            if (labUUID != null)
            {
                labUUID.text = uid;
            }
        }

        public void showUserInfo()
        {
            // The SDK call is given the first entry of Camera.allCameras.
            sdkScript.showUserInfo(Camera.allCameras[0]);
        }

        public void doUploadFaceImage()
        {
            sdkScript.uploadFaceImg(Camera.allCameras[0]);
        }


        void updateUserInfo()
        {
            // Re-applies the profile fields from UserInfo, the same ones OnEnable sets through its
            // helper methods.
            UserInfo userInfo = UserInfo.getInstance();

            setUserIcon(userInfo.getUserTexture(), userInfo.getDefTexture());
            setNickName(userInfo.getNickNameWithColor());
            setSex(userInfo.isBoy());
            setComment(userInfo.getComment());
            setBirthday(userInfo.getBirthString());
            setAddr(userInfo.getAddress());
        }

        private void addDelegate()
        {
            if (bInitDelegate == false)
            {
                // initNetWork runs before sclient is subscribed; removeDelegate detaches the same
                // three handlers.
                initNetWork();
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                sclient.CallBack_Treasure_Rank_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate == true)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_Treasure_Rank_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        private List<Message> messageList = new List<Message>();
        void Update()
        {
            // Handles the oldest queued reply each frame; Remove takes out that same first
            // element.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        void getTreasureRank()
        {
            Hashtable table = new Hashtable();
            // The request carries only the current user id; loadingWidget stays visible until
            // handleUIMessage or OnDisable hides it.
            table.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send((int)CMDSOCIAL.GET_TREASURE_RANK, table);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                case (int)CMDSOCIAL.GET_TREASURE_RANK:
                    {
                        YZDebug.Log("get friend list call back");
                        // loadingWidget is hidden after the callback whether or not the reply
                        // reported success.
                        getTreasureRankCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
            }
        }

        private void getTreasureRankCallback(LitJson.JsonData data)
        {
            if (data == null)
            {
                return;
            }
            if (data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            // Only a success code updates anything. Each of rank, winrank and winnum is optional
            // and applied separately.
            if (code == (int)YZConstant.EnumCode.EXEC_SUCCESS)
            {
                if (data["rank"] != null )
                {
                    int rank = ConvertUtil.ToInt32(data["rank"]);
                    setTreasureRank(rank);
                }

                if (data["winrank"] != null)
                {
                    int winrank = ConvertUtil.ToInt32(data["winrank"]);
                    setWinTimesRank(winrank);
                }

                if (data["winnum"] != null)
                {
                    int nWinNum = ConvertUtil.ToInt32(data["winnum"]);
                    setWinTimes(nWinNum);
                }
            }
        }

        private void setTreasureRank(int nRank)
        {
            UserInfo info = UserInfo.getInstance();
            string strRank = string.Format("[b]{0}[-]", nRank);
            // Ranks of 0 or less and ranks above 99999 both show "????"; e.g. 57 shows "[b]57[-]".
            if (nRank > 99999 || nRank <= 0)
            {
                strRank = "????";
            }

            if (labTreasureRank != null)
            {
                labTreasureRank.gradientBottom = info.getRankColor(nRank);
                labTreasureRank.text = strRank;
            }
        }

        public void dataCallback(Message msg)
        {
            Debug.Log("Friend msg.cid:" + msg.cid);
            // Only treasure-rank replies are queued; any other cid is dropped here.
            switch (msg.cid)
            {
                case (int)CMDSOCIAL.GET_TREASURE_RANK:
                    {
                        messageList.Add(msg);
                    }
                    break;
            }
        }
        public override void netError()
        {
        }

        /// <summary>
        /// Subscribed in addDelegate, but a connect or disconnect leaves the panel unchanged.
        /// </summary>
        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }
        public void disconnectCallback(bool success, Erro_Socket error, string exeption)
        {
        }

	}
}
