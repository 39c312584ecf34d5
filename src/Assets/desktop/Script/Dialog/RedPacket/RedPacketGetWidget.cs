/*
 * Holds one red packet offer and drives the popup that lets the player grab it. showWidget fills
 * in the sender's face and name, then starts a scale-in tween and a countdown. When the scale ends
 * a rotation starts. Either a click or the countdown reaching zero runs closeAnim, which stops the
 * rotation and timer and fades the button out, and the finished fade deactivates the object.
 */
using UnityEngine;
using System.Collections;
using SYNEVAN;
using LitJson;

/// <summary>
/// 红包
/// </summary>
public class RedPacketInfo
{
    public long     m_nReadPacketID; // 红包id
    public UserVo   m_oUserVo       = new UserVo();     // 谁发的红包
    /// <summary>
    /// Seconds the offer stays up. Zero or less starts no countdown, so nothing in this class
    /// closes the popup until it is clicked.
    /// </summary>
    public int      m_nSecond;       // 飘落时间
}

/// <summary>
/// 抢红包界面
/// </summary>
public class RedPacketGetWidget : MonoBehaviour 
{
    UIButton            m_btnGet            = null; // 红包按钮
    TweenScale          m_oTweenScale       = null;
    TweenAlpha          m_oTweenAlpha       = null;
    TweenRotation       m_oTweenRotation    = null;
    imageLoader         m_oImageLoader      = null; // 头像
    RedPacketInfo       m_oInfo             = null;
    UILabel             m_labName           = null; // 昵称
    UILabel             m_labTime           = null; // 倒计时
    int                 m_nSecond;                  // 倒计时时间
    
    bool                m_bInitControl  = false;
    bool                m_bInitListener = false;
    
	public RedPacketGetWidget(){}
	
    /// <summary>
    /// 初始化控件
    /// </summary>
	void initControl()
	{
 	    if (m_bInitControl)
            return;
        
        m_bInitControl      = true;

        m_btnGet            = Extends.findComponent<UIButton>(transform, "btnRedPacket");
        m_oTweenScale       = Extends.findComponent<TweenScale>(transform, "btnRedPacket");
        m_oTweenAlpha       = Extends.findComponent<TweenAlpha>(transform, "btnRedPacket");
        m_oTweenRotation    = Extends.findComponent<TweenRotation>(transform, "btnRedPacket");
        m_oImageLoader      = Extends.findComponent<imageLoader>(transform, "btnRedPacket/icon");
        m_labName           = Extends.findComponent<UILabel>(transform, "btnRedPacket/labName");
        m_labTime           = Extends.findComponent<UILabel>(transform, "btnRedPacket/imgTime/labTime");
	}
    
    /// <summary>
    /// 添加监听事件
    /// </summary>
    void addListener()
    {
        if (m_bInitListener)
            return;

        m_bInitListener     = true;

        // Chains the animations: the finished scale-in starts the rotation, and the finished fade
        // deactivates the widget.
        m_oTweenScale.SetOnFinished(rotationAnim);
        m_oTweenAlpha.SetOnFinished(close);
        
        UIEventListener.Get(m_btnGet.gameObject).onClick = onClickGet;
    }
    
    /// <summary>
    /// 移除监听事件
    /// </summary>
    void removeListener()
    {
        m_bInitListener = false;

        UIEventListener.Get(m_btnGet.gameObject).onClick = null;
    }
    
    void initData()
    {   
        m_oTweenScale.ResetToBeginning();
        m_oTweenScale.PlayForward();
        // The button grows in from zero scale. Its colour is reset because the previous fade
        // dimmed it, and it is re-enabled after the last click disabled it.
        m_btnGet.transform.localScale = Vector3.zero;
        m_btnGet.GetComponent<UISprite>().color = Color.white;
        m_btnGet.isEnabled = true;
    }
    
    void onClickGet(GameObject go)
    {
        // Disabled first so a click during the fade cannot send a second request. This class
        // registers no handler for the reply.
        m_btnGet.isEnabled = false;
        closeAnim();
        
        Hashtable table = new Hashtable();
        table.Add("hbid", m_oInfo.m_nReadPacketID);
        NetworkMgr.sendNetworkCmd((int)CommandID.kGetRedPacket, table);
    }
    
    void close()
    {
        gameObject.SetActive(false);
        m_oTweenAlpha.enabled = false;
    }
    
    void closeAnim()
    {
        m_oTweenRotation.transform.localEulerAngles = Vector3.zero;
        m_oTweenRotation.enabled = false;
        m_oTweenAlpha.enabled = true;
        m_oTweenAlpha.ResetToBeginning();
        m_oTweenAlpha.PlayForward();
        CancelInvoke("updateTime");
    }
    
    void rotationAnim()
    {
        m_oTweenRotation.enabled = true;
        m_oTweenRotation.ResetToBeginning();
        m_oTweenRotation.PlayForward();
    }
    
    void setTimer(int nSecond)
    {
        // Cancelling first means a repeated showWidget restarts the countdown instead of running
        // two timers.
        CancelInvoke("updateTime");
        if (nSecond > 0)
        {
            m_nSecond = nSecond;
            // The format pads seconds to two digits, so 125 seconds shows "2:05". The first tick
            // comes one second later.
            m_labTime.text = m_nSecond / 60 + ":" + string.Format("{00:00}", m_nSecond % 60);
            InvokeRepeating("updateTime", 1, 1);
        }
    }
    
    void updateTime()
    {
        m_nSecond--;
        m_labTime.text = m_nSecond/60 + ":" + string.Format("{00:00}", m_nSecond%60);
        // At zero the close runs exactly as for a click. For example, from 1 the label reads
        // "0:00" and the fade begins.
        if (m_nSecond <= 0)
        {
            CancelInvoke("updateTime");
            m_nSecond = 0;
            closeAnim();
        }
    }

    public void showWidget(RedPacketInfo oInfo)
    {
        if (oInfo == null)
        {
            YZDebug.Log("RedPacketGetWidget's showWidget's oInfo is null");
            return;
        }
        
        // A visible popup is deactivated first, which drops its click listener through OnDisable.
        // The recursive call then takes the inactive path and shows the new packet from scratch.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            showWidget(oInfo);
            return;
        }
        
        initControl();
        addListener();
        initData();
        
        m_oInfo = oInfo;
        m_oImageLoader.load(m_oInfo.m_oUserVo.m_strFaceImg, m_oInfo.m_oUserVo.m_nSex);
        m_labName.text = Extends.addColorTag(m_oInfo.m_oUserVo.m_strName, m_oInfo.m_oUserVo.m_strNameColor);
        
        setTimer(m_oInfo.m_nSecond);
        
        // Activation fires OnEnable, which runs initData again and restarts the scale-in. The
        // listener flag is still set, so nothing subscribes twice.
        gameObject.SetActive(true);
    }
    
    void OnEnable()
    {
        initControl();
        addListener();
        initData();
    }
    
    void OnDisable()
    {
        removeListener();
    }
}
