/*
 * Polls the server for per-room online counts and passes them to listeners grouped by OnlineType.
 * While enabled, a repeating invoke sends request 5101 with room ids 1 to 8. The socket callback
 * only queues the reply, and Update handles one queued message per frame: it stores each room's
 * count and the "ticket" value, then calls every listener registered for each type. The listener
 * table is static and shared, but OnEnable and OnDisable both clear it, so listeners must be added
 * after the component is enabled, and they are dropped when it is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SYNEVAN
{
    /// <summary>
    /// 定时获取在线列表
    /// </summary>
    public class OnlineNumTimer : YZSocket.AbstractNetCallback
    {
        /// <summary>
        /// Replies queued by dataCallback and drained one per frame by Update, in arrival order.
        /// </summary>
        private List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        /// <summary>
        /// Guards addDelegate and removeDelegate so the socket events are subscribed at most once
        /// and are unsubscribed only when they were subscribed.
        /// </summary>
        private bool bInitDelegate;
        /// <summary>
        /// Sent as the "rids" field of each 5101 request. Ids 1 to 8 match the eight slots of
        /// m_nOnline, with room id n stored at index n-1.
        /// </summary>
        private string strRoomID = string.Format("1,2,3,4,5,6,7,8");
        /// <summary>
        /// Latest count per room, at index room id minus 1; resetNum zeroes it on enable and on
        /// disable.
        /// </summary>
        private int[] m_nOnline = new int[8];
        /// <summary>
        /// Last "ticket" value from a reply. resetNum does not touch it, so it keeps its value
        /// across disable and enable.
        /// </summary>
        private int m_nLottery;
        public OnlineNumTimer()
        { 
        }

        /// <summary>
        /// Static map from OnlineType to a List&lt;numChangeDelegate&gt;; a type has an entry only
        /// after a listener was added for it.
        /// </summary>
        private static Hashtable mapDelegate = new Hashtable();

        public int getOnlineNum(OnlineType kType)
        {
            int nNum = 0;
            // Types whose numeric value is 1..8 read the matching room slot directly; for example,
            // value 3 reads m_nOnline[2]. The three aggregate types reach their branches only if
            // their values lie outside that range, and any other value returns 0.
            if (kType > 0 && (int)kType <= m_nOnline.Length)
            {
                nNum = m_nOnline[(int)kType - 1];
            }
            else if(kType == OnlineType.kHallMiddle)
            {
                // Sum of rooms 4, 5 and 2 (indices 3, 4 and 1). notifyNumChange computes the same
                // sum, so the two must be changed together.
                nNum = m_nOnline[3] + m_nOnline[4] + m_nOnline[1];
            }
            else if(kType == OnlineType.kHallRegal)
            {
                // Sum of rooms 6, 7 and 8.
                nNum = m_nOnline[5] + m_nOnline[6] + m_nOnline[7];
            }
            else if(kType == OnlineType.kHallLottery)
            {
                nNum = m_nLottery;
            }
            return nNum;
        }

        /// <summary>
        /// 添加在线人数变更监听
        /// </summary>
        /// <param name="kType"></param>
        public static void addOnlineListener(OnlineType kType, numChangeDelegate callback)
        {
            List<numChangeDelegate> list = null;
            if (!mapDelegate.ContainsKey(kType))
            {
                list = new List<numChangeDelegate>();
                mapDelegate.Add(kType, list);
            }
            else
            {
                list = (List<numChangeDelegate>)mapDelegate[kType];
            }
            // Adding the same delegate again for a type is ignored, so each delegate is called
            // once per notification.
            if (!list.Contains(callback))
            {
                list.Add(callback);
            }
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="kType"></param>
        /// <param name="callback"></param>
        public static void removeOnlineListener(OnlineType kType, numChangeDelegate callback)
        {
            // An unknown type or an unregistered callback makes this a no-op.
            if (mapDelegate.ContainsKey(kType))
            {
                List<numChangeDelegate> list = (List<numChangeDelegate>)mapDelegate[kType];
                if (list.Contains(callback))
                {
                    list.Remove(callback);
                }
            }
        }

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                YZSocket.Constant.callBack_Connect += new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect += new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                initNetWork();
                sclient.CallBack_Get_Room_User_Event += new YZSocket.Constant.CallBack_Get_Room_User_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }
        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                // Unsubscribing with a new delegate instance works because delegates with the same
                // target and method compare equal.
                YZSocket.Constant.callBack_Connect -= new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect -= new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Get_Room_User_Event -= new YZSocket.Constant.CallBack_Get_Room_User_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }
        private void OnEnable()
        {
            // Clearing here discards any listener added before the component was enabled. resetNum
            // makes the rooms read 0 until the first reply arrives.
            mapDelegate.Clear();
            resetNum();
            addDelegate();
            // Invokes the parameterless getOnlineNum by name: the first request goes out 1 s after
            // enable, then one every 10 s until OnDisable cancels it.
            this.InvokeRepeating("getOnlineNum", 1f, 10f);
        }
        private void OnDisable()
        {
            mapDelegate.Clear();
            resetNum();
            removeDelegate();
            this.CancelInvoke("getOnlineNum");
        }
        private void resetNum()
        {
            for (int i = 0; i < m_nOnline.Length; i++)
            {
                m_nOnline[i] = 0;
            }
        }
        private void getOnlineNum()
        {
            if (string.IsNullOrEmpty(strRoomID))
            {
                return;
            }
            Hashtable ht = new Hashtable();
            ht.Add("rids", strRoomID);
            sclient.send(5101, ht);
        }

        /// <summary>
        /// Ignores replies that lack "code" or "rooms", or whose code is not 1. For example,
        /// {"code":1,"rooms":[{"id":3,"c":12}],"ticket":5} sets m_nOnline[2] to 12 and m_nLottery
        /// to 5, then notifies.
        /// </summary>
        private void getOnlineNumCallback(LitJson.JsonData data)
        {
            if (data == null || data["code"] == null || data["rooms"] == null)
            {
                return;
            }
            int nRes = ConvertUtil.ToInt32(data["code"]);
            if (nRes != 1)
            {
                return;
            }
            LitJson.JsonData roomArrData = data["rooms"];
            for (int i = 0; i < roomArrData.Count; i++)
            {
                LitJson.JsonData roomData = roomArrData[i];
                int nRoomid = ConvertUtil.ToInt32(roomData["id"]);
                int nNum = ConvertUtil.ToInt32(roomData["c"]);
                // Room ids are used as id-1 indexes, so only ids 1..8 fit the array.
                if (m_nOnline[nRoomid - 1] != nNum)
                {
                    m_nOnline[nRoomid - 1] = nNum;
                }
            }
            // A reply without "ticket" keeps the previous lottery count.
            if (data["ticket"] != null)
            {
                m_nLottery = ConvertUtil.ToInt32(data["ticket"]);
            }
            // Listeners are notified after every accepted reply, even when no count changed.
            notifyNumChange();
        }

        /// <summary>
        /// Sends each room's count to its own type, then the three aggregates. With rooms a..h,
        /// kHallMiddle receives d+e+b and kHallRegal receives f+g+h.
        /// </summary>
        private void notifyNumChange()
        {
            for (int i = 0; i < m_nOnline.Length; i++)
            {
                notifyNumChange((OnlineType)(i + 1), m_nOnline[i]);
            }
            int nTotal = m_nOnline[3] + m_nOnline[4] + m_nOnline[1];
            notifyNumChange(OnlineType.kHallMiddle, nTotal);
            nTotal = m_nOnline[5] + m_nOnline[6] + m_nOnline[7];
            notifyNumChange(OnlineType.kHallRegal, nTotal);
            notifyNumChange(OnlineType.kHallLottery, m_nLottery);
        }

        private void notifyNumChange(OnlineType kType, int nTotal)
        {
            if (!mapDelegate.ContainsKey(kType))
            {
                return;
            }
            List<numChangeDelegate> list = (List<numChangeDelegate>)mapDelegate[kType];
            // A callback that adds or removes a listener for the same type during this loop
            // changes the list being enumerated, and List throws on that.
            foreach (numChangeDelegate callback in list)
            {
                if (callback != null)
                {
                    callback(nTotal);
                }
            }
        }
        private void Start()
        {
        }
        private void Update()
        {
            // Handles one message per frame; extra replies wait in the queue.
            if (messageList.Count > 0)
            {
                YZSocket.Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        private void handleUIMessage(YZSocket.Message msg)
        {
            if (msg == null)
            {
                return;
            }
            switch (msg.cid)
            {
                case 5101:
                    getOnlineNumCallback(msg.getJData());
                    break;
            }
        }
        #region implement AbstractNetCallback
        public override void netError()
        {
        }


        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }
        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
        }
        public void dataCallback(YZSocket.Message msg)
        {
            // Only cid 5101 is queued; any other message raised on this event is dropped.
            switch (msg.cid)
            {
                case 5101:
                    messageList.Add(msg);
                    break;
            }
        }
        #endregion
    }
}
