/*
 * Central list of setting file names and the folder they are kept in. The folder is Unity's
 * persistent data path, read once when these static fields are initialized.
 */
using UnityEngine;

namespace Fenrivel.Setting
{
	public class SettingDefaultSavePathInfo
	{
		public static readonly string m_settingFolderPath = Application.persistentDataPath;
		
		public static readonly string m_audioSettingFileName = "audioSetting.json";
		
		public static readonly string m_graphicSettingFileName = "graphicSetting.json";
		
		public static readonly string m_otherSettingFileName = "otherSetting.json";
		
		public static readonly string m_inputSettingFileName = "inputSetting.json";
		
		public static readonly string m_gameReviewSettingFileName = "gameReviewSetting.json";
	}
}
