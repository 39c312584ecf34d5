// 通用工具的命名空间(界面 using 它): 用到的转换与扩展在 ConvertUtil 和 SYNEVAN.Extends 中, 这里没有成员
namespace Common.Utility
{
}
