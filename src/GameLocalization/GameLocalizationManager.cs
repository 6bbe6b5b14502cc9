/*
 * Picks the UI language and serves translated text and per-language NGUI fonts. A static
 * constructor builds one shared Localization from a prefab, then reads the Android device language
 * and selects a matching table, falling back to English. Every static accessor goes through that
 * shared instance. NGUILocalization, placed on a label or popup list, pulls its key's translation
 * and the current language's font through the manager, then moves and rescales its object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace Fenrivel.GameLocalization
{
	public class GameLocalizationManager
	{
		private static LocalizationNGUIDict _localizationNGUIDict;
		private static Localization _localization;

		/// <summary>
		/// Runs once, on first use of any static member, so the Localization/pf_localization prefab
		/// must exist and carry a Localization component before any text or font is asked for.
		/// </summary>
		static GameLocalizationManager()
		{
			GameObject localPrefabGO = Resources.Load ("Localization/pf_localization") as GameObject;
			GameObject localInstanceGO = GameObject.Instantiate (localPrefabGO) as GameObject;
			_localization = localInstanceGO.GetComponent(typeof(Localization)) as Localization;

			string languageCode = "eng";
			// The device's three-letter code is lowercased to match table names; if any JNI call
			// throws, the error is logged and the code stays "eng".
			try
			{
				AndroidJavaClass jcDefLocale = new AndroidJavaClass("java.util.Locale");
				AndroidJavaObject joDefLocale = jcDefLocale.CallStatic<AndroidJavaObject>("getDefault");
				languageCode = joDefLocale.Call<string>("getISO3Language").ToLower();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log("AndroidJavaClass error=" + e);
			}

			bool foundLanguage = false;
			// Takes the first table whose name equals the code, treating "zh" and "zho" as one
			// language in either direction; a device code "zho" matches a table named "zh".
			for(int i=0; i < _localization.languages.Length; i++)
			{
				if(languageCode == _localization.languages[i].name || 
				   (languageCode == "zh" && _localization.languages[i].name == "zho") ||
				   (languageCode == "zho" && _localization.languages[i].name == "zh"))
				{
					languageCode = _localization.languages[i].name;
					foundLanguage = true;
					break;
				}
			}
			if(foundLanguage)
			{
				// The table's name is stored, so a "zh"/"zho" match uses the table's form
				// rather than the device form.
				_localization.currentLanguage = languageCode;
			}
			else
			{
				_localization.currentLanguage = "eng";
			}
		}

		public static Localization GetLocallization()
		{
			return _localization;
		}

		/// <summary>
		/// The code is stored without checking it against the available tables, and labels already
		/// localized are not refreshed here.
		/// </summary>
		public static void ChangeLanguage(string newLanguage)
		{
			if(_localization == null)
			{
				return;
			}
			_localization.currentLanguage = newLanguage;
		}

		public static string GetTranslateText(string key)
		{
			if(_localization != null)
			{
				return _localization.Get (key);
			}
			return string.Empty;
		}

		private static LocalizationNGUIDict GetLocalizationNGUIDict()
		{
			if(_localizationNGUIDict == null)
			{
				_localizationNGUIDict = Resources.Load ("Localization/LocalizationNGUIDict") as LocalizationNGUIDict;

			}
			return _localizationNGUIDict;
		}

		//=============Font==============
		public static string GetCurrentLanguage()
		{
			if(_localization != null)
			{
				return _localization.currentLanguage;
			}
			return null;
		}

		public static UIFont GetDefaultEnglishFont()
		{
			LocalizationNGUIDict localizationNGUIDict = GetLocalizationNGUIDict();
			return localizationNGUIDict.m_defaultEnglishFont;
		}

		/// <summary>
		/// Returns the font mapped to the current language code, or null when there is no
		/// Localization, no current code or no mapping; callers then keep their existing font.
		/// </summary>
		public static UIFont GetFont()
		{
			if(_localization != null)
			{
				string currentLanguage = _localization.currentLanguage;
				if(currentLanguage != null)
				{
					LocalizationNGUIDict localizationNGUIDict = GetLocalizationNGUIDict();
					if(localizationNGUIDict.m_fontDict.ContainsKey(currentLanguage))
					{
						return localizationNGUIDict.m_fontDict[currentLanguage];
					}
				}
			}
			return null;
		}


	}


	[Serializable]
	public class UIFontKeyPair
	{
		public string m_language;
		public UIFont m_font;
	}

	public class LocalizationNGUIDict : ScriptableObject
	{

		//===========Font============
		[SerializeField] private UIFontKeyPair[] _keyPairs;
		public UIFont m_defaultEnglishFont;
		private Dictionary<string, UIFont> _fontDict;

		/// <summary>
		/// Built on first read from the serialized pairs and cached, so later edits to the array
		/// are not seen; each language must appear once, since Dictionary.Add throws on a repeated
		/// key.
		/// </summary>
		public Dictionary<string, UIFont> m_fontDict {
			get{
				if(_fontDict == null)
				{
					_fontDict = new Dictionary<string, UIFont>();
					if(_keyPairs != null)
					{
						for(int i=0; i < _keyPairs.Length; i++)
						{
							UIFontKeyPair pair = _keyPairs[i];
							_fontDict.Add(pair.m_language, pair.m_font);
						}
					}
				}
				return _fontDict;
			}
		}
	}

	[Serializable]
	public class LanguageCodeScaleMap
	{
		public string m_code;
		public Vector3 m_scale;
	}

	[Serializable]
	public class LabelLocalizeConfig
	{
		public string m_languageCode;
		//label scale(every key may have difference length, so scale may not the same)
		public Vector3 m_scale;
		//may not change font for japanese/korean, but we must change for them
		public bool m_forceChangeFont;
	}

	public class NGUILocalization : MonoBehaviour
	{
		[SerializeField] private string _key;
		[SerializeField] private bool _forceChangeFont;
		[SerializeField] private LabelLocalizeConfig[] _labelConfigs;
		//move label forward
		[SerializeField] private bool _offsetZ = true;
		//offset label by Z = 1 will greater than background
		[SerializeField] private float _offsetAmount = 1f;
		private UILabel _label;
		private UIPopupList _popupList;


		private void Start()
		{
			Localization();
		}

		/// <summary>
		/// A font swap is allowed when this component forces it, the current language's config
		/// forces it, or the key has a non-empty translation.
		/// </summary>
		private bool CanWeChangeFont()
		{
			LabelLocalizeConfig config = GetConfig(GameLocalizationManager.GetCurrentLanguage());

			bool canWeChangeFont;
			if(_forceChangeFont || (config != null && config.m_forceChangeFont) || (!string.IsNullOrEmpty(_key) && !string.IsNullOrEmpty(GameLocalizationManager.GetTranslateText(_key))))
			{
				//can use lost text font
				canWeChangeFont = true;
			}
			else
			{
				canWeChangeFont = false;
			}
			return canWeChangeFont;
		}


		private LabelLocalizeConfig GetConfig(string code)
		{
			if(_labelConfigs != null && _labelConfigs.Length > 0)
			{
				for(int i=0; i < _labelConfigs.Length; i++)
				{
					LabelLocalizeConfig config = _labelConfigs[i];
					if(config.m_languageCode == code)
					{
						return config;
					}
				}
			}
			return null;
		}

		private void AdjustTransform()
		{
			if(_offsetZ)
			{
				// Each call shifts z by -_offsetAmount again, so with the default 1 a label at z=0
				// goes to -1, then -2 if Localization runs twice.
				Transform trans = transform;
				Vector3 pos = trans.localPosition;
				pos.z -= _offsetAmount;
				trans.localPosition = pos;
			}

			LabelLocalizeConfig config = GetConfig(GameLocalizationManager.GetCurrentLanguage());
			if(config != null)
			{
				// A zero scale in the config means no override, so the current scale is kept.
				if(config.m_scale != Vector3.zero)
				{
					transform.localScale = config.m_scale;
				}
			}
		}

		public void Localization()
		{
			// Components are looked up once; if neither exists the method returns, and the lookup
			// is retried on the next call.
			if(_label == null && _popupList == null)
			{
				_label = GetComponent(typeof(UILabel)) as UILabel;
				_popupList = GetComponent(typeof(UIPopupList)) as UIPopupList;
				if(_label == null && _popupList == null)
				{
					return;
				}
			}

			//Change Text
			if(!string.IsNullOrEmpty(_key))
			{
				string translateText = GameLocalizationManager.GetTranslateText(_key);
				// An empty translation leaves the existing text, and popup lists get no text here.
				if(!string.IsNullOrEmpty(translateText))
				{
					if(_label != null)
					{
						_label.text = translateText ;
					}
				}
			}

			//change font
			if(CanWeChangeFont())
			{
				UIFont uiFont = GameLocalizationManager.GetFont();
				if(uiFont != null)
				{
					if(_label != null)
					{
						_label.font = GameLocalizationManager.GetFont();
					}

					if(_popupList != null)
					{
						_popupList.font = GameLocalizationManager.GetFont();
					}
				}
				// Runs whenever a font change is allowed, even when no font was found for the
				// language.
				AdjustTransform();
			}
		}

		private void OnDestroy()
		{

		}
	}
}
