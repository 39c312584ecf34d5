/*
 * Fills one list row about a driver's owner and opens that player's info when the row is clicked.
 * setData looks up the child labels and image once, hooks the click, then writes the colored
 * nickname, the family name colored by family level, the owner time and the icon. OnEnable and
 * OnDisable attach and detach the click handler. Two flags make control lookup and listener
 * attachment run only once until the row is disabled.
 */
using UnityEngine;

using SYNEVAN;

/// <summary>
/// Row data. m_strFName and m_nFLevel feed the family label, and m_nUID is what a click opens.
/// </summary>
public class DriverOwnerItemInfo
{
    public string m_strIcon = string.Empty;
    public string m_strName = string.Empty;
    public long m_nUID = 0;
    public int m_nSex = 0;
    public string m_strNameColor = string.Empty;
    public string m_strOwnerTime = string.Empty;
    public string m_strFName = string.Empty;
    public long m_nFUID = 0;
    public int m_nFLevel = 0;
}

public class DriverOwnerItem : MonoBehaviour
{
    UILabel m_labName;
    UILabel m_labFamilyName;
    UILabel m_labTime;
    imageLoader m_oIcon;

    DriverOwnerItemInfo m_oInfo;
    /// <summary>
    /// Lets setData and OnEnable both call initControl, whichever runs first, without repeating the
    /// child lookups.
    /// </summary>
    bool m_bInitControl = false;
    bool m_bInitListener = false;

    private void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;

        // label
        m_labName = transform.findComponent<UILabel>("labName");
        m_labFamilyName = transform.findComponent<UILabel>("labFamilyName");
        m_labTime = transform.findComponent<UILabel>("labTime");
        
        // image
        m_oIcon = transform.findComponent<imageLoader>("icon");
    }

    private void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;

        UIEventListener.Get(gameObject).onClick = showPlayerInfo;
    }

    private void removeListener()
    {
        // Clearing the flag lets the next OnEnable or setData attach the handler again.
        m_bInitListener = false;

        // Assigning null removes every handler on onClick, not only showPlayerInfo.
        UIEventListener.Get(gameObject).onClick = null;
    }

    public void setData(DriverOwnerItemInfo info)
    {
        // Null info leaves the row showing its previous contents and keeps the old m_oInfo.
        if (info == null)
        {
            YZDebug.Log("DriverOwnerItem's setData's info is null");
            return;
        }

        initControl();
        addListener();

        m_oInfo = info;

        // name
        m_labName.text = SYNEVAN.UserInfo.getInstance().getNickNameWithColor(m_oInfo.m_strNameColor, m_oInfo.m_strName);

        // family
        m_labFamilyName.text = "[ffff00]家族：[-]" + SYNEVAN.FamilyWidget.getColorName(m_oInfo.m_strFName, m_oInfo.m_nFLevel);

        // time
        m_labTime.text = m_oInfo.m_strOwnerTime;

        // icon
        m_oIcon.load(m_oInfo.m_strIcon, m_oInfo.m_nSex);
    }

    void showPlayerInfo(GameObject go)
    {
        if (m_oInfo == null)
        {
            YZDebug.Log("DriverOwnerItem's showPlayerInfo's m_oMyChatEntity is null");
            return;
        }

        // Uses the UID from the latest setData call.
        WidgetMgr.getInstance().showPlayerInfo(m_oInfo.m_nUID);
    }

    void OnEnable()
    {
        initControl();
        addListener();
    }

    void OnDisable()
    {
        removeListener();
    }
}
