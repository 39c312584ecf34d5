/*
 * Runs a panel that moves gold between the coins a player carries and a bank store, with amounts
 * entered in units of ten thousand gold. The plus and minus buttons and typed input set lStoreIn
 * and lStoreOut, and those values decide whether the minus and submit buttons are enabled. storeIn
 * and storeOut check the amount against carried gold, stored gold and the bank limit, then send
 * message 3003 with the amount in gold and show the loading widget. Replies are queued by
 * dataCallback and handled one per frame in Update, which updates UserInfo, shows a tip and
 * refreshes the labels. Subscriptions are added in OnEnable and removed in OnDisable.
 */
using YZSocket;
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SYNEVAN
{
public class WalletInfoMgr : AbstractNetCallback
{
    public GameObject tipsWidget;
    public GameObject loadingWidget;
    public GameObject goldCoinsCarry;
    public GameObject goldCoinsStore;
    public GameObject inputStoreIn;
    public GameObject inputStoreOut;
    public GameObject recommandRechargeWidget;

    private Transform btnMinusStoreIn;  // 存入按钮的减号
    private Transform btnMinusStoreOut;  // 取出按钮的减号

    private Transform btnStoreIn;    // 存入按钮
    private Transform btnStoreOut;   // 取出按钮

    /// <summary>
    /// Label for the bank-limit text. Awake looks it up, and setLimitValue skips it when it is
    /// missing.
    /// </summary>
    private Transform labLimitValue;

    /// <summary>
    /// Stops addDelegate from subscribing twice and stops removeDelegate from unsubscribing
    /// handlers that were never added.
    /// </summary>
    bool    bInitDelegate   = false;

    /// <summary>
    /// dataCallback fills this queue, and Update takes one message off it per frame, so replies are
    /// processed inside Update rather than inside the network event.
    /// </summary>
    protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();

    // 存入、取出的 万金币数量
    long    lStoreIn    = 0;
    long    lStoreOut   = 0;

	// Use this for initialization
    void Awake()
    {
        // Paths are relative to this object. A child that is not found leaves its field null, and
        // the update*UI methods then skip it.
        btnMinusStoreIn = transform.FindChild("store_in/btnMinus");
        btnMinusStoreOut = transform.FindChild("store_out/btnMinus");
        btnStoreIn = transform.FindChild("btnInput");
        btnStoreOut = transform.FindChild("btnOutput");

        labLimitValue = transform.FindChild("wallet_bg/limitValue");

        if (loadingWidget == null || tipsWidget == null)
        {
            Debug.LogError("there are some object not to set");
        }
    }

    /// <summary>
    /// Called from OnEnable. It subscribes to connect, disconnect and store-gold replies only once
    /// per enable.
    /// </summary>
    void addDelegate()
    {
        if (!bInitDelegate)
        {
            YZSocket.Constant.callBack_Connect += connectCallback;
            YZSocket.Constant.callBack_Disconnect += disconnectCallback;
            initNetWork();
            sclient.CallBack_StoreGolds_Event += dataCallback;

            bInitDelegate = true;
        }
    }

    /// <summary>
    /// Called from OnDisable. After this, 3003 replies are no longer queued.
    /// </summary>
    void removeDelegate()
    {
        if (bInitDelegate)
        {
            YZSocket.Constant.callBack_Connect -= connectCallback;
            YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
            sclient.CallBack_StoreGolds_Event -= dataCallback;

            bInitDelegate = false;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Handles at most one queued message per frame, so any others wait for later frames.
        if (messageList.Count > 0)
        {
            YZSocket.Message oMsg = messageList[0];
            handleUIMessage(oMsg);
            messageList.Remove(oMsg);
        }
    }

    /// <summary>
    /// Only cid 3003 is handled. The loading widget is hidden after every such reply, whether or
    /// not it reports success.
    /// </summary>
    private void handleUIMessage(YZSocket.Message msg)
    {
        int nType = msg.cid;

        switch (nType)
        {
            case 3003:
                storeGoldCoinsCallback(msg.getJData());

                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A missing body or missing "code" returns without any tip. A code of 1 means success. Any
    /// other code shows the operation-failed tip.
    /// </summary>
    private void storeGoldCoinsCallback(JObject data)
    {
        JToken value;
        if (null == data  || !data.TryGetValue("code", out value))
        {
            return;
        }

        UserInfo userInfo = UserInfo.getInstance();
        TipsWidget tipsTool = tipsWidget.GetComponent<TipsWidget>();

        // int.Parse throws if "code" is not numeric.
        int nResult = int.Parse(value.ToString());
        if (nResult == 1)
        {
            if (data.TryGetValue("gold", out value))
            {
                long nNewStore = long.Parse(value.ToString());
                userInfo.modifyGoldCoinsStore(nNewStore);

                // The bank limit is held in units of ten thousand gold. For example, a limit of 50
                // becomes 500000, and with 120000 stored the remaining room is 380000.
                long nLimitValue = userInfo.getBankLimit() * 10000;
                long nGoldCoinsStore = userInfo.getGoldCoinsStore();
                long nRemainStore = nLimitValue - nGoldCoinsStore;

                // The sign of the returned "gold" picks the tip: a positive value means a deposit,
                // anything else a withdrawal, matching the signs that storeIn and storeOut send.
                if (nNewStore > 0)
                {
                    tipsTool.storeInSuccess(nRemainStore);
                }
                else
                {
                    tipsTool.storeOutSuccess(nRemainStore);
                }
            }

            // 更新钱包的携带数值
            if (data.TryGetValue("user", out value))
            {
                long goldCoins = value.Value<long>("gold");
                long crystals = value.Value<long>("crystal");
                long points = value.Value<long>("score");

                userInfo.setGoldCoinsCarry(goldCoins);
                userInfo.setCrystals(crystals);
                userInfo.setPoints(points);
            }

            // Refreshes the labels from UserInfo and sets both inputs back to zero after a
            // successful operation.
            initUIData();
            userInfo.waitForUpdateAllUserInfo();
        }
        else
        {
            if (tipsWidget != null)
            {
                tipsTool.operaterFailed();
            }
        }
    }

    public void setGoldCoinsCarry(long lGoldCoinsCarry)
    {
        if (goldCoinsCarry != null)
        {
            goldCoinsCarry.GetComponent<UILabel>().text = lGoldCoinsCarry.addUnit();
        }
    }

    public void setGoldCoinsStore(long lGoldCoinsStore)
    {
        if (goldCoinsStore != null)
        {
            goldCoinsStore.GetComponent<UILabel>().text = lGoldCoinsStore.addUnit();
        }
    }

    public void setLimitValue(long nLimitValue)
    {
        if (labLimitValue != null)
        {
            // Converts the limit to gold before formatting, so a limit of 50 is shown as 500000
            // passed through addUnit.
            labLimitValue.GetComponent<UILabel>().text = string.Format("钱包可存取的金币上限为：{0}", (nLimitValue * 10000).addUnit());
        }
    }

    /// <summary>
    /// Subscribes first, then fills the labels from UserInfo each time the panel is shown.
    /// </summary>
    void OnEnable()
    {
        addDelegate();

        initUIData();
    }

    private void initUIData()
    {
        UserInfo userInfo = UserInfo.getInstance();

        // 更新钱包的携带数值，存储数值，钱包存储上限
        setGoldCoinsCarry(userInfo.getGoldCoinsCarry());
        setGoldCoinsStore(userInfo.getGoldCoinsStore());
        setLimitValue(userInfo.getBankLimit());

        resetInput();
    }

    /// <summary>
    /// Hides the loading widget here because, once unsubscribed, a pending reply will never reach
    /// handleUIMessage to hide it.
    /// </summary>
    void OnDisable()
    {
        removeDelegate();

        if (loadingWidget != null)
        {
            loadingWidget.SetActive(false);
        }
    }

    /// <summary>
    /// Writes "0" both to the amount label and to its parent UIInput, then resets the counters and
    /// disables the minus and submit buttons.
    /// </summary>
    public void resetInput()
    {
        if (inputStoreIn != null)
        {
            inputStoreIn.GetComponent<UILabel>().text = "0";
            inputStoreIn.transform.parent.GetComponent<UIInput>().value = "0";
        }

        if (inputStoreOut != null)
        {
            inputStoreOut.GetComponent<UILabel>().text = "0";
            inputStoreOut.transform.parent.GetComponent<UIInput>().value = "0";
        }

        lStoreIn = 0;
        lStoreOut = 0;

        updateStoreInUI();
        updateStoreOutUI();
    }

    /// <summary>
    /// There is no upper bound here. The limit is checked only when storeIn submits.
    /// </summary>
    public void addStoreIn()
    {
        lStoreIn++;
        if (inputStoreIn != null)
        {
            inputStoreIn.GetComponent<UILabel>().text = lStoreIn.ToString();
            inputStoreIn.transform.parent.GetComponent<UIInput>().value = lStoreIn.ToString();
        }

        updateStoreInUI();
    }

    public void minusStoreIn()
    {
        // Keeps the count from going below zero. The minus button is also disabled at zero.
        if (lStoreIn > 0)
        {
            lStoreIn--;
        }

        if (inputStoreIn != null)
        {
            inputStoreIn.GetComponent<UILabel>().text = lStoreIn.ToString();
            inputStoreIn.transform.parent.GetComponent<UIInput>().value = lStoreIn.ToString();
        }

        updateStoreInUI();
    }

    public void addStoreOut()
    {
        lStoreOut++;
        if (inputStoreOut != null)
        {
            inputStoreOut.GetComponent<UILabel>().text = lStoreOut.ToString();
            inputStoreOut.transform.parent.GetComponent<UIInput>().value = lStoreOut.ToString();
        }


        updateStoreOutUI();
    }

    public void minusStoreOut()
    {
        if (lStoreOut > 0)
        {
            lStoreOut--;
        }

        if (inputStoreOut != null)
        {
            inputStoreOut.GetComponent<UILabel>().text = lStoreOut.ToString();
            inputStoreOut.transform.parent.GetComponent<UIInput>().value = lStoreOut.ToString();
        }

        updateStoreOutUI();
    }

    /// <summary>
    /// Reads the amount from the label text, and text that cannot be parsed becomes 0. A negative
    /// number resets the input to "0" while lStoreIn keeps the negative value, so the buttons stay
    /// disabled and storeIn returns early.
    /// </summary>
    public void storeInValueChange()
    {
        if (inputStoreIn != null)
        {
            if (!long.TryParse(inputStoreIn.GetComponent<UILabel>().text, out lStoreIn))
            {
                lStoreIn = 0;
            }

            if (lStoreIn < 0)
            {
                inputStoreIn.transform.parent.GetComponent<UIInput>().value = "0";
                inputStoreIn.transform.parent.GetComponent<UIInput>().defaultText = "0";
            }

            updateStoreInUI();
        }
    }

    public void storeOutValueChange()
    {
        if (inputStoreOut != null)
        {
            if (!long.TryParse(inputStoreOut.GetComponent<UILabel>().text, out lStoreOut))
            {
                lStoreOut = 0;
            }

            if (lStoreOut < 0)
            {
                inputStoreOut.transform.parent.GetComponent<UIInput>().value = "0";
                inputStoreOut.transform.parent.GetComponent<UIInput>().defaultText = "0";
            }

            updateStoreOutUI();
        }
    }

    /// <summary>
    /// The minus and deposit buttons are enabled only when the amount is above zero.
    /// </summary>
    void updateStoreInUI()
    {
        // 更新减号按钮的状态
        if (btnMinusStoreIn != null)
        {
            btnMinusStoreIn.GetComponent<UIButton>().isEnabled = (lStoreIn > 0);
        }

        // 更新存入按钮的状态
        if (btnStoreIn != null)
        {
            btnStoreIn.GetComponent<UIButton>().isEnabled = (lStoreIn > 0);
        }
    }

    void updateStoreOutUI()
    {
        // 更新减号按钮的状态
        if (btnMinusStoreOut != null)
        {
            btnMinusStoreOut.GetComponent<UIButton>().isEnabled = (lStoreOut > 0);
        }

        // 更新取出按钮的状态
        if (btnStoreOut != null)
        {
            btnStoreOut.GetComponent<UIButton>().isEnabled = (lStoreOut > 0);
        }
    }

    /// <summary>
    /// Sends the amount in gold, so lStoreIn = 3 sends 30000. The loading widget stays up until the
    /// reply is handled or the panel is disabled.
    /// </summary>
    public void storeIn()
    {
        if (lStoreIn <= 0)
        {
            return;
        }

        if (canExecuteStore(true))
        {
            Hashtable htData = new Hashtable();
            htData.Add("uid", UserInfo.getInstance().getUserId());
            htData.Add("gold", lStoreIn * 10000);
            sclient.send(3003, htData);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        else
        {
            // When the limit check fails, opens the recharge recommendation instead of sending
            // anything.
            if (recommandRechargeWidget != null)
            {
                RecommandRechargeWidget widget = recommandRechargeWidget.GetComponent<RecommandRechargeWidget>();
                widget.setDesc("存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。");

                recommandRechargeWidget.SetActive(true);
            }
        }
    }

    public void storeOut()
    {
        if (lStoreOut <= 0)
        {
            return;
        }

        if (canExecuteStore(false))
        {
            Hashtable htData = new Hashtable();
            htData.Add("uid", UserInfo.getInstance().getUserId());
            // Withdrawals are sent as negative gold, so lStoreOut = 2 sends -20000. The reply
            // handler reads this sign.
            htData.Add("gold", (-lStoreOut) * 10000);

            sclient.send(3003, htData);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }
        else
        {
            if (tipsWidget != null)
            {
                tipsWidget.GetComponent<TipsWidget>().storeOoutError();
            }
        }
    }

    // 检测当前存入金币的数量是否合法
    bool canExecuteStore(bool bStoreIn)
    {
        UserInfo userInfo = UserInfo.getInstance();
        long nLimitValue = userInfo.getBankLimit();
        long nGoldCoinsStore = userInfo.getGoldCoinsStore() / 10000;    // 从数据库中读出的数值单位是金币，需要转换为万金币
        long nGoldCoinsCarry = userInfo.getGoldCoinsCarry() / 10000;

        if (bStoreIn)
        {
            return lStoreIn <= nGoldCoinsCarry && lStoreIn <= nLimitValue - nGoldCoinsStore;
        }
        else
        {
            return lStoreOut <= nGoldCoinsStore;
        }
    }

    /// <summary>
    /// Network errors and connect or disconnect events cause no change to this panel.
    /// </summary>
    public override void netError()
    {
    }

    public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
    {
    }

    public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
    {
    }

    /// <summary>
    /// Only cid 3003 is queued, and other messages are ignored. The UI work happens later in
    /// Update.
    /// </summary>
    public void dataCallback(YZSocket.Message msg)
    {
        int nType = msg.cid;

        switch (nType)
        {
            case 3003:           // 存取金币的回调
            {
                messageList.Add(msg);
                break;
            }

        }
    }
}
}
