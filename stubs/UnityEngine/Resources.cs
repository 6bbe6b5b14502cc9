// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (Unity 4). Assets are read
// from the Resources folder beside the program (src/Resources, copied to the output):
//   a text file (.txt .xml .json .bytes .csv)  -> a TextAsset
//   NAME.png    -> a Texture2D (its size only)
//   NAME.asset  -> a ScriptableObject: JSON {"class": "Full.Type.Name", "field": value, ...}
//   NAME.prefab -> a GameObject: JSON {"name": "...", "tag": "...", "layer": "LayerName",
//                  "position": {"x": .., "y": .., "z": ..},
//                  "components": [{"class": ..., fields}], "children": [prefab...]}
// Field values fill the serialized fields (public or [SerializeField]); a string given for a
// field of an Object type is the resource path of the asset to load into it (for a component type,
// that component of the prefab's root object); in a prefab, "." names the object that the field's
// component is on and "./A/B" an object below it (for a component type, its component).
// A path loads once; later loads return the same object, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Messages.Call(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal static void Unload() { _loaded.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f))
            {
                var asset = LoadFile(file);
                if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance)) asset = ((GameObject)asset).GetComponent(systemTypeInstance);
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile).Where(systemTypeInstance.IsInstanceOfType).ToArray();
        }

        static Object LoadFile(string file)
        {
            Object asset;
            if (_loaded.TryGetValue(file, out asset)) return asset;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (TextExtensions.Contains(ext)) asset = new TextAsset { _bytes = File.ReadAllBytes(file) };
            else if (ext == ".asset" || ext == ".prefab")
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                    asset = ext == ".asset" ? (Object)AssetReader.ReadScriptableObject(doc.RootElement) : AssetReader.ReadPrefab(doc.RootElement, null);
            }
            else if (ext == ".png") { var texture = new Texture2D(0, 0); texture.LoadImage(File.ReadAllBytes(file)); asset = texture; }
            else return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            _loaded[file] = asset;
            return asset;
        }
    }
}

namespace UnityEngine.Internal
{
    /// <summary>Builds assets from the JSON form that the stand-in's Resources folder holds.</summary>
    static class AssetReader
    {
        internal static ScriptableObject ReadScriptableObject(JsonElement json)
        {
            var so = (ScriptableObject)Activator.CreateInstance(ClassOf(json), true);
            Fill(so, json, null);
            Messages.Call(so, "OnEnable", null);
            return so;
        }

        /// <summary>A prefab is an asset: it is not in the scene and its scripts do not wake.</summary>
        internal static GameObject ReadPrefab(JsonElement json, Transform parent)
        {
            JsonElement value;
            var go = new GameObject(json.TryGetProperty("name", out value) ? value.GetString() : "prefab", true);
            go.transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out value)) go._activeSelf = value.GetBoolean();
            if (json.TryGetProperty("tag", out value)) go.tag = value.GetString();
            if (json.TryGetProperty("layer", out value)) go.layer = LayerMask.NameToLayer(value.GetString());
            if (json.TryGetProperty("position", out value)) go.transform.localPosition = (Vector3)Read(value, typeof(Vector3), null);
            var components = new List<KeyValuePair<Component, JsonElement>>();
            if (json.TryGetProperty("components", out value))
                foreach (var c in value.EnumerateArray()) components.Add(new KeyValuePair<Component, JsonElement>(go.AddComponent(ClassOf(c)), c));
            if (json.TryGetProperty("children", out value))
                foreach (var child in value.EnumerateArray()) ReadPrefab(child, go.transform);
            // Filled once the objects below are there, for the fields that name them.
            foreach (var c in components) Fill(c.Key, c.Value, go.transform);
            return go;
        }

        static Type ClassOf(JsonElement json)
        {
            var name = json.GetProperty("class").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException("Unknown asset class " + name);
            return type;
        }

        static void Fill(object target, JsonElement json, Transform self)
        {
            var fields = Cloner.SerializedFields(target.GetType()).ToList();
            foreach (var property in json.EnumerateObject())
            {
                var field = fields.FirstOrDefault(f => f.Name == property.Name);
                if (field != null) field.SetValue(target, Read(property.Value, field.FieldType, self));
            }
        }

        /// <summary>An object of the prefab, by a path from the object that holds the field ("." or "./A/B"), or an asset.</summary>
        static Object Reference(string path, Type type, Transform self)
        {
            if (self == null || !path.StartsWith(".")) return Resources.Load(path, type);
            var t = path == "." ? self : self.Find(path.Substring(2));
            return type == typeof(GameObject) ? (Object)t.gameObject : t.GetComponent(type);
        }

        static object Read(JsonElement json, Type type, Transform self)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference(json.GetString(), type, self);
            if (type == typeof(string)) return json.GetString();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Read(items[i], type.GetElementType(), self), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0], self));
                return list;
            }
            var value = Activator.CreateInstance(type, true);
            foreach (var property in json.EnumerateObject())
            {
                var field = type.GetField(property.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (field != null) field.SetValue(value, Read(property.Value, field.FieldType, self));
            }
            return value;
        }
    }
}
