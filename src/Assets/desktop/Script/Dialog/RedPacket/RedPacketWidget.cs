/*
 * Lets the player send red packets by choosing a count and a total amount of gold. The +/- buttons
 * are clamped to limits taken from RedPacketMgr, or requested from the server while those limits
 * still equal a default value. Amounts are shown in units of m_nUnit gold and multiplied back when
 * sent. OnEnable looks up controls once, subscribes to clicks and to the send and parameter
 * replies, then runs initData. Every change passes through verifyRedPacketNum or verifyTotalGold,
 * which clamp the value, write the input field and refresh buttons through updateBtn.
 */
using UnityEngine;
using System.Collections;
using SYNEVAN;
using LitJson;

/// <summary>
/// 发红包界面
/// </summary>
public class RedPacketWidget : MonoBehaviour 
{
    UIButton            m_btnClose; //  关闭按钮
    UIButton            m_btnShowGainer; // 显示领取列表按钮
    UIButton            m_btnSendRedPacket; // 发红包按钮
    UIButton            m_btnRedPacketNumAdd; // 发红包数量“+”按钮
    UIButton            m_btnRedPacketNumMinus; // 发红包数量“-”按钮
    UIButton            m_btnTotalGoldAdd; // 发红包金额“+”按钮
    UIButton            m_btnTotalGoldMinus; // 发红包金额“-”按钮
    UIInput             m_iptRedPacketNum; //红包数量
    UIInput             m_iptTotalGold; //红包金额
    
    /// <summary>
    /// Count of packets to send. Its minimum and maximum are replaced by server values in the
    /// parameter callback.
    /// </summary>
    int                 m_nRedPacketNum     = 1;
    int                 m_nRedPacketMaxNum  = 100;
    int                 m_nRedPacketMinNum  = 1;
    int                 m_nRedPacketDelta   = 1;
    /// <summary>
    /// Total in units of m_nUnit, so the initial 10 sends 100000 gold. initData recomputes the
    /// maximum from the manager limit and the gold the player carries.
    /// </summary>
    long                m_nTotalGold        = 10;
    long                m_nTotalGoldMax     = 100000;
    long                m_nTotalGoldMin     = 10;
    long                m_nTotalGoldDelta   = 10;
    
    /// <summary>
    /// Gold per displayed unit. Each division by it truncates, so 1234567 carried gold gives 123
    /// units.
    /// </summary>
    int                 m_nUnit             = 10000;
    bool                m_bInitControl      = false;
    bool                m_bInitListener     = false;
    bool                m_bParamLoaded      = false;
    
    string[]            strTipsMsgArray = {"您的红包未发送出去，换个姿势再来一次！", "大家都在踊跃发红包中，您已进入排队行列。", "红包都发不出去了，只因你长得太帅~", "菊花突然一紧，红包又被你收回来了~", "您的红包被退回，是个男人就发个更大点的！"};
    
	public RedPacketWidget(){}
	
    /// <summary>
    /// 初始化控件
    /// </summary>
	void initControl()
	{
 	    if (m_bInitControl)
            return;
        
        m_bInitControl          = true;

        m_btnClose              = Extends.findComponent<UIButton>(transform, "widget/close");
        m_btnShowGainer         = Extends.findComponent<UIButton>(transform, "TopPanel/btnShowGainer");
        m_btnSendRedPacket      = Extends.findComponent<UIButton>(transform, "BottomPanel/btnSendRedPacket");
        m_btnRedPacketNumAdd    = Extends.findComponent<UIButton>(transform, "BottomPanel/RedPacketPanel/btnAdd");
        m_btnRedPacketNumMinus  = Extends.findComponent<UIButton>(transform, "BottomPanel/RedPacketPanel/btnMinus");
        m_btnTotalGoldAdd       = Extends.findComponent<UIButton>(transform, "BottomPanel/TotalPanel/btnAdd");
        m_btnTotalGoldMinus     = Extends.findComponent<UIButton>(transform, "BottomPanel/TotalPanel/btnMinus");
        m_iptRedPacketNum       = Extends.findComponent<UIInput>(transform, "BottomPanel/RedPacketPanel/inputNum");
        m_iptTotalGold          = Extends.findComponent<UIInput>(transform, "BottomPanel/TotalPanel/inputNum");
	}
    
