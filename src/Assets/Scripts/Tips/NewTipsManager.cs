/*
 * Refreshes the red-dot tips for one event. It first recomputes the sign-in or VIP reward state
 * into TipsStateInfo, then tells each matching button to read the state again.
 */
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 提示(红点)通知: 让监听该事件的按钮(m_nCid 等于事件)重新读取 TipsStateInfo 的状态
    /// </summary>
    public class NewTipsManager
    {
        public static void notifyTipsEvent(NewTipsEvent kEvent)
        {
            // This runs before the buttons are messaged, so they read the updated state.
            updateRewardState(kEvent);

            int nCID = (int)kEvent;
            // FindObjectsOfType returns only active objects, so inactive buttons are not told.
            foreach (TipsButton btn in Object.FindObjectsOfType<TipsButton>())
            {
                if (btn.m_nCid == nCID)
                {
                    btn.SendMessage("tipsStateChange", null, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (TipsLeftButton btn in Object.FindObjectsOfType<TipsLeftButton>())
            {
                if (btn.m_nCID == nCID)
                {
                    btn.SendMessage("tipsStateChange", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// 签到奖励/VIP奖励: 今天还没领取时亮红点 (LoginPrizeInfo 由签到数据更新)
        /// </summary>
        private static void updateRewardState(NewTipsEvent kEvent)
        {
            LoginPrizeInfo prizeInfo = LoginPrizeInfo.getInstance();
            int nState;
            if (kEvent == NewTipsEvent.kSignInRewardTips)
            {
                nState = prizeInfo.m_nGetSignIn == 0 ? 1 : 0;
            }
            else if (kEvent == NewTipsEvent.kVipRewardTips)
            {
                // Example: VIP level 0 gives state 0 even when the VIP reward has not been taken;
                // level 2 with m_nGetVip at 0 gives 1.
                nState = (UserInfo.getInstance().getVipLevel() > 0 && prizeInfo.m_nGetVip == 0) ? 1 : 0;
            }
            else
            {
                return;
            }
            // The child id is 0, which stands for the hall button itself rather than one of its
            // tabs.
            TipsStateInfo.getInstance().changeButtonState((long)kEvent, 0, nState);
        }
    }
}
