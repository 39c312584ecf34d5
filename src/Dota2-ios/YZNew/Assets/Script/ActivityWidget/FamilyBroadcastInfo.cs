/*
 * Plain data record for one broadcast; m_dtSend defaults to the local time when constructed.
 */
using System;
using UnityEngine;
using YZCommonDefine;
using YZSocket;
using LitJson;

//! 家族聊天界面的广播信息
namespace SYNEVAN
{
	public class FamilyBroadcastInfo
	{
		public string m_strContent;
		public int m_nState;
		public long m_nID;		//Time（返回广播时间）
		public DateTime m_dtSend = DateTime.Now;
	}
}
