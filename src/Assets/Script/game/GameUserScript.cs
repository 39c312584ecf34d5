/*
 * Drives one player seat at a card table: it keeps that player's state (uid, gold, bets and the
 * playing, folded, failed and looked flags) and mirrors it onto NGUI labels and sprites. setUser
 * fills the seat from a server JSON record, or hides it when the record is empty, and then calls
 * setVipLevel, showDriver and setPropsInfo for the decorations. initControl runs on the first
 * OnEnable and looks up child widgets by path; those decoration methods then use the widgets with
 * null checks. Each hand runs through reset and newRound, prop tracking in setUseStat and
 * onRoundChange, and a compare button whose stored callback receives this seat's uid.
 */
using System;
using UnityEngine;
using SYNEVAN;

public class GameUserScript : MonoBehaviour
{
    /// <summary>
    /// Click_do_Compare calls this with this seat's uid when the compare button set up by
    /// showCompareBtn is clicked.
    /// </summary>
    public delegate void Callback_Compare_Delegate(int uuid);
    public Callback_Compare_Delegate callback;

    public UILabel lbl_use_coin;
    public UILabel lbl_name;
    public UILabel lbl_coin;
    public UITexture user_icon;
    public UISprite user_banker;
    public UISprite user_ready;
    public UISprite sp_vip_level;
    public UISprite user_cards;
    public Transform[] cards;
    public UILabel lbl_chat;
    public UIAtlas faceAtlas;
    
    /// <summary>
    /// Compared against UserInfo's user id throughout to tell the local player's seat from the
    /// others; exit sets it to 0.
    /// </summary>
    public int uid;
    public int idx;
    public bool playing;
    public bool giveup;
    public bool failed;
    public bool lookup;
    private bool m_bReady = false;
    public long gold;
    public long bets;
    /// <summary>
    /// Seat position index. It picks the face offset in showFace and the card spacing in
    /// getCardPosition, where seat 0 gets the wider spacing.
    /// </summary>
    public int user_idx;
    public UISprite[] replaceCards;
    public UISprite propStat;
    public UISprite zhu;
    /// <summary>
    /// Set by setUseStat and zeroed by reset. canCompare and clearCompareProps branch on the id,
    /// and onRoundChange counts propsRound down only for id 6.
    /// </summary>
    private int propsId;
    private int propsRound;
    public bool boy;
    public TweenRotation winAnim;
    public userWidgetScript userInfoWidget;

    public UIAtlas commonAtlas = null;
    public UIAtlas commonEx2 = null;
    public UIAtlas playAtlas = null;

    private GameObject goHeadWear_1 = null; // 基础皇冠
    private GameObject goHeadWear_2 = null; // 高级皇冠
    private UISprite imgHeadBorderLeftBottom = null; // 左下
    private UISprite imgHeadBorderLeftTop = null; // 左上
    private UISprite imgHeadBorderRightBottom = null; // 右下
    private UISprite imgHeadBorderRightTop = null; // 右上
    private UISprite imgInfoBg = null; // 信息背景
    private WinAnimMgr winAnimMgr = null; // 大赢家动画
    /// <summary>
    /// Info background sprite names. setVipLevel picks the self or the other variant, depending on
    /// whether this seat is the local player.
    /// </summary>
    private string m_strInfoBg_1 = string.Empty;
    private string m_strInfoBg_2 = string.Empty;

    private GameObject goDriver = null;
    private UISprite imgDriver = null;
    private UISprite imgDriverBg = null;

