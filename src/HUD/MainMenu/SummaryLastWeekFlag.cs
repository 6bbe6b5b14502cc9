/*
 * Decides whether to show last week's summary. It compares a week timestamp and user ID saved on
 * disk in the previous play with the current week fetched from the backend and the current
 * Facebook user. The constructor loads the saved pair at once and starts the asynchronous fetch;
 * m_shouldWeShowSummary stays false until that fetch succeeds. After the summary is shown,
 * SetFlagDontLoadSummaryUntilNextWeek writes the current week and user to disk and updates the
 * in-memory copy. The property then stays false until the week or the logged-in user changes.
 */
namespace Fenrivel.HUD.MainMenu
{
    using UnityEngine;
    using Fenrivel.Facebook;
    using Fenrivel.GameLocalization;
    using Fenrivel.AWS;
    using JsonFx.Json;
    using System.IO;
    using System.Collections.Generic;
    using System;

    public class SummaryLastWeekFlag
    {
        private FacebookManager _facebookManager = null;

        private AWSElasticBeanStalk _awsElasticBeanStalk = null;

        private string _userIDFromLastPlay = null;
        
        private System.DateTime _weeklyTimestampFromLastPlay;

        private System.DateTime _weeklyTimestamp;

        /// <summary>
        /// Set only when the backend answers without an error; while it is false,
        /// m_shouldWeShowSummary returns false whatever is saved.
        /// </summary>
        private bool _finishQueryTimestamp;

        public SummaryLastWeekFlag(FacebookManager facebookManager, AWSElasticBeanStalk awsElasticBeanStalk)
        {
            _facebookManager = facebookManager;
            _awsElasticBeanStalk = awsElasticBeanStalk;

            _finishQueryTimestamp = false;

            // Read saved flag from last play
            LoadFlagFromLastPlay(out _weeklyTimestampFromLastPlay, out _userIDFromLastPlay);

            // Load current weekly timestamp.
            _awsElasticBeanStalk.API("/getCurrentWeekTimestamp", OnGetCurrentWeeklyCallback);
        }


        public bool m_shouldWeShowSummary
        {
            get
            {
                // Example: for a logged-in user, the result is true when the saved week is earlier
                // than the fetched one. It is also true when the saved user ID differs from the
                // current one, as the empty ID from a missing save does.
                return _facebookManager.m_isLogin && _finishQueryTimestamp && (_weeklyTimestamp > _weeklyTimestampFromLastPlay || 
                        _userIDFromLastPlay != _facebookManager.m_UserID );
            }
        }

        public void SetFlagDontLoadSummaryUntilNextWeek()
        {
            // The saved week is the fetched one when it is available, otherwise the current UTC
            // time.
            SaveWeeklyTimestamp();

            _weeklyTimestampFromLastPlay = _weeklyTimestamp;
            _userIDFromLastPlay = _facebookManager.m_UserID;
        }

        private string GetWeeklyTimestampSavePath()
        {
            // The save file sits in Unity's persistent data folder, joined with '/'.
            return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "lastPlayWeekstamp";
        }

        private void LoadFlagFromLastPlay(out DateTime dateTime, out string userID)
        {
            string savePath = GetWeeklyTimestampSavePath();
            if (!File.Exists(savePath))
            {
                dateTime = System.DateTime.MinValue;
                userID = string.Empty;
            }

            // Any read or parse failure is caught and treated as having no saved data.
            Dictionary<string, object> json = null;
            using (var stream = new FileStream(savePath, FileMode.OpenOrCreate))
            {
                using (var fileReader = new StreamReader(stream))
                {
                    try
                    {
                        json = JsonReader.Deserialize(fileReader.ReadToEnd()) as Dictionary<string, object>;
                    }
                    catch
                    {
                        json = null;
                    }
                }
            }

            if (json == null)
            {
                dateTime = System.DateTime.MinValue;
                userID = string.Empty;
                return;
            }

            // Get timestamp
            if (json.ContainsKey("timestamp"))
            {
                string savedTimestamp = json["timestamp"] as string;
                // Unreadable text becomes MinValue, so any fetched week counts as newer.
                if (!System.DateTime.TryParse(savedTimestamp, out dateTime))
                {
                    dateTime = System.DateTime.MinValue;
                }
            }
            else
            {
                dateTime = System.DateTime.MinValue;
            }

            // Get user id.
            if (json.ContainsKey("uid"))
            {
                // A uid value that is not a string becomes null here.
                userID = json["uid"] as string;
            }
            else
            {
                userID = string.Empty;
            }

        }

        private void SaveWeeklyTimestamp()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            if (_finishQueryTimestamp)
            {
                // The week is stored as a UTC string with milliseconds and a Z suffix, which
                // LoadFlagFromLastPlay reads back with DateTime.TryParse.
                json.Add("timestamp", _weeklyTimestamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            }
            else
            {
                json.Add("timestamp", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            }

            json.Add("uid", _facebookManager.m_UserID);

            string jsonString = JsonWriter.Serialize(json);

            string savePath = GetWeeklyTimestampSavePath();
            // FileMode.Create replaces whatever was saved before.
            using (var stream = new FileStream(savePath, FileMode.Create))
            {
                using (var fileWriter = new StreamWriter(stream))
                {
                    fileWriter.WriteLine(jsonString);
                }
            }
        }

        private void OnGetCurrentWeeklyCallback(AWSElasticReponse res)
        {
            if (string.IsNullOrEmpty(res.m_error))
            {
                // DateTime.Parse throws on text it cannot read, so the flag is set only after a
                // successful parse.
                _weeklyTimestamp = System.DateTime.Parse(res.m_text);
                _finishQueryTimestamp = true;
            }
        }
    }
}
