/*
 * Fills one result row from the player's JSON and activates it.
 */
using System.Collections;
using UnityEngine;
using LitJson;

/// <summary>
/// 结算窗口中的一行玩家: 昵称, 输赢金币, 牌(自己和比过牌的才亮出)
/// </summary>
public class winUserScript : MonoBehaviour
{
    public UILabel lbl_name;
    public UILabel lbl_gold;
    public GameObject winFlag;

    public void setUserInfo(JsonData user, ArrayList showCardList, bool isWin)
    {
        gameObject.SetActive(true);
        int uuid = ConvertUtil.ToInt32(user["uuid"]);
        lbl_name.text = ConvertUtil.ToString(user["nickname"]);
        long bets = ConvertUtil.ToInt64(user["bets"]);
        // Winnings get a leading plus before the ToGold text, for example bets 500; zero and
        // losses get none.
        lbl_gold.text = (bets > 0 ? "+" : string.Empty) + bets.ToGold();
        winFlag.SetActive(isWin);

        // Cards are shown only for the local user or a UID in showCardList. Otherwise, or when
        // fewer cards came, the three slots card_0 to card_2 show the back.
        bool show = uuid == SYNEVAN.UserInfo.getInstance().getUserId() || showCardList.Contains(uuid);
        JsonData cards = user["cards"];
        for (int i = 0; i < 3; i++)
        {
            UISprite card = transform.findComponent<UISprite>("card_" + i);
            card.spriteName = show && cards != null && cards.Count > i ? "poker_" + cards[i] : "poker_bg";
        }
    }

    public void hidden()
    {
        gameObject.SetActive(false);
    }
}
