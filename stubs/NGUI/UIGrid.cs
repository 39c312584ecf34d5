// Replacement for NGUI: the layouts that place their children (UIGrid in fixed cells, UITable by the children's sizes).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places its children in cells of cellWidth x cellHeight, maxPerLine to a line (0: one line).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Custom: by onCustomSort; Alphabetic: by name; None: as the children lie, or by onCustomSort when one is set
    /// (no scene data says Custom for the grids whose scripts only set onCustomSort).</summary>
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Whether inactive children are left out of the layout.</summary>
    public bool hideInactive = true;
    /// <summary>Set to lay the children out on the next frame.</summary>
    public bool repositionNow;

    public BetterList<Transform>.CompareFunc onCustomSort;

    /// <summary>The children that the layout places, in their layout order.</summary>
    public BetterList<Transform> GetChildList()
    {
        var list = new BetterList<Transform>();
        foreach (Transform t in Ordered()) list.Add(t);
        return list;
    }

    /// <summary>The child at the layout position, or null past the end.</summary>
    public Transform GetChild(int index)
    {
        List<Transform> list = Ordered();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    List<Transform> Ordered()
    {
        List<Transform> list = Layout.Children(transform, hideInactive);
        if (sorting == Sorting.Alphabetic) Layout.Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        else if (onCustomSort != null) Layout.Sort(list, onCustomSort);
        return list;
    }

    public void Reposition()
    {
        List<Transform> list = Ordered();
        for (int i = 0; i < list.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            Transform t = list[i];
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(along * cellWidth, -line * cellHeight, z)
                : new Vector3(line * cellWidth, -along * cellHeight, z);
        }
    }

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    void LateUpdate() { Update(); }
}

/// <summary>Places its children in rows of `columns` (0: one row), each as large as the widgets it holds, `padding` apart.</summary>
public class UITable : MonoBehaviour
{
    /// <summary>Children to a row; 1 (a list top to bottom) stands for the scene data that is missing.</summary>
    public int columns = 1;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public bool repositionNow;

    /// <summary>The children's order, when set.</summary>
    public BetterList<Transform>.CompareFunc onCustomSort;

    public void Reposition()
    {
        List<Transform> list = Layout.Children(transform, hideInactive);
        if (onCustomSort != null) Layout.Sort(list, onCustomSort);

        int perRow = columns > 0 ? columns : Mathf.Max(1, list.Count);
        var rects = new Layout.Extent[list.Count];
        for (int i = 0; i < list.Count; i++) rects[i] = Layout.Measure(list[i]);

        float top = 0f;
        for (int row = 0; row * perRow < list.Count; row++)
        {
            float rowHeight = 0f, left = 0f;
            for (int col = 0; col < perRow && row * perRow + col < list.Count; col++)
            {
                int i = row * perRow + col;
                Layout.Extent e = rects[i];
                Transform t = list[i];
                t.localPosition = new Vector3(left - e.minX, top - e.maxY, t.localPosition.z);
                left += e.maxX - e.minX + padding.x;
                rowHeight = Mathf.Max(rowHeight, e.maxY - e.minY);
            }
            top -= rowHeight + padding.y;
        }
    }

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    void LateUpdate() { Update(); }
}

/// <summary>What the grid and the table share: which children they place, their order, their size.</summary>
static class Layout
{
    internal struct Extent
    {
        public float minX, minY, maxX, maxY;
    }

    internal static List<Transform> Children(Transform parent, bool activeOnly)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);
            if (t == null) continue;
            if (activeOnly && !t.gameObject.activeSelf) continue;
            list.Add(t);
        }
        return list;
    }

    /// <summary>A stable sort that copes with a compare function that is not consistent.</summary>
    internal static void Sort(List<Transform> list, BetterList<Transform>.CompareFunc compare)
    {
        for (int i = 1; i < list.Count; i++)
        {
            Transform item = list[i];
            int j = i - 1;
            while (j >= 0 && compare(list[j], item) > 0)
            {
                list[j + 1] = list[j];
                j--;
            }
            list[j + 1] = item;
        }
    }

    /// <summary>The rectangle that the child's active widgets cover, in the child's own space.</summary>
    internal static Extent Measure(Transform child)
    {
        var e = new Extent();
        bool any = false;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector3 at = Vector3.zero;
            for (Transform t = w.transform; t != null && t != child; t = t.parent) at += t.localPosition;
            float x0 = at.x - w.width * 0.5f, x1 = at.x + w.width * 0.5f;
            float y0 = at.y - w.height * 0.5f, y1 = at.y + w.height * 0.5f;
            if (!any)
            {
                e.minX = x0; e.maxX = x1; e.minY = y0; e.maxY = y1;
                any = true;
                continue;
            }
            e.minX = Mathf.Min(e.minX, x0); e.maxX = Mathf.Max(e.maxX, x1);
            e.minY = Mathf.Min(e.minY, y0); e.maxY = Mathf.Max(e.maxY, y1);
        }
        return e;
    }
}
