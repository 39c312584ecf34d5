/*
 * Requests a player's profile with command 3014 and shows the popup when the matching reply
 * reaches showWin. The buttons open the gift picker in friend, give or sell mode. The picker's
 * callbacks come back here, build the request and send it through net. Replies to those commands
 * arrive in addFriends, sendGift and sellGift, which all use showResult.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using SYNEVAN;

/// <summary>
/// 牌局中点玩家头像弹出的玩家信息: 对别人送礼交友, 卖自己的礼物, 以及它们的结果
/// </summary>
public class userWidgetScript : MonoBehaviour
{
    public GameDataReciver net;
    public GiftWidgetScript giftMgr;        //选礼物 / 卖礼物
    public UILabel lbl_name;
    public UILabel lbl_gold;
    public UILabel lbl_vip;

    /// <summary>
    /// UID of the player last requested; replies for any other UID are ignored.
    /// </summary>
    private int m_nUid;
    private GameObject btnFriend;
    private GameObject btnGift;
    private GameObject btnSell;
    private bool bInitControl = false;

    /// <summary>
    /// This is wired lazily on the first valid reply, so the gift picker's callbacks point here
    /// only after a popup has been shown.
    /// </summary>
    private void initControl()
    {
        if (bInitControl)
        {
            return;
        }
        bInitControl = true;
        btnFriend = transform.findGameObject("btnFriend");
        btnGift = transform.findGameObject("btnGift");
        btnSell = transform.findGameObject("btnSell");
        UIEventListener.Get(btnFriend).onClick = (GameObject go) => giftMgr.showForMakeFriends();
        UIEventListener.Get(btnGift).onClick = (GameObject go) => giftMgr.showForGive();
        UIEventListener.Get(btnSell).onClick = (GameObject go) => giftMgr.showSell();
        giftMgr.callback = chooseGift;
        giftMgr.sell_callback = sellGift;
    }

    /// <summary>
    /// 查看玩家信息(3014)
    /// </summary>
    public void showIt(int uid)
    {
        m_nUid = uid;
        Hashtable req = new Hashtable();
        req.Add("userid", uid);
        net.send(3014, req);
    }

    /// <summary>
    /// 玩家信息返回, 显示弹框
    /// </summary>
    public void showWin(JsonData data)
    {
        if (ConvertUtil.ToInt32(data["code"]) != 1 || data["result"] == null)
        {
            return;
        }
        JsonData user = data["result"];
        UserVo vo = UserInfo.parseUserVo(user);
        // Drops late replies for a player other than the one last requested.
        if (vo.m_nUID != m_nUid)
        {
            return;
        }
        lbl_name.text = vo.m_strName.addColorTag(vo.m_strNameColor);
        lbl_gold.text = user.getData<long>("gold").ToGold();
        lbl_vip.text = "VIP" + user.getData<int>("viplevel");
        initControl();
        // Your own profile shows only the sell button; other players show the friend and gift
        // buttons.
        bool self = m_nUid == UserInfo.getInstance().getUserId();
        btnFriend.SetActive(!self);
        btnGift.SetActive(!self);
        btnSell.SetActive(self);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 选了礼物: 送礼加好友(2002)或送礼(3013)
    /// </summary>
    private void chooseGift(string strGiftId, bool bMakeFriends)
    {
        Hashtable req = new Hashtable();
        if (bMakeFriends)
        {
            // The sender's UID is added only for the friend request.
            req.Add("uid", UserInfo.getInstance().getUserId());
        }
        req.Add("fuid", m_nUid);
        // The gift ID must be a numeric string, or Convert.ToInt32 throws.
        req.Add("giftid", System.Convert.ToInt32(strGiftId));
        net.send(bMakeFriends ? 2002 : 3013, req);
    }

    /// <summary>
    /// 卖礼物(3005)
    /// </summary>
    private void sellGift(string strGiftId, int nNum)
    {
        Hashtable req = new Hashtable();
        req.Add("giftid", System.Convert.ToInt32(strGiftId));
        req.Add("num", nNum);
        net.send(3005, req);
    }

    /// <summary>
    /// 加好友的结果(2002)
    /// </summary>
    public void addFriends(JsonData data)
    {
        showResult(data, "好友申请已发出");
    }

    /// <summary>
    /// 送礼的结果(3013)
    /// </summary>
    public void sendGift(JsonData data)
    {
        showResult(data, "赠送成功");
    }

    /// <summary>
    /// 卖礼物的结果(3005)
    /// </summary>
    public void sellGift(JsonData data)
    {
        showResult(data, "出售成功");
    }

    /// <summary>
    /// 成功时更新自己的金币并提示, 失败时提示原因
    /// </summary>
    private void showResult(JsonData data, string strOK)
    {
        int code = ConvertUtil.ToInt32(data["code"]);
        // Any code other than 1 is shown as the error text for that code, and the user data is not
        // applied.
        if (code != 1)
        {
            TipsWidget.showTip(InfoMgr.getInstance().getErrorInfo(code));
            return;
        }
        // On success, the user data in the reply, if present, refreshes the cached user before the
        // tip appears.
        if (data["user"] != null)
        {
            UserInfo.getInstance().updateUserInfoByJson(data["user"]);
        }
        TipsWidget.showTip(strOK);
    }

    public void reset()
    {
        gameObject.SetActive(false);
    }
}
