/*
 * Result codes that SocketClient passes to the connect and disconnect callbacks.
 */
namespace YZSocket
{
    /// <summary>
    /// 连接错误
    /// </summary>
    public enum Erro_Socket
    {
        SUCCESS,
        CONNECT_CONNECED_ERROR,
        DISCONNECT_ERROR,
    }
}
