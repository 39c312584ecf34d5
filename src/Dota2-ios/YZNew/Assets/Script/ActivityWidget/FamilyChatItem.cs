/*
 * Displays one family chat message with icon, name, time and content, and sizes the row to fit the
 * text. setItemInfo stores the data and activates the object, and OnEnable then fills the labels
 * through initUI. Clicking the icon does nothing on the player's own message. It opens the
 * sender's profile when the viewer's family status number is not above the sender's. Otherwise it
 * sends a query, and the reply opens a menu for profile, kick, and mute or unmute. The chat reply
 * handler is registered on each click and removed later through a delayed Invoke.
 */
using System;
using UnityEngine;
using YZCommonDefine;
using YZSocket;
using LitJson;
using System.Collections;

namespace SYNEVAN
{	
	public class FamilyChatItem : MonoBehaviour
	{
		/// <summary>
		/// Found in initControl. Any of these may be missing, so initUI null-checks each one.
		/// </summary>
		imageLoader texUserIcon;
		UILabel labName;
		UILabel labTime;
		UILabel labContent;
		UIWidget uiItem;
		
		FamilyChatInfo m_oItemInfo;
		bool bInitControl = false; 
		ShowPlayerInfoDelegate callback;
		ShowTipsDelegate tipsCallback;
	
		void initControl()
		{
			texUserIcon = Extends.findScript<imageLoader>(transform, "icon");
			labName = Extends.findComponent<UILabel>(transform, "name");
			labTime = Extends.findComponent<UILabel>(transform, "time");
			labContent = Extends.findComponent<UILabel>(transform, "content");
			uiItem = transform.GetComponent<UIWidget>();
		}

		/// <summary>
		/// initUI reads m_oItemInfo, so setItemInfo must run before the object becomes active.
		/// SetActive(true) on an already active object does not call OnEnable again.
		/// </summary>
		void OnEnable()
		{
			if(false == bInitControl)
			{
				initControl();
				bInitControl = true;
			}

			initUI();
		}
		
