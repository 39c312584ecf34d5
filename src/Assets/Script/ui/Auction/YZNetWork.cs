/// <summary>
/// 网络模块的命名空间: 引用它的界面(拍卖、赠送礼物、游戏)所用的收发都在YZSocket中, 这里没有类型
/// </summary>
namespace YZNetWork
{
}
