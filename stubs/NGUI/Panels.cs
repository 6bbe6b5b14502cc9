// Stand-in for NGUI 2's containers and layout: UIPanel (with UIDrawCall's clipping modes), UIRoot,
// UIAnchor, UIGrid and UIDraggablePanel. Panels keep their state; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public UIDrawCall.Clipping clipping;
    /// <summary>Centre x, y and size z, w of the clipped area, in the panel's space.</summary>
    public Vector4 clipRange;
    public Vector2 clipSoftness = new Vector2(40f, 40f);
    readonly List<UIWidget> _widgets = new List<UIWidget>();

    public void AddWidget(UIWidget w) { if (w != null && !_widgets.Contains(w)) _widgets.Add(w); }
    public void RemoveWidget(UIWidget w) { _widgets.Remove(w); }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>Automatic: one unit a pixel of the screen's height; else manualHeight units high.</summary>
    public bool automatic = true;
    public int manualHeight = 720;

    public int activeHeight { get { return automatic ? Screen.height : manualHeight; } }

    void Update()
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells a row (a column when vertical); 0 puts all in one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted;

    void Start() { Reposition(); }

    /// <summary>Lays the active children out in cells, rows going down from the grid's origin.</summary>
    public void Reposition()
    {
        var children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
        if (sorted) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal);
        int x = 0, y = 0;
        foreach (var t in children.ToList())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

/// <summary>A clipped panel whose content moves: the panel's transform moves one way and its clip
/// range the other, so the view stays and the content scrolls.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    /// <summary>How far each axis moves for a drag or scroll: horizontal only by default.</summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);
    public float scrollWheelFactor;
    /// <summary>World units the content still moves; it dies away, then the drag is finished.</summary>
    public Vector3 currentMomentum = Vector3.zero;
    public OnDragFinished onDragFinished;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }
    public bool shouldMoveHorizontally { get { return bounds.size.x > panel.clipRange.z - Soft().x * 2f; } }
    public bool shouldMoveVertically { get { return bounds.size.y > panel.clipRange.w - Soft().y * 2f; } }

    Vector2 Soft() { return panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero; }

    /// <summary>The clip centre's range that keeps the content in view: left to right, top to bottom.</summary>
    void Limits(out float left, out float right, out float top, out float bottom)
    {
        Bounds b = bounds;
        Vector4 clip = panel.clipRange;
        Vector2 soft = Soft();
        left = b.min.x + clip.z * 0.5f - soft.x;
        right = b.max.x - clip.z * 0.5f + soft.x;
        top = b.max.y - clip.w * 0.5f + soft.y;
        bottom = b.min.y + clip.w * 0.5f - soft.y;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 clip = panel.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        panel.clipRange = clip;
    }

    void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    /// <summary>0 shows the content's left (top) end, 1 its right (bottom) end.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        float left, right, top, bottom;
        Limits(out left, out right, out top, out bottom);
        Vector4 clip = panel.clipRange;
        float cx = shouldMoveHorizontally ? Mathf.Lerp(left, right, x) : clip.x;
        float cy = shouldMoveVertically ? Mathf.Lerp(top, bottom, y) : clip.y;
        MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
    }

    public void ResetPosition() { SetDragAmount(0f, 0f, false); }

    public void Scroll(float delta)
    {
        if (enabled && gameObject.activeInHierarchy && scrollWheelFactor != 0f)
            currentMomentum -= scale * (delta * scrollWheelFactor * 0.05f);
    }

    void LateUpdate()
    {
        if (currentMomentum == Vector3.zero) return;
        MoveAbsolute(currentMomentum);
        currentMomentum *= Mathf.Max(0f, 1f - 9f * Time.deltaTime);
        if (currentMomentum.magnitude > 0.0001f) return;
        currentMomentum = Vector3.zero;
        float left, right, top, bottom;
        Limits(out left, out right, out top, out bottom);
        Vector4 clip = panel.clipRange;
        float cx = shouldMoveHorizontally ? Mathf.Clamp(clip.x, Mathf.Min(left, right), Mathf.Max(left, right)) : clip.x;
        float cy = shouldMoveVertically ? Mathf.Clamp(clip.y, Mathf.Min(top, bottom), Mathf.Max(top, bottom)) : clip.y;
        MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
        if (onDragFinished != null) onDragFinished();
    }
}
