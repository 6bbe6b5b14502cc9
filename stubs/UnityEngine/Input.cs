// Stand-in for UnityEngine.Input (Unity 4): no touch screen, mouse or tilt; the host presses
// keys for one frame through PressKey: down in that frame, up in the next.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();

        /// <summary>Holds the key down for the next frame (the host's "key" command).</summary>
        public static void PressKey(KeyCode key) { _down.Add(key); }
        /// <summary>Types the text in the next frame ('\b' deletes, '\n' is Return).</summary>
        public static void TypeText(string text) { inputString += text; }
        internal static void EndFrame()
        {
            _up.Clear();
            _up.UnionWith(_down);
            _down.Clear();
            inputString = "";
        }

        public static string inputString { get; private set; } = "";
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }
}
