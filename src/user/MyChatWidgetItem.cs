/*
 * Shows one chat message with its content, time, sender name and avatar. A click on the avatar
 * opens that sender's player info through WidgetMgr. Controls are looked up once, on the first
 * enable or setData call, and the avatar click handler is attached while the item is enabled and
 * cleared on disable. Messages with nSend of 1 are drawn from the local UserInfo, and others from
 * the entity's own fields.
 */
using UnityEngine;

using SYNEVAN;
using YZDedug;

public class MyChatWidgetItem : MonoBehaviour 
{
	private UILabel m_labContent;
	private UILabel m_labName;
	private UILabel m_labTime;
	private imageLoader m_oImageLoader;

	private MyChatEntity m_oMyChatEntity = null;

	private bool m_bInitControl = false;
	private bool m_bInitListener = false;

	// Use this for initialization
	private void initControl()
	{
		if(m_bInitControl)
		{
			return;
		}
		m_bInitControl = true;

		m_labContent = GetComponent<UILabel>();
		m_labName = Extends.findComponent<UILabel>(transform,"Texture/name");
		m_labTime = Extends.findComponent<UILabel>(transform,"time");
		m_oImageLoader = Extends.findComponent<imageLoader>(transform,"Texture");
	}

	private void addListener()
	{
		if(m_bInitListener)
		{
			return;
		}
		m_bInitListener = true;

		// Assigns rather than adds, replacing any other onClick handler on the avatar.
		UIEventListener.Get (m_oImageLoader.gameObject).onClick = showPlayerInfo;
	}

	private void removeListener()
	{
		// Resetting the flag lets OnEnable reattach the handler.
		m_bInitListener = false;
		UIEventListener.Get (m_oImageLoader.gameObject).onClick = null;
	}

	public void setData(MyChatEntity myChatEntity)
	{
		if(myChatEntity == null)
		{
			YZDebug.Log("MyChatWidgetItem's setData's myChatEntity is null");
			return;
		}
		initControl ();
		addListener ();
		m_oMyChatEntity = myChatEntity;
		
		UserInfo userInfo = UserInfo.getInstance();
		m_labContent.text = m_oMyChatEntity.strCtx;
		m_labTime.text = m_oMyChatEntity.strTime;

		if(m_oMyChatEntity.nSend == 1)
		{
			m_labName.text = userInfo.getNickName();
			// Passes 1 for a boy and 0 otherwise as the sex argument.
			m_oImageLoader.load(userInfo.getUserIconUrl(),userInfo.isBoy()?1:0);
		}
		else
		{
			m_labName.text = m_oMyChatEntity.strUName;
			m_oImageLoader.load(m_oMyChatEntity.strImg,m_oMyChatEntity.nSex);
		}

		updateContentLabel();
	}

	public UILabel getContentLabel()
	{
		return m_labContent;
	}

	private void updateContentLabel()
	{
		m_labContent.alignment = NGUIText.Alignment.Left;
		// Labels wider than 760 are capped at 760 and grow in height instead, so a 900-wide line
		// wraps onto more rows.
		if(m_labContent.width > 760)
		{
			m_labContent.overflowMethod = UILabel.Overflow.ResizeHeight;
			m_labContent.width = 760;
		}
	}

	private void showPlayerInfo(GameObject go)
	{
		if(m_oMyChatEntity == null)
		{
			YZDebug.Log("MyChatWidgetItem's showPlayerInfo's m_oMyChatEntity is null");
			return;
		}
		if(m_oMyChatEntity.nSend == 1)
		{
			WidgetMgr.getInstance().showPlayerInfo(UserInfo.getInstance().getUserId());
		}
		else
		{
			WidgetMgr.getInstance().showPlayerInfo(m_oMyChatEntity.nUID);
		}
	}

	private void OnEnable()
	{
		initControl ();
		addListener ();
	}

	private void OnDisable()
	{
		removeListener ();
	}
}
