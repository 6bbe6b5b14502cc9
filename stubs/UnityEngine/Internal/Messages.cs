// How the stand-in calls a script's methods by name, as Unity does for Awake, Update,
// SendMessage, Invoke and the like: any access level, found on the script's class or its bases.
// An exception that a script throws is logged and the player goes on, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Internal
{
    static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (_cache.TryGetValue(key, out method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethods(Declared).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            _cache[key] = method;
            return method;
        }

        /// <summary>Calls the named method if the script has one; returns what it returned.</summary>
        internal static object Call(object target, string name, object value)
        {
            object result;
            Invoke(target, name, value, out result);
            return result;
        }

        internal static object Invoke(object target, string name, object value)
        {
            object result;
            if (!Invoke(target, name, value, out result)) Debug.LogError("Method " + name + " not found on " + target);
            return result;
        }

        static bool Invoke(object target, string name, object value, out object result)
        {
            result = null;
            var method = Find(target.GetType(), name);
            if (method == null) return false;
            var parameters = method.GetParameters();
            try
            {
                result = method.Invoke(target, parameters.Length == 0 ? null : new[] { value ?? Default(parameters[0].ParameterType) });
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            return true;
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        /// <summary>SendMessage: every script on the object that has the method receives it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
                if (!mb._destroyed && Invoke(mb, name, value, out _)) received = true;
            return received;
        }

        internal static void Log(Exception e)
        {
            Engine.Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
