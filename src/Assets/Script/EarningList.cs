/*
 * Loads and shows a weekly earnings ranking list. Enabling the object subscribes to the network
 * callbacks, empties the grid and schedules a request half a second later. The request sends the
 * rank type and week under command 5004 and shows a loading widget. dataCallback queues each 5004
 * reply, Update handles one reply per frame, and the handler rebuilds the grid rows from the JSON
 * "results", repositions them and resets the scrollbar. Disabling cancels any pending request,
 * unsubscribes and empties the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;

namespace SYNEVAN
{
public class EarningList : AbstractNetCallback {
	#region value
	public const int nThisWeek = 0;
	public const int nLastWeek = -1;
	/// <summary>
	/// Holds nThisWeek (0) or nLastWeek (-1). It is sent as "week" and also picks the label text
	/// for each row.
	/// </summary>
	private int m_nWeek = 0;
	public GameObject grid;
	public GameObject itemPrefabs;
	public GameObject loadingWidget;
	public UIScrollBar scrollbar;

	/// <summary>
	/// Keeps addDelegate and removeDelegate from subscribing or unsubscribing twice across repeated
	/// enable and disable cycles.
	/// </summary>
	private bool bInitDelegate = false;
	/// <summary>
	/// Sent as "ranktype", and a reply whose "ranktype" differs from this value is ignored.
	/// </summary>
	private int m_nRankType = 3;
	/// <summary>
	/// dataCallback fills this queue and Update drains it, so the UI is only touched from Update.
	/// </summary>
	private List<Message> messageList = new List<Message>();
	#endregion

	#region delegate
	private void addDelegate () {
		if ( !bInitDelegate ) {
			Constant.callBack_Connect+=new Constant.CallBack_Connect_Delegate(connectCallback);
			Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
			initNetWork();
			sclient.CallBack_Get_Rank_List_Event += new Constant.CallBack_Get_Rank_List_Delegate( dataCallback );
			bInitDelegate = true;
		}
	}

	private void removeDelegate () {
		if ( bInitDelegate ) {
			Constant.callBack_Connect-=new Constant.CallBack_Connect_Delegate(connectCallback);
			Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
			// Removing with a new delegate instance still works because delegates compare equal by
			// target and method.
			sclient.CallBack_Get_Rank_List_Event -= new Constant.CallBack_Get_Rank_List_Delegate( dataCallback );
			bInitDelegate = false;
		}
	}
	#endregion

	private void Awake () {
	
	}


	private void Start () {
		
	}

	private void OnEnable () {
		addDelegate();
		clearList();
		// The named Invoke is cancelled in OnDisable, so disabling within the 0.5 s delay sends no
		// request.
		Invoke("getEarningList",0.5f);
	}

	private void OnDisable () {
		CancelInvoke("getEarningList");
		removeDelegate();
		clearList();
		if ( loadingWidget != null ) {
			loadingWidget.SetActive(false);
		}
	}

	private void getEarningList () {
		if ( !NGUITools.GetActive(gameObject) ) {
			return;
		}
		Hashtable data = new Hashtable();
		data.Add ("ranktype", m_nRankType );
		data.Add("week",m_nWeek);
		sclient.send ( 5004, data );
		if ( loadingWidget != null ) {
			loadingWidget.SetActive(true);
		}
	}

	/// <summary>
	/// Toggle handler: left on selects this week and anything else selects last week, then requests
	/// again at once.
	/// </summary>
	private void OnValueChange ( bool bLeftOn ) {
		m_nWeek = bLeftOn ? nThisWeek : nLastWeek;
		getEarningList();
	}

	private void Update () {
		// Takes the oldest reply (index 0) and handles at most one reply per frame.
		if ( messageList.Count > 0 ) {
			Message msg = messageList[0];
			handleUIMessage(msg);
			messageList.Remove(msg);
		}
	}

	private void handleUIMessage ( Message msg ) {
		switch ( msg.cid ) {
		case 5004:
		{
			// The loading widget is hidden even when getEarningListCallback rejects the reply.
			clearList();
			getEarningListCallback( msg.getJData() );
			if ( loadingWidget != null ) {
				loadingWidget.SetActive(false);
			}
		}
			break;
			
		
		default: break;
		}
	}


	private void  clearList () {
		if ( grid != null ) {
			// Destroy takes effect at frame end, so the count stays valid. DetachChildren then
			// empties the grid at once, so Reposition sees no stale rows.
			int nCnt = grid.transform.childCount;
			for ( int i = 0; i < nCnt; ++i ) {
				Transform tr = grid.transform.GetChild(i);
				GameObject.Destroy(tr.gameObject);
			}
			grid.transform.DetachChildren();
		}
	}
	private void getEarningListCallback ( LitJson.JsonData data ) {
		if ( data == null || data["code"] == null ) {
			return;
		}
		int nCode = ConvertUtil.ToInt32( data["code"] );
		// A reply with code -208 is dropped without touching the list.
		if ( nCode == -208 ) {
			return;
		}
		if ( data["ranktype"] == null  || ConvertUtil.ToInt32( data["ranktype"] ) != m_nRankType ) {
			return;
		}
		if ( data["results"] == null ) {
			return;
		}
		clearList();
		LitJson.JsonData result = data["results"];
		
		for ( int i = 0; i < result.Count; ++i ) {
			LitJson.JsonData item = result[i];
			RankItem rankItem = null;
			addEarningItemByJson( item, out rankItem );
			GameObject sobj = NGUITools.AddChild(grid,itemPrefabs);
			sobj.GetComponent<RankItemInfoMgr>().setItemInfo(rankItem,this.gameObject);
			UIWidget widget = sobj.GetComponent<UIWidget>();
			// Anchors each row to the grid's parent, then clears the top and bottom targets so
			// that only the sides stay anchored.
			Transform target = grid.transform.parent;
			widget.SetAnchor( target );
			widget.bottomAnchor.target = null;
			widget.topAnchor.target = null;
		}

		
		grid.GetComponent<UIGrid>().Reposition();

		UIScrollView scrollView = grid.transform.parent.GetComponent<UIScrollView>();
		scrollView.UpdateScrollbars();
		scrollbar.value = 0;
	}

	
	/// <summary>
	/// Missing keys leave the RankItem defaults in place.
	/// </summary>
	private void addEarningItemByJson ( LitJson.JsonData data, out RankItem item ) {
		item = new RankItem();
		if ( data["uid"] != null ) {
			item.m_nUserID = ConvertUtil.ToInt64( data["uid"] );
		}

		string strcolor = "ffffff";
		if(data["color"] != null){
			strcolor = ConvertUtil.ToString(data["color"]);
		}
		if ( data["nickname"] != null ) {
			// For example, color "ff0000" and nickname "Bob" give "[ff0000]Bob[-]". Without
			// "color" the text is white.
			item.m_strUserName = string.Format( "[{0}]{1}[-]",strcolor, ConvertUtil.ToString( data["nickname"] ) );
		}

		if ( data["rank"] != null ) {
			item.m_nRankID = ConvertUtil.ToInt32( data["rank"] );
		}

		if ( data["val"] != null ) {
			string strValue = ConvertUtil.ToString(data["val"]);
			item.m_strDesc = string.Format("本周赢取金币 : {0}",strValue);
			// Uses m_nWeek as it is when the reply is handled, so a toggle made during the request
			// changes the label.
			if ( m_nWeek == nLastWeek) {
				item.m_strDesc = string.Format("上周赢取金币 : {0}",strValue);
			}
		}

		if ( data ["img"] != null) {
			item.m_strIconUrl = ConvertUtil.ToString( data ["img"] );
		}

		if(data ["sex"] != null) {
			item.m_nUserSex =  ConvertUtil.ToInt32( data ["sex"] );
		}

		// The family line is shown only when both keys exist and the name is non-empty.
		if ( data["familyLevel"] != null && data["familyName"] != null ) {
			string strFamilyName = ConvertUtil.ToString(data["familyName"]);
			if ( ! string.IsNullOrEmpty( strFamilyName ) ) {
				int nFamilyLevel = ConvertUtil.ToInt32( data ["familyLevel"] );
				strFamilyName = FamilyWidget.getColorName( strFamilyName, nFamilyLevel );
				item.m_strDescEx = string.Format("[ffff00]家族 : [-]{0}", strFamilyName );
				item.bShowDescEx = true;
			}
		}
	}

	#region Net
	
	/// <summary>
	/// net work 
	/// </summary>
	public override void netError ()
	{
		;
	}
	
	public void connectCallback(bool success, Erro_Socket error, string exception )
	{
		;
	}
	
	public void disconnectCallback( bool success, Erro_Socket error, string exception )
	{
		;
	}

	/// <summary>
	/// Only 5004 replies are queued and all others are ignored.
	/// </summary>
	public void dataCallback( Message msg ) {
		switch ( msg.cid ) {
		case 5004 : 
		{
			messageList.Add(msg);
			break;
		}
		default: break;
		}
	}
	#endregion
}
}
