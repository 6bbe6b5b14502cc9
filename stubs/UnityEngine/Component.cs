// Stand-in for UnityEngine.Component and Behaviour (Unity 4): a part of a GameObject, with the
// GameObject's lookups, messages and the Unity 4 shortcut properties.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return _gameObject.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
        public T GetComponentInParent<T>() where T : Component { return _gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }

        public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
        public Collider collider { get { return _gameObject.collider; } }
        public Renderer renderer { get { return _gameObject.renderer; } }
        public Animation animation { get { return _gameObject.animation; } }
        public AudioSource audio { get { return _gameObject.audio; } }
        public Camera camera { get { return _gameObject.camera; } }
        public Light light { get { return _gameObject.light; } }
        public ParticleSystem particleSystem { get { return _gameObject.particleSystem; } }
        public GUIText guiText { get { return _gameObject.guiText; } }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Internal.Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }
}
