/*
 * Countdown placed over a player's avatar. startIt sets the remaining time, and Update counts it
 * down each frame, rounding up for display.
 */
using UnityEngine;

/// <summary>
/// 下注倒计时: 显示在当前下注玩家的头像上, 轮到自己时时间到了回调牌局
/// </summary>
public class timeScript : MonoBehaviour
{
    public delegate void CallBack_tick_Delegate();
    public CallBack_tick_Delegate tickCallback;

    public UILabel lbl_time;

    private float m_fLeft;
    private bool m_bMe;
    private bool m_bRunning;

    /// <summary>
    /// 开始计时: 头像, 剩余秒数, 消息到达后已过的秒数, 是否自己
    /// </summary>
    public void startIt(UITexture icon, long times, float delta, bool isMe)
    {
        // Example: 15 seconds with 2.4 already elapsed leaves 12.6, shown as 13.
        m_fLeft = times - delta;
        m_bMe = isMe;
        m_bRunning = true;
        if (icon != null)
        {
            transform.position = icon.transform.position;
        }
        lbl_time.text = Mathf.CeilToInt(Mathf.Max(m_fLeft, 0f)).ToString();
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!m_bRunning)
        {
            return;
        }
        m_fLeft -= Time.deltaTime;
        lbl_time.text = Mathf.CeilToInt(Mathf.Max(m_fLeft, 0f)).ToString();
        if (m_fLeft <= 0f)
        {
            // The running flag is cleared first, so the callback fires only once, and only for the
            // local player.
            m_bRunning = false;
            if (m_bMe && tickCallback != null)
            {
                tickCallback();
            }
        }
    }

    public void hidden()
    {
        m_bRunning = false;
        gameObject.SetActive(false);
    }

    public void reset()
    {
        hidden();
    }
}
