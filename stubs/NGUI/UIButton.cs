// Replacement for NGUI: what a tap reaches (UIButton, UIToggle, UIEventListener) and UICamera's record of the selected and hovered objects.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A tappable button: runs its onClick list when tapped, unless disabled.</summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>The tint at rest, under the pointer and pressed (kept; nothing is drawn).</summary>
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;

    [SerializeField] bool mIsEnabled = true;

    /// <summary>Whether taps reach onClick. False is NGUI's disabled button: its collider is off, so no tap reaches
    /// the object's listener or toggle either.</summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
    }

    /// <summary>The sprite the button shows at rest: setting it shows it on the button's own sprite.</summary>
    public string normalSprite
    {
        set
        {
            UISprite[] sprites = gameObject.GetComponents<UISprite>();
            if (sprites.Length > 0) sprites[0].spriteName = value ?? "";
        }
    }

    /// <summary>Whether a disabled button on the object keeps taps from it.</summary>
    internal static bool Blocks(GameObject go)
    {
        foreach (UIButton b in go.GetComponents<UIButton>())
            if (!b.mIsEnabled) return true;
        return false;
    }

    void OnClick()
    {
        if (!isEnabled) return;
        EventDelegate.Execute(onClick);
    }
}

/// <summary>An on/off switch; toggles of one group (group &gt; 0) are radio buttons: turning one on turns the others off.</summary>
public class UIToggle : MonoBehaviour
{
    /// <summary>Toggles sharing a group number above 0 keep one on.</summary>
    public int group;

    [SerializeField] bool mValue;

    public bool value
    {
        get { return mValue; }
        set
        {
            mValue = value;
            if (value && group > 0)
                foreach (GameObject go in EngineLoop.AllObjects())
                    foreach (UIToggle other in go.GetComponents<UIToggle>())
                        if (other != this && other.group == group) other.mValue = false;
        }
    }

    void OnClick()
    {
        if (!enabled || UIButton.Blocks(gameObject)) return;
        if (mValue && group > 0) return;
        value = !mValue;
    }
}

/// <summary>Per-object event callbacks, added by UIEventListener.Get(go).</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    /// <summary>The object's listener, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener[] found = go.GetComponents<UIEventListener>();
        return found.Length > 0 ? found[0] : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null && !UIButton.Blocks(gameObject)) onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null && !UIButton.Blocks(gameObject)) onPress(gameObject, isPressed);
    }
}

/// <summary>NGUI's input camera: the object that has the input focus, and the one under the pointer.</summary>
public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
    public static GameObject hoveredObject;
}
