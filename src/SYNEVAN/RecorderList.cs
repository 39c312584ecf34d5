/*
 * Shows a ranking of users with their total charm value and family, requested from the server with
 * a 5004 message. OnEnable subscribes to the socket events, empties the grid and schedules the
 * request half a second later. OnDisable cancels that request, unsubscribes and empties the grid
 * again. dataCallback queues the replies, and Update handles them one per frame, turning the
 * results array into rows built from itemPrefabs.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using System.Collections.Generic;

namespace SYNEVAN
{
	public class RecorderList : AbstractNetCallback {

		/// <summary>
		/// Sent as "ranktype" and compared with the reply's value; replies with another or a
		/// missing rank type are dropped.
		/// </summary>
		private int m_nRankType = 6;

		public GameObject grid;
		public GameObject itemPrefabs;
		public GameObject loadingWidget;
		public UIScrollBar scrollbar;
		
		private List<Message> messageList = new List<Message>();

		private bool bInitDelegate = false;
		
		//----------------------------------------------------------------------------

		void addDelegate()
		{
			if(!bInitDelegate)
			{
				Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				
				initNetWork();
				sclient.CallBack_Get_Rank_List_Event += new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
				bInitDelegate = true;
			}
		}
		
		void removeDelegate()
		{
			if(bInitDelegate)
			{
				Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
				Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
				
				sclient.CallBack_Get_Rank_List_Event -= new Constant.CallBack_Get_Rank_List_Delegate(dataCallback);
				bInitDelegate = false;
			}
		}

		void OnEnable()
		{
			addDelegate();
			
			clearList();
			
			// OnDisable cancels this delay, so a panel closed within half a second sends nothing;
			// getRecorderList also checks that the object is still active.
			Invoke("getRecorderList", 0.5f);
		}
		
		void OnDisable()
		{
			CancelInvoke("getRecorderList");
			
			removeDelegate();
			
			clearList();
			
			if(loadingWidget != null)
				loadingWidget.SetActive(false);
		}
		
		void Awake()
		{
			// Only logs when an inspector reference is missing; later code still uses these
			// fields.
			if(grid == null || itemPrefabs == null || loadingWidget == null)
			{
				YZDebug.Log("there are some object not to set");
			}
		}

		void getRecorderList()
		{
			if(!NGUITools.GetActive(gameObject))
				return;

			Hashtable ht = new Hashtable();
			ht.Add("ranktype", m_nRankType);
			// Every request asks for "week" 0.
			ht.Add("week", 0);
			sclient.send(5004, ht);
			
			if (loadingWidget != null)
			{
				loadingWidget.SetActive(true);
			}
		}
		
		void clearList()
		{
			if (grid != null)
			{
				int nChildCount = grid.transform.childCount;
				
				for (int i = 0;i < nChildCount;++i)
				{
					Transform child = grid.transform.GetChild(i);
					Object.Destroy(child.gameObject);
				}
				
				// Destroy takes effect at the end of the frame, so detaching empties the grid at
				// once before new rows are added.
				grid.transform.DetachChildren();
			}
		}
		
		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
			
			// Handles one queued message per frame, oldest first.
			if (messageList.Count > 0)
			{
				Message msg = messageList[0];
				handleUIMessage(msg);
				messageList.Remove(msg);
			}
		}
		
		void handleUIMessage(Message msg)
		{
			if (msg.cid == 5004)
			{
				YZDebug.Log("get recorde list data call back");
				getRecorderListCallback(msg.getJData());
				
				if (loadingWidget != null)
				{
					loadingWidget.SetActive(false);
				}
			}
		}
		
		void getRecorderListCallback(LitJson.JsonData data)
		{
			if(data == null || data["code"] == null)
			{
				return;
			}
			int nRst = ConvertUtil.ToInt32(data["code"]); 
			// Code -208 returns without changing the grid or showing any no-data view.
			if(nRst == -208)
			{
				return;
			}
			
			if(data["ranktype"] == null || ConvertUtil.ToInt32(data["ranktype"]) != m_nRankType)
			{
				return;
			}
			
			if(data["results"] == null)
			{
				return;
			}
			
			// The grid is cleared only after the reply passes every check, so a rejected reply
			// leaves the rows that were there.
			clearList();
			LitJson.JsonData dataInfo = data["results"];
			
			int nCount = dataInfo.Count;
			for (int i = 0;i < nCount;++i)
			{
				LitJson.JsonData info = dataInfo[i];
				RankItem item = null;
				addRecorderItemByJson(info, out item);

				GameObject itemObj = NGUITools.AddChild(grid, itemPrefabs);
				RankItemInfoMgr itemMgr = itemObj.GetComponent<RankItemInfoMgr>();
				itemMgr.setItemInfo(item, gameObject);
				
				UIWidget widget = itemObj.GetComponent<UIWidget>();
				Transform widgetParent = grid.transform.parent;
				// Keeps only the horizontal anchors to the scroll view so the UIGrid controls
				// vertical placement.
				widget.SetAnchor(widgetParent);
				widget.bottomAnchor.target = null;
				widget.topAnchor.target = null;
			}
			grid.GetComponent<UIGrid>().Reposition();
			grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
			// Lays out the new rows, refreshes the scrollbars and resets the scrollbar value to 0.
			scrollbar.value = 0f;
		}
		
		void addRecorderItemByJson(LitJson.JsonData data, out RankItem item)
		{
			item = new RankItem();
			if(data["uid"] != null)
			{
				item.m_nUserID = ConvertUtil.ToInt64(data["uid"]);
			}
			
			string strColor = "ffffff";
			if(data["color"] != null)
			{
				strColor = ConvertUtil.ToString(data["color"]);
			}
			if(data["nickname"] != null)
			{
				item.m_strUserName = string.Format("[{0}]{1}[-]", strColor, ConvertUtil.ToString(data["nickname"]));
			}
			if(data["rank"] != null)
			{
				item.m_nRankID = ConvertUtil.ToInt32(data["rank"]);
			}
			// "val" becomes the charm line and turns the extra line off; the family block below
			// runs later and can turn it back on.
			if(data["val"] != null)
			{
				string strVal = ConvertUtil.ToString(data["val"]);
				item.m_strDesc = string.Format("总魅力值 : {0}", strVal);
				item.bShowDescEx = false;
			}
			
			if(data["img"] != null)
			{
				item.m_strIconUrl = ConvertUtil.ToString(data["img"]);
			}
			if(data["sex"] != null)
			{
				item.m_nUserSex = ConvertUtil.ToInt32(data["sex"]);
			}
			// The family line needs both fields and a non-empty name. The name is colored by
			// FamilyWidget.getColorName for its level and follows a yellow label.
			if(data["familyLevel"] != null && data["familyName"] != null)
			{
				string strFamilyName = ConvertUtil.ToString(data["familyName"]);
				if(!string.IsNullOrEmpty(strFamilyName))
				{
					int nFamilyLevel = ConvertUtil.ToInt32(data["familyLevel"]);
					strFamilyName = FamilyWidget.getColorName(strFamilyName, nFamilyLevel);
					item.m_strDescEx = string.Format("[ffff00]家族 : [-]{0}", strFamilyName);
					item.bShowDescEx = true;
				}
			}
		}

		#region 逻辑相关并
		public override void netError ()
		{
		}
		
		public void connectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		public void disconnectCallback(bool success, Erro_Socket error, string exception)
		{
		}
		
		public void dataCallback(Message msg)
		{
			// Only 5004 replies are queued; anything else raised on this event is ignored.
			switch(msg.cid)
			{
			case 5004:
				messageList.Add(msg);
				break;
			default:
				break;
			}
		}
		#endregion
	}
}