		/// <summary>
		/// Called by name through Invoke, so keep this name.
		/// </summary>
		void removeNetworkDelegate()
		{
			FamilyMineWidget.removeNetworkDelegate((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, chatManagerCallback);
		}
		
		public void setItemInfo(FamilyChatInfo oInfo, ShowPlayerInfoDelegate callback, ShowTipsDelegate tipsCallback)
		{
			m_oItemInfo = oInfo;
			this.callback = callback;
			this.tipsCallback = tipsCallback;
			
			gameObject.SetActive(true);
		}

		public DateTime getItemTime()
		{
			return m_oItemInfo.m_dtSend;
		}
		
		void initUI()
		{
			if(null != texUserIcon)
			{
				texUserIcon.load(m_oItemInfo.m_strIcon, m_oItemInfo.m_nSex);
				UIEventListener.Get(texUserIcon.gameObject).onClick = iconClick;
			}
			if(null != labName)
			{
				labName.text = m_oItemInfo.getUserName();
			}
			if(null != labTime)
			{
				// Wraps the HH:mm:ss send time in an NGUI colour tag; "[-]" ends the colour.
				labTime.text = string.Format("[{0}]{1:HH:mm:ss}[-]", m_oItemInfo.getTimeColor(), m_oItemInfo.m_dtSend);
			}
			Vector2 vctSize = UILabelAid.getLabelSize(970, 2, 10, m_oItemInfo.m_strContent);
			if(null != labContent)
			{
                labContent.width = (int)vctSize.x;
                labContent.height = (int)vctSize.y;
				labContent.text = m_oItemInfo.m_strContent;
			}
			if(null != uiItem)
			{
				// The row height follows the measured content: content 60 high gives a row of 140.
				uiItem.height = 80 + (int)vctSize.y;
			}
		}
		
		//! 点击头像
		void iconClick(GameObject go)
		{
			UserInfo ui = UserInfo.getInstance();
			// The ids are compared as strings, because m_strUID is a string.
			if(ui.getUserId().ToString() == m_oItemInfo.m_strUID)
			{
				return;
			}
			int nLv = ui.getFamilyStatus();
			if(nLv <= m_oItemInfo.m_nStatus)
			{
				if(null != callback)
				{
					callback(m_oItemInfo);
				}
				return;
			}
			Hashtable hashData = new Hashtable();
			hashData.Add("state", 0);
			hashData.Add("touid", m_oItemInfo.m_strUID);
			hashData.Add("fid", ui.getFamilyID());
			// Registered before sending so the reply is caught; it is removed after the reply
			// arrives.
			FamilyMineWidget.addNetworkDelegate((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, chatManagerCallback);
			FamilyMineWidget.sendNetworkCmd((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, hashData);
		}
		
		void chatManagerCallback(JsonData data)
		{
			if( null == data
				|| null == data["code"]
				|| null == data["state"])
			{
				return;
			}
			int nState = ConvertUtil.ToInt32(data["state"]);
			int code = ConvertUtil.ToInt32(data["code"]);
			// State 0 is the reply to the click query. Code 1 brings the "isclose" mute flag for
			// the menu, and any other code falls back to showing the profile.
			if(nState == 0)
			{
				if(1 == code)
				{
					int nForbid = ConvertUtil.ToInt32(data["isclose"]);
					initMenu(nForbid);
				}
				else
				{
					showPlayInfo();
				}
				Invoke("removeNetworkDelegate", 1.0f);
				return;
			}

			// The permission check and the success check are separate, so each can show its own
			// tip.
			if((int)FamilyError.kNoPermission == code)
			{
				showTips("您没有此操作权限!");
			}
			if(1 == code)		//操作成功!
			{
				string strTips = string.Format("{0} 己被禁言", m_oItemInfo.getUserName());
				// State 2 means unmute; any other state uses the muted text.
				if(2 == nState)
				{
					strTips = string.Format("己取消对 {0} 的禁言", m_oItemInfo.getUserName());
				}
				showTips(strTips);
			}
			Invoke("removeNetworkDelegate", 0.1f);
		}
		
		void initMenu(int nForbid)
		{
			// The menu indexes 0, 1 and 2 used in the lambda below depend on this order.
			string[] strsMenu = new string[]{"个人介绍", "踢出家族", "禁言"};
			if(1 == nForbid)
			{
				strsMenu = new string[]{"个人介绍", "踢出家族", "取消禁言"};
			}
            UIMenu.showMenu(strsMenu, texUserIcon.gameObject, 0, 0, (int nMenu)=>
            {
				if(0 == nMenu)		//个人介绍
				{
					showPlayInfo();
				}
				else if(1 == nMenu)	//踢出家族
				{
					kickoutFamily();
				}
				else if(2 == nMenu)	//禁言 取消禁言
				{
					if(1 == nForbid)
					{
						cancleChatForbid();
					}
					else
					{
						forbidChat();
					}
				}
			});
		}
		
		//! 个人简介
		void showPlayInfo()
		{
			if(null != callback)
			{
				callback(m_oItemInfo);
			}
		}
		
		//! 弹出提示面板
		void showTips(string strTips)
		{
			if(null != tipsCallback)
			{
				tipsCallback(strTips);
			}
		}
		
		//! 踢出家族
		void kickoutFamily()
		{
			UserInfo ui = UserInfo.getInstance();
			string strTips = string.Format("您确实要将{0}踢出家族?", m_oItemInfo.getUserName());
			// The request is sent only after the player confirms.
			ConfirmWidget.query(strTips, 
				(bool bOK)=>
				{
					if(bOK)
					{
						Hashtable hash = new Hashtable();
						hash.Add("headuid", ui.getUserId());
						hash.Add("touid", m_oItemInfo.m_strUID);
						hash.Add("fid", ui.getFamilyID());
						FamilyMineWidget.sendNetworkCmd((int)YZSocket.NewCmd.KICK_OUT_MEMBER_CID, hash);
					}
				});
		}

		//! 禁言
		void forbidChat()
		{
			//! 10 30 60 720 1440
			string[] strsValue = new string[] {"10", "30", "60", "720", "1440"};
			// Paired with strsValue by index. The chosen value string is sent as "minute".
			string[] strsMenu = new string[]{"10分钟", "30分钟", "1小时", "12小时", "24小时"};
			
			FamilyForbiddenTimeWidget.showWidget(strsValue, strsMenu, 
				(string strSelect, bool bOK)=>
				{
					if(bOK)
					{
						UserInfo ui = UserInfo.getInstance();
						Hashtable hash = new Hashtable();
						hash.Add("headuid", ui.getUserId());
						hash.Add("touid", m_oItemInfo.m_strUID);
						hash.Add("state", 1);
						hash.Add("minute", strSelect);
						hash.Add("fid", ui.getFamilyID());
						FamilyMineWidget.sendNetworkCmd((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, hash);
					}
				});
		}
		
		//! 取消禁言
		void cancleChatForbid()
		{
			UserInfo ui = UserInfo.getInstance();
			Hashtable hash = new Hashtable();
			hash.Add("headuid", ui.getUserId());
			hash.Add("touid", m_oItemInfo.m_strUID);
			// State 1 mutes and state 2 unmutes, on the same command as the query.
			hash.Add("state", 2);
			hash.Add("fid", ui.getFamilyID());
			FamilyMineWidget.sendNetworkCmd((int)YZSocket.NewCmd.FAMILY_CHAT_SEND_CID, hash);
		}
		
		void Start ()
		{

		}
		
		void Update ()
		{
		}
	}
}
