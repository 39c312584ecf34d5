// 网络数据缓冲的命名空间(大厅界面 using 它): 收发已由 SocketClient 完成, 调用者没有用到其中的类型
namespace YZSocket.YZBuffer
{
}