    /// <summary>
    /// 添加监听事件
    /// </summary>
    void addListener()
    {
        if (m_bInitListener)
            return;

        m_bInitListener = true;

        UIEventListener.Get(m_btnClose.gameObject).onClick = onClickClose;
        UIEventListener.Get(m_btnShowGainer.gameObject).onClick = onClickShowGainer;
        UIEventListener.Get(m_btnSendRedPacket.gameObject).onClick = onClickSendRedPacket;
        UIEventListener.Get(m_btnRedPacketNumAdd.gameObject).onClick = onClickRedPacketNumAdd;
        UIEventListener.Get(m_btnRedPacketNumMinus.gameObject).onClick = onClickRedPacketNumMinus;
        UIEventListener.Get(m_btnTotalGoldAdd.gameObject).onClick = onClickTotalGoldAdd;
        UIEventListener.Get(m_btnTotalGoldMinus.gameObject).onClick = onClickTotalGoldMinus;

        NetworkMgr.addNetworkDelegate((int)CommandID.kSendRedPacket, sendRetPacketCallback);
        NetworkMgr.addNetworkDelegate((int)CommandID.kRedPacketParamList, getRedPacketParamListCallback);
    }
    
    /// <summary>
    /// 移除监听事件
    /// </summary>
    void removeListener()
    {
        m_bInitListener = false;

        UIEventListener.Get(m_btnClose.gameObject).onClick = null;
        UIEventListener.Get(m_btnShowGainer.gameObject).onClick = null;
        UIEventListener.Get(m_btnSendRedPacket.gameObject).onClick = null;
        UIEventListener.Get(m_btnRedPacketNumAdd.gameObject).onClick = null;
        UIEventListener.Get(m_btnRedPacketNumMinus.gameObject).onClick = null;
        UIEventListener.Get(m_btnTotalGoldAdd.gameObject).onClick = null;
        UIEventListener.Get(m_btnTotalGoldMinus.gameObject).onClick = null;

        NetworkMgr.removeNetworkDelegate((int)CommandID.kSendRedPacket, sendRetPacketCallback);
        NetworkMgr.removeNetworkDelegate((int)CommandID.kRedPacketParamList, getRedPacketParamListCallback);
    }
    
    /// <summary>
    /// 初始化数据
    /// </summary>
    void initData()
    {
        RedPacketMgr pMgr = RedPacketMgr.getInstance();
        // Requests parameters only while this component has not received them and at least one of
        // the manager's four limits still equals its default value. The callback sets
        // m_bParamLoaded and calls this method again.
        if (!m_bParamLoaded && (pMgr.m_nDefaultValue == pMgr.m_nMaxGold
            || pMgr.m_nDefaultValue == pMgr.m_nMinGold
            || pMgr.m_nDefaultValue == pMgr.m_nMaxNum
            || pMgr.m_nDefaultValue == pMgr.m_nMinNum))
        {// 默认值=当前最大值 || 默认值=当前最小值 || 默认值=当前最大值 || 默认值=当前最小值，获取发送红包最新参数。

            getRedPacketParamList();
            return ;
        }
        
        // The minimums used here are those last set by the parameter callback, or the field
        // initializers if it has not run.
        m_nTotalGold = m_nTotalGoldMin;
        m_nRedPacketNum = m_nRedPacketMinNum;
        
        // The upper bound is the smaller of the manager maximum and the carried gold, both in
        // units. A maximum of 1000000000 gold gives 100000 units, and carrying 1234567 gold lowers
        // it to 123.
        long nCoin              = SYNEVAN.UserInfo.getInstance().getGoldCoinsCarry() / m_nUnit;
        m_nTotalGoldMax         = RedPacketMgr.getInstance().m_nMaxGold / m_nUnit;
        if (nCoin < m_nTotalGoldMax)
        {
            m_nTotalGoldMax     = nCoin;
        }
        
        verifyRedPacketNum();
        verifyTotalGold();
    }
    
    /// <summary>
    /// 验证红包数量
    /// </summary>
    void verifyRedPacketNum()
    {
        if (m_nRedPacketNum < m_nRedPacketMinNum)
        {
            m_nRedPacketNum = m_nRedPacketMinNum;
        }
        else if (m_nRedPacketNum > m_nRedPacketMaxNum)
        {
            m_nRedPacketNum = m_nRedPacketMaxNum;
        }
        
        m_iptRedPacketNum.value = m_nRedPacketNum.ToString();

        updateBtn();
    }
    
