// 扩展方法的命名空间(大厅界面 using 它): 它们用到的扩展(ToGold, findComponent...)在 SYNEVAN.Extends 中, 这里没有成员
namespace Extensions
{
}
