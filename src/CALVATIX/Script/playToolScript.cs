/*
 * Drives the in-game action bar: play buttons shown during the local turn, hold buttons shown
 * otherwise, and a box of bet chips labelled by setBets. Button state is shown by swapping 0 and 1
 * in each button's child sprite name. Picking a chip clears the game's IsMyRound flag and sends a
 * bets request. A buy animation replays ten seconds after each run.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class playToolScript : MonoBehaviour
{

    public UIButton[] playBtn;
    public UIButton[] holdBtn;
    public UIPanel betBox;
    public UISprite[] betsBtn;
    public UIGrid grid;
    public TweenRotation buyAnim;

    JsonData betsArr;
    public GameScript game;
    private bool bShowBetsAllBtn = true;

    void Awake()
    {
    }
    void Start()
    {
        // onBuyAnimFinish schedules this again, so the animation loops with a ten-second gap after
        // each run.
        Invoke("startBuyAnim", 10f);
    }

    public void setShowBetsAllBtn(bool show)
    {
        bShowBetsAllBtn = show;
    }

    void startBuyAnim()
    {
        buyAnim.GetComponent<UISprite>().show();
        buyAnim.ResetToBeginning();
        buyAnim.PlayForward();
    }

    public void onBuyAnimFinish()
    {
        buyAnim.GetComponent<UISprite>().hidden();
        Invoke("startBuyAnim", 10f);
    }

    public void setBets(JsonData bets)
    {
        betsArr = bets;
        int i = 0;
        int l = bets.Count;
        for (; i < l; i++)
        {
            // Sprite names follow each bet's JSON text, so a bet of 500 uses chip_500. betsBtn
            // needs at least as many entries as bets.
            string spriteName = "chip_" + bets[i].ToJson();
            betsBtn[i].spriteName = spriteName;
            betsBtn[i].GetComponent<UIButton>().normalSprite = spriteName;
        }
    }

    public long getIndexBets(int idx)
    {
        if (betsArr.Count > idx)
        {
            return ConvertUtil.ToInt64(betsArr[idx]);
        }
        return 0;
    }

    public void updateBetsIdx(int oldidx, int idx)
    {
        // Disables every chip from oldidx to idx inclusive. Reaching index 4 also disables play
        // button 2.
        for (int i = oldidx; i <= idx; i++)
        {
            betsBtn[i].GetComponent<UIButton>().isEnabled = false;
        }
        if (idx == 4)
        {
            enabledPlayBtn(2, false);
        }
    }

    public void hiddenAll()
    {
        foreach (UIButton btn in playBtn)
        {
            btn.gameObject.SetActive(false);
        }
        foreach (UIButton btn in holdBtn)
        {
            btn.gameObject.SetActive(false);
        }
    }

    public void showReadyTools(bool show)
    {
        enabledBtn(holdBtn[0], show);
        // Always switches to the hold row, whatever show is. show only sets hold button 0.
        toogleTools(false);
    }

    void toogleTools(bool show)
    {
        int l = playBtn.Length;
        for (int i = 0; i < l; i++)
        {
            // When bShowBetsAllBtn is false, play button 0 keeps whatever visibility it already
            // had.
            if (i != 0 || bShowBetsAllBtn)
                playBtn[i].gameObject.SetActive(show);
        }
        l = holdBtn.Length;
        for (int i = 0; i < l; i++)
        {
            holdBtn[i].gameObject.SetActive(!show);
        }
        grid.Reposition();
    }

    public void enabledPlayBtn(int idx, bool enabled)
    {
        enabledBtn(playBtn[idx], enabled);
    }

    public void enabledHoldBtn(int idx, bool enabled)
    {
        if (holdBtn.Length > idx)
        {
            enabledBtn(holdBtn[idx], enabled);
        }
    }

    public void enabledBtn(UIButton button, bool enabled)
    {
        UISprite sp = button.transform.GetChild(0).GetComponent<UISprite>();
        button.isEnabled = enabled;
        if (enabled)
        {
            // Enabling turns every 0 into 1 and disabling turns every 1 into 0, so btn_0 and btn_1
            // swap.
            sp.spriteName = sp.spriteName.Replace("0", "1");
        }
        else {
            sp.spriteName = sp.spriteName.Replace("1", "0");
        }
    }

    public void showPlayTools(bool show)
    {
        toogleTools(show);
        if (show)
        {
            enabledBtn(playBtn[0], false);
            enabledBtn(playBtn[1], false);
            enabledBtn(playBtn[2], false);
            enabledBtn(playBtn[3], true);
            enabledBtn(playBtn[4], false);
            enabledBtn(playBtn[5], true);
            foreach (UISprite sp in betsBtn)
            {
                sp.GetComponent<UIButton>().isEnabled = true;
                // After the loop, the first chip is disabled and all the others are enabled.
                betsBtn[0].GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    public void showBetsBox()
    {
        betBox.gameObject.SetActive(true);
    }

    void Update()
    {
    }

    public void ClickBetsCallBack(GameObject obj)
    {
        if (obj.name.Equals("close"))
        {
            betBox.gameObject.SetActive(false);
        }
        else
        {
            // Chip objects are named btn_N, so btn_3 sends idx 3.
            int idx = System.Convert.ToInt32(obj.name.Replace("btn_", string.Empty));
            betBox.gameObject.SetActive(false);
            game.IsMyRound = false;
            System.Collections.Hashtable data = new System.Collections.Hashtable();
            data.Add("idx", idx);
            game.send((int)YZSocket.Constant.GameCid.bets_game_10010, data);
        }
    }

    public void hiddenReplaceBtn()
    {
        if (holdBtn.Length > 1)
        {
            holdBtn[1].gameObject.SetActive(false);
            // Shrinking the array stops later toogleTools calls from showing the removed button
            // again, and makes enabledHoldBtn(1) do nothing.
            holdBtn = new UIButton[] { holdBtn[0] };
        }
        grid.Reposition();
    }
}
