// 命令协议的命名空间(战局界面 using 它): 战局用到的命令号直接写在界面中, 这里没有成员
namespace using1.CmdProto
{
}
