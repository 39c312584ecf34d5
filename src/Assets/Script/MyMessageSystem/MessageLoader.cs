/*
 * Lazily created singleton that subscribes to the socket client's push stream in its constructor,
 * so nothing is received until getInstance is first called. Each push with command 100 and code 1
 * becomes MyMessageItem objects, raised one at a time, followed by the raw user data.
 */
using LitJson;
using YZSocket;

namespace SYNEVAN
{
	/// <summary>
	/// 邮件推送(100)的接收者: 把推来的新邮件和用户数据通知给邮件界面。
	/// 邮件由 PushListener 存入本地库(userMessage)
	/// </summary>
	public class MessageLoader
	{
		public delegate void CallBack_Recived_My_Message_Delegate(MyMessageItem item);
		public delegate void CallBack_Recived_Message_User_Delegate(JsonData user);

		public event CallBack_Recived_My_Message_Delegate CallBack_Recived_My_Message_Event;
		public event CallBack_Recived_Message_User_Delegate CallBack_Recived_Message_User_Event;

		private static MessageLoader _instance = null;

		public static MessageLoader getInstance()
		{
			if (_instance == null)
			{
				_instance = new MessageLoader();
			}
			return _instance;
		}

		private MessageLoader()
		{
			SocketClient.GetInstance().CallBack_Push_Data_Event += dataCallback;
		}

		private void dataCallback(Message msg)
		{
			if (msg.cid != 100)
			{
				return;
			}

			JsonData data = msg.getJData();
			// Pushes with a missing code or a code other than 1 are dropped entirely, including
			// their user data.
			if (data == null || data["code"] == null || ConvertUtil.ToInt32(data["code"]) != 1)
			{
				return;
			}

			// If nobody listens for messages, the results are not parsed at all.
			if (data["results"] != null && CallBack_Recived_My_Message_Event != null)
			{
				long nUID = UserInfo.getInstance().getUserId();
				JsonData jsonList = data["results"];
				for (int i = 0; i < jsonList.Count; ++i)
				{
					JsonData json = jsonList[i];
					// Entries without content are skipped; the rest are stamped with the current
					// user's ID, not an ID taken from the push.
					if (json == null || json["content"] == null)
					{
						continue;
					}

					MyMessageItem item = new MyMessageItem();
					item.m_nUID = nUID;
					item.m_nMessageID = ConvertUtil.ToInt64(json["id"]);
					item.m_strMessage = ConvertUtil.ToString(json["content"]);
					item.m_gift = ConvertUtil.ToString(json["items"]);
					item.m_state = ConvertUtil.ToInt32(json["state"]);
					item.m_strSendTime = ConvertUtil.ToString(json["sendtime"]);
					CallBack_Recived_My_Message_Event(item);
				}
			}

			if (data["user"] != null && CallBack_Recived_Message_User_Event != null)
			{
				CallBack_Recived_Message_User_Event(data["user"]);
			}
		}
	}
}
