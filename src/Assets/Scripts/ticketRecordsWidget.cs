/*
 * Shows ticket records fetched from the server with command 10031. On enable it subscribes to
 * socket events, shows the loading widget and sends the request after half a second. The reply is
 * queued by dataCallback and handled one message per frame in Update, and its results are spread
 * over lTicketRecordsArray, one row per result and one item per card. On disable every row is
 * hidden, while the subscriptions stay in place and the flag keeps a later enable from adding them
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using YZSocket;
namespace SYNEVAN
{
    public class ticketRecordsWidget : AbstractNetCallback
    {
        private bool bInitDelegate;

        private List<Message> messageList = new List<Message>();

        public GameObject loadingWidget;


        public List<GameObject> lTicketRecordsArray;

        private void addDelegate()
        {
            if(!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_TicketRecords_Event += new Constant.CallBack_TicketRecords_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if(bInitDelegate)
            {
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_TicketRecords_Event -= new Constant.CallBack_TicketRecords_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        void OnDisable()
        {
            // Rows are hidden on every disable, so each reply starts from no visible rows.
            for (int i = 0; i < lTicketRecordsArray.Count; i++)
			{ 
			   if(lTicketRecordsArray[i] != null)
			   {
				lTicketRecordsArray[i].SetActive(false);
			   }
		    }
        }

        void OnEnable()
        {
            addDelegate();
            // Invoke calls getticketRecords by name after 0.5 seconds.
            Invoke("getticketRecords", 0.5f);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        void Update()
        {
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                this.messageList.Remove(msg);
            }

        }

        private void handleUIMessage(Message msg)
        {
            int cid = msg.cid;

            switch (cid)
            {
                // The loading widget is hidden only after a 10031 reply has been handled.
                case 10031:
                    {
                        YZDebug.Log("get ticketRecords Callback");
                         getticketRecordsCallback(msg.getJData());
                         if (loadingWidget != null)
                         {
                             loadingWidget.SetActive(false);
                         }
                    }
                    break;
            }
        }

        private void getticketRecords()
        {
            // If the object was deactivated before the delayed call fires, no request is sent.
            if (!NGUITools.GetActive(this.gameObject))
            {
                return;
            }
            Hashtable hashtable = new Hashtable();
            hashtable.Add("uid", UserInfo.getInstance().getUserId());

            sclient.send(10031, hashtable);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        
        private void getticketRecordsCallback(JsonData data)
        {
            // Nothing is shown unless code is 1 and results is present; total defaults to 0 when
            // missing.
            if (data == null || data["code"] == null)
            {
                return;
            }
            int code = ConvertUtil.ToInt32(data["code"]);
            if (code != 1 || data["results"] == null)
            {
                return;
            }

            int total = 0;
            if (data["total"] != null)
            {
                total = ConvertUtil.ToInt32(data["total"]);
            }

            // Rows 0 to total-1 are activated only if the list has at least total rows: with 5
            // rows and a total of 3, rows 0 to 2 appear, while a total of 6 activates none.
            showTicketRecords(total);
            JsonData ticket = data["results"];
            // Result x fills row x whether or not that row was activated above, so results must
            // not outnumber the rows.
            for (int x = 0; x < ticket.Count; x++)
            {
                JsonData result = ticket[x];
                if (result == null)
                {
                    continue;
                }

                // The row first opens as many items as the result has cards; then card i sets item
                // i's number from cardId and its type from cardType, each only when present.
                lTicketRecordsArray[x].GetComponent<ticketRecordsArray>().OpenTicketRecordsItems(result.Count);
                for (int i = 0; i < result.Count; i++)
                {
                    JsonData card = result[i];
                    if (card == null)
                    {
                        continue;
                    }


                    if (card["cardId"] != null)
                    {
                        lTicketRecordsArray[x].GetComponent<ticketRecordsArray>().TicketItem[i].GetComponent<ticketRecordsInfoMgr>().TicketPokerNumber(ConvertUtil.ToInt32(card["cardId"]));
                    }

                    if (card["cardType"] != null)
                    {
                        lTicketRecordsArray[x].GetComponent<ticketRecordsArray>().TicketItem[i].GetComponent<ticketRecordsInfoMgr>().TicketPoker(ConvertUtil.ToString(card["cardType"])); 
                    }
                }
            }
        }

        public void dataCallback(Message msg)
        {
            int cid = msg.cid;
            switch (cid)
            {
                // Only 10031 messages are queued, and any other cid from this event is ignored.
                case 10031:
                    {
                        messageList.Add(msg);
                    }
                    break;
            }
        }


        private void showTicketRecords(int number)
        {
            if (lTicketRecordsArray.Count >= number)
            {
                for (var x = 0; x < number; x++)
                {
                        lTicketRecordsArray[x].SetActive(true);
                }
            }
        }


        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, Erro_Socket error, string exeption)
        {
        }
    }
}
