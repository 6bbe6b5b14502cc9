/*
 * Holds the state of the rate-the-game prompt, a remind time and a do-not-show-again flag, and
 * stores it as one JSON object in a file. New instances come only from the static Deserialize or
 * from Clone. Both use the private constructor, which records the path and sets the defaults.
 * Saving rewrites the whole file at the stored path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

namespace Fenrivel.Setting
{
    public class GameReviewSetting : ISetting<GameReviewSetting>
    {
        private GameReviewSetting(string filePath)
        {
            m_filePath = filePath;
            Reset();
        }

        public string m_filePath
        {
            get;
            private set;
        }

        public DateTime m_remindTimestamp
        {
            get;
            set;
        }

        public bool m_dontShowAgain
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults: the remind time is DateTime.MinValue and the prompt is not suppressed.
        /// </summary>
        private void Reset()
        {
            m_remindTimestamp = DateTime.MinValue;
            m_dontShowAgain = false;  
        }

        private Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> jsonDict = new Dictionary<string, object>();
            // The timestamp is written with DateTime.ToString in the current culture's default
            // format. Deserialize reads it back with DateTime.TryParse.
            jsonDict.Add("Remind", m_remindTimestamp.ToString());
            jsonDict.Add("DontShowAgain", m_dontShowAgain);
            return jsonDict;
        }

        private void Deserialize(Dictionary<string, object> jsonDict)
        {
            // Resets first, so a key that is missing, has the wrong type or cannot be parsed keeps
            // its default. For example, a Remind value that does not parse leaves the time at
            // DateTime.MinValue.
            Reset();
            DateTime timeStamp;
            if (jsonDict.ContainsKey("Remind")
                && jsonDict["Remind"] is string 
                && DateTime.TryParse((string)jsonDict["Remind"], out timeStamp))
            {
                m_remindTimestamp = timeStamp;
            }
            if (jsonDict.ContainsKey("DontShowAgain")
                && jsonDict["DontShowAgain"] is bool)
            {
                m_dontShowAgain = Convert.ToBoolean(jsonDict["DontShowAgain"]);
            }
        }

        private void SaveSettingToLocalStorage(string filePath)
        {
            Serialize(filePath, this);
        }

        public static void Serialize(string filePath, GameReviewSetting reviewSetting)
        {
            Dictionary<string, object> dict = reviewSetting.Serialize();
            // FileMode.Create replaces any file already at the path, so each save fully overwrites
            // the earlier one.
            using (FileStream fds = new FileStream(filePath, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fds))
                {
                    sw.WriteLine(JsonWriter.Serialize(dict));
                }
            }
        }

        public static GameReviewSetting Deserialize(string filePath)
        {
            GameReviewSetting reviewSetting = new GameReviewSetting(filePath);
            // With no file present, the defaults are returned and nothing is created on disk.
            if (!File.Exists(filePath))
            {
                return reviewSetting;
            }

            Dictionary<string, object> jsonDict;
            using (FileStream fds = new FileStream(filePath, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fds))
                {
                    jsonDict = JsonReader.Deserialize(sr.ReadToEnd()) as Dictionary<string, object>;
                }
            }
            // If the content is not a JSON object, the cast gives null and the defaults are kept.
            if (jsonDict != null)
            {
                reviewSetting.Deserialize(jsonDict);
            }

            return reviewSetting;
        }

        public GameReviewSetting Clone()
        {
            GameReviewSetting clonedSetting = new GameReviewSetting(m_filePath);
            clonedSetting.CopySetting(this);
            return clonedSetting;
        }

        public void CopySetting(GameReviewSetting other)
        {
            m_remindTimestamp = other.m_remindTimestamp;
            m_dontShowAgain = other.m_dontShowAgain;
            // The file path is copied as well, so a copy saves to the same file as its source.
            m_filePath = other.m_filePath;
        }

        public void SaveSettingToLocalStorage()
        {
            SaveSettingToLocalStorage(m_filePath);
        }

    }
}
