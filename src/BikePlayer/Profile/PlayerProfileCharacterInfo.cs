/*
 * Keeps a player's characters as a map from name to per-category customization data, where null
 * marks a character with no customization yet. It also tracks the selected character and a set of
 * names changed since the last upload. Local saves write every character through SerializeJson(),
 * while SaveCharacterToAWS sends only the names in that set and empties it after a successful
 * response. LoadingCharacterFromAWS posts a request whose response is parsed by DeserializeJson,
 * which rebuilds the map before me_onLoadingCharacter is raised with the new status. Customization
 * read back from JSON is stored through an overload that leaves the unsaved set alone.
 */
using System;
using System.Collections.Generic;
using Fenrivel.Facebook;
using Fenrivel.AWS;
using JsonFx.Json;
using Fenrivel.Customization;

namespace Fenrivel.BikePlayer.Profile {
	public delegate void OnFinishLoadCharacter(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileCharacterInfo charInfo);

	public class PlayerProfileCharacterInfo {
		private string 																_currentCharacter;
		private Dictionary<string, Dictionary<EModelCategory, CustomSerializeInfo>>	_characterDict;
		/// <summary>
		/// Names to include in the next partial upload; it may still hold names removed by
		/// DeleteCharacter, which SerializeJson skips.
		/// </summary>
		private HashSet<string>														_unsaveChangedCharacter;
		private AWSElasticBeanStalk													_awsElasticBeanStalk;

		public EProfileAWSDataFlag m_awsDataStatus { get; private set; }
		public EProfileLoadingFlag m_loadingStatus { get; private set; }

		public string m_currentCharacter {
			get { return _currentCharacter; }
		}

		/// <summary>
		/// Copies the keys in the dictionary's enumeration order into a new array on every read, so
		/// callers may change the array freely.
		/// </summary>
		public string[] m_characterList {
			get {
				string[] charList = new string[m_characterCount];
				_characterDict.Keys.CopyTo(charList, 0);
				return charList;
			}
		}

		public OnFinishLoadCharacter me_onLoadingCharacter;

		public int m_characterCount {
			get { return _characterDict.Count; }
		}
		/// <summary>
		/// Null both when no character is selected and when the selected one is a fresh character
		/// whose entry is still null.
		/// </summary>
		public Dictionary<EModelCategory, CustomSerializeInfo> m_currentSerializeInfo {
			get {
				if (_currentCharacter != null && _characterDict.ContainsKey (_currentCharacter)) {
					return _characterDict [_currentCharacter];
				}
				return null;
			}
		}

		private FacebookManager _facebookManager;

		/// <summary>
		/// The profile whose characters were last requested; it can differ from the signed-in
		/// Facebook user, which is sent alongside its access token.
		/// </summary>
		public string m_userId { get; private set; }
		public DateTime m_loadingTimestamp { get; private set; }

		public PlayerProfileCharacterInfo(AWSElasticBeanStalk awsElasticBeanStalk, FacebookManager facebookManager) {
			_facebookManager = facebookManager;
			_awsElasticBeanStalk = awsElasticBeanStalk;
			_characterDict = new Dictionary<string, Dictionary<EModelCategory, CustomSerializeInfo>> ();
			_unsaveChangedCharacter = new HashSet<string>();

			m_loadingStatus = EProfileLoadingFlag.NO_LOADING;
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
			_currentCharacter = null;
			m_loadingTimestamp = DateTime.MinValue;

			// Every new instance starts with this one character, which also becomes current and is
			// marked unsaved.
			CreateCharacter ("Raider");
		}

		/// <summary>
		/// Loading state is cleared before the callback in both outcomes, and only the data flag
		/// shows success; on error the existing characters are kept and just the message is
		/// formatted.
		/// </summary>
		private void OnGetCharacterAWS(AWSElasticReponse res) {
			m_loadingStatus = EProfileLoadingFlag.NO_LOADING;
			string error;
			if (String.IsNullOrEmpty (res.m_error)) {
				Dictionary<string, object> resDict = JsonReader.Deserialize (res.m_text) as Dictionary<string, object>;
				DeserializeJson (resDict);
				m_awsDataStatus = EProfileAWSDataFlag.CHARACTER_INFO;
				error = null;
			} else {
				string errCode = res.m_errCode;
				string errMsg = res.m_errMsg;
				error = string.Format ("Code:{0}, Message:{1}", errCode, errMsg);
				m_awsDataStatus = EProfileAWSDataFlag.NONE;
			}

			if (me_onLoadingCharacter != null) {
				me_onLoadingCharacter (error, m_awsDataStatus, m_loadingStatus, this);
			}
		}

