// Stand-in for UnityEngine.PlayerPrefs (Unity 4): kept in PlayerPrefs.json in the data folder
// and written at each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Internal;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;

        static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (_prefs == null)
                    _prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return _prefs;
            }
        }

        internal static void Unload() { _prefs = null; }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            // Writes the whole file at every change, where Unity keeps changes in memory until
            // Save is called or the player quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            string s; int v;
            return Prefs.TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
        }
    }
}
