// Stand-in for NGUI 2's UICamera: the camera that sends touch events to the UI objects it draws.
// Tap is the host's way to touch an object; while the pointer (a finger or the mouse's left button)
// is down, the object under it is the hovered one; it gets no events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The layers whose objects receive events.</summary>
    public LayerMask eventReceiverMask = -1;

    /// <summary>The camera that sent the last event.</summary>
    public static UICamera current;
    /// <summary>The object that the finger is over (the last one touched).</summary>
    public static GameObject hoveredObject;
    /// <summary>The object that has the focus: the last one pressed.</summary>
    public static GameObject selectedObject;

    public Camera cachedCamera { get { return camera; } }

    public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

    /// <summary>The UI camera that draws the layer.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (var cam in FindObjectsOfType<UICamera>())
            if (cam.enabled && cam.camera != null && (cam.camera.cullingMask & (1 << layer)) != 0) return cam;
        return null;
    }

    static readonly KeyCode[] Keys = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow };

    /// <summary>The arrow keys go to the selected object as OnKey(key).</summary>
    void Update()
    {
        if (current != this && current != null) return;
        foreach (var key in Keys)
            if (Input.GetKeyDown(key) && selectedObject != null) selectedObject.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
        if (Input.touchCount > 0 || Input.GetMouseButton(0)) hoveredObject = ObjectAt(Input.mousePosition);
    }

    /// <summary>The active object with an enabled collider, on a layer this camera draws and sends
    /// events to, whose widgets' screen bounds hold the point.</summary>
    GameObject ObjectAt(Vector3 point)
    {
        foreach (var c in FindObjectsOfType<Collider>())
        {
            if (!c.enabled || !c.gameObject.activeInHierarchy || ((cachedCamera.cullingMask & eventReceiverMask) & (1 << c.gameObject.layer)) == 0) continue;
            Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(c.transform);
            Vector3 min = cachedCamera.WorldToScreenPoint(b.min), max = cachedCamera.WorldToScreenPoint(b.max);
            if (point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y) return c.gameObject;
        }
        return null;
    }

    /// <summary>Touches the object and lifts the finger, as NGUI tells it: OnPress(true), the focus
    /// moved to it (OnSelect), OnPress(false), OnClick. The touch misses (false) an inactive object, one whose collider is
    /// disabled, and one whose layer the event mask of the UI camera that draws it leaves out.</summary>
    public static bool Tap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy || (go.collider != null && !go.collider.enabled)) return false;
        var cam = FindCameraForLayer(go.layer);
        if (cam != null && (cam.eventReceiverMask & (1 << go.layer)) == 0) return false;
        current = cam;
        hoveredObject = go;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        if (selectedObject != go)
        {
            if (selectedObject != null) selectedObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            selectedObject = go;
            go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
