/*
 * Shows a gift panel in one of two views: a choose view, used for giving or for making friends,
 * and a sell view. showForMakeFriends and showForGive record the mode and open the choose view,
 * hiding the special gifts in friend mode. The id of a clicked gift is read from its object name
 * and passed to callback together with that mode. The sell view resets every sell item and passes
 * a label's quantity to sell_callback.
 */
using System;
using UnityEngine;

public class GiftWidgetScript : MonoBehaviour
{
    public delegate void CallBack_choose_Delegate(string strGiftID, bool bMakeFriends);
    public delegate void CallBack_sell_Delegate(string strGiftID,int num);
    public CallBack_choose_Delegate callback;
    public CallBack_sell_Delegate sell_callback;
    public UIGrid grid;
    public GameObject sellPanel;
    public GameObject choosePanel;
    public GameObject[] badGifts;  //只有特殊道具(赠送时使用)
    private bool bMakeFriends;
    public giftScript[] sellGifts;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /**
     * 界面要显示的样子用于交友
     */
    public void showForMakeFriends()
    {
        bMakeFriends = true;
        showIt(false);
    }
    /**
     * 界面要显示的样子用于送礼
     */
    public void showForGive()
    {
        bMakeFriends = false;
        showIt(true);
    }
    /**
     * 赠送界面
     * showBad 是否显示特殊道具
     */
    public void showIt(bool showBad)
    {
        foreach (GameObject g in badGifts)
        {
            g.SetActive(showBad);
        }
        choosePanel.SetActive(true);
        sellPanel.SetActive(false);
        gameObject.SetActive(true);
        // Reposition lays the grid out again after the special gifts have been shown or hidden.
        grid.Reposition();
    }

    /**
     * 销售界面
     */
    public void showSell()
    {
        for (int i = 0; i < sellGifts.Length; i++)
        {
            sellGifts[i].reset();
        }
        choosePanel.SetActive(false);
        sellPanel.SetActive(true);
        gameObject.SetActive(true);
    }

    public void click_choosed_callback(GameObject o)
    {
        // An object named "gift12" yields the id "12"; the panel hides before the callback runs.
        string id = o.name.Replace("gift", string.Empty);
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback(id,bMakeFriends);
        }
    }

    public void click_sell_callback(GameObject o)
    {
        UILabel lbl = o.GetComponent<UILabel>();
        string id = lbl.name.Replace("num_", string.Empty);
        // The label text must be numeric or Convert.ToInt32 throws; a quantity of zero is ignored.
        int num = Convert.ToInt32(lbl.text);
        if (num > 0 && sell_callback != null)
        {
            sell_callback(id, num);
        }
    }

    public void hidden()
    {
        this.gameObject.SetActive(false);
    }

    public void reset()
    {
        gameObject.SetActive(false);
    }
}
