// 网络事件的命名空间(GameDataReciver using 它): 事件都在 SocketClient 上, 这里没有成员
namespace YZSocket.Event
{
}
