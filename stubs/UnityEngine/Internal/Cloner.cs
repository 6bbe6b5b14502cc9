// How the stand-in's Object.Instantiate copies an object, as Unity does: a GameObject with its
// whole hierarchy, each script's serialized fields copied, and references into the copied
// hierarchy pointed at the copies; then the copies wake as new objects do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Internal
{
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = (Object)original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CopyHierarchy(go, null, map, pairs);
            root.name = go.name + "(Clone)";
            foreach (var pair in pairs)
                if (!(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            foreach (var pair in pairs)
                if (pair.Value is MonoBehaviour) Engine.ComponentAdded(pair.Value);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            var t = copy.transform;
            t.SetParent(parent, false);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source.transform] = t;
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                var b = c as Behaviour;
                if (b != null) ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in source.transform._children) CopyHierarchy(child.gameObject, t, map, pairs);
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            // A reference-type value whose class is not marked Serializable is handed to the copy
            // as the same instance, so both objects share it. Unity's Instantiate copies only
            // serialized data, so in Unity such a field keeps whatever the copy's own construction
            // gave it.
            if (type.IsValueType || !type.IsSerializable) return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
