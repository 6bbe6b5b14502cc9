// Stand-in for UnityEngine.GameObject (Unity 4): components, active state, tags, layers,
// messages and the Find functions over the live objects of the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _keptOnLoad;
        internal readonly bool _isAsset;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        /// <summary>An asset (a prefab) is not in the scene, and its scripts do not wake.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            tag = "Untagged";
            _isAsset = asset;
            if (!asset) Engine.Register(this);
            _transform = new Transform();
            Attach(_transform);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws a UnityException when the tag is not
        /// defined in its tag manager.
        /// </summary>
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !_destroyed && !_isAsset && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Engine.ActiveBehaviours(this);
            _activeSelf = value;
            Engine.ActivationChanged(this, before);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return _transform;
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents(type));
            foreach (Transform child in transform) child.gameObject.CollectInChildren(type, includeInactive, found);
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        public Component GetComponentInParent(Type type)
        {
            // Walks up through every parent, including inactive objects. Unity returns only
            // components on active GameObjects from GetComponentInParent, so an inactive object's
            // component can be found here but would give null in Unity.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() where T : Component { return (T)GetComponentInParent(typeof(T)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = Messages.Send(this, methodName, value);
            foreach (Transform child in transform) received |= child.gameObject.Broadcast(methodName, value);
            return received;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.GameObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var path = name.TrimStart('/');
                    var first = path.Split('/')[0];
                    if (go.transform.parent == null && go.name == first)
                    {
                        var t = path == first ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries, defined or not, gives an empty array here (and null
            // from FindGameObjectWithTag). Unity throws a UnityException for a tag that is not
            // defined.
            return Engine.GameObjects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }


        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
    }

}
