/*
 * Lets the player pick how many of each of four gifts to sell, shows the gold that choice is
 * worth, sends the sale request and applies the reply. Four parallel arrays hold per-slot state,
 * indexed by the slot number each UI item's ControlId returns. OnEnable subscribes to network
 * events, loads owned counts into giftMax and rebuilds the UI from them, and button handlers
 * change giftNum and redraw one item. Replies reach dataCallback and are queued, and Update
 * handles one per frame; a successful sale refreshes user and gift data and resets the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;
using System;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class GiftInfoMgr: AbstractNetCallback
    {
        /// <summary>
        /// Number of sellable gift slots; it sizes the per-slot arrays, and initData loops over
        /// this many slots.
        /// </summary>
        private const int giftCount = 4;

        public GameObject tipsWidget;
        public GameObject loadingWidget;

        private bool bInitDelegate = false;

        /// <summary>
        /// Server gift id sent for each slot index in the sale request.
        /// </summary>
        private int[] giftID = new int[4] { 5, 6, 7, 8 };
        /// <summary>
        /// Count the player has chosen to sell per slot; initData resets it to 0, and the minus
        /// handler never takes it below 0.
        /// </summary>
        private int[] giftNum = new int[giftCount];
        /// <summary>
        /// Gold paid per unit of each slot's gift; the shown total is count times this, so 2 of
        /// slot 1 shows 480000.
        /// </summary>
        private long[] giftPrice = new long[giftCount] {48000, 240000, 400000, 1600000};
        /// <summary>
        /// Owned count per slot, read from AssetsInfo in initData; updateGiftItem turns the add
        /// button off once the chosen count reaches it.
        /// </summary>
        private int[] giftMax = new int[giftCount];

        /// <summary>
        /// Replies queued by dataCallback and drained by Update one per frame, so reply handling
        /// touches the UI only from Update.
        /// </summary>
        protected List<Message> messageList = new List<Message>(); 

        /// <summary>
        /// Subscribes the connect, disconnect and sale reply handlers once; bInitDelegate keeps a
        /// second OnEnable from adding them twice.
        /// </summary>
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                initNetWork();
                sclient.CallBack_Sell_Gift_Event += new Constant.CallBack_Sell_Gift_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate instance works because C# delegates with the same
        /// target and method compare equal, so these remove the handlers addDelegate added.
        /// </summary>
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Sell_Gift_Event -= new Constant.CallBack_Sell_Gift_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// Order matters: initData must fill giftMax before initUI reads it to decide which add
        /// buttons start enabled.
        /// </summary>
        void OnEnable()
        {
            addDelegate();
            initData();
            initUI();
        }

        void OnDisable()
        {
            // Hiding the loading widget here keeps it from staying visible if the panel closes
            // while a sale request is pending.
            removeDelegate();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        
        // Use this for initialization
        void Awake()
        {
            if (loadingWidget == null || tipsWidget == null)
            {
                UnityEngine.Debug.LogError("there are some object not to set");
            }
        }

        void Start()
        {

        }

        void Update()
        {
            // Only the front message is handled per frame, so a burst of replies is worked through
            // over several frames; Remove finds msg at the front and drops exactly the handled
            // entry.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        void handleUIMessage(Message msg)
        {
            int cid = msg.cid;
            switch(cid)
            {
                // 3005 is the command id OnSellOffButtonClicked sends, so this is the sale reply;
                // the loading widget is hidden after the reply is applied, whatever its code.
                case 3005:
                    sellOffGiftCallback(msg.getJData());

                    // there are to place set false the loading widget
                    if (loadingWidget != null)
                    {
                        loadingWidget.SetActive(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the owned count for each slot's gift id into giftMax and clears every chosen
        /// count, giving the start state initUI draws.
        /// </summary>
        void initData()
        {
            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            for (int i = 0; i < giftCount; i++)
            {
                giftMax[i] = assetsInfo.getGiftNum(giftID[i]);
                giftNum[i] = 0;
            }
        }

        /// <summary>
        /// Each child of widget_bg is one gift item and is put in the empty state: minus and sell
        /// off, add on only when the player owns at least one of that gift, and both labels at 0.
        /// With no widget_bg child nothing is reset.
        /// </summary>
        void initUI()
        {
            Transform trans = transform.FindChild("widget_bg");
            if (trans == null)
            {
                return;
            }
            for (int i=0; i<trans.childCount; i++)
            {
                GameObject giftItem = trans.GetChild(i).gameObject;
                if (giftItem == null)
                {
                    continue;
                }
                
                // The slot comes from the item's ControlId, not from its child position, so items
                // may be ordered freely under widget_bg.
                int nGiftIndex = getGiftIndex(giftItem);
                EnableGiftMinus(giftItem, false);
                EnableGiftAdd(giftItem, giftMax[nGiftIndex] > 0);
                resetGiftNum(giftItem);
                resetGiftMoney(giftItem);

                // set the sell button to false
                enableSellOffButton(giftItem, false);
            }
        }

        void EnableGiftMinus(GameObject giftItem, bool bEnable)
        {
            if (giftItem == null)
            {
                return;
            }

            Transform minusTrans = giftItem.transform.FindChild("num_minus");
            if (minusTrans != null)
            {
                minusTrans.GetComponent<UIButton>().isEnabled = bEnable;
            }
        }

        void EnableGiftAdd(GameObject giftItem, bool bEnable)
        {
            if (giftItem == null)
            {
                return;
            }

            Transform addTrans = giftItem.transform.FindChild("num_add");
            if (addTrans != null)
            {
                addTrans.GetComponent<UIButton>().isEnabled = bEnable;
            }
        }

        void resetGiftNum(GameObject giftItem)
        {
            Transform labelTrans = giftItem.transform.FindChild("num_value");
            if (labelTrans != null)
            {
                labelTrans.GetComponent<UILabel>().text = "0";
            }
        }

        void resetGiftMoney(GameObject giftItem)
        {
            Transform labelTrans = giftItem.transform.FindChild("gold_coins_value");
            if (labelTrans != null)
            {
                labelTrans.GetComponent<UILabel>().text = "0";
            }
        }

        void enableSellOffButton(GameObject giftItem, bool bEnable)
        {
            Transform labelTrans = giftItem.transform.FindChild("sell_off");
            if (labelTrans != null)
            {
                labelTrans.GetComponent<UIButton>().isEnabled = bEnable;
            }
        }

        /// <summary>
        /// The slot index for a UI item is whatever its ControlId component reports; an item
        /// without one is treated as slot 0.
        /// </summary>
        int getGiftIndex(GameObject giftItem)
        {
            ControlId controlId = giftItem.GetComponent<ControlId>();
            if (controlId != null)
            {
                return controlId.getControlID();
            }
            return 0;
        }

        /// <summary>
        /// Redraws one item after its count changes and recomputes its buttons: minus and sell need
        /// a count above 0, and add needs a count below giftMax. For example, with giftMax 2, after
        /// two adds the count is 2 and add turns off.
        /// </summary>
        void updateGiftItem(GameObject giftItem, int nNum, long nMoney)
        {
            int nGiftIndex = getGiftIndex(giftItem);
            Transform labelTrans = giftItem.transform.FindChild("num_value");
            if (labelTrans != null)
            {
                labelTrans.GetComponent<UILabel>().text = nNum.ToString();
            }

            labelTrans = giftItem.transform.FindChild("gold_coins_value");
            if (labelTrans != null)
            {
                labelTrans.GetComponent<UILabel>().text = nMoney.ToString();
            }

            EnableGiftMinus(giftItem, nNum > 0);
            enableSellOffButton(giftItem, nNum > 0);
            EnableGiftAdd(giftItem, nNum < giftMax[nGiftIndex]);
        }

        /// <summary>
        /// Raises the slot's chosen count by one and shows the new total; with slot 2 at 3 units
        /// the total is 3 × 400000 = 1200000. The int count is promoted to long before the
        /// multiply, so large totals stay in long range.
        /// </summary>
        public void OnNumAddButtonClicked(GameObject giftItem)
        {
            int nGiftIndex = getGiftIndex(giftItem);
            if (nGiftIndex < 0 && nGiftIndex >= giftCount)
            {
                return;
            }

            giftNum[nGiftIndex]++;
            long nMoney = giftNum[nGiftIndex] * giftPrice[nGiftIndex];
            updateGiftItem(giftItem, giftNum[nGiftIndex], nMoney);
        }

        public void OnNumMinusButtonClicked(GameObject giftItem)
        {
            int nGiftIndex = getGiftIndex(giftItem);
            // A count already at 0 returns early, so the count never goes below zero.
            if ((nGiftIndex < 0 && nGiftIndex >= giftCount) || giftNum[nGiftIndex] == 0)
            {
                return;
            }

            giftNum[nGiftIndex]--;
            long nMoney = giftNum[nGiftIndex] * giftPrice[nGiftIndex];
            updateGiftItem(giftItem, giftNum[nGiftIndex], nMoney);
        }

        /// <summary>
        /// Sends the slot's gift id and chosen count and shows the loading widget; the reply comes
        /// through dataCallback and is applied in handleUIMessage, which hides the widget again.
        /// The sell button is enabled only while the count is above 0.
        /// </summary>
        public void OnSellOffButtonClicked(GameObject giftItem)
        {
            int nGiftIndex = getGiftIndex(giftItem);
            Hashtable msgReq = new Hashtable();
            msgReq.Add("giftid", giftID[nGiftIndex]);
            msgReq.Add("num", giftNum[nGiftIndex]);
            sclient.send(3005, msgReq);

            // the loading set true
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /**************************** net callback ***********************/
        public override void netError()
        { 
            
        }

        public void connectCallback(bool succees, Erro_Socket error, String exception)
        {
            
        }

        public void disconnectCallback(bool succees, Erro_Socket error, String exception)
        { 
            
        }

        /// <summary>
        /// Only queues the sale reply and ignores other command ids here; all UI work waits for
        /// Update.
        /// </summary>
        public void dataCallback(Message msg)
        {
            int cid = msg.cid;
            switch (cid)
            {
                case 3005:
                    {
                        // 出售礼物
                        messageList.Add(msg);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads the reply's code and returns without any tip when the data or the code is absent;
        /// a code string that is not a 16-bit integer makes Convert.ToInt16 throw.
        /// </summary>
        void sellOffGiftCallback(JObject data)
        {
            if (data == null)
            {
                return;
            }

            JToken valueToken = null;
            if (!data.TryGetValue("code", out valueToken))
            {
                return;
            }

            TipsWidget tipsWidget_ = tipsWidget.GetComponent<TipsWidget>();

            int nCode = Convert.ToInt16(valueToken.ToString());
            // On code 1 the user totals and gift list are stored first, then the success tip
            // shows, then initData and initUI rebuild the panel. Because parseGiftInfo has updated
            // AssetsInfo, the new giftMax values reflect the counts left after the sale, and every
            // chosen count returns to 0. Any other code only shows the failure tip.
            if (nCode == 1)
            { 
                // 1: 成功;
                // parse user info, gold, crystal and score
                if (data.TryGetValue("user", out valueToken))
                {
                    parseUserInfo(valueToken);
                }

                // parse gift info
                if (data.TryGetValue("gifts", out valueToken))
                {
                    parseGiftInfo(valueToken);
                }

                if (tipsWidget_ != null)
                {
                    tipsWidget_.sellOffGiftSucceed();
                }

                // reset all of the setting.
                initData();
                initUI();
            }
            else
            {
                // 0: 失败;
                if (tipsWidget_ != null)
                {
                    tipsWidget_.operaterFailed();
                }
            }
        }

        /// <summary>
        /// Copies crystal, gold and score from the reply's user object into UserInfo as longs, then
        /// calls waitForUpdateAllUserInfo once after all three are set.
        /// </summary>
        void parseUserInfo(JToken userData)
        {
            if (userData == null)
            {
                return;
            }

            UserInfo userInfo = UserInfo.getInstance();

            // crystal
            long nCrystal = userData.Value<long>("crystal");
            userInfo.setCrystals(nCrystal);

            // gold
            long nGold = userData.Value<long>("gold");
            userInfo.setGoldCoinsCarry(nGold);

            // score
            long nScore = userData.Value<long>("score");
            userInfo.setPoints(nScore);

            userInfo.waitForUpdateAllUserInfo();
        }

        /// <summary>
        /// Re-parses the gifts token as a JSON array and passes each element, parsed as an object,
        /// to AssetsInfo; an element that is not a JSON object makes JObject.Parse throw.
        /// waitForUpdateAll runs once after the whole list.
        /// </summary>
        void parseGiftInfo(JToken giftData)
        {
            if (giftData == null)
            {
                return;
            }

            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            JArray giftArray = JArray.Parse(giftData.ToString());
            for (int i = 0; i < giftArray.Count; i++)
            {
                JObject giftInfoJson = JObject.Parse(giftArray[i].ToString());
                assetsInfo.addGiftInfoByJsonData(giftInfoJson);
            }

            assetsInfo.waitForUpdateAll();
        }

        /// <summary>
        /// Unit sale price for slot idx; an idx outside 0 to 3 throws IndexOutOfRangeException.
        /// </summary>
        public long getSellGold(int idx)
        {
            return giftPrice[idx];
        }

        public void close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
