/*
 * Scrolls one driver message across the screen. showDriverBulletScreen filters by driver type and
 * driver level, fills in the label and sprites, and sets up a tween that moves from right to left
 * with a duration based on the content width. Child controls are looked up only once, and the
 * tween's finish listener is added once per enable. When the tween finishes, the caller's callback
 * runs.
 */
using UnityEngine;

public class DriverBulletScreenWidget : MonoBehaviour
{
    private UILabel labContent;
    private UISprite imgDriver;
    private UISprite imgDriverBg;
    private TweenPosition twPosition;

    private System.Action finishCallback = null;
    void OnEnable()
    {
        this.initControl();
        this.addListener();
    }

    void OnDisable()
    {
        this.removeListener();
    }

    private bool m_bInitControl = false;
    void initControl()
    {
        // The flag stops repeated OnEnable and show calls from searching the children again.
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;
        this.labContent = SYNEVAN.Extends.findComponent<UILabel>(transform, "labContent");
        this.imgDriver = SYNEVAN.Extends.findComponent<UISprite>(transform, "imgDriver");
        this.imgDriverBg = SYNEVAN.Extends.findComponent<UISprite>(transform, "imgDriverBg");

        // The tween is taken from the imgDriver child, so that child is the object that moves.
        this.twPosition = SYNEVAN.Extends.findComponent<TweenPosition>(transform, "imgDriver");
    }

    #region ----listen----
    private bool m_bInitListener = false;
    void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        EventDelegate finishEvent = new EventDelegate(this, "tweenFinishCallback");
        this.twPosition.onFinished.Add(finishEvent);

        m_bInitListener = true;
    }

    void removeListener()
    {
        // A new delegate built for the same target and method name is used to remove the one added
        // earlier. Clearing the flag lets the next OnEnable add it back.
        EventDelegate finishEvent = new EventDelegate(this, "tweenFinishCallback");
        this.twPosition.onFinished.Remove(finishEvent);

        m_bInitListener = false;
    }
    #endregion

    public void showDriverBulletScreen(int nDriverTypeID, string strContent, System.Action finishCallback)
    {
        // Only driver types 1 to 30 inclusive are accepted.
        if (nDriverTypeID <= 0 || nDriverTypeID > 30)
        {
            YZDebug.Log("DriverBulletScreenWidget's showDriverBulletScreen's nDriverTypeID less than 1 or greater than 30");
            return;
        }

		int nLevel = SYNEVAN.DriverInfo.getInstance().GetDriverLevel(nDriverTypeID);
        // Drivers below level 5 are skipped without any message, and the callback is neither
        // stored nor called.
        if (nLevel < 5)
        {
            return;
        }


        this.initControl();
        this.addListener();

        this.finishCallback = finishCallback;

        this.labContent.text = strContent;
        this.imgDriver.spriteName = "driver" + nDriverTypeID;
		this.imgDriverBg.color = SYNEVAN.Extends.hexToColor(SYNEVAN.DriverInfo.getInstance().getDriverNameColor(nDriverTypeID));

        float fWidth = this.labContent.drawingDimensions.z + this.imgDriverBg.width;
        // Speed is 160 units per second. For example, a label width of 300 plus a background width
        // of 100 gives fWidth 400 and a duration of (400 + 2000) / 160 = 15 seconds.
        float fDuration = (fWidth + 2000) / 160.0f;// Duration = (width + 2000)/speed
        this.twPosition.duration = fDuration;

        this.twPosition.from = new Vector3(1000, 0, 0);
        // The tween covers fWidth + 2000 units, from x 1000 to x -1400 when fWidth is 400, which
        // matches the distance used for the duration.
        this.twPosition.to = new Vector3(-1000 - fWidth, 0, 0);

        this.twPosition.ResetToBeginning();
        this.twPosition.PlayForward();

        this.gameObject.SetActive(true);

    }

    /// <summary>
    /// The callback stays stored after it runs, until the next show call replaces it.
    /// </summary>
    void tweenFinishCallback()
    {
        if (this.finishCallback != null)
        {
            this.finishCallback();
        }
    }
}
