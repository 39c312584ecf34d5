/*
 * Routes server messages from the search-family event to handlers registered per command id. Other
 * code registers handlers with the static addNetworkDelegate and sends requests with
 * sendNetworkCmd, which goes through the current instance's socket client. dataCallback only
 * queues each message; Update takes one message per frame and calls every handler listed for its
 * cid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SYNEVAN
{
    public class FamilyArenaWidget : YZSocket.AbstractNetCallback
    {
        private bool bInitControl;
        private bool bInitDelegate;

        private static FamilyArenaWidget _instance = null;

        private List<YZSocket.Message> messageList = new List<YZSocket.Message>();

        /// <summary>
        /// Maps a command id to a List of NetworkCallbackDelegate; the map is shared by all
        /// instances and emptied in Awake.
        /// </summary>
        private static Hashtable mapCallback = new Hashtable();

        public static void addNetworkDelegate(int nNetworkCmd, NetworkCallbackDelegate callback)
        {
            List<NetworkCallbackDelegate> oCallbacks = null;
            if (!mapCallback.ContainsKey(nNetworkCmd))
            {
                oCallbacks = new List<NetworkCallbackDelegate>();
                mapCallback.Add(nNetworkCmd, oCallbacks);
            }
            else
            {
                oCallbacks = (List<NetworkCallbackDelegate>)mapCallback[nNetworkCmd];
            }

            // Adding the same delegate twice for one id keeps a single entry, and removing an id
            // or delegate that is not registered does nothing.
            if (!oCallbacks.Contains(callback))
            {
                oCallbacks.Add(callback);
            }
        }

        public static void removeNetworkDelegate(int nNetworkCmd, NetworkCallbackDelegate callback)
        {
            if (!mapCallback.ContainsKey(nNetworkCmd))
            {
                return;
            }

            List<NetworkCallbackDelegate> oCallbacks = (List<NetworkCallbackDelegate>)mapCallback[nNetworkCmd];
            if (oCallbacks.Contains(callback))
            {
                oCallbacks.Remove(callback);
            }
        }

        public static void sendNetworkCmd(int nNetworkCmd, Hashtable data)
        {
            // If no instance has run Awake, the command is dropped without notice.
            if (_instance != null)
            {
                _instance.sclient.send(nNetworkCmd, data);
            }
        }

        void Awake()
        {
            _instance = GetComponent<FamilyArenaWidget>();
            // Clearing here drops any handler registered before this Awake, so registration has to
            // happen after the widget exists.
            mapCallback.Clear();
        }

        void Update()
        {
            if (messageList.Count > 0)
            {
                YZSocket.Message msg = messageList[0];
                handleUIMessage(msg);
                // Remove takes out the first matching entry, which is the message at index 0 just
                // handled, so queued messages are processed in arrival order at one per frame.
                this.messageList.Remove(msg);
            }
        }

        private void addDelegate()
        {
            // The flag keeps subscriptions from being added twice; unsubscribing with new delegate
            // instances works because delegates with the same target and method compare equal.
            if (!bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect += new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect += new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                initNetWork();
                sclient.CallBack_Search_Family_Event += new YZSocket.Constant.CallBack_Search_Family_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect -= new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect -= new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Search_Family_Event -= new YZSocket.Constant.CallBack_Search_Family_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        void OnEnable()
        {
            addDelegate();
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
        }

        void OnDisable()
        {
            removeDelegate();
        }

        private void initControl()
        {
        }

        public override void netError()
        {
        }

        #region connectCallback
        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }

        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }
        #endregion
        private void handleUIMessage(YZSocket.Message msg)
        {
            int cid = msg.cid;
            JsonData data = msg.getJData();
            try
            {

                // Messages with no registered handlers are dropped; a handler that throws is
                // logged, and the remaining handlers for that message are skipped.
                if (mapCallback.ContainsKey(cid))
                {
                    List<NetworkCallbackDelegate> oCallbacks = (List<NetworkCallbackDelegate>)mapCallback[cid];
                    foreach (var item in oCallbacks)
                    {
                        if (item != null)
                        {
                            item(data);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                YZDebug.Log("handle net cmd error!" + e.ToString());
            }

        }

        public void dataCallback(YZSocket.Message msg)
        {
            this.messageList.Add(msg);
        }
    
    }
}
