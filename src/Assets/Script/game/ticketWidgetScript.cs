/*
 * Runs a periodic lottery panel in which players bet on one of four suit outcomes. It shows the
 * countdown, the drawn card, the pools and the player's own bets, sends bet requests, and applies
 * the server's replies. initData takes a snapshot of the round, bet applies a confirmed bet, and
 * ticketWin applies a prize. The per-suit counts poker_1 to poker_4 belong to the round in
 * poker_id; they are loaded from PlayerPrefs on the first snapshot, saved when the panel is
 * disabled, and zeroed when the period changes. Every bet is shown as 20000 gold.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ticketWidgetScript : MonoBehaviour {
    public UISprite poker;
    public UILabel lbl_poker;
    public UILabel lbl_time;
    public UILabel lbl_bet_count;
    public UILabel lbl_bet_gold;
    public UILabel lbl_total_gold;
    public UILabel lbl_bet_state;
	public UILabel lbl_my_betsCount;
	public UIButton[] btns;
	
	public GameScript game;
	/// <summary>
	/// Seconds left in the round; Update counts it down and OnApplicationPause subtracts time spent
	/// paused.
	/// </summary>
	private float endSecend;
    public GameDataReciver net;

	public GameObject ticketRecords_widget;//彩票记录界面

    private BuyMoreBetWidget buyMoreBetWidget = null;
	public UILabel[] buyLbl;

	/// <summary>
	/// Round period the stored bet counts belong to; 0 means nothing has been loaded yet.
	/// </summary>
	private long poker_id = 0;
	private int poker_1 = 0;
	private int poker_2 = 0;
	private int poker_3 = 0;
	private int poker_4 = 0;
	private long totalgold = 0;
	private long ponggold = 0;
	/// <summary>
	/// Hides each count label's parent until there is a bet to show.
	/// </summary>
	void Awake()
	{
		for(int i = 0;i<buyLbl.Length;i++)
			buyLbl[i].parent.gameObject.SetActive(false);
	}
    /// <summary>
    /// Button i is given mode i + 1, so btns[0] is mode 1, which matches buyLbl[model - 1] in bet.
    /// Each ButtonHelper gets both handlers: buyMoreBet opens the multi-bet widget and buyOneBet
    /// bets once.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            ButtonHelper ci = btns[i].GetComponent<ButtonHelper>();
            if (ci != null)
            {
                ci.setClickDelegate(this.buyMoreBet, this.buyOneBet, i + 1);
            }
        }
    }
    void OnDisable()
    {
        saveBuyPoker();
    }
	//打开彩票记录界面
	public void OpenTicketRecordswidget()
	{
		ticketRecords_widget.SetActive(true);
	}
	//关闭彩票记录界面
	public void CloseTicketRecordswidget()
	{
		ticketRecords_widget.SetActive(false);
	}

	/// <summary>
	/// Stored under the user id followed by "poker_ticket" as five comma-separated numbers: period,
	/// then counts 1 to 4. A value with any other length is ignored and the fields keep their
	/// values.
	/// </summary>
	private void loadBuyPoker()
	{
		SYNEVAN.UserInfo user = SYNEVAN.UserInfo.getInstance();
		int uid = user.getUserId();
        YZDebug.Log("load---------------" + PlayerPrefs.GetString(uid + "poker_ticket", string.Empty));
		string[] temp = PlayerPrefs.GetString(uid + "poker_ticket",string.Empty).Split(',');
		if(temp.Length == 5)
		{
			poker_id = System.Convert.ToInt64(temp[0]);
			poker_1 = System.Convert.ToInt32(temp[1]);
			poker_2 = System.Convert.ToInt32(temp[2]);
			poker_3 = System.Convert.ToInt32(temp[3]);
			poker_4 = System.Convert.ToInt32(temp[4]);
		}
	}

	/// <summary>
	/// Writes only with a positive period and at least one positive count; otherwise the previously
	/// stored value stays.
	/// </summary>
	private void saveBuyPoker()
    {
		SYNEVAN.UserInfo user = SYNEVAN.UserInfo.getInstance();
		int uid = user.getUserId();
		if(poker_id > 0)
		{
            if (poker_1 > 0 || poker_2 > 0 || poker_3 > 0 || poker_4 > 0)
            {
                PlayerPrefs.SetString(uid + "poker_ticket", string.Format("{0},{1},{2},{3},{4}", poker_id, poker_1, poker_2, poker_3, poker_4));
            }
        }
        YZDebug.Log(string.Format("-----------save:{0},{1},{2},{3},{4}", poker_id, poker_1, poker_2, poker_3, poker_4));
        
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Example: endSecend 125.4 gives min 2 and sec 5, shown as "02：05". Once it reaches zero
		// the label keeps its last text.
		if(endSecend > 0)
		{
			endSecend -= Time.deltaTime;
		    
			int min = (int)endSecend/60;
			int sec = (int)endSecend%60;
            lbl_time.text = string.Format("{0:D2}", min) + "："  + string.Format("{0:D2}", sec);
		}
	}

	public void showIt(JsonData data)
	{
		initData(data);
		this.gameObject.SetActive(true);
	}

    private bool isBuy(int outcom)
    {
        if (outcom == 4 && poker_4 > 0 ||
        outcom == 3 && poker_3 > 0 ||
        outcom == 2 && poker_2 > 0 ||
        outcom == 1 && poker_1 > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private float pauseTimes = 0;
    /// <summary>
    /// Time.deltaTime does not cover time spent paused, so the real-time gap between pause and
    /// resume is subtracted, as long as the countdown is still running.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (endSecend > 0)
        {
            if (isPause == true)
            {
                pauseTimes = Time.realtimeSinceStartup;
            }
            else
            {
                endSecend -= Time.realtimeSinceStartup - pauseTimes;
            }
        }
    }

	/// <summary>
	/// Order matters: stored counts are loaded once while poker_id is 0, then zeroed if their
	/// period differs from the new one, and only then is the new period taken. For example, a
	/// stored "7,1,0,0,0" with period 8 gives all zero counts.
	/// </summary>
	public void initData(JsonData data)
	{
        endSecend = ConvertUtil.ToSingle(data["nextTime"]);
		long period = ConvertUtil.ToInt64(data["period"]);
		int outcom = ConvertUtil.ToInt32(data["outcom"]); 
		if(poker_id == 0)
		{
			loadBuyPoker();
		}

		if(poker_id != period)
		{
			poker_1 = 0;
			poker_2 = 0;
			poker_3 = 0;
			poker_4 = 0;
		}

		poker_id = period;

        // outcom 0 means not yet drawn; 1 to 3 choose a suit name and any other value gets the
        // last name.
        if (outcom == 0)
        {
            lbl_poker.text = "未开奖";
            poker.spriteName = "poker";
        }
        else
        {
            lbl_poker.text = outcom == 1 ? "方块" : outcom == 2 ? "梅花" : outcom == 3 ? "红桃" : "黑桃";
            int card = ConvertUtil.ToInt32(data["card"]);
            poker.spriteName = "poker_" + card;
        }

		totalgold = ConvertUtil.ToInt64(data["totalgold"]); //all gold
		ponggold = ConvertUtil.ToInt64(data["ponggold"]);
		lbl_bet_gold.text = ponggold.ToGold();
		lbl_total_gold.text = "总奖池：[fff100]" + totalgold.ToString() + "[-]";
        lbl_bet_count.text = System.Convert.ToString(data["betcount"]);

		int my_bets_count = poker_1 + poker_2 + poker_3 + poker_4;
		if(my_bets_count > 0)
		{
            lbl_bet_state.text = "您已押注，可重复押注目前您已押注金额" + my_bets_count*20000 + "金币";
		}
		else
		{
            lbl_bet_state.text = "请选择一个牌型进行押注，每次押注20000金币";
			foreach(UIButton btn in btns)
			{
				btn.isEnabled = true;
			}
		}
		
        buyLbl[3].text = poker_4.ToString() + "次";
        buyLbl[2].text = poker_3.ToString() + "次";
        buyLbl[1].text = poker_2.ToString() + "次";
        buyLbl[0].text = poker_1.ToString() + "次";

        // While the round is open and bets exist, only suits already bet on stay enabled; for
        // example poker_2 = 1 leaves only btns[1] enabled. After the draw all four are disabled.
        bool isBuy = poker_1 + poker_2 + poker_3 + poker_4 > 0;
        bool isNotEnd = (outcom == 0);

        buyLbl[3].parent.gameObject.SetActive(poker_4 > 0 && isBuy);
        buyLbl[2].parent.gameObject.SetActive(poker_3 > 0 && isBuy);
        buyLbl[1].parent.gameObject.SetActive(poker_2 > 0 && isBuy);
        buyLbl[0].parent.gameObject.SetActive(poker_1 > 0 && isBuy);


        if (isNotEnd)
        {  
            btns[3].isEnabled = !isBuy || poker_4 > 0;
            btns[2].isEnabled = !isBuy || poker_3 > 0;
            btns[1].isEnabled = !isBuy || poker_2 > 0;
            btns[0].isEnabled = !isBuy || poker_1 > 0;
        }
        else
        {
            btns[3].isEnabled = false;
            btns[2].isEnabled = false;
            btns[1].isEnabled = false;
            btns[0].isEnabled = false;
        }
	}

	/// <summary>
	/// Tip for the two closed-state codes, local update for RESULT_OK, and any other code is
	/// ignored.
	/// </summary>
	public void bet(JsonData data)
	{
		int code = ConvertUtil.ToInt32(data["code"]);

        if (code == (int)RESULT_CODE.HFC_NOT_OPEN || code == (int)RESULT_CODE.HFC_OPEN)
        {
            game.tipsMgr.show("彩票暂未开启", null);
        }
        else if (code == (int)RESULT_CODE.RESULT_OK)
        {
            if (buyMoreBetWidget != null)
            {
                buyMoreBetWidget.gameObject.SetActive(false);
            }
            
            JsonData user = data["user"];
            long gold = ConvertUtil.ToInt64(user["gold"]);
            SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
            // Gold is applied to seat 0 of game.users, and not in match rooms.
            GameUserScript u = game.users[0];
            if (null != u && !game.scoreMgr.isMatchRoom())
            {
                u.setGolds(gold);
            }
            // The pool grows by 20000 per confirmed reply whatever count is. The bet count is
            // derived as (totalgold - ponggold) / 20000; for example 100000 and 40000 give 3.
            totalgold += 20000;
            lbl_total_gold.text = "总奖池：[fff100]" + totalgold.ToString() + "[-]";
            lbl_bet_count.text = (int)((totalgold - ponggold) / 20000) + "";
            long per = ConvertUtil.ToInt64(data["period"]);
            int model = ConvertUtil.ToInt32(data["model"]);
            int count = ConvertUtil.ToInt32(data["count"]);
            
            // count is added to the suit given by model, then that suit's label is shown and only
            // its button stays enabled.
            if (model == 4)
            {
                poker_4 += count;
                buyLbl[model - 1].text = poker_4.ToString() + "次";
            }
            else if (model == 3)
            {
                poker_3 += count;
                buyLbl[model - 1].text = poker_3.ToString() + "次";
            }
            else if (model == 2)
            {
                poker_2 += count;
                buyLbl[model - 1].text = poker_2.ToString() + "次";
            }
            else if (model == 1)
            {
                poker_1 += count;
                buyLbl[model - 1].text = poker_1.ToString() + "次";
            }
            
            buyLbl[model - 1].transform.parent.gameObject.SetActive(true);
            disabledBtn(btns[model - 1]);
            
            int nMyBets = poker_1 + poker_2 + poker_3 + poker_4;
            lbl_my_betsCount.text = nMyBets + string.Empty;
            lbl_bet_state.text = "您已押注，可重复押注目前您已押注金额" + nMyBets * 20000 + "金币";
            
            
        }
	}

    /// <summary>
    /// Enables the given button and disables the other three of the first four.
    /// </summary>
    private void disabledBtn(UIButton enableBtn)
    {
        for (int i = 0; i < 4; ++i)
        {
            btns[i].isEnabled = (btns[i] == enableBtn ? true : false);
        }
    }

	/// <summary>
	/// Refreshes the round only when code is 1, using the results object.
	/// </summary>
	public void reData(JsonData data)
	{
		int code = ConvertUtil.ToInt32(data["code"]);
		if(code == 1)
		{
			initData(data["results"]);
		}
	}

    /// <summary>
    /// Shows the panel from info only when the registration reply has reg 1.
    /// </summary>
    public void bind(JsonData data)
    {
        int reg = ConvertUtil.ToInt32(data["reg"]);
        if (reg == 1)
        {
            showIt(data["info"]);
        }
    }

	/// <summary>
	/// Unregisters from ticket updates with reg 0 before hiding the panel.
	/// </summary>
	public void closeIt()
	{
		Hashtable req = new Hashtable();
		req.Add("reg",0);
		net.send((int)REQ_COMMANDS.SC_REG_TICKET_SCREEN, req);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only registers with reg 1; the panel appears when bind handles the reply.
	/// </summary>
	public void Click_open_ticket_Callback()
	{
		Hashtable req = new Hashtable();
		req.Add("reg",1);
		net.send((int)REQ_COMMANDS.SC_REG_TICKET_SCREEN, req);
	}

	/// <summary>
	/// Updates the winner's seat gold outside match rooms. For this player it also stores crystals
	/// and gold and, when period is present, hides the bet counter and shows the prize from gold.
	/// </summary>
	public void ticketWin(JsonData data)
	{
		JsonData user = data["user"];
		int uid = ConvertUtil.ToInt32(user["uid"]);
		long gold = ConvertUtil.ToInt64(user["gold"]);
		int crystal = ConvertUtil.ToInt32(user["crystal"]);
		
		GameUserScript u = game.getUser(uid);
		if (null != u && !game.scoreMgr.isMatchRoom())
		{
			u.setGolds(gold);
		}
		
		if (uid == game.Selfuuid)
		{
			SYNEVAN.UserInfo.getInstance().setCrystals(crystal);
			SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
			
			if (data["period"] != null)
			{
                lbl_my_betsCount.gameObject.SetActive(false);
                long totalgold = ConvertUtil.ToInt64(data["gold"]);
                SYNEVAN.TipsWidget.showTip("恭喜！您购买的高频彩中奖了，获得了奖金" + totalgold.addUnit());
			}
		}
	}

	public void reset()
	{
		this.gameObject.SetActive(false);
	}


    /// <summary>
    /// Looks up the child widget "buy_more_bet_widget" on first use and passes buyBet as the
    /// callback that sends the chosen count.
    /// </summary>
    private void buyMoreBet( int nMode)
    { 
        if (buyMoreBetWidget == null)
        {
            buyMoreBetWidget = this.transform.findScript<BuyMoreBetWidget>("buy_more_bet_widget");
        }
        if (buyMoreBetWidget != null)
        {
            buyMoreBetWidget.showBuyMoreBetWidget(nMode, buyBet);
        }
    }    

    private void buyOneBet(int nMode)
    {
        buyBet(nMode, 1);
    }

    
    /// <summary>
    /// Sends the request only; bet counts change when the bet reply arrives.
    /// </summary>
    private void buyBet(int nMode, int nNum)
    {
        Hashtable req = new Hashtable();
        req.Add("model", nMode);
        req.Add("count", nNum);
        net.send((int)REQ_COMMANDS.SC_TICKET, req); 
    }
}
