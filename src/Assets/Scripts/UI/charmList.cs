/*
 * Requests a ranking list from the server, queues the reply and turns it into rows of a scrollable
 * grid. OnEnable subscribes to the connection events and sclient's rank-list event, clears the
 * grid and schedules getCharmList half a second later. getCharmList sends command 5004 with the
 * rank type and week. dataCallback only queues matching replies, and Update takes one per frame
 * into handleUIMessage. That method clears the grid and passes the JSON to getCharmListCallback,
 * which builds one prefab row per result. OnDisable cancels a pending request, unsubscribes and
 * clears the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using YZSocket;
using LitJson;
namespace SYNEVAN
{	
public class charmList : YZSocket.AbstractNetCallback {

	public GameObject grid;
	public GameObject itemPrefabs;
	public GameObject loadingWidget;
	public UIScrollBar scrollbar;

	public const int nThisWeek = 0;
	public const int nLastWeek = -1;
	/// <summary>
	/// Holds either nThisWeek (0) or nLastWeek (-1); it is sent as "week" and also picks the value
	/// label in addRankItemByJson.
	/// </summary>
	private int m_nWeek = nThisWeek;
	/// <summary>
	/// Sent as "ranktype"; a reply whose ranktype differs is dropped in getCharmListCallback.
	/// </summary>
	private int m_nRankType = 2;
	/// <summary>
	/// Filled by dataCallback with cid 5004 messages and drained by Update, oldest first.
	/// </summary>
	private List<Message> messageList = new List<Message>();
	/// <summary>
	/// Makes addDelegate and removeDelegate idempotent, so enabling twice without a disable does
	/// not subscribe the handlers twice.
	/// </summary>
	bool bInitDelegate = false;
		
	void addDelegate()
	{
		if(!bInitDelegate)
		{
			Constant.callBack_Connect += connectCallback;
			Constant.callBack_Disconnect += disconnectCallback;
			// initNetWork runs before the sclient subscription and only on the first add.
			initNetWork();
			sclient.CallBack_Get_Rank_List_Event += dataCallback;
			bInitDelegate = true;
		}
	}

	void removeDelegate()
	{
		if(bInitDelegate)
		{
			Constant.callBack_Connect -= connectCallback;
			Constant.callBack_Disconnect -= disconnectCallback;
			sclient.CallBack_Get_Rank_List_Event -= dataCallback;
			bInitDelegate = false;
		}
	}
	
	void OnEnable()
	{
		addDelegate();
		clearList();
		// OnDisable cancels this delayed call, so closing the panel within 0.5 s sends no request.
		Invoke("getCharmList",0.5f);
	}

	void OnDisable()
	{
		CancelInvoke("getCharmList");
		removeDelegate();
		clearList();
		if(loadingWidget != null)
			loadingWidget.SetActive(false);
	}

	void getCharmList()
	{
		// Guards both the delayed Invoke and toggle changes against sending while the object is
		// inactive.
		if(!NGUITools.GetActive(this.gameObject))
			return;

		Hashtable data = new Hashtable();
		data.Add("ranktype",m_nRankType);
		data.Add("week",m_nWeek);
		sclient.send(5004,data);

		if(loadingWidget != null)
			loadingWidget.SetActive(true);
	}

	/// <summary>
	/// Toggle handler: true selects this week and false selects last week, and either change sends
	/// a fresh request.
	/// </summary>
	void OnValueChange(bool bLeftOn)
	{
		if(bLeftOn)
		{
			m_nWeek = nThisWeek;
		}
		else
		{
			m_nWeek = nLastWeek;
		}

		getCharmList();
	}
	
	// Update is called once per frame
	void Update () 
	{
        if(messageList.Count > 0)
        {
            Message msg = messageList[0];
            handleUIMessage(msg);
            messageList.Remove(msg);
        }
	}

    /// <summary>
    /// 在主线程中处理网络消息
    /// </summary>
    /// <param name="msg"></param>
    void handleUIMessage(Message msg)
    {
        if(msg.cid == 5004)
        {
			YZDebug.Log("get charm list data call back");
			// The grid is cleared before parsing, so old rows disappear even when the reply is
			// then rejected.
			clearList();
			getCharmListCallback(msg.getJData());
			if (loadingWidget != null)
				loadingWidget.SetActive(false);
        }
    }

	void clearList()
	{
		if (grid != null)
		{
			// The count is taken first because Destroy is deferred to the end of the frame.
			// DetachChildren then empties the transform at once, so new rows and Reposition see no
			// stale children.
			int nChildCount = grid.transform.childCount;
			for (int i = 0;i<nChildCount;i++)
			{
				Transform trans = grid.transform.GetChild(i);
				GameObject.Destroy(trans.gameObject);
			}
			grid.transform.DetachChildren();
		}
	}

	void getCharmListCallback(JsonData data)
	{
		if (data == null || data["code"] == null)
			return;
		int code = ConvertUtil.ToInt32(data["code"]);
		
		// On code -208 the function returns, and the grid stays empty because handleUIMessage
		// already cleared it.
		if (code == -208)
		{
			return ;
		}
		
		if(data["ranktype"] == null || ConvertUtil.ToInt32(data["ranktype"]) != m_nRankType)
		{
			return;
		}

		if (data["results"] == null)
			return;

		JsonData totalData = data["results"];

		clearList();
		// Each result is anchored to the grid's parent, then loses its top and bottom targets, so
		// only the side anchors remain and UIGrid sets its vertical position.
		for (int i = 0;i<totalData.Count;i++)
		{
			JsonData itemDate = totalData[i];
			RankItem rankItem = null;
			addRankItemByJson(itemDate,out rankItem);
			GameObject obj = NGUITools.AddChild(grid,itemPrefabs);
			obj.GetComponent<RankItemInfoMgr>().setItemInfo(rankItem,this.gameObject);
			UIWidget widget = obj.GetComponent<UIWidget>();
			Transform trans = grid.transform.parent;
			widget.SetAnchor (trans);
			widget.bottomAnchor.target = null;
			widget.topAnchor.target = null;
		}
		// Runs once after all rows exist, then sets the scrollbar value back to 0.
		grid.GetComponent<UIGrid>().Reposition();
		grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
		scrollbar.value = 0.0f;
	}

	/// <summary>
	/// Any key missing from the JSON leaves that RankItem field at its default.
	/// </summary>
	void addRankItemByJson(JsonData data,out RankItem item)
	{
		item = new RankItem();
		if(data["uid"] != null)
			item.m_nUserID = ConvertUtil.ToInt64(data["uid"]);

		// The nickname is wrapped in an NGUI colour tag, for example color "ff0000" and nickname
		// "Amy" give "[ff0000]Amy[-]"; white is used when no color is sent.
		string strColor = "ffffff";
		if(data["color"] != null)
			strColor = ConvertUtil.ToString(data["color"]);
		if(data["nickname"] != null)
			item.m_strUserName = string.Format("[{0}]{1}[-]",strColor,ConvertUtil.ToString(data["nickname"]));

		if(data["rank"] != null)
			item.m_nRankID = ConvertUtil.ToInt32(data["rank"]);

		if(data["val"] != null)
		{
			string str = ConvertUtil.ToString(data["val"]);
			item.m_strDesc = string.Format("本周魅力 : {0}",str);
			// The label follows m_nWeek at parse time, not any week field in the reply.
			if(m_nWeek == charmList.nLastWeek)
			{
				item.m_strDesc = string.Format("上周魅力 : {0}",str);
			}
		}

		if(data["img"] != null)
			item.m_strIconUrl = ConvertUtil.ToString(data["img"]);

		if(data["sex"] != null)
			item.m_nUserSex = ConvertUtil.ToInt32(data["sex"]);

		// The family line appears only when both keys exist and the name is non-empty;
		// FamilyWidget.getColorName colours it by level.
		if(data["familyLevel"] != null && data["familyName"] != null)
		{
			string strFamilyName = ConvertUtil.ToString(data["familyName"]);
			if(!string.IsNullOrEmpty(strFamilyName))
			{
				int nLv = ConvertUtil.ToInt32(data["familyLevel"]);
				strFamilyName = FamilyWidget.getColorName(strFamilyName,nLv);
				item.m_strDescEx = string.Format("[ffff00]家族 : [-]{0}",strFamilyName);
				item.bShowDescEx = true;
			}
		}
	}


    //协议回调-------------------------------------------------------
    public override void netError()
    {

    }

    /// <summary>
    /// 链接建立的回调事件
    /// </summary>
    /// <param name="success">成功/失败</param>
    /// <param name="error">错误类型</param>
    /// <param name="exception">异常信息</param>
    public void connectCallback(bool success, Erro_Socket error, string exception)
    {

    }

    /// <summary>
    /// 链接关闭的回调事件
    /// </summary>
    /// <param name="success">成功/失败</param>
    /// <param name="error">错误类型</param>
    /// <param name="exception">异常类型</param>
    public void disconnectCallback(bool success, Erro_Socket error, string exception)
    {

    }


    /// <summary>
    /// 消息处理中心
    /// 需手动添加各UI消息处理事件
    /// </summary>
    /// <param name="msg">Msg.</param>
    public void dataCallback(Message msg)
    {
        // Only cid 5004 is queued; every other message is ignored here.
        switch (msg.cid)
        {
			case 5004:
				messageList.Add(msg);
				break;
        }
    }
}
}
