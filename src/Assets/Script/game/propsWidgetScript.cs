/*
 * Runs the in-game props panel: it shows how many of four prop types the player holds, lets the
 * player use one or buy one, and applies the server's replies to local state and to the seats on
 * screen. Each button callback checks the local stock in AssetsInfo; with stock it sends a use
 * request through net, and without stock it asks for confirmation and sends a buy request through
 * buyCallback. Replies come back through buyProps, useProps and showByData, which update
 * AssetsInfo, UserInfo, the labels and other players' GameUserScript objects. changeCount and
 * useProp last across showings until resert or reset clears them, and changeState reads them to
 * decide which buttons are enabled. click_open_Props requests the bag from the server once;
 * showByData then sets loaded so later openings skip the request.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using YZNetWork;
using System;

public class propsWidgetScript : MonoBehaviour {
    public TipsScript tipsMgr;
    public GameScript game;
    public UILabel lbl_crystal;
    public UILabel lbl_prop_1;
    public UILabel lbl_prop_2;
    public UILabel lbl_prop_3;
    public UILabel lbl_prop_4;
    public UIButton btn_prop1;
    public UIButton btn_prop2;
    public UIButton btn_prop3;
    public UIButton btn_prop4;
    public GameObject win;
    public GameObject pokerWin;
    public UISprite[] poker;

    public GameUserScript user;

    /// <summary>
    /// Counts this player's own successful card swaps; changeState disables the first button once
    /// it reaches 3, and only resert sets it back to 0.
    /// </summary>
    private int changeCount = 0;

    /// <summary>
    /// Set when this player uses a prop handled by useProps4, useProps5 or useProps6; while true,
    /// changeState keeps buttons 2 to 4 disabled.
    /// </summary>
    private bool useProp = false;

    /// <summary>
    /// Set by showByData; until then click_open_Props asks the server for the bag instead of
    /// showing the panel.
    /// </summary>
    public bool loaded = false;

    public GameDataReciver net;

    // Use this for initialization
    void Awake()
    {

    }
    void Start () 
    {

    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Refreshes counts and button states, hides the card picker and shows the main window. The
    /// check on isPlayNow comes after changeState so it can override it: when the user is not
    /// playing, all four buttons end up disabled whatever changeState decided.
    /// </summary>
    public void showIt()
    {
        initData();
        changeState();
        lbl_crystal.text = SYNEVAN.UserInfo.getInstance().getCrystals().ToString();
        pokerWin.SetActive(false);
        win.SetActive(true);
        this.gameObject.SetActive(true);
        if (!user.isPlayNow())
        {
            btn_prop1.isEnabled = false;
            btn_prop2.isEnabled = false;
            btn_prop3.isEnabled = false;
            btn_prop4.isEnabled = false;
        }
    }

    /// <summary>
    /// Labels 1 to 4 show the stock of CHG_CARD, FLOWER_PIG, CQ_FANS and COMPARE_CARD, in that
    /// order.
    /// </summary>
    public void initData()
    {
        int p1 = SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.CHG_CARD);
        int p2 = SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.FLOWER_PIG);
        int p3 = SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.CQ_FANS);
        int p4 = SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.COMPARE_CARD);
        lbl_prop_1.text = p1.ToString();
        lbl_prop_2.text = p2.ToString();
        lbl_prop_3.text = p3.ToString();
        lbl_prop_4.text = p4.ToString();
    }

    void changeState()
    {
        // Needs user.lookup and fewer than three swaps; for example after three own swaps
        // changeCount is 3 and the button is disabled.
        btn_prop1.isEnabled = user.lookup && changeCount < 3;
        btn_prop2.isEnabled = (useProp == false);
        btn_prop3.isEnabled = (useProp == false);
        btn_prop4.isEnabled = (useProp == false);
    }

    /// <summary>
    /// A card swap is not sent straight away: with stock it opens the picker, and click_choose_card
    /// sends the request once a card is chosen.
    /// </summary>
    public void useProps_1Callback()
    {
        if (SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.CHG_CARD) > 0)
        {
            showChooseCard();
        }
        else
        {
            string msg = string.Format("道具数量不足，确认购买吗?");
			// The buy request with market id "3" is sent only on confirmation; declining does
			// nothing.
			SYNEVAN.ConfirmWidget.query(msg, delegate (bool bOK) {
				if(bOK) buyCallback("3");
			});
        
        }
    }

    /// <summary>
    /// Copies the sprite names of the player's first three cards into the picker and into each
    /// picker button's normal sprite, so the button keeps that card face. It needs at least three
    /// entries in both user.cards and poker.
    /// </summary>
    void showChooseCard()
    {
        pokerWin.SetActive(true);
        poker[0].spriteName = user.cards[0].GetComponent<UISprite>().spriteName;
        poker[1].spriteName = user.cards[1].GetComponent<UISprite>().spriteName;
        poker[2].spriteName = user.cards[2].GetComponent<UISprite>().spriteName;
        poker[0].GetComponent<UIButton>().normalSprite = poker[0].spriteName;
        poker[1].GetComponent<UIButton>().normalSprite = poker[1].spriteName;
        poker[2].GetComponent<UIButton>().normalSprite = poker[2].spriteName;
        win.SetActive(false);
    }

    /// <summary>
    /// Adapter with a (bool, object) signature; it ignores yes and forwards propid as a string.
    /// </summary>
    public void buyCallBack(bool yes, object propid)
    {
        buyCallback(propid.ToString());
    }

    public void useProps_2Callback()
    {
        if (SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.FLOWER_PIG) > 0)
        {
            usePropsCallback((int)PROP_TYPE.FLOWER_PIG, string.Empty);
        }
        else
        {
            string msg = string.Format("道具数量不足，确认购买吗?");
            SYNEVAN.ConfirmWidget.query(msg, delegate(bool bOK) {
				if(bOK)buyCallback("6");
			});
        }
    }

    public void useProps_3Callback()
    {
        if (SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.CQ_FANS) > 0)
        {
            usePropsCallback((int)PROP_TYPE.CQ_FANS, string.Empty);
        }
        else
        {
            string msg = string.Format("道具数量不足，确认购买吗?");
            SYNEVAN.ConfirmWidget.query(msg, delegate(bool bOK) {
				if(bOK)buyCallback("4");
			});
        }
    }

    public void useProps_4Callback()
    {
        if (SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.COMPARE_CARD) > 0)
        {
            usePropsCallback((int)PROP_TYPE.COMPARE_CARD, string.Empty);
        }
        else
        {
            string msg = string.Format("道具数量不足，确认购买吗?");
            SYNEVAN.ConfirmWidget.query(msg, delegate(bool bOK) {
				if(bOK)buyCallback("5");
			});
        }
    }

    /// <summary>
    /// Sends the use request only; local stock is not changed here but in useProps when the reply
    /// arrives. cardIdx is an empty string for every prop except the card swap.
    /// </summary>
    void usePropsCallback(int propid,string idx)
    {
        Hashtable req = new Hashtable();
        req.Add("propid", propid);
        req.Add("cardIdx", idx);
        net.send((int)MAJIANG_CMD.SC_GAME_USE_PROP, req);
    }
    public void rechargeCallback()
    {
    }

    /// <summary>
    /// The card index comes from the clicked object's name with "poker_" removed, e.g. "poker_2"
    /// gives "2", so the picker objects must keep that naming. The panel hides right after the
    /// request is sent.
    /// </summary>
    public void click_choose_card(GameObject o)
    {
        string i = o.name.Replace("poker_",string.Empty);
        usePropsCallback((int)PROP_TYPE.CHG_CARD, i);
        this.gameObject.SetActive(false);
    }

    public void openRecharge(bool yes, object data)
    {
        game.rechargeMgr.show();
    }

    /// <summary>
    /// Handles the reply to a buy request: code 1 is a purchase, -98 offers a recharge, and any
    /// other code logs its error text.
    /// </summary>
    public void buyProps(JsonData data)
    {
        if (data == null || data["code"] == null)
        {
            YZDebug.Log("propsWidgetScript's buyProps's data is null or code is null");
            return;
        }
        int code = data.getData<int>("code");
        switch (code)
        {
            case 1:
                {
                    JsonData userInfo = data.getData<JsonData>("user");
                    if (userInfo == null)
                    {
                        YZDebug.Log("propsWidgetScript's buyProps's user is null");
                        return;
                    }
                    int uid = userInfo.getData<int>("uid");
                    long gold = userInfo.getData<long>("gold");
                    int crystal = userInfo.getData<int>("crystal");
                    int propid = data.getData<int>("propid");
                    int goodsid = 0;
                    // For this player's own purchase, the prop id is mapped to a goods id, one is
                    // added to that stock, and gold and crystals are stored. For another player
                    // only their shown gold changes, and not in match rooms.
                    if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
                    {
                        switch (propid)
                        {
                            // Example: propid 3 maps to goodsid 2 and sets lbl_prop_1 to the
                            // literal "1"; propid 2 only shows a confirmation.
                            case 1:
                                goodsid = 3;
                                break;
                            case 2:
                                goodsid = 1;
                                SYNEVAN.ConfirmWidget.confirm("成功购买了1个踢人卡,可以踢出玩家了!");
                                break;
                            case 3:
                                goodsid = 2;
                                if (lbl_prop_1 != null)
                                {
                                    lbl_prop_1.text = "1";
                                }
                                break;
                            case 4:
                                goodsid = 4;
                                if (lbl_prop_3 != null)
                                {
                                    lbl_prop_3.text = "1";
                                }
                                break;
                            case 5:
                                goodsid = 5;
                                if (lbl_prop_4 != null)
                                {
                                    lbl_prop_4.text = "1";
                                }
                                break;
                            case 6:
                                goodsid = 6;
                                if (lbl_prop_2 != null)
                                {
                                    lbl_prop_2.text = "1";
                                }
                                break;
                        }
                        // Runs after the switch even when propid matched no case, in which case
                        // goodsid is still 0.
                        SYNEVAN.AssetsInfo.getInstance().incrPropNum(goodsid, 1);
                        SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
                        SYNEVAN.UserInfo.getInstance().setCrystals(crystal);
                        if (lbl_crystal != null)
                        {
                            lbl_crystal.text = crystal.ToString();
                        }
                    }
                    else
                    {
                        GameUserScript user = game.getUser(uid);
                        if (user != null && !game.scoreMgr.isMatchRoom())
                        {
                            user.setGolds(gold);
                        }
                    }
                }
                break;

            case -98:
                SYNEVAN.ConfirmWidget.query("黄钻不足,确认充值吗?", delegate(bool bOK) {
						if(bOK) game.rechargeMgr.show();
					});
                break;

            default:
                YZDebug.Log(InfoMgr.getInstance().getErrorInfo(code));
                break;
        }

    }

    /// <summary>
    /// Handles the reply to a use request, including ones sent for other players; isbackground only
    /// suppresses the sound. The two error codes below return before any stock changes.
    /// </summary>
    public void useProps(JsonData data, bool isbackground)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == (int)RESULT_CODE.PROP_NO_ENOUGH)
        {
            string msg = string.Format("道具数量不足，确认购买吗?");
            SYNEVAN.ConfirmWidget.query(msg, delegate(bool bOK) {
						if(bOK) buyCallback("2");
					});
            return;
        }
        else if (code == (int)RESULT_CODE.TICK_BY_VIP)
        {
            int tickCrdNum = SYNEVAN.AssetsInfo.getInstance().getpropNum((int)PROP_TYPE.TICK_CARD);
            long crystal = SYNEVAN.UserInfo.getInstance().getCrystals();
            if (tickCrdNum == 0 && crystal > 0)
            {
                string msg = string.Format("您还没有踢人卡,无法踢出玩家,是否立即购买1个?");
                SYNEVAN.ConfirmWidget.query(msg, delegate(bool bOK) {
						if(bOK) buyCallback("2");
					});
            }
            else if (crystal > 0)
            {
                string msg = string.Format("您的VIP等级低于对方,无法对其使用踢人卡!");
                SYNEVAN.ConfirmWidget.confirm(msg);
            }
            else
            {
                SYNEVAN.ConfirmWidget.confirm("您的踢人卡或黄钻不足,无法踢出玩家.");
            }
            return;
        }
        int propid = ConvertUtil.ToInt32(data["propid"]);
        int goodid = 0;
        // goodid equals propid for each listed type; an unlisted propid leaves goodid at 0 and
        // still runs the steps below.
        switch (propid)
        {
            case (int)PROP_TYPE.TICK_CARD: //踢人卡
                useProps1(data);
                goodid = (int)PROP_TYPE.TICK_CARD;
                break;
            case (int)PROP_TYPE.CHG_CARD: //换牌卡
                goodid = (int)PROP_TYPE.CHG_CARD;
                useProps2(data);
                break;
            case (int)PROP_TYPE.CQ_FANS:
                goodid = (int)PROP_TYPE.CQ_FANS;
                useProps4(data);
                break;
            case (int)PROP_TYPE.COMPARE_CARD:
                goodid = (int)PROP_TYPE.COMPARE_CARD;
                useProps5(data);
                break;
            case (int)PROP_TYPE.FLOWER_PIG:
                goodid = (int)PROP_TYPE.FLOWER_PIG;
                useProps6(data);
                break;

        }

        if (!isbackground)
        {
            int uid = ConvertUtil.ToInt32(data["uuid"]);
            GameUserScript user = game.getUser(uid);
            game.musicMgr.useProps(propid, (user != null && user.boy));
        }

        // Only the client whose user id matches uuid takes one from its stock and closes the
        // panel.
        if (SYNEVAN.UserInfo.getInstance().getUserId() == ConvertUtil.ToInt32(data["uuid"]))
        {
            SYNEVAN.AssetsInfo.getInstance().incrPropNum(goodid, -1);
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Kick reply. If this player is the target, exitGame runs after the confirm dialog closes,
    /// whatever was pressed; otherwise everyone sees a notice and the target's seat exits if it is
    /// found.
    /// </summary>
    private void useProps1(JsonData data)
    {
        int uid = ConvertUtil.ToInt32(data["uuid"]);
        int touid = ConvertUtil.ToInt32(data["touuid"]);
        if (SYNEVAN.UserInfo.getInstance().getUserId() == touid)
        {
            string msg = string.Format("您己被 {0} 踢出房间", data["name"]);
            SYNEVAN.ConfirmWidget.confirm(msg, delegate(bool bOK) {
						exitGame();
					});
        }
        else
        {
            GameUserScript user = game.getUser(touid);
            string msg = string.Format("{0} 己被 {1} 踢出房间", data["toname"], data["name"]);
            SYNEVAN.ConfirmWidget.confirm(msg);
            
            if (user != null && user.uid == touid)
            {
                user.exit();
            }
        }
    }

    /// <summary>
    /// Card swap reply. For this player it increments changeCount, shows the new card at cardIdx as
    /// "poker_" plus the card value, and records the old card; for others it only records the old
    /// card on their seat.
    /// </summary>
    private void useProps2(JsonData data)
    {
        int uid = ConvertUtil.ToInt32(data["uuid"]);
        string prevCard = ConvertUtil.ToString(data["oldCard"]);
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            changeCount++;
            int idx = ConvertUtil.ToInt32(data["cardIdx"]);
            user.cards[idx].GetComponent<UISprite>().spriteName = "poker_" + ConvertUtil.ToString(data["card"]);
            user.setReplaceCard(prevCard);
        }
        else
        {
            GameUserScript u = game.getUser(uid);
            if (u != null)
            {
                u.setReplaceCard(prevCard);
            }
        }
    }

    /// <summary>
    /// Marks useProp for this player and sets the user's use state with 0 as the second argument.
    /// </summary>
    private void useProps4(JsonData data)
    {
        int uid = ConvertUtil.ToInt32(data["uuid"]);
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            this.useProp = true;
        }
        GameUserScript user = game.getUser(uid);
        if (user != null)
        {
            user.setUseStat( ConvertUtil.ToInt32(data["propid"]), 0);
        }
    }

    /// <summary>
    /// Same steps as useProps4: marks useProp for this player and sets the use state with 0.
    /// </summary>
    private void useProps5(JsonData data)
    {
        int uid = ConvertUtil.ToInt32(data["uuid"]);
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            this.useProp = true;
        }
        GameUserScript user = game.getUser(uid);
        if (user != null)
        {
            user.setUseStat( ConvertUtil.ToInt32(data["propid"]), 0);
        }
    }

    /// <summary>
    /// Like useProps4 but passes 10 as the second argument, and disables play button 4 whoever used
    /// the prop.
    /// </summary>
    private void useProps6(JsonData data)
    {
        int uid = ConvertUtil.ToInt32(data["uuid"]);
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            this.useProp = true;
        }
        GameUserScript user = game.getUser(uid);
        if (user != null)
        {
            user.setUseStat(ConvertUtil.ToInt32( data["propid"]), 10);
        }
        game.playTool.enabledPlayBtn(4, false);

    }

    public void exitGame()
    {
        game.exitGame();
    }

    /// <summary>
    /// Bag reply: loads any gifts and props arrays into AssetsInfo, skipping missing arrays, then
    /// shows the panel.
    /// </summary>
    public void showByData(JsonData data)
    {
        loaded = true;
        SYNEVAN.AssetsInfo assetInfo = SYNEVAN.AssetsInfo.getInstance();
        if (data["gifts"] != null)
        {
            JsonData gifts = data["gifts"];
            for (int i = 0; i < gifts.Count; ++i)
            {
                JsonData d = gifts[i];
                assetInfo.addGiftInfoByJsonData(d);
            }
        }
    
        if (data["props"] != null)
        {
            JsonData props = data["props"];
            for (int j = 0; j < props.Count; ++j)
            {
                JsonData d = props[j];
                assetInfo.addPropsInfoByJsonData(d);
            }
        }
        showIt();

    }
    /// <summary>
    /// Clears the per-round swap and prop flags and enables all buttons without hiding the panel;
    /// reset also hides it.
    /// </summary>
    public void resert()
    {
        changeCount = 0;
        useProp = false;
        btn_prop1.isEnabled = true;
        btn_prop2.isEnabled = true;
        btn_prop3.isEnabled = true;
        btn_prop4.isEnabled = true;
    }
    
    public void closeAll()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The market id is passed as given and the count is always 1; the reply goes to buyProps.
    /// </summary>
    public void buyCallback(string propid)
    {
        Hashtable req = new Hashtable();
        req.Add("marketid", propid);
        req.Add("count", 1);
        net.send((int)REQ_COMMANDS.SC_BUY_PROPS, req);
    }

    /// <summary>
    /// The first opening sends SC_BAG with an empty request, and the panel appears when showByData
    /// handles the reply.
    /// </summary>
    public void click_open_Props()
    {
        if (loaded)
        {
            showIt();
        } else
        {
            net.send((int)REQ_COMMANDS.SC_BAG, new Hashtable());
        }
    }

    public void reset()
    {
        resert();
        this.gameObject.SetActive(false);
    }


}
