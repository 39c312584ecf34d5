/*
 * Loops a firework burst on this object's sprite. It scales from zero to full size over 0.5s, then
 * fades from alpha 1 to 0 over the next 0.5s. When the fade finishes, it schedules the next burst
 * fDeltaTime seconds later. OnEnable hides the sprite and starts the first burst after fDelayTime.
 * OnDisable cancels any pending burst. The object needs a TweenScale, a TweenAlpha and a UISprite.
 */
using UnityEngine;

/// <summary>
/// 烟花效果
/// </summary>
public class FireworksAnim : MonoBehaviour 
{
    #region member
    /// <summary>
    /// 延迟时间
    /// </summary>
    public float    fDelayTime = 0f;
    /// <summary>
    /// 每次的延迟时间
    /// </summary>
    public float    fDeltaTime = 0f;

    private TweenScale  m_oTweenScale;
    private TweenAlpha  m_oTweenAlpha;

    private bool     m_bInitControl = false;
    private bool     m_bInitListener = false;
    #endregion

    #region private member function
    private void initControl() 
    {
        // The tween references are looked up once and reused on every later enable.
        if (m_bInitControl)
            return;
        m_bInitControl = true;

        m_oTweenScale = GetComponent<TweenScale>();
        m_oTweenAlpha = GetComponent<TweenAlpha>();

    }

    private void addListener() 
    {
        if (m_bInitListener)
            return;
        m_bInitListener = true;

    }

    private void removeListener() 
    {
        m_bInitListener = false;

    }

    // 初始化数据
    private void iniData() 
    {
        m_oTweenAlpha.enabled = false;
        m_oTweenScale.enabled = false;

        transform.GetComponent<UISprite>().color = Color.white;
        // A zero scale keeps the sprite invisible until the first burst starts.
        transform.localScale = Vector3.zero;
    }

    // 开始动画效果
    private void showAnim() 
    {
        // Resets alpha to 1, since the previous fade left it at 0.
        transform.GetComponent<UISprite>().color = Color.white;

        // 开始动画
        showScaleAnim();
        showAlphaAnim();
    }

    // 显示放大效果
    private void showScaleAnim() 
    {
        m_oTweenScale.from = Vector3.zero;
        m_oTweenScale.to = Vector3.one;
        m_oTweenScale.duration = 0.5f;
        m_oTweenScale.delay = 0f;
        m_oTweenScale.ResetToBeginning();
        m_oTweenScale.PlayForward();
    }

    // 显示变透明效果
    private void showAlphaAnim() 
    {
        m_oTweenAlpha.from = 1;
        m_oTweenAlpha.to = 0;
        m_oTweenAlpha.duration = 0.5f;
        // The fade waits for the scale-up to finish, so one burst lasts 1s. With fDeltaTime 2, a
        // burst starts every 3s.
        m_oTweenAlpha.delay = 0.5f;
        m_oTweenAlpha.ResetToBeginning();
        m_oTweenAlpha.PlayForward();

        // Cancelling first leaves at most one pending showAnim.
        m_oTweenAlpha.SetOnFinished(() => { CancelInvoke("showAnim"); Invoke("showAnim", fDeltaTime); });
    }
    #endregion

    #region private member
    private void OnEnable() 
    {
        initControl();
        addListener();

        iniData();
        Invoke("showAnim", fDelayTime);
    }

    private void OnDisable() 
    {
        removeListener();
        // Stops the loop. Re-enabling starts it fresh from iniData.
        CancelInvoke("showAnim");
    }
    #endregion
}
