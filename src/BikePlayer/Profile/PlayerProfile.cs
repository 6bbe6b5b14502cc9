/*
 * Holds a player's profile by joining a gameplay half and a character half, exposing their state
 * through read-only properties and passing calls on to them. Both halves are built in the
 * constructor and share the same backend client and Facebook manager. Their load-finished
 * callbacks are routed into one public event that carries the combined status. Whether a user ID
 * is set decides where saving goes: with none, the whole profile is written as JSON to the local
 * save path; with one, each half uploads itself. Unloading a cloud user clears both halves and
 * reloads the local file, so the local profile comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fenrivel.AWS;
using Fenrivel.Facebook;
using Fenrivel.Brooster;
using Fenrivel.Trick;
using JsonFx.Json;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Customization;

namespace Fenrivel.BikePlayer.Profile{
	public class PlayerProfile {
		public bool m_playTutorial;

		public int m_playSessionCount { get; set;}
		public bool m_newLeveledUp { get; set; }

		public HashSet<BroosterInfo.EBroosterType> m_activatedBroosters{
			get{ return _profileGamePlayInfo.m_activatedBroosters;}
		}
		public HashSet<BroosterInfo.EBroosterType> m_usingBroosters{
			get{return _profileGamePlayInfo.m_usingBroosters;}
		}
			
		/// <summary>
		/// _newLoginDateTime is this session's start, set in the constructor or SetLastLoginInfo,
		/// and _lastLoginDateTime is the time read back from the save; Serialize writes the former,
		/// so it becomes the latter on the next load.
		/// </summary>
		private DateTime 					_newLoginDateTime;
		private DateTime 					_lastLoginDateTime;
		/// <summary>
		/// Null while no cloud user is loaded; SaveProfile uses this to choose between the local
		/// file and the backend, LoadProfileFromAWS sets it and UnloadProfileFromAWS clears it.
		/// </summary>
		private string 						_userID;
		private PlayerProfileGamePlayInfo	_profileGamePlayInfo;
		private PlayerProfileCharacterInfo	_profileCharacterInfo;

		public string m_currentCharacter {
			get { return _profileCharacterInfo.m_currentCharacter; }
		}
		public string[] m_characterList {
			get { return _profileCharacterInfo.m_characterList; }
		}

		public DateTime m_newLoginDateTime {
			get { return _newLoginDateTime;}
		}

		public DateTime m_lastLoginDateTime {
			get { return _lastLoginDateTime; }
		}

		public bool IsInSlot(ETrick trick) {
			return _profileGamePlayInfo.m_usingTricks.Contains(trick);
		}

		/// <summary>
		/// Only indices at or beyond the number of filled slots fall back to ETrick.NONE; with 2
		/// tricks in use, slot 3 gives NONE.
		/// </summary>
		public ETrick GetTrickAtSlot(int slotIdx) {
			if (slotIdx < _profileGamePlayInfo.m_usingTricks.Count) {
				return _profileGamePlayInfo.m_usingTricks[slotIdx];
			}
			return ETrick.NONE;
		}

		public int GetOwnTrickCount() {
			return _profileGamePlayInfo.m_ownTricks.Count;
		}

		public bool OwnThisTrick(ETrick trick) {
			return _profileGamePlayInfo.m_ownTricks.Contains(trick);
		}

		/// <summary>
		/// Returns the List struct enumerator over the live list, so calling AddOwnTrick while
		/// iterating makes the next MoveNext throw InvalidOperationException.
		/// </summary>
		public List<ETrick>.Enumerator GetOwnTricksEnumerator() {
			return _profileGamePlayInfo.m_ownTricks.GetEnumerator();
		}

		/// <summary>
		/// Keeps the owned list free of duplicates; the Contains check is linear in the number of
		/// owned tricks.
		/// </summary>
		public void AddOwnTrick(ETrick trick) {
			if (!_profileGamePlayInfo.m_ownTricks.Contains(trick)) {
				_profileGamePlayInfo.m_ownTricks.Add(trick);
			}
		}

		public DateTime m_nextHeartGenerateTimestamp {
			get { return _profileGamePlayInfo.m_nextHeartGenerateTimestamp; }
		}
			
		public TimeSpan m_timeLeftTillNextHeart {
			get { return _profileGamePlayInfo.m_timeLeftTillNextHeart; }
		}

		public int m_heartCount {
			get { return _profileGamePlayInfo.m_heartCount; }
		}

		public int m_characterCount {
			get { return _profileCharacterInfo.m_characterCount; }
		}

		public int m_currentLevel {
			get { return _profileGamePlayInfo.m_currentLevel; }
		}

		public int m_currentXP {
			get { return _profileGamePlayInfo.m_currentXP; }
		}

		public int m_currentScoreLevel {
			get { return _profileGamePlayInfo.m_currentScoreLevel; }
		}

		public int m_currentTrickTimeLevel {
			get { return _profileGamePlayInfo.m_currentTrickTimeLevel; }
		}

		public int m_currentEnergyLevel {
			get { return _profileGamePlayInfo.m_currentEnergyLevel; }
		}

		public uint m_nutCoinWithoutPendingTransaction {
			get { return _profileGamePlayInfo.m_nutCoinWithoutPendingTransaction; }
		}

		public string m_bonusTypeName {
			get { return _profileGamePlayInfo.m_loginBonusType; }
		}

		public Dictionary<string,int> m_loginBonusDict {
			get{ return _profileGamePlayInfo.m_loginBonusDict;}
		}
		public uint m_nutCoin {
			get { return _profileGamePlayInfo.m_nutCoin; }
		}

		public string m_userID {
			get { return _userID; }
		}

		/// <summary>
		/// Each half's flag is ORed in, so the result shows a load in progress if either half is
		/// still loading.
		/// </summary>
		public EProfileLoadingFlag m_loadingStatus {
			get { return _profileGamePlayInfo.m_loadingStatus | _profileCharacterInfo.m_loadingStatus; }
		}

		public EProfileAWSDataFlag m_awsDataStatus {
			get { return _profileCharacterInfo.m_awsDataStatus | _profileGamePlayInfo.m_awsDataStatus; }
		}

		/// <summary>
		/// Compares the ORed flags of both halves with ALL, so a character load that failed, which
		/// sets that half back to NONE, can keep this false.
		/// </summary>
		public bool m_isLogIn {
			get { return m_awsDataStatus == EProfileAWSDataFlag.ALL; }
		}

		public UInt32 m_wrenchCoin {
			get { return _profileGamePlayInfo.m_wrenchCoin; }
		}

		public Dictionary<EModelCategory, CustomSerializeInfo> m_currentSerializeInfo {
			get { return _profileCharacterInfo.m_currentSerializeInfo; }
		}

		public event OnFinishLoadProfileAWS me_onFinishLoadProfileAWS;

		public event OnUnloadedProfileAWS me_onUnloadedProfileAWS;

		private string					_savePath;

		private FacebookManager			_facebookManager;

		/// <summary>
		/// loadPath is used both by SaveProfile() and by the reload in UnloadProfileFromAWS, and
		/// may be null, which skips that reload; the character half starts with a default
		/// character, so a new profile has one to show.
		/// </summary>
		public PlayerProfile(string loadPath, PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, AWSElasticBeanStalk awsElasticBeanStalk, FacebookManager facebookManager) {
			_savePath = loadPath;
			m_playTutorial = false;
			_newLoginDateTime = DateTime.Now;
			_facebookManager = facebookManager;

			_profileGamePlayInfo = new PlayerProfileGamePlayInfo (playerMoney, purchaseSerializeInfo, awsElasticBeanStalk, facebookManager);

			_profileCharacterInfo = new PlayerProfileCharacterInfo (awsElasticBeanStalk, facebookManager);


			// These subscriptions route both halves' completion into me_onFinishLoadProfileAWS;
			// without them, listeners would never hear that a cloud load finished.
			_profileCharacterInfo.me_onLoadingCharacter += OnFinishLoadingCharInfo;
			_profileGamePlayInfo.me_onFinishLoadingGamePlayInfo += OnFinishLoadingGamePlayInfo;
		}

		public void SetHeartInfo(int heartCount, DateTime nextHeartDateTime) {
			_profileGamePlayInfo.SetHeartInfo (heartCount, nextHeartDateTime);
		}

		/// <summary>
		/// Called after reading the save: the stored time becomes the last login and the session
		/// time resets to now, which is what Serialize writes out next.
		/// </summary>
		public void SetLastLoginInfo(DateTime lastLoginDateTime) {
			_lastLoginDateTime = lastLoginDateTime;
			_newLoginDateTime = DateTime.Now;
		}

		public bool IsBroosterAvailable(BroosterInfo.EBroosterType broosterType) {
			return _profileGamePlayInfo.IsBroosterAvailable (broosterType);
		}
	
		public bool IsBroosterAdReward(BroosterInfo.EBroosterType broosterType) {
			return _profileGamePlayInfo.IsBroosterAdReward (broosterType);
		}

		public bool IsBroosterUserSelected(BroosterInfo.EBroosterType brooster) {
			return _profileGamePlayInfo.IsBroosterUserSelected (brooster); 
		}

		public bool IsBroosterActivated(BroosterInfo.EBroosterType brooster) {
			return _profileGamePlayInfo.IsBroosterActivated (brooster);
		}

		public bool IsHeartAtMax() {
			return _profileGamePlayInfo.IsHeartAtMax ();
		}

		public void AddHearts(int num) {
			_profileGamePlayInfo.AddHearts (num);
		}

		public void RefillHearts() {
			_profileGamePlayInfo.RefillHearts ();
		}

		public bool ConsumeHeart() {
			return _profileGamePlayInfo.ConsumeHeart ();
		}

		public void Reset(){
			_profileGamePlayInfo.Reset ();
		}

		public void AddXP(int xpValue, out bool leveledUp) {
			_profileGamePlayInfo.AddXP (xpValue, out leveledUp);
		}

		public void UnBuyBroosterItem(int priceTier, BroosterInfo.EBroosterType broosterType) {
			_profileGamePlayInfo.UnBuyBroosterItem (priceTier, broosterType);
		}

		public bool BuyBroosterItem(int priceTier, BroosterInfo.EBroosterType broosterType) {
			return _profileGamePlayInfo.BuyBroosterItem (priceTier, broosterType);

		}

		public void SetBroosterReward(BroosterInfo.EBroosterType broosterType) {
			_profileGamePlayInfo.SetBroosterReward (broosterType);
		}

		public BroosterInfo.EBroosterType GetBroosterReward() {
			return _profileGamePlayInfo.GetBroosterReward ();
		}

		public void RecheckCoinsUsedForBrooster() {
			_profileGamePlayInfo.RecheckCoinsUsedForBrooster ();
		}

		public bool UpgradeScoreItem() {
			return _profileGamePlayInfo.UpgradeScoreItem ();
		}

		public bool UpgradeEnergy() {
			return _profileGamePlayInfo.UpgradeEnergy ();
		}

		public bool UpgradePowerUpTime() {
			return _profileGamePlayInfo.UpgradeTrickTime ();
		}

		public void SetBikeLevel(string frameKey, int level) {
			_profileGamePlayInfo.SetBikeLevel (frameKey, level);
		}

		public int GetBikeLevel(string frameKey) {
			return _profileGamePlayInfo.GetBikeLevel (frameKey);
		}

		public void OnActivatedBrooster(BroosterInfo.EBroosterType broosterType) {
			_profileGamePlayInfo.OnActivatedBrooster (broosterType);
		}

		public void OnFinishScoreSummary() {
			_profileGamePlayInfo.OnFinishScoreSummary ();
		}

		public void AddCoins(UInt32 nutCoin, UInt32 wrenchCoin) {
			_profileGamePlayInfo.AddCoins (nutCoin, wrenchCoin);
		}

		public void ConsumeCoins(UInt32 coinCount) {
			_profileGamePlayInfo.ConsumeCoins (coinCount);
		}

		public void ConsumeWrenches(UInt32 wrenchCoin) {
			_profileGamePlayInfo.ConsumeWrenches (wrenchCoin);
		}

		public void RenameCharacter(string currentName, string newName) {
			_profileCharacterInfo.RenameCharacter (currentName, newName);

		}

		public void DeleteCharacter(string name) {
			_profileCharacterInfo.DeleteCharacter (name);
		}

		/// <summary>
		/// Writes into an existing slot only; slotIdx must be below the number of slots in use, or
		/// the list indexer throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetTrickAtSlot(int slotIdx, ETrick trick) {
			_profileGamePlayInfo.m_usingTricks [slotIdx] = trick;
		}

		public void CreateCharacter(string character) {
			_profileCharacterInfo.CreateCharacter (character);
		}

		public bool HaveCharacter(string character) {
			return _profileCharacterInfo.HaveCharacter (character);
		}

		public void SelectCharacter(string character) {
			_profileCharacterInfo.SelectCharacter (character);
		}

		public Dictionary<EModelCategory, CustomSerializeInfo> GetCustomSerializeInfoDict(string character) {
			return _profileCharacterInfo.GetCustomSerializeInfoDict (character);
		}

		public void SetCustomSerializeInfoDict(string character, Dictionary<EModelCategory, CustomSerializeInfo> serializeInfo) {
			_profileCharacterInfo.SetCustomSerializeInfoDict (character, serializeInfo);
		}

		/// <summary>
		/// Built from Unity's persistent data folder plus a fixed file name, joined with '/'.
		/// </summary>
		public static string GetLocalProfileSavePath() {
			return UnityEngine.Application.persistentDataPath + Path.AltDirectorySeparatorChar + "localProfile.sav";
		}

		public void SaveProfile() {
			SaveProfile (_savePath);
		}

		/// <summary>
		/// Passes on the combined status of both halves, not this half's own arguments, so a
		/// listener sees the whole profile's state each time either half finishes.
		/// </summary>
		private void OnFinishLoadingCharInfo(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileCharacterInfo charInfo) {
			if (me_onFinishLoadProfileAWS != null) {
				me_onFinishLoadProfileAWS (error, m_awsDataStatus, m_loadingStatus, this);
			}
		}

		public void OnFinishedShowDailyBonus() {
			_profileGamePlayInfo.OnFinishedShowDailyBonus ();
		}

		/// <summary>
		/// Same forwarding as for the character half; with both halves requested, listeners get one
		/// call per finished half and can judge completion from m_awsDataStatus.
		/// </summary>
		private void OnFinishLoadingGamePlayInfo(string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfileGamePlayInfo gameplayInfo) {
			if (me_onFinishLoadProfileAWS != null) {
				me_onFinishLoadProfileAWS (error, m_awsDataStatus, m_loadingStatus, this);
			}
		}
		/// <summary>
		/// For ALL this returns the earlier of the two load start times, the age of the staler
		/// half; a character load started at t=5s and a gameplay load at t=2s give t=2s. Any other
		/// flag value gives DateTime.MinValue.
		/// </summary>
		public DateTime GetLoadTimestamp(EProfileAWSDataFlag dataFlag) {
			if (dataFlag == EProfileAWSDataFlag.ALL) {
				if (_profileCharacterInfo.m_loadingTimestamp < _profileGamePlayInfo.m_loadingTimestamp) {
					return _profileCharacterInfo.m_loadingTimestamp;
				} else {
					return _profileGamePlayInfo.m_loadingTimestamp;
				}
			} else if (dataFlag == EProfileAWSDataFlag.CHARACTER_INFO) {
				return _profileCharacterInfo.m_loadingTimestamp;
			} else if (dataFlag == EProfileAWSDataFlag.GAMEPLAY_INFO) {
				return _profileGamePlayInfo.m_loadingTimestamp;
			}
			return DateTime.MinValue;
		}

		public void SaveProfile(string path) {
            // A local file write happens only when no cloud user is loaded; only the signed-in
            // user's own profile goes to the backend, and a profile belonging to someone else is
            // not saved.
            if (_userID == null) {
                Serialize(path, this);
            } else {
                SaveProfileToAWS();
            }
		}

		private void SaveProfileToAWS() {
			if (_userID == _facebookManager.m_UserID) {
				_profileCharacterInfo.SaveCharacterToAWS();
				_profileGamePlayInfo.SaveGamePlayInfoAWS ();
			}
		}

		/// <summary>
		/// Setting _userID first makes later saves go to the backend even before responses arrive.
		/// dataFlag is tested bit by bit, so a combined flag loads both halves, while a half not
		/// requested keeps whatever it held.
		/// </summary>
		public void LoadProfileFromAWS(string userId, EProfileAWSDataFlag dataFlag, bool isForLocalPlayer) {
			_userID = userId;
			if ((dataFlag & EProfileAWSDataFlag.CHARACTER_INFO) > 0) {
				_profileCharacterInfo.LoadingCharacterFromAWS (userId);
			}
			if ((dataFlag & EProfileAWSDataFlag.GAMEPLAY_INFO) > 0) {
				_profileGamePlayInfo.LoadGamePlayInfoAWS (userId, isForLocalPlayer);
			}
		}

		/// <summary>
		/// Order matters: the user ID is cleared and both halves emptied before the local file is
		/// read, so local data replaces the cloud data, and listeners are told only after that
		/// reload.
		/// </summary>
		public void UnloadProfileFromAWS() {
			_userID = null;
			_profileCharacterInfo.UnloadCharacter ();
			_profileGamePlayInfo.UnloadGameplayInfo ();

			if (_savePath != null) {
				Deserialize ();
			}

			if (me_onUnloadedProfileAWS != null) {
				me_onUnloadedProfileAWS (this);
			}
		}

		public void PrintInfo() {
			UnityEngine.Debug.Log (string.Format ("Level = {0}\nXP = {1}\nCoins = {2}\nDiamond = {3}\nScoreLevel = {4}\nEnergyLevel = {5}\nPowerUpTime = {6}", m_currentLevel, m_currentXP, m_nutCoin, m_wrenchCoin, m_currentScoreLevel, m_currentEnergyLevel, m_currentTrickTimeLevel));
		}

		/// <summary>
		/// Builds a profile with defaults and reads the file only when it exists, so a first run
		/// gets a fresh profile without touching the disk.
		/// </summary>
		public static PlayerProfile Deserialize(string path, PlayerVirtualMoney money, PurchaseSerializeInfo purchaseSerializeInfo, Fenrivel.AWS.AWSElasticBeanStalk awsElasticBeanstalk, FacebookManager facebookManager) {
			PlayerProfile profile = new PlayerProfile (path, money, purchaseSerializeInfo, awsElasticBeanstalk, facebookManager);

			if (File.Exists (path) == false) {
				return profile;
			}
			profile.Deserialize ();

			return profile;
		}

		private void Deserialize() {
			Dictionary<string, object> jsonDict = null;
			// OpenOrCreate creates an empty file when none exists, as when UnloadProfileFromAWS
			// calls this without checking first.
			using (FileStream fs = new FileStream (_savePath, FileMode.OpenOrCreate)) {
				using (StreamReader sr = new StreamReader (fs)) {
					jsonDict = JsonReader.Deserialize (sr.ReadToEnd ()) as Dictionary<string, object>;
				}
			}
			// Anything that does not parse to a JSON object is treated as empty, so both sections
			// are skipped and the halves keep their current state.
			if (jsonDict == null) {
				jsonDict = new Dictionary<string, object> ();
			}

			if (jsonDict.ContainsKey ("GamePlayInfo") && jsonDict ["GamePlayInfo"] is Dictionary<string, object>) {
				_profileGamePlayInfo.DeserializeJson (jsonDict ["GamePlayInfo"] as Dictionary<string, object>);
			} 

			if (jsonDict.ContainsKey ("CharacterInfo") && jsonDict ["CharacterInfo"] is Dictionary<string, object>) {
				_profileCharacterInfo.DeserializeJson (jsonDict ["CharacterInfo"] as Dictionary<string, object>);
			}

			// A missing timestamp counts as now; a present but unparseable one leaves
			// DateTime.MinValue, which TryParse sets on failure.
			DateTime lastLoginDateTime = DateTime.Now;
			if (jsonDict.ContainsKey ("LastLoginTimestamp")) {
				string lastLoginDateTimeStr = Convert.ToString (jsonDict ["LastLoginTimestamp"]);
				DateTime.TryParse (lastLoginDateTimeStr, out lastLoginDateTime);
			}
			SetLastLoginInfo (lastLoginDateTime);
		}

		public static void Serialize(string path, PlayerProfile profile) {
			// With no characters nothing is written and any existing file is kept; the character
			// half becomes empty when UnloadProfileFromAWS runs with a null save path.
			if (profile.m_characterCount == 0) {
				return;
			}

			Dictionary<string, object> jsonDict = new Dictionary<string, object> ();
			jsonDict.Add ("GamePlayInfo", profile._profileGamePlayInfo.SerializeJson ());
			jsonDict.Add ("CharacterInfo", profile._profileCharacterInfo.SerializeJson ());
			// The session start time is stored here, and Deserialize hands it to SetLastLoginInfo
			// on the next run.
			jsonDict.Add ("LastLoginTimestamp", profile.m_newLoginDateTime);

			// FileMode.Create truncates any old file, so the whole profile is rewritten on each
			// save.
			using (FileStream fs = new FileStream (path, FileMode.Create)) {
				using (StreamWriter sw = new StreamWriter (fs)) {
					sw.WriteLine (JsonWriter.Serialize(jsonDict));
				}
			}
			UnityEngine.Debug.Log ("Serialize player profile to " + path);
		}
	}
}
