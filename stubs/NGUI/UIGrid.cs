// Replacement for NGUI: the layouts that place their children (UIGrid in fixed cells, UITable by the children's sizes).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places its active children in cells of cellWidth x cellHeight, left to right, maxPerLine to a line (0: one line).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Sorting { None, Custom }

    /// <summary>Not read: the children are sorted by onCustomSort whenever one is set (no scene data says Custom for the
    /// grids whose scripts only set onCustomSort).</summary>
    public Sorting sorting;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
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
        List<Transform> list = Layout.Children(transform);
        if (onCustomSort != null) Layout.Sort(list, onCustomSort);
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
            t.localPosition = new Vector3(along * cellWidth, -line * cellHeight, z);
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

/// <summary>Places its active children top to bottom, each as high as the widgets it holds (a table of one column).</summary>
public class UITable : MonoBehaviour
{
    public bool repositionNow;

    /// <summary>The children's order, when set.</summary>
    public BetterList<Transform>.CompareFunc onCustomSort;

    public void Reposition()
    {
        List<Transform> list = Layout.Children(transform);
        if (onCustomSort != null) Layout.Sort(list, onCustomSort);

        float top = 0f;
        foreach (Transform t in list)
        {
            Layout.Extent e = Layout.Measure(t);
            t.localPosition = new Vector3(-e.minX, top - e.maxY, t.localPosition.z);
            top -= e.maxY - e.minY;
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
        public float minX, minY, maxY;
    }

    internal static List<Transform> Children(Transform parent)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);
            if (t != null && t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }

    /// <summary>A stable sort, moving an item only past one that compares above it (as NGUI's BetterList.Sort swaps): the
    /// game's compare functions that never answer 0 (MemberListSort, MessageSort ...) keep equal items in place.</summary>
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

    /// <summary>The left, bottom and top edges of what the child's active widgets cover, in the child's own space.</summary>
    internal static Extent Measure(Transform child)
    {
        var e = new Extent();
        bool any = false;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector3 at = Vector3.zero;
            for (Transform t = w.transform; t != null && t != child; t = t.parent) at += t.localPosition;
            float x0 = at.x - w.width * 0.5f;
            float y0 = at.y - w.height * 0.5f, y1 = at.y + w.height * 0.5f;
            if (!any)
            {
                e.minX = x0; e.minY = y0; e.maxY = y1;
                any = true;
                continue;
            }
            e.minX = Mathf.Min(e.minX, x0);
            e.minY = Mathf.Min(e.minY, y0); e.maxY = Mathf.Max(e.maxY, y1);
        }
        return e;
    }
}