		/// <summary>
		/// The current name and the unsaved set are left as they are; m_currentSerializeInfo
		/// returns null until a character with that name exists again.
		/// </summary>
		public void UnloadCharacter() {
			m_userId = null;
			_characterDict.Clear ();
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
		}

		/// <summary>
		/// Status is reset to NONE before the request, so m_awsDataStatus only becomes
		/// CHARACTER_INFO when this response succeeds.
		/// </summary>
		public void LoadingCharacterFromAWS (string userId) {
			m_loadingTimestamp = DateTime.Now;
			m_loadingStatus = EProfileLoadingFlag.LOADING_CHARACTER;
			m_awsDataStatus = EProfileAWSDataFlag.NONE;
			m_userId = userId;

			Dictionary<string, string> postDict = new Dictionary<string, string> ();
			postDict ["user_id"] = _facebookManager.m_UserID;
			postDict ["access_token"] = _facebookManager.m_AccessToken;
			postDict ["profile_id"] = m_userId;
			_awsElasticBeanStalk.API ("/getCharacters", postDict, OnGetCharacterAWS);
		}

		/// <summary>
		/// Passing true limits the upload to names in the unsaved set; when that set is empty, the
		/// body still carries CurrentCharacter but no CharacterList.
		/// </summary>
		public void SaveCharacterToAWS() {
			Dictionary<string, object> jsonDict = SerializeJson (true);

			Dictionary<string, string> postDict = new Dictionary<string, string> ();
			postDict ["user_id"] = _facebookManager.m_UserID;
			postDict ["access_token"] = _facebookManager.m_AccessToken;

			_awsElasticBeanStalk.API ("/saveCharacters", postDict, jsonDict, OnSave);
			// The unsaved set is cleared only when the server reports success, so a failed save
			// is resent next time.
		}

		private void OnSave (AWSElasticReponse res) {
			if (String.IsNullOrEmpty(res.m_error)) {
				UnityEngine.Debug.Log ("Save Character Success.");
				_unsaveChangedCharacter.Clear ();
			} else {
				UnityEngine.Debug.Log ("Save Character fail." );
			}
		}

		public Dictionary<string, object> SerializeJson() {
			return SerializeJson (false);
		}

		/// <summary>
		/// Category keys are written as the enum's integer value in text, so a category with value
		/// 3 becomes "3", which DeserializeJson parses back with int.TryParse.
		/// </summary>
		public Dictionary<string, object> SerializeJson(bool onlyUnsavedChanged) {
			Dictionary<string, object> jsonDict = new Dictionary<string, object> ();

			jsonDict ["CurrentCharacter"] = _currentCharacter;
			int charCount = 0;
			IEnumerable<string> charIter;
			if (onlyUnsavedChanged) {
				charCount = _unsaveChangedCharacter.Count;
				charIter = _unsaveChangedCharacter;
			} else {
				charCount = m_characterCount;
				charIter = _characterDict.Keys;
			}
			
			if (charCount > 0) {
				Dictionary<string, object> characterDict = new Dictionary<string, object> ();
				foreach (string name in charIter) {
					// Names in the unsaved set may no longer exist after DeleteCharacter, so they
					// are dropped here rather than sent.
					if (!_characterDict.ContainsKey (name)) {
						continue;
					}
					if (_characterDict [name] != null) {
						// Serialize all character
						Dictionary<string, object> characterJson = new Dictionary<string, object> ();
						foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> entry in _characterDict[name]) {
							characterJson.Add (((int)(entry.Key)).ToString(), entry.Value.WriteJsonDict());
						}
						characterDict.Add (name, characterJson);
					} else {
						// It is just a fresh character.
						characterDict.Add (name, null);
					}
				}
				jsonDict ["CharacterList"] = characterDict;
			}
			return jsonDict;
		}

