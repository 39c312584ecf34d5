// Replacement for NGUI: the scrolled area and its bars (UIPanel, UIScrollView, UISlider, UIScrollBar); there is no dragging, so a bar keeps the value it is given.
using UnityEngine;

/// <summary>A clipped area of the screen, anchored like a widget.</summary>
public class UIPanel : UIRect
{
    /// <summary>How far content spanning min..max must move to lie inside the panel; nothing is clipped here, so never.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        return Vector3.zero;
    }
}

/// <summary>A panel's content that the player drags; nothing drags here, so it stays where it is.</summary>
public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    /// <summary>Runs when a drag of the content ends.</summary>
    public OnDragNotification onDragFinished;

    /// <summary>The panel the content scrolls in.</summary>
    public UIPanel panel
    {
        get
        {
            UIPanel[] found = gameObject.GetComponents<UIPanel>();
            return found.Length > 0 ? found[0] : gameObject.AddComponent<UIPanel>();
        }
    }

    /// <summary>The box around the content, in the scroll view's space (from its widgets' sizes).</summary>
    public Extent bounds
    {
        get
        {
            var e = new Extent();
            bool any = false;
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
            {
                Vector3 at = Vector3.zero;
                for (Transform t = w.transform; t != null && t != transform; t = t.parent) at += t.localPosition;
                Vector3 lo = at - new Vector3(w.width * 0.5f, w.height * 0.5f, 0f);
                if (!any) { e.min = lo; any = true; continue; }
                e.min = new Vector3(Mathf.Min(e.min.x, lo.x), Mathf.Min(e.min.y, lo.y), Mathf.Min(e.min.z, lo.z));
            }
            return e;
        }
    }

    /// <summary>A box by its lowest corner, the one the game reads (the engine stand-in has no Bounds; NGUI gives one).</summary>
    public struct Extent
    {
        public Vector3 min;
    }

    /// <summary>Fits the scroll bars to the content; the bars keep their values here.</summary>
    public void UpdateScrollbars() { }
    public void UpdateScrollbars(bool recalculateBounds) { }

    /// <summary>Moves the content to where the scroll bars say; the content stays here.</summary>
    public void UpdatePosition() { }
}

/// <summary>A bar with a thumb at `value` (0..1).</summary>
public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

/// <summary>A scroll bar: a slider whose thumb covers `barSize` (0..1) of it; nothing is drawn, so the size is not kept.</summary>
public class UIScrollBar : UISlider
{
    public float barSize { set { } }
}
