// Replacement for NGUI: the tweens (UITweener and TweenPosition, TweenRotation, TweenScale, TweenAlpha) that move a value from `from` to `to` over frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays once from `from` to `to` over `duration` seconds after `delay`, while enabled; then disables itself
/// and runs onFinished (with UITweener.current set). A tween that nothing has played yet when it wakes is stopped,
/// as NGUI scenes keep their tweens until a script plays them (Begin, PlayForward, or enabled = true).</summary>
public abstract class UITweener : MonoBehaviour
{
    /// <summary>The tween whose onFinished list is running.</summary>
    public static UITweener current;

    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] float mFactor;
    bool mStarted;
    float mStartTime;
    bool mPlayed;

    /// <summary>Applies the value at the factor (0: from, 1: to) to what the tween moves.</summary>
    protected abstract void OnUpdate(float factor);

    void Awake()
    {
        if (!mPlayed) enabled = false;
    }

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime) return;

        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
        OnUpdate(mFactor);
        if (mFactor < 1f) return;
        enabled = false;
        UITweener previous = current;
        current = this;
        try { EventDelegate.Execute(onFinished); }
        finally { current = previous; }
    }

    /// <summary>Plays toward `to` from where the tween stands.</summary>
    public void PlayForward()
    {
        mPlayed = true;
        if (!enabled) mStarted = false;
        enabled = true;
    }

    /// <summary>Goes back to the start (applying `from`), the delay to come again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(0f);
    }

    /// <summary>onFinished holds only this delegate.</summary>
    public void SetOnFinished(EventDelegate del)
    {
        onFinished.Clear();
        onFinished.Add(del);
    }

    public void SetOnFinished(EventDelegate.Callback del) { SetOnFinished(new EventDelegate(del)); }

    /// <summary>Adds the delegate to onFinished, unless it is there.</summary>
    public void AddOnFinished(EventDelegate del)
    {
        if (!onFinished.Contains(del)) onFinished.Add(del);
    }

    public void AddOnFinished(EventDelegate.Callback del) { AddOnFinished(new EventDelegate(del)); }

    /// <summary>The object's tween of the type (added when it has none), set to play from where it stands.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T[] found = go.GetComponents<T>();
        T tween = found.Length > 0 ? found[0] : go.AddComponent<T>();
        tween.duration = duration;
        tween.mFactor = 0f;
        tween.mStarted = false;
        tween.mPlayed = true;
        tween.enabled = true;
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

/// <summary>Turns the object between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localEulerAngles = Vector3.Lerp(from, to, factor); }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Begin<TweenRotation>(go, duration);
        tween.from = go.transform.localEulerAngles;
        tween.to = rot.eulerAngles;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}

/// <summary>Fades the object's widgets (their alpha).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        foreach (UIWidget w in gameObject.GetComponents<UIWidget>()) w.alpha = a;
    }
}
