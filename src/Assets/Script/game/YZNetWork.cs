// 网络层的命名空间(牌局与拍卖界面 using 它): 收发由 YZSocket.SocketClient 完成, 调用者没有用到其中的类型
namespace YZNetWork
{
}
