using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 提示框: 领取奖励的结果提示 (界面持有提示框对象时调用), 显示在场景的提示框上
    /// </summary>
    public partial class TipsWidget
    {
        /// <summary>
        /// 领取奖励成功, 显示获得的金币和积分
        /// </summary>
        public void getPrizeSuccees(long lGold, long lPoints)
        {
            showTip(string.Format("领取奖励成功\r\n您获得[fff100][金币+{0}][积分+{1}][-]", lGold, lPoints));
        }

        /// <summary>
        /// 今天已经领取过奖励
        /// </summary>
        public void prizeHasGet()
        {
            showTip("你今天己经领取过奖励了，请明天再来!");
        }

        /// <summary>
        /// 操作失败
        /// </summary>
        public void operaterFailed()
        {
            showTip(TIPS_OPERATERFAILED);
        }
    }
}
