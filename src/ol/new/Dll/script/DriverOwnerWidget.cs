/*
 * Shows a paged list of users who own a given vehicle, ten per page. showWidget stores the vehicle
 * ID, resets to page 1, sends request 7010 and then activates the widget. Its OnEnable finds
 * controls once, hooks the refresh and page buttons and the 7010 reply handler, and empties the
 * grid. The reply rebuilds the grid, updates the total page count and enables the page buttons to
 * match. The page buttons change m_nCurPage and request again, and the request clamps the page
 * into range.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;


public class DriverOwnerWidget : MonoBehaviour
{
	private UIButton m_btnReflush;
	private UIButton m_btnNextPage;
	private UIButton m_btnPrevPage;
	
	private GameObject m_goGrid;
	private GameObject m_goItem;
	private GameObject m_goNoData;
	
	private UIScrollBar m_oScrollBar;
	private UIScrollView m_oScrollView;
	
	/// <summary>
	/// Pages are 1-based; both counters are kept at least 1 by getDriverOwnerList and the reply
	/// handler.
	/// </summary>
	private int m_nCurPage = 1;
	private int m_nTotalPage = 1;
	
	/// <summary>
	/// Sent as id in each request; set by showWidget.
	/// </summary>
	private int m_nDriverID = 0;
	
	private bool m_bInitControl = false;
	private bool m_bInitListener = false;
	
	/// <summary>
	/// The flag makes lookups run once even though OnEnable calls this each time.
	/// </summary>
	void initControl()
	{
		if (m_bInitControl)
		{
			return;
		}
		
		m_bInitControl = true;
		
		m_btnReflush = transform.findComponent<UIButton>("btnReflush");
		m_btnNextPage = transform.findComponent<UIButton>("btnNextPage");
		m_btnPrevPage = transform.findComponent<UIButton>("btnPrevPage");

		m_goGrid = transform.findGameObject("Scroll View/Grid");
		
		m_goItem = transform.findGameObject("Scroll View/item");
		m_goNoData = transform.findGameObject("Scroll View/labNoData");
		
		m_oScrollBar = transform.findComponent<UIScrollBar>("scrollbar");
		m_oScrollView = transform.findComponent<UIScrollView>("Scroll View");
	}
	
	/// <summary>
	/// Dereferences the three buttons without checks, so initControl must have found them; OnEnable
	/// calls it first.
	/// </summary>
	void addListener()
	{
		if (m_bInitListener)
		{
			return;
		}
		
		m_bInitListener = true;
		
		UIEventListener.Get(m_btnReflush.gameObject).onClick = clickReflush;
		UIEventListener.Get(m_btnPrevPage.gameObject).onClick = clickPrevPage;
		UIEventListener.Get(m_btnNextPage.gameObject).onClick = clickNextPage;
		
		NetworkMgr.addNetworkDelegate(7010, getDriverOwnerListCallback);
	}
	
	/// <summary>
	/// Clearing the flag lets the next OnEnable register the click handlers and the 7010 delegate
	/// again.
	/// </summary>
	void removeListener()
	{
		m_bInitListener = false;
		
		UIEventListener.Get(m_btnReflush.gameObject).onClick = null;
		UIEventListener.Get(m_btnPrevPage.gameObject).onClick = null;
		UIEventListener.Get(m_btnNextPage.gameObject).onClick = null;
		
		NetworkMgr.removeNetworkDelegate(7010, getDriverOwnerListCallback);
	}
	
	void initData()
	{
		m_nCurPage = 1;
		m_nTotalPage = 1;
		m_nDriverID = 0;
		
		m_goNoData.SetActive(false);
	}
	
	/// <summary>
	/// Clamps the page into 1..m_nTotalPage before sending; e.g. with 3 total pages, next at page 3
	/// makes it 4, which is clamped back to 3 so page 3 is fetched again. The reply handler hides
	/// the loading overlay.
	/// </summary>
	private void getDriverOwnerList()
	{
		if (m_nCurPage < 1)
		{
			m_nCurPage = 1;
		}
		
		if (m_nTotalPage < 1)
		{
			m_nTotalPage = 1;
		}
		
		if (m_nCurPage > m_nTotalPage)
		{
			m_nCurPage = m_nTotalPage;
		}
		
		Hashtable data = new Hashtable();
		data.Add("pi", m_nCurPage);
		data.Add("id", m_nDriverID);
		data.Add("pagesize", 10);
		NetworkMgr.sendNetworkCmd(7010, data);
		
		WidgetMgr.getInstance().showLoading(true);
	}
	
	/// <summary>
	/// Loading is hidden first, whatever the outcome. On code 1 the grid is emptied and tp sets the
	/// total pages, at least 1. Each page button is enabled only if a page exists that way: page 2
	/// of 3 enables both, page 1 of 1 neither. Other codes are only logged via InfoMgr.
	/// </summary>
	void getDriverOwnerListCallback(JsonData data)
	{
		WidgetMgr.getInstance().showLoading(false);
		
		if (data == null || data["code"] == null)
		{
			YZDebug.Log("DriverOwnerWidget's getDriverOwnerListCallback's data is null or code is null");
			return;
		}
		
		int nResultCode = data.getData<int>("code");
		switch(nResultCode)
		{
		case 1:
			{
				clearList();
				
				m_nTotalPage = 1;
				
				if (data["tp"] != null)
				{
					m_nTotalPage = data.getData<int>("tp");
					
					if (m_nTotalPage < 1)
					{
						m_nTotalPage = 1;
					}
				}
			
				if (m_btnNextPage != null)
				{
					m_btnNextPage.isEnabled = m_nCurPage < m_nTotalPage;
				}
				
				if (m_btnPrevPage != null)
				{
					m_btnPrevPage.isEnabled = m_nCurPage > 1;
				}
				
				// The no-data label is updated only when results is present; otherwise it keeps
				// its earlier state.
				if (data["results"] != null)
				{
					JsonData jsData = data["results"];
					int nLength = jsData.Count;
					for (int nIndex = 0; nIndex < nLength; ++nIndex)
					{
						JsonData jsItemData = jsData[nIndex];
						DriverOwnerItemInfo oDriverOwnerItemInfo = new DriverOwnerItemInfo();
						parseItemInfo(jsItemData, out oDriverOwnerItemInfo);
						
						GameObject itemObject = NGUITools
							.AddChild(m_goGrid, m_goItem);
						
						if (itemObject != null)
						{
							itemObject
								.GetComponent<DriverOwnerItem>()
								.setData(oDriverOwnerItemInfo);
							
							itemObject.SetActive(true);
							
							UIWidget uiWidget = itemObject
								.GetComponent<UIWidget>();
							
							// Each clone is anchored to the scroll view, the grid's parent. Its
							// top and bottom anchors are then cleared, so only its left and right
							// edges follow the scroll view while the grid sets its vertical
							// position.
							Transform transSC = m_goGrid.transform.parent;
							
							uiWidget.SetAnchor(transSC);
							
							uiWidget.bottomAnchor.target = null;
							
							uiWidget.topAnchor.target = null;
						}
					}
					
					m_goNoData.SetActive(nLength <= 0);
				}
				
				flush();
			}
			break;
		default:
			{
				YZDebug.Log(InfoMgr
				            .getInstance()
				            .getErrorInfo(nResultCode));
			}
			break;
		}
	}
	
	/// <summary>
	/// Owner fields are read by key, and the family fields are filled only when a family object is
	/// present.
	/// </summary>
	void parseItemInfo(JsonData data, out DriverOwnerItemInfo info)
	{
		info = new DriverOwnerItemInfo();
		
		info.m_nUID = data.getData<long>("uid");
		info.m_strIcon = data.getData<string>("faceimg");
		info.m_strName = data.getData<string>("uname");
		info.m_strNameColor = data.getData<string>("unamecolor");
		info.m_strOwnerTime = data.getData<string>("lasttime");
		info.m_nSex = data.getData<int>("sex");
		
		if (data["family"] != null)
		{
			JsonData jsFamilyData = data["family"];
			
			info.m_nFUID = jsFamilyData.getData<long>("fid");
			info.m_strFName = jsFamilyData.getData<string>("fname");
			info.m_nFLevel = jsFamilyData.getData<int>("flevel");
		}
	}
	
	public void showWidget(int nDriverID)
	{
		m_nDriverID = nDriverID;
		m_nCurPage = 1;
		m_nTotalPage = 1;
		
		getDriverOwnerList();
		
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, so children are also detached at once to drop
	/// them from the grid before new rows are added.
	/// </summary>
	void clearList()
	{
		// 断言无效参数, 跳出函数
		if (m_goGrid != null)
		{
			int nCount = m_goGrid.transform.childCount;
			for (int nIndex = 0; nIndex < nCount; ++nIndex)
			{
				Transform child = m_goGrid.transform.GetChild(nIndex);
				
				if (child != null)
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
			
			m_goGrid.transform.DetachChildren();
		}
	}
	
	/// <summary>
	/// Repositions the rows now and again on the next update, then refreshes the scroll bars and
	/// resets the scrollbar to 0.
	/// </summary>
	void flush()
	{
		m_goGrid.GetComponent<UIGrid>().Reposition();
		m_goGrid.GetComponent<UIGrid>().repositionNow = true;
		
		NGUITools.SetDirty(m_goGrid);
		
		m_oScrollView.UpdateScrollbars();
		
		m_oScrollBar.value = 0;
	}
	
	void clickReflush(GameObject go)
	{
		getDriverOwnerList();
	}
	
	void clickNextPage(GameObject go)
	{
		m_nCurPage++;
		
		getDriverOwnerList();
	}
	
	void clickPrevPage(GameObject go)
	{
		m_nCurPage--;
		
		getDriverOwnerList();
	}
	
	/// <summary>
	/// Grid rows left from a previous opening are removed here and again in OnDisable.
	/// </summary>
	void OnEnable()
	{
		initControl();
		
		addListener();
		
		clearList();
	}
	
	void OnDisable()
	{
		removeListener();
		
		clearList();
	}
}
