/*
 * Scale-tween helpers for NGUI widgets: show grows an object from zero to full size, while hidden
 * shrinks it to zero, then onHidden resets and deactivates it.
 */
using UnityEngine;

public static class UIWidgetExtends 
{
    public static void show(this MonoBehaviour widget)
    {
        widget.gameObject.transform.localScale = Vector3.zero;
        TweenScale.Begin(widget.gameObject, 1.0f, Vector3.one);
        widget.gameObject.SetActive(true);
    }

    public static void hidden(this MonoBehaviour widget)
    {
        TweenScale tween = TweenScale.Begin(widget.gameObject, 1.0f, Vector3.zero);
        tween.duration = 0.5f;
        tween.SetOnFinished(new EventDelegate.Callback(onHidden));
        widget.gameObject.SetActive(true);
    }


    public static void onHidden()
    {
        // UITweener.current is the tween whose finish fired this callback; scale is restored to
        // one before deactivation.
        UITweener.current.gameObject.transform.localScale = Vector3.one;
        NGUITools.Destroy(UITweener.current.gameObject.GetComponent<TweenScale>());
        UITweener.current.gameObject.SetActive(false);
    }

}
