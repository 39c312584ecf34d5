/*
 * Fills a UI grid with one item per driver id read from the database, ordered by level then id,
 * each cloned from a template child. The first enable looks up the controls once; every enable
 * clears and rebuilds the list, and every disable clears it.
 */
using UnityEngine;

public class DriverScript : MonoBehaviour
{
	private GameObject prefab;
	private GameObject grid;
	private UISprite content_bg;
	
	
	private int nColumn=5;
	private int nHeight = 264;
	
	// Use this for initialization
	void Awake ()
	{
	
	}
	private void initControl()
	{
		grid = transform.findGameObject("Grid");
		prefab = transform.findGameObject("help_driver_item");
		content_bg = GetComponent<UISprite>();
		
	}

	private bool bInitControl = false;
	void OnEnable()
	{
		if (!bInitControl)
		{
			initControl();
			bInitControl = true;
		}
		clearList();
		initUI();
	}
	
	void OnDisable()
	{
		clearList();
	}
	
	void clearList()
	{
		// 断言无效参数, 跳出函数
		if (grid != null)
		{
			// The count is read once; Destroy takes effect later in the frame, so indexes stay
			// valid, and DetachChildren then drops the children at once so the rebuild starts from
			// an empty grid.
			int nCount = grid.transform.childCount;
			for (int nIndex = 0; nIndex < nCount; ++nIndex)
			{
				Transform child = grid.transform.GetChild(nIndex);
				
				if (child != null)
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
			
			grid.transform.DetachChildren();
		}
	}
	
	void initUI()
	{
		// 暂时禁用网格，在完成数据初始化后重新激活，以减少重绘次数
		grid.transform.GetComponent<UIWidget>().enabled = false;
		
		string strSql = string.Format(
			"select id from driver order by level,id");
		
		YZAccessDB.QueryTask(strSql, (sdr) =>
		                     {
			while (sdr != null && sdr.Read())
			{
				// Each row has its own try, so a bad row is logged and the rest still load.
				try
				{
					int nID = sdr.GetInt32(0);
					
					// Ids of zero or less are skipped.
					if (nID > 0)
					{
						addDriver(nID);
					}
				}
				catch (System.Exception e)
				{
					YZDebug.Log("query drive failed!\n" + e.ToString());
				}
			}
			
			// Asks the grid to lay out the added items on its next update.
			grid.GetComponent<UIGrid>().repositionNow = true;
		});
		//重新激活网格
		grid.transform.GetComponent<UIWidget>().enabled = true;
	}

	
	// 增加一个座驾显示
	public void addDriver(int driverid)
	{
		GameObject driver_obj = NGUITools.AddChild(grid, prefab);
		if(driver_obj != null)
		{
			driver_obj.SetActive(true);
			
			UISprite driver_bg = driver_obj.findComponent<UISprite>("driver_bg");
			// A driver of level 3 gets "driver_bg3".
			driver_bg.spriteName = "driver_bg"+SYNEVAN.DriverInfo.getInstance().GetDriverLevel(driverid);
			
			UISprite driver = driver_obj.findComponent<UISprite>("driver");
			driver.spriteName = "driver"+driverid;
			UILabel driver_name = driver_obj.findComponent<UILabel>("name");
			driver_name.text = SYNEVAN.DriverInfo.getInstance().getDriverColorName(driverid)
				.Replace("『", string.Empty)
					.Replace("』", string.Empty);
		}
	}


}
