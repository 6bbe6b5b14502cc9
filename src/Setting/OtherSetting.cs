/*
 * Holds miscellaneous player settings and stores them as a flat JSON object at a fixed file path.
 * Deserialize builds an instance from that file, or a default instance when the file is absent.
 * SaveSettingToLocalStorage writes every field back through Serialize, overwriting the file. The
 * analytics flag raises me_onEnableAnalytics only when its value changes, and Clone copies every
 * persisted value into a new instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;

namespace Fenrivel.Setting
{
	public class OtherSetting : ISetting<OtherSetting>
	{
		public event Action<bool> me_onEnableAnalytics;
		public bool m_showFBLoginPanel{get;set;}
		public string m_filePath{get;private set;}
		public string m_selectedLanguage{get;set;}
		public bool m_showAnalyticsPermissionPanel{get;set;}
		public bool m_everyplayEnabled{get;set;}
		private bool _enableAnalytics;
		/// <summary>
		/// The event fires only on a real change; setting true while already true raises nothing.
		/// CopySetting goes through this setter, so copying into an instance that has subscribers
		/// can raise it.
		/// </summary>
		public bool m_enableAnalytics{
			get{return _enableAnalytics;}
			set
			{
				if(_enableAnalytics != value)
				{
					_enableAnalytics = value;
					if(me_onEnableAnalytics != null)
						me_onEnableAnalytics(_enableAnalytics);
				}
			}
		}
		public bool m_advanceTrickMode{get;set;}
		
		//Private Constructor.
		private OtherSetting(string filePath)
		{
			// The constructor is private, so instances come only from Deserialize or Clone. The
			// defaults show both panels, leave m_everyplayEnabled and analytics false and leave
			// the language null.
			m_showFBLoginPanel = true;
			m_filePath = filePath;
			m_showAnalyticsPermissionPanel = true;
			m_everyplayEnabled = false;
		}
		
		public void SaveSettingToLocalStorage()
		{
			Debug.Log("Save other setting (facebook, etc.) to "+m_filePath);
			SaveSettingToLocalStorage(m_filePath);
		}
		
		private void SaveSettingToLocalStorage(string path)
		{
			Serialize(path,this);
		}
		
		/// <summary>
		/// The file path and every persisted value are copied, so a clone matches its source.
		/// </summary>
		public void CopySetting(OtherSetting setting)
		{
			m_filePath = setting.m_filePath;
			m_showFBLoginPanel = setting.m_showFBLoginPanel;
			m_selectedLanguage = setting.m_selectedLanguage;
			m_showAnalyticsPermissionPanel = setting.m_showAnalyticsPermissionPanel;
			m_enableAnalytics = setting.m_enableAnalytics;
			m_everyplayEnabled = setting.m_everyplayEnabled;
			m_advanceTrickMode = setting.m_advanceTrickMode;
		}
        
        public OtherSetting Clone()
        {
            OtherSetting creatingSetting = new OtherSetting(m_filePath);
            creatingSetting.CopySetting(this);
            return creatingSetting;
        }
		
		public static OtherSetting Deserialize(string path)
		{
			OtherSetting otherSetting = new OtherSetting(path);
			// A missing file gives the defaults. Each key is read only when present, so a file
			// lacking a key keeps that field's default.
			if(File.Exists(path))
			{
				Dictionary<string, object> dict;
				
				using(FileStream fileStream = new FileStream(path, FileMode.Open))
				{
					using(StreamReader streamReader = new StreamReader(fileStream))
					{
						// Values are unboxed straight to bool or string, so a stored value of
						// another JSON type throws InvalidCastException.
						dict = JsonReader.Deserialize(streamReader.ReadToEnd()) as Dictionary<string,object>;
					}
				}
				if(dict.ContainsKey("ShowFBLogin"))
					otherSetting.m_showFBLoginPanel = ((bool)dict["ShowFBLogin"]);
				if(dict.ContainsKey("Language"))
					otherSetting.m_selectedLanguage = ((string)dict["Language"]);
				if(dict.ContainsKey("ShowAnalyticsPermission"))
					otherSetting.m_showAnalyticsPermissionPanel = ((bool)dict["ShowAnalyticsPermission"]);
				if(dict.ContainsKey("EnableAnalytics"))
					otherSetting.m_enableAnalytics = ((bool)dict["EnableAnalytics"]);
				if(dict.ContainsKey("EnableEveryplay"))
					otherSetting.m_everyplayEnabled = ((bool)dict["EnableEveryplay"]);
				if(dict.ContainsKey("AdvanceTrickMode"))
					otherSetting.m_advanceTrickMode = ((bool)dict["AdvanceTrickMode"]);
			}
			return otherSetting;
		}
		
		public static void Serialize(string path,OtherSetting otherSetting)
		{
			// These key names must match the ones Deserialize reads.
			Dictionary<string,object> dict = new Dictionary<string, object>();
			dict.Add("ShowFBLogin",otherSetting.m_showFBLoginPanel);
			dict.Add("Language",otherSetting.m_selectedLanguage);
			dict.Add("ShowAnalyticsPermission",otherSetting.m_showAnalyticsPermissionPanel);
			dict.Add("EnableAnalytics",otherSetting.m_enableAnalytics);
			dict.Add("EnableEveryplay",otherSetting.m_everyplayEnabled);
			dict.Add("AdvanceTrickMode",otherSetting.m_advanceTrickMode);
			// FileMode.Create truncates an existing file, so each save replaces the whole content
			// with a single JSON line.
			using(FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				using(StreamWriter streamWriter = new StreamWriter(fileStream))
				{
					streamWriter.WriteLine(JsonWriter.Serialize(dict));
				}
			}
		}
	}
}
