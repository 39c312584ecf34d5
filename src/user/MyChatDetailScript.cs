using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using YZSocket;
using SYNEVAN;
using YZDedug;

/// <summary>
/// 私聊界面: 与一个玩家(0 为客服)的聊天记录和发送。
/// 记录存在本地库(MyMessageDB), 发送为 2004, 对方的话由推送 107 送来
/// </summary>
public class MyChatDetailScript : AbstractNetCallback
{
	private const int SEND_CHAT_CID = 2004;		// 发送私聊
	private const int PUSH_CHAT_CID = 107;		// 私聊推送

	public GameObject loadingWidget;

	private GameObject table;
	private UITable uiTable;
	private GameObject chatItem;
	private UIScrollBar scrollbar;
	private UIInput inputContent;
	private GameObject btnSend;

	private long m_nFriendID = 0;			// 聊天对象, 0 为客服
	private int m_nChatType = 0;			// 0 只能查看, 其他可以发送
	private string m_strSending = null;		// 已发出等待回应的内容

	private bool bInitControl = false;
	private bool bInitDelegate = false;
	private List<Message> messageList = new List<Message>();

	/// <summary>
	/// 显示与 nFriendID 的聊天, nChatType 为 0 时不能发送
	/// </summary>
	public void showMessageView(long nFriendID, int nChatType)
	{
		m_nFriendID = nFriendID;
		m_nChatType = nChatType;

		// SetActive on an already active object does not run OnEnable, so an open panel is
		// reloaded here instead.
		bool bShown = NGUITools.GetActive(gameObject);
		gameObject.SetActive(true);
		if (bShown)
		{
			initUI();
		}
	}

	private void initControl()
	{
		table = Extends.findGameObject(transform, "Scroll View/Table");
		uiTable = Extends.findComponent<UITable>(transform, "Scroll View/Table");
		chatItem = Extends.findGameObject(transform, "Scroll View/chat_item");
		scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
		inputContent = Extends.findComponent<UIInput>(transform, "bottom/inputMsg");
		btnSend = Extends.findGameObject(transform, "bottom/btnSend");

		// chat_item is only the template. addChatItem activates each copy.
		chatItem.SetActive(false);
		UIEventListener.Get(btnSend).onClick = sendChat;
	}

	private void addDelegate()
	{
		if (!bInitDelegate)
		{
			initNetWork();
			// Both events feed dataCallback, which keeps only 2004 and 107.
			sclient.CallBack_Friend_Event += dataCallback;
			sclient.CallBack_Push_Data_Event += dataCallback;
			bInitDelegate = true;
		}
	}

	private void removeDelegate()
	{
		if (bInitDelegate)
		{
			sclient.CallBack_Friend_Event -= dataCallback;
			sclient.CallBack_Push_Data_Event -= dataCallback;
			bInitDelegate = false;
		}
	}

	void OnEnable()
	{
		if (!bInitControl)
		{
			initControl();
			bInitControl = true;
		}
		addDelegate();
		initUI();
	}

	void OnDisable()
	{
		removeDelegate();
		clearList();
		// Dropping the pending text makes a 2004 reply that arrives after reopening get ignored.
		m_strSending = null;
		if (loadingWidget != null)
		{
			loadingWidget.SetActive(false);
		}
	}

	private void initUI()
	{
		inputContent.value = string.Empty;
		// Chat type 0 is view only, so the input and send button are hidden.
		inputContent.gameObject.SetActive(m_nChatType != 0);
		btnSend.SetActive(m_nChatType != 0);

		clearList();
		List<MyChatEntity> list = MyMessageDB.getInstance().getChatList(m_nFriendID);
		for (int i = 0; i < list.Count; i++)
		{
			addChatItem(list[i]);
		}
		refreshList();

		Extends.setTipsState(TipsID.kChatMessage, NewTipsEvent.kFriendTips, NewTipsType.kNone);
	}

	private void clearList()
	{
		if (table != null)
		{
			int nCount = table.transform.childCount;
			for (int i = 0; i < nCount; ++i)
			{
				Destroy(table.transform.GetChild(i).gameObject);
			}
			// Destroy waits until the end of the frame, so the children are detached now to keep
			// them out of the rebuilt table's Reposition.
			table.transform.DetachChildren();
		}
	}

