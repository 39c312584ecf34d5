/*
 * Tracks the pot, the betting round and the match game number for the current room, and mirrors
 * them on three labels. init takes the room data on entry, play starts a hand, incr adds bets to
 * the pot and newRound advances the round. The compare checks read the round.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 牌局信息: 房间类型, 底注, 奖池, 轮数, 比赛场的局数
/// </summary>
public class GameScoreScript : MonoBehaviour
{
    public UILabel lbl_total;           //奖池
    public UILabel lbl_round;           //轮数
    public UILabel lbl_match;           //比赛场局数

    /// <summary>
    /// Room types are recognised by comparing the room ID with these values.
    /// </summary>
    private const int ROOM_CRYSTAL = 1;     //黄钻比赛场
    private const int ROOM_PROPS = 2;       //道具场
    private const int COMPARE_ROUND = 2;    //第二轮起可以比牌

    private long m_lRoomId;
    private long m_lTotal;
    private int m_nRound;
    private int m_nMatchRound;
    /// <summary>
    /// A positive creator UID marks a room created by a player.
    /// </summary>
    private int m_nCreateUid;

    /// <summary>
    /// 进房间时的房间数据(10012)
    /// </summary>
    public void init(JsonData room)
    {
        m_lRoomId = ConvertUtil.ToInt64(room["roomid"]);
        m_nCreateUid = room.getData<int>("createUid");
        m_nMatchRound = room.getData<int>("mr");
        // reset sets the round to 0 first, so the round label below stays empty even when playing
        // is true.
        reset();
        updateRoundInfo(ConvertUtil.ToBoolean(room["playing"]));
    }

    public bool isCrystalRoom()
    {
        return m_lRoomId == ROOM_CRYSTAL;
    }

    /// <summary>
    /// 比赛场(黄钻比赛)
    /// </summary>
    public bool isMatchRoom()
    {
        return m_lRoomId == ROOM_CRYSTAL;
    }

    public bool isPropsRoom()
    {
        return m_lRoomId == ROOM_PROPS;
    }

    /// <summary>
    /// 玩家自建的房间, 房主显示"主"
    /// </summary>
    public bool isCustomCreateRoom()
    {
        return m_nCreateUid > 0;
    }

    public int getCreateUid()
    {
        return m_nCreateUid;
    }

    public bool isMatchStarted()
    {
        return m_nMatchRound > 0;
    }

    /// <summary>
    /// 开局: 奖池(底注), 比赛场的第几局
    /// </summary>
    public void play(long totalBets, int mode)
    {
        m_lTotal = totalBets;
        m_nRound = 0;
        // Only match rooms take mode as the game number; other rooms keep the previous value.
        if (isMatchRoom())
        {
            m_nMatchRound = mode;
        }
        lbl_total.text = m_lTotal.ToGold();
        updateRoundInfo(true);
    }

    public void incr(long gold)
    {
        m_lTotal += gold;
        lbl_total.text = m_lTotal.ToGold();
    }

    /// <summary>
    /// 轮数变了返回 true
    /// </summary>
    public bool newRound(int round)
    {
        // Example: with round 3 stored, newRound(3) returns false, and newRound(4) updates the
        // label to round 4 and returns true.
        if (round == m_nRound)
        {
            return false;
        }
        m_nRound = round;
        updateRoundInfo(true);
        return true;
    }

    public bool canCompare()
    {
        // Comparing is allowed from round 2 onward, while the tip check matches round 2 only.
        return m_nRound >= COMPARE_ROUND;
    }

    /// <summary>
    /// 刚到可以比牌的一轮
    /// </summary>
    public bool showCampareTips()
    {
        return m_nRound == COMPARE_ROUND;
    }

    public void updateRoundInfo(bool show)
    {
        // A round of 0 or a false flag clears the label.
        lbl_round.text = show && m_nRound > 0 ? string.Format("第{0}轮", m_nRound) : string.Empty;
    }

    public void showMatchInfo()
    {
        lbl_match.text = m_nMatchRound > 0 ? string.Format("比赛第{0}局", m_nMatchRound) : string.Empty;
    }

    /// <summary>
    /// 一局结束, 清空奖池和轮数
    /// </summary>
    public void reset()
    {
        m_lTotal = 0;
        m_nRound = 0;
        lbl_total.text = "0";
        lbl_round.text = string.Empty;
    }
}
