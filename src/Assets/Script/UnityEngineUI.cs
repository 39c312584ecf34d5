// Unity 自带 UI 的命名空间(GameDataReciver using 它): 界面用 NGUI, 没有用到其中的类型
namespace UnityEngine.UI
{
}