    void Awake()
    {
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// initControl and addListener guard themselves with flags, so re-enabling the seat does not
    /// repeat the child lookups.
    /// </summary>
    void OnEnable()
    {
        initControl();
        addListener();
        initData();
    }

    void OnDisable()
    {
        removeListener();
    }

    private bool m_bInitControl = false;
    /// <summary>
    /// Finds the decoration widgets by fixed child paths. A path that does not resolve leaves its
    /// field null, and setVipLevel and showDriver skip null fields.
    /// </summary>
    private void initControl()
    {
        if (m_bInitControl) return;

        goHeadWear_1 = Extends.findGameObject(transform, "head/headwear_1");
        goHeadWear_2 = Extends.findGameObject(transform, "head/headwear_2");
        goDriver = Extends.findGameObject(transform, "head/driver");
       
        imgHeadBorderLeftBottom = Extends.findComponent<UISprite>(transform, "head/l_b");
        imgHeadBorderLeftTop = Extends.findComponent<UISprite>(transform, "head/l_t");
        imgHeadBorderRightBottom = Extends.findComponent<UISprite>(transform, "head/r_b");
        imgHeadBorderRightTop = Extends.findComponent<UISprite>(transform, "head/r_t");
        imgInfoBg = Extends.findComponent<UISprite>(transform, "info");
        imgDriver = Extends.findComponent<UISprite>(transform, "head/driver/imgDriver");
        imgDriverBg = Extends.findComponent<UISprite>(transform, "head/driver");
        winAnimMgr = Extends.findComponent<WinAnimMgr>(transform, "head/winAnim");

        m_bInitControl = true;
    }

    private void initData()
    {

    }

    private bool m_bInitListener = false;
    /// <summary>
    /// Only toggles the flag; removeListener clears it on disable, so the guard passes again on the
    /// next enable.
    /// </summary>
    private void addListener()
    {
        if (m_bInitListener) return;

        m_bInitListener = true;
    }

    private void removeListener()
    {
        m_bInitListener = false;
    }

    /// <summary>
    /// True only for a player dealt into the hand who has neither folded nor lost a comparison.
    /// </summary>
    public bool isPlayNow()
    {
        return playing && !giveup && !failed;
    }

    /// <summary>
    /// gold is the amount just bet and is added to bets, while totalgold replaces the carried gold.
    /// Example: with bets at 200, incr(100, 900, true) shows 300 bet and 900 gold. UserInfo is
    /// updated only when bUpdate is set and this seat is the local player.
    /// </summary>
    public void incr(long gold, long totalgold, bool bUpdate)
    {
        this.gold = totalgold;
        this.bets += gold;
        lbl_use_coin.text = Extends.ToGold(bets);
        lbl_coin.text = Extends.ToGold(this.gold);
        if (bUpdate && uid == UserInfo.getInstance().getUserId())
            UserInfo.getInstance().setGoldCoinsCarry(totalgold);
    }

    /// <summary>
    /// Unlike incr, the bSync path writes to UserInfo without checking this seat's uid.
    /// </summary>
    public void setGolds(long gold, bool bSync = false)
    {
        this.gold = gold;
        lbl_coin.text = Extends.ToGold(this.gold);
        if (bSync)
            UserInfo.getInstance().setGoldCoinsCarry(gold);
    }

    /// <summary>
    /// Showing ready hides the banker marker, so setBanker has to come after ready if both markers
    /// are wanted.
    /// </summary>
    public void ready()
    {
        m_bReady = true;
        user_ready.gameObject.SetActive(true);
        user_banker.gameObject.SetActive(false);
    }

    public void setBanker()
    {
        user_banker.gameObject.SetActive(true);
    }

    public void setLookCard()
    {
        // The local player's card sprite stays unchanged; only other seats show the looked marker.
        if (uid != UserInfo.getInstance().getUserId())
        {
            user_cards.spriteName = "poker_lookup";
        }
    }

    /// <summary>
    /// The flag set here makes isPlayNow, and through it canCompare, treat the seat as out of the
    /// hand.
    /// </summary>
    public void setGiveUp()
    {
        user_cards.spriteName = "poker_giveup";
        giveup = true;
    }

    /// <summary>
    /// As in setGiveUp, the flag removes the seat from isPlayNow.
    /// </summary>
    public void setFailed()
    {
        user_cards.spriteName = "poker_vs_failed";
        failed = true;
    }

    public void setUnLookCard()
    {
        user_cards.spriteName = "poker_bg";
    }

    public void clickIt()
    {
        userInfoWidget.showIt(uid);
    }

    /// <summary>
    /// Level 0 hides the VIP badge; any other level uses the sprite "level_vip" plus the level.
    /// headwear_1 shows for levels 10 to 12 and headwear_2 for 13 and up; below 10 neither shows.
    /// </summary>
    public void setVipLevel(int level)
    {
        if (level == 0)
        {
            sp_vip_level.gameObject.SetActive(false);
        }
        else
        {
            sp_vip_level.gameObject.SetActive(true);
            sp_vip_level.spriteName = "level_vip" + level;
        }
        // 设置皇冠
        if(goHeadWear_1 != null)
        {
            goHeadWear_1.SetActive(level >= 10 && level < 13);
        }
        
        if(goHeadWear_2 != null)
        {
            goHeadWear_2.SetActive(level >= 13);
        }

        // 设置等级边框
        if (imgHeadBorderLeftBottom != null && imgHeadBorderLeftTop != null 
            && imgHeadBorderRightBottom != null && imgHeadBorderRightTop != null 
            && commonAtlas != null && commonEx2 != null && imgInfoBg != null)
        {
            // This block runs only when every guarded reference exists. From level 10 up, the head
            // borders and the info background both come from commonEx2; below 10 the borders use
            // commonAtlas and the info background uses playAtlas. Example: level 11 on the local
            // seat gives head_border_2 and user_info_self_2, both from commonEx2.
            string headSprite = (level >= 10) ? "head_border_2" : "head_border";
            m_strInfoBg_1 = (uid == UserInfo.getInstance().getUserId()) ? "user_info_self" : "user_info_bg";
            m_strInfoBg_2 = (uid == UserInfo.getInstance().getUserId()) ? "user_info_self_2" : "user_info_bg_2";
            string infoSprite = (level >= 10) ? m_strInfoBg_2 : m_strInfoBg_1;
            UIAtlas headAtlas = (level >= 10) ? commonEx2 : commonAtlas;
            UIAtlas infoAtlas = (level >= 10) ? commonEx2 : playAtlas;
            imgHeadBorderLeftBottom.atlas = headAtlas;
            imgHeadBorderLeftBottom.spriteName = headSprite;
            imgHeadBorderLeftTop.atlas = headAtlas;
            imgHeadBorderLeftTop.spriteName = headSprite;
            imgHeadBorderRightBottom.atlas = headAtlas;
            imgHeadBorderRightBottom.spriteName = headSprite;
            imgHeadBorderRightTop.atlas = headAtlas;
            imgHeadBorderRightTop.spriteName = headSprite;
            imgInfoBg.atlas = infoAtlas;
            imgInfoBg.spriteName = infoSprite;
        }
    }

    public void exit()
    {
        showZhu(false);
        uid = 0;
        // The card transforms are hidden before reset, because reset drops the cards array
        // reference.
        if(cards != null)   
            foreach (Transform t in cards)
            {
                if (t != null)
                    t.gameObject.SetActive(false);
            }
        reset();
        gameObject.transform.gameObject.SetActive(false);
    }

    public void setUser(LitJson.JsonData user)
    {
        // Clears the card sprite first, so the previous occupant's card state does not stay on the
        // seat.
        user_cards.spriteName = "trans";
        // An empty record means the seat is vacant, and it is reset and hidden instead.
        if (user.Count > 0)
        {
            uid = ConvertUtil.ToInt32(user["uid"]);
            idx = ConvertUtil.ToInt32(user["idx"]);
            playing = ConvertUtil.ToBoolean(user["playing"]);
            failed = ConvertUtil.ToBoolean(user["failed"]);
            giveup = ConvertUtil.ToBoolean(user["giveup"]);
            gold = ConvertUtil.ToInt64(user["gold"]);
            bets = ConvertUtil.ToInt64(user["bets"]);
            boy = ConvertUtil.ToInt32(user["sex"]) == 1;
            lookup = ConvertUtil.ToBoolean(user["looked"]);

            // Activating the seat here runs OnEnable, and so initControl, before setVipLevel and
            // showDriver read the looked-up widgets, provided the seat's parent is active.
            gameObject.transform.gameObject.SetActive(true);
            // The name is wrapped in NGUI color markup: the record's color value opens it and
            // "[-]" closes it.
            lbl_name.text = "[" + user["color"] + "]" + user["nickname"] + "[-]";
            lbl_coin.text = Extends.ToGold(gold);
            setVipLevel(Extends.getData<int>(user, "viplevel"));
            showDriver(Extends.getData<int>(user, "driver"));

            if (playing)
            {
                lbl_use_coin.gameObject.SetActive(true);
                user_ready.gameObject.SetActive(false);
                lbl_use_coin.text = Extends.ToGold(bets);
                // Status sprites follow a priority of failed, then folded, then looked, so only
                // one of them is applied.
                if (failed)
                {
                    setFailed();
                }
                else if (giveup)
                {
                    setGiveUp();
                }
                else if (lookup)
                {
                    setLookCard();
                }
                setPropsInfo(user);
                // The dealt cards are kept so that showCardsWhenReLogin can reveal them later.
                if(user["cards"] != null)
                {
                    looked_cards = user["cards"];
                }
            }
            else
            {
                // A seat that is not in the hand hides its bet label and shows only the ready
                // marker, or nothing.
                lbl_use_coin.gameObject.SetActive(false);
                m_bReady = ConvertUtil.ToBoolean(user["ready"]);
                if (m_bReady)
                {
                    ready();
                }
                else
                {
                    user_ready.gameObject.SetActive(false);
                    user_banker.gameObject.SetActive(false);
                }
            }
            // load this user's avatar
            imageLoader loader = GetComponentInChildren<imageLoader>();
            if (loader != null)
            {
                // The sex value from the record is also passed to the avatar loader.
                loader.load(ConvertUtil.ToString(user["img"]), ConvertUtil.ToInt32(user["sex"]));
            }
        }
        else
        {
            reset();
            gameObject.transform.gameObject.SetActive(false);
        }
    }

    LitJson.JsonData looked_cards;

    /// <summary>
    /// Does nothing until setUser has stored cards; showCards also needs setCards to have supplied
    /// the card transforms.
    /// </summary>
    public void showCardsWhenReLogin()
    {
        if (looked_cards != null)
        {
            showCards(looked_cards);
        }
    }


    /**
     * 设置道具信息
     */
    private void setPropsInfo(LitJson.JsonData o)
    {
        // A prop id comes with its remaining rounds in "propr". "rc" is a comma-separated list of
        // card ids, each filling the next free replacement slot, so "12,7" fills two slots.
        if (o["propid"] != null)
        {
            setUseStat(ConvertUtil.ToInt32(o["propid"]), ConvertUtil.ToInt32(o["propr"]));
        }
        if (o["rc"] != null)
        {
            foreach (string s in ConvertUtil.ToString(o["rc"]).Split(','))
            {
                setReplaceCard(s);
            }
        }
    }

    public void showUseCoin(bool show)
    {
        lbl_use_coin.gameObject.SetActive(show);
    }

    public void setCards(Transform[] cards)
    {
        this.cards = cards;
    }

    /// <summary>
    /// Writes "poker_" plus each of the first three entries onto the first three card transforms,
    /// so both the data and the array must hold at least three.
    /// </summary>
    public void showCards(LitJson.JsonData card)
    {
        cards[0].GetComponent<UISprite>().spriteName = "poker_" + card[0];
        cards[1].GetComponent<UISprite>().spriteName = "poker_" + card[1];
        cards[2].GetComponent<UISprite>().spriteName = "poker_" + card[2];
    }

    public void newRound()
    {
        reset();
        showUseCoin(false);
    }

    /// <summary>
    /// Clears per-hand state and markers, including the compare button under user_cards and every
    /// replacement card. It keeps uid, gold and name, so the seat stays occupied.
    /// </summary>
    public void reset()
    {
        lbl_use_coin.text = "0";
        bets = 0;
        playing = false;
        giveup = false;
        failed = false;
        lookup = false;
        m_bReady = false;
        cards = null;
        user_cards.spriteName = "trans";
        user_cards.transform.GetChild(0).gameObject.SetActive(false);
        user_banker.gameObject.SetActive(false);
        user_ready.gameObject.SetActive(false);
        propStat.gameObject.SetActive(false);
        propsId = 0;
        propsRound = 0;
        foreach (UISprite s in replaceCards)
        {
            s.gameObject.SetActive(false);
        }
    }

    int reservedValue;

    /// <summary>
    /// Holds the most recent face sprite. Unity's overloaded null check reports it as null once its
    /// timed destroy has run, so message destroys only a face that is still live.
    /// </summary>
    UISprite faceObj;
    /// <summary>
    /// Each new message first removes any face still on screen, then routes by the "::face::"
    /// prefix.
    /// </summary>
    public void message(string msg)
    {
        if (faceObj != null)
        {
            Destroy(faceObj.gameObject);
        }
        if (msg.StartsWith("::face::"))
        {
            showFace(msg);
        }
        else
        {
            showMsg(msg);
        }
    }

    private void showMsg(string msg)
    {
        // Cancelling the pending hide restarts the five-second display for each new message.
        CancelInvoke("hideMessage");
        lbl_chat.text = msg;
        // Texts under 10 characters size freely; longer texts get a fixed width of 444 and grow in
        // height so they wrap.
        if (msg.Length < 10)
        {
            lbl_chat.overflowMethod = UILabel.Overflow.ResizeFreely;
        }
        else
        {
            lbl_chat.SetDimensions(444, 40);
            lbl_chat.overflowMethod = UILabel.Overflow.ResizeHeight;
        }
        lbl_chat.gameObject.SetActive(true);
        Invoke("hideMessage", 5);
    }

    public void hideMessage()
    {
        lbl_chat.gameObject.SetActive(false);
    }

    private void showFace(string face)
    {
        hideMessage();
        Vector3 pos;
        // Seats 1 to 4 get fixed offsets beside the avatar; any other seat, seat 0 included, puts
        // the face above it.
        switch (user_idx)
        {
            case 1:
                pos = new Vector3(-140, 50, 1);
                break;
            case 2:
                pos = new Vector3(-140, 40, 1);
                break;
            case 3:
                pos = new Vector3(140, 40, 1);
                break;
            case 4:
                pos = new Vector3(140, 50, 1);
                break;
            default:
                pos = new Vector3(0, 140, 1);
                break;
        }
        // Strips the prefix and appends "_expression_". For example, "::face::smile" gives the
        // prefix "smile_expression_" and the first frame "smile_expression_1".
        string namePrefix = face.Replace("::face::", string.Empty) + "_expression_";
        faceObj = NGUITools.AddSprite(gameObject, faceAtlas, namePrefix + "1");
        faceObj.depth = 98;
        faceObj.MakePixelPerfect();
        // The sprite is shown at twice its pixel-perfect size and is destroyed after two seconds.
        faceObj.SetDimensions(faceObj.width * 2, faceObj.height * 2);
        YZSpriteAnimation ani = faceObj.gameObject.AddComponent<YZSpriteAnimation>();
        ani.namePrefix = namePrefix;
        ani.framesPerSecond = 6;
        faceObj.transform.localPosition = pos;
        Destroy(faceObj.gameObject, 2);
    }

    public bool canCompare()
    {
        // Example: propsId 6 with 2 rounds left returns false. propsId 4 with rounds left, or any
        // id with 0 rounds, falls through. The local seat is never a compare target, and the
        // remaining decision rests on isPlayNow.
        if (propsId != 4 && propsRound > 0) //比牌权
        {
            return false;
        }
        if (uid == UserInfo.getInstance().getUserId())
        {
            return false;
        }
        return isPlayNow();
    }

    public void showCompareBtn(Callback_Compare_Delegate cb)
    {
        if (!canCompare())
            return;

        callback = cb;
        // Child 0 of user_cards is the compare button, the same child that hiddenCompareBtn and
        // reset hide.
        user_cards.transform.GetChild(0).gameObject.SetActive(true);
	}

    public void hiddenCompareBtn()
    {
        user_cards.transform.GetChild(0).gameObject.SetActive(false);
	}

    public void Click_do_Compare()
    {
        // Requires showCompareBtn to have stored a callback first, since no other code here
        // assigns it.
        callback(uid);
    }

    public void setUseStat(int id, int round)
    {
        propsId = id;
        propsRound = round;
        propStat.spriteName = "props" + id;
        propStat.gameObject.SetActive(true);
    }

    public void setReplaceCard(string cardId)
    {
        // Fills the first inactive slot, then anchors the slots' panel right edge at 60 per slot
        // used. Filling slot index 1, for example, gives 120.
        int count = replaceCards.Length;
        int i;
        for (i = 0; i < count; i++)
        {
            UISprite s = replaceCards[i];
            if (!s.gameObject.activeSelf)
            {
                s.spriteName = "poker_" + cardId;
                s.gameObject.SetActive(true);
                break;
            }
        }
        int right = 60 * (i + 1);
        Transform wid = replaceCards[0].parent.transform;
        wid.GetComponent<UIPanel>().rightAnchor.SetHorizontal(wid.parent, right);
    }

    /**
     * 轮数变化
     */
    public void onRoundChange()
    {
        // Only prop id 6 counts down here. With 2 rounds, it clears on the second round change,
        // which zeroes the id and hides the icon.
        if (propsId == 6)//换牌权
        {
            propsRound--;
            if (propsRound <= 0)
            {
                propsId = 0;
                propStat.gameObject.SetActive(false);
            }
        }
    }
    /**
     * 新开一局
     */
    public void clearCompareProps()
    {
        // Hides the icon for ids 4 and 5 but leaves propsId and propsRound in place, and
        // canCompare still reads them.
        if (propsId == 4 || propsId == 5)
        {
            propStat.gameObject.SetActive(false);
        }
    }


    public void showZhu(bool show)
    {
    }

    public Vector3[] getCardPosition(float y)
    {
        // Returns right, centre and left positions around user_cards, shifted down by y. Example:
        // user_cards at x 0 and y 0, called with y 20 on seat 0, gives x 125, 0 and -125, all at y
        // -20.
        int d = user_idx == 0 ? 125 : 30;
        Vector3 v = user_cards.transform.localPosition;
        return new Vector3[]{new Vector3(v.x+d, v.y - y, v.z), 
            new Vector3(v.x, v.y - y, v.z), 
            new Vector3(v.x-d, v.y - y, v.z)
        };
    }

    public void showWinAnim()
    {
        UIWidgetExtends.show(winAnim.GetComponent<UISprite>());
        // ResetToBeginning lets the tween replay from the start on every call; EndWinAnimFinish
        // hides the sprite again.
        winAnim.ResetToBeginning();
        winAnim.PlayForward();
    }

    public void EndWinAnimFinish()
    {
        UIWidgetExtends.hidden(winAnim.GetComponent<UISprite>());
    }

    // 展示新的大赢家动画
    public void showNewWinAnim()
    {
        if(winAnimMgr != null)
        {
           winAnimMgr.playAnim();
        }
    }


    // 展示自己的酒壶
    public void showDriver(int nDriverTypeID)
    {
        // Ids outside 1 to 30, and drivers below level 5, both hide the driver badge. Otherwise
        // the sprite becomes "driver" plus the id, and the background takes the hex color that
        // DriverInfo returns.
        if(nDriverTypeID < 1 || nDriverTypeID > 30)
        {
            if(goDriver != null)
                goDriver.SetActive(false);
            YZDebug.Log("GameUserScript's showDriver's nDriverTypeID less than 1 or greater than 30");
            return;
        }

        int nLevel = SYNEVAN.DriverInfo.getInstance().GetDriverLevel(nDriverTypeID);
        if (nLevel < 5)
        {
            if(goDriver != null)
                goDriver.SetActive(false);
            return ;
        }

        if (imgDriver != null)
        {
            imgDriver.spriteName = "driver" + nDriverTypeID;
        }

        if(imgDriverBg != null)
        {
            imgDriverBg.color = Extends.hexToColor(SYNEVAN.DriverInfo.getInstance().getDriverNameColor(nDriverTypeID));
        }

        if (goDriver != null)
        {
            goDriver.SetActive(true);
        }
    }

    public void setReadyState(bool bReady)
    {
        // Changes only the flag, not the ready sprite that ready() shows.
        m_bReady = bReady;
    }

    public bool getReadyState()
    {
        return m_bReady;
    }

    public bool getGiveUpState()
    {
        return giveup;
    }
}
