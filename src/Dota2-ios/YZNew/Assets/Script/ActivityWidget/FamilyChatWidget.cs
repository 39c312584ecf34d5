/*
 * Holds one family chat message and formats its sender for display, colouring the name by VIP
 * level through the UserInfo singleton.
 */
using System;
using UnityEngine;
using YZCommonDefine;
using YZSocket;
using LitJson;

namespace SYNEVAN
{
	public class FamilyChatInfo
	{
		public DateTime m_dtSend;
		public string m_strUID;
		public string m_strIcon;
		public int m_nSex;
		public string m_strName;
		public int m_nVipLevel;
		public string m_strContent;
		public int m_nStatus;
		
		public string getUserName()
		{
			UserInfo ui = UserInfo.getInstance();
			string strColor = ui.getUserNameColor(m_nVipLevel);
			// For example, colour C and name Bob give "[C]Bob[-]", where "[-]" closes the colour
			// tag.
			return string.Format("[{0}]{1}[-]", strColor, m_strName);
		}
		public string getTimeColor()
		{
			UserInfo ui = UserInfo.getInstance();
			return ui.getUserNameColor(m_nVipLevel);
		}
	}
}
