/*
 * Shows a short text toast with an optional icon that fades in, stays visible and fades out. The
 * child controls and the TweenAlpha on this object are looked up once, on the first show or
 * enable. Showing while a toast is already visible first deactivates the object and starts over,
 * which cancels the pending fade-out through OnDisable.
 */
using UnityEngine;

public class ToastWidget : MonoBehaviour
{
    private UILabel m_labContent;
    private UISprite m_imgIcon;
    private TweenAlpha m_oTweenAlpha;
    private bool m_bInitControl;
    private bool m_bInitListener;

    private void initControl()
    {
        if (m_bInitControl)
        {
            return;
        }
        m_bInitControl = true;
        m_labContent = Extends.findComponent<UILabel>(transform, "labContent");
        m_imgIcon = Extends.findComponent<UISprite>(transform, "imgIcon");
        m_oTweenAlpha = transform.GetComponent<TweenAlpha>();
        
    }

    private void addListener()
    {
        if (m_bInitListener)
        {
            return;
        }
        m_bInitListener = true;
    }

    private void removeListener()
    {
        m_bInitListener = false;
    }
    private void initData()
    {
    }

    public void showToast(string strContent)
    {
        showToast(strContent, false);
    }

    public void showToast(string strContent, bool bShowIcon)
    {
        initControl();
        addListener();
        initData();
        if (gameObject.activeSelf)
        {
            // Deactivating runs OnDisable, which cancels the scheduled disappearAnim. The
            // recursive call then finds the object inactive and shows the new text.
            gameObject.SetActive(false);
            showToast(strContent, bShowIcon);
            return;
        }
        // Requires children named labContent and imgIcon; if either is missing, these lines throw.
        m_labContent.text = strContent;
        m_imgIcon.gameObject.SetActive(bShowIcon);
        showAnim();
    }

    public void showErrorToast(int nCode)
    {
        showErrorToast(nCode, false);
    }

    public void showErrorToast(int nCode, bool bShowIcon)
    {
        // The text for the code comes from InfoMgr.
        showToast(InfoMgr.getInstance().getErrorInfo(nCode), bShowIcon);
    }

    private void showAnim()
    {
        CancelInvoke("disappearAnim");
        gameObject.SetActive(true);
        m_oTweenAlpha.from = 0.0f;
        m_oTweenAlpha.to = 1.0f;
        m_oTweenAlpha.duration = 0.2f;
        // The empty finish callback replaces the hide callback left by an earlier disappearAnim,
        // so the fade-in does not deactivate the toast.
        m_oTweenAlpha.SetOnFinished(delegate()
        {
        });
        m_oTweenAlpha.ResetToBeginning();
        m_oTweenAlpha.PlayForward();
        // The fade-out starts 2 s after the 0.2 s fade-in begins, so the toast is fully visible
        // for about 1.8 s.
        Invoke("disappearAnim", 2.0f);
    }

    private void disappearAnim()
    {
        m_oTweenAlpha.from = 1.0f;
        m_oTweenAlpha.to = 0.0f;
        m_oTweenAlpha.duration = 0.2f;
        m_oTweenAlpha.ResetToBeginning();
        m_oTweenAlpha.PlayForward();
        m_oTweenAlpha.SetOnFinished(delegate()
        {
            // Deactivation waits until the fade-out completes.
            gameObject.SetActive(false);
        });
    }

    private void OnEnable()
    {
        initControl();
        addListener();
    }

    private void OnDisable()
    {
        removeListener();
        CancelInvoke("disappearAnim");
    }
}
