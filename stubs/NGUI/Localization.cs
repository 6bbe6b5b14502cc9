// Stand-in for NGUI 2's Localization component: the texts of the current language, read from its
// language file (a TextAsset named after the language, of "key = value" lines).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    public TextAsset[] languages;
    string _language;
    readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

    /// <summary>The texts stay loaded from scene to scene.</summary>
    void Awake() { DontDestroyOnLoad(gameObject); }

    /// <summary>Setting it loads the language of that name from languages, else from Resources;
    /// with no such language the texts are emptied and the name stays.</summary>
    public string currentLanguage
    {
        get { return _language; }
        set
        {
            if (_language == value) return;
            TextAsset asset = null;
            if (languages != null) foreach (var a in languages) if (a != null && a.name == value) asset = a;
            if (asset == null && !string.IsNullOrEmpty(value)) asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
            _texts.Clear();
            if (asset == null) return;
            _language = value;
            foreach (var line in asset.text.TrimStart('\uFEFF').Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("//")) _texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    /// <summary>The text for the key; the key itself when the language has none.</summary>
    public string Get(string key)
    {
        string text;
        return key != null && _texts.TryGetValue(key, out text) ? text : key;
    }
}
