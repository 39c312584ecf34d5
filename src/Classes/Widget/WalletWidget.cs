/*
 * Lets the player move gold between carried coins and wallet storage in steps of 10000 coins, and
 * shows the carried amount, the stored amount and the VIP-dependent storage cap. The plus and
 * minus buttons or typed input set a pending step count. updateButtonState enables the controls
 * from those counts and the current UserInfo totals. storeIn and storeOut check canExecuteStore
 * before sending message 3003 with a signed gold amount. Replies reach dataCallback, are queued in
 * messageList and handled one per frame in Update, which updates UserInfo, redraws through
 * initData and notifies the goldListener objects; handlers are attached in OnEnable and detached
 * in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
    public class WalletWidget : AbstractNetCallback
    {
        #region public data
        //common :
        public GameObject loadingWidget;
        //  数据
        private UILabel labGoldCarry;
        private UILabel labGoldStore;
        private UILabel labLimitValue;
        private UILabel labNextLimitValue;           //提示vip升级和下一等级上限

        private UIInput inputStoreIn;
        private UIInput inputStoreOut;
        //按钮
        private UIButton btnMinusStoreIn;    //减小卡 +
        private UIButton btnMinusStoreOut;   //减小卡 -
        private UIButton btnAddStoreIn;      //增加卡 +
        private UIButton btnAddStoreOut;     //增加卡 -

        private UIButton btnStoreIn;
        private UIButton btnStoreOut;

        //listener:
        public GameObject[] goldListener;

        #endregion
        //control data
        private bool bInitControl = false;
        private bool bInitDelegate = false;

        #region  API


        /// <summary>
        /// Pending amounts are counted in units of 10000 coins, not raw coins; they are multiplied
        /// by 10000 when sent, and initData resets them to 0.
        /// </summary>
        private long lStoreIn = 0;     //增加
        private long lStoreOut = 0;     //减少
        #endregion
        #region system

        /// <summary>
        /// Filled by dataCallback and drained by Update, so reply handling and UI changes run
        /// inside the frame loop rather than inside the socket callback.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        /// <summary>
        /// Guarded by bInitDelegate so repeated OnEnable calls never subscribe twice; initNetWork
        /// is called before the store event on sclient is hooked.
        /// </summary>
        void addDelegate()
        {
            if (!bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect += connectCallback;
                YZSocket.Constant.callBack_Disconnect += disconnectCallback;
                initNetWork();
                sclient.CallBack_StoreGolds_Event += dataCallback;
                bInitDelegate = true;
            }
        }
        /// <summary>
        /// Mirror of addDelegate; it does nothing when no subscription is recorded, so a second
        /// disable does not unsubscribe twice.
        /// </summary>
        void removeDelegate()
        {
            if (bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect -= connectCallback;
                YZSocket.Constant.callBack_Disconnect -= disconnectCallback;
                sclient.CallBack_StoreGolds_Event -= dataCallback;
                bInitDelegate = false;
            }
        }
        void Update()
        {
            // Only the first queued message is handled each frame, so several replies arriving
            // together are processed over successive frames in arrival order.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        #endregion
        #region other
        void handleUIMessage(Message msg)
        {
            int msgId = msg.cid;
            switch (msgId)
            {
                // Reply to a deposit or withdrawal request; the loading overlay is hidden whether
                // or not the reply reports success.
                case 3003:
                    {
                        YZDebug.Log("store gold call back");
                        storeGoldCoinsCallback(msg.getJData());
                        if (loadingWidget != null)
                        {
                            loadingWidget.SetActive(false);
                        }
                    }
                    break;
            }
        }
        void storeGoldCoinsCallback(LitJson.JsonData data)
        {
            // A reply without a code changes neither UserInfo nor the labels.
            if (data == null || data["code"] == null)
            {
                return;
            }
            UserInfo info = UserInfo.getInstance();
            int msgCode = data["code"].ToInt32();
            // Only code 1 counts as success; any other code shows tip 0 and leaves UserInfo
            // untouched.
            if (msgCode == 1)
            {
                if (data["gold"] != null)
                {
                    // gold is the signed change that storeIn or storeOut sent: positive for a
                    // deposit and negative for a withdrawal, so its sign picks which message is
                    // shown below.
                    long lGold = data["gold"].ToInt64();
                    info.modifyGoldCoinsStore(lGold);

                    // getBankLimit is kept in units of 10000, so the remaining room is cap*10000
                    // minus the stored coins; for example, a cap of 50 with 480000 stored leaves
                    // 20000.
                    long lBankLimit = info.getBankLimit() * 10000;
                    long lCoinStore = info.getGoldCoinsStore();
                    long lCanStore = lBankLimit - lCoinStore;
                    if (lGold > 0)
                    {
                        string strMessage = string.Format("存入金币成功,当前用户级别,还可以存入{0}", lCanStore.addUnit());
                        SYNEVAN.TipsWidget.showTip(strMessage);
                    }
                    else
                    {
                        string strMessage = string.Format("取出金币成功,当前用户级别,还可以存入{0}", lCanStore.addUnit());
                        SYNEVAN.TipsWidget.showTip(strMessage);
                    }
                }
                // The user block carries the new carried gold, crystals and score, and these are
                // set as the new cached values rather than added to them.
                if (data["user"] != null)
                {
                    LitJson.JsonData userData = data["user"];
                    long lGoldCarry = userData["gold"].ToInt64();
                    long lCrystalCarry = userData["crystal"].ToInt64();
                    long lScore = userData["score"].ToInt64();
                    info.setGoldCoinsCarry(lGoldCarry);

                    info.setCrystals(lCrystalCarry);
                    info.setPoints(lScore);
                }
                // initData redraws the labels from the updated UserInfo and zeroes the pending
                // amounts; listeners are told afterwards so they read the new totals.
                initData();
                notifyGoldChange();
            }
            else
            {
                SYNEVAN.TipsWidget.showTip(0);
            }
        }

        #endregion
        #region system

        void OnEnable()
        {
            addDelegate();
            // Redraws when the VIP level changes, because the cap and the tip text depend on it;
            // OnDisable removes this listener again.
            UserInfo.addEventListener(UserInfoEvent.kVipLevelChange, initData);
            // Component lookups happen once per object lifetime, and later enables reuse the
            // cached references.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Labels are blanked first so stale values are not shown while the delayed initData is
            // still pending.
            clearUI();
            Invoke("initData", 0.3f);  //刚开始钱包上的值异常
        }

        /// <summary>
        /// Finds child components by path under this transform; the label and button updates below
        /// check each field for null before using it.
        /// </summary>
        void initControl()
        {
            labGoldCarry = Extends.findComponent<UILabel>(transform, "gold_carry/value");
            labGoldStore = Extends.findComponent<UILabel>(transform, "gold_store/value");
            labLimitValue = Extends.findComponent<UILabel>(transform, "limit");

            inputStoreIn = Extends.findComponent<UIInput>(transform, "store_in/num");
            inputStoreOut = Extends.findComponent<UIInput>(transform, "store_out/num");

            btnMinusStoreIn = Extends.findComponent<UIButton>(transform, "store_in/button_minus");
            btnMinusStoreOut = Extends.findComponent<UIButton>(transform, "store_out/button_minus");

            btnAddStoreIn = Extends.findComponent<UIButton>(transform, "store_in/button_add");
            btnAddStoreOut = Extends.findComponent<UIButton>(transform, "store_out/button_add");

            btnStoreIn = Extends.findComponent<UIButton>(transform, "store_in/store");
            btnStoreOut = Extends.findComponent<UIButton>(transform, "store_out/get");

            labNextLimitValue = Extends.findComponent<UILabel>(transform, "VIP/tips");
        }

        void clearUI()
        {
            if (labGoldCarry != null)
            {
                labGoldCarry.text = string.Empty;
            }
            if (labGoldStore != null)
            {
                labGoldStore.text = string.Empty;
            }
            if (labLimitValue != null)
            {
                labLimitValue.text = string.Empty;
            }
            if (labNextLimitValue != null)
            {
                labNextLimitValue.text = string.Empty;
            }
        }

        void initData()
        {
            UserInfo info = UserInfo.getInstance();
            long lGoldCarry = info.getGoldCoinsCarry();
            long lGoldStore = info.getGoldCoinsStore();
            long lLimitValue = info.getBankLimit();

            // At VIP 18 the next level is pinned to 18 and the tip switches to the top-level
            // wording; at level 5, for instance, the tip quotes the cap of level 6.
            int nCurrLevel = info.getVipLevel();
            int nNextLevel = nCurrLevel + 1;
            if (nCurrLevel == 18)
            {
                nNextLevel = nCurrLevel;
            }
            long lLimitValueNext = info.getBankLimit(nNextLevel);     //下一等级的上限额度          

            if (labGoldCarry != null)
            {
                labGoldCarry.text = lGoldCarry.addUnitEx();
            }
            if (labGoldStore != null)
            {
                labGoldStore.text = lGoldStore.addUnitEx() ;
            }
            if (labLimitValue != null)
            {
                // The cap is stored in units of 10000 and is scaled to coins before formatting.
                labLimitValue.text = string.Format("上限{0}", (lLimitValue*10000).addUnitEx());
            }
            if (labNextLimitValue != null)
            {
                string strLimit = string.Format("提示：升级至VIP{0}，钱包上限可增至{1}", nNextLevel, (lLimitValueNext*10000).addUnitEx()) ;
                if(nCurrLevel == 18)
                {
                    strLimit = string.Format("您是尊贵的VIP{0}用户,您的钱包上限为{1}", nCurrLevel, (lLimitValueNext*10000).addUnitEx());
                }
                labNextLimitValue.text = strLimit;
            }

            // The inputs and pending amounts are reset on every refresh, including after each
            // completed transfer.
            if (inputStoreIn != null)
            {
                inputStoreIn.value = "0";
            }
            if (inputStoreOut != null)
            {
                inputStoreOut.value = "0";
            }
            lStoreIn = 0;
            lStoreOut = 0;
            updateButtonState();
        }



        void OnDisable()
        {
            CancelInvoke("initData");
            removeDelegate();
            UserInfo.removeEventListener(UserInfoEvent.kVipLevelChange, initData);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }


        /// <summary>
        /// Minus and action buttons need a positive pending amount. Plus buttons stay enabled while
        /// the count is below the number of whole 10000-coin units available; for example, 35000
        /// carried gold allows at most 3 deposit steps.
        /// </summary>
        void updateButtonState()
        {
            //我的卡
            if (btnMinusStoreIn != null)
            {
                btnMinusStoreIn.isEnabled = lStoreIn > 0;
            }
            if (btnMinusStoreOut != null)
            {
                btnMinusStoreOut.isEnabled = lStoreOut > 0;
            }

            UserInfo info = UserInfo.getInstance();
            long lGoldCarry = info.getGoldCoinsCarry() / 10000;
            long lGoldStore = info.getGoldCoinsStore() / 10000;

            if (btnAddStoreIn != null)
            {
                btnAddStoreIn.isEnabled = lStoreIn < lGoldCarry;
            }
            if (btnAddStoreOut != null)
            {
                btnAddStoreOut.isEnabled = lStoreOut < lGoldStore;
            }


            if (btnStoreIn != null)
            {
                btnStoreIn.isEnabled = lStoreIn > 0;
            }
            if (btnStoreOut != null)
            {
                btnStoreOut.isEnabled = lStoreOut > 0;
            }
        }
        #endregion

        #region control_method

        /// <summary>
        /// Called from the plus button; the increment itself has no range check and depends on
        /// updateButtonState disabling the button at the limit.
        /// </summary>
        public void addStoreIn()
        {
            lStoreIn++;
            if (inputStoreIn != null)
            {
                inputStoreIn.value = lStoreIn.ToString();
            }
            updateButtonState();
        }

        /// <summary>
        /// Decrement counterpart; the minus button is disabled at 0, which keeps the count from
        /// going negative through the buttons.
        /// </summary>
        public void minusStoreIn()
        {
            lStoreIn--;
            if (inputStoreIn != null)
            {
                inputStoreIn.value = lStoreIn.ToString();
            }
            updateButtonState();
        }

        public void addStoreOut()
        {
            lStoreOut++;
            if (inputStoreOut != null)
            {
                inputStoreOut.value = lStoreOut.ToString();
            }
            updateButtonState();
        }

        public void minusStoreOut()
        {
            lStoreOut--;
            if (inputStoreOut != null)
            {
                inputStoreOut.value = lStoreOut.ToString();
            }
            updateButtonState();
        }

        /// <summary>
        /// Parses the typed text by casting it to JsonData and reading it as Int64; a failed parse
        /// leaves -1, which is handled like any negative value and reset to 0.
        /// </summary>
        void storeInValueChange()
        {
            string strStoreIn = inputStoreIn.value;
            if (string.IsNullOrEmpty(strStoreIn))
            {
                inputStoreIn.value = "0";
            }

            // This local shadows the field of the same name; the field is written only at the end,
            // after clamping.
            long lStoreIn = -1;
            try
            {
                lStoreIn = ((JsonData)strStoreIn).ToInt64();
            }
            catch (System.Exception exp)
            {
                YZDebug.Log(exp.ToString());
            }
            if (lStoreIn < 0)
            {
                inputStoreIn.value = "0";
                lStoreIn = 0;
            }

            // Values above the whole units of carried gold are clamped; for example, typing 9 with
            // 35000 carried gives 3 in both the input and the count.
            long lCarry = UserInfo.getInstance().getGoldCoinsCarry() / 10000;
            if (lStoreIn > lCarry)
            {
                inputStoreIn.value = ConvertUtil.ToString((JsonData)lCarry);
                lStoreIn = lCarry;
            }
            this.lStoreIn = lStoreIn;
            updateButtonState();
        }

        /// <summary>
        /// Same parsing and clamping as storeInValueChange, but bounded by the whole units of
        /// stored gold instead of carried gold.
        /// </summary>
        void storeOutValueChange()
        {
            string strStoreOut = inputStoreOut.value;
            if (string.IsNullOrEmpty(strStoreOut))
            {
                inputStoreOut.value = "0";
            }

            long lStoreOut = -1;
            try
            {
                lStoreOut = ((JsonData)strStoreOut).ToInt64();
            }
            catch (System.Exception exp)
            {
                YZDebug.Log(exp.ToString());
            }
            if (lStoreOut < 0)
            {
                inputStoreOut.value = "0";
                lStoreOut = 0;
            }

            UserInfo info = UserInfo.getInstance();
            long lStore = info.getGoldCoinsStore() / 10000;
            if (lStoreOut > lStore)
            {
                inputStoreOut.value = ConvertUtil.ToString((JsonData)lStore);
                lStoreOut = lStore;
            }
            this.lStoreOut = lStoreOut;
            updateButtonState();
        }

        /// <summary>
        /// Sends the deposit only after canExecuteStore passes; otherwise it offers to open the
        /// recharge widget, since a higher VIP level raises the cap.
        /// </summary>
        public void storeIn()
        {
            if (lStoreIn <= 0)
            {
                return;
            }
            if (canExecuteStore(true))
            {
                Hashtable ht = new Hashtable();

                ht.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
                //数据使用的是万为单位
                ht.Add("gold", lStoreIn * 10000);
                // The reply comes back through dataCallback, and the loading overlay stays on
                // until handleUIMessage processes it.
                sclient.send(3003, ht);
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(true);
                }
            }
            else
            {
                string str = string.Format("存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。");

                ConfirmWidget.query(str, delegate(bool bOK)
                {
                    if (bOK)
                    {
                        //goto recharge widget
                        ShowRechargeWidget.showWidgetST();
                    }
                });
            }
        }

        public void storeOut()
        {
            if (lStoreOut <= 0)
            {
                return;
            }
            if (canExecuteStore(false))
            {
                Hashtable ht = new Hashtable();
                ht.Add("uid", SYNEVAN.UserInfo.getInstance().getUserId());
                //数据使用的是万为单位  所取不到万的会丢失
                ht.Add("gold", -lStoreOut * 10000);
                sclient.send(3003, ht);
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(true);
                }
            }
            else
            {
                SYNEVAN.TipsWidget.showTip("取出金币失败，取出的金币数大于钱包的金币数。");
            }
        }


        /// <summary>
        /// Works in units of 10000. A deposit must fit both the carried gold and the remaining cap;
        /// for example, a cap of 50 with 480000 stored (48 units) leaves room for 2. A withdrawal
        /// must not exceed the stored units.
        /// </summary>
        bool canExecuteStore(bool bStoreIn)
        {
            UserInfo info = UserInfo.getInstance();
            long lBankLimit = info.getBankLimit();
            long lStore = info.getGoldCoinsStore() / 10000;
            long lCarry = info.getGoldCoinsCarry() / 10000;
            bool bCanExecute = false;
            if (bStoreIn)
            {
                bCanExecute = lStoreIn <= lCarry && (lStoreIn <= lBankLimit - lStore);
            }
            else
            {
                bCanExecute = lStoreOut <= lStore;
            }
            return bCanExecute;
        }

        #endregion
        #region server delegate

        public override void netError()
        {

        }
        /// <summary>
        /// Connection and disconnection events are subscribed in addDelegate, but no action is
        /// taken on them here.
        /// </summary>
        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        /// <summary>
        /// Only 3003 messages are queued, and the UI is updated later in Update.
        /// </summary>
        public void dataCallback(Message msg)
        {
            int msgId = msg.cid;
            switch (msgId)
            {
                case 3003:
                    {
                        messageList.Add(msg);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each non-null listener is sent updateUserGold; DontRequireReceiver means objects without
        /// that method are skipped without an error.
        /// </summary>
        void notifyGoldChange()
        {
            foreach (GameObject go in goldListener)
            {
                if (go != null)
                {
                    go.SendMessage("updateUserGold", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        #endregion
    }

}
