/*
 * Stores the tip (red dot) state under the event and tip ID, then notifies that event's listeners,
 * in that order.
 */
namespace SYNEVAN
{
    public static partial class Extends
    {
        /// <summary>
        /// 设置提示(红点)状态: 1 亮, 0 (NewTipsType.kNone) 灭; 保存后通知监听该事件的按钮
        /// </summary>
        public static void setTipsState(TipsID kID, NewTipsEvent kEvent, int nState)
        {
            TipsStateInfo.getInstance().changeButtonState((long)kEvent, (long)kID, nState);
            NewTipsManager.notifyTipsEvent(kEvent);
        }
    }
}
