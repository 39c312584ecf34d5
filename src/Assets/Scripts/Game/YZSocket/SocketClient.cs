/*
 * Manages one TCP connection to the game server, writes length-prefixed JSON frames and reads them
 * on a background thread. The reader thread and failing sends never call user code directly.
 * Received messages go into m_oReceived, connect and disconnect notices go into m_oNotices, and
 * the main thread drains both in dispatch. Closing clears the client fields before closing the
 * socket, so an old reader thread can tell a deliberate close from a dropped connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;

namespace YZSocket
{
    /// <summary>
    /// 游戏服务器连接:每条消息为4字节大端长度加UTF-8 JSON {"cid":N,"data":{...}}。
    /// 读线程收到的消息在主线程的dispatch中派发。
    /// </summary>
    public partial class SocketClient
    {
        private static SocketClient instance;

        private TcpClient m_oClient;
        private NetworkStream m_oStream;
        /// <summary>
        /// Serializes frame writes, and the close done from the reader thread, so a header and its
        /// body are never split by another write.
        /// </summary>
        private readonly object m_oLock = new object();
        private readonly Queue<Message> m_oReceived = new Queue<Message>();
        private readonly Queue<Action> m_oNotices = new Queue<Action>();

        public static SocketClient GetInstance()
        {
            if (instance == null)
            {
                instance = new SocketClient();
            }
            return instance;
        }

        public bool isConnected
        {
            // TcpClient.Connected reflects the last socket operation, so a dropped peer can still
            // read as connected until a read or write fails.
            get { return m_oClient != null && m_oClient.Connected; }
        }

        /// <summary>
        /// 发送消息,未连接时先连接; 返回发出的字节数, 未发出为 0
        /// </summary>
        public int send(int cid, Hashtable data)
        {
            if (!checkConn())
            {
                return 0;
            }
            Hashtable ht = new Hashtable();
            ht.Add("cid", cid);
            ht.Add("data", data == null ? new Hashtable() : data);
            byte[] body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(ht));
            // HostToNetworkOrder followed by GetBytes gives big-endian bytes on any host; for
            // example, a 300-byte body gives the header 00 00 01 2C.
            byte[] head = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(body.Length));
            try
            {
                lock (m_oLock)
                {
                    m_oStream.Write(head, 0, 4);
                    m_oStream.Write(body, 0, body.Length);
                }
                return head.Length + body.Length;
            }
            catch (Exception e)
            {
                YZDebug.Log("send " + cid + " failed:" + e.Message);
                closeSocket(true);
                return 0;
            }
        }

        /// <summary>
        /// 检查连接,断开时重连
        /// </summary>
        public bool checkConn()
        {
            // Connecting is synchronous, so send blocks the calling thread until the connect
            // attempt ends.
            return isConnected || connect();
        }

        public void reconnect()
        {
            closeSocket(false);
            connect();
        }

        public void close()
        {
            closeSocket(false);
        }

        private bool connect()
        {
            string[] addr = Constant.SERVER.Split(':');
            try
            {
                TcpClient client = new TcpClient();
                // A SERVER value without ':' or with a non-numeric port fails inside the try and
                // is reported as a connect failure.
                client.Connect(addr[0], int.Parse(addr[1]));
                m_oClient = client;
                m_oStream = client.GetStream();
                // The reader thread gets this client object rather than the field, so it keeps
                // working on its own socket and can compare itself with m_oClient later.
                Thread reader = new Thread(() => readLoop(client));
                reader.IsBackground = true;
                reader.Start();
                notice(true, true, Erro_Socket.SUCCESS, string.Empty);
                return true;
            }
            catch (Exception e)
            {
                YZDebug.Log("connect " + Constant.SERVER + " failed:" + e.Message);
                notice(true, false, Erro_Socket.CONNECT_CONNECED_ERROR, e.Message);
                return false;
            }
        }

        private void closeSocket(bool bNotice)
        {
            TcpClient client = m_oClient;
            // The fields are cleared before Close. When the reader thread's read then fails, it
            // sees that m_oClient no longer equals its client and exits without a second close or
            // notice.
            m_oClient = null;
            m_oStream = null;
            if (client != null)
            {
                client.Close();
                // Deliberate closes through close or reconnect pass false, so only failures
                // produce a disconnect callback.
                if (bNotice)
                {
                    notice(false, false, Erro_Socket.DISCONNECT_ERROR, string.Empty);
                }
            }
        }

        /// <summary>
        /// 连接通知,在主线程回调
        /// </summary>
        private void notice(bool bConnect, bool success, Erro_Socket error, string exception)
        {
            lock (m_oNotices)
            {
                // The callback is looked up when dispatch runs, so a delegate assigned after the
                // notice was queued is the one that gets called.
                m_oNotices.Enqueue(() =>
                {
                    if (bConnect && Constant.callBack_Connect != null)
                    {
                        Constant.callBack_Connect(success, error, exception);
                    }
                    else if (!bConnect && Constant.callBack_Disconnect != null)
                    {
                        Constant.callBack_Disconnect(success, error, exception);
                    }
                });
            }
        }

        private void readLoop(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[4];
                while (true)
                {
                    readFully(stream, head);
                    int len = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0));
                    byte[] body = new byte[len];
                    readFully(stream, body);
                    JsonData json = JsonMapper.ToObject(Encoding.UTF8.GetString(body));
                    JsonData data = json["data"];
                    // Example: a frame whose data is an object with code 3 gives sid 3; null or
                    // non-object data gives 0.
                    int code = data != null && data.IsObject && data["code"] != null ? ConvertUtil.ToInt32(data["code"]) : 0;
                    lock (m_oReceived)
                    {
                        m_oReceived.Enqueue(new Message(ConvertUtil.ToInt32(json["cid"]), code, data));
                    }
                }
            }
            catch (Exception e)
            {
                // Only the reader of the current client closes the socket and sends a notice; a
                // reader left from an earlier connection ends silently.
                if (m_oClient == client)
                {
                    YZDebug.Log("socket closed:" + e.Message);
                    lock (m_oLock)
                    {
                        closeSocket(true);
                    }
                }
            }
        }

        private static void readFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                // Read returns 0 when the peer has closed, and the exception this throws ends
                // readLoop.
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
        }

        /// <summary>
        /// 在主线程派发收到的消息和连接通知
        /// </summary>
        public void dispatch()
        {
            while (true)
            {
                Action action;
                lock (m_oNotices)
                {
                    // Each item is taken under the lock but run outside it, so handlers can send
                    // or cause new notices. Items added in the meantime are handled in the same
                    // call.
                    if (m_oNotices.Count == 0) break;
                    action = m_oNotices.Dequeue();
                }
                action();
            }
            while (true)
            {
                Message msg;
                lock (m_oReceived)
                {
                    if (m_oReceived.Count == 0) break;
                    msg = m_oReceived.Dequeue();
                }
                // Notices drain before messages, so a queued connect callback runs before the
                // messages handled in the same dispatch call.
                raise(msg);
                NetworkMgr.onMessage(msg);
            }
        }

        /// <summary>
        /// 调用各事件的监听,同一监听只调用一次
        /// </summary>
        private void fire(Message msg, params Delegate[] events)
        {
            List<Delegate> called = new List<Delegate>();
            foreach (Delegate ev in events)
            {
                if (ev == null) continue;
                foreach (Delegate d in ev.GetInvocationList())
                {
                    // A delegate with the same target and method is called only once, even if it
                    // appears in several events or several times in one event.
                    if (called.Exists(c => c.Target == d.Target && c.Method == d.Method)) continue;
                    called.Add(d);
                    try
                    {
                        d.DynamicInvoke(msg);
                    }
                    catch (TargetInvocationException e)
                    {
                        // DynamicInvoke wraps a listener's exception in TargetInvocationException;
                        // logging the inner exception here lets the remaining listeners still run.
                        Debug.LogException(e.InnerException);
                    }
                }
            }
        }
    }
}
