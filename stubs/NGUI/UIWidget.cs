// Replacement for NGUI: the drawn widgets (UIRect with its anchors, UIWidget, UIBasicSprite, UILabel, UISprite, UITexture) and what they draw with (UIAtlas, UIFont, NGUIText).
using UnityEngine;

/// <summary>Something with a rectangle that may be anchored to other objects (a widget or a panel).</summary>
public class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a point at `relative` (0..1) of the target's side plus `absolute` pixels.</summary>
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        internal void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }

        /// <summary>Anchors this side to the parent's bottom edge at the given offset.</summary>
        public void SetVertical(Transform parent, float localPos) { Set(parent, 0f, localPos); }

        /// <summary>Anchors this side to the parent's left edge at the given offset.</summary>
        public void SetHorizontal(Transform parent, float localPos) { Set(parent, 0f, localPos); }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    /// <summary>Anchors all four sides to the target's matching edges, at no offset.</summary>
    public void SetAnchor(Transform t)
    {
        leftAnchor.Set(t, 0f, 0f);
        rightAnchor.Set(t, 1f, 0f);
        bottomAnchor.Set(t, 0f, 0f);
        topAnchor.Set(t, 1f, 0f);
    }

    public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

    /// <summary>The rectangle this one lies in: the nearest UIRect above it. A parent that the stand-in made
    /// for want of scene data is taken as a widget (GetComponent adds one there).</summary>
    public UIRect parent
    {
        get
        {
            Transform p = transform.parent;
            if (p == null) return null;
            UIRect[] own = p.gameObject.GetComponents<UIRect>();
            if (own.Length > 0) return own[0];
            UIWidget made = p.gameObject.GetComponent<UIWidget>();
            if (made != null) return made;
            for (p = p.parent; p != null; p = p.parent)
            {
                UIRect[] found = p.gameObject.GetComponents<UIRect>();
                if (found.Length > 0) return found[0];
            }
            return null;
        }
    }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    /// <summary>Whether the box collider follows the widget's size (kept; there is no collider).</summary>
    public bool autoResizeBoxCollider;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(0, value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>Size in local units.</summary>
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>Sizes the widget to its content; without art or fonts the size stays as it is.</summary>
    public virtual void MakePixelPerfect() { }

    /// <summary>The drawn rectangle around the widget's centre: x left, y bottom, z right, w top.</summary>
    public Rectangle drawingDimensions
    {
        get { return new Rectangle(-mWidth * 0.5f, -mHeight * 0.5f, mWidth * 0.5f, mHeight * 0.5f); }
    }

    /// <summary>Four edges (the engine stand-in has no Vector4; NGUI gives one).</summary>
    public struct Rectangle
    {
        public float x, y, z, w;
        public Rectangle(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }
}

/// <summary>A widget that draws a picture; nothing is drawn, so how it would be drawn (type) is not kept.</summary>
public class UIBasicSprite : UIWidget
{
    public enum Type { Sliced }

    public Type type { set { } }
}

/// <summary>A font for labels (no glyphs: nothing is drawn).</summary>
public class UIFont : MonoBehaviour
{
}

public static class NGUIText
{
    public enum Alignment { Left }
}

/// <summary>A text; nothing is drawn, so how it would be drawn (font size, overflow, alignment, gradient) is not kept.</summary>
public class UILabel : UIWidget
{
    public enum Overflow { ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;

    /// <summary>The text shown; never null.</summary>
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize { set { } }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set { mFont = value; }
    }

    public Overflow overflowMethod { set { } }

    public NGUIText.Alignment alignment { set { } }

    public Color gradientBottom { set { } }

    /// <summary>Fits the text into the label; with no font metrics every text fits as it is.</summary>
    public bool Wrap(string text, out string final, int height)
    {
        final = text ?? "";
        return true;
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = "";

    /// <summary>Not kept: no art is drawn.</summary>
    public UIAtlas atlas { set { } }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

/// <summary>A sprite sheet (no art: it only stands as the sprites' atlas).</summary>
public class UIAtlas : MonoBehaviour
{
}
