/*
 * Shows a recharge ranking for a chosen period and fetches it from the server each time the panel
 * opens or the toggle group changes. OnEnable wires the controls once, subscribes to the socket
 * events and sends a 5009 request. dataCallback queues the replies in messageList, and Update
 * handles at most one per frame. The reply handler rebuilds the grid from the results array, using
 * the item prefab that matches the selected period, and adds prize text for yesterday and last
 * month. OnDisable unsubscribes, empties the grid and hides the loading and no-data views.
 */
using UnityEngine;
using System.Collections;
using YZSocket;
using System.Collections.Generic;
using SYNEVAN;
public class RechargeRankWidget : AbstractNetCallback {

	private const int m_nToday = 0;
	private const int m_nYestorday = -1;
	private const int m_nThisMonth = 1;
	private const int m_nLastMonth = 2;
	
	private GameObject m_goGrid;
	private GameObject m_goItemPrefabs;
	private GameObject m_goItemNoDesc;
	private GameObject m_goItem;
	private UIScrollBar m_oScrollbar;
	private GameObject m_btnRecharge;
	private CToggle m_oToggleGroup;
	private GameObject m_goNoData;
	/// <summary>
	/// Sent as "ranktype" in every request; a reply whose ranktype is missing or different is
	/// dropped.
	/// </summary>
	private int m_nRankType = 4;
	
	public GameObject loadingWidget;
	public SYNEVAN.ShowRechargeWidget rechargeMgr;
	
	/// <summary>
	/// Filled by dataCallback and drained by Update one message per frame, so replies are processed
	/// in arrival order inside the frame loop.
	/// </summary>
	private List<Message> messageList = new List<Message>();
	
	private bool m_bInitControl;
	
	private bool m_bInitDelegate;
	
	/// <summary>
	/// Selected period; sent as the "day" value and used to decide whether rows get prize text.
	/// </summary>
	private RechargeRankType m_oType;
	
	//----------------------------------------------------------------------------
	
	void addDelegate()
	{
		if(!m_bInitDelegate)
		{
			Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
			Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
			
			initNetWork();
			sclient.CallBack_Get_Recharge_Rank_Event += new Constant.CallBack_Get_Recharge_Rank_Delegate(dataCallback);
			
			// Toggle changes go to onValueChange, which empties the list and requests the newly
			// selected period.
			m_oToggleGroup.setValueChangeCallback(onValueChange);
			
			m_bInitDelegate = true;
		}
	}
	
	void removeDelegate()
	{
		if(m_bInitDelegate)
		{
			Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(connectCallback);
			Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(disconnectCallback);
			sclient.CallBack_Get_Recharge_Rank_Event -= new Constant.CallBack_Get_Recharge_Rank_Delegate(dataCallback);
			m_bInitDelegate = false;
		}
	}
	
	void initControl()
	{
		m_goGrid = Extends.findGameObject(transform, "Scroll View/Grid");
		m_goItemNoDesc = Extends.findGameObject(transform, "Scroll View/itemNoDesc");
		m_goItem = Extends.findGameObject(transform, "Scroll View/item");
		m_goNoData = Extends.findGameObject(transform, "labNoData");
		m_oScrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
		m_btnRecharge = Extends.findGameObject(transform, "btnRecharge");
		// Until a toggle changes, rows use the item prefab with a description; onValueChange
		// switches between the two prefabs.
		m_goItemPrefabs = m_goItem;
		
		m_oToggleGroup = Extends.findComponent<CToggle>(transform, "toggleGroup");
		
		addButtonListener();
	}
	
	void clearList()
	{
		if (m_goGrid != null)
		{
			int nChildCount = m_goGrid.transform.childCount;
			
			for (int i = 0;i < nChildCount;++i)
			{
				Transform child = m_goGrid.transform.GetChild(i);
				Object.Destroy(child.gameObject);
			}
			
			// Destroy only takes effect at the end of the frame, so the children are also detached
			// at once; the grid is then empty before new rows are added and Reposition ignores the
			// old ones.
			m_goGrid.transform.DetachChildren();
		}
	}
	
	void addButtonListener()
	{
		if(m_btnRecharge != null)
		{
			UIEventListener.Get(m_btnRecharge).onClick = showRechargeWidget;
		}
	}

	void getRankList()
	{
		// Requests are skipped while the panel is inactive.
		if(!NGUITools.GetActive(gameObject))
			return;

		// Hides the no-data label while waiting; the reply decides whether it shows again.
		m_goNoData.SetActive(false);

		Hashtable ht = new Hashtable();
		ht.Add("ranktype", m_nRankType);
		ht.Add("day", (int)m_oType);
		sclient.send(5009, ht);
		
		if (loadingWidget != null)
		{
			loadingWidget.SetActive(true);
		}
	}
	
	void handleUIMessage(Message msg)
	{
		// Only 5009 replies are handled, and the loading view is hidden after the list has been
		// rebuilt.
		if (msg.cid == 5009)
		{
			YZDebug.Log("get recharge rank list data call back");
			getRankListDataCallback(msg.getJData());
			
			if (loadingWidget != null)
			{
				loadingWidget.SetActive(false);
			}
		}
	}
	
