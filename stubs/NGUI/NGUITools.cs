// Replacement for NGUI: NGUITools, the helpers that add children and widgets, ask whether objects are active and message every object.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A copy of the prefab under the parent, at its origin, unscaled.</summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>An empty child of the parent, at its origin.</summary>
    static GameObject AddEmptyChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A new child of the parent holding a widget of the type, drawn above the parent's other widgets.</summary>
    public static T AddWidget<T>(GameObject parent) where T : UIWidget
    {
        GameObject go = AddEmptyChild(parent);
        go.name = typeof(T).Name;
        int depth = 0;
        if (parent != null)
            foreach (UIWidget w in parent.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
        T widget = go.AddComponent<T>();
        widget.depth = depth;
        return widget;
    }

    /// <summary>A new child sprite of the parent showing the atlas's sprite of that name.</summary>
    public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddWidget<UISprite>(parent);
        sprite.name = "Sprite";
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>Whether the object is active in the scene.</summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>Whether the script is enabled on an object active in the scene.</summary>
    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    /// <summary>Marks an object changed for the editor: nothing to do outside it.</summary>
    public static void SetDirty(Object obj) { }

    /// <summary>Sends the message to every active object of the scene.</summary>
    public static void Broadcast(string funcName)
    {
        Broadcast(funcName, null);
    }

    public static void Broadcast(string funcName, object param)
    {
        foreach (GameObject go in EngineLoop.AllObjects())
            if (go.activeInHierarchy) go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Destroys the object at the end of the frame.</summary>
    public static void Destroy(Object obj)
    {
        if (obj != null) Object.Destroy(obj);
    }
}
