// Stand-in for NGUI layout and helpers (UIGrid, UITable, UIScrollView, UICenterOnChild, UICamera, NGUITools): lay children out, instantiate under parents; no drawing or input.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    public List<Transform> GetChildList()
    {
        return NGUITools.ChildList(transform, hideInactive, (int)sorting);
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
            int x = arrangement == Arrangement.Vertical ? line : pos, y = arrangement == Arrangement.Vertical ? pos : line;
            float z = list[i].localPosition.z;
            list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, z);
        }
    }
}

// Each child's size is the size of its own UIWidget (zero without one).
public class UITable : MonoBehaviour
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    public List<Transform> GetChildList()
    {
        return NGUITools.ChildList(transform, hideInactive, (int)sorting);
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        foreach (Transform t in list)
        {
            UIWidget[] w = t.GetComponents<UIWidget>();
            Vector2 size = w.Length > 0 ? w[0].localSize : Vector2.zero;
            float z = t.localPosition.z;
            t.localPosition = new Vector3(x + padding.x, direction == Direction.Down ? -(y + padding.y) : y + padding.y, z);
            x += size.x + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
            if (columns > 0 && ++col >= columns) { col = 0; x = 0f; y += rowHeight; rowHeight = 0f; }
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// The empty body leaves the content where it is, unlike NGUI's UIScrollView, which shifts its
    /// content to the given relative drag position.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars) { }
}

public class UICenterOnChild : MonoBehaviour
{
    /// <summary>
    /// The empty body moves nothing, unlike NGUI, where the scroll view springs until the target
    /// sits at its center.
    /// </summary>
    public void CenterOn(Transform target) { }
}

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    public static bool isOverUI { get; set; }

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list) { Camera cam = c.GetComponent<Camera>(); if (cam != null) return cam; }
            return Camera.main;
        }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// The empty body resizes no collider, unlike NGUI, where the widget's box collider is fitted
    /// to the widget's bounds.
    /// </summary>
    public static void UpdateWidgetCollider(GameObject go) { }

    internal static List<Transform> ChildList(Transform parent, bool hideInactive, int sorting)
    {
        var list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == 1) return list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
        if (sorting == 2) return list.OrderBy(t => t.localPosition.x).ToList();
        if (sorting == 3) return list.OrderByDescending(t => t.localPosition.y).ToList();
        return list;
    }
}