		/// <summary>
		/// Replaces all characters instead of merging: the map and current name are cleared first,
		/// so characters absent from the JSON are gone afterwards.
		/// </summary>
		public void DeserializeJson(Dictionary<string, object> jsonDict) {
			_currentCharacter = null;
			_characterDict.Clear();
			if (jsonDict.ContainsKey ("CurrentCharacter")) {
				_currentCharacter = jsonDict ["CurrentCharacter"] as string;
			}
			if (jsonDict.ContainsKey ("CharacterList")) {
				Dictionary<string, object> characterList = jsonDict ["CharacterList"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> entry in characterList)
                {
                    if (!HaveCharacter(entry.Key))
                    {
                        // CreateCharacter also puts each name read here into the unsaved set, and
                        // makes it current if the JSON gave no current name.
                        CreateCharacter(entry.Key);
                    }

                    //deserialize model info
                    Dictionary<string, object> character = entry.Value as Dictionary<string, object>;
                    if (character != null)
                    {
                        Dictionary<EModelCategory, CustomSerializeInfo> serialDict = new Dictionary<EModelCategory, CustomSerializeInfo>();

						foreach (KeyValuePair<string, object> modelEntry in character) {
							int categoryInt;
							// Keys that do not parse as integers are skipped.
							if (int.TryParse (modelEntry.Key, out categoryInt)) {
								EModelCategory category = (EModelCategory)categoryInt;
								CustomSerializeInfo info = CustomSerializeInfoFactory.CreateEmptySerializeInfo (entry.Key, category);
								info.ReadJsonDict(modelEntry.Value as Dictionary<string, object>); 
								serialDict.Add (category, info);
							}
						}


                        // A character with no usable category keeps its null entry and stays a
                        // fresh character; the false argument keeps loaded data out of the unsaved
                        // set.
                        if (serialDict.Count > 0) {
                            SetCustomSerializeInfoDict (entry.Key, serialDict, false);
                        }
                    }
                }
			}
			// If the stored current name is missing or unknown, the first key the dictionary
			// enumerates is chosen; with no characters at all the default one is created, so the
			// map is not left empty here.
			if (_currentCharacter == null || !_characterDict.ContainsKey (_currentCharacter)) {
				if (m_characterCount > 0) {
					foreach (string key in _characterDict.Keys) {
						_currentCharacter = key;
						break;
					}
				} else {
					CreateCharacter ("Raider");
				}
			}
		}

		public void RenameCharacter(string currentName, string newName) {
			Dictionary<EModelCategory, CustomSerializeInfo> currentSerializeInfo;
			// Does nothing when the old name is unknown or the new name is taken, so an existing
			// character is not overwritten; the customization data moves with the name.
			if (_characterDict.TryGetValue (currentName, out currentSerializeInfo) && !_characterDict.ContainsKey(newName)) {
				_characterDict.Remove (currentName);
				_characterDict.Add (newName, currentSerializeInfo);
				if (currentName == _currentCharacter) {
					_currentCharacter = newName;
				}
			}
		}

		/// <summary>
		/// Deleting the current character selects the first remaining one in m_characterList order,
		/// or none when the map is empty, so the next CreateCharacter call selects its new
		/// character.
		/// </summary>
		public void DeleteCharacter(string name) {
			_characterDict.Remove (name);
			if (name == _currentCharacter) {
				// Reselect current character.
				string[] characters = m_characterList;
				if (characters.Length > 0) {
					_currentCharacter = characters [0];
				} else {
					_currentCharacter = null;
				}
			}
		}

		/// <summary>
		/// Duplicates are ignored; a new character has a null entry until customization is set, and
		/// the first one created while nothing is selected becomes current.
		/// </summary>
		public void CreateCharacter(string character) {
			if (!_characterDict.ContainsKey(character)) {
				_characterDict.Add (character, null);
				_unsaveChangedCharacter.Add (character);
				if (_currentCharacter == null) {
					_currentCharacter = character;
				}
			}
		}

		public bool HaveCharacter(string character) {
			return _characterDict.ContainsKey (character);
		}

		public void SelectCharacter(string character) {
			if (_characterDict.ContainsKey (character)) {
				_currentCharacter = character;
			}
		}

		/// <summary>
		/// Returns null both for an unknown name and for a fresh character.
		/// </summary>
		public Dictionary<EModelCategory, CustomSerializeInfo> GetCustomSerializeInfoDict(string character) {
			Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo;
			_characterDict.TryGetValue (character, out serializeInfo);
			return serializeInfo;
		}

		public void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo) {
			SetCustomSerializeInfoDict (character, serializeInfo, true);
		}

		/// <summary>
		/// Indexer assignment adds the name if it is absent, without selecting it, or replaces its
		/// data if present.
		/// </summary>
		private void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo, bool markUnsavedChange) {
			if (markUnsavedChange) {
				_unsaveChangedCharacter.Add (character);
			}
			_characterDict [character] = serializeInfo;
		}
	}
}
