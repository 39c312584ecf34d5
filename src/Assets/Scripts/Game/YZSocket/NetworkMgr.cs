/*
 * Sends commands through the shared SocketClient and routes incoming messages to delegates
 * registered per command number.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SYNEVAN;
using YZSocket;

namespace SYNEVAN
{
    public delegate void NetworkCallbackDelegate(JsonData data);
}

/// <summary>
/// 按命令号收发服务器消息,与SocketClient同一连接
/// </summary>
public class NetworkMgr
{
    private static Dictionary<int, NetworkCallbackDelegate> s_dictCallbacks = new Dictionary<int, NetworkCallbackDelegate>();

    public static void sendNetworkCmd(int nCmd, Hashtable data)
    {
        SocketClient.GetInstance().send(nCmd, data);
    }

    public static void addNetworkDelegate(int nCmd, NetworkCallbackDelegate callback)
    {
        NetworkCallbackDelegate callbacks;
        s_dictCallbacks.TryGetValue(nCmd, out callbacks);
        // When no delegate exists yet, TryGetValue leaves null, and null plus callback is just
        // callback. Adding the same delegate twice makes it run twice.
        s_dictCallbacks[nCmd] = callbacks + callback;
    }

    public static void removeNetworkDelegate(int nCmd, NetworkCallbackDelegate callback)
    {
        NetworkCallbackDelegate callbacks;
        if (s_dictCallbacks.TryGetValue(nCmd, out callbacks))
        {
            // Removing the last delegate leaves a null entry, which onMessage skips.
            s_dictCallbacks[nCmd] = callbacks - callback;
        }
    }

    /// <summary>
    /// SocketClient在主线程派发消息时调用
    /// </summary>
    public static void onMessage(Message msg)
    {
        NetworkCallbackDelegate callbacks;
        if (s_dictCallbacks.TryGetValue(msg.cid, out callbacks) && callbacks != null)
        {
            // Every registered delegate receives the same MessageData wrapper.
            callbacks(msg.getJData());
        }
    }
}
