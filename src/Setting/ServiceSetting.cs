/*
 * Three settings types follow one pattern. A private constructor sets the defaults and the path.
 * The static Deserialize starts from those defaults and applies whichever keys the file's JSON
 * object contains, and Serialize rewrites the file. Clone creates a new object and CopySetting
 * copies each field, including the path. The audio type also raises events when a value really
 * changes. Its effective music and effect volumes are the base volume times the master volume.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using JsonFx.Json;

namespace Fenrivel.Setting
{
	public class GraphicsSetting : ISetting<GraphicsSetting>
	{
		public EGraphicLevel m_currentGraphicLevel;

		private GraphicsSetting(string filePath)
		{
			m_filePath = filePath;
            // MEDIUM is the level used when the file or the GraphicLevel key is missing.
            m_currentGraphicLevel = EGraphicLevel.MEDIUM;
		}

		public string m_filePath { get; private set; }

		public void CopySetting(GraphicsSetting setting)
		{
			m_filePath 			= setting.m_filePath;
            m_currentGraphicLevel = setting.m_currentGraphicLevel;
		}

		public GraphicsSetting Clone()
		{
			GraphicsSetting clonedSetting = new GraphicsSetting(m_filePath);
			clonedSetting.CopySetting(this);
			return clonedSetting;
		}

		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path, this);
		}

		public void SaveSettingToLocalStorage()
		{
			Debug.Log("Save graphic setting to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
        }

		public static void Serialize(string path, GraphicsSetting graphicsSettings)
		{
			Dictionary<string, object> jsonDict = new Dictionary<string, object>();
			// The level is stored as the integer value of the enum.
			jsonDict.Add("GraphicLevel", (int)graphicsSettings.m_currentGraphicLevel);

			using (FileStream fds = new FileStream(path, FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fds))
				{
					sw.WriteLine(JsonWriter.Serialize(jsonDict));
				}
			}
		}

		public static GraphicsSetting Deserialize(string path)
		{	
			GraphicsSetting rtGraphicsSetting = new GraphicsSetting(path);
			if (!File.Exists(path))
			{
				return rtGraphicsSetting;
			}

			Dictionary<string, object> jsonDict;
			using (FileStream fds = new FileStream(path, FileMode.Open))
			{
				using (StreamReader sr = new StreamReader(fds))
				{
					jsonDict = JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
				}
			}

            if (jsonDict.ContainsKey("GraphicLevel"))
            {
                // The stored integer is cast back to EGraphicLevel. A number with no matching
                // member still becomes an enum value without an error.
                rtGraphicsSetting.m_currentGraphicLevel = (EGraphicLevel)(int)jsonDict["GraphicLevel"];
            }

            return rtGraphicsSetting;
		}

	}

	public class InputSetting : ISetting<InputSetting>
	{
        private EInputType _inputType;
		private bool _isSetInputForFirstTime;

		
		private InputSetting(string filePath)
		{
            m_filePath = filePath;
			// The constructor defaults are tilting control with the first-time flag set;
			// m_alwaysShowControlScreen starts false.
			m_inputType = EInputType.TILTING;
			_isSetInputForFirstTime = true;
		}

		public EInputType m_inputType
		{
			get
			{
				return _inputType;
			}
			set
			{
				_inputType = value;
			}
		}

        public bool m_alwaysShowControlScreen
        {
            get;
            set;
        }

		public bool m_isSetInputForFirstTime
		{
			get
			{
				return _isSetInputForFirstTime;
			}
			set
			{
				_isSetInputForFirstTime = value;
			}
		}

		public InputSetting Clone()
		{
			InputSetting cloneSetting = new InputSetting(m_filePath);
			cloneSetting.CopySetting(this);
			return cloneSetting;
		}

		public void CopySetting(InputSetting other)
		{	
            m_inputType = other.m_inputType;
            m_filePath = other.m_filePath;
			m_isSetInputForFirstTime = other.m_isSetInputForFirstTime;
            m_alwaysShowControlScreen = other.m_alwaysShowControlScreen;
		}

		public string m_filePath { get; private set; }

		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path, this);
		}

		public void SaveSettingToLocalStorage()
		{
			Debug.Log("Save Input Setting to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}

		public static void Serialize(string path, InputSetting inputSetting)
		{	
			Dictionary<string, object> jsonDict = new Dictionary<string, object>();
			jsonDict.Add("InputType", (int)inputSetting._inputType);
			jsonDict.Add("IsSetInputForFirstTime", inputSetting._isSetInputForFirstTime);
            jsonDict.Add("IsSetAlwaysShowControlScreen", inputSetting.m_alwaysShowControlScreen);

			using (FileStream fds = new FileStream(path, FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fds))
				{
					sw.WriteLine(JsonWriter.Serialize(jsonDict));
				}
			}
		}

		public static InputSetting Deserialize(string path)
		{
			InputSetting setting = new InputSetting(path);
            // Set to true before the file check, so a missing file or a missing key both give
            // true. A clone copies the value from its source.
            setting.m_alwaysShowControlScreen = true;
			if (!File.Exists(path))
			{
				return setting;
			}

            string credit;
			using (FileStream fds = new FileStream(path, FileMode.Open))
			{
				using (StreamReader sr = new StreamReader(fds))
				{
                    credit = sr.ReadToEnd();
				}
			}

            var jsonDict = JsonReader.Deserialize(credit) as Dictionary<string, object>;
            if (jsonDict.ContainsKey("InputType"))
            {
                // Convert.ToInt32 accepts whatever numeric type the JSON reader returns for the
                // stored integer.
                setting._inputType = (EInputType)Convert.ToInt32(jsonDict["InputType"]);
            }
			if (jsonDict.ContainsKey("IsSetInputForFirstTime"))
			{
				setting._isSetInputForFirstTime = Convert.ToBoolean(jsonDict["IsSetInputForFirstTime"]);
			}
            if (jsonDict.ContainsKey("IsSetAlwaysShowControlScreen"))
            {
                setting.m_alwaysShowControlScreen = Convert.ToBoolean(jsonDict["IsSetAlwaysShowControlScreen"]);
            }

			return setting;
		}
	}

	public class MTBAudioSettingContainer : ISetting<MTBAudioSettingContainer>
	{
		/// <summary>
		/// Each event fires only when the stored value actually changes. The volume events pass the
		/// effective volume, which includes the master volume.
		/// </summary>
		public event Action<float> me_onMasterVolumeChange;
		public event Action<float> me_onMusicVolumeChange;
		public event Action<float> me_onSoundEffectVolumeChange;
		public event Action<bool> me_onMuteMusicChange;
		public event Action<bool> me_onMuteSoundEffectChange;

		private bool _muteSoundEffect;
		private bool _muteMusic;
		private float _masterVolume;
		private float _baseSoundEffectVolume;
		private float _baseMusicVolume;

		private MTBAudioSettingContainer(string filePath)
		{
			_masterVolume = 1f;
			_baseSoundEffectVolume = 1f;
			_baseMusicVolume = 1f;
			_muteMusic = false;
			_muteSoundEffect = false;

			m_filePath = filePath;
		}

		public bool m_muteSoundEffect
		{
			get
			{
				return _muteSoundEffect;
			}
			set
			{
				// The event fires before the field is updated, so a handler that reads
				// m_muteSoundEffect still sees the old value.
				if (value != _muteSoundEffect && me_onMuteSoundEffectChange != null)
				{
					me_onMuteSoundEffectChange.Invoke(value);
				}
				_muteSoundEffect = value;
			}
		}

		public bool m_muteMusic
		{
			get
			{
				return _muteMusic;
			}
			set
			{
				if (value != _muteMusic && me_onMuteMusicChange != null)
				{
					me_onMuteMusicChange.Invoke(value);
				}
				_muteMusic = value;
			}
		}

		public float m_masterVolume
		{
			get
			{
				return _masterVolume;
			}
			set
			{
				// Values are clamped to the range 0 to 1, so 1.5 becomes 1. If the clamped value
				// equals the current one, no event fires. On a change, the master event fires,
				// then the music and effect events with the new products. For example, master 0.5
				// with base music 0.8 sends 0.4.
				float clampValue = Mathf.Clamp01(value);
				if (clampValue != _masterVolume)
				{
					_masterVolume = clampValue;
					if (me_onMasterVolumeChange != null)
					{
						me_onMasterVolumeChange.Invoke(_masterVolume);
					}
					if (me_onMusicVolumeChange != null)
					{
						me_onMusicVolumeChange.Invoke(m_musicVolume);
					}
					if (me_onSoundEffectVolumeChange != null)
					{
						me_onSoundEffectVolumeChange.Invoke(m_soundEffectVolume);
					}
				}
			}
		}

		public float m_baseSoundEffectVolume
		{
			get
			{
				return _baseSoundEffectVolume;
			}
			set
			{
				float clampValue = Mathf.Clamp01(value);
				if (clampValue != _baseSoundEffectVolume)
				{
					_baseSoundEffectVolume = clampValue;
					if (me_onSoundEffectVolumeChange != null)
					{
						// This passes the master-scaled m_soundEffectVolume, as the master setter
						// does.
						me_onSoundEffectVolumeChange.Invoke(m_soundEffectVolume);
					}
				}
			}
		}

		public float m_baseMusicVolume
		{
			get
			{
				return _baseMusicVolume;
			}
			set
			{
				// Clamps the value the same way as the master setter. Only the music event fires,
				// with the base volume times the master volume.
				float clampValue = Mathf.Clamp01(value);
				if (clampValue != _baseMusicVolume)
				{
					_baseMusicVolume = clampValue;
					if (me_onMusicVolumeChange != null)
					{
						me_onMusicVolumeChange.Invoke(m_musicVolume);
					}
				}
			}
		}

		public float m_musicVolume
		{
			get
			{
				// Base music volume times master volume, for example 0.8 * 0.5 = 0.4. Both factors
				// stay within 0 to 1 when set through the setters.
				return _baseMusicVolume * _masterVolume;
			}
		}

		public float m_soundEffectVolume
		{
			get
			{
				return _baseSoundEffectVolume * _masterVolume;
			}
		}

		public string m_filePath { get; private set; }

		public void CopySetting(MTBAudioSettingContainer audioSetting)
		{	
			m_filePath = audioSetting.m_filePath;
			// The values go through the setters, so changes fire events. Master is set first, so
			// its music and effect events still use the old base volumes. The base setters then
			// fire again with the new values.
			m_masterVolume = audioSetting.m_masterVolume;
			m_baseMusicVolume = audioSetting.m_baseMusicVolume;
			m_baseSoundEffectVolume = audioSetting.m_baseSoundEffectVolume;
			m_muteMusic = audioSetting.m_muteMusic;
			m_muteSoundEffect = audioSetting.m_muteSoundEffect;
		}

		public MTBAudioSettingContainer Clone()
		{
			MTBAudioSettingContainer clonedSetting = new MTBAudioSettingContainer (m_filePath);
			clonedSetting.CopySetting (this);
			return clonedSetting;
		}

		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path, this);
		}

		public void SaveSettingToLocalStorage()
		{
			Debug.Log("Save audio setting to " + m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}

		public static void Serialize(string path, MTBAudioSettingContainer audioSettings)
		{
			Dictionary<string, object> jsonDict = new Dictionary<string, object>();
			// The private fields are written directly. The BaseMusicEffect key holds the base
			// music volume.
			jsonDict.Add("MasterVolume", audioSettings._masterVolume);
			jsonDict.Add("BaseSoundEffect", audioSettings._baseSoundEffectVolume);
			jsonDict.Add("BaseMusicEffect", audioSettings._baseMusicVolume);
			jsonDict.Add("MuteMusic", audioSettings._muteMusic);
			jsonDict.Add("MuteSoundEffect", audioSettings._muteSoundEffect);

			using (FileStream fds = new FileStream(path, FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fds))
				{
					sw.WriteLine(JsonWriter.Serialize(jsonDict));
				}
			}
		}

		public static MTBAudioSettingContainer Deserialize(string path)
		{
			MTBAudioSettingContainer rtSetting = new MTBAudioSettingContainer(path);
			if (!File.Exists(path))
			{
				return rtSetting;
			}

			Dictionary<string, object> jsonDict;
			using (FileStream fds = new FileStream(path, FileMode.Open))
			{
				using (StreamReader sr = new StreamReader(fds))
				{
					jsonDict = JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
				}
			}

			if (jsonDict.ContainsKey("MasterVolume"))
			{
				// Loaded values go straight into the fields. No events fire, and numbers read from
				// the file are not clamped.
				rtSetting._masterVolume = Convert.ToSingle(jsonDict["MasterVolume"]);				
			}
			if (jsonDict.ContainsKey("BaseSoundEffect"))
			{
				rtSetting._baseSoundEffectVolume = Convert.ToSingle(jsonDict["BaseSoundEffect"]);
			}
			if (jsonDict.ContainsKey("BaseMusicEffect"))
			{
				rtSetting._baseMusicVolume = Convert.ToSingle(jsonDict["BaseMusicEffect"]);
			}
			if (jsonDict.ContainsKey("MuteMusic"))
			{
				rtSetting._muteMusic = Convert.ToBoolean(jsonDict["MuteMusic"]);
			}
			if (jsonDict.ContainsKey("MuteSoundEffect"))
			{
				rtSetting._muteSoundEffect = Convert.ToBoolean(jsonDict["MuteSoundEffect"]);
			}

			return rtSetting;
		}
	}
}
