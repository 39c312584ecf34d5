/*
 * Shows one prop or medal in the backpack as an icon sprite and a count. setItemInfo stores a prop
 * ID and count and activates the object. Its OnEnable finds the child widgets once and runs
 * initUI, which reads the icon from the props table. setMedalInfo instead writes a medal sprite
 * and count directly.
 */
using UnityEngine;

public class BackpackPropItem : MonoBehaviour {

	private bool bInitControl = false;

	private UISprite spriteIcon;
	private UILabel labNum;
	
	private int m_nPropID;
	private int m_nPropNum;
	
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
	/** set props info */
	public void setItemInfo(int nPropID, int nPropNum)
	{
		m_nPropID = nPropID;
		m_nPropNum = nPropNum;
		gameObject.SetActive(true);	
	}

    /** set medal info */
    public void setMedalInfo(int iMedalID, long iMedalNum)
    {
        // When the object was inactive, activating first runs OnEnable. That finds spriteIcon and
        // labNum and lets initUI run before the medal values overwrite its sprite and label.
        gameObject.SetActive(true);
        spriteIcon.spriteName = "medal" + iMedalID.ToString();
        labNum.text = iMedalNum.ToString();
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
        // SQLite's || joins text, so an iconid of 3 yields the sprite name "props3". The result is
        // used only if the callback has run by the time QueryTask returns.
        string strSql = string.Format("select 'props'||iconid from props where id={0}", m_nPropID);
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
						YZDebug.Log("query prop icon failed!\n" + e.ToString());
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
			labNum.text = m_nPropNum.ToString();
		}
	}
}
