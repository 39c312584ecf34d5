/*
 * Runs a lottery panel where the player bets 20000 gold per bet on one of four suits for the
 * current draw period. Opening the panel registers with the server (reg 1) and closing it
 * unregisters (reg 0). The server's registration reply, refresh and bet results come through
 * dataCallback into a queue, and Update handles one per frame. initData rebuilds every label and
 * button state from a server snapshot. The player's per-suit bet counts for the current period are
 * kept in poker_1..poker_4, saved to PlayerPrefs on disable and loaded again when needed. A local
 * countdown to the next draw is advanced by frame time and corrected after the app is paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SYNEVAN;
using YZSocket;

public class HallticketWidgetScript : AbstractNetCallback {

    public UISprite poker;
    public UILabel lbl_poker;
    public UILabel lbl_time;


    public UILabel lbl_bet_count;
    public UILabel lbl_bet_gold;

    public UILabel lbl_total_gold;
    public UILabel lbl_bet_state;
    /// <summary>
    /// Suit buttons are indexed by mode minus one, so btns[0] is mode 1 and btns[3] is mode 4.
    /// buyLbl follows the same order.
    /// </summary>
    public UIButton[] btns;

    BuyMoreBetWidget buyMoreBetWidget;
    /// <summary>
    /// Seconds left until the next draw. The server sets it in initData, and the countdown in
    /// Update stops once it reaches zero or below.
    /// </summary>
    float endSecend;

    public GameObject objTicketRecords;

    public UILabel[] buyLbl;
    /// <summary>
    /// Period id that the counts in poker_1..poker_4 belong to. A value of 0 means nothing has been
    /// loaded or received yet.
    /// </summary>
    private long poker_id;
    private int poker_1;//方块
    private int poker_2;//梅花
    private int poker_3;//红桃
    private int poker_4;//黑桃
    private bool bInitDelegate;
    private Message o;
    private long totalgold;
    private long ponggold;
    private float pauseTimes;
    void Awake() 
    {
        initNetWork();


        // The count badges start hidden. initData and bet show each one only once the matching
        // suit has bets.
        for (int i = 0; i < buyLbl.Length; i++)
        {
            buyLbl[i].parent.gameObject.SetActive(false);
        }
    }
    private List<Message> messageList = new List<Message>();
	void OnEnable () 
    {
        if (!bInitDelegate)
        {
            bInitDelegate = true;
            // Both ticket events feed the same queue. The flag stops a second subscription while
            // enabled, and OnDisable removes both handlers and clears it.
            sclient.CallBack_ticket_win_Event += dataCallback;
            sclient.CallBack_Ticket_Event += dataCallback;
        }


        for (int i = 0; i < btns.Length; i++)
        {
            ButtonHelper h = btns[i].GetComponent<ButtonHelper>();
            if (h != null)
            {
                // Button i is bound to mode i + 1, and both delegates receive that mode.
                h.setClickDelegate(buyMoreBet, buyOneBet, i + 1);
            }
        }
        
	}
    void OnDisable()
    {
        // Counts are saved before unsubscribing, so bets placed while the panel was open outlive
        // closing it or restarting the app.
        saveBuyPoker();
        if (bInitDelegate)
        {
            sclient.CallBack_ticket_win_Event -= dataCallback;
            sclient.CallBack_Ticket_Event -= dataCallback;
            bInitDelegate = false;
        }        
    }

    public void dataCallback(Message message)
    {
        messageList.Add(message);
    }

    void loadBuyPoker()
    {
        SYNEVAN.UserInfo userInfo = SYNEVAN.UserInfo.getInstance();
        int uid = userInfo.getUserId();
        YZDebug.Log("load---------------"+PlayerPrefs.GetString(uid + "poker_ticket", string.Empty));
        // The stored format is "period,count1,count2,count3,count4". Any other number of fields
        // leaves the current values untouched.
        string[] value = PlayerPrefs.GetString(uid + "poker_ticket", string.Empty).Split(',');
        if (value.Length == 5)
        {
            poker_id = System.Convert.ToInt64(value[0]);
            poker_1 = System.Convert.ToInt32(value[1]);
            poker_2 = System.Convert.ToInt32(value[2]);
            poker_3 = System.Convert.ToInt32(value[3]);
            poker_4 = System.Convert.ToInt32(value[4]);
        }
    }

    void saveBuyPoker()
    {
        SYNEVAN.UserInfo userInfo = SYNEVAN.UserInfo.getInstance();
        int uid = userInfo.getUserId();
        // Nothing is written unless a period is known and at least one count is positive. A period
        // with no bets never overwrites an earlier stored record.
        if (poker_id > 0)
        {
            if(poker_1 > 0 || poker_2 > 0 || poker_3 > 0 || poker_4 > 0)
            {
                PlayerPrefs.SetString(uid + "poker_ticket",string.Format("{0},{1},{2},{3},{4}",poker_id,poker_1,poker_2,poker_3,poker_4));            
            }
           
        }
        YZDebug.Log(string.Format("-----------save:{0},{1},{2},{3},{4}",poker_id,poker_1,poker_2,poker_3,poker_4));
    }

    void Start() 
    {
    }


    void Update()
    {
        if (endSecend > 0)
        {
            endSecend -= Time.deltaTime;
            // The float is cast to int before dividing. For 125.7 seconds this gives dm = 2 and es
            // = 5, shown as "02：05".
            int dm = (int)endSecend / 60;
            int es = (int)endSecend % 60;
            lbl_time.text = string.Format("{0:D2}",dm) + "：" + string.Format("{0:D2}",es);
        }
        processData();
    }

    private void processData()
    {
        if (messageList.Count > 0)
        {
            o = messageList[0];
            // Handled one message per frame. A message that throws is logged and dropped, since it
            // was already removed from the queue.
            messageList.Remove(o);
            try
            {
                dataCallbackProcess(o);
            }
            catch (System.Exception e)
            {
                Debug.Log(o.cid + " data: " + o.getJData());
                Debug.LogException(e);
            }
        }
    }

    private void dataCallbackProcess(Message msg)
    {
        int cid = msg.cid;
        switch (cid)
        {
            case (int)REQ_COMMANDS.SC_TICKET:
                this.bet(msg.getJData());
                break;
           
            case (int)REQ_COMMANDS.SC_REG_TICKET_SCREEN:
                this.bind(msg.getJData());
                break;
            case 103:
                this.reData(msg.getJData());
                break;
            case 106:
                this.ticketWin(msg.getJData());
                break;
        }
    }

    bool isBuy(int outcom)
    {
        // True only when the outcome is a suit from 1 to 4 and the player has at least one bet on
        // that suit.
        if ( (outcom == 4 && poker_4 > 0) || (outcom == 3 && poker_3 > 0) ||
            (outcom == 2 && poker_2 > 0) || (outcom == 1 && poker_1 > 0))
        {
            return true;
        }
        return false;
    }


    public void initData(LitJson.JsonData data)
    {
        endSecend = ConvertUtil.ToSingle(data["nextTime"]);
        long period = ConvertUtil.ToInt64(data["period"]);
        int outcom = ConvertUtil.ToInt32(data["outcom"]);
        // Stored counts are loaded only when no period is known yet, for example on the first
        // snapshot after startup.
        if (poker_id == 0)
        {
            loadBuyPoker();
        }
        // Counts from another period do not apply to this draw, so they are reset before the new
        // period id is taken.
        if (poker_id != period)
        {
            poker_1 = 0;
            poker_2 = 0;
            poker_3 = 0;
            poker_4 = 0;
        }
        poker_id = period;
        // outcom 0 means the draw has not happened yet. Values 1 to 4 pick the suit name, and the
        // card number picks the sprite "poker_" + card.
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
        totalgold = ConvertUtil.ToInt64(data["totalgold"]);
        ponggold = ConvertUtil.ToInt64(data["ponggold"]);
        lbl_bet_gold.text = ponggold.ToGold();
        lbl_total_gold.text = "总奖池：[fff100]" + totalgold + "[-]";
        lbl_bet_count.text = System.Convert.ToString(data["betcount"]);
        // Every bet costs 20000, so three bets in total show 60000 gold placed.
        int buy = poker_1 + poker_2 + poker_3 + poker_4;
        if (buy > 0)
        {
            lbl_bet_state.text = "您已押注，可重复押注目前您已押注金额" + (buy * 20000) + "金币";
        }
        else
        {
            lbl_bet_state.text = "请选择一个牌型进行押注，每次押注20000金币";
            // With no bets placed, all buttons are enabled here. The outcom check further down can
            // then disable them again.
            foreach (UIButton btn in btns)
            {
                btn.isEnabled = true;
            }
        }
        buyLbl[3].text = poker_4 + "次";
        buyLbl[2].text = poker_3 + "次";
        buyLbl[1].text = poker_2 + "次";
        buyLbl[0].text = poker_1 + "次";
        bool bUser = ((poker_1 + poker_2 + poker_3 + poker_4) > 0);
        bool bNotTicket = (outcom == 0);
        buyLbl[3].parent.gameObject.SetActive(poker_4 > 0 && bUser); 
        buyLbl[2].parent.gameObject.SetActive(poker_3 > 0 && bUser);  
        buyLbl[1].parent.gameObject.SetActive(poker_2 > 0 && bUser);  
        buyLbl[0].parent.gameObject.SetActive(poker_1 > 0 && bUser);  
        if (bNotTicket)
        {
            // Before the draw, a player with no bets may pick any suit. After betting, only suits
            // already bet on stay enabled. For example, with poker_3 = 2 and the rest 0, only
            // btns[2] is enabled. Once the outcome is known, all four are disabled.
            btns[3].isEnabled = !bUser || poker_4 > 0;
            btns[2].isEnabled = !bUser || poker_3 > 0;
            btns[1].isEnabled = !bUser || poker_2 > 0;
            btns[0].isEnabled = !bUser || poker_1 > 0;
        }
        else
        {
            btns[3].isEnabled = false;
            btns[2].isEnabled = false;
            btns[1].isEnabled = false;
            btns[0].isEnabled = false;
        }
    }

    public void bet(LitJson.JsonData data)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        if (code == (int)RESULT_CODE.HFC_NOT_OPEN || code == (int)RESULT_CODE.HFC_OPEN)
        {
            SYNEVAN.TipsWidget.showTip("彩票暂未开启");
        }
        else if (code == -99)
        {
            SYNEVAN.TipsWidget.showTip("金币不够了，下注不了");
        }
        else if (code == 1)
        {
            if (buyMoreBetWidget != null)
            {
                buyMoreBetWidget.gameObject.SetActive(false);
            }
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(data["user"]);
            // The local pool grows by 20000 for each successful reply, whatever the count field
            // says. The bet-count label is then worked out as (totalgold − ponggold) / 20000, so a
            // pool of 1000000 with 400000 pong gold shows 30.
            totalgold += 20000;
            lbl_total_gold.text = "总奖池：[fff100]" + totalgold + "[-]";
            lbl_bet_count.text = ((int)((totalgold - ponggold) / 20000)).ToString();
            long ticket_id = ConvertUtil.ToInt64(data["period"]);
            int model = ConvertUtil.ToInt32(data["model"]);
            int count = ConvertUtil.ToInt32(data["count"]);
            // model must be 1 to 4. The lines after this chain use model − 1 as an index into
            // buyLbl and btns.
            if (model == 4)
            {
                poker_4 += count;
                buyLbl[model - 1].text = poker_4 + "次"; 
            }
            else if (model == 3)
            {
                poker_3 += count;
                buyLbl[model - 1].text = poker_3 + "次";
            }
            else if (model == 2)
            {
                poker_2 += count;
                buyLbl[model - 1].text = poker_2 + "次";
            }
            else if (model == 1)
            {
                poker_1 += count;
                buyLbl[model - 1].text = poker_1 + "次";
            }
            this.buyLbl[model - 1].transform.parent.gameObject.SetActive(true);
            // Locks the panel to the suit just bet on: only its button stays enabled.
            disabledBtn(btns[model - 1]);
            int buy = poker_1 + poker_2 + poker_3 + poker_4;
            lbl_bet_state.text = "您已押注，可重复押注目前您已押注金额" + (buy * 20000) + "金币";
        }

    }

    private void disabledBtn(UIButton enableBtn)
    {
        // Only the first four buttons are checked. Each one is enabled exactly when it is the
        // button passed in.
        for(int i = 0;i < 4; i++)
        {
            btns[i].isEnabled = btns[i] == enableBtn;
        }
    }

    public void reData(LitJson.JsonData data)
    {
        if (ConvertUtil.ToInt32(data["code"]) == 1)
        {
            this.initData(data["results"]);
        }
    }

    public void bind(LitJson.JsonData data)
    {
        // Only a reply with reg equal to 1 refreshes the panel. Replies to the unregister sent by
        // closeIt leave it unchanged.
        if (ConvertUtil.ToInt32(data["reg"]) == 1)
        {
            this.initData(data["info"]);
        }
    }
    

    public void closeIt()
    {        
        Hashtable data = new Hashtable();
        data.Add("reg", 0);
        // Unregisters from the ticket screen before hiding the panel. OnDisable then saves the
        // counts and removes the handlers.
        sclient.send((int)REQ_COMMANDS.SC_REG_TICKET_SCREEN, data);
        this.gameObject.SetActive(false);
    }

    void OnApplicationPause(bool isPause)
    {
        if (endSecend > 0)
        {
            if (isPause)
            {
                pauseTimes = Time.realtimeSinceStartup;
            }
            else
            {
                // Time.deltaTime does not cover the time spent paused, so the real time that
                // passed is taken off the countdown when the app resumes.
                endSecend -= (Time.realtimeSinceStartup - pauseTimes);
            }
        }
    }
    public void openWin()
    {
        gameObject.SetActive(true);
        // The panel is activated first, so OnEnable subscribes the handlers before the
        // registration request goes out.
        Click_open_ticket_Callback();
    }

    public void Click_open_ticket_Callback()
    {
        Hashtable data = new Hashtable();
        data.Add("reg", 1);
        sclient.send((int)REQ_COMMANDS.SC_REG_TICKET_SCREEN, data);
    }


    public void ticketWin(LitJson.JsonData data)
    {
        LitJson.JsonData userData = data["user"];
        int uid = ConvertUtil.ToInt32(userData["uid"]);
        // Win messages are applied only when the uid inside matches the current user. A prize tip
        // is shown only when the message has a period.
        if (uid == SYNEVAN.UserInfo.getInstance().getUserId())
        {
            SYNEVAN.UserInfo.getInstance().updateUserInfoByJson(userData);
            if (data["period"] != null)
            {
                long gold = ConvertUtil.ToInt64(data["gold"]);
                SYNEVAN.TipsWidget.showTip("恭喜！您购买的高频彩中奖了，获得了奖金" + Extends.addUnit(gold) + "");
            }
        }
    }
    public void OpenTicketRecords()
    {
        if (objTicketRecords != null)
        {
            objTicketRecords.SetActive(true);
        }
    }
    public void CloseTicketRecords()
    {
        if (objTicketRecords != null)
        {
            objTicketRecords.SetActive(false);
        }
    }

    public override void netError()
    {
    }

    void buyMoreBet(int nMode)
    {
        if (buyMoreBetWidget == null)
        {
            // The child widget is looked up the first time it is needed and then kept. If it is
            // not found, nothing happens.
            buyMoreBetWidget = transform.findScript<BuyMoreBetWidget>("buy_more_bet_widget");
        }

        if (buyMoreBetWidget != null)
        {
            // The widget gets buyBet as its callback, so the count it collects ends up in the same
            // request as a single bet.
            buyMoreBetWidget.showBuyMoreBetWidget(nMode, buyBet);
        }
    }

    void buyOneBet(int nMode)
    {
        buyBet(nMode, 1);
    }

    void buyBet(int nMode, int nNum)
    {
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("model", nMode);
        data.Add("count", nNum);
        // Only sends the request. The counts and labels change only when the SC_TICKET reply is
        // handled in bet.
        sclient.send((int)REQ_COMMANDS.SC_TICKET, data);
    }
}
