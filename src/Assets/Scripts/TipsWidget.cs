/*
 * Shows short pop-up messages through one shared instance. The first enabled TipsWidget registers
 * itself in _instance, and the static showTip overloads forward to it. Before any instance has
 * been enabled, every call is dropped. Each message activates the "Panel" child, and closeMessage
 * hides it again two seconds later. While a message is visible, any further message is ignored
 * rather than queued. The named instance methods are fixed texts, some with formatted numbers,
 * that go through the same static path.
 */
using UnityEngine;
using YZSocket;
using SYNEVAN;

namespace SYNEVAN
{
    public class TipsWidget : MonoBehaviour
    {
        /// <summary>
        /// Key for the int overload of showTip; showTips(int) maps it to its text.
        /// </summary>
        public const int TIPS_OPERATERFAILED = 0;       //   操作失败,请重试!

        /// <summary>
        /// Ensures the label lookup runs only on the first enable.
        /// </summary>
        private bool bInitControl = false;
        /// <summary>
        /// True while a message is on screen; it gates showTips(string) and is cleared by
        /// closeMessage or reset.
        /// </summary>
        private bool bEnable = false;
        private UILabel tips;
        private static TipsWidget _instance = null;

        void OnEnable()
        {
            if (!bInitControl)
            {
                InitControl();
                bInitControl = true;
            }
            if (_instance == null)
            {
                // Only the first instance to be enabled is kept; later instances never replace it,
                // even after that one is disabled.
                _instance = transform.GetComponent<TipsWidget>();
            }
        }

        void OnDisable()
        {
        }

        void InitControl()
        {
            // The label is found by path, so moving "Panel/widget/text" in the hierarchy leaves
            // tips null.
            tips = SYNEVAN.Extends.findComponent<UILabel>(transform, "Panel/widget/text");
        }

        public static void showTip(string strTips)
        {
            if (_instance != null)
            {
                _instance.showTips(strTips);
            }
        }

        public static void showTip(int iConstValue)
        {
            if (_instance != null)
            {
                _instance.showTips(iConstValue);
            }
        }

        public static void resetTip()
        {
            if (_instance != null)
            {
                _instance.reset();
            }
        }

        private void showTips(string strTips)
        {
            // A message arriving during the two-second window is discarded, not delayed.
            if (!bEnable)
            {
                bEnable = true;
                tips.text = strTips;
                tips.MakePixelPerfect();
                SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(true);
                // Invoked by name; closeMessage must keep that name for the panel to hide.
                Invoke("closeMessage", 2f);
            }
        }

        private void showTips(int iConstValue)
        {
            string strTips = string.Empty;
            // Any value other than TIPS_OPERATERFAILED falls back to the generic "tips error"
            // text.
            switch (iConstValue)
            {
                case (TIPS_OPERATERFAILED):
                    strTips = "操作失败,请重试!";
                    break;
                default:
                    strTips = "tips error";
                    break;
            }
            _instance.showTips(strTips);
        }

        // 各界面的提示, 都经由 showTips 显示
        public void operaterFailed() { showTip(TIPS_OPERATERFAILED); }
        public void getDataError() { showTip("加载数据时发生错误,请检查网络后重试!"); }
        public void noEnoughtGold() { showTip("对不起，您的金币不足!"); }
        public void noEnoughtTax() { showTip("出售金币失败，您的金币不足以支付出售手续费。"); }
        public void noEnoughtCrystal() { showTip("对不起，您的黄钻不足!"); }
        public void noEnoughtPoints() { showTip("对不起，您的积分不足!"); }
        public void canNotExchangeTwice() { showTip("您已经有此坐驾了，不需要重复兑换！"); }
        public void dataMustGaterThanOne() { showTip("输入的数值不能小于1!"); }
        /// <summary>
        /// The value is inserted as-is, e.g. 500 puts "500" at the end of the text.
        /// </summary>
        public void priceIsTooHeight(long nMaxCrystal) { showTip(string.Format("您设置的出售的价格己超出最高售价{0}", nMaxCrystal)); }
        public void sellOffGoldSucceed() { showTip("金币已经上架，祝早日遇到买家。"); }
        public void purchaseSuccess() { showTip("购买成功!"); }
        /// <summary>
        /// The bracketed parts are NGUI colour markup: [fff100] starts the colour and [-] ends it.
        /// </summary>
        public void putoffSucceed(long nGold) { showTip(string.Format("金币已成功下架,返还[fff100][金币+{0}][-]", nGold.addUnit())); }
        public void goodHadSelledOut() { showTip("已经被别的玩家买走了，看看别的吧！"); }
        public void goodNotExist() { showTip("商品不存在"); }
        public void goodHadPutOff() { showTip("商品已经下架了，看看别的吧！"); }
        public void goodOutOfDate() { showTip("商品已经过期了，看看别的吧！"); }
        public void sellOffGiftSucceed() { showTip("出售成功。"); }
        public void giftNotExist() { showTip("礼物不存在"); }
        public void giveGiftToUserSucceed() { showTip("赠送成功！"); }
        public void storeInSuccess(long lCanStore) { showTip(string.Format("存入金币成功,当前用户级别,还可以存入{0}", lCanStore.addUnit())); }
        public void storeOutSuccess(long lCanStore) { showTip(string.Format("取出金币成功,当前用户级别,还可以存入{0}", lCanStore.addUnit())); }
        public void storeOoutError() { showTip("取出金币失败，取出的金币数大于钱包的金币数。"); }
        public void addFriendSuccess() { showTip("添加成功"); }
        public void alreadyFriends() { showTip("此ID已在您的好友列表中。"); }
        public void userNotExist() { showTip("对不起，您查找的用户不存在。"); }
        public void modifyUserInfoSucceed() { showTip("修改成功"); }
        public void operaterErrorWords() { showTip("修改失败,不能包含敏感字符!"); }
        /// <summary>
        /// The two values are inserted raw, without addUnit, on a second line after \r\n.
        /// </summary>
        public void getPrizeSuccees(long lGold, long lPoints) { showTip(string.Format("领取奖励成功\r\n您获得[fff100][金币+{0}][积分+{1}][-]", lGold, lPoints)); }
        public void prizeHasGet() { showTip("你今天己经领取过奖励了，请明天再来!"); }

        void closeMessage()
        {
            SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(false);
            bEnable = false;
        }

        /// <summary>
        /// Hides the panel at once and allows the next message to show immediately.
        /// </summary>
        void reset()
        {
            SYNEVAN.Extends.findGameObject(transform, "Panel").SetActive(false);
            bEnable = false;
        }
    }
}