	private void addChatItem(MyChatEntity chat)
	{
		GameObject go = NGUITools.AddChild(table, chatItem);
		go.SetActive(true);
		go.GetComponent<MyChatWidgetItem>().setData(chat);
	}

	private void refreshList()
	{
		if (uiTable != null)
		{
			uiTable.Reposition();
			uiTable.repositionNow = true;
		}
		if (scrollbar != null)
		{
			// A value of 1.0 puts the scroll bar at its end.
			scrollbar.value = 1.0f;
		}
	}

	private void sendChat(GameObject go)
	{
		string strMsg = inputContent.value;
		if (string.IsNullOrEmpty(strMsg))
		{
			TipsWidget.showTip("发送的内容不能为空!");
			return;
		}

		Hashtable ht = new Hashtable();
		ht.Add("uid", UserInfo.getInstance().getUserId());
		ht.Add("fuid", m_nFriendID);
		ht.Add("content", strMsg);
		sclient.send(SEND_CHAT_CID, ht);
		// The reply carries no text, so the sent text is kept for sendChatCallback.
		m_strSending = strMsg;

		if (loadingWidget != null)
		{
			loadingWidget.SetActive(true);
		}
	}

	void Update()
	{
		if (messageList.Count > 0)
		{
			Message msg = messageList[0];
			handleUIMessage(msg);
			messageList.Remove(msg);
		}
	}

	private void handleUIMessage(Message msg)
	{
		switch (msg.cid)
		{
			case SEND_CHAT_CID:
				sendChatCallback(msg.getJData());
				if (loadingWidget != null)
				{
					loadingWidget.SetActive(false);
				}
				break;
			case PUSH_CHAT_CID:
				receiveChat(msg.getJData());
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 发送回应: 成功时记下并显示这句话, 失败时提示错误码
	/// </summary>
	private void sendChatCallback(JsonData data)
	{
		// With nothing pending, e.g. after a close and reopen, the reply is dropped.
		if (data == null || data["code"] == null || m_strSending == null)
		{
			return;
		}

		int nCode = ConvertUtil.ToInt32(data["code"]);
		if (nCode == 1)
		{
			MyChatEntity chat = new MyChatEntity();
			chat.nUID = m_nFriendID;
			// nSend 1 marks the user's own line, and pushed lines use 0.
			chat.nSend = 1;
			chat.strUName = string.Empty;
			chat.strImg = string.Empty;
			chat.strCtx = m_strSending;
			chat.strTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			MyMessageDB.getInstance().addChat(chat);

			addChatItem(chat);
			refreshList();
			// Input is cleared only on success, so failed text stays for another try.
			inputContent.value = string.Empty;
		}
		else
		{
			WidgetMgr.getInstance().showToastWidget(nCode, false);
		}
		m_strSending = null;
	}

	/// <summary>
	/// 推送的私聊: 每条都记下, 聊天对象的显示出来
	/// </summary>
	private void receiveChat(JsonData data)
	{
		if (data == null || data["code"] == null || ConvertUtil.ToInt32(data["code"]) != 1 || data["results"] == null)
		{
			return;
		}

		JsonData jsonList = data["results"];
		for (int i = 0; i < jsonList.Count; ++i)
		{
			JsonData item = jsonList[i];
			if (item == null)
			{
				continue;
			}

			MyChatEntity chat = new MyChatEntity();
			chat.nUID = ConvertUtil.ToInt64(item["uid"]);
			chat.nSend = 0;
			chat.strUName = ConvertUtil.ToString(item["uname"]);
			chat.strImg = ConvertUtil.ToString(item["img"]);
			chat.nSex = ConvertUtil.ToInt32(item["sex"]);
			chat.strCtx = ConvertUtil.ToString(item["content"]);
			chat.strTime = ConvertUtil.ToString(item["sendtime"]);
			MyMessageDB.getInstance().addChat(chat);

			// Pushes from other users are stored but shown only in their own chat.
			if (chat.nUID == m_nFriendID)
			{
				addChatItem(chat);
			}
		}
		refreshList();
	}

	public void dataCallback(Message msg)
	{
		switch (msg.cid)
		{
			case SEND_CHAT_CID:
			case PUSH_CHAT_CID:
				messageList.Add(msg);
				break;
			default:
				break;
		}
	}
}
