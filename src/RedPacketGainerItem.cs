/*
 * One row in a list of users who grabbed a red packet. setData stores the info, makes sure
 * controls and click handlers exist, and fills in the avatar, colored name and gained-gold text.
 * The avatar doubles as the show-info button, and the send-message button opens a chat with that
 * user. Handlers are removed on disable and added again on enable or on the next setData.
 */
using UnityEngine;
using SYNEVAN;

public class RedPacketGainerItemInfo
{
	public long m_nGainGold;				//红包获取金额
	/// <summary>
	/// Starts as an empty UserVo rather than null.
	/// </summary>
	public SYNEVAN.UserVo m_oUserVo = new SYNEVAN.UserVo();
}

public class RedPacketGainerItem : MonoBehaviour {

	private imageLoader m_oIcon;				//头像
	private UILabel m_labName;					//昵称
	private UILabel m_labContent;				//描述
	private UIButton m_btnSendMsg;				//发送消息按钮
	private UIButton m_btnShowInfo;				//查看信息按钮

	private RedPacketGainerItemInfo m_oItemInfo;//红包抢到者对象

	//----------------------------------------------------------------------------

	private bool m_bInitControl;		//是否已经初始化控件

	private bool m_bInitListener;		//是否已经初始化监听事件

	//----------------------------------------------------------------------------

	void initControl()
	{
		// The flag makes repeated calls from OnEnable and setData cheap after the first lookup.
		if(m_bInitControl)
		{
			return;
		}
		m_bInitControl = true;
		m_oIcon = Extends.findComponent<imageLoader>(transform, "icon");
		m_labName = Extends.findComponent<UILabel>(transform, "labName");
		m_labContent = Extends.findComponent<UILabel>(transform, "labContent");
		m_btnSendMsg = Extends.findComponent<UIButton>(transform, "btnSendMsg");
		// The show-info button is looked up at the icon path, so tapping the avatar opens the
		// player info.
		m_btnShowInfo = Extends.findComponent<UIButton>(transform, "icon");
	}

	void addListener()
	{
		if(m_bInitListener)
		{
			return;
		}
		m_bInitListener = true;
		UIEventListener.Get(m_btnSendMsg.gameObject).onClick = onClickSendMsg;
		UIEventListener.Get(m_btnShowInfo.gameObject).onClick = onClickShowInfo;
	}

	void removeListener()
	{
		// Clearing the flag lets addListener attach the handlers again on the next enable.
		m_bInitListener = false;
		UIEventListener.Get(m_btnSendMsg.gameObject).onClick = null;
		UIEventListener.Get(m_btnShowInfo.gameObject).onClick = null;
	}

	void initData()
	{
		long nUserId = m_oItemInfo.m_oUserVo.m_nUID;
		long nMyId = SYNEVAN.UserInfo.getInstance().getUserId();
		long nSystemId = 0;
		// Messaging is disabled on the current user's own row and on a row with uid 0; every other
		// row gets an enabled button.
		m_btnSendMsg.isEnabled = (nUserId == nMyId || nUserId == nSystemId) ? false : true;
	}

	//----------------------------------------------------------------------------

	public void setData(RedPacketGainerItemInfo info)
	{
		if(info == null)
		{
			YZDebug.Log("RedPacketGainerItem's setData's info is null");
			return;
		}
		m_oItemInfo = info;

		// Controls must be found before initData and the label writes, since setData can run
		// before OnEnable.
		initControl();
		addListener();
		initData();

		UserInfo user = UserInfo.getInstance();
		m_oIcon.load(m_oItemInfo.m_oUserVo.m_strFaceImg, m_oItemInfo.m_oUserVo.m_nSex);
		m_labName.text = user.getNickNameWithColor(m_oItemInfo.m_oUserVo.m_strNameColor, m_oItemInfo.m_oUserVo.m_strName);
		// A gain of 5000, for example, shows that number in yellow inside the brown message text.
		m_labContent.text = "[531205]抢到您的红包[ffff00]" + m_oItemInfo.m_nGainGold + "[-]金币，成为人气王。[-]";
	}

	//发送消息
	void onClickSendMsg(GameObject go)
	{
		if(m_oItemInfo == null)
		{
			YZDebug.Log("RedPacketGainerItem's onClickSendMsg's m_oItemInfo is null");
			return;
		}
		WidgetMgr.getInstance().showChatWidget(m_oItemInfo.m_oUserVo.m_nUID, 2);
	}

	//查看玩家信息
	void onClickShowInfo(GameObject go)
	{
		if(m_oItemInfo == null)
		{
			YZDebug.Log("RedPacketGainerItem's onClickShowInfo's m_oItemInfo is null");
			return;
		}
		WidgetMgr.getInstance().showPlayerInfo(m_oItemInfo.m_oUserVo.m_nUID);
	}

	void OnEnable()
	{
		initControl();
		addListener();
	}

	void OnDisable()
	{
		removeListener();
	}
}
