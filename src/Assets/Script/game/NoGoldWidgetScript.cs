/*
 * Shows a low-gold or bankrupt notice and sends the player to recharge on confirm. The text
 * depends on hasGold and on whether gameScript.RoomId is 3. Start wires the OK button to ok, which
 * hides the dialog. When RoomId is 3, ok passes a new GameObject named "amount_10" to the phone
 * recharge handler; otherwise it opens the recharge widget.
 */
using UnityEngine;

public class NoGoldWidgetScript : MonoBehaviour
{

    public UILabel lbl;
    public UIButton btnOk;

    public GoldmineWidgetScript goldmineWidget;
    public rechargeWidgetScript rechargeWidget;
    public GameScript gameScript;
    // Use this for initialization
    void Start()
    {
        EventDelegate o = new EventDelegate(this, "ok");
        btnOk.onClick.Add(o);
    }

    // Update is called once per frame
    void Update()

    {

    }

    public void showIt(bool hasGold)
    {
        if (hasGold)
        {
            if (gameScript.RoomId == 3)
            {
                lbl.text = string.Format("您的金币不足,很快面临破产,充值100000金币,打个漂亮的翻身仗!");
            }
            else
            {

                lbl.text = string.Format("您的金币不足,很快面临破产,人有多大胆,地有多大产,再来点儿金币吗?");
            }
        }
        else
        {
            if (gameScript.RoomId == 3)
            {
                lbl.text = string.Format("抱歉,您已经破产了,充值100000金币,打个漂亮的翻身仗!");
            }
            else
            {
                lbl.text = string.Format("抱歉,您已经破产了,人有多大胆,地有多大产,再来点儿金币吗?");
            }
        }
        gameObject.SetActive(true);
    }

    public void reset()
    {
        gameObject.SetActive(false);
    }


    private void ok()
    {
        gameObject.SetActive(false);
        // With no recharge widget assigned, OK only closes the dialog.
        if (rechargeWidget == null)
        {
            return;
        }
        if (gameScript.RoomId == 3)
        {
            GameObject goAmount = new GameObject();
            goAmount.name = "amount_10";
            rechargeWidget.click_phone_recharge_callBack(goAmount);
        }
        else
        {
            rechargeWidget.showIt();
        }
    }
}
