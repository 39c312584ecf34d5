/*
 * Base class for MonoBehaviour scripts that talk to the server. They share the single SocketClient
 * instance and can override a network-error hook.
 */
using UnityEngine;

namespace YZSocket
{
    /// <summary>
    /// 收发服务器消息的脚本基类
    /// </summary>
    public abstract class AbstractNetCallback : MonoBehaviour
    {
        protected SocketClient sclient = SocketClient.GetInstance();

        public void initNetWork()
        {
            sclient = SocketClient.GetInstance();
        }

        public virtual void netError()
        {
        }
    }
}
