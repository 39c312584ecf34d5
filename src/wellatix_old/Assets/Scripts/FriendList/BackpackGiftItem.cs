/*
 * Shows one gift in the backpack as an icon sprite and a count. setItemInfo stores the gift ID and
 * count and activates the object. Its OnEnable finds the child widgets once and then calls initUI,
 * which looks up the icon name in the gift table. updateGiftNum rereads the count for the current
 * user from user_gift and refreshes the label.
 */
using UnityEngine;

public class BackpackGiftItem : MonoBehaviour {
	
	private bool bInitControl = false;
	
	private UISprite spriteIcon;
	private UILabel labNum;
	
	private int m_nGiftID;
	private int m_nGiftNum;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable()
	{
		if (!bInitControl)
		{
			initControl();
			bInitControl = true;
		}
		
		initUI();
	}
	
	// -----------------------------------------------------------------------
	// func
	/** set gift info */
	public void setItemInfo(int nGiftID, int nGiftNum)
	{
		m_nGiftID = nGiftID;
		m_nGiftNum = nGiftNum;
		// Activating after storing the values lets OnEnable draw them when the object was
		// inactive. An object that is already active does not get OnEnable again.
		gameObject.SetActive(true);	
	}

	// -----------------------------------------------------------------------
	// private func
	private void initControl()
	{
		spriteIcon = Extends.findComponent<UISprite>(transform, "icon");
		labNum = Extends.findComponent<UILabel>(transform, "num");
	}
	
	private void initUI()
	{
        string strIcon = string.Empty;
        string strSql = string.Format("select icon from gift where id={0}", m_nGiftID);
		// strIcon starts empty. The sprite below takes whatever strIcon holds when QueryTask
		// returns, which is the queried icon only if the callback has already read a row.
		YZAccessDB.QueryTask(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr){	
			if (null != sdr)
			{
				if (sdr.Read())
				{
					try
					{
						strIcon = sdr.GetString(0);
					}
					catch (System.Exception e)
					{
						YZDebug.Log("query gift icon failed!\n" + e.ToString());
					}
				}
			}
		});
		
		if (null != spriteIcon)
		{
			spriteIcon.spriteName = strIcon;
		}
		
		if (null != labNum)
		{
			labNum.text = m_nGiftNum.ToString();
		}
	}
	
	public void updateGiftNum()
	{
		SYNEVAN.UserInfo uinfo = SYNEVAN.UserInfo.getInstance();

		string strSql = string.Format("select gift_num from user_gift where uid={0} and gift_id={1}", 
		                               uinfo.getUserId(), m_nGiftID);
		YZAccessDB.QueryConfig(strSql, delegate(Mono.Data.Sqlite.SqliteDataReader sdr)
		{
			if (null != sdr)
			{
				if (sdr.Read())
				{
					try
					{
						// If no row is read, m_nGiftNum keeps its previous value and the label
						// shows that value.
						m_nGiftNum = sdr.GetInt32(0);
					}
					catch(System.Exception ex)
					{
						YZDebug.Log("query user gift num failed!\n" + ex.ToString());
					}
				}
			}
		});
		
		if (null != labNum)
		{
			labNum.text = m_nGiftNum.ToString();
		}
	}
}