    /// <summary>
    /// 验证红包总额
    /// </summary>
    void verifyTotalGold()
    {
        // When the player carries less than the minimum, the total is set below the minimum while
        // the field still shows the minimum. updateBtn then shows the toast and disables sending.
        // For example, with min 10 and 5 units carried, the total becomes 5 and the field shows
        // 10.
        if (m_nTotalGoldMax < m_nTotalGoldMin)
        {
            m_nTotalGold            = m_nTotalGoldMax;
            m_iptTotalGold.value    = m_nTotalGoldMin.ToString();
        }
        else 
        {
            if (m_nTotalGold < m_nTotalGoldMin)
            {
                m_nTotalGold        = m_nTotalGoldMin;
            }
            else if (m_nTotalGold > m_nTotalGoldMax)
            {
                m_nTotalGold        = m_nTotalGoldMax;
            }

            m_iptTotalGold.value    = m_nTotalGold.ToString();
        }
        
        updateBtn();
    }
    
    void onClickClose(GameObject go)
    {
        gameObject.SetActive(false);
    }
    
    void onClickShowGainer(GameObject go)
    {
        WidgetMgr.getInstance().showRedPacketGainerWidget();
    }
    
    void onClickSendRedPacket(GameObject go)
    {
        Hashtable table = new Hashtable();
        table.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
        // Converted back from units to gold, so 12 units sends 120000. The clamped fields are sent
        // without rereading the inputs.
        table.Add("totalgold", m_nTotalGold * m_nUnit);
        table.Add("num", m_nRedPacketNum);
        NetworkMgr.sendNetworkCmd((int)CommandID.kSendRedPacket, table);
        WidgetMgr.getInstance().showLoading(true);
    }
    
    void onClickRedPacketNumAdd(GameObject go)
    {
        m_nRedPacketNum += m_nRedPacketDelta;
        
        verifyRedPacketNum();
    }
    
    void onClickRedPacketNumMinus(GameObject go)
    {
        m_nRedPacketNum -= m_nRedPacketDelta;
        
        verifyRedPacketNum();
    }
    
    void onClickTotalGoldAdd(GameObject go)
    {
        m_nTotalGold += m_nTotalGoldDelta;
        
        verifyTotalGold();
    }
    
    void onClickTotalGoldMinus(GameObject go)
    {
        m_nTotalGold -= m_nTotalGoldDelta;
        
        verifyTotalGold();
    }
    
    void redPacketNumChange()
    {
        int nNum = 0;
        // A failed parse leaves 0, which verifyRedPacketNum raises to the minimum, so empty or
        // non-numeric text snaps back to the smallest count.
        int.TryParse(m_iptRedPacketNum.value, out nNum);
        
        m_nRedPacketNum = nNum;
        verifyRedPacketNum();
    }
    
    void totalGoldChange()
    {
        long nGold = 0;
        // As with the count, unparsable text becomes 0 and verifyTotalGold raises it to the
        // minimum, unless the maximum is below the minimum.
        long.TryParse(m_iptTotalGold.value, out nGold);
        
        m_nTotalGold = nGold;
        verifyTotalGold();
    }
    
    void redPacketNumInput()
    {
        // While a value is typed, the step buttons and sending are disabled. A later verify call
        // re-enables them through updateBtn.
        m_btnRedPacketNumAdd.isEnabled    = false;
        m_btnRedPacketNumMinus.isEnabled  = false;
        m_btnSendRedPacket.isEnabled      = false;
    }
    
    void totalGoldInput()
    {
        m_btnTotalGoldAdd.isEnabled   = false;
        m_btnTotalGoldMinus.isEnabled = false;
        m_btnSendRedPacket.isEnabled  = false;
    }
    
    void updateBtn()
    {
        // Each step button is enabled only while a step that way stays in range. With count 100
        // and max 100, only "-" works.
        m_btnRedPacketNumAdd.isEnabled      = m_nRedPacketNum < m_nRedPacketMaxNum ? true : false;
        m_btnRedPacketNumMinus.isEnabled    = m_nRedPacketNum > m_nRedPacketMinNum ? true : false;
        m_btnTotalGoldAdd.isEnabled         = true;
        m_btnTotalGoldAdd.isEnabled         = m_nTotalGold < m_nTotalGoldMax ? true : false;
        m_btnTotalGoldMinus.isEnabled       = m_nTotalGold > m_nTotalGoldMin ? true : false;
        
        // The toast repeats whenever updateBtn runs in this state, including every initData and
        // verify call.
        if (m_nTotalGold < m_nTotalGoldMin)
        {
            WidgetMgr.getInstance().showToastWidget("您的金币小于" + m_nTotalGoldMin + "万，不能发红包", true);
            m_btnSendRedPacket.isEnabled = false;
        }
        else
        {
            m_btnSendRedPacket.isEnabled = true;
        }
    }
    
