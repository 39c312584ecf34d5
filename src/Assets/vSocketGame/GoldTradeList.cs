/*
 * Shows a paged list of gold trade offers from the socket server and lets the user filter it and
 * buy, sell or withdraw offers. OnEnable subscribes to the socket client, clears the grid and
 * requests the current page. Replies arriving through dataCallback are queued, and Update handles
 * one per frame, sending each by command id to a callback that updates the grid, user info or tips
 * and then hides a loading widget. nCurrentPage, nTotalPage and bShowCanBuyIn feed every list
 * request. A successful sell, and every purchase or withdraw reply that carries a code, ends by
 * requesting the list again.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using YZSocket;
using System;
using System.Collections.Generic;

namespace SYNEVAN
{
    public class GoldTradeList : AbstractNetCallback
    {
        public GameObject grid;
        public GameObject tradePrefabs;
        public GameObject loadingWidgetRight;
        public GameObject loadingWidgetFull;
        public GameObject tipsWidget;

        /// <summary>
        /// Guards addDelegate and removeDelegate so repeated enable and disable cycles subscribe
        /// each handler once and only remove handlers that were added.
        /// </summary>
        private bool bInitDelegate = false;

        public GameObject sellOffWidget;
        public GameObject putOffConfirmWidget;
        public GameObject purchaseGoldConfirmWidget;

        Transform checkShowCanBuyIn;
        /// <summary>
        /// Found by child name in Awake; when a lookup fails the field stays null and
        /// updateControlState leaves that button alone.
        /// </summary>
        Transform btnPrevPage;
        Transform btnNextPage;

        /// <summary>
        /// When true, list requests carry "crystal" = 1; onlyShowCanBuyin toggles it.
        /// </summary>
        bool bShowCanBuyIn;

        /// <summary>
        /// 1-based page index; getGoldTradeList clamps it into 1..nTotalPage before each request,
        /// and nTotalPage is replaced by the server's "tp" value.
        /// </summary>
        int nCurrentPage = 1;
        int nTotalPage = 1;
        int nTax = 5;

        /// <summary>
        /// Subscribes the connect, disconnect and trade-data handlers only once; initNetWork runs
        /// before the sclient event is subscribed.
        /// </summary>
        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(this.connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
                this.initNetWork();
                sclient.CallBack_Get_Trade_Data_Event += new YZSocket.Constant.CallBack_Get_Trade_Data_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                // Unsubscribing with a fresh delegate works because C# delegate equality compares
                // target and method, so these remove the handlers added in addDelegate.
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(this.connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
                sclient.CallBack_Get_Trade_Data_Event -= new YZSocket.Constant.CallBack_Get_Trade_Data_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        // Use this for initialization
        void OnEnable()
        {
            // Subscribing comes first so the reply to the request below has a handler; the grid is
            // emptied so rows from the last visit are not shown while loading.
            addDelegate();
            clearList();
            getGoldTradeList();
        }

        void OnDisable()
        {
            // Unsubscribes so replies are not queued while hidden, and hides the side loading
            // widget so it is not left showing on the next enable.
            removeDelegate();
            if (loadingWidgetRight != null)
                loadingWidgetRight.SetActive(false);
        }

        void Awake()
        {
            if (checkShowCanBuyIn == null)
            {
                checkShowCanBuyIn = transform.FindChild("only_show_can_buy_in");
            }

            if (btnPrevPage == null)
            {
                btnPrevPage = transform.FindChild("prve_page");
            }

            if (btnNextPage == null)
            {
                btnNextPage = transform.FindChild("next_page");
            }

            if (grid == null || tradePrefabs == null || loadingWidgetRight == null
                || tipsWidget == null || sellOffWidget == null || putOffConfirmWidget == null
                || purchaseGoldConfirmWidget == null || loadingWidgetFull == null)
            {
                Debug.LogError("there ars some object is not to set");
            }
        }

        // Use this for initialization
        void Start()
        {
        
        }
        /// <summary>
        /// Replies waiting to be handled in Update; dataCallback adds only command ids 2005 to
        /// 2008.
        /// </summary>
        protected List<Message> messageList = new List<Message>();
        // Update is called once per frame
        void Update()
        {
            // Handles at most one queued reply per frame, oldest first, so several replies that
            // arrive together are spread over successive frames.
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
            // Each command id has its own callback; the list reply hides loadingWidgetRight, while
            // the sell, purchase and withdraw replies hide loadingWidgetFull.
            switch (cid)
            {
                case 2005:
                    {
                        getGoldTradeListCallback(msg.getJData());
                        if (loadingWidgetRight != null)
                        {
                            loadingWidgetRight.SetActive(false);
                        }
                    }
                    break;
                case 2006:
                    {
                        sellOffGoldCallback(msg.getJData());
                        if (loadingWidgetFull != null)
                        {
                            loadingWidgetFull.SetActive(false);
                        }
                    }
                    break;
                case 2007:
                    {
                        purchaseUserGoldCallback(msg.getJData());
                        if (loadingWidgetFull != null)
                        {
                            loadingWidgetFull.SetActive(false);
                        }
                    }
                    break;
                case 2008:
                    {
                        putoffUserGoldCallback(msg.getJData());
                        if (loadingWidgetFull != null)
                        {
                            loadingWidgetFull.SetActive(false);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Destroy only takes effect at the end of the frame, so DetachChildren empties the grid at
        /// once and rows added right after are laid out without the old ones; the grid's parent is
        /// then moved back to its local origin.
        /// </summary>
        void clearList()
        {
            if (grid != null)
            {
                UIGrid listGrid = grid.GetComponent<UIGrid>();
                BetterList<Transform> childList = listGrid.GetChildList();
                for (int i = 0; i < childList.size; ++i)
                {
                    DestroyObject(childList[i].gameObject);
                }
                grid.gameObject.transform.DetachChildren();
            }

            Transform gridParent = grid.transform.parent;
            if (gridParent != null)
            {
                gridParent.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }
        }
        public override void netError()
        {

        }
        public void connectCallback(bool success, Erro_Socket error, string exception)
        { 

        }
        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        { 
        }
        /// <summary>
        /// Queues replies with command ids 2005 to 2008 and drops the rest; the work on them is
        /// deferred to Update.
        /// </summary>
        public void dataCallback(Message msg)
        {
            int cid = msg.cid;
            switch (cid)
            {
                case 2005:
                    messageList.Add(msg);
                    break;
                case 2006:
                    messageList.Add(msg);
                    break;
                case 2007:
                    messageList.Add(msg);
                    break;
                case 2008:
                    messageList.Add(msg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clamps the page before sending: with nTotalPage 3, a page of 0 becomes 1 and a page of 5
        /// becomes 3.
        /// </summary>
        void getGoldTradeList()
        {
            if (nCurrentPage < 1)
                nCurrentPage = 1;

            if (nTotalPage < 1)
                nTotalPage = 1;

            if (nCurrentPage > nTotalPage)
                nCurrentPage = nTotalPage;

            // "pi" carries the page index, and "crystal" is added only while the buy-in filter is
            // on.
            Hashtable hData = new Hashtable();
            hData.Add("pi", nCurrentPage);
            if (bShowCanBuyIn)
                hData.Add("crystal", 1);
            sclient.send(2005, hData);
            // Shown here and hidden when the 2005 reply is handled in handleUIMessage.
            if (loadingWidgetRight != null )
            {
                loadingWidgetRight.SetActive(true);
            }
        }

        /// <summary>
        /// Applies a 2005 reply. A null body or one without "code" is ignored, and a code other
        /// than 1 shows a data-error tip. Otherwise the page count, tax and rows are taken from
        /// "tp", "tax" and "results" when present, and the page buttons are refreshed.
        /// </summary>
        void getGoldTradeListCallback(JObject data)
        {
            if (data == null)
                return;

            JToken token = null;
            if (!data.TryGetValue("code", out token))
            {
                return;
            }

            // Convert.ToInt16 throws for non-numeric text or codes outside -32768..32767, and
            // nothing here catches it.
            int ncode = Convert.ToInt16(token.ToString());
            if (ncode != 1)
            {
                if( tipsWidget != null )
                {
                    tipsWidget.GetComponent<TipsWidget>().getDataError();
                }
                return;
            }

            if (data.TryGetValue("tp", out token))
            {
                nTotalPage = Convert.ToInt16(token.ToString());
                bool bNoData = false;
                // A "tp" of 0 means no data, so the list view is told to hide its content;
                // nTotalPage is still raised to 1 so the page clamps keep working.
                if( nTotalPage == 0)
                {
                    bNoData = true;
                }

                if (nTotalPage < 1)
                    nTotalPage = 1;

                grid.transform.parent.GetComponent<ListViewMgr>().showListView(!bNoData);
            }

            if (data.TryGetValue("tax", out token))
            {
                double dTax = Convert.ToDouble(token.ToString());
                // The tax arrives as a fraction and is stored, truncated, as a percentage in a
                // static field of GoldSellOffWidget; for example, 0.5 becomes 50.
                GoldSellOffWidget.nTax = (int)(dTax*100);
            }

            if (data.TryGetValue("results", out token))
            {
                // Rows are rebuilt only when "results" is present; otherwise the old rows stay in
                // the grid.
                JArray arrayGoldTradeList = JArray.Parse(token.ToString());
                clearList();
                for (int i = 0; i < arrayGoldTradeList.Count; i++)
                {
                    JObject goldTradeData = JObject.Parse(arrayGoldTradeList[i].ToString());

                    addListItemByJson(goldTradeData);
                }

                // Lays out the newly added children in the grid.
                grid.GetComponent<UIGrid>().Reposition();
            }

            // Runs on every successful reply, even when "tp" is absent, so the buttons match the
            // current page.
            updateControlState();
        }

        /// <summary>
        /// Builds a TradeItem from one result row and adds it as a new child of the grid; a missing
        /// key leaves its field at the TradeItem default.
        /// </summary>
        void addListItemByJson(JObject data)
        {
            if(data == null)
            {
                return;
            }

            int nUserId = UserInfo.getInstance().getUserId();

            TradeItem item = new TradeItem();
            JToken token = null;
            if (data.TryGetValue("crystal", out token))
            {
                item.m_nCrystal = Convert.ToInt64(token.ToString());
            }

            if (data.TryGetValue("gold", out token))
            {
                item.m_nGold = Convert.ToInt64(token.ToString());
            }

            if (data.TryGetValue("id", out token))
            {
                item.m_nTradeID = Convert.ToInt64(token.ToString());
            }

            if (data.TryGetValue("selluid", out token))
            {
                item.m_nSellerID = Convert.ToInt64(token.ToString());
            }

            if (data.TryGetValue("unitprice", out token))
            {
                item.m_nUnitPrice = Convert.ToInt64(token.ToString());
            }

            string strColor = "ffffff";
            if (data.TryGetValue("color", out token))
            {
                strColor = token.ToString();
            }

            if (data.TryGetValue("username", out token))
            {
                // Wraps the seller name in NGUI colour markup: color ff0000 and username abc give
                // "[ff0000]abc[-]". Without a "color" key, ffffff is used.
                item.m_strSellerName = string.Format("[{0}]{1}[-]", strColor , token.ToString());
            }

            // Marks offers whose seller id equals the current user's id; the int user id is
            // widened to long for the comparison.
            item.m_bUserSellOff = item.m_nSellerID == nUserId;

            GameObject childObj = NGUITools.AddChild(grid, tradePrefabs);
            childObj.GetComponent<GoldTradeInfoMgr>().setTradeInfo(item);
        }

        /// <summary>
        /// At the last page the index stays the same but the page is still requested again, so page
        /// 3 of 3 reloads page 3.
        /// </summary>
        public void nextPage()
        {
            if( nCurrentPage < nTotalPage )
                nCurrentPage++;
            getGoldTradeList();
        }

        /// <summary>
        /// Never goes below 1; on page 1 it reloads page 1.
        /// </summary>
        public void prevpage()
        {
            if (nCurrentPage >= 2)
                nCurrentPage--;
            getGoldTradeList();
        }

        void updateControlState()
        {
            if (btnPrevPage != null)
            {
                // Previous is enabled only above page 1 and Next only below nTotalPage, so page 2
                // of 2 enables Previous and disables Next.
                btnPrevPage.GetComponent<UIButton>().isEnabled = (nCurrentPage>1);
            }

            if (btnNextPage != null)
            {
                btnNextPage.GetComponent<UIButton>().isEnabled = (nCurrentPage < nTotalPage);
            }
        }

        public void onlyShowCanBuyin()
        {
            // Toggling keeps the current page index, and getGoldTradeList clamps it against the
            // page count from the last reply.
            bShowCanBuyIn = !bShowCanBuyIn;
            getGoldTradeList();
        }


        /// <summary>
        /// Applies a 2006 reply. A code other than 1 shows a failure tip and leaves the sell widget
        /// open. On success, user data is refreshed from "user" when present, the sell widget
        /// closes and the list reloads.
        /// </summary>
        void sellOffGoldCallback(JObject data)
        {
            if(data == null)
            {
                return;
            }
            JToken token = null;
            if (!data.TryGetValue("code", out token))
            {
                return;
            }

            TipsWidget tipsCtrl = tipsWidget.GetComponent<TipsWidget>();

            // Unlike the other callbacks, this one parses with int.Parse, so any code in int range
            // is accepted.
            int ncode = int.Parse(token.ToString());
            if ( ncode != 1 )
            {
                if( tipsWidget != null )
                {
                    tipsCtrl.operaterFailed();
                }
                return;
            }

            if (data.TryGetValue("user", out token))
            {
                UserInfo userInfo = UserInfo.getInstance();
                userInfo.updateUserInfoByJson(token);
            }

            tipsCtrl.sellOffGoldSucceed();
            sellOffWidget.SetActive(false);
            getGoldTradeList();
        }

        /// <summary>
        /// Only fills and opens the confirmation widget with the offer's id, crystal and gold; this
        /// method sends no request.
        /// </summary>
        public void purchaseUserGold(TradeItem item)
        {
            if (purchaseGoldConfirmWidget != null)
            {
                purchaseGoldConfirmWidget.GetComponent<PurchaseGoldConfirm>().setPurchaseGoldInfo(item.m_nTradeID, item.m_nCrystal, item.m_nGold);
                purchaseGoldConfirmWidget.SetActive(true);
            }
        }

        public void putoffUserGold(TradeItem item)
        {
            // Opens the withdraw confirmation only when the widget exists and has a PutOffGold
            // component; otherwise nothing happens.
            if (putOffConfirmWidget != null)
            {
                PutOffGold control = putOffConfirmWidget.GetComponent<PutOffGold>();
                if (control != null)
                {
                    control.setPutOffGoldInfo(item.m_nTradeID, item.m_nGold);
                    putOffConfirmWidget.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Applies a 2007 reply. Code 1 refreshes user data from "user" and shows a success tip,
        /// each listed negative code picks its own tip, and any other code shows none.
        /// </summary>
        void purchaseUserGoldCallback(JObject data)
        {
            if (data == null)
            {
                return;
            }
            JToken token = null;
            if (!data.TryGetValue("code", out token))
            {
                return;
            }

            TipsWidget tipsCtrl = tipsWidget.GetComponent<TipsWidget>();

            int ncode = Convert.ToInt16(token.ToString());
            switch (ncode)
            {
                case 1:
                    if (data.TryGetValue("user", out token))
                    {
                        UserInfo userInfo = UserInfo.getInstance();
                        userInfo.updateUserInfoByJson(token);
                    }

                    tipsCtrl.purchaseSuccess();
                    break;
                case -98:
                    tipsCtrl.noEnoughtCrystal();
                    break;
                case -201:
                    tipsCtrl.goodHadSelledOut();
                    break;
                case -202:
                    tipsCtrl.goodNotExist();
                    break;
                case -203:
                    tipsCtrl.goodHadPutOff();
                    break;
                case -204:
                    tipsCtrl.goodOutOfDate();
                    break;
                default:
                    break;
            }

            // Runs for every reply that has a "code", success or not, so the dialog closes and the
            // list reloads after each purchase attempt.
            purchaseGoldConfirmWidget.SetActive(false);
            getGoldTradeList();
        }

        /// <summary>
        /// Applies a 2008 reply with the same code-to-tip mapping as purchases; the success tip
        /// shows the gold amount held in the static PutOffGold.m_nGold.
        /// </summary>
        void putoffUserGoldCallback(JObject data)
        {
            if (data == null)
            {
                return;
            }
            JToken token = null;
            if (!data.TryGetValue("code", out token))
            {
                return;
            }

            TipsWidget tipsCtrl = tipsWidget.GetComponent<TipsWidget>();

            int ncode = Convert.ToInt16(token.ToString());
            switch (ncode)
            {
                case -98:
                    tipsCtrl.noEnoughtCrystal();
                    break;
                case -201:
                    tipsCtrl.goodHadSelledOut();
                    break;
                case -202:
                    tipsCtrl.goodNotExist();
                    break;
                case -203:
                    tipsCtrl.goodHadPutOff();
                    break;
                case -204:
                    tipsCtrl.goodOutOfDate();
                    break;
                case 1:
                    if (data.TryGetValue("user", out token))
                    {
                        UserInfo userInfo = UserInfo.getInstance();
                        userInfo.updateUserInfoByJson(token);
                    }
                    tipsCtrl.putoffSucceed(PutOffGold.m_nGold);
                    break;
                default:
                    break;
            }

            // As with purchases, the dialog closes and the list reloads after any reply that
            // carries a "code".
            putOffConfirmWidget.SetActive( false );
            getGoldTradeList();
        }
    }
}
