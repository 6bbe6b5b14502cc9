/*
 * Groups the settings for audio, graphics, other, input and game review, each loaded from its own
 * file in one settings folder. Clone creates an empty instance through the private constructor and
 * fills it with CopySetting. CopySetting handles the audio, graphics, other and input settings.
 * SaveToLocalStorage writes those same four settings back to the file path each one holds.
 */
using Fenrivel.Utility;
using UnityEngine;
using System.IO;

namespace Fenrivel.Setting
{
    public class GameSetting
    {
        public GameSetting(string settingFloderPath)
        {
            m_settingFloderPath = settingFloderPath;
            // Each path is the folder, a '/' separator and the file name. For example, a folder
            // "S" and the name "a.json" give "S/a.json". Every loader returns defaults when its
            // file does not exist.
            m_audioSetting = MTBAudioSettingContainer.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_audioSettingFileName);
            m_graphicsSetting = GraphicsSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_graphicSettingFileName);
            m_otherSetting = OtherSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_otherSettingFileName);
            m_inputSetting = InputSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_inputSettingFileName);
            m_gameReviewSetting = GameReviewSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_gameReviewSettingFileName);
        }

        /// <summary>
        /// Leaves every setting null, so CopySetting takes the clone branch for each one it
        /// handles.
        /// </summary>
        private GameSetting()
        {

        }

        public MTBAudioSettingContainer m_audioSetting
        {
            get;
            private set;
        }

        public GraphicsSetting m_graphicsSetting
        {
            get;
            private set;
        }

        public OtherSetting m_otherSetting
        {
            get;
            private set;
        }

        public InputSetting m_inputSetting
        {
            get;
            private set;
        }

        public GameReviewSetting m_gameReviewSetting
        {
            get;
            private set;
        }

        public string m_settingFloderPath
        {
            get;
            private set;
        }

        /// <summary>
        /// These path getters read the path held by each setting, not one rebuilt from the folder.
        /// </summary>
        public string m_audioFilePath
        {
            get
            {
                return m_audioSetting.m_filePath;
            }
        }

        public string m_graphicsFilePath
        {
            get
            {
                return m_graphicsSetting.m_filePath;
            }
        }

        public string m_otherSettingFilePath
        {
            get
            {
                return m_otherSetting.m_filePath;
            }
        }

        public string m_gameReviewSettingFilePath
        {
            get
            {
                return m_gameReviewSetting.m_filePath;
            }
        }

        /// <summary>
        /// An existing setting is updated in place, so other code holding that object sees the new
        /// values. For audio, this also fires its change events. A null setting is replaced by a
        /// fresh clone of the source's setting.
        /// </summary>
        public void CopySetting(GameSetting setting)
        {
            m_settingFloderPath = setting.m_settingFloderPath;
            if (m_audioSetting == null)
            {
                m_audioSetting = setting.m_audioSetting.Clone();
            }
            else
            {
                m_audioSetting.CopySetting(setting.m_audioSetting);
            }
            if (m_graphicsSetting == null)
            {
                m_graphicsSetting = setting.m_graphicsSetting.Clone();
            }
            else
            {
                m_graphicsSetting.CopySetting(setting.m_graphicsSetting);
            }
            if (m_otherSetting == null)
            {
                m_otherSetting = setting.m_otherSetting.Clone();
            }
            else
            {
                m_otherSetting.CopySetting(setting.m_otherSetting);
            }
            if (m_inputSetting == null)
            {
                m_inputSetting = setting.m_inputSetting.Clone();
            }
            else
            {
                m_inputSetting.CopySetting(setting.m_inputSetting);
            }
        }

        public GameSetting Clone()
        {
            GameSetting cloneGameInfo = new GameSetting();
            cloneGameInfo.CopySetting(this);
            return cloneGameInfo;
        }

        /// <summary>
        /// Each setting writes to its own m_filePath, which came from the folder used at load time
        /// or from a copy.
        /// </summary>
        public void SaveToLocalStorage()
        {
            Debug.Log("Save Game Setting to folder : " + m_settingFloderPath);
            m_audioSetting.SaveSettingToLocalStorage();
            m_graphicsSetting.SaveSettingToLocalStorage();
            m_otherSetting.SaveSettingToLocalStorage();
            m_inputSetting.SaveSettingToLocalStorage();
        }
  
    }
}
