/*
 * Shows the current user's stored messages as a list of at most 20 rows, read from a local SQLite
 * table and sorted by state, then by send time. Each row's state picks a template and the action
 * its button triggers: delete, claim a gift through a server request, or open the family apply
 * view. Enabling attaches the network and push handlers and rebuilds the list, and disabling
 * detaches them and clears it. Server replies are queued by dataCallback and handled one per frame
 * in Update.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using System;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using LitJson;

namespace SYNEVAN
{
	public class MessageWidget : AbstractNetCallback
	{
		GameObject table = null;
		UITable uiTable = null;
		GameObject contentItem = null;
		GameObject goodItem = null;
		GameObject gotoItem = null;
		
		GameObject noMessageTips = null;
		
		UIScrollBar scrollbar = null;
		UIScrollView scrollview = null;
		
		FamilyWidget familyWidget = null;
		ExchangeRewardScript rewardMgr = null;
		
		bool bInitControl = false;
		bool bInitDelegate = false;
		
		/// <summary>
		/// Guarded by bInitDelegate, so handlers are attached once per enable and removeDelegate
		/// detaches only what was attached.
		/// </summary>
		void addDelegate()
		{
			if(!bInitDelegate)
			{
				Constant.callBack_Connect+= connectCallback;
				Constant.callBack_Disconnect += disconnectCallback;
				initNetWork();
				sclient.CallBack_Get_Message_Gift_Event += dataCallback;
				
				bInitDelegate = true;
			}
		}
		
		void removeDelegate()
		{
			if(bInitDelegate)
			{
				Constant.callBack_Connect-= connectCallback;
				Constant.callBack_Disconnect -= disconnectCallback;
				sclient.CallBack_Get_Message_Gift_Event -= dataCallback;
				
				bInitDelegate = false;
			}
		}
		
		/// <summary>
		/// Controls are looked up once, but the list is cleared and reloaded from the database on
		/// every enable, so messages stored since the last opening appear.
		/// </summary>
		void OnEnable()
		{
			if(!bInitControl)
			{
				initControl();
				
				bInitControl = true;
			}
			
			addDelegate();
			
			PushListener.addPushEventDelegate<AddMailMessageDelegate>(PushEvent.kMailMessage, addMessageItem);
			
			Extends.setTipsState(TipsID.kMailMessage, NewTipsEvent.kMailMessageTips, 0);
			
			clearList();
			initUI();
		}
		
		void resetScrollbar()
		{
			if(scrollbar!=null)
			{
				scrollbar.value = 0;	
			}
		}
		
		void initControl()
		{
			contentItem = Extends.findGameObject(transform, "list/Scroll View/content_item");
			goodItem = Extends.findGameObject(transform, "list/Scroll View/good_item");
			gotoItem = Extends.findGameObject(transform, "list/Scroll View/goto_item");
			
			table = Extends.findGameObject(transform, "list/Scroll View/Table");		
			uiTable = Extends.findComponent<UITable>(transform, "list/Scroll View/Table");
			
			noMessageTips = Extends.findGameObject(transform, "list/no_message_tips");
			
			scrollbar = Extends.findComponent<UIScrollBar>(transform, "list/scrollbar");		
			scrollview = Extends.findComponent<UIScrollView>(transform, "list/Scroll View");
			
			familyWidget = Extends.findScript<FamilyWidget>(transform.root, "family_widget");
			
			rewardMgr = Extends.findScript<ExchangeRewardScript>(transform.root, "reward_get_widget");
		}
		
		void initUI()
		{
			string uid = UserInfo.getInstance().getUserId().ToString();
			// Rows are ordered by state descending and then newest first, capped at 20. This is
			// the same order that deleteMessage uses when it backfills.
			string sql = string.Format("select msgID,uid,msg,gift,state,sendtime from userMessage where uid ='{0}' order by state desc,sendtime desc limit 20 ", uid);
			
			int nCount = 0;
			YZAccessDB.QueryConfig(sql, delegate(SqliteDataReader sdr)
			{
				while(sdr!=null && sdr.Read())
				{
					try
					{
						MessageItem oItemInfo = new MessageItem();
						oItemInfo.m_strMsgID = sdr.GetInt64(0).ToString();
						oItemInfo.m_strUID = sdr.GetInt64(1).ToString();
						oItemInfo.m_strContent = sdr.GetString(2);
						oItemInfo.m_strGoods = sdr.GetString(3);
						oItemInfo.m_nState = sdr.GetInt32(4);
						
						oItemInfo.m_dtTime = sdr.GetString(5).toDateTime();
						
						// Passing false defers layout, so a single refreshList runs after all rows
						// are added.
						addMessageItem(oItemInfo, false);	
					}
					catch(Exception e)
					{
						YZDebug.Log("init message list failed!\n" + e.ToString()); 	
					}				
					// Counted outside the try block, so a row that fails to parse still hides the
					// empty tip.
					++nCount;
				}
				
			});		
			
			resetScrollbar();			
			refreshList();	
			
			if(noMessageTips!=null)
			{
				noMessageTips.SetActive(nCount==0);	
			}
		}

		/// <summary>
		/// Creates one row from a template chosen by state. State 0 uses the content template with
		/// deleteMessage, 1 the goods template with getMessageGift, and 2 the goto template with
		/// gotoFamily; any other state adds nothing. Each new GameObject is named after its message
		/// id.
		/// </summary>
		void addMessageItem(MessageItem oItemInfo, bool bRefresh)
		{
			if(oItemInfo == null)
			{
				return;	
			}
			
			// Taken before the new row is added, so it counts only existing rows.
			int nCount = table.transform.childCount;
			
			int nState = oItemInfo.m_nState;
			
			GameObject item = null;
			
			switch(nState)
			{
				case 0:
					item = NGUITools.AddChild(table, contentItem);
					
					if(item != null)
					{
						item.name = oItemInfo.m_strMsgID;
						//初始化
						MessageContentItem contentItem = item.GetComponent<MessageContentItem>();
						if(contentItem!=null)
						{
							contentItem.setItemInfo(oItemInfo, deleteMessage);	
						}						
					}
					
					break;
				case 1:
					item = NGUITools.AddChild(table, goodItem);
					
					if(item!=null)
					{
						item.name = oItemInfo.m_strMsgID;
						//初始化
						MessageGoodItem goodItem = item.GetComponent<MessageGoodItem>();
						if(goodItem!=null)
						{
							goodItem.setItemInfo(oItemInfo, getMessageGift);	
						}	
					}
					break;
				case 2:
					item = NGUITools.AddChild(table, gotoItem);
					item.name = oItemInfo.m_strMsgID;
					if(item!=null)
					{
						//初始化
						MessageContentItem contentItem = item.GetComponent<MessageContentItem>();
						if(contentItem!=null)
						{
							contentItem.setItemInfo(oItemInfo, gotoFamily);	
						}						
					}					
					break;
				default:
				break;
			}
			
			// On the push path, if 20 or more rows already existed, the child at index 19 is
			// destroyed to hold the 20-row limit. For example, 20 rows plus the new one gives 21,
			// and removing one leaves 20.
			if(bRefresh)
			{
				if(nCount>=20)
				{
					Transform back = table.transform.GetChild(19);
					if(back!=null)
					{
						GameObject.Destroy(back.gameObject);
					}					
				}
				
				refreshList();	
				
				noMessageTips.SetActive(false);
			}
		}
		
		void OnDisable()
		{
			removeDelegate();
			
			PushListener.removePushEventDelegate<AddMailMessageDelegate>(PushEvent.kMailMessage, addMessageItem);
			
			clearList();
		}
		
		/// <summary>
		/// Destroy only takes effect at the end of the frame, so DetachChildren is what makes
		/// childCount zero at once. Code that reads childCount right after, such as Update and
		/// deleteMessage, then sees an empty table.
		/// </summary>
		void clearList()
		{
			if(table != null)
			{
				// 移除所有物品显示
				int nItemCount= table.transform.childCount;
				for(int i = 0; i < nItemCount; ++i)
				{
					Transform item = table.transform.GetChild(i);				
					GameObject.Destroy(item.gameObject);
				}
				
				table.transform.DetachChildren();
			}
		}
		
		/// <summary>
		/// Recomputes scroll bounds and table layout after rows change. repositionNow makes the
		/// table lay out again on its next update as well.
		/// </summary>
		void refreshList()
		{
			if(scrollview != null)
			{
				scrollview.UpdatePosition();
			}
			
			if(uiTable != null)
			{
				uiTable.Reposition();
				uiTable.repositionNow = true;
			}
			
			GridAid aid = table.GetComponent<GridAid>();
			if(aid!=null)
			{
				aid.reset();	
			}
		}
		
		/// <summary>
		/// Removes the row's database record, matched by uid, text and send time, then backfills
		/// from the database so the list stays filled up to 20 rows.
		/// </summary>
		void deleteMessage(MessageItem oItemInfo, GameObject item)
		{
			int nCount = table.transform.childCount;
			// childCount still includes the row being deleted, so nOffset is the number of rows
			// left after it. For example, 20 rows give offset 19 and a limit of 1, which loads the
			// next message in sort order.
			int nOffset = nCount-1;
			int nRemainSize = 20-nOffset;
			
			// Single quotes are doubled so the text can sit inside the SQL string literal, and a
			// null text becomes empty.
			string safeContent = (oItemInfo.m_strContent ?? string.Empty).Replace("'", "''");
			string deleteSql = string.Format("delete from userMessage where uid='{0}' and msg='{1}' and sendtime='{2:yyyy-MM-dd HH:mm:ss}'", oItemInfo.m_strUID, safeContent, oItemInfo.m_dtTime);			
			// The delete runs before the backfill query, so the offset counts only rows still
			// stored.
			YZAccessDB.QueryConfig(deleteSql, null);
			
			if(item!=null)
			{
				GameObject.Destroy(item);
				
				string uid = UserInfo.getInstance().getUserId().ToString();
				
				deleteSql = string.Format("select msgID,uid,msg,gift,state,sendtime from userMessage where uid ='{0}' order by state desc,sendtime desc limit {1} offset {2}", uid, nRemainSize, nOffset);
				YZAccessDB.QueryConfig(deleteSql, delegate(SqliteDataReader sdr)
				{
					while(sdr!=null && sdr.Read())
					{
						try
						{
							MessageItem oItemInfo_ = new MessageItem();
							oItemInfo_.m_strMsgID = sdr.GetInt64(0).ToString();
							oItemInfo_.m_strUID = sdr.GetInt64(1).ToString();
							oItemInfo_.m_strContent = sdr.GetString(2);
							oItemInfo_.m_strGoods = sdr.GetString(3);
							oItemInfo_.m_nState = sdr.GetInt32(4);
							
							oItemInfo_.m_dtTime = sdr.GetString(5).toDateTime();
							
							addMessageItem(oItemInfo_, false);	
						}
						catch(Exception e)
						{
							YZDebug.Log("init message list failed!\n" + e.ToString()); 	
						}				
					}
					
				});	
				
				refreshList();	
			}		
		}
		
		/// <summary>
		/// Deletes every state-2 message for that user, not only the clicked one. It then hides
		/// this widget, which clears the list through OnDisable, and opens the family apply view.
		/// </summary>
		void gotoFamily(MessageItem oItemInfo, GameObject item)
		{
			string deleteSql = string.Format("delete from userMessage where uid={0} and state=2", oItemInfo.m_strUID);
			
			YZAccessDB.QueryConfig(deleteSql, null);
			
			this.gameObject.SetActive(false);
			
			if(familyWidget!=null)
			{
				familyWidget.showFamilyApply();	
			}
		}
		
		/// <summary>
		/// The local row is removed right away without waiting for the server. The reply arrives
		/// later through dataCallback and getMessageGiftCallback.
		/// </summary>
		void getMessageGift(MessageItem oItemInfo, GameObject item)
		{
			Hashtable ht = new Hashtable();
			ht.Add("msgid", oItemInfo.m_strMsgID);
			
			sclient.send((Int32)HandleID.RECEIVE_MESSAGE_GIFT, ht);
			
			deleteMessage(oItemInfo, item);
		}
		
		// Use this for initialization
		void Start () 
		{		
		}
		
		/// <summary>
		/// Code 1 means the claim succeeded, and any reward items are shown; any other code shows a
		/// tip. If the reply has a user field, it updates the user info in either case.
		/// </summary>
		void getMessageGiftCallback(LitJson.JsonData data)
		{
			if(data == null || data["code"] == null)
			{
				return;	
			}

			long id = ConvertUtil.ToInt64(data["id"]);			
			
			int retCode = ConvertUtil.ToInt32(data["code"]);
			if(retCode == 1)
			{
				if(data["items"] != null)
				{
					string strItems = ConvertUtil.ToString(data["items"]);
					if(!string.IsNullOrEmpty(strItems) && rewardMgr!=null)
					{
						// Backslashes are stripped before parsing, so the items string is read as
						// plain JSON text.
						JsonData items = JsonMapper.ToObject(strItems.Replace("\\",string.Empty));
						rewardMgr.showWithJson(items);	
					}					
				}
			}
			else
			{
				TipsWidget.showTip("啊呀,领完了!");
			}
			
			if(data["user"] != null)
			{
				UserInfo user = UserInfo.getInstance();
                user.updateUserInfoByJson(data["user"]);
			}
		}
		
		public override void netError()
		{
		}
		
		//-----------连接服务器回调 -------
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		//------------断开连接回调-------------
		public void disconnectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		//------------监听收到数据包-----------
		List<Message> messageList = new List<Message>();
		/// <summary>
		/// Only queues the message, so the UI work happens later in the frame loop.
		/// </summary>
		public void dataCallback(Message msg)
		{
			messageList.Add(msg);
		}
		
		/// <summary>
		/// Handles at most one queued message per frame, oldest first. It also shows the empty tip
		/// once the table has no rows, for example after the last message is deleted.
		/// </summary>
		void Update () 
		{
			if(messageList.Count > 0)
			{
				
				Message messgae = messageList[0];
				this.handleUIMessage(messgae);
				messageList.Remove(messgae);
			}
			
			if(noMessageTips!=null && !NGUITools.GetActive(noMessageTips) && (table.transform.childCount == 0))
			{
				noMessageTips.SetActive(true);	
			}
		}
		
		void handleUIMessage(Message msg)
		{
			if(msg == null)
			{
				return;	
			}
			
			switch(msg.cid)
			{
				case (Int32)TCPGameServerProtocol.AS_RECEIVE_MESSAGE_GIFT:
					YZDebug.Log("get message gift call back");
					
					getMessageGiftCallback(msg.getJData());
				
					break;
				default:
				break;
			}
		}
		
		/// <summary>
		/// Compares two rows. Goods rows come before all others, two goods rows compare by
		/// MessageGoodItem.compare, and two non-goods rows compare by their MessageContentItem
		/// state. It returns 1 when either non-goods row lacks a MessageContentItem.
		/// </summary>
		int sortList(Transform left, Transform right)
		{
			MessageGoodItem leftGoodItem = left.GetComponent<MessageGoodItem>();
			MessageGoodItem rightGoodItem = right.GetComponent<MessageGoodItem>();
			
			if(leftGoodItem!=null && rightGoodItem==null)
			{
				return -1;
			}
			else if(leftGoodItem==null && rightGoodItem!=null)
			{
				return 1;
			}
			else if(leftGoodItem==null && rightGoodItem==null)
			{
				
				MessageContentItem leftContentItem = left.GetComponent<MessageContentItem>();
				MessageContentItem rightContentItem = right.GetComponent<MessageContentItem>();
				if(leftContentItem == null || rightContentItem == null)
				{
					return 1;	
				}
				else 
				{
					return leftContentItem.compare(rightContentItem);	
				}				
				
			}
				
			//  两边都是物品item
			if(leftGoodItem!=null && rightGoodItem!=null)
			{
				return leftGoodItem.compare(rightGoodItem);			
			}
			
			return 1;
		}
	}
}
