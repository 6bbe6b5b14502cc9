// Stand-in for UnityEngine's rendering types (Unity 4): there is no renderer. Renderers,
// materials, meshes, textures and lights hold what the scripts set; cameras do the projection
// math that the scripts and NGUI ask of them; drawing calls draw nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// Returns the shared material itself and makes one only when there is none, where Unity
        /// gives each renderer its own copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material((Shader)null)); } set { sharedMaterial = value; } }
        public Material[] sharedMaterials = new Material[0];
        /// <summary>
        /// A zero-size box at the object's position, where Unity gives the world-space box around
        /// the rendered geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        public bool useWorldSpace = true;
        public float startWidth, endWidth;
        public void SetVertexCount(int count)
        {
            while (_positions.Count < count) _positions.Add(Vector3.zero);
            if (_positions.Count > count) _positions.RemoveRange(count, _positions.Count - count);
        }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time, startWidth, endWidth;
    }

    public class Shader : Object
    {
        static readonly List<string> _propertyIds = new List<string>();
        static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> _globalVectors = new Dictionary<string, Vector4>();

        public static int PropertyToID(string name)
        {
            if (!_propertyIds.Contains(name)) _propertyIds.Add(name);
            return _propertyIds.IndexOf(name);
        }
        public static void SetGlobalFloat(string propertyName, float value) { _globalFloats[propertyName] = value; }
        public static void SetGlobalFloat(int nameID, float value) { _globalFloats[_propertyIds[nameID]] = value; }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { _globalVectors[propertyName] = vec; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { object v; return _properties.TryGetValue(Shader.PropertyToID("_MainTex"), out v) ? (Texture)v : null; } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale = Vector2.one;

        public bool HasProperty(string propertyName) { return HasProperty(Shader.PropertyToID(propertyName)); }
        public bool HasProperty(int nameID) { return _properties.ContainsKey(nameID); }
        public Color GetColor(string propertyName) { return GetColor(Shader.PropertyToID(propertyName)); }
        public Color GetColor(int nameID) { object v; return _properties.TryGetValue(nameID, out v) ? (Color)v : Color.white; }
        public void SetColor(string propertyName, Color color) { SetColor(Shader.PropertyToID(propertyName), color); }
        public void SetColor(int nameID, Color color) { _properties[nameID] = color; }
        public void SetFloat(string propertyName, float value) { _properties[Shader.PropertyToID(propertyName)] = value; }
        public void SetTexture(string propertyName, Texture texture) { _properties[Shader.PropertyToID(propertyName)] = texture; }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat._properties) _properties[p.Key] = p.Value;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds { get; set; }

        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void MarkDynamic() { }
        /// <summary>
        /// The submesh is ignored and the one triangle list is replaced, where Unity keeps a
        /// separate list for each submesh.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, where Unity makes a copy for this filter on first
        /// access.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A texture with no pixels: its size is all that the stand-in keeps.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>Reads the size from a PNG's header; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here; Unity also loads JPG, which gives false here and leaves
            // the size unchanged.
            bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (png)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return png;
        }
        /// <summary>
        /// Always an empty array, where Unity returns the encoded image.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720 at 96 dpi, where Unity reports the real display or
        /// window.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 96f; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 1f;
        public int cullingMask = -1;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras
        {
            get { return Engine.GameObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents(typeof(Camera)).Cast<Camera>()).Where(c => c.enabled).ToArray(); }
        }

        /// <summary>
        /// Read-only and taken from the fixed screen size, where Unity's aspect can be set and
        /// follows the camera's pixel rect.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float HalfHeightAt(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // The view has the camera's position and rotation; its scale (a scaled UI root's) is not part of it.
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            return h == 0f ? new Vector3(0.5f, 0.5f, local.z) : new Vector3(0.5f + 0.5f * local.x / (h * aspect), 0.5f + 0.5f * local.y / h, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class GUIText : Behaviour
    {
        public string text = "";
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Vector2 pixelOffset { get; set; }
    }

    /// <summary>The immediate-mode GUI draws nothing, and no button is ever pressed.</summary>
    public static class GUI
    {
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
    }
}
