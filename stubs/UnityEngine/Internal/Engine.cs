// The stand-in's player loop: what the Unity player does between the scripts. It keeps the live
// objects, calls Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy, steps the
// physics after each FixedUpdate pass, runs coroutines and Invoke, destroys objects at the end of
// the frame and loads levels through the scene builder that the host gives it. Not a Unity class: the host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Internal
{
    public static class Engine
    {
        /// <summary>Seconds of unscaled time that one frame lasts.</summary>
        public const float FrameStep = 0.02f;

        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invocations = new List<Invocation>();
        static readonly List<Action> _pluginMessages = new List<Action>();
        static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        static float _fixedTimeLeft;
        static string _pendingLevel;

        /// <summary>Builds the named scene's objects; set by the host.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The scenes in build order, so that LoadLevel(int) and loadedLevel work.</summary>
        public static string[] LevelNames = new string[0];
        /// <summary>The folder that Application.persistentDataPath and PlayerPrefs use.</summary>
        public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        /// <summary>The folder that Resources.Load reads.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>The platform the player runs on (Application.platform): the desktop player, or a phone.</summary>
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions that scripts threw and the player logged, as Unity does, before going on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static IEnumerable<GameObject> GameObjects { get { return _gameObjects.ToArray(); } }

        /// <summary>Forgets every object and starts the clock again, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in _gameObjects) go._destroyed = true;
            foreach (var mb in _behaviours) mb._destroyed = true;
            _gameObjects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invocations.Clear(); _pluginMessages.Clear(); _pendingDestroys.Clear();
            _pendingLevel = null; _fixedTimeLeft = 0f; QuitRequested = false; Exceptions.Clear(); Physics._touching.Clear();
            Time.Reset();
            Input.EndFrame();
            PlayerPrefs.Unload();
            Resources.Unload();
            Application.loadedLevelName = "";
            Application.loadedLevel = -1;
        }

        /// <summary>Loads the first scene, as the player does at its start (no OnLevelWasLoaded for it, as in Unity).</summary>
        public static void LoadFirstLevel(string name)
        {
            Application.LoadLevel(name);
            LoadPendingLevel(false);
        }

        /// <summary>Runs frames for the given seconds of unscaled time, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            // Behaviours that a Start creates start in the same frame, as in Unity.
            for (bool started = true; started; )
            {
                started = false;
                foreach (var mb in _behaviours.ToArray())
                {
                    if (mb._started || mb._destroyed || !mb._awoken || !mb.isActiveAndEnabled) continue;
                    mb._started = started = true;
                    var routine = Messages.Call(mb, "Start", null) as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine, "Start");
                }
            }
            _fixedTimeLeft += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedTimeLeft >= Time.fixedDeltaTime)
            {
                _fixedTimeLeft -= Time.fixedDeltaTime;
                Time._inFixedUpdate = true;
                CallOnRunning("FixedUpdate");
                Time._inFixedUpdate = false;
                Physics.Simulate();
            }
            var messages = _pluginMessages.ToArray();
            _pluginMessages.Clear();
            foreach (var message in messages)
                try { message(); } catch (Exception e) { Messages.Log(e); }
            CallOnRunning("Update");
            RunInvocations();
            RunCoroutines(false);
            CallOnRunning("LateUpdate");
            WWW.WaitForPending();
            RunCoroutines(true);
            foreach (var pending in _pendingDestroys.ToArray())
            {
                if (pending.Value > Time.time) continue;
                _pendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
            LoadPendingLevel();
            Input.EndFrame();
        }

        static void CallOnRunning(string method)
        {
            foreach (var mb in _behaviours.ToArray())
                if (mb._started && !mb._destroyed && mb.isActiveAndEnabled) Messages.Call(mb, method, null);
        }

        internal static void Register(GameObject go) { _gameObjects.Add(go); }

        /// <summary>A plug-in's callback, delivered before the next Update, as Unity delivers native plug-ins' messages.</summary>
        internal static void SendPluginMessage(Action callback) { _pluginMessages.Add(callback); }
        // ----- activation -----

        /// <summary>The objects of the hierarchy under go that are active now.</summary>
        internal static HashSet<GameObject> ActiveBehaviours(GameObject go)
        {
            var active = new HashSet<GameObject>();
            foreach (var g in Hierarchy(go)) if (g.activeInHierarchy) active.Add(g);
            return active;
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToArray())
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static void ActivationChanged(GameObject go, HashSet<GameObject> activeBefore)
        {
            foreach (var g in Hierarchy(go).ToArray())
            {
                bool now = g.activeInHierarchy, before = activeBefore.Contains(g);
                if (now == before) continue;
                foreach (var mb in g._components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb._destroyed) continue;
                    if (now) Wake(mb);
                    else if (mb.enabled) Messages.Call(mb, "OnDisable", null);
                }
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable", null);
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || c.gameObject._isAsset) return;
            _behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb._awoken || mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            Messages.Call(mb, mb.enabled ? "OnEnable" : "OnDisable", null);
        }

        // ----- destruction -----

        internal static void ScheduleDestroy(Object obj, float time)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            var go = obj as GameObject;
            // A Transform passed here falls through every branch and is left as it is, with
            // nothing logged. Unity logs an error instead, saying that a Transform can't be
            // destroyed and that the GameObject should be destroyed instead.
            var component = obj as Component;
            if (go != null)
            {
                var all = Hierarchy(go).ToArray();
                foreach (var g in all)
                    foreach (var mb in g._components.OfType<MonoBehaviour>().ToArray()) Unload(mb);
                foreach (var g in all)
                {
                    foreach (var c in g._components) c._destroyed = true;
                    g._destroyed = true;
                    _gameObjects.Remove(g);
                }
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
            }
            else if (component != null && !(component is Transform))
            {
                var mb = component as MonoBehaviour;
                if (mb != null) Unload(mb);
                component._destroyed = true;
                component.gameObject._components.Remove(component);
            }
            else if (component == null) obj._destroyed = true;
        }

        static void Unload(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            if (mb._awoken && mb.isActiveAndEnabled) Messages.Call(mb, "OnDisable", null);
            if (mb._awoken) Messages.Call(mb, "OnDestroy", null);
            mb._destroyed = true;
            _behaviours.Remove(mb);
            _coroutines.RemoveAll(c => c._owner == mb);
            _invocations.RemoveAll(i => i.Owner == mb);
        }

        // ----- levels -----

        internal static void RequestLevel(string name) { _pendingLevel = name; }

        static void LoadPendingLevel(bool notify = true)
        {
            if (_pendingLevel == null) return;
            var name = _pendingLevel;
            _pendingLevel = null;
            foreach (var go in _gameObjects.ToArray())
                if (go.transform.parent == null && !go._keptOnLoad) DestroyNow(go);
            Application.loadedLevelName = name;
            Application.loadedLevel = Array.IndexOf(LevelNames, name);
            if (SceneBuilder != null) SceneBuilder(name);
            else Debug.LogError("Level '" + name + "' couldn't be loaded: no scene builder");
            if (!notify) return;
            foreach (var mb in _behaviours.ToArray())
                if (!mb._destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
        }

        internal static void Quit()
        {
            // Only OnApplicationQuit is sent, and the objects stay alive. When a Unity player
            // quits, it also destroys the scene's objects, so their scripts get OnDisable and
            // OnDestroy.
            foreach (var mb in _behaviours.ToArray())
                if (!mb._destroyed) Messages.Call(mb, "OnApplicationQuit", null);
            QuitRequested = true;
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co._routine.MoveNext(); }
            catch (Exception e) { Messages.Log(e); more = false; }
            if (!more)
            {
                co._done = true;
                _coroutines.Remove(co);
                return;
            }
            co._wait = co._routine.Current;
            co._waitFrame = Time.frameCount + 1;
            var seconds = co._wait as WaitForSeconds;
            if (seconds != null) co._waitUntil = Time.time + seconds._seconds;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || !_coroutines.Contains(co)) continue;
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy)
                {
                    co._done = true;
                    _coroutines.Remove(co);
                    continue;
                }
                if (CanResume(co, endOfFrame)) Advance(co);
            }
        }

        static bool CanResume(Coroutine co, bool endOfFrame)
        {
            if (co._wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co._wait is WaitForSeconds) return Time.time >= co._waitUntil;
            var www = co._wait as WWW;
            if (www != null) return www.isDone;
            var nested = co._wait as Coroutine;
            if (nested != null) return nested._done;
            // Any other yielded value lands here and resumes at the first coroutine pass of the
            // next frame, after Update. That includes WaitForFixedUpdate, which Unity resumes
            // after the next fixed step's physics instead.
            return Time.frameCount >= co._waitFrame;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in _coroutines.ToArray())
                if (co._owner == owner && which(co))
                {
                    co._done = true;
                    _coroutines.Remove(co);
                }
        }

        // ----- Invoke -----

        class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Rate;
        }

        internal static void Schedule(MonoBehaviour owner, string method, float delay, float rate)
        {
            _invocations.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + delay, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invocations.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }
        static void RunInvocations()
        {
            foreach (var inv in _invocations.ToArray())
            {
                if (inv.Due > Time.time || !_invocations.Contains(inv)) continue;
                if (inv.Rate >= 0f) inv.Due += Mathf.Max(inv.Rate, FrameStep);
                else _invocations.Remove(inv);
                Messages.Call(inv.Owner, inv.Method, null);
            }
        }
    }
}
