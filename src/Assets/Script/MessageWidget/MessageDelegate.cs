using UnityEngine;

namespace SYNEVAN
{
	/// <summary>
	/// 邮件项的按钮回调(删除/领取/前往):邮件信息和邮件项物体
	/// </summary>
	public delegate void MessageDelegate(MessageItem oItemInfo, GameObject item);
}
