// 界面框架的命名空间(GameDataReciver using 它): 调用者没有用到其中的类型
namespace YZ.MVC
{
}
