/*
 * Lets the user choose how many of one gift to sell and shows the gold they would fetch. The count
 * comes either from the text input, checked once it loses focus, or from the plus and minus
 * buttons. Either way it is kept within 0 and the owned count, which is read on every enable. Each
 * change updates the price and which buttons are enabled.
 */
using UnityEngine;
using LitJson;
using SYNEVAN;
using System;

public class giftScript : MonoBehaviour
{
    public UILabel lbl_num;
    public UILabel lbl_gold;
    public int giftId = 0;
    private UIButton btnAdd;
    private UIButton btnMinus;
    private UIButton btnSell;
    private UIInput inputNum;
    private int m_nMaxNum = 0;  //道具总数
    private int m_nGiftNum = 0;	 //道具数量
    private bool bInitControl = false;
    private bool bStartInput = false;

    void Start()
    {
    }

    /// <summary>
    /// Detects the frame in which the input loses selection: the flag is set while the input is
    /// selected, and the check runs once afterwards.
    /// </summary>
    void Update()
    {
        if (UICamera.selectedObject == inputNum.gameObject)
            bStartInput = true;
        else if (bStartInput)
        {
            bStartInput = false;
            verifyNum();
            setMoney(m_nGiftNum);
            updateItemState();
        }
    }

    void OnEnable()
    {
        // Controls are looked up only on the first enable, but the owned count is reread on every
        // enable.
        if (!bInitControl)
        {
            initControl();
            bInitControl = true;
        }
        getGiftNum();

        // 更新按钮状态
        updateItemState();
    }

    private void initControl()
    {
        btnAdd = Extends.findComponent<UIButton>(this.transform, "num_add");
        btnMinus = Extends.findComponent<UIButton>(this.transform, "num_minus");
        btnSell = Extends.findComponent<UIButton>(this.transform, "sell");
        inputNum = Extends.findComponent<UIInput>(this.transform, "num");
    }

    private void updateItemState()
    {
        btnAdd.isEnabled = (m_nGiftNum < m_nMaxNum);
        btnMinus.isEnabled = (m_nGiftNum > 0);
        btnSell.isEnabled = (m_nGiftNum > 0);
    }

    private void getGiftNum()
    {
        SYNEVAN.AssetsInfo assets = SYNEVAN.AssetsInfo.getInstance();
        m_nMaxNum = assets.getGiftNum(giftId);
    }

    private void verifyNum()
    {
        string str = inputNum.value;
        if (string.IsNullOrEmpty(str))
            inputNum.value = "0";
        // num stays -1 when parsing throws, so an unreadable entry falls through to 0 below.
        int num = -1;
        try
        {
            num = ConvertUtil.ToInt32(str);
        }
        catch (Exception e)
        {
            YZDebug.Log(e.ToString());
        }
        if (num < 0)
        {
            inputNum.value = "0";
            num = 0;
        }
        if (num > m_nMaxNum)
        {
            inputNum.value = ConvertUtil.ToString(m_nMaxNum);
            num = m_nMaxNum;
        }
        m_nGiftNum = num;
    }

    public void incr()
    {
        // The count is reread from the label. The label and price change only while the new value
        // stays within 0 and the maximum.
        m_nGiftNum = Convert.ToInt32(lbl_num.text);
        m_nGiftNum++;
        if (m_nGiftNum <= m_nMaxNum)
        {
            lbl_num.text = m_nGiftNum.ToString();
            setMoney(m_nGiftNum);
        }
        updateItemState();
    }

    public void decr()
    {
        m_nGiftNum = Convert.ToInt32(lbl_num.text);
        m_nGiftNum--;
        if (m_nGiftNum >= 0)
        {
            lbl_num.text = m_nGiftNum.ToString();
            setMoney(m_nGiftNum);
        }
        updateItemState();
    }

    private void setMoney(int num)
    {
        SYNEVAN.AssetsInfo assets = SYNEVAN.AssetsInfo.getInstance();
        long price = assets.getGiftPrice(giftId);

        int driverId = SYNEVAN.UserInfo.getInstance().getCurrentDriverSortID();
        int taxItem = 0;
        if (driverId > 0)
            taxItem = SYNEVAN.DriverInfo.getInstance().getDriverGiftTax(driverId);

        // Price is an 80% base rate plus the driver's tax, in thousandths. For example, 3 gifts
        // priced 1000 with tax 50 give 3*1000*850/1000 = 2550.
        lbl_gold.text = string.Format("{0}", (num * price * (800 + taxItem) / 1000).ToGold());
    }

    public void reset()
    {
        lbl_num.text = "0";
        lbl_gold.text = "0";
    }
}
