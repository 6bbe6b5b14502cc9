// Stand-in for UnityEngine.Input (Unity 4): the keys, mouse, touch screen and tilt are what the
// host's commands put in. A pressed key is held for some frames: down in the first, up in the
// frame after the last; the arrow keys move the "Horizontal" and "Vertical" axes (-1, 0 or 1, no
// smoothing). A pointer path moves through screen points one a frame: the mouse with its left
// button held and, on a phone, a finger too (Began, Moved or Stationary, then Ended in the frame
// after its last point; the mouse follows it, as Unity simulates it from touches). One pointer at
// a time. The acceleration is what the host sets.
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
        static readonly Dictionary<KeyCode, int> _held = new Dictionary<KeyCode, int>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly Queue<Vector2> _path = new Queue<Vector2>();
        static bool _pointerDown, _pointerUp;
        static Vector2 _pointer, _lastPointer;
        static int _fingerId = -1, _nextFingerId;

        /// <summary>Holds the key down from the next frame for that many frames (the host's "key" command).</summary>
        public static void PressKey(KeyCode key, int frames) { _held[key] = frames; _down.Add(key); }
        /// <summary>Types the text in the next frame ('\b' deletes, '\n' is Return).</summary>
        public static void TypeText(string text) { inputString += text; }
        /// <summary>Puts the pointer down at the first point, moves it to one point a frame and lifts it after the last.</summary>
        public static void Drag(IEnumerable<Vector2> points)
        {
            foreach (var point in points) _path.Enqueue(point);
            if (_path.Count > 0 && _fingerId < 0) NextPoint(true);
        }

        static bool OnPhone
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        static void NextPoint(bool first)
        {
            _lastPointer = first ? _path.Peek() : _pointer;
            _pointer = _path.Dequeue();
            _pointerDown = first;
            if (first) _fingerId = _nextFingerId++;
        }

        internal static void EndFrame()
        {
            _up.Clear();
            _down.Clear();
            foreach (var key in new List<KeyCode>(_held.Keys))
                if (--_held[key] <= 0) { _held.Remove(key); _up.Add(key); }
            inputString = "";
            _pointerDown = false;
            if (_pointerUp) { _pointerUp = false; _fingerId = -1; }
            else if (_path.Count > 0) NextPoint(false);
            else if (_fingerId >= 0) { _pointerUp = true; _lastPointer = _pointer; }
        }

        public static string inputString { get; private set; } = "";
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && _fingerId >= 0 && !_pointerUp; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _pointerDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _pointerUp; }
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return Axis(KeyCode.LeftArrow, KeyCode.RightArrow);
            if (axisName == "Vertical") return Axis(KeyCode.DownArrow, KeyCode.UpArrow);
            return 0f;
        }

        static float Axis(KeyCode negative, KeyCode positive)
        {
            return (_held.ContainsKey(positive) ? 1f : 0f) - (_held.ContainsKey(negative) ? 1f : 0f);
        }

        public static Vector3 mousePosition { get { return _pointer; } }
        /// <summary>Set by the host's "tilt" command.</summary>
        public static Vector3 acceleration { get; set; }
        public static int touchCount { get { return OnPhone && _fingerId >= 0 ? 1 : 0; } }
        public static Touch[] touches
        {
            get
            {
                if (touchCount == 0) return new Touch[0];
                Vector2 delta = _pointer - _lastPointer;
                TouchPhase phase = _pointerDown ? TouchPhase.Began : _pointerUp ? TouchPhase.Ended
                    : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                return new[] { new Touch { fingerId = _fingerId, position = _pointer, deltaPosition = delta, deltaTime = Time.unscaledDeltaTime, phase = phase } };
            }
        }
        public static Touch GetTouch(int index) { return touches[index]; }
    }
}
