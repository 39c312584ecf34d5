/*
 * Drives one day card of a login prize panel. Awake looks up the sprite and label children by
 * name, setItemInfo writes the gold and point amounts into the labels, and setItemState switches
 * which sprites are visible. A child that is not found stays null, and its update is skipped
 * without error.
 */
using UnityEngine;

namespace SYNEVAN
{
public class dayPrizeItem : MonoBehaviour
{
    public const int state_no_priviage          = 0;        // 当前打开的卡片表示的天数之前没有领取过奖励， 并且不在会员天数内
    public const int state_has_priviage         = 1;        // 当前打开的卡片表示的天数之前没有领取过奖励， 并且在会员天数内
    public const int state_had_useed_priviage   = 2;        // 当前打开的卡片表示的天数之前已经领取过奖励了， 并且在会员天数内

    int m_nDayID;   // 表示在第几天打开的卡片
    long m_nPoints; // 当天的积分数量
    long m_nGold;   // 当天的金币数量
    int m_nState;   // 当前的卡片打开状态 0 -- 没有任何特权， 1 -- 允许免费领取， 2 -- 已经免费领取过了

    Transform spriteEnable;
    Transform spriteDisable;
    Transform spriteHadGet;

    Transform labGold;
    Transform labPoints;

	// Use this for initialization
    void Awake()
    {
        if (spriteEnable == null)
        {
            spriteEnable = transform.FindChild("enable");
        }

        if (spriteDisable == null)
        {
            spriteDisable = transform.FindChild("disable");
        }

        if (spriteHadGet == null)
        {
            spriteHadGet = transform.FindChild("has_get_prize");
        }

        if (labGold == null)
        {
            labGold     = transform.FindChild("gold_coins");
        }

        if (labPoints == null)
        {
            labPoints   = transform.FindChild("points");
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setItemInfo(int nDayID, long nPoints, long nGold)
    {
        m_nDayID    = nDayID;
        m_nPoints   = nPoints;
        m_nGold     = nGold;

        // The labels are only written here, so a call made before Awake has found them leaves the
        // text unset until this method is called again.
        updateItemInfo();
    }

    public void setItemState(int nState)
    {
        m_nState    = nState;
        updateState();
    }

    void updateItemInfo()
    {
        if (labGold != null)
        {
            labGold.GetComponent<UILabel>().text = string.Format("[6c0d00]+金币[-][fff100]{0}[-]", m_nGold);
        }

        if (labPoints != null)
        {
            labPoints.GetComponent<UILabel>().text = string.Format("[6c0d00]+积分[-][fff100]{0}[-]", m_nPoints);
        }
    }

    void updateState()
    {
        // State 0 shows only the disable sprite. State 1 shows the enable sprite with its button
        // clickable. State 2 keeps the enable sprite visible with its button disabled and also
        // shows the had-get sprite.
        if (spriteEnable != null)
        {
            spriteEnable.gameObject.SetActive(m_nState != state_no_priviage);
            // Needs a UIButton on the enable child; only state 1 lets it respond.
            spriteEnable.GetComponent<UIButton>().enabled = (m_nState == state_has_priviage);
        }

        if (spriteDisable != null)
        {
            spriteDisable.gameObject.SetActive(m_nState == state_no_priviage);
        }

        if (spriteHadGet != null)
        {
            spriteHadGet.gameObject.SetActive(m_nState == state_had_useed_priviage);
        }
    }

    int getDayID()
    {
        return m_nDayID;
    }
}
}