    void sendRetPacketCallback(LitJson.JsonData data)
    {
        WidgetMgr.getInstance().showLoading(false);
        
        if (data == null || null == data["code"])
        {
            YZDebug.Log("RedPacketWidget's sendRetPacketCallback's data is null or code is null");
            return;
        }
            
        int nCode = Extends.getData<int>(data, "code");
        switch (nCode)
        {
            case 1: // 1 = 成功
                LitJson.JsonData dataUser = data["user"];
                // The reply's balances replace the local ones before initData, so the new gold
                // maximum reflects the gold just spent.
                if (dataUser != null)
                {
                    long uid         = Extends.getData<long>(dataUser, "uid");
                    long gold        = Extends.getData<long>(dataUser, "gold");
                    long crystal     = Extends.getData<long>(dataUser, "crystal");
                    long score       = Extends.getData<long>(dataUser, "score");
                    
                    SYNEVAN.UserInfo pInfo   = SYNEVAN.UserInfo.getInstance();
                    pInfo.setGoldCoinsCarry(gold);
                    pInfo.setCrystals(crystal);
                    pInfo.setPoints(score);
                }
                
                // Resets both values to their minimums for the next packet.
                initData();
                WidgetMgr.getInstance().showToastWidget("红包发送成功", true); 
                break;
            case -1506:
                // Code -1506 shows a random tip from strTipsMsgArray. Any other non-success code
                // is passed to the toast as a number.
                WidgetMgr.getInstance().showToastWidget(getTips(), true);
                break;
            default:
                WidgetMgr.getInstance().showToastWidget(nCode, true);
                break;
        }
    }
    
    /// <summary>
    /// 得到红包参数列表
    /// </summary>
    void getRedPacketParamList()
    {
        NetworkMgr.sendNetworkCmd((int)CommandID.kRedPacketParamList, null);
        WidgetMgr.getInstance().showLoading(true);
    }
    
    /// <summary>
    /// 得到红包参数列表回调
    /// </summary>
    /// <param name="data"></param>
    void getRedPacketParamListCallback(LitJson.JsonData data)
    {
        WidgetMgr.getInstance().showLoading(false);
        
        if (data == null || null == data["code"])
        {
            YZDebug.Log("RedPacketWidget's getRedPacketParamListCallback's data is null or code is null");
            return;
        }
        
        int nCode = Extends.getData<int>(data, "code");
        switch (nCode)
        {
            case 1: // 1 = 成功
                RedPacketMgr pMgr   = RedPacketMgr.getInstance();
                // Limits are stored on the manager in gold and converted to units locally. For
                // example, minSendGold 100000 gives a minimum of 10 units.
                pMgr.m_nMinGold     = Extends.getData<long>(data, "minSendGold");
                pMgr.m_nMaxGold     = Extends.getData<long>(data, "maxSendGold");
                pMgr.m_nMinNum      = Extends.getData<int>(data, "minSendNum");
                pMgr.m_nMaxNum      = Extends.getData<int>(data, "maxSendNum");
                
                m_nTotalGoldMax     = pMgr.m_nMaxGold / m_nUnit;
                m_nTotalGoldMin     = pMgr.m_nMinGold / m_nUnit;
                m_nRedPacketMaxNum  = pMgr.m_nMaxNum;
                m_nRedPacketMinNum  = pMgr.m_nMinNum;
                m_bParamLoaded      = true;

                // m_bParamLoaded is already set, so this call applies the new limits instead of
                // requesting again.
                initData();
                break;
            default:
                WidgetMgr.getInstance().showToastWidget(nCode, true);
                break;
        }
    }
    
    string getTips()
    {
        // The integer overload excludes the upper bound, so the index is valid whenever the array
        // has entries. With an empty array it returns 0 and the length check yields an empty
        // string.
        int nIndex = UnityEngine.Random.Range(0, strTipsMsgArray.Length);
        if (strTipsMsgArray.Length <= 0 || nIndex > strTipsMsgArray.Length - 1)
        {
            return string.Empty;
        }
        else
        {  
            return strTipsMsgArray[nIndex];
        }
    }
    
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
}