	void onValueChange(GameObject go, int nIndex)
	{
		// Index 0 to 3 selects today, yesterday, this month and last month; any other index falls
		// back to today. Today and this month use the prefab without a description, while
		// yesterday and last month use the one with it. This matches the periods for which
		// addRankItemByJson fills in prize text.
		switch(nIndex)
		{
		case 0:
			m_oType = SYNEVAN.RechargeRankType.kToday;
			m_goItemPrefabs = m_goItemNoDesc;
			break;
		case 1:
			m_oType = SYNEVAN.RechargeRankType.kYesterday;
			m_goItemPrefabs = m_goItem;
			break;
		case 2:
			m_oType = SYNEVAN.RechargeRankType.kThisMonth;
			m_goItemPrefabs = m_goItemNoDesc;
			break;
		case 3:
			m_oType = SYNEVAN.RechargeRankType.kLastMonth; 
			m_goItemPrefabs = m_goItem;
			break;
		default:
			m_oType = SYNEVAN.RechargeRankType.kToday;
			m_goItemPrefabs = m_goItemNoDesc;
			break;
		}
		clearList();
		getRankList();
	}
	
	void getRankListDataCallback(LitJson.JsonData data)
	{
		if(data == null || data["code"] == null)
		{
			return;
		}
		int nRst = ConvertUtil.ToInt32(data["code"]); 
		// Code -208 shows the no-data label and returns without touching the grid; other codes go
		// on to the checks below.
		if(nRst == -208)
		{
			m_goNoData.SetActive(true);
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
		LitJson.JsonData dataInfo = data["results"];

		clearList();
		
		int nCount = dataInfo.Count;
		for (int i = 0;i < nCount;++i)
		{
			LitJson.JsonData info = dataInfo[i];
			RankItem item = null;
			addRankItemByJson(info, out item);
			
			// Each row is a grid child built from the current prefab. Anchoring it to the scroll
			// view and then clearing the top and bottom targets keeps only the horizontal anchors,
			// so the UIGrid sets the vertical position.
			GameObject itemObj = NGUITools.AddChild(m_goGrid, m_goItemPrefabs);
			RankItemInfoMgr itemMgr = itemObj.GetComponent<RankItemInfoMgr>();
			itemMgr.setItemInfo(item, gameObject);
			
			UIWidget widget = itemObj.GetComponent<UIWidget>();
			Transform widgetParent = m_goGrid.transform.parent;
			widget.SetAnchor(widgetParent);
			widget.bottomAnchor.target = null;
			widget.topAnchor.target = null;
		}
		// An empty results array shows the no-data label. The grid is then laid out, the
		// scrollbars are recomputed and the scrollbar value is reset to 0.
		m_goNoData.SetActive(nCount <= 0);
		m_goGrid.GetComponent<UIGrid>().Reposition();
		m_goGrid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
		m_oScrollbar.value = 0f;
	}
	
	void addRankItemByJson(LitJson.JsonData data, out RankItem item)
	{
		// Missing fields keep the RankItem defaults. The nickname is wrapped in its color, white
		// when none is sent: color "ff0000" with nickname "abc" gives "[ff0000]abc[-]".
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
		// Prize text comes from getPrizeDesc using the parsed rank, so "rank" must be read before
		// this step.
		if(m_oType == SYNEVAN.RechargeRankType.kYesterday || m_oType == SYNEVAN.RechargeRankType.kLastMonth)
		{
			item.m_strDesc = getPrizeDesc(item.m_nRankID);
		}

		if(data["img"] != null)
		{
			item.m_strIconUrl = ConvertUtil.ToString(data["img"]);
		}
		if(data["sex"] != null)
		{
			item.m_nUserSex = ConvertUtil.ToInt32(data["sex"]);
		}
	}
	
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
		switch(msg.cid)
		{
		case 5009:
			messageList.Add(msg);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Maps a rank to a fixed prize string. For yesterday, ranks above 20, 11 to 20 and 4 to 10
	/// each share one text, and ranks 3, 2 and 1 each have their own; rank 15 gets the 11 to 20
	/// text. For last month only ranks 1 to 3 get text. Any other period, or a rank of 0 or below,
	/// returns an empty string.
	/// </summary>
	string getPrizeDesc(int nRank)
	{
		string strDesc = string.Empty;
		if(m_oType == SYNEVAN.RechargeRankType.kYesterday)
		{
			if(nRank > 20)
			{
				strDesc = string.Format("10万金币");
			}
			else if(nRank > 10)
			{
				strDesc = string.Format("5黄钻、20万金币");
			}
			else if(nRank > 3)
			{
				strDesc = string.Format("10黄钻、50万金币");
			}
			else if(nRank == 3)
			{
				strDesc = string.Format("100%黄钻,林肯加长版*1天权");
			}
			else if(nRank == 2)
			{
				strDesc = string.Format("200%黄钻,宾利-雅致RL*1天权");
			}
			else if(nRank == 1)
			{
				strDesc = string.Format("300%黄钻(充值金额*3=返黄钻数),赌神号纪念汽车*1天权");
			}
		}
		else if(m_oType == SYNEVAN.RechargeRankType.kLastMonth)
		{
			if(nRank == 1)
			{
				strDesc = "赠送座驾直升机";
			}
			else if(nRank == 2)
			{
				strDesc = "赠送座驾游艇";
			}
			else if(nRank == 3)
			{
				strDesc = "赠送座驾迈凯伦";
			}
		}
		return strDesc;
	}
	
	void showRechargeWidget(GameObject go)
	{
		if(rechargeMgr != null)
			rechargeMgr.showWidget();
	}
	
	void OnEnable()
	{
		if(!m_bInitControl)
		{
			initControl();
			m_bInitControl = true;
		}
		
		addDelegate();
		
		clearList();
		
		getRankList();
	}
	
	void OnDisable()
	{
		removeDelegate();

		clearList();

		if(loadingWidget != null)
			loadingWidget.SetActive(false);
		m_goNoData.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Handles one queued message per frame; Remove takes the first equal entry, which is the
		// one just handled.
		if (messageList.Count > 0)
		{
			Message msg = messageList[0];
			handleUIMessage(msg);
			messageList.Remove(msg);
		}
	}
}
