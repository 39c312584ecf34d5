/*
 * Fills a player profile popup from the server and sets up its friend and enemy buttons. Other
 * panels call setPlayerInfo (and optionally setPlayerEnemyInfo) before activating it. OnEnable
 * then subscribes to socket events, clears the labels and sends request 3014. Replies are queued
 * by dataCallback and handled one per frame in Update: 3014 fills the labels and gifts, and 2003
 * or 2102 finish a friend or enemy removal. The shared flags isFriends, isEnemy and m_bSelfInfo
 * decide in friendsFlagChange which of the three relationship buttons is visible, and OnDisable
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using System;

namespace SYNEVAN
{
    public class PlayerInfoWidget : AbstractNetCallback
    {

        /// <summary>
        /// Indexed directly by the server's sex value in setUserSex: 0 picks "sex_girl", 1 picks
        /// "sex_boy". Any other value is outside the array and throws.
        /// </summary>
        string[] strSex = new string[] { "sex_girl", "sex_boy" };

        /// <summary>
        /// Resources path of the fallback avatar, built by setUserSex as "common/user_{sex}". It is
        /// used when the icon has no file name or the cached image can't be loaded.
        /// </summary>
        string m_strDefTexture = null;

        //下载图片路径
        string m_strTexture = null;
        //网络图片Url
        string m_strIconUrl = null;

        //玩家Id
        long m_nPlayerID = 0;
        /// <summary>
        /// Holds exactly what setUserName received, including the colour markup added in
        /// parseUserInfoByJson; the delete confirmations quote it.
        /// </summary>
        string m_strPlayerName = null;

        //判断玩家是否为好友
        bool m_bUserFriend = false;

        /// <summary>
        /// Queue of socket replies. dataCallback appends to it and Update removes one per frame, so
        /// replies are applied from Update in arrival order.
        /// </summary>
        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

        /// <summary>
        /// Guards addDelegate and removeDelegate so each handler is attached once per enable and
        /// detached once per disable.
        /// </summary>
        bool bInitDelegate = false;

        public GameObject loadingWidget;
        public ChooseGiftToPlayerWidget chooseGiftToPlayerWidget;
        public ChooseGiftToPlayerWidget chooseGiftToEnemyPlayerWidget;
        public AddFriendGiftChooseWidget addFriendGiftChooseWidget;

        public UILabel labUID;
        public UITexture texIcon;
        public UISprite spriteSex;
        public UILabel labTreasureRank;
        public UILabel labGold;
        public UILabel labCrystal;
        public UILabel labCharm;
        public UILabel labPoints;
        public UILabel labName;
        public UILabel labComment;
        public UILabel labGameLevel;
        public UILabel labSkillLevel;
        public UILabel labWealthLevel;
        public UILabel labWealthName;
        public UILabel labRecord;
        public UILabel labAddr;
        public UILabel labBirthday;
        public UILabel labVipLevel;
        public UILabel labGiftNum;
        public UILabel labGameRank;

        public UISprite[] spritePoker;

        public GameLevel gameLevel;
        public SkillLevel skillLevel;

        public UIButton btnAddFriend;          //添加好友按钮
        public UIButton btnDeleteFriend;       //删除好友按钮
        public UIButton btnDeleteEnemy;        //解除仇人按钮
        public UIButton btnSendGift;           //送礼物  
        public UIButton btnSendMessage;        //私信

        public UILabel[] giftsNum;

        public PlayerDriver playerDriver;

        public MyChatDetailScript chatMgr;

        public EnemyList enemyList;

        public FriendList friendList;

        //为好友关系
        bool isFriends = false;

        //为敌人关系
        bool isEnemy = false;

        //好友可发消息
        bool isCansend = false;

        /// <summary>
        /// True when the shown profile is the logged-in user's own. It is computed in resetButton,
        /// which must run before friendsFlagChange reads it.
        /// </summary>
        bool m_bSelfInfo = false;

        int m_nAge = 0;

        /// <summary>
        /// Found by child path in initControl rather than assigned in the inspector, so they stay
        /// null until the first OnEnable.
        /// </summary>
        UILabel labWinTimeRank;
        UILabel labWinTimes;

        /// <summary>
        /// Starts with all three relationship buttons hidden; resetButton and friendsFlagChange
        /// show the right ones once the target player and the server reply are known.
        /// </summary>
        void Awake()
        {
            btnAddFriend.gameObject.SetActive(false);
            btnDeleteFriend.gameObject.SetActive(false);
            btnDeleteEnemy.gameObject.SetActive(false);
        }

        bool m_bInitControl = false;

        /// <summary>
        /// Looks up the two win labels under fixed child paths. m_bInitControl makes later enables
        /// skip the repeated Find calls.
        /// </summary>
        void initControl()
        {
            if (m_bInitControl)
            {
                return;
            }

            labWinTimeRank = Extends.findComponent<UILabel>(this.transform, "content/top/winTimes/treasure_rank_num");
            labWinTimes = Extends.findComponent<UILabel>(this.transform, "content/info/labWinTimesV");

            m_bInitControl = true;

        }

        /// <summary>
        /// Clears the fields of the previously shown player before the new reply arrives. m_nAge is
        /// zeroed first so setUserName appends no stale age, and the empty icon URL makes
        /// setIconUrl show the default texture.
        /// </summary>
        void resetUI()
        {
            m_nAge = 0;

            setPlayerID(string.Empty);
            setUserName(string.Empty);
            setIconUrl(string.Empty);
            setComment(string.Empty);
            setBirthday(string.Empty);
            setAddress(string.Empty);

            setWinTimesRank(0);
            setWinTimes(0);
        }

        /// <summary>
        /// Reads no network data itself. It maps the URL to a cached file
        /// "{faceDir}user_{name}.png" and loads that file through waitDownload. For example, a face
        /// dir of "/faces/" and a file name of "abc" give "/faces/user_abc.png".
        /// </summary>
        void setIconUrl(string strIconUrl)
        {
            m_strIconUrl = strIconUrl;

            if (texIcon == null)
            {
                return;
            }

            string strPath = Constant.getFaceDir();

            Texture tex = null;

            string strFileName = UserInfo.getUrlFileName(strIconUrl);

            // With no file name to look for, the default avatar is set at once and no coroutine
            // starts.
            if (string.IsNullOrEmpty(strFileName))
            {
                tex = Resources.Load<Texture>(m_strDefTexture);
                texIcon.mainTexture = tex;
                return;
            }

            m_strTexture = string.Format("{0}user_{1}.png", strPath, strFileName);

            StartCoroutine(waitDownload(m_strTexture));
        }

        IEnumerator waitDownload(string strTexture)
        {
            Texture tex = null;

            if (!string.IsNullOrEmpty(strTexture) &&
                System.IO.File.Exists(strTexture) && UserInfo.getFileSize(strTexture) > 0)
            {
                WWW res = new WWW("file://" + strTexture);

                yield return res;

                if (string.IsNullOrEmpty(res.error))
                {
                    tex = res.texture;
                }
                // Disposes the WWW after its texture has been taken, whether or not the load
                // succeeded.
                res.Dispose();
            }

            if (tex == null)
            {
                tex = Resources.Load<Texture>(m_strDefTexture);
            }

            texIcon.mainTexture = tex;
        }

        /// <summary>
        /// Also chooses the fallback avatar, which is why parseUserInfoByJson applies sex before
        /// the image URL.
        /// </summary>
        void setUserSex(int nSex)
        {
            if (spriteSex != null)
            {
                spriteSex.spriteName = strSex[nSex];
            }

            m_strDefTexture = string.Format("common/user_{0}", nSex);
        }

        /// <summary>
        /// Appends the age in yellow only when m_nAge is positive. For example, "Tom" with age 25
        /// shows "Tom    [ffff00]25岁[-]". parseUserInfoByJson therefore reads age before nickname.
        /// </summary>
        void setUserName(string strName)
        {
            if (labName != null)
            {
                if (m_nAge > 0)
                {
                    labName.text = string.Format("{0}    [ffff00]{1}岁[-]", strName, m_nAge);
                }
                else
                {
                    labName.text = strName;
                }
            }
            m_strPlayerName = strName;
        }

        /// <summary>
        /// Only updates the label; the id used for requests is m_nPlayerID, which is set through
        /// setPlayerInfo.
        /// </summary>
        void setPlayerID(string strUID)
        {
            if (labUID != null)
            {
                labUID.text = string.Format("uid:[ffff00]{0}[-]", strUID);
            }
        }

        void setGold(string strGold)
        {
            if (labGold != null)
            {
                labGold.text = strGold;
            }
        }

        void setCharm(string strCharm)
        {
            if (labCharm != null)
            {
                labCharm.text = string.Format("魅力：{0}", strCharm);
            }
        }

        void setCrystal(string strCrystal)
        {
            if (labCrystal != null)
            {
                labCrystal.text = strCrystal;
            }
        }

        void setScore(string strScore)
        {
            if (labPoints != null)
            {
                labPoints.text = strScore;
            }
        }

        /// <summary>
        /// Writes the numeric label as "L{n}" and passes the same level to the GameLevel display.
        /// </summary>
        void setGameLevel(int nLevel)
        {
            if (labGameLevel != null)
            {
                labGameLevel.text = string.Format("L{0}", nLevel);
            }

            if (gameLevel != null)
            {
                gameLevel.setGameLevel(nLevel);
            }
        }

        void setSkillLevel(int nLevel)
        {
            if (labSkillLevel != null)
            {
                labSkillLevel.text = string.Format("L{0}", nLevel);
            }

            if (skillLevel != null)
            {
                skillLevel.setSkillLevel(nLevel);
            }
        }

        /// <summary>
        /// The wealth title text comes from UserInfo for the given level, next to the "L{n}" label.
        /// </summary>
        void setWealthLevel(int nLevel)
        {
            if (labWealthLevel != null)
            {
                labWealthLevel.text = string.Format("L{0}", nLevel);
            }

            if (labWealthName != null)
            {
                string strWealthName = UserInfo.getInstance().getWealthName(nLevel);

                labWealthName.text = strWealthName;
            }
        }

        void setComment(string strComment)
        {
            if (labComment != null)
            {
                labComment.text = strComment;
            }
        }

        void setBirthday(string strBirthday)
        {
            if (labBirthday != null)
            {
                labBirthday.text = strBirthday;
            }
        }

        void setAddress(string strAddr)
        {
            if (labAddr != null)
            {
                labAddr.text = strAddr;
            }
        }

        /// <summary>
        /// An empty string shows three card backs ("poker"). Otherwise the value is split on
        /// commas, and the first three tokens become sprites "poker_{token}", so at least three
        /// tokens and three sprites are expected.
        /// </summary>
        void setMaxCard(string strMaxCard)
        {
            //初始化牌型

            if (string.IsNullOrEmpty(strMaxCard))
            {
                for (int i = 0; i < 3; i++)
                {
                    spritePoker[i].spriteName = "poker";
                }
            }
            else
            {
                string[] cards = strMaxCard.Split(',');

                for (int i = 0; i < 3; i++)
                {
                    spritePoker[i].spriteName = string.Format("poker_{0}", cards[i]);
                }
            }
        }

        /// <summary>
        /// Win rate uses integer division, which truncates it, and no games at all shows 100%. For
        /// example, 2 wins and 1 loss give 200 / 3 = 66, shown as "66%(2胜/1负)".
        /// </summary>
        void setRecord(long nWin, long nLose)
        {
            int nRecord = 0;

            long nCount = nWin + nLose;

            if (nCount == 0)
            {
                nRecord = 100;
            }
            else
            {
                nRecord = (int)((nWin * 100) / nCount);
            }

            if (labRecord != null)
            {
                labRecord.text = string.Format("{0}%({1}胜/{2}负)", nRecord, nWin, nLose);
            }
        }

        void setVipLevel(int nLevel)
        {
            string strTmp = string.Format("VIP等级：{0}", nLevel);

            if (labVipLevel != null)
            {
                labVipLevel.text = strTmp;
            }
        }

        void setDriver(int driverid)
        {
            if (playerDriver != null)
            {
                playerDriver.setDriverID(driverid);
            }            
        }

        /// <summary>
        /// A rank of 0 means unranked and shows "无"; any other value is shown as "第n名" with colour
        /// markup.
        /// </summary>
        void setGameRank(int nRankNumber)
        {
            if (labGameRank != null && nRankNumber != 0)
            {
                labGameRank.text = string.Format("[681e0d]第[ffff00]{0}[-]名[-]", nRankNumber);
            }
            else if (labGameRank != null && nRankNumber == 0)
            {
                labGameRank.text = "无";
            }
        }

        void Update()
        {
            // At most one queued reply is handled per frame, always the oldest.
            if (this.messageList.Count > 0)
            {
                YZSocket.Message msg = this.messageList[0];

                this.handleUIMessage(msg);

                this.messageList.Remove(msg);
            }
        }

        void handleUIMessage(YZSocket.Message msg)
        {

            // Any handled reply hides the loading overlay that viewUserInfo, deleteFriend or
            // deleteEnemy showed.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

            switch (msg.cid)
            {
                case 3014://用户信息及礼物回调
                    this.getUserGiftDataCallback(msg.getJData());
                    break;
                case 2003://删除好友回调
                    deleteFriendCallback(msg.getJData());
                    break;
                case 2102://删除仇人回调
                    deleteEnemyCallback(msg.getJData());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Success needs code 1 and a non-zero fuid. If the friend list panel is active, the popup
        /// closes and the list gets deleteFriendFinished with the id. Otherwise the popup stays
        /// open and clears isFriends, then refreshes its buttons.
        /// </summary>
        void deleteFriendCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int code = ConvertUtil.ToInt32(data["code"]);
            long friendID = 0;

            if (data["fuid"] != null)
            {
                friendID = ConvertUtil.ToInt64(data["fuid"]);
            }

            if (code == 1 && friendID != 0)
            {
                if (friendList != null && NGUITools.GetActive(friendList))
                {
                    TipsWidget.showTip("删除好友成功");
                    this.gameObject.SetActive(false);
                    friendList.BroadcastMessage("deleteFriendFinished", friendID);
                }
                else
                {
                    TipsWidget.showTip("好友关系己解除!");
                    isFriends = false;
                    resetButton();
                    friendsFlagChange();
                }
            }
            else
            {
                TipsWidget.showTip("删除好友失败");
            }
        }

        /// <summary>
        /// Mirrors deleteFriendCallback for enemies. Success with the enemy list active closes the
        /// popup and broadcasts deleteEnemyFinished; otherwise isEnemy is cleared and the buttons
        /// are redrawn in place.
        /// </summary>
        void deleteEnemyCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int code = ConvertUtil.ToInt32(data["code"]);
            long enemyID = 0;

            if (data["fuid"] != null)
            {
                enemyID = ConvertUtil.ToInt64(data["fuid"]);
            }

            if (code == 1 && enemyID != 0)
            {
                //解除仇人成功后隐藏窗口
                if (enemyList != null && NGUITools.GetActive(enemyList))
                {
                    this.gameObject.SetActive(false);
                    TipsWidget.showTip("删除仇人成功");
                    enemyList.BroadcastMessage("deleteEnemyFinished", enemyID);
                }
                else
                {
                    TipsWidget.showTip("仇人关系己解除!");
                    isEnemy = false;
                    resetButton();
                    friendsFlagChange();
                }

            }
            else

            {
                TipsWidget.showTip("删除仇人失败");
            }
        }

        /// <summary>
        /// Does nothing unless code is 1. It then fills the profile from "result" and the gifts
        /// from "gifts", and reads the relationship flags from the top level before redrawing the
        /// buttons.
        /// </summary>
        void getUserGiftDataCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null)
            {
                return;
            }

            int code = ConvertUtil.ToInt32(data["code"]);

            if (code != 1)
            {
                return;
            }

            LitJson.JsonData userInfo = data["result"];

            if (data["result"] != null)
            {
                this.parseUserInfoByJson(data["result"]);
            }

            if (data["gifts"] != null)
            {
                this.parseGiftInfoByJson(data["gifts"]);
            }

            // bestrank is read from the "result" object, not from the top-level reply.
            if (userInfo["bestrank"] != null)
            {
                setGameRank(ConvertUtil.ToInt32(userInfo["bestrank"]));
            }

            if (data["cansend"] != null)
            {
                int nCanSend = ConvertUtil.ToInt32(data["cansend"]);

                // cansend equal to 1 allows Click_chat_CallBack to open chat in send mode.
                isCansend = nCanSend == 1;
            }

            // Reset so a missing "friends" field means "not friends". isEnemy is not reset:
            // without an "enemys" field it keeps the value from setPlayerEnemyInfo.
            isFriends = false;
            //为了显示 添加仇人/解除仇人
            if (data["friends"] != null)
            {
                isFriends = ConvertUtil.ToBoolean(data["friends"]);
            }

            if (data["enemys"] != null)
            {
                int nIsEnemy = ConvertUtil.ToInt32(data["enemys"]);

                //仇人添加好友后剔除回调报错
                if (isFriends)
                {
                    // Friendship overrides the enemy flag, so a player who is both is treated only
                    // as a friend.
                    isEnemy = false;
                }
                else
                {

                    isEnemy = nIsEnemy == 1;
                }
            }

            // 今日游戏中排名
            if (data["rank"] != null && labTreasureRank != null)
            {
                UserInfo userInfoInstance = UserInfo.getInstance();
                int nRank = ConvertUtil.ToInt32(data["rank"]);

                // The rank's label gradient colour comes from UserInfo for that rank.
                labTreasureRank.gradientBottom = userInfoInstance.getRankColor(nRank);

                labTreasureRank.text = string.Format("[b]{0}[-]", nRank);
            }

            // 胜场排名
            if (data["winrank"] != null)
            {
                int nRank = ConvertUtil.ToInt32(data["winrank"]);

                setWinTimesRank(nRank);
            }

            // 胜场次数
            if (data["winnum"] != null)
            {
                int nNumber = ConvertUtil.ToInt32(data["winnum"]);

                setWinTimes(nNumber);
            }

            // Runs after every flag above has been updated, so the buttons reflect the whole
            // reply.
            friendsFlagChange();
        }

        /// <summary>
        /// 判断
        /// </summary>
        void friendsFlagChange()
        {
            //判断是否为仇人
            if (isEnemy)
            {
                //判断是否为好友
                if (!m_bSelfInfo && isFriends)
                {
                    // Visible buttons follow one table: a friend shows only delete-friend whatever
                    // isEnemy is, a non-friend enemy shows only delete-enemy, and anyone else
                    // shows only add-friend. When m_bSelfInfo is set, every branch here is
                    // skipped.
                    Debug.Log("m_bSelfInfo:" + m_bSelfInfo);
                    Debug.Log("isFriends:" + isFriends);
                    if (btnAddFriend != null)
                    {
                        btnAddFriend.gameObject.SetActive(false);
                    }

                    if (btnDeleteFriend != null)
                    {
                        btnDeleteFriend.gameObject.SetActive(true);
                    }

                    if (btnDeleteEnemy != null)
                    {
                        btnDeleteEnemy.gameObject.SetActive(false);
                    }
                }
                //判断是否不是好友
                else if (!m_bSelfInfo && !isFriends)
                {
                    // Enemy but not friend: only the delete-enemy button is offered.
                    if (btnAddFriend != null)
                    {
                        btnAddFriend.gameObject.SetActive(false);
                    }

                    if (btnDeleteFriend != null)
                    {
                        btnDeleteFriend.gameObject.SetActive(false);
                    }

                    if (btnDeleteEnemy != null)
                    {
                        btnDeleteEnemy.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                //判断是否为好友
                if (!m_bSelfInfo && isFriends)
                {
                    if (btnAddFriend != null)
                    {
                        btnAddFriend.gameObject.SetActive(false);
                    }

                    if (btnDeleteFriend != null)
                    {
                        btnDeleteFriend.gameObject.SetActive(true);
                    }

                    if (btnDeleteEnemy != null)
                    {
                        btnDeleteEnemy.gameObject.SetActive(false);
                    }
                }
                //判断是否不是好友
                else if (!m_bSelfInfo && !isFriends)
                {
                    // Neither friend nor enemy: only the add-friend button is offered.
                    if (btnAddFriend != null)
                    {
                        btnAddFriend.gameObject.SetActive(true);
                    }

                    if (btnDeleteFriend != null)
                    {
                        btnDeleteFriend.gameObject.SetActive(false);
                    }

                    if (btnDeleteEnemy != null)
                    {
                        btnDeleteEnemy.gameObject.SetActive(false);
                    }
                }
            }

            //判断是否为自己
            if (m_bSelfInfo)
            {
                // Viewing one's own profile hides all three buttons. Unlike the branches above,
                // these lines have no null checks.
                btnAddFriend.gameObject.SetActive(false);
                btnDeleteEnemy.gameObject.SetActive(false);
                btnDeleteFriend.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Order matters here: age must precede the nickname so the age is appended, and sex must
        /// precede the image so the right fallback avatar is used. Missing numeric fields count as
        /// 0.
        /// </summary>
        void parseUserInfoByJson(LitJson.JsonData data)
        {
            if (data == null)
            {
                return;
            }

            if (data["age"] != null)
            {
                m_nAge = ConvertUtil.ToInt32(data["age"]);
            }

            //性别
            if (data["sex"] != null)
            {
                this.setUserSex(ConvertUtil.ToInt32(data["sex"]));
            }

            //玩家Id
            if (data["uid"] != null)
            {
                this.setPlayerID(ConvertUtil.ToString(data["uid"]));
            }

            //头像
            if (data["img"] != null)
            {
                this.setIconUrl(ConvertUtil.ToString(data["img"]));
            }

            //昵称
            if (data["nickname"] != null)
            {
                // The nickname is wrapped in NGUI colour markup built from the nicknameColor
                // field.
                this.setUserName("[" + ConvertUtil.ToString(data["nicknameColor"]) + "]" + ConvertUtil.ToString(data["nickname"]) + "[-]");
            }

            //金豆
            long nGold = 0;

            if (data["gold"] != null)
            {
                nGold = ConvertUtil.ToInt64(data["gold"]);
                // ToGold is an extension on long that formats the gold amount for display.
                this.setGold(nGold.ToGold());
            }

            if (data["charm"] != null)
            {
                long nCharm = ConvertUtil.ToInt64(data["charm"]);
                this.setCharm(nCharm.ToString());
            }

            //保险柜金豆
            long nBankGold = 0;

            if (data["bankgold"] != null)
            {
                nBankGold = ConvertUtil.ToInt64(data["bankgold"]);
            }

            //财富等级
            UserInfo userInfo = UserInfo.getInstance();

            // Wealth counts carried and banked gold together. For example, gold 1000 and bankgold
            // 500 pass 1500 to getWealthLevel, and either field missing counts as 0.
            long nWealth = nGold + nBankGold;

            int nWealthLevel = userInfo.getWealthLevel(nWealth);

            this.setWealthLevel(nWealthLevel);

            //水晶
            if (data["crystal"] != null)
            {
                this.setCrystal(ConvertUtil.ToString(data["crystal"]));
            }

            //积分
            if (data["score"] != null)
            {
                this.setScore(ConvertUtil.ToString(data["score"]));
            }

            //胜场
            long nWin = 0;
            if (data["win"] != null)
            {
                nWin = ConvertUtil.ToInt64(data["win"]);
            }

            //负场
            long nLose = 0;

            if (data["lose"] != null)
            {
                nLose = ConvertUtil.ToInt64(data["lose"]);
            }

            this.setRecord(nWin, nLose);

            //游戏等级
            int nGameLevel = userInfo.getUserLevel(nWin, nLose);

            this.setGameLevel(nGameLevel);

            //技巧等级
            int nSkillLevel = userInfo.getSkillLevel(nWin);

            this.setSkillLevel(nSkillLevel);

            //Vip等级
            if (data["viplevel"] != null)
            {
                    int nLevel = ConvertUtil.ToInt32(data["viplevel"]);
                    this.setVipLevel(nLevel);
            }

            //签名
            if (data["comment"] != null)
            {
                this.setComment(ConvertUtil.ToString(data["comment"]));
            }

            //生日
            if (data["birth"] != null)
            {
                string strBirthday = ConvertUtil.ToString(data["birth"]);

                // The birthday is shown only when age is positive and the string is non-empty. It
                // expects "Y-M-D": for example, "1990-05-20" becomes "1990年05月20日".
                if (!string.IsNullOrEmpty(strBirthday) && m_nAge > 0)
                {
                    char[] spliteTag = { '-' };
                    string[] tmp = strBirthday.Split(spliteTag);

                    this.setBirthday(string.Format("{0}年{1}月{2}日", tmp[0], tmp[1], tmp[2]));
                }
            }

            //地区
            if (data["addr"] != null)
            {
                this.setAddress(ConvertUtil.ToString(data["addr"]));
            }

            //最大牌型
            if (data["maxcards"] != null)
            {
                this.setMaxCard(ConvertUtil.ToString(data["maxcards"]));
            }

            //驱动ID            
            this.setDriver(ConvertUtil.ToInt32(data["drivid"]));


            // The crystal and points labels show only on one's own profile, found by comparing the
            // uid as an Int32 with the logged-in user's id.
            var bSelf = ConvertUtil.ToInt32(data["uid"]) == UserInfo.getInstance().getUserId();

            labCrystal.gameObject.SetActive(bSelf);

            labPoints.gameObject.SetActive(bSelf);
        }

        //解析礼物数据
        void parseGiftInfoByJson(LitJson.JsonData giftSet)
        {
            if (giftSet == null)
            {
                return;
            }

            // Totals the "num" values across all entries. An entry without "num" still writes 0 to
            // its gift label and adds nothing to the total.
            int giftTotalNum = 0;

            for (int i = 0; i < giftSet.Count; i++)
            {
                LitJson.JsonData giftInfo = giftSet[i];

                //礼物ID
                int nGiftID = 0;
                if (giftInfo["id"] != null)
                {
                    nGiftID = ConvertUtil.ToInt32(giftInfo["id"]);
                }

                //礼物数量
                int nGiftNum = 0;
                if (giftInfo["num"] != null)
                {
                    nGiftNum = ConvertUtil.ToInt32(giftInfo["num"]);
                    giftTotalNum += nGiftNum;
                }

                this.setGiftInfo(nGiftID, nGiftNum);
            }

            this.setGiftTotlalNum(giftTotalNum);
        }

        //设置赠送礼物的数量
        void setGiftInfo(int nGiftID, int nGiftNum)
        {
            // Gift ids are 1-based: id 1 writes giftsNum[0], so the array needs one label per gift
            // id.
            UILabel tmplabGiftNum = giftsNum[nGiftID - 1];

            if (tmplabGiftNum != null)
            {
                tmplabGiftNum.text = nGiftNum.ToString();
            }
        }

        void setGiftTotlalNum(int nTotal)
        {
            if (labGiftNum != null)
            {
                labGiftNum.text = string.Format("礼物数量:{0}", nTotal);
            }
        }

        void OnEnable()
        {
            // Order: find labels, subscribe, clear stale data, set buttons, then request data.
            // This order means the 3014 reply finds the handlers attached and the UI reset.
            // m_nPlayerID must already be set by setPlayerInfo.
            initControl();

            addDelegate();
            resetUI();
            resetButton();
            viewUserInfo();
        }

        void resetButton()
        {
            // Recomputes the self flag from the player id. The add and delete friend buttons
            // follow m_bUserFriend from setPlayerInfo and are disabled on one's own profile.
            m_bSelfInfo = m_nPlayerID == UserInfo.getInstance().getUserId();

            if (btnAddFriend != null)
            {
                btnAddFriend.gameObject.SetActive(!m_bUserFriend);
                btnAddFriend.isEnabled = !m_bSelfInfo;
            }

            if (btnDeleteFriend != null)
            {
                btnDeleteFriend.gameObject.SetActive(m_bUserFriend);
                btnDeleteFriend.isEnabled = !m_bSelfInfo;
            }

            if (btnSendGift != null)
            {
                btnSendGift.isEnabled = !m_bSelfInfo;
            }

            // The send-message button's enabled state is left unchanged while isEnemy is true.
            if (btnSendMessage != null && !isEnemy)
            {
                btnSendMessage.isEnabled = !m_bSelfInfo;
            }
        }

        void viewUserInfo()
        {
            // Requests profile and gifts for m_nPlayerID with command 3014. The loading overlay
            // stays up until handleUIMessage processes a reply.
            Hashtable hash = new Hashtable();

            hash.Add("userid", m_nPlayerID);

            sclient.send(3014, hash);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        void OnDisable()
        {
            removeDelegate();
        }

        void addDelegate()
        {
            // One dataCallback is attached to three socket events, and it keeps only the command
            // ids this popup handles.
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                this.initNetWork();

                sclient.CallBack_User_And_Gift_Info_Event += dataCallback;
                sclient.CallBack_Friend_Event += dataCallback;
                sclient.CallBack_Enemy_Event += dataCallback;

                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;

                sclient.CallBack_User_And_Gift_Info_Event -= dataCallback;
                sclient.CallBack_Friend_Event -= dataCallback;
                sclient.CallBack_Enemy_Event -= dataCallback;

                bInitDelegate = false;
            }
        }
        #region netCallBack
        //添加其他组件——>修改玩家信息

        public void setPlayerInfo(bool bUserFriend, long nPlayerID)
        {
            // Only stores the target; the request and the button state are built from these values
            // in the next OnEnable.
            m_bUserFriend = bUserFriend;
            m_nPlayerID = nPlayerID;
        }

        /// <summary>
        /// 设置玩家在仇人状态下的信息
        /// </summary>
        /// <param name="bUserEnemy"></param>
        public void setPlayerEnemyInfo(bool bUserEnemy)
        {
            // Survives until a reply or a removal changes it. getUserGiftDataCallback only
            // overrides it when the reply has an "enemys" field.
            isEnemy = bUserEnemy;
        }

        public override void netError()
        {

        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {

        }


        /// <summary>
        /// Only commands 2003, 2102 and 3014 are queued; all others are dropped here.
        /// </summary>
        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                case 2003:
                case 2102:
                case 3014:
                    this.messageList.Add(msg);
                    break;
                default:
                    break;
            }
        }
        #endregion
        //关闭界面
        public void close()
        {
            this.gameObject.SetActive(false);
        }

        //给玩家送礼物
        public void giveUserGift()
        {
            // Closes the profile first, then opens the enemy gift chooser or the normal one
            // depending on isEnemy.
            this.gameObject.SetActive(false);

            if (!isEnemy)
            {
                chooseGiftWidget(chooseGiftToPlayerWidget);
            }
            else
            {
                chooseGiftWidget(chooseGiftToEnemyPlayerWidget);
            }
        }

        void chooseGiftWidget(ChooseGiftToPlayerWidget targetWidget)
        {
            if (targetWidget != null)
            {
                // The chooser gets the target id before it is activated.
                targetWidget.setPlayInfo(m_nPlayerID);
                targetWidget.gameObject.SetActive(true);
            }
        }

        //添加好友
        public void addFriend()
        {
            if (addFriendGiftChooseWidget != null)
            {
                // Hands over the target id and this popup's GameObject before showing the
                // add-friend gift chooser.
                addFriendGiftChooseWidget.setFriendID(m_nPlayerID, this.gameObject);
                addFriendGiftChooseWidget.gameObject.SetActive(true);
            }
        }

        //添加好友成功
        private void addFriendSucceed(int nCanSend)
        {
            // A value of 1 marks the player as a friend. For an enemy, only the delete-enemy
            // button is shown and enabled, and the method returns early.
            isFriends = nCanSend == 1;

            if (!m_bSelfInfo)
            {
                if (btnDeleteEnemy != null && isEnemy)
                {
                    btnDeleteEnemy.gameObject.SetActive(true);
                    btnDeleteEnemy.isEnabled = true;
                    return;
                }
                else if (!isEnemy)
                {
                    if (btnAddFriend != null)
                    {
                        btnAddFriend.gameObject.SetActive(!m_bUserFriend);
                        btnAddFriend.isEnabled = !isFriends;
                    }

                    if (btnDeleteFriend != null)
                    {
                        btnDeleteFriend.gameObject.SetActive(m_bUserFriend);
                        btnDeleteFriend.isEnabled = m_bUserFriend;
                    }
                }
            }            
        }

        //删除好友
        public void deleteFriend()
        {
            // The id and name are captured into tmpData before the dialog. Confirming sends 2003
            // with one's own uid and fuid, and the reply is handled by deleteFriendCallback.
            FriendItem tmpData = new FriendItem();
            tmpData.m_nFriendID = m_nPlayerID;
            tmpData.m_strName = m_strPlayerName;

            string strTitle = string.Format("[512605]您确定要删除好友\"{0}\"吗？[-]", tmpData.m_strName);

            ConfirmWidget.query(strTitle, delegate(bool bOK)
            {
                if (bOK)
                {
                    Hashtable hash = new Hashtable();

                    hash.Add("uid", UserInfo.getInstance().getUserId());
                    hash.Add("fuid", tmpData.m_nFriendID);

                    sclient.send(2003, hash);

                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(true);
                    }
                }
            }
            );
        }

        //解除仇人
        public void deleteEnemy()
        {
            // Same flow as deleteFriend, but confirming sends 2102, and the reply reaches
            // deleteEnemyCallback.
            EnemyItem tmpData = new EnemyItem();
            tmpData.m_nEnemyID = m_nPlayerID;
            tmpData.m_strName = m_strPlayerName;

            string strTitle = string.Format("[512605]你确定要解除和\"{0}\"的仇人关系吗？[-]", tmpData.m_strName);

            ConfirmWidget.query(strTitle, delegate(bool bOK){
                 if (bOK)
                 {
                     Hashtable hash = new Hashtable();

                     hash.Add("uid", UserInfo.getInstance().getUserId());
                     hash.Add("fuid", tmpData.m_nEnemyID);

                     sclient.send(2102, hash);

                     if (loadingWidget != null)
                     {
                         loadingWidget.SetActive(true);
                     }
                 }
            }
                );
        }

        //跳转到私聊界面
        public void Click_chat_CallBack()
        {
            int isChat = 0;

            // Chat opens in send mode (1) only for a non-enemy the server marked cansend;
            // otherwise 0 is passed.
            if (!isEnemy && isCansend)
            {
                isChat = 1;

            }

            this.gameObject.SetActive(false);
            // Convert.ToInt32 throws OverflowException if the id exceeds the int range.
            int friendId = Convert.ToInt32(m_nPlayerID);

            chatMgr.showMessageView(friendId, isChat);
        }

        void setWinTimesRank(int nRank)
        {
            UserInfo userInfoInstance = UserInfo.getInstance();
            string strRank = string.Format("[b]{0}[-]", nRank);

            // Ranks above 99999 show as "????", while the colour is still taken from the numeric
            // rank.
            if (nRank > 99999)
            {
                strRank = "????";
            }

            if (labWinTimeRank != null)
            {
                labWinTimeRank.gradientBottom = userInfoInstance.getRankColor(nRank);
                labWinTimeRank.text = strRank;
            }
        }

        void setWinTimes(int nNumber)
        {
            if (labWinTimes != null)
            {
                labWinTimes.text = string.Format("[ffff00]{0}[-][681e0d] 次[-]", nNumber);
            }
        }
    }
}
