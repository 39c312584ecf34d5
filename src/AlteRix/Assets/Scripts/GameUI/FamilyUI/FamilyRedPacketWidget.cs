/*
 * Collects a gold amount for a family red packet and hands it to a delegate supplied by the
 * caller. A static showWidget reaches the instance recorded in Awake. That instance stores the
 * delegate, finds its child controls on first use, resets the input and the balance label, and
 * opens the panel. Pressing OK runs sendRedPacket, which parses the input with getGold and rejects
 * amounts that are not positive. If the amount exceeds the carried gold it offers the shop;
 * otherwise it invokes the delegate. The panel stays open until hideWidget or the close button
 * hides it.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
    public class FamilyRedPacketWidget : MonoBehaviour
    {
        GameObject btnClose;
        GameObject btnOk;
        UIInput inputGold;
        UILabel labGold;
        GameObject panel;
        public GameObject loadingWidget;
        public SwitchWidget shopWidget;

        bool bInitControl = false;

        /// <summary>
        /// Set on every showPanel call, so a later show replaces the earlier receiver of the
        /// amount.
        /// </summary>
        SendRedPacketDelegate callback = null;

        /// <summary>
        /// Filled in Awake; until then showWidget and hideWidget do nothing.
        /// </summary>
        static FamilyRedPacketWidget _instance = null;
        public static void showWidget(SendRedPacketDelegate callback)
        {
            if (_instance != null)
                _instance.showPanel(callback);
        }

        public static void hideWidget()
        {
            if (_instance != null)
                _instance.hidePanel();
        }

        
        void showPanel(SendRedPacketDelegate callback)
        {
            this.callback = callback;
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // Runs on every show, so a reopened panel starts with an empty input and a disabled OK
            // button.
            initUI();
            
            if (panel != null)
                panel.SetActive(true);
        }

        void hidePanel()
        {
            // Also hides the loading indicator so it is not left showing when the panel closes.
            if (loadingWidget != null)
                loadingWidget.SetActive(false);

            if (panel != null)
                panel.SetActive(false);
        }

        void Awake()
        {
            _instance = transform.GetComponent<FamilyRedPacketWidget>();
        }

        void initControl()
        {
            btnClose = Extends.findGameObject(transform, "panel/widget/close");
            btnOk = Extends.findGameObject(transform, "panel/btnOk");
            inputGold = Extends.findComponent<UIInput>(transform, "panel/inputNum");
            labGold = Extends.findComponent<UILabel>(transform, "panel/labGold");
            panel = Extends.findGameObject(transform, "panel");

            if(btnClose != null)
            {
                UIEventListener.Get(btnClose).onClick = delegate(GameObject go)
                {
                    hidePanel();
                };
            }

            if(btnOk != null)
            {
                UIEventListener.Get(btnOk).onClick = sendRedPacket;
            }

        }

        void initUI()
        {
            if(inputGold != null)
            {
                inputGold.value = string.Empty;
            }

            if(btnOk != null)
            {
                // OK stays disabled until valueChange sees a positive amount; valueChange never
                // disables it again.
                Extends.enableButton(btnOk, false);
            }

            if(labGold != null)
            {
                UserInfo userInfo = UserInfo.getInstance();
                //金币= 携带金币
                labGold.text = string.Format("金币余额:{0}",Extends.ToGold(userInfo.getGoldCoinsCarry()));
            }
        }

        void valueChange()
        {
            //检查玩家输入金币数量
            long nGold = getGold();

            if(nGold > 0)
            {
                Extends.enableButton(btnOk, true);
            }
            
        }

        void sendRedPacket(GameObject go)
        {
            long nGold = getGold();

            // Covers empty, non-numeric and overflowing input, since getGold returns 0 for those,
            // and also negative input, e.g. "-5" parses to -5 and is rejected here.
            if(nGold <= 0)
            {
                //传入金币数量必须大于0
                ConfirmWidget.confirm("红包金额必须大于0");
                return;
            }
            UserInfo userInfo = UserInfo.getInstance();
            long nSelfGold = userInfo.getGoldCoinsCarry();
            // Compared against carried gold, the same figure that initUI shows in the balance
            // label.
            if(nGold > nSelfGold)
            {
                //输入的金币大于玩家携带的金币
                ConfirmWidget.query("抱歉,您的金币不够,是否前去商城购买?",delegate(bool bOK)
                {
                    if(bOK && shopWidget != null)
                        //弹出购买页面
                        shopWidget.showAndSwitchTo(0);
                });
                return;
            }


            // Reached only when 0 < amount <= carried gold, e.g. 300 with 1000 carried.
            if (callback != null)
                callback(nGold);

        }

        long getGold()
        {                              
            // Relies on inputGold having been found by initControl during showPanel.
            string strGold = inputGold.value;
            long nGold = 0;
            // Convert.ToInt64 throws on text that is not an integer or is outside the long range;
            // the catch logs the error and 0 is returned, e.g. "12a" gives 0 and "250" gives 250.
            try
            {
                if(!string.IsNullOrEmpty(strGold))
                    nGold = Convert.ToInt64(strGold);
            }
            catch(Exception ex)
            {
                YZDebug.Log("the red packet num error!" + ex.ToString());
            }
            return nGold;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
