/*
 * NoticeItemInfo holds one notice's data, and NoticeItem shows it with optional like and dislike
 * counters. Child controls are looked up once by path, and listeners are attached in OnEnable and
 * removed in OnDisable. setData must run before the other public methods, because they read
 * m_oInfo. It resets the view, fills the title and content, and shows the like widget only when
 * m_nCommont is 1. A click sends command 10101, shows loading and disables both buttons.
 * setLikeNum and playClickLikeAnim are called from outside with the results. When the rise
 * animation finishes, its label shows the stored count plus one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoticeItemInfo
{
    /// <summary>
    /// setData compares m_nCommont with 1 to decide whether the like/dislike widget is visible.
    /// </summary>
    public int m_nID = 0;
    public int m_nCommont = 0;
    public int m_nLikeNum = 0;
    public int m_nDisLikeNum = 0;
    public string m_strTitle = string.Empty;
    public string m_strContent = string.Empty;
}

public class NoticeItem : MonoBehaviour 
{
    private UILabel m_labTitle = null;
    private UILabel m_labContent = null;
    private UILabel m_labLikeNum = null;
    private UILabel m_labDisLikeNum = null;
    private UILabel m_labLikeAddAmin = null;
    private UILabel m_labDisLikeAddAmin = null;
    private UIButton m_btnLike = null;
    private UIButton m_btnDisLike = null;
    private TweenAlpha m_taLikeAddAnim = null;
    private TweenAlpha m_taDisLikeAddAnim = null;
    private TweenPosition m_tpLikeAddAnim = null;
    private TweenPosition m_tpDisLikeAddAnim = null;
    private GameObject m_goLikeWidget = null;

    private NoticeItemInfo m_oInfo = null;

    private bool m_bInitControl = false;
    private bool m_bInitListener = false;

    /// <summary>
    /// The m_bInitControl guard keeps the lookups to one run, although both OnEnable and setData
    /// call this method. The two add-labels are searched under the count labels, so those count
    /// labels must be found first.
    /// </summary>
    private void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;

        m_labTitle = Extends.findComponent<UILabel>(this.transform, "imgTitle/labTitle");
        m_labContent = Extends.findComponent<UILabel>(this.transform, "labContent");
        m_labLikeNum = Extends.findComponent<UILabel>(this.transform, "imgTitle/likeWidget/labLikeNum");
        m_labDisLikeNum = Extends.findComponent<UILabel>(this.transform, "imgTitle/likeWidget/labDisLikeNum");
        m_labLikeAddAmin = Extends.findComponent<UILabel>(m_labLikeNum.transform, "labLikeAddAmin");
        m_labDisLikeAddAmin = Extends.findComponent<UILabel>(m_labDisLikeNum.transform, "labDisLikeAddAmin");
        m_taLikeAddAnim = m_labLikeAddAmin.transform.GetComponent<TweenAlpha>();
        m_tpLikeAddAnim = m_labLikeAddAmin.transform.GetComponent<TweenPosition>();
        m_taDisLikeAddAnim = m_labDisLikeAddAmin.transform.GetComponent<TweenAlpha>();
        m_tpDisLikeAddAnim = m_labDisLikeAddAmin.transform.GetComponent<TweenPosition>();

        m_btnLike = Extends.findComponent<UIButton>(this.transform, "imgTitle/likeWidget/btnLike");
        m_btnDisLike = Extends.findComponent<UIButton>(this.transform, "imgTitle/likeWidget/btnDisLike");
        m_goLikeWidget = Extends.findGameObject(this.transform, "imgTitle/likeWidget");
    }

    /// <summary>
    /// Registration runs once per enable. onClick is assigned, which replaces any handler, but
    /// onFinished.Add appends, so without the guard the tween callbacks would fire more than once.
    /// </summary>
    private void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;

        UIEventListener.Get(m_btnLike.gameObject).onClick = onClickLike;
        UIEventListener.Get(m_btnDisLike.gameObject).onClick = onClickDisLike;

        EventDelegate likeAddAnimdelegate = new EventDelegate(this, "likeAddAnimFinishCallback");
        m_tpLikeAddAnim.onFinished.Add(likeAddAnimdelegate);

        EventDelegate disLikeAddAnimdelegate = new EventDelegate(this, "disLikeAddAnimFinishCallback");
        m_tpDisLikeAddAnim.onFinished.Add(disLikeAddAnimdelegate);
    }

    /// <summary>
    /// Clearing the flag lets the next OnEnable register the listeners again.
    /// </summary>
    private void removeListener()
    {
        m_bInitListener = false;

        UIEventListener.Get(m_btnLike.gameObject).onClick = null;
        UIEventListener.Get(m_btnDisLike.gameObject).onClick = null;

        EventDelegate likeAddAnimdelegate = new EventDelegate(this, "likeAddAnimFinishCallback");
        m_tpLikeAddAnim.onFinished.Remove(likeAddAnimdelegate);

        EventDelegate disLikeAddAnimdelegate = new EventDelegate(this, "disLikeAddAnimFinishCallback");
        m_tpDisLikeAddAnim.onFinished.Remove(disLikeAddAnimdelegate);
    }

    private void initData()
    {
        m_labTitle.text = string.Empty;
        m_labContent.text = string.Empty;

        m_goLikeWidget.SetActive(false);
        m_labLikeNum.text = "0";
        m_labDisLikeNum.text = "0";
        // Both add-labels get alpha 0 using the like label's RGB, so the dislike add-label also
        // takes that colour.
        Color col = m_labLikeAddAmin.color;
        m_labLikeAddAmin.color = new Color(col.r, col.g, col.b, 0f);
        m_labDisLikeAddAmin.color = new Color(col.r, col.g, col.b, 0f);
        m_labLikeAddAmin.gameObject.SetActive(false);
        m_labDisLikeAddAmin.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void setData(NoticeItemInfo info)
    {
        if (info == null)
        {
            YZDebug.Log("NoticeItem's setData's info is null");
            return;
        }
        initControl();
        addListener();
        initData();

        m_oInfo = info;

        m_labTitle.text = m_oInfo.m_strTitle;
        m_labContent.text = m_oInfo.m_strContent;
        m_goLikeWidget.SetActive(m_oInfo.m_nCommont == 1);

        // The buttons are re-enabled for each new notice, which allows one vote per setData.
        updateBtn(false);
    }

    /// <summary>
    /// 收到服务器数据,seteData之后
    /// </summary>
    public void setLikeNum(int nLikeNum, int nDisLiskNum)
    {
        if (nLikeNum > 99999)
        {
            nLikeNum = 99999;
        }
        if (nLikeNum < 0)
        {
            nLikeNum = 0;
        }

        if (nDisLiskNum > 99999)
        {
            nDisLiskNum = 99999;
        }
        if (nDisLiskNum < 0)
        {
            nDisLiskNum = 0;
        }

        m_oInfo.m_nLikeNum = nLikeNum;
        m_oInfo.m_nDisLikeNum = nDisLiskNum;
        m_labLikeNum.text = nLikeNum.ToString();
        m_labDisLikeNum.text = nDisLiskNum.ToString();
    }

    public void updateContentLabel()
    {
        m_labContent.MakePixelPerfect();
        m_labContent.autoResizeBoxCollider = true;
    }

    /// <summary>
    /// Passing true disables both buttons and passing false enables both.
    /// </summary>
    public void updateBtn(bool bClicked)
    {
        m_btnLike.isEnabled = !bClicked;
        m_btnDisLike.isEnabled = !bClicked;
    }

    #region 点击喜欢和不喜欢
    private void onClickLike(GameObject go)
    {
        clickLike(1);
        updateBtn(true);
    }

    private void onClickDisLike(GameObject go)
    {
        clickLike(0);
        updateBtn(true);
    }

    /// <summary>
    /// Callers pass 1 for like and 0 for dislike. This method shows the loading indicator, and
    /// nothing in this class hides it again.
    /// </summary>
    private void clickLike(int nType)
    {
        System.Collections.Hashtable hstParams = new System.Collections.Hashtable();
        hstParams.Add("id", m_oInfo.m_nID);
        hstParams.Add("flag", nType);
        NetworkMgr.sendNetworkCmd(10101, hstParams);
        WidgetMgr.getInstance().showLoading(true);
    }

    /// <summary>
    /// Any nType other than 0 or 1 plays nothing. The alpha and position tweens are reset so a
    /// replay starts from the beginning. Only the position tween's onFinished is subscribed, so
    /// that tween ends the animation.
    /// </summary>
    public void playClickLikeAnim(int nType)
    {
        if (nType == 0)
        {
            m_labDisLikeAddAmin.gameObject.SetActive(true);
            m_taDisLikeAddAnim.ResetToBeginning();
            m_taDisLikeAddAnim.PlayForward();
            m_tpDisLikeAddAnim.ResetToBeginning();
            m_tpDisLikeAddAnim.PlayForward();
        }
        else if (nType == 1)
        {
            m_labLikeAddAmin.gameObject.SetActive(true);
            m_taLikeAddAnim.ResetToBeginning();
            m_taLikeAddAnim.PlayForward();
            m_tpLikeAddAnim.ResetToBeginning();
            m_tpLikeAddAnim.PlayForward();
        }
    }

    /// <summary>
    /// The label shows the stored count plus one without changing m_oInfo. For example, a stored 41
    /// shows 42, and a second finish still shows 42.
    /// </summary>
    private void likeAddAnimFinishCallback()
    {
        m_labLikeAddAmin.gameObject.SetActive(false);
        m_labLikeNum.text = (m_oInfo.m_nLikeNum + 1).ToString();
    }
    private void disLikeAddAnimFinishCallback()
    {
        m_labDisLikeAddAmin.gameObject.SetActive(false);
        m_labDisLikeNum.text = (m_oInfo.m_nDisLikeNum + 1).ToString();
    }
    #endregion

    /// <summary>
    /// OnEnable can run before setData, so the controls and listeners are prepared here. The guards
    /// then turn the later calls from setData into no-ops.
    /// </summary>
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
