/*
 * Plays table animations on child objects found by path and hands control back to the game through
 * callbacks. Methods that take a callback route it through after, which calls it at once for
 * background messages or an inactive object, and otherwise waits the animation's fixed duration in
 * a coroutine. Chips live as child sprites of the chips object: bets add them, and wins and
 * clearChips remove them. Every public entry point calls initControl first, so it can be used
 * before Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 牌局动画: 进房提示, 下注筹码, 发牌, 比牌, 全押, 赢家收筹码, 勋章, 升级与各种提示.
/// 动画结束后用回调把数据交还牌局, 后台消息不播动画直接回调.
/// </summary>
public class CardAnimScript : MonoBehaviour
{
    /// <summary>
    /// Receives the same JsonData that was passed into the animation, so the game can go on
    /// processing that message.
    /// </summary>
    public delegate void CallBack_anim_Delegate(JsonData data);

    public GameScript game;
    public GameObject waitUser;             //比赛场等待玩家提示

    private PlayPokerScript pokerMgr;       //发牌
    private Transform tfDeck;               //未发的牌
    private GameObject goChips;             //桌上的筹码
    private GameObject goJoinRoom;          //进房间提示
    private UILabel labJoinRoom;
    private UISprite imgJoinDriver;
    private UILabel labWaitUser;
    private GameObject goTips;              //比牌提示
    private UILabel labTips;
    private GameObject goCompare;           //比牌动画
    private UILabel labCompare;
    private GameObject goBetsAll;           //全押动画
    private GameObject goLevelUp;           //升级动画
    private GameObject goMedal;             //勋章动画

    /// <summary>
    /// Guards initControl so the lookups below happen only once.
    /// </summary>
    private bool bInitControl = false;

    /// <summary>
    /// Durations are in seconds. WIN_CHIPS_TIME is longer than CHIP_TIME, so the chips reach the
    /// winner before they are cleared.
    /// </summary>
    private const float JOIN_ROOM_TIME = 3f;
    private const float TIPS_TIME = 2f;
    private const float COMPARE_TIME = 2f;
    private const float BETS_ALL_TIME = 1.5f;
    private const float CHIP_TIME = 0.3f;
    private const float WIN_CHIPS_TIME = 0.8f;
    private const float MEDAL_TIME = 1.5f;
    private const float LEVEL_UP_TIME = 2f;

    void Awake()
    {
        initControl();
    }

    private void initControl()
    {
        if (bInitControl)
        {
            return;
        }
        bInitControl = true;

        pokerMgr = transform.findScript<PlayPokerScript>("playPoker");
        tfDeck = transform.Find("playPoker/cards");
        goChips = transform.findGameObject("chips");
        goJoinRoom = transform.findGameObject("joinRoom");
        labJoinRoom = transform.findComponent<UILabel>("joinRoom/title");
        imgJoinDriver = transform.findComponent<UISprite>("joinRoom/driver");
        // waitUser is an inspector field and must be assigned, or this lookup throws.
        labWaitUser = waitUser.transform.findComponent<UILabel>("label");
        goTips = transform.findGameObject("tips");
        labTips = transform.findComponent<UILabel>("tips/label");
        goCompare = transform.findGameObject("compare");
        labCompare = transform.findComponent<UILabel>("compare/label");
        goBetsAll = transform.findGameObject("betsAll");
        goLevelUp = transform.findGameObject("levelUp");
        goMedal = transform.findGameObject("medal");

        // All overlays start hidden, and each one is shown only by its own method.
        goJoinRoom.SetActive(false);
        goTips.SetActive(false);
        goCompare.SetActive(false);
        goBetsAll.SetActive(false);
        goLevelUp.SetActive(false);
        goMedal.SetActive(false);
    }

    /// <summary>
    /// 等待后回调, 后台消息立即回调
    /// </summary>
    private void after(float fSeconds, CallBack_anim_Delegate cb, JsonData data, bool isBackgroundMsg)
    {
        // Coroutines cannot be started on an inactive object, so in that case the callback also
        // runs at once and the game is not left waiting.
        if (isBackgroundMsg || !gameObject.activeInHierarchy)
        {
            if (cb != null)
            {
                cb(data);
            }
            return;
        }
        StartCoroutine(doAfter(fSeconds, cb, data));
    }

    private IEnumerator doAfter(float fSeconds, CallBack_anim_Delegate cb, JsonData data)
    {
        // If the object is deactivated during the wait, the coroutine stops and the callback is
        // not called.
        yield return new WaitForSeconds(fSeconds);
        if (cb != null)
        {
            cb(data);
        }
    }

    private Vector3 seatPosition(int idx)
    {
        // Out-of-range indices and a missing game fall back to Vector3.zero; for example, index 6
        // with six seats returns Vector3.zero.
        if (game != null && idx >= 0 && idx < game.users.Length)
        {
            return game.users[idx].transform.localPosition;
        }
        return Vector3.zero;
    }

    #region 进房间

    private string m_strJoinTitle = string.Empty;
    private int m_nJoinDriver;

    public void joinRoom(string title, int driverIndex)
    {
        joinRoom(title, driverIndex, 0f);
    }

    /// <summary>
    /// 玩家进房间提示(带座驾)
    /// </summary>
    public void joinRoom(string title, int driverIndex, float delay)
    {
        initControl();
        m_strJoinTitle = title;
        m_nJoinDriver = driverIndex;
        // Cancelling the pending calls lets a newer arrival replace an older one. With a delay of
        // 1, the notice shows at 1 s and hides at 4 s.
        CancelInvoke("showJoinRoom");
        CancelInvoke("hideJoinRoom");
        Invoke("showJoinRoom", delay);
        Invoke("hideJoinRoom", delay + JOIN_ROOM_TIME);
    }

    public void showJoinRoom()
    {
        labJoinRoom.text = m_strJoinTitle + " 进入房间";
        // A driver index of 0 or below hides the vehicle icon; for example, 3 selects sprite
        // driver3.
        imgJoinDriver.gameObject.SetActive(m_nJoinDriver > 0);
        imgJoinDriver.spriteName = "driver" + m_nJoinDriver;
        goJoinRoom.SetActive(true);
    }

    public void hideJoinRoom()
    {
        goJoinRoom.SetActive(false);
    }

    #endregion

    #region 提示

    /// <summary>
    /// 比赛场: 还差几人开赛
    /// </summary>
    public void showWaitTips(int nCount)
    {
        initControl();
        labWaitUser.text = string.Format("还差{0}人开始比赛", nCount);
        // A count of 0 or less hides the notice.
        waitUser.SetActive(nCount > 0);
    }

    public void showCanCompareTips()
    {
        showTips("可以比牌了");
    }

    public void showAutoCompareTips()
    {
        showTips("达到最大轮数, 自动比牌");
    }

    private void showTips(string strTips)
    {
        initControl();
        labTips.text = strTips;
        goTips.SetActive(true);
        // The hide timer restarts, so the latest tip always stays the full 2 seconds.
        CancelInvoke("hideTips");
        Invoke("hideTips", TIPS_TIME);
    }

    public void hideTips()
    {
        goTips.SetActive(false);
    }

    public void levelUp()
    {
        initControl();
        goLevelUp.SetActive(true);
        CancelInvoke("hideLevelUp");
        Invoke("hideLevelUp", LEVEL_UP_TIME);
    }

    public void hideLevelUp()
    {
        goLevelUp.SetActive(false);
    }

    #endregion

    #region 筹码

    /// <summary>
    /// 下注: 一枚筹码从座位飞到桌上
    /// </summary>
    public void addBets(int userIdx, long gold, bool isBackgroundMsg)
    {
        initControl();
        // Amounts of zero or less add no chip.
        if (gold <= 0)
        {
            return;
        }
        // The sprite name carries the amount; for example, 500 gives chip_500.
        UISprite chip = NGUITools.AddSprite(goChips, null, "chip_" + gold);
        chip.name = "chip_" + gold;
        // Background messages only record the chip, with no flight from the seat.
        if (isBackgroundMsg)
        {
            return;
        }
        chip.transform.localPosition = seatPosition(userIdx);
        TweenPosition.Begin(chip.gameObject, CHIP_TIME, Vector3.zero).PlayForward();
    }

    /// <summary>
    /// 全押: 筹码与全押动画, 完成后回调
    /// </summary>
    public void addAllBets(GameUserScript user, long gold, JsonData data, CallBack_anim_Delegate cb, bool isBackgroundMsg)
    {
        initControl();
        addBets(user.user_idx, gold, isBackgroundMsg);
        if (!isBackgroundMsg)
        {
            goBetsAll.SetActive(true);
        }
        // The overlay is hidden inside the callback wrapper, so it is also reset when the delay is
        // skipped.
        after(BETS_ALL_TIME, (JsonData d) =>
        {
            goBetsAll.SetActive(false);
            if (cb != null)
            {
                cb(d);
            }
        }, data, isBackgroundMsg);
    }

    /// <summary>
    /// 赢家收走桌上的筹码, 完成后回调
    /// </summary>
    public void doWinChipsAnim(int winIdx, JsonData data, CallBack_anim_Delegate cb, bool isBackgroundMsg)
    {
        initControl();
        if (!isBackgroundMsg)
        {
            Vector3 pos = seatPosition(winIdx);
            // Each chip flies to the winner's seat in 0.3 s, while clearing waits 0.8 s.
            foreach (Transform chip in goChips.transform)
            {
                TweenPosition.Begin(chip.gameObject, CHIP_TIME, pos).PlayForward();
            }
        }
        after(WIN_CHIPS_TIME, (JsonData d) =>
        {
            // Chips are cleared before the game callback, so the table is empty when the game
            // continues.
            clearChips();
            if (cb != null)
            {
                cb(d);
            }
        }, data, isBackgroundMsg);
    }

    /// <summary>
    /// 比赛场一局结束: 桌上的筹码归赢家
    /// </summary>
    public void moveWin(bool isBackgroundMsg)
    {
        if (isBackgroundMsg)
        {
            clearChips();
            return;
        }
        // There is no tween here: the chips simply disappear after the delay, and no data is
        // passed.
        after(WIN_CHIPS_TIME, (JsonData d) => clearChips(), null, false);
    }

    public void clearChips()
    {
        initControl();
        foreach (Transform chip in goChips.transform)
        {
            // Destroy only takes effect at the end of the frame, so DetachChildren is needed to
            // empty the chips object at once for chips added in the same frame.
            Destroy(chip.gameObject);
        }
        goChips.transform.DetachChildren();
    }

    #endregion

    #region 发牌

    /// <summary>
    /// 重连时直接摆好牌
    /// </summary>
    public void sendCards(GameUserScript[] users)
    {
        // Passes true as the background flag, with null data and a null callback.
        sendCards(users, null, null, true);
    }

    public void sendCards(GameUserScript[] users, JsonData data, CallBack_anim_Delegate cb, bool isBackgroundMsg)
    {
        initControl();
        pokerMgr.sendCard(users, data, cb, isBackgroundMsg);
    }

    /// <summary>
    /// 收回所有牌, 等下局再发
    /// </summary>
    public void resetCards()
    {
        initControl();
        foreach (Transform card in pokerMgr.cards)
        {
            // Each card goes back under the deck at its origin and shows its back.
            card.parent = tfDeck;
            card.localPosition = Vector3.zero;
            card.GetComponent<UISprite>().spriteName = "poker_bg";
        }
        // The poker manager object is then hidden, with all its cards left active under it.
        pokerMgr.allCards.SetActive(true);
        pokerMgr.gameObject.SetActive(false);
    }

    #endregion

    #region 比牌

    /// <summary>
    /// 比牌动画, 完成后回调
    /// </summary>
    public void compareCard(GameUserScript user, GameUserScript targetUser, JsonData data, CallBack_anim_Delegate cb, bool isBackgroundMsg)
    {
        initControl();
        if (!isBackgroundMsg)
        {
            // The label reads, for example, "A VS B", built from the two players' name labels.
            labCompare.text = user.lbl_name.text + " VS " + targetUser.lbl_name.text;
            goCompare.SetActive(true);
        }
        after(COMPARE_TIME, (JsonData d) =>
        {
            goCompare.SetActive(false);
            if (cb != null)
            {
                cb(d);
            }
        }, data, isBackgroundMsg);
    }

    #endregion

    #region 勋章

    /// <summary>
    /// 获得勋章: 勋章在玩家座位上浮起后消失
    /// </summary>
    public void doGetMedalAnim(List<GetMedalInfo> medalList)
    {
        initControl();
        foreach (GetMedalInfo info in medalList)
        {
            // Each medal sprite is named "medal" plus its type, rises 100 units over 1.5 s and is
            // destroyed when the rise ends.
            UISprite medal = NGUITools.AddSprite(goMedal, null, "medal" + info.medalType);
            medal.transform.localPosition = info.userPos;
            TweenPosition.Begin(medal.gameObject, MEDAL_TIME, info.userPos + new Vector3(0f, 100f, 0f)).PlayForward();
            Destroy(medal.gameObject, MEDAL_TIME);
        }
        // The container stays active afterwards; only the medal sprites are removed.
        goMedal.SetActive(true);
    }

    #endregion
}
