// Stand-in for NGUI 2's helpers NGUITools and NGUIMath, as far as the game calls them.
using UnityEngine;

public static class NGUITools
{
    /// <summary>No sound is played here.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) { return null; }

    /// <summary>A copy of the prefab under the parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        return Attach(parent, (GameObject)Object.Instantiate(prefab));
    }

    static GameObject Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return go;
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        var sprite = Attach(go, new GameObject("Sprite")).AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>Takes an object out of its parent at once, and destroys it at the end of the frame.</summary>
    public static void Destroy(Object obj)
    {
        var go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        if (obj != null) Object.Destroy(obj);
    }

    /// <summary>Activates the object; when all its children are inactive, NGUI takes them for
    /// switched off with it and activates them too. Deactivates only the object.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
        if (!state || go.transform.childCount == 0) return;
        foreach (Transform child in go.transform) if (child.gameObject.activeSelf) return;
        foreach (Transform child in go.transform) SetActive(child.gameObject, true);
    }

    public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : go.GetComponentInParent<T>();
    }

    public static Camera FindCameraForLayer(int layer)
    {
        foreach (var cam in Camera.allCameras) if ((cam.cullingMask & (1 << layer)) != 0) return cam;
        return null;
    }

    public static void MakePixelPerfect(Transform t)
    {
        foreach (var widget in t.GetComponentsInChildren<UIWidget>()) widget.MakePixelPerfect();
    }
}

public static class NGUIMath
{
    /// <summary>The bounds, in world space, of the active widgets on the object and below.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) { return WidgetBounds(trans, null); }

    /// <summary>The same bounds in the object's own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return WidgetBounds(trans, trans); }

    static Bounds WidgetBounds(Transform trans, Transform space)
    {
        Bounds b = new Bounds(space == null ? trans.position : Vector3.zero, Vector3.zero);
        bool first = true;
        foreach (var w in trans.GetComponentsInChildren<UIWidget>())
        {
            Vector2 half = w.relativeSize * 0.5f;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = w.cachedTransform.TransformPoint(new Vector3(i < 2 ? -half.x : half.x, i % 2 == 0 ? -half.y : half.y, 0f));
                if (space != null) p = space.InverseTransformPoint(p);
                if (first) b = new Bounds(p, Vector3.zero);
                else b.Encapsulate(p);
                first = false;
            }
        }
        return b;
    }
}
