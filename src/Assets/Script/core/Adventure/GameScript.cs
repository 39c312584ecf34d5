/*
 * Drives a five-seat card table in a Unity scene from server messages. Socket events reach
 * dataCallback, which stamps each message with the local time of day and queues it, with room-info
 * (10012) and room-change (10014) replies put first. Update takes one message per frame, and
 * dataCallbackProcess routes it by cid. Until a successful room load sets init, every other
 * message is dequeued and dropped. Handlers update the seats, the pot, the animations and the
 * buttons, and most of them end in setNextUserBets, which passes the turn on; the Click_ methods
 * send the player's requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using SYNEVAN;
using YZSocket;
using UnityEngine;

public class GameScript : AbstractNetCallback
{
    /// <summary>
    /// Players who left during a hand, keyed by uid, so that getUser can still find them for the
    /// rest of that hand's messages (compare, result). It is emptied when a new hand starts and in
    /// resetAll.
    /// </summary>
    private Dictionary<int, GameUserScript> exitUsers = new Dictionary<int, GameUserScript>();
    /// <summary>
    /// Seat views in screen order. After setAllUser has run, users[0] holds the local player. Seat
    /// arithmetic throughout the file wraps at 5, so five entries are expected.
    /// </summary>
    public GameUserScript[] users;                   //用户集合
    public GameScoreScript scoreMgr;
    public playToolScript playTool;                  //操作控件
    public WinWidgetScript winWindowMgr;             //赢的控件
    public timeScript timeMgr;                       //时间管理
    public ChatWidgetScript chatMgr;                 //聊天管理
    public propsWidgetScript propsMgr;               //道具管理
    public UIButton usePropBtn;                      //使用道具按钮
    public UIButton autoBetsBtn;                     //自动跟注按钮
    public TipsScript tipsMgr;                      
    #region __顺序采纳标识__
    //顺序采纳

    private int play0Idx; //进房间玩家index
    /// <summary>
    /// Screen seat of the previous hand's winner, already converted by converIndex. doSendCards
    /// starts dealing from this seat.
    /// </summary>
    private int lastWinIdx;//上局赢家
    private int curBetsUserIdx; //当前下注人 
    /// <summary>
    /// Current bet level as an index into the play tool's bet table. At level 4 setNextUserBets
    /// never offers a raise. win resets it to 0.
    /// </summary>
    private int curBetsMoneyIdx; //当前下注钱
    private long lastEndTimes; //本局结束时间戳

    public int Selfuuid { get { return selfuuid; } }
    public long RoomId { get { return roomId; } }
    #endregion
    private int selfuuid;

    /// <summary>
    /// Uids whose cards the result window may reveal. It collects the local player after a look,
    /// both sides of any compare that involves the local player, and the uids listed in an
    /// auto-compare result. It is cleared at the start of each hand and in resetAll.
    /// </summary>
    private ArrayList showCardList = new ArrayList();
    public userWidgetScript userInfoMgr;
    public GameRechargeWidget rechargeMgr = null;
    public rechargeWidgetScript buyWidget;  //购买弹框管理
    public ticketWidgetScript ticketMgr;  //门票弹框管理
    private bool init;
    public UITexture room_type;          //顶端房间图片
    public settingScript settingMgr;
    public GameObject situation_widget;  //房间面板
    public GameMusicScript musicMgr;     //音乐
    public userWidgetScript userMgr;
    private long roomId;
    private long grId;
    public lotteryScript lotteryMgr;
    public GameObject recBtn;
    public GameObject recBtn2;
	public OnlineRewardScript onlineMgr;

    public NoGoldWidgetScript noGoldMgr;
    public GameObject loadingMgr;        //加载动画
    public CardAnimScript animMgr;      //动画管理
    public GameObject animPerfab;     //动画预置

    private GameRechargeWidget goRechargeWidget;
    private bool bInitControl;

    private bool bInitDelegate;             //是否初始化事件监听

    /// <summary>
    /// Turn update that arrived while cards were being dealt. Only the latest one is kept, and
    /// setNextUserBets replays it once dealing ends.
    /// </summary>
    private JsonData cacheData;             //发牌中缓存的下注数据
    private bool isMyRound;                 //是否轮到自己
    private bool autoBets;                  //是否自动跟注
    /// <summary>
    /// Set by OnApplicationPause and copied into each queued message. Handlers receive it as
    /// isBackgroundMsg and then skip sounds and some animations.
    /// </summary>
    private bool isPause;                   //是否处于后台

    /// <summary>
    /// First-in, first-out queue, except that room replies are inserted at the front. Socket
    /// callbacks fill it and Update drains it.
    /// </summary>
    protected List<Message> messageList = new List<Message>();   //待处理消息队列

    // Use this for initialization
    void Start()
    {
        // Hold button 1 stays off for one second after the scene starts, and afterStart turns it
        // back on. changeRoom reuses the same delayed call after Click_doChangeRoom has disabled
        // the button.
        playTool.enabledHoldBtn(1, false);
        Invoke("afterStart", 1);

    }

    public void afterStart()
    {
        playTool.enabledHoldBtn(1, true);
    }

    void Awake()
    {
        // The network hookup comes first, so the room-info request sent by loadRoomInfo further
        // down can go out. The widget is then stretched over the background texture.
        initNetWork();
        #region  __顺序采纳自动排版__

        Transform anchorObj = GameObject.Find("bgTexture").transform;
        UIWidget widget = GetComponent<UIWidget>();

        widget.SetAnchor(anchorObj);
        widget.leftAnchor.Set(0.0f, 0f);
        widget.rightAnchor.Set(1f, 0f);
        widget.bottomAnchor.Set(0f, 0f);
        widget.topAnchor.Set(1f, 0f);

        // Each timer tick sends a 10020 heartbeat. Its reply comes back through the queue to
        // doSyncPlayStat.
        timeMgr.tickCallback = TimeTickCallBack;
        #endregion

        // Builds a fresh animation object before any message can reach a handler that uses
        // animMgr.
        loadAnim();
        loadRoomInfo();
        selfuuid = SYNEVAN.UserInfo.getInstance().getUserId();

        // Seats stay hidden until room or join data fills them through setUser.
        foreach (GameUserScript user in users)
        {
            user.gameObject.SetActive(false);
        }
    }

    //每帧处理一条消息
    void Update()
    {
        // At most one message is handled per frame. It is removed before handling, so a message
        // that throws, or one skipped because init is false, is never retried. The catch logs the
        // error and keeps the queue moving.
        if (messageList.Count > 0)
        {
            try
            {
                Message msg = messageList[0];
                messageList.RemoveAt(0);
                if (msg != null)
                {
                    // Only room-info and room-change replies may run before init is true. initGame
                    // sets init after a successful load.
                    if (init || msg.cid == (int)Constant.GameCid.get_game_info_10012 || msg.cid == (int)Constant.GameCid.change_room_10014)
                    {
                        dataCallbackProcess(msg);
                    }
                }
            }
            catch (Exception e)
            {
                YZDebug.Log(e.ToString());
            }
        }
    }

    //监听玩家对象
    void OnEnable()
    {
        addDelegate();
        initControl();
    }

    //关闭监听
    void OnDisable()
    {
        removeDelegate();
    }

    void initControl()
    {
        // Runs once per component lifetime. OnEnable can fire many times, but the recharge widget
        // lookup is needed only once.
        if (bInitControl)
        {
            return;
        }
        bInitControl = true;

        // Used by the recharge button of the bankruptcy notice in tipsPush.
        goRechargeWidget = Extends.findComponent<GameRechargeWidget>(transform, "recharge_widget");
    }

    void addDelegate()
    {
        // The flag keeps the four socket events and the gold listener subscribed at most once
        // while the component is enabled. removeDelegate clears the flag, so the next OnEnable
        // subscribes again.
        if (!bInitDelegate)
        {
            YZDebug.Log("in-----------------------");
            bInitDelegate = true;
            sclient.CallBack_game_Event += dataCallback;
            sclient.CallBack_Purchase_Gold_Event += dataCallback;
            sclient.CallBack_level_up_Event += dataCallback;
            sclient.CallBack_Tips_Event += dataCallback;

            SYNEVAN.UserInfo.addEventListener(SYNEVAN.UserInfoEvent.kGoldChange, updateUserGold);
        }
    }

    void removeDelegate()
    {
        if (bInitDelegate)
        {
            sclient.CallBack_game_Event -= dataCallback;
            sclient.CallBack_Purchase_Gold_Event -= dataCallback;
            sclient.CallBack_level_up_Event -= dataCallback;
            sclient.CallBack_Tips_Event -= dataCallback;
            
            SYNEVAN.UserInfo.removeEventListener(SYNEVAN.UserInfoEvent.kGoldChange, updateUserGold);

            bInitDelegate = false;
        }
    }


    #region 心跳包
    /// <summary>
    /// 发送消息
    /// </summary>
    public void send(int cid, Hashtable param)
    {
        sclient.send(cid, param);
    }
    void TimeTickCallBack()
    {
        send(10020, new Hashtable());
    }

    /// <summary>
    /// Handles the heartbeat reply, and only for the local player. The bbta, badb and bcmp flags
    /// set play buttons 0, 2 and 4. In room 8, button 2 stays off whatever the flag says.
    /// </summary>
    private void doSyncPlayStat(JsonData data)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            if (ConvertUtil.ToInt32(data["uid"]) == selfuuid)
            {
                playTool.enabledPlayBtn(0, ConvertUtil.ToBoolean(data["bbta"]));
                if (roomId == 8)
                {
                    playTool.enabledPlayBtn(2, false);
                }
                else
                {
                    playTool.enabledPlayBtn(2, ConvertUtil.ToBoolean(data["badb"]));
                }
                playTool.enabledPlayBtn(4, ConvertUtil.ToBoolean(data["bcmp"]));
            }
        }
    }
    #endregion

    #region 网络数据回调
    /// <summary>
    /// 网络数据回调
    /// </summary>
    public void dataCallback(Message message)
    {
        // Stamps the message with the pause state and the current second of the day under the key
        // realtimeSinceStartup. setNextUserBets later subtracts this stamp to learn how long the
        // message waited in the queue.
        message.isPause = isPause;
        JsonData jd = message.getJData();
        //补充时间戳
        jd["realtimeSinceStartup"] = getTimeSecond();
        // Room-info and room-change replies jump the queue, so the table is rebuilt before any
        // queued play messages are applied to it.
        if (message.cid == (int)Constant.GameCid.get_game_info_10012 || message.cid == (int)Constant.GameCid.change_room_10014)
        {
            messageList.Insert(0, message);
        }
        else
        {
            messageList.Add(message);
        }
    }

    public void dataCallbackProcess(Message msg)
    {
        JsonData map = msg.getJData();
        int code = ConvertUtil.ToInt32(map["code"]);
        // On -99, the not-enough-gold notice is shown. Crystal rooms show a tip, with its own
        // wording when the rejected request was an all-in. Other rooms open the no-gold panel,
        // passing true when the local seat still has gold. The loading mask is hidden, and the
        // message is not dispatched further.
        if (code == -99)
        {
            if (scoreMgr.isCrystalRoom())
            {
                TipsWidget.showTip(msg.cid == (int)Constant.GameCid.betsAll_10011 ? "您的金币不足！这可能是在对方全押后，您进行了消耗金币的操作！" : "您的金币不足");
            }
            else
            {
                noGoldMgr.showIt(users[0].gold == 0 ? false : true);
            }
            loaded();
            return;
        }
        // -93 shows the same notice, but unlike -99 the message still goes on to its handler
        // below.
        if (code == -93)
        {
            if (scoreMgr.isCrystalRoom())
            {
                TipsWidget.showTip("您的金币不足");
            }
            else
            {
                noGoldMgr.showIt(users[0].gold == 0 ? false : true);
            }
        }   

        switch (msg.cid)
        {
            case 10000:
                joinGamesCallBack(msg.getJData());
                break;
            case (int)Constant.GameCid.exit_game_10001:
                exit(msg.getJData());
                break;
            case (int)Constant.GameCid.ready_game_10002:
                ready(msg.getJData(), msg.isPause);
                break; 
            case (int)Constant.GameCid.look_cards_10003:
                lookCards(msg.getJData(), msg.isPause);
                break;
            case (int)Constant.GameCid.compare_card_user_10004:
                compareCards(msg.getJData(), msg.isPause);
                break;
            case (int)Constant.GameCid.give_up_10005:
                giveup(msg.getJData(), msg.isPause);
                break;
			
            case 10007:
                message(msg.getJData());
                break;
            case 10008:
                win(msg.getJData(), msg.isPause);
                break;
            
            case (int)Constant.GameCid.bets_game_10010:
                bets(msg.getJData(), msg.isPause);
                break;
			 
            case (int)Constant.GameCid.betsAll_10011:
                betsAll(msg.getJData(),msg.isPause);
                break;
            
            case (int)Constant.GameCid.get_game_info_10012:
                // Plays the join animation with the sender's driver index and a name wrapped in
                // NGUI colour markup, [colour][name][-]. The room is then built, and the loading
                // mask is hidden.
                int driverIndex = ConvertUtil.ToInt32(map["driver"]);
                string title = "[" + map["color"] + "][" + map["nickname"] + "][-]";
                animMgr.joinRoom(title,driverIndex, 0.5f);
                initGame(msg.getJData(), false);
                loaded();
                break;
            case 10013:
				startPlay(msg.getJData(), msg.isPause);  
                // The mr key is optional on the start message. Only a value of 1 increments the
                // stored games-played total.
                if(map["mr"] != null)
                {
                    if(ConvertUtil.ToInt32(map["mr"]) == 1)
                    {
                        //比赛成功加一次局数
                        SYNEVAN.UserInfo.getInstance().setPlayGameNumber(SYNEVAN.UserInfo.getInstance().getPlayGameNumber()+1);
                    }
                }
                break;
            case 10015:
                forceQuit();
                break;
            case (int)Constant.GameCid.Purchase_Gold_3007:
                buyGoldCallback(map);
                break;
            case (int)Constant.GameCid.change_room_10014:
                changeRoom(msg.getJData());
                break;
            case 104:
                levelup(map);
                break;
            case 10018:
                matchWin(msg.getJData());
                break;
			case (int)Constant.GameCid.online_reward_10019:
				onlineReward(msg.getJData());
				break;
            case 10020:
                doSyncPlayStat(msg.getJData());
                break;
            case 119:
                tipsPush(msg.getJData());
                break;
            default:
                break;
        }
    }

    #endregion

    #region 10019

	private void onlineReward(JsonData data)
	{
		// The online-reward timer restarts whatever the code is. Only code 1 shows the reward tip.
		if (ConvertUtil.ToInt32(data["code"]) == 1)
		{
			SYNEVAN.TipsWidget.showTip("金币+1000");
		}
		onlineMgr.resetToTimeing();
	}

    #endregion

    #region 解析10100接口
    /// <summary>
    /// A null input gives a null result. Each missing key leaves its field at the value a new
    /// GetMedalInfo starts with.
    /// </summary>
    public void parseGetMedalInfo(JsonData data, out GetMedalInfo info)
    {
        if (data == null)
        {
            info = null;
            return;
        }
        info = new GetMedalInfo();
        if (data["uid"] != null)
        {
            info.userId = ConvertUtil.ToInt32(data["uid"]);
        }
        if (data["medaltype"] != null)
        {
            info.medalType = ConvertUtil.ToInt32(data["medaltype"]);
        }
        if (data["count"] != null)
        {
            info.count = ConvertUtil.ToInt32(data["count"]);
        }
    }
    #endregion

    #region 10012协议相关处理
    #region  1.加载房间信息

    /// <summary>
    /// 加载房间信息
    /// </summary>
    void loadRoomInfo()
    {
        sclient.send((int)Constant.GameCid.get_game_info_10012, new Hashtable());
    }
    #endregion

    #region 2.用户加入游戏
    public void joinGamesCallBack(JsonData data)
    {
        // A reply with a uid is a single player joining, so only that seat is filled and animated.
        // An empty reply triggers a full room-info request instead.
        if (data.Count > 0 && data["uid"] != null)
        {
            setUser(data);

            int driverIndex = ConvertUtil.ToInt32(data["driver"]);
            string title = "[" + data["color"] + "][" + data["nickname"] + "][-]";
            animMgr.joinRoom(title,driverIndex);

            if (!ConvertUtil.ToBoolean(data["gp"]))
            {
                updateMatchRoomWaitTips();
            }
        }

        else
        {

            sclient.send((int)Constant.GameCid.get_game_info_10012, new Hashtable());
        }
    }
    #endregion

    /// <summary>
    /// 设置用户
    /// </summary>
    void setUser(JsonData map)
    {
        if (map.Count > 0)
        {
            // Rotates the server seat number into screen order. Example: with play0Idx 3, server
            // seat 2 maps to 5 - 5 = 0, the local seat.
            int idx = converIndex(ConvertUtil.ToInt32(map["idx"]));
            users[idx].setUser(map);
            // In custom-created rooms, the creator's seat shows the host marker.
            if (scoreMgr.isCustomCreateRoom() && users[idx].uid == scoreMgr.getCreateUid())
            {
                users[idx].showZhu(true);
            }
        }
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    public void initGame(JsonData room, bool reConect)
    {
        // Any code other than 1 is ignored. In that case init stays as it was, so after a failed
        // first load the queue keeps dropping play messages.
        int ret = ConvertUtil.ToInt32(room["code"]);
        if (ret == 1)
        {
            scoreMgr.init(room);
            if (scoreMgr.isCrystalRoom())
            {
                recBtn.SetActive(false);
                recBtn2.SetActive(false);
            }
            if (ConvertUtil.ToBoolean(room["useProps"]))
            {
                usePropBtn.gameObject.SetActive(true);
            }

            grId = ConvertUtil.ToInt64(room["grid"]);
            curBetsMoneyIdx = ConvertUtil.ToInt32(room["curBetsMoneyIdx"]);
            roomId = ConvertUtil.ToInt64(room["roomid"]);

            // Room art is loaded from Resources at game/room_<roomid>. If no such texture exists,
            // the current one is kept.
            Texture tex = Resources.Load<Texture>("game/room_" + roomId);
            if (tex != null)
            {
                room_type.mainTexture = tex;
            }

            playTool.setBets(room["bets"]);

            JsonData userMap = room["users"];
            // setAllUser also recomputes play0Idx. Every converIndex call below, starting with
            // lastWinIdx, depends on this call having run first.
            List<GameUserScript> playUsers = setAllUser(userMap, false, 0);

            //设置音乐 播放背景音乐
            musicMgr.playBattle(!ConvertUtil.ToBoolean(room["betsall"]));

            //当前房间状态
            if (ConvertUtil.ToBoolean(room["playing"]))
            {
                //本轮奖池
                long totalBets = ConvertUtil.ToInt64(room["totalBets"]);
                scoreMgr.incr(totalBets);

                animMgr.addBets(0, totalBets, true); 

                lastWinIdx = converIndex(ConvertUtil.ToInt32(room["lastWinIdx"]));
                users[lastWinIdx].setBanker();   //上个赢家
                animMgr.sendCards(playUsers.ToArray());
                if (users[0].playing)
                {
                    users[0].showCardsWhenReLogin();

                    if (users[0].isPlayNow())
                    {
                        playTool.showPlayTools(true);
                    }
                    else
                    {
                        playTool.showReadyTools(true);
                        playTool.enabledHoldBtn(0, false);
                    }

                    scoreMgr.updateRoundInfo(true);

                    if (users[0].lookup)
                    {
                        playTool.enabledPlayBtn(3, false);
                    }
                }
                else
                {
                    playTool.enabledHoldBtn(0, false);
                }

                //下注操作
                setNextUserBets(room);
            }
            else
            {
                // Between hands, the ready controls show unless the local seat's ready marker is
                // already active.
                playTool.showReadyTools(!users[0].user_ready.gameObject.activeSelf);

                updateMatchRoomWaitTips();

                // On reconnect, leftovers of the last hand (chips, cards, score, props, per-seat
                // state) are cleared. Match rooms also get their match info and win-panel move.
                if (reConect)
                {
                    animMgr.clearChips();
                    if (scoreMgr.isMatchRoom())
                    {
                        scoreMgr.showMatchInfo();
                        animMgr.moveWin(true);
                    }
                    animMgr.resetCards();
                    scoreMgr.reset();
                    propsMgr.resert();
                    foreach (GameUserScript user in users)
                    {
                        user.newRound();
                    }
                }
            }


            if (situation_widget != null)
            {
                OnlineNumTimer onlinNum = Extends.findScript<OnlineNumTimer>(situation_widget.transform, "widget/border/Labels/Online_Num_Label");
            }

            // Setting init last lets Update start handling every queued message.
            init = true;
        }
    }

    #region __设置所有用户__

    /// <summary>
    /// 设置所有用户
    /// </summary>
    List<GameUserScript> setAllUser(JsonData userMap, bool bBet, int admission)
    {
        // The first loop sets j to the local player's position in userMap, or to count if the
        // local player is absent. The second loop copies entries from that position onward and
        // wraps after position 4, so users[0] gets the local player. Example: with self at entry
        // 2, users[0..4] get entries 2,3,4,0,1, and since entry 0 has idx 0, play0Idx becomes 3.
        int j = 0;
        int count = userMap.Count;
        for (int i = 0; i < count; i++)
        {
            if (userMap[i].Count > 0 && ConvertUtil.ToInt32(userMap[i]["uid"]) == selfuuid)
            {
                break;
            }
            j++;
        }

        List<GameUserScript> playUsers = new List<GameUserScript>();

        // Match rooms keep their own chips. Only outside match rooms is the local seat's gold
        // copied into the carried-gold total.
        bool save = !scoreMgr.isMatchRoom();
        for (int i = 0; i < count; i++)
        {
            JsonData map = userMap[j];

            GameUserScript user = users[i];
            user.setUser(map);

            // Draws each playing seat's entry fee (admission) into the pot. initGame passes 0.
            if (user.playing)
            {
                animMgr.addBets(user.user_idx, admission, true);
            }

            if (scoreMgr.isCustomCreateRoom() && user.uid == scoreMgr.getCreateUid())
            {
                user.showZhu(true);
            }

            //设置0用户的座位
            if (map.Count > 0 && ConvertUtil.ToInt32(map["idx"]) == 0)
            {
                play0Idx = i;
            }

            if (j == 4)
            {
                j = -1;
            }
            j++;

            //收集发牌玩家
            if (user.playing)
            {
                playUsers.Add(user);
            }

            //修正进入房间后金币数据跟本局结束后金币不符，使用本局结束后数据
            if (user.uid == selfuuid && save)
            {
                SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(ConvertUtil.ToInt64(map["gold"]));
            }
        }

        return playUsers;
    }
    #endregion

    #region 3.准备游戏
    /// <summary>
    /// 开始游戏
    /// </summary>
    public void startPlay(JsonData data,bool isBackgroundMsg)
    {
        //处理数据
        resetReadyState();
        JsonData userMap = data["users"];

        // Exited players and revealed uids belong to the previous hand, so they are forgotten
        // here.
        exitUsers.Clear();
        showCardList.Clear();

		int mode = 0;
        if (scoreMgr.isMatchRoom())
        {
			// In match rooms, mr is the round mode. Mode 1 also hides the waiting-for-players
			// overlay. Other rooms play with mode 0.
			mode = ConvertUtil.ToInt32(data["mr"]);
			if (mode == 1)
			{
				animMgr.waitUser.SetActive(false);
			}

            if (!isBackgroundMsg)
            {
                musicMgr.round(mode);
            }
        } 

        //奖池
        scoreMgr.play(ConvertUtil.ToInt64(data["totalBets"]), mode);

        // Converted with the current play0Idx. setAllUser below then recomputes play0Idx from this
        // message's seat list.
        lastWinIdx = converIndex(ConvertUtil.ToInt32(data["lastWinIdx"]));
        users[lastWinIdx].setBanker();   //上个赢家

        int admission = ConvertUtil.ToInt32(data["admission"]);
        setAllUser(userMap, !isBackgroundMsg, admission);

        // A spectating local seat only loses hold button 0. A playing seat has all controls hidden
        // until onSendCardsCallback shows them after the deal.
        if (!users[0].playing)
        {

            playTool.enabledHoldBtn(0, false);
        }
        else
        {
            playTool.hiddenAll();
        }


        doSendCards(data, isBackgroundMsg);
    }

    /// <summary>
    /// Called by the deal animation. bSendCard must be cleared before setNextUserBets runs, or the
    /// call would only be cached again. If a turn update was cached during the deal and this data
    /// carries curBetsUserIdx, the cached update is applied in its place.
    /// </summary>
    public void onSendCardsCallback(JsonData data)
    {
        if (users[0].playing)
        {
            playTool.showPlayTools(true);
        }
        bSendCard = false;

        //下注
        setNextUserBets(data);
    }

    /// <summary>
    /// True from doSendCards until the deal callback. While it is set, setNextUserBets only caches
    /// its data.
    /// </summary>
    public bool bSendCard = false;

    /// <summary>
    /// 执行发牌
    /// </summary>
    void doSendCards(JsonData data, bool isBackgroundMsg)
    {
        bSendCard = true;

        // Visits each of the five seats once, starting at the last winner and wrapping from 4 to
        // 0, and keeps the seats in play. Example: lastWinIdx 3 visits seats 3,4,0,1,2.
        int i = 0;
        int idx = lastWinIdx;
        ArrayList playUsers = new ArrayList();
        while (i < 5)
        {
            GameUserScript user = users[idx];

            if (user != null && user.playing)
            {
                playUsers.Add(user);
            }
            i++;
            idx++;
            if (idx == 5)
            {
                idx = 0;
            }
        }

        animMgr.sendCards((GameUserScript[])playUsers.ToArray(typeof(GameUserScript)), data, onSendCardsCallback, isBackgroundMsg);
    }
    #endregion

    #region 设置对应用户游戏位置

    /// <summary>
    /// Maps a server seat number to a screen seat by adding play0Idx, with one wrap. Example:
    /// play0Idx 2 and server seat 4 give 6 - 5 = 1.
    /// </summary>
    int converIndex(int idx)
    {
        idx += play0Idx;
        return idx >= 5 ? idx - 5 : idx;
    }

    #endregion

    #region 获取用户

    /// <summary>
    /// exitUsers is checked first, so a player who left mid-hand is still found. The method returns
    /// null when no seat holds the uid, and callers check for that.
    /// </summary>
    public GameUserScript getUser(int uuid)
    {
        if (exitUsers.ContainsKey(uuid))
        {
            return exitUsers[uuid];
        }

        foreach (GameUserScript user in users)
        {
            if (user.uid == uuid)
            {
                return user;
            }
        }
        return null;
    }
    #endregion

    #region 4.退出游戏



    //退出
    public void exitGame()
    {
        loading();
        Loader.GetInstance().LoadHallSence(this);
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    private void exit(JsonData data)
    {
        // For the local player, only a system-forced exit (systemExit present) is handled, with a
        // notice that then returns to the hall. For another player who leaves mid-hand, the seat
        // is kept in exitUsers before it is cleared, and sg marks that the turn moved, so the next
        // bettor is set.
        int uuid = ConvertUtil.ToInt32(data["uuid"]);
        if (uuid == selfuuid)
        {
            if (data["systemExit"] != null)
            {
                tipsMgr.show("您的金币不足，已退出比赛", exitGame);
            }
        }
        else
        {
            GameUserScript user = getUser(uuid);
            if (user != null)
            {
                if (user.playing)
                {
                    exitUsers.Add(uuid, user);
                }
                user.exit();
                user.gold = 0; ;

                if (!ConvertUtil.ToBoolean(data["gp"]))
                {
                    updateMatchRoomWaitTips();
                }

                if (scoreMgr.isMatchRoom())
                {
                    animMgr.moveWin(false);
                }
            }

            if (ConvertUtil.ToBoolean(data["sg"]))
            {
                setNextUserBets(data);
            }
        }
    }

    /// <summary>
    /// 更新人员等待tips
    /// </summary>
    void updateMatchRoomWaitTips()
    {
        // Applies only in a match room that has not started. Shows how many of the five seats are
        // still empty; for example, three visible seats give 2.
        if (!scoreMgr.isMatchStarted() && scoreMgr.isMatchRoom())
        {
            int count = 0;
            foreach (GameUserScript user in users)
            {
                if (user.gameObject.activeSelf)
                {
                    count++;
                }
            }
            animMgr.showWaitTips(5 - count);
        }

    }
    #endregion

    #region 5.看牌
    /// <summary>
    /// 看牌
    /// </summary>
    void lookCards(JsonData data, bool isBackgroundMsg)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            int uuid = ConvertUtil.ToInt32(data["uuid"]);
            GameUserScript user = getUser(uuid);

            if (user == null)
            {
                return;
            }
            user.lookup = true;

            // Only the local player's reply carries real cards. Other players just get the looked
            // marker. For the local player, the uid is added to showCardList and button 3 is
            // disabled.
            if (uuid == selfuuid)
            {
                showCardList.Add(uuid);
                playTool.enabledPlayBtn(3, false);
                user.showCards(data["cards"]);
            }
            else
            {
                user.setLookCard();
            }

            if (!isBackgroundMsg)
            {
                musicMgr.lookup(user.boy);
            }
        }
    }
    #endregion

    #region 6.比牌

    /// <summary>
    /// 比牌
    /// </summary>
    void compareCards(JsonData data, bool isBackgroundMsg)
    {
        // Counts a loss before the animation when the local player is the loser. It then runs the
        // shared path with compareAnimCallBack and the compare sound enabled.
        int lose = ConvertUtil.ToInt32(data["lose"]);
        if (lose == selfuuid)
        {
            SYNEVAN.UserInfo.getInstance().incrLoseTimes();
        }
        compareCards(data, isBackgroundMsg, compareAnimCallBack,true);
    }

    /// <summary>
    /// 比牌处理
    /// </summary>
    void compareCards(JsonData data, bool isBackgroundMsg, CardAnimScript.CallBack_anim_Delegate cb, bool bCompare)
    {
        // Shared by compare messages and by compare or all-in results. bCompare controls only the
        // compare sound.
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            int uuid = ConvertUtil.ToInt32(data["uuid"]);
            long gold = ConvertUtil.ToInt64(data["gold"]);
            int targetUuid = ConvertUtil.ToInt32(data["targetUuid"]);

            GameUserScript user = getUser(uuid);
            GameUserScript targetUser = getUser(targetUuid);


            bool bHasUser = user != null;
            bool bHasTarget = targetUser != null;

            // An all-in that ends in a compare has already charged its stake in betsAll, which
            // sets betsAllAnim on the same data. Skipping the charge here keeps the pot and the
            // player's gold from counting it twice.
            if (data["betsAllAnim"] == null)
            {
                if (bHasUser)
                {
                    user.incr(gold, ConvertUtil.ToInt64(data["g"]), !scoreMgr.isMatchRoom());
                }
                scoreMgr.incr(gold);

            }
            if (bHasUser)
            {
                animMgr.addBets(user.user_idx, gold, isBackgroundMsg);

                if (!isBackgroundMsg && bCompare)
                {
                    musicMgr.compare(user.boy);
                }
            }

            if (bHasTarget)
            {
                targetUser.clearCompareProps();
            }

            // If either side is the local player, both hands may be revealed in the result window.
            if (uuid == selfuuid || targetUuid == selfuuid)
            {
                showCardList.Add(targetUuid);
                showCardList.Add(uuid);
            }

            // The animation, which receives the callback, runs only when both seats are found.
            if (bHasUser && bHasTarget)
            {
                animMgr.compareCard(user, targetUser, data, cb,isBackgroundMsg);
            }
        }
    }

    /// <summary>
    /// 比牌动画回调方法
    /// </summary>
    public void compareAnimCallBack(JsonData data)
    {
        int uuid = ConvertUtil.ToInt32(data["uuid"]);
        int targetUuid = ConvertUtil.ToInt32(data["targetUuid"]);

        // The loser is whichever of the two uids is not data["win"]. bwgold, when present, sets
        // the loser's gold. If the local player lost, the play controls give way to ready controls
        // with hold button 0 off. The turn moves on either way.
        int win = ConvertUtil.ToInt32(data["win"]);
        int loseUuid = win == uuid ? targetUuid : uuid;
        GameUserScript lostUser = getUser(loseUuid);

        if (lostUser != null)
        {
            lostUser.setFailed();

            if (data["bwgold"] != null)
            {
                long lose = ConvertUtil.ToInt32(data["bwgold"]);
                lostUser.setGolds(lose, loseUuid == selfuuid);
            }

        }
        if (loseUuid == selfuuid)
        {
            playTool.showPlayTools(false);
            playTool.showReadyTools(true);
            playTool.enabledHoldBtn(0, false);
        }

        setNextUserBets(data);
    }

    #endregion

    #region 7.放弃下注

    /// <summary>
    /// 放弃下注
    /// </summary>
    void giveup(JsonData data, bool isBackgroundMsg)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            int uuid = ConvertUtil.ToInt32(data["uuid"]);
            GameUserScript user = getUser(uuid);
            if (user != null)
            {
                user.setGiveUp();

                if (!isBackgroundMsg)
                {
                    musicMgr.giveup(user.boy);
                }
            }

            // sg says whether the fold passed the turn. For the local player, s_gp marks an
            // automatic fold for lack of gold. The local controls switch to ready controls, and a
            // loss is counted.
            if (ConvertUtil.ToBoolean(data["sg"]))
            {
                setNextUserBets(data);
            }

            if (uuid == selfuuid)
            {
                //因金币不足放弃
                if (ConvertUtil.ToBoolean(data["s_gp"]))
                {
                    tipsMgr.show("您的金币不足，已自动放弃");
                }

                playTool.showPlayTools(false);
                playTool.showReadyTools(true);
                playTool.enabledHoldBtn(0, false);

                SYNEVAN.UserInfo.getInstance().incrLoseTimes();
            }
        }
    }
    #endregion

    #region 高级场换土豪场

    /// <summary>
    /// Has the confirm-callback signature but uses neither argument. Clearing init makes the queue
    /// drop play messages until the 10014 reply arrives, and the request carries room id 0.
    /// </summary>
    public void doChangeHeighLevel(bool yes, object data   )
    {
        loading();
        init = false;

        Hashtable param = new Hashtable();
        param.Add("roomid", 0);
        sclient.send((int)YZSocket.Constant.GameCid.change_room_10014, param);

    }
    #endregion

    #region 8.准备
    /// <summary>
    /// 准备
    /// </summary>
    void ready(JsonData data,bool isBackgroundMsg)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        // -95 prompts, per its text, that gold is over this room's limit, and offers
        // doChangeHeighLevel.
        if (code == -95)
        {
            tipsMgr.confirm("金币超过本场限制，自动切换游戏吗？", null, doChangeHeighLevel);
            return;
        }

        if (code == 1)
        {
            int uuid = ConvertUtil.ToInt32(data["uuid"]);
            GameUserScript user = getUser(uuid);
            if (user != null)
            {
                user.ready();

                if (!isBackgroundMsg)
                {
                    musicMgr.sendcard(user.boy);
                }
            }
            // For the local player, users[0] is also marked ready and hold button 0 is disabled,
            // so ready cannot be sent again.
            if (uuid == selfuuid)
            {
                users[0].ready();

                playTool.enabledHoldBtn(0, false);
            }
        }
    }
    #endregion

    #region 9.消息
    /// <summary>
    /// 消息
    /// </summary>
    void message(JsonData data)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            int uuid = ConvertUtil.ToInt32(data["uuid"]);

            GameUserScript user = getUser(uuid);
            if (user != null)
            {
                string msg = ConvertUtil.ToString(data["msg"]);
                user.message(msg);

                chatMgr.addHistory(user.lbl_name.text, msg, user.boy);
            }
        }
    }
    #endregion

    #region 10.下注
    /// <summary>
    /// 下注
    /// </summary>
    void bets(JsonData data, bool isBackgroundMsg)
    {
        if (ConvertUtil.ToInt32(data["code"]) != 1)
        { 
            return;
        } 
        long lBetGold = ConvertUtil.ToInt64(data["gold"]);
        int uuid = ConvertUtil.ToInt32(data["uuid"]);
        int idx = ConvertUtil.ToInt32(data["curBetsMoneyIdx"]);
        // A bet at a different level than the local curBetsMoneyIdx is a raise: the play tool's
        // level marker moves and the raise sound plays. A bet at the same level is a call.
        bool isAdd = !(curBetsMoneyIdx == idx);

        if (isAdd)
        {
            playTool.updateBetsIdx(curBetsMoneyIdx, idx);
            curBetsMoneyIdx = idx;
        } 
        scoreMgr.incr(lBetGold);

        GameUserScript betsUser = getUser(uuid);
        if (betsUser != null)
        {
            animMgr.addBets(betsUser.user_idx, lBetGold, isBackgroundMsg);
            betsUser.incr(lBetGold, ConvertUtil.ToInt64(data["g"]), !scoreMgr.isMatchRoom());

            if (!isBackgroundMsg)
            {
                if (isAdd)
                {
                    musicMgr.addPay(betsUser.boy);
                }
                else
                {
                    musicMgr.followPay(betsUser.boy);
                }
            }
        }

        setNextUserBets(data);

        // A medaltype on a bet reply awards one medal to the bettor. The local total is stored per
        // type in slot medaltype - 1. The animation starts from the position of users[user_idx]
        // for the seat holding that uid.
        if (data["medaltype"] != null && data["uuid"] != null)
        {
            List<GetMedalInfo> medalList = new List<GetMedalInfo>();
            GetMedalInfo medalInfo = new GetMedalInfo();
            medalInfo.userId = ConvertUtil.ToInt32(data["uuid"]);
            medalInfo.medalType = ConvertUtil.ToInt32(data["medaltype"]);
            medalInfo.count = 1;
            if (medalInfo.userId == SYNEVAN.UserInfo.getInstance().getUserId())
            {
                SYNEVAN.UserInfo.getInstance().setMedalNum(medalInfo.medalType-1, SYNEVAN.UserInfo.getInstance().getMedalNum(medalInfo.medalType - 1) + 1);
            }

            for (int i = 0; i < users.Length; i++)
            {
                if (medalInfo.userId == users[i].uid)
                {
                    medalInfo.userPos = users[users[i].user_idx].transform.localPosition;
                }
            }
            medalList.Add(medalInfo);

            animMgr.doGetMedalAnim(medalList);
        }

    }
    #endregion

    #region 11.全押
    /// <summary>
    /// 全押
    /// </summary>
    void betsAll(JsonData data, bool isBackgroundMsg)
    {
        betsAll(data, isBackgroundMsg, betsAllAnimCallBack);
    }

    /// <summary>
    /// 全押
    /// </summary>
    void betsAll(JsonData data, bool isBackgroundMsg, CardAnimScript.CallBack_anim_Delegate cb)
    {
        if (ConvertUtil.ToInt32(data["code"]) != 1)
        {
            return;
        }
        // Once anyone goes all in, playBattle(false) switches the battle music. The result paths
        // switch it back with playBattle(true).
        musicMgr.playBattle(false);


        long lBetGold = ConvertUtil.ToInt64(data["gold"]);
        int uuid = ConvertUtil.ToInt32(data["uuid"]);
        GameUserScript betAllUser = getUser(uuid);
        scoreMgr.incr(lBetGold);
        // This flag travels with the data into any later compareCards call, so the stake is not
        // charged twice.
        data["betsAllAnim"] = 1;
        if (betAllUser != null)
        {
            betAllUser.incr(lBetGold, ConvertUtil.ToInt64(data["g"]), !scoreMgr.isMatchRoom());
         
            animMgr.addAllBets(betAllUser, lBetGold, data, cb,
                isBackgroundMsg);
            
            if (!isBackgroundMsg)
            {
                musicMgr.betsAll(betAllUser.boy);
            }
        }
    }

    /// <summary>
    /// 全押动画回调
    /// </summary>
    public void betsAllAnimCallBack(JsonData data)
    {

        YZDebug.Log("start change betsAll");
        // After the all-in animation, the turn moves on. If the all-in player was local, buttons 3
        // and 5 go off. If the next bettor is local, button 4 goes off.
        bool isMe = setNextUserBets(data);

        int uuid = ConvertUtil.ToInt32(data["uuid"]);
        if (uuid == selfuuid)
        {
            playTool.enabledPlayBtn(3, false);
            playTool.enabledPlayBtn(5, false);
        }
        if (isMe)
        {
            playTool.enabledPlayBtn(4, false);
        }
    }
    #endregion

    //流逝时间(秒)
    public long getTimeSecond()
    {
        // Seconds since local midnight. Example: 13:05:20 gives 46800 + 300 + 20 = 47120. It is
        // only used as a difference, to measure a message's time in the queue.
        DateTime dt = DateTime.Now;

        return ((dt.Hour * 60) * 60) + ((dt.Minute * 60)) + (dt.Second);
    }
    /// <summary>
    /// 设置是否轮到自己
    /// </summary>
    public bool IsMyRound
    {
        set { isMyRound = value; }
    }

    /// <summary>
    /// 设置下个人下注
    /// </summary>
    bool setNextUserBets(JsonData data)
    {
        bool isMe = false;
        // While cards are being dealt, the data is parked in cacheData, replacing any earlier
        // update, and false is returned.
        if (bSendCard)
        {
            cacheData = data;
            return isMe;
        }
        // Only data that names a current bettor moves the turn. A cached update is applied first,
        // and this data is then dropped.
        if (data["curBetsUserIdx"] != null)
        {
            if (cacheData != null)
            {
                JsonData jd = cacheData;
                cacheData = null;
                setNextUserBets(jd);
                return isMe;
            }

            int idx = converIndex(ConvertUtil.ToInt32(data["curBetsUserIdx"]));
            // uid 0 marks an empty seat, so no turn is started for it.
            if (users[idx].uid == 0)
            {
                return isMe;
            }
            int round = ConvertUtil.ToInt32(data["round"]);
            // When the score manager reports a new betting round, every seat refreshes, and the
            // can-compare hint shows if the score manager allows it.
            if (scoreMgr.newRound(round))
            {
                foreach (GameUserScript user in users)
                {
                    user.onRoundChange();
                }
                if (scoreMgr.showCampareTips())
                {
                    animMgr.showCanCompareTips();
                }
            }

            float delta = 0;
            // delta is how many seconds the message waited in the queue, so the countdown starts
            // already shortened by that amount.
            if (data["realtimeSinceStartup"] != null)
            {
                delta = getTimeSecond() -
                        ConvertUtil.ToSingle(data["realtimeSinceStartup"]);
            }


            isMe = selfuuid == users[idx].uid;

            timeMgr.startIt(users[idx].user_icon, ConvertUtil.ToInt64(data["times"]), delta, isMe);
            if (isMe)
            {
                isMyRound = true;

                bool isBetsAll = ConvertUtil.ToBoolean(data["betsall"]);
                // In a normal turn, raising (button 2) is offered unless the level is already 4 or
                // the room is 8. The player is warned when their gold will not cover three more
                // stakes: three times the stake at the current level, or six times once they have
                // looked. Example: stake 200, looked, gold 1000 is below 1200, so the warning
                // shows.
                if (!isBetsAll)
                {
                    if ((curBetsMoneyIdx != 4) && (roomId != 8))
                    {
                        playTool.enabledPlayBtn(2, true);
                    }
                    playTool.enabledPlayBtn(1, true);
                    long takeValue = playTool.getIndexBets(ConvertUtil.ToInt32(data["curBetsMoneyIdx"]));

                    long score;
                    if (users[0].lookup)
                    {

                        score = takeValue * 6;
                        takeValue = score;
                    }
                    else
                    {
                        score = takeValue * 3;
                        takeValue = score;
                    }

                    takeValue = score;
                    if (users[0].gold < takeValue)
                    {
                        TipsWidget.showTip("您的金币数额不足继续押三次！");
                    }
                }
                else
                {
                    // Facing an all-in, button 4 is off. Button 3 is enabled only when the local
                    // player has not looked but the all-in player has.
                    playTool.enabledPlayBtn(4, false);

                    bool hasLookup = false;

                    if (!users[0].lookup)                      //首家继续搏
                    {
                        int new_uuid = ConvertUtil.ToInt32(data["uuid"]);
                        GameUserScript new_user = getUser(new_uuid);
                        hasLookup = new_user.lookup;
                    }
                    playTool.enabledPlayBtn(3, hasLookup);

                }

                // Button 0 is turned on when facing an all-in or when exactly two players remain.
                if (isBetsAll || canBetsAll())
                {
                    playTool.enabledPlayBtn(0, true);
                }

                // In props rooms, compare also needs at least one of seats 1–4 that can be
                // compared.
                if (scoreMgr.canCompare())
                {
                    if (scoreMgr.isPropsRoom())
                    {
                        playTool.enabledPlayBtn(4, canCompareWithOther());
                    }
                    else
                    {
                        playTool.enabledPlayBtn(4, true);
                    }   
                }

                // Auto-call fires 0.3 s later, and never against an all-in.
                if (autoBets && !isBetsAll)
                {
                    Invoke("Click_doFollowBets", 0.3f);
                }
            }
            else
            {
                // On another player's turn, buttons 0, 1, 2 and 4 are turned off. Button 3 is left
                // as it was.
                playTool.enabledPlayBtn(0, false);
                playTool.enabledPlayBtn(1, false);
                playTool.enabledPlayBtn(2, false);
                playTool.enabledPlayBtn(4, false);
            }

        }
        return isMe;
    }
	
	private bool canCompareWithOther()
	{
		// Seat 0 is skipped, because the local player cannot compare with themselves.
		for (int i = 1; i < 5; i++) {
			if(users[i].canCompare()) return true;
		}
		return false;
	}

	
    private bool canBetsAll()
    {
        // Counts every seat still in play, so three active players give false.
        int count = 0;
        for (int i = 0; i < users.Length; i++)
        {
            if (users[i].isPlayNow())
            {
                count++;
            }
        }
        return count == 2;
    }

    #region 12.结果
    /// <summary>
    /// 结果
    /// </summary>
    void win(JsonData data, bool isBackgroundMsg)
    {

        // Betting is over: the timer, props and bet box go away, and the bet level returns to 0.
        timeMgr.hidden();

        propsMgr.closeAll();

        curBetsMoneyIdx = 0;   
        playTool.betBox.gameObject.SetActive(false);
          
        int win = ConvertUtil.ToInt32(data["win"]);
        if (win == selfuuid)
        {
            SYNEVAN.UserInfo.getInstance().incrWinTimes();
            if(data["maxCards"] != null)
            {
                // maxCards is a comma-separated list whose first three entries are stored as the
                // local best hand.
                string[] list = ConvertUtil.ToString(data["maxCards"]).Split(new char[]{','});
                SYNEVAN.UserInfo.getInstance().setMaxCard(new int[3]{Convert.ToInt32(list[0]),Convert.ToInt32(list[1]),Convert.ToInt32(list[2])});
            }
        }

        int wincid = ConvertUtil.ToInt32(data["win_cid"]);
        // The cause of the result decides whether an animation runs first. For all-in and compare
        // results in the foreground, the animation is replayed, the callbacks handed over lead
        // through winBetsAllCallBack or winCompareCallBack to showWin, and the method returns
        // early. Background messages and the other causes go straight to showWin.
        switch (wincid)
        {
            case (int)Constant.GameCid.betsAll_10011:
                //全押需要动画
                int lose = ConvertUtil.ToInt32(data["lose"]);
                if (lose == selfuuid)
                {
                    SYNEVAN.UserInfo.getInstance().incrLoseTimes();
                }
                if (!isBackgroundMsg)
                {
                    betsAll(data, isBackgroundMsg, winBetsAllCallBack);
                    return;
                }
                break;
            case (int)Constant.GameCid.compare_card_user_10004:
                //比牌需要动画
                int lose2 = ConvertUtil.ToInt32(data["lose"]);
                
                if (lose2 == selfuuid)   //当本人输了
                {
                    SYNEVAN.UserInfo.getInstance().incrLoseTimes();
                }
                if (!isBackgroundMsg)
                {
                    compareCards(data, isBackgroundMsg, winCompareCallBack,true);
                    return;
                }
                break;
            case (int)Constant.GameCid.exit_game_10001:
                int exituuid = ConvertUtil.ToInt32(data["uuid"]);
                if (exituuid == selfuuid)
                {
                    SYNEVAN.UserInfo.getInstance().incrLoseTimes();
                }
                var exitUser = getUser(exituuid);
                if (exitUser != null)
                {
                    exitUser.exit();
                }
 
                musicMgr.playBattle(true);
                break;
            case (int)Constant.GameCid.give_up_10005:
                int giveupuuid = ConvertUtil.ToInt32(data["uuid"]);
                if (giveupuuid == selfuuid)
                {
                    //因金币不足放弃
                    if (ConvertUtil.ToBoolean(data["s_gp"]))
                    {
                        tipsMgr.show("您的金币不足，已自动放弃");
                    }
                    SYNEVAN.UserInfo.getInstance().incrLoseTimes();
                }

                GameUserScript giveupuser = getUser(giveupuuid);
                musicMgr.playBattle(true);
                if (giveupuser != null)
                {
                    musicMgr.giveup(giveupuser.boy);
                }
                break;

            // Auto-compare: every listed uid may have its cards revealed. The local player counts
            // a loss when listed and not the winner.
            case 10016:
                JsonData cmp = data["cmpuser"];
                for (int i=0;i<cmp.Count;i++)
                {
                    int nUid = ConvertUtil.ToInt32(cmp[i]);
                    showCardList.Add(nUid);
                    if(nUid != win && selfuuid == nUid)
                    {
                        SYNEVAN.UserInfo.getInstance().incrLoseTimes();
                    }
                }
                animMgr.showAutoCompareTips();
                break;
        }
        showWin(data, isBackgroundMsg);
    }

    /// <summary>
    /// 赢的全押动画回调
    /// </summary>
    public void winBetsAllCallBack(JsonData data)
    {
        // bCompare false skips the compare sound. The betsAllAnim flag set earlier by betsAll
        // keeps the stake from being charged again.
        compareCards(data, false, winCompareCallBack,false);
    }
    /// <summary>
    /// 赢的比牌动画回调
    /// </summary>
    public void winCompareCallBack(JsonData data)
    {
        // Applies the loser's final gold from bwgold, then shows the result and restores the
        // battle music.
        int lose = ConvertUtil.ToInt32(data["lose"]);
   
        GameUserScript user = getUser(lose);
        if (user != null && data["bwgold"] != null)
        {
            long bwgold = ConvertUtil.ToInt32(data["bwgold"]);
            user.setGolds(bwgold, lose == selfuuid);
        }
        showWin(data, false);

        musicMgr.playBattle(true);
    }

    /// <summary>
    /// 展示胜利
    /// </summary>
    void showWin(JsonData data,bool isBackgroundMsg)
    { 
        // Clears the table first, then credits wg to the winner, syncing carried gold only for a
        // local winner outside match rooms. Without a winner seat the result window opens at once.
        // Otherwise it is passed as the chip animation's callback. Every seat is then reset for
        // the next hand.
        int win = ConvertUtil.ToInt32(data["win"]);

        animMgr.resetCards();
        scoreMgr.reset();
        propsMgr.resert();
        playTool.hiddenAll();


        GameUserScript user = getUser(win);
        if (user != null)
        {
            user.setGolds(ConvertUtil.ToInt64(data["wg"]), win == selfuuid && !scoreMgr.isMatchRoom());
            user.showNewWinAnim();
        }

        if (user == null)
        {
            doShowWinWindow(data);
        }
        else if(win == selfuuid && !isBackgroundMsg)
        {
            //赢的玩家加动画
            animMgr.doWinChipsAnim(user.user_idx, data,
                doShowWinWindow,isBackgroundMsg);
        }else
        {
            //输的玩家加动画
            animMgr.doWinChipsAnim(user.user_idx, data, doShowWinWindow, isBackgroundMsg);
        }
        
        if (scoreMgr.isMatchRoom())
        {
            scoreMgr.showMatchInfo();
            animMgr.moveWin(isBackgroundMsg);
        }

        foreach (GameUserScript itUser in users)
        {
            itUser.newRound();
        }
    }


    #region 赢家加金币动画
    /// <summary>
    /// 赢家加金币动画完成
    /// </summary>
    public void doPlayWinGoldAnim(JsonData data)
    {
    }
    #endregion

    /// <summary>
    /// 显示胜利窗口
    /// </summary>
    public void doShowWinWindow(JsonData data)
    {
        // showCardList decides whose cards the window may reveal. The ready controls follow so the
        // next hand can start. lotteryHideCallback opens the same window without them.
        winWindowMgr.show(data, showCardList);

        playTool.showReadyTools(true);
    }

    public void lotteryHideCallback(JsonData data)
    {
        winWindowMgr.show(data, showCardList);
    }
    #endregion

    #region 13.超过2人退出
    /// <summary>
    /// 超过2人退出
    /// </summary>
    void forceQuit()
    {
        tipsMgr.show("超过2人退出比赛，比赛中止", exitGame);
    }
    #endregion

    void goldChange(JsonData data)
    {
        // Applies a purchase reply's user block. For the local player, carried gold and crystals
        // are stored. The seat's gold is updated only outside match rooms.
        if(ConvertUtil.ToInt32(data["code"]) != 1)
            return;

        JsonData userInfo = data["user"];

        int uuid = ConvertUtil.ToInt32(userInfo["uid"]);

        long gold = ConvertUtil.ToInt64(userInfo["gold"]);
        int crystal = ConvertUtil.ToInt32(userInfo["crystal"]); 

        if (uuid == SYNEVAN.UserInfo.getInstance().getUserId())
        { 
            SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
            SYNEVAN.UserInfo.getInstance().setCrystals(crystal);
        }


        GameUserScript user = getUser(uuid);
        if (user != null && !scoreMgr.isMatchRoom())
        {
            user.setGolds(gold, false);
        }
    }

    void levelup(JsonData data)
    {
        animMgr.levelUp();
    }

    void matchWin(JsonData data)
    { 
        //比赛结果
        winWindowMgr.matchWinMgr.showIt(data);
    }

    void changeRoom(JsonData data)
    {
        // On success the table is rebuilt: init is cleared so only room messages run, everything
        // is reset, and initGame sets init again. Every failure sets init back to true so play
        // continues in the current room, hides the loading mask, and depending on the code offers
        // recharge (-99), a room switch (-95), or a choice between the two citing the room's
        // minimum (-94).
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == 1)
        {
            init = false;
            resetAll();
            initGame(data, false);
            loaded();
        }
        else if (code == -99)
        {
            init = true;
            loaded();

            rechargeMgr.show();
        }
        else if (code == -95)
        {
            init = true;
            loaded();
            tipsMgr.confirm("金币超过本场限制，自动切换游戏吗？", null, doChangeHeighLevel);
        }else if(code == -94)
        {
            init = true;
            loaded();

            SYNEVAN.ConfirmWidget.query(String.Format("您的金币不足该场最低限制{0}", SYNEVAN.UserInfo.getInstance().getRoomInfo((int)this.RoomId).m_strMinLimit), "快速开始", "补充金币", (bool bOK) =>
            {
                if (bOK)
                {
                    rechargeMgr.show();
                }
                else
                {
                    this.doChangeHeighLevel(false, null);
                }
            });
        }
        else
        {
            init = true;
            loaded();
        }

        // Re-enables hold button 1, which Click_doChangeRoom disabled, after one second whatever
        // the outcome.
        Invoke("afterStart", 1);

    }

    #region 购买金币
    void buyGoldCallback(JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        // -98 routes to the buy widget's error path. On success the local player also gets a tip,
        // and goldChange applies the new amounts.
        if (code == -98)
        {
            buyWidget.buyGoldError(data);
        }
        else if (code == 1)
        {
            if (ConvertUtil.ToInt32(data["uid"]) == selfuuid)
            {
                tipsMgr.show("购买成功！");          
            }
            buyWidget.buyCallBack(data);
            goldChange(data);
        }
    }
    #endregion
    #region 按钮点击事件
    /// <summary>
    /// 准备
    /// </summary>
    public void Click_doReady()
    {
        sclient.send((int)YZSocket.Constant.GameCid.ready_game_10002, new Hashtable());
    }

    /// <summary>
    /// 换房间
    /// </summary>
    public void Click_doChangeRoom()
    {
        // Clearing init makes the queue drop play messages for the old room until the 10014 reply
        // arrives.
        init = false;
        loading();
        playTool.enabledHoldBtn(1, false);

        Hashtable param = new Hashtable();
        param.Add("grid", grId);
        param.Add("roomid", roomId);
        sclient.send((int)YZSocket.Constant.GameCid.change_room_10014, param);
    }

    /// <summary>
    /// 全押
    /// </summary>
    public void Click_doBetsAll()
    {
        // Room 3 refuses all-in locally with a tip, and no request is sent.
        if (roomId != 3)
        {
            isMyRound = false;
            hideCompareBtn();
            sclient.send((int)YZSocket.Constant.GameCid.betsAll_10011, new Hashtable());
        }else
        {
            tipsMgr.show("抱歉，【初级场】无法使用全押功能。\n请到【中级场】以上的房间玩全押玩法！");
        }
    }

    /// <summary>
    /// 跟注
    /// </summary>
    public void Click_doFollowBets()
    {
        isMyRound = false;
        hideCompareBtn();
        Hashtable param = new Hashtable();
        // A call sends the current bet level index, not an amount.
        param.Add("idx", curBetsMoneyIdx);
        sclient.send((int)YZSocket.Constant.GameCid.bets_game_10010, param);
    }

    /// <summary>
    /// 加注
    /// </summary>
    public void Click_doAddBets()
    {
        hideCompareBtn();
        playTool.showBetsBox();
    }
     
    /// <summary>
    /// 看牌
    /// </summary>
    public void Click_doLookCard()
    {
        sclient.send((int)YZSocket.Constant.GameCid.look_cards_10003, new Hashtable());
    }

    /// <summary>
    /// 比牌
    /// </summary>
    public void Click_doCompare()
    {
        // Counts the seats that can be compared. With more than one, every seat shows a pick
        // button wired to doCompare. Otherwise the compare goes straight to the single candidate,
        // or to uid 0 when there is none.
        int k = 0;
        int uuid = 0;
        foreach (GameUserScript user in users)
        {
            if (user.canCompare())
            {
                uuid = user.uid;
                k++;
            }
        }
        if (k > 1)
        {
            foreach (GameUserScript user in users)
            {
                user.showCompareBtn(doCompare);
            }
        }
        else
        {
            doCompare(uuid);
        }
    }

    /// <summary>
    /// 隐藏比牌按钮
    /// </summary>
    public  void hideCompareBtn()
    {
        foreach (GameUserScript user in users)
        {
            user.hiddenCompareBtn();
        }
    }
    /// <summary>
    /// 真正比牌逻辑
    /// </summary>
    public  void doCompare(int uuid)
    {
        isMyRound = false;
        hideCompareBtn();
        Hashtable param = new Hashtable();
        param.Add("uid", selfuuid);
        param.Add("targetuuid", uuid);
        sclient.send((int)YZSocket.Constant.GameCid.compare_card_user_10004, param);
    }

	/// <summary>
    /// 放弃
    /// </summary>
    public void Click_doGiveup()
    {
        hideCompareBtn();
        sclient.send((int)YZSocket.Constant.GameCid.give_up_10005, new Hashtable());
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void Click_doExit(bool yes,object o)
    {
        sclient.send((int)YZSocket.Constant.GameCid.exit_game_10001, new Hashtable());
        loading();
        // Leaving while still in a hand, neither failed nor folded, counts as a loss.
        if (users[0] != null && users[0].playing && !users[0].failed && !users[0].giveup)
        {
            SYNEVAN.UserInfo.getInstance().incrLoseTimes();
        }
        Loader.GetInstance().LoadHallSence(this);
    }


    public void doExitRoom()
    {
        sclient.send((int)YZSocket.Constant.GameCid.exit_game_10001, new Hashtable());
        loading();
        Loader.GetInstance().LoadHallSence(this);
    }
     

    /// <summary>
    /// 自动跟注
    /// </summary>
    public void Click_auto_bets()
    {
        // Toggling auto-call on during the local turn calls immediately, instead of waiting for
        // the next turn.
        autoBets = !autoBets;
        autoBetsBtn.GetComponent<UISprite>().spriteName = autoBets ? "auto_open" : "auto_close";
        autoBetsBtn.normalSprite = autoBets ? "auto_open" : "auto_close";
        if (isMyRound && autoBets)
        {
            Click_doFollowBets();
        }
    }


    /// <summary>
    /// 重置跟注
    /// </summary>
    void resetFollowBets()
    {
        // autoBets is already false here, so both sprites end up as auto_close.
        autoBets = false;
        autoBetsBtn.normalSprite = "auto_close";
        autoBetsBtn.GetComponent<UISprite>().spriteName = autoBets ? "auto_open" : "auto_close";
    }
    /// <summary>
    /// 点击退出游戏按钮
    /// </summary>
    public void Click_exit_game()
    {

        // Result 1 leaves through Click_doExit, which counts a loss. Results 2 and 3 store a
        // per-user PlayerPrefs flag, then leave through doExitRoom, which counts none.
        SYNEVAN.ConfirmQuitWidget.showWidget((int nResult) =>
        {
            if (nResult == 1)
            {
                this.Click_doExit(true, null);
            }
            else if (nResult == 2)
            {
                string strKey = string.Format("start_show_family_{0}", SYNEVAN.UserInfo.getInstance().getUserId());
                PlayerPrefs.SetInt(strKey, 1);
                this.doExitRoom();
            }
            else if (nResult == 3)
            {
                string strKey = string.Format("start_show_goldmine_{0}", SYNEVAN.UserInfo.getInstance().getUserId());
                PlayerPrefs.SetInt(strKey, 1);
                this.doExitRoom();
            }
        });
    }
    #endregion


    #region 获取土豪场门票按钮
    float second = 0;
    public void UpdateLabelTime()
    {
        // Each call removes one second and writes the remaining minutes and seconds. Example: 125
        // becomes 124, which shows 2 and 4. At zero it shows the unclaimed-reward text and cancels
        // the repeating call.
        if (second > 0)
        {
            second--;
            tipsMgr.setConfirm2PicLabel("[582100]提示：还有[-][efe434]"+((int)(second / 60))+"分"+Convert.ToInt32(second%60)+"秒[-][582100]即可获取在线奖励[-]");
        }else
        {
            tipsMgr.setConfirm2PicLabel("[582100]提示：您还有在线奖励没有领取哦[-]");
            CancelInvoke("UpdateLabelTime");
        }
    }
    public void rechargeCallback(long gold)
    {
        Hashtable param = new Hashtable();
        // Sends the chosen gold amount as a 3007 purchase. The reply comes back through
        // buyGoldCallback.
        param.Add("gold", gold);
        sclient.send((int)YZSocket.Constant.GameCid.Purchase_Gold_3007, param);
    }
    #endregion

    #region 设置按钮点击事件
    /// <summary>
    /// 设置界面
    /// </summary>
    public void Click_open_setting_Callback()
    {
        settingMgr.gameObject.SetActive(true);
    }
    #endregion
    #region 数据界面
    public void Click_open_situation_widget()
    {
        situation_widget.SetActive(true);
    }
    #endregion
	#region 在线奖励界面
	public void Click_online_reward()
	{
		sclient.send((int)YZSocket.Constant.GameCid.online_reward_10019, new Hashtable());
	}
	#endregion

	
    #region 异常处理

    void OnApplicationPause(bool isPause)
    {
        // Messages that arrive while paused are flagged as background. On resume, the connection
        // is checked.
        this.isPause = isPause;
        if (!isPause)
        {
            sclient.checkConn();
        }
    }

    public override void netError()
    {

    }
    #endregion

    #region 界面效果处理

    /// <summary>
    /// 加载中
    /// </summary>
    public void loading()
    {
        loadingMgr.SetActive(true);
    }

    /// <summary>
    /// 加载完成
    /// </summary>
    public void loaded()
    {
        loadingMgr.SetActive(false);
    }

    //重置所有
    public void resetAll()
    {
        scoreMgr.reset();

        loadAnim();

        winWindowMgr.reset();
        propsMgr.reset();

        userMgr.reset();
        tipsMgr.reset();
        TipsWidget.resetTip();

        timeMgr.reset();
        ticketMgr.reset();
        settingMgr.reset();

        noGoldMgr.reset();
        chatMgr.reset();
        rechargeMgr.close();

        exitUsers.Clear();
        // Seat 0, the local player, is not reset. Only the four other seats are cleared.
        users[1].reset();
        users[2].reset();
        users[3].reset();
        users[4].reset();

        showCardList.Clear();
    }

    /// <summary>
    /// 加载动画
    /// </summary>
    public void loadAnim()
    {
        // The old animation object is destroyed and a new one is built from the prefab, so each
        // room starts with fresh animation state. It is stretched over the music manager's object
        // and drawn at depth 100.
        if (animMgr != null)
        {
            Destroy(animMgr.gameObject);
        }

        animMgr = NGUITools.AddChild(gameObject, animPerfab).GetComponent<CardAnimScript>();
        animMgr.game = this;
        UIWidget widget = animMgr.GetComponent<UIWidget>();
        widget.SetAnchor(musicMgr.gameObject);
        widget.leftAnchor.Set(0.0f, 0f);
        widget.rightAnchor.Set(1f, 0f);
        widget.bottomAnchor.Set(0f, 0f);
        widget.topAnchor.Set(1f, 0f);

        widget.depth = 100;
    }
    #endregion

    private void tipsPush(JsonData data)
    {
        // Only code 1 with state ePushState_1 is acted on. It is the bankruptcy gift notice
        // showing the granted amount, whose right button opens the recharge widget cached by
        // initControl. Other codes are only logged.
        if (data == null || data["code"] == null)
        {
            YZDebug.Log("GameScript's tipsPush's data is null or code is null");
            return;
        }

        int code = ConvertUtil.ToInt32(data["code"]);
        switch (code)
        {
            case 1:
                {
                    int state = ConvertUtil.ToInt32(data["state"]);
                    switch (state)
                    {
                        case (int)PushState.ePushState_1:
                            {
                                int resData = ConvertUtil.ToInt32(data["resdata"]);
                                string strTips = string.Format("您的金币不足，系统向您赠送[ffef03]{0}[-]金币。", resData);
                                tipsMgr.confirm("破产保护", strTips, "确定", "充值",
                                    (bool bRight) =>
                                    {
                                        if (bRight)
                                        {
                                            goRechargeWidget.show();
                                        }
                                });

                            }
                            break;
                    }

                }
                break;          
            default:
                {
                    YZDebug.Log("GameScript's tipsPush's code = " + code);
                }
                break;
        }
    }

    #region 当前用户金币改变
    private void updateUserGold()
    {
        // Gold-change events update seat 0 from carried gold, except in room 1.
        if (roomId != 1)
        {
            users[0].setGolds(SYNEVAN.UserInfo.getInstance().getGoldCoinsCarry(), false);
        }
    }
    #endregion

    #region 获取用户是否已经进入游戏状态
    public bool getUserPlayState()
    {
        // The three getters report seat 0's play, ready and give-up state, and return true when
        // seat 0 is missing.
        if (users.Length >= 1 && users[0] != null)
        {
            return users[0].isPlayNow();
        }
        return true;
    }

    public bool getUserReadyState()
    {
        if (users.Length >= 1 && users[0] != null)
        {
            return users[0].getReadyState();
        }
        return true;
    }

    public void resetReadyState()
    {
        // Clears the ready flag on every non-null seat. startPlay calls it before seating the new
        // hand.
        for (int i = 0; i < users.Length; ++i)
        {
            if (users[i] == null)
                continue;
            users[i].setReadyState(false);
        }
    }

    public bool getUserGiveUpState()
    {
        if (users.Length >= 1 && users[0] != null)
        {
            return users[0].getGiveUpState();
        }
        return true;
    }
    #endregion
    #endregion
}
