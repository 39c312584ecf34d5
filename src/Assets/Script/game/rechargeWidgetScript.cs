/*
 * Runs a shop panel where players buy gold with crystals or start a recharge. showIt refreshes the
 * crystal label, fills the gold grid from the shop_gold table on first use only, then shows the
 * panel. Tapping a grid row sends a buy-gold request for that row's gold. quickRecharge finds a
 * sibling quick-recharge widget once and, for a user whose pay money is zero, hands it the fixed
 * SDK recharge as a callback. The other callbacks update the label and user info or start phone
 * recharges.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class rechargeWidgetScript : MonoBehaviour {
	public UILabel lbl_crystal;
	public GameObject goldGrid;
	public GameObject buy_gold_item;
	public systemRechargeScript rechargeMgr;
	public TipsScript tipsMgr;
	public GameScript game;
    private QuickRechargeWidget quickRechargeWidget;
    private bool bInitControl = false;
    
    private void initControl()
    {
        if(bInitControl)
        {
            return;
        }
        bInitControl = true;
        // The search starts at the parent transform. The result can be null, in which case
        // quickRecharge starts the recharge directly.
        quickRechargeWidget = Extends.findComponent<QuickRechargeWidget> (this.transform.parent, "quick_recharge_widget");
    }
	// Use this for initialization
	void Awake () {
	
	}
    /// <summary>
    /// Makes initData build the grid once. Without it, each showIt would add a duplicate set of
    /// rows.
    /// </summary>
    bool init = false;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void showIt()
	{
		lbl_crystal.text = SYNEVAN.UserInfo.getInstance().getCrystals().ToString();
        initData();
        this.gameObject.SetActive(true);
    }
	
    public void initData()
    {
        if(init)
        {
            return;   
        }
        init = true;
        
        // Column order crystal, gold, pregold matches the GetInt64 indexes 0 to 2. Rows are added
        // in ascending crystal order.
        string sql = string.Format("select crystal,gold,pregold from shop_gold order by crystal");
        YZAccessDB.QueryTask(sql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr) {
            while (sdr != null && sdr.Read())
            {
                // A row that throws is logged and skipped, and later rows are still read. The
                // child may already have been added before the failure.
                try
                {
                    long crystal = sdr.GetInt64(0);
                    long gold = sdr.GetInt64(1);
                    long pregold = sdr.GetInt64(2);
                    GameObject rechard1 = NGUITools.AddChild(goldGrid, buy_gold_item);
                    rechard1.GetComponent<itemTapedScript>().gold = gold;
                    rechard1.transform.Find("lbl_gold").GetComponent<UILabel>().text = "[6a2213]" + gold.addUnit() + "[-][97622f](赠送" + pregold.addUnit() + ")[-]";
                    rechard1.transform.Find("lbl_cry").GetComponent<UILabel>().text = "[6a2213]" + crystal.ToString() + "[-]";
                    rechard1.GetComponent<itemTapedScript>().callback = new itemTapedScript.CallBack_click_Delegate(click_recharge_callBack);
                }
                catch (System.Exception ex)
                {
                    YZDebug.Log("query shop gold info failed!\n" + ex.ToString());
                }
            }
        });
    }

    public void click_tabs_callback(GameObject o1, GameObject t1, GameObject o2, GameObject t2)
    {
        // Sets t1 as the checked tab and shows o1, and sets t2 unchecked and hides o2.
        t1.GetComponent<UISprite>().spriteName = "tab_check";
        t1.GetComponent<UIButton>().normalSprite = "tab_check";
        t2.GetComponent<UISprite>().spriteName = "tab_un_check";
        t2.GetComponent<UIButton>().normalSprite = "tab_un_check";
        o1.SetActive(true);
        o2.SetActive(false);
    }

	public void click_recharge_callBack(long gold)
	{
		Hashtable req = new Hashtable();
		req.Add("gold",gold);
		game.send((int)REQ_COMMANDS.SC_BUY_GOLD,req);
	}

    /**
     * 快速充值
     */
    public void quickRecharge()
    {
        initControl();
        SYNEVAN.SdkScript.gameLog(SYNEVAN.SendSms.BTN_SHOP, game.RoomId.ToString());
        SYNEVAN.UserInfo user = SYNEVAN.UserInfo.getInstance();
        long payMoney = user.getPayMoney();
        // Only a user with zero pay money goes through the widget, and only if it was found.
        if (payMoney == 0 && quickRechargeWidget != null)
        {
            quickRechargeWidget.showQuickRechargeWidget(this.executeQuickRecharge);
        }
        else
        {
            executeQuickRecharge();
        }
    }

    private void executeQuickRecharge()
    {
        // Fixed amount. Nothing happens if rechargeMgr is unset.
        int rechargeAmount = 10;
        if (rechargeMgr != null)
        {
            rechargeMgr.doRecharge(Common.RECHARGE_SDK, rechargeAmount, 1);
        }
    }

	public void click_phone_recharge_callBack(GameObject o)
	{
		// The amount comes from the object name, so "amount_30" gives 30. A name without a number
		// after the prefix makes Convert.ToInt32 throw.
		int rmb = System.Convert.ToInt32(o.name.Replace("amount_",string.Empty));
        if (SYNEVAN.UserInfo.getInstance().canSmsRecharge)
		{
			rechargeMgr.doRecharge(Common.RECHARGE_PHONE,rmb,1);
		}
		else
		{
			rechargeMgr.doRecharge(Common.RECHARGE_PHONE,rmb,1);
		}
	}

	public void click_doRecharge(bool yes,object amount)
	{
		// amount must be a boxed int, or the cast throws.
		rechargeMgr.doRecharge(Common.RECHARGE_PHONE,(int)amount);
	}

	public void buyCallBack(JsonData data)
	{
		JsonData user = data["user"];
		lbl_crystal.text = ConvertUtil.ToString(user["crystal"]);
	}

	public void rechargeCallBack(long gold,int crystal,int amount)
	{
		lbl_crystal.text = crystal.ToString();
		SYNEVAN.UserInfo.getInstance().setGoldCoinsCarry(gold);
		SYNEVAN.UserInfo.getInstance().setCrystals(crystal);
		tipsMgr.show("已为您成功充值" + amount + "元",null);
	}

	public void buyGoldError(JsonData data)
	{
		// Uses the error data's crystal field as the phone recharge amount.
		int rmb = ConvertUtil.ToInt32(data["crystal"]);
		rechargeMgr.doRecharge(Common.RECHARGE_PHONE,rmb,1);
	}

	public void reset()
	{
        // Only hides the panel. Grid rows and the init flag stay, so the next showIt reuses the
        // rows.
        this.gameObject.SetActive(false);
    }
}
