/*
 * Keeps one player's saved gameplay state in memory: level and XP, stat upgrade levels, bike
 * levels, hearts, trick slots and boost selections. It syncs this state through
 * AWSElasticBeanStalk API calls. Coin balances live in the shared PlayerVirtualMoney object, and
 * boost purchases only reserve coins in _pendingTransactionNutCoin, which m_nutCoin subtracts for
 * spending checks. LoadGamePlayInfoAWS sends a request, and OnGetGamePlayInfo then resets the
 * state, fills it through DeserializeJson and raises the load event. SaveGamePlayInfoAWS posts
 * SerializeJson's output and reports the result through the save event, while OnFinishScoreSummary
 * clears boost state after a run.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Brooster;
using Fenrivel.AWS;
using Fenrivel.Trick;
using System;
using Fenrivel.Facebook;
using Fenrivel.IGP.VirtualEconomic;
using EBroosterType = Fenrivel.Brooster.BroosterInfo.EBroosterType;

namespace Fenrivel.BikePlayer.Profile {
    public class PlayerProfileGamePlayInfo {

        #region EVENT_DELEGATE
        /// <summary>
        /// Raised by OnGetGamePlayInfo after every load response, success or error. It passes the
        /// error text, the data and loading flags, and this object.
        /// </summary>
        public event OnFinishLoadGamePlayInfo me_onFinishLoadingGamePlayInfo;
        /// <summary>
        /// Raised after each save response, with null on success or a composed error string.
        /// </summary>
        public event OnFinishSaveGameplayInfo me_onFinishSaveGamePlayInfo;
        #endregion

        #region MEMBER_DATA
        /// <summary>
        /// Hearts regenerate one per HEART_WAITING_TIME_IN_MINUTES up to this cap. AddHearts and
        /// SetHeartInfo can push the count above it.
        /// </summary>
        private readonly int HEART_MAXIMUM = 5;
        private readonly float HEART_WAITING_TIME_IN_MINUTES = 5f;

        // Bike upgrade Dict{ Key: BikeType, Value: BikeLeveL }
        private Dictionary<string, int> _bikeLevelDict;
        public Dictionary<string, int> m_loginBonusDict; //temp copy for display loging bonus animation
        /// <summary>
        /// Time when the next heart is due. It may lie in the past while hearts are full;
        /// ConsumeHeart restarts it in that case.
        /// </summary>
        private DateTime _nextHeartGenerateTimestamp;
        /// <summary>
        /// Boosts used in the current run. They stop counting as available until
        /// OnFinishScoreSummary clears the set.
        /// </summary>
        private HashSet<EBroosterType> _activatedBroosters;
        private List<ETrick> _usingTricks;
        private List<ETrick> _ownTricks;

        // Brooster data
        private HashSet<EBroosterType> _selectedBroosters; // consider coins in pendingtransactionNutCoin
        /// <summary>
        /// A single boost granted as an ad reward, usable without a reservation. It is reset to
        /// EBT_NONE after it has been used in a run.
        /// </summary>
        private EBroosterType _rewardBrooster;

        // Token related data
        private int _heartCount;
        /// <summary>
        /// Coins reserved by BuyBroosterItem but not yet taken from the wallet. This amount is
        /// never saved.
        /// </summary>
        private uint _pendingTransactionNutCoin;

        /// <summary>
        /// Holds both wallet balances; the coin properties here read and write through it.
        /// </summary>
        private PlayerVirtualMoney _playerMoney;
        private PurchaseSerializeInfo _purchaseSerializeInfo;
        private AWSElasticBeanStalk _awsElasticBeanStalk;
        private FacebookManager _facebookManager;

        // Login Bonus type
        public string m_loginBonusType {get;private set;}

        #endregion

        /// <summary>
        /// Starts a fresh profile at level 1 with full hearts, zero coins, no data flag and two
        /// default trick slots. The wallet is zeroed through the private setters.
        /// </summary>
        public PlayerProfileGamePlayInfo(PlayerVirtualMoney playerMoney, PurchaseSerializeInfo purchaseSerializeInfo, AWSElasticBeanStalk awsElasticBeanStalk, FacebookManager facebookManager)
        {
            _playerMoney = playerMoney;
            _awsElasticBeanStalk = awsElasticBeanStalk;
            _facebookManager = facebookManager;
            _bikeLevelDict = new Dictionary<string, int>();
            _selectedBroosters = new HashSet<EBroosterType>();
            _activatedBroosters = new HashSet<EBroosterType>();
            _purchaseSerializeInfo = purchaseSerializeInfo;
            m_loginBonusDict = new Dictionary<string, int>();
            _usingTricks = new List<ETrick>();
            _ownTricks = new List<ETrick>();
            _nextHeartGenerateTimestamp = DateTime.Now;
            _pendingTransactionNutCoin = 0;
            _heartCount = HEART_MAXIMUM;
            m_awsDataStatus = EProfileAWSDataFlag.NONE;
            m_loadingStatus = EProfileLoadingFlag.NO_LOADING;
            m_currentLevel = 1;
            m_currentScoreLevel = 1;
            m_currentEnergyLevel = 1;
            m_currentTrickTimeLevel = 1;
            _usingTricks.Add(ETrick.TRICK6);
            _usingTricks.Add(ETrick.TRICK7);
            m_currentXP = 0;
            m_nutCoin = 0;
            m_wrenchCoin = 0;
            m_loadingTimestamp = DateTime.MinValue;
        }


        #region GET_SET
        public DateTime m_nextHeartGenerateTimestamp { get { return _nextHeartGenerateTimestamp; } }
        /// <summary>
        /// Returns zero once the due time has passed, so the result is never negative.
        /// </summary>
        public TimeSpan m_timeLeftTillNextHeart
        {
            get
            {
                int greatThan = _nextHeartGenerateTimestamp.CompareTo(DateTime.Now);
                if (greatThan < 0)
                {
                    return new TimeSpan(0, 0, 0, 0);
                }
                else
                {
                    return _nextHeartGenerateTimestamp - DateTime.Now;
                }
            }
        }
        /// <summary>
        /// These return the live collections, so changes made by callers affect this profile
        /// directly.
        /// </summary>
        public HashSet<EBroosterType> m_activatedBroosters { get { return _activatedBroosters; } }
        public List<ETrick> m_usingTricks { get { return _usingTricks; } }
        public List<ETrick> m_ownTricks { get { return _ownTricks; } }
        public HashSet<EBroosterType> m_usingBroosters { get { return _selectedBroosters; } }
        public int m_heartCount { get { return _heartCount; } }

        // GETTER AND SETTER
        public int m_currentLevel { get; private set; }

        public int m_currentXP { get; private set; }

        public int m_currentScoreLevel { get; private set; }

        public int m_currentTrickTimeLevel { get; private set; }

        public int m_currentEnergyLevel { get; private set; }

        /// <summary>
        /// Returns the whole wallet with reservations included; this is the value SerializeJson
        /// saves.
        /// </summary>
        public uint m_nutCoinWithoutPendingTransaction
        {
            get
            {
                return _playerMoney.m_playerNutCoin;
            }
        }
        /// <summary>
        /// Spendable balance after boost reservations, e.g. 1000 held minus 300 pending gives 700.
        /// It returns zero when the pending amount exceeds the wallet; RecheckCoinsUsedForBrooster
        /// resets the reservation when it does.
        /// </summary>
        public uint m_nutCoin
        {
            get
            {
                if (_playerMoney.m_playerNutCoin < _pendingTransactionNutCoin)
                {
                    return 0;
                }
                return _playerMoney.m_playerNutCoin - _pendingTransactionNutCoin;
            }
            // Writes the whole wallet and ignores any reservations.
            private set
            {
                _playerMoney.m_playerNutCoin = value;
            }
        }

        public string m_userId { get; private set; }

        public uint m_wrenchCoin
        {
            get { return _playerMoney.m_playerWrenchCoin; }
            private set { _playerMoney.m_playerWrenchCoin = value; }
        }

        public EProfileAWSDataFlag m_awsDataStatus { get; private set; }

        public EProfileLoadingFlag m_loadingStatus { get; private set; }

        public DateTime m_loadingTimestamp { get; private set; }

        #endregion

        /// <summary>
        /// Sets both values exactly as given, with no cap on the count.
        /// </summary>
        public void SetHeartInfo(int heartCount, DateTime nextHeartDateTime)
        {
            _heartCount = heartCount;
            _nextHeartGenerateTimestamp = nextHeartDateTime;
        }

        /// <summary>
        /// A boost is usable if it was selected or granted as the ad reward, and has not already
        /// been activated in this run.
        /// </summary>
        public bool IsBroosterAvailable(EBroosterType brooster)
        {
            return (_selectedBroosters.Contains(brooster) || _rewardBrooster == brooster) && !_activatedBroosters.Contains(brooster);
        }

        public bool IsBroosterAdReward(EBroosterType broosterType)
        {
            return _rewardBrooster == broosterType;
        }

        public bool IsBroosterUserSelected(EBroosterType brooster)
        {
            return _selectedBroosters.Contains(brooster);
        }

        public bool IsBroosterActivated(EBroosterType brooster)
        {
            return _activatedBroosters.Contains(brooster);
        }

        public bool IsHeartAtMax()
        {
            return m_heartCount >= HEART_MAXIMUM;
        }

        /// <summary>
        /// There is no cap here, so the count may go above HEART_MAXIMUM.
        /// </summary>
        public void AddHearts(int num)
        {
            _heartCount += num;
        }

        /// <summary>
        /// Credits one heart per elapsed interval. Example: with 2 hearts and a due time 12 minutes
        /// ago, the due time steps to 7 and then 2 minutes ago, then to 3 minutes ahead, giving 5
        /// hearts with the next due in 3 minutes. With 4 hearts, the loop stops after one step at
        /// the cap and leaves the due time 7 minutes in the past.
        /// </summary>
        public void RefillHearts()
        {
            int numHeartToAdd = 0;
            while(DateTime.Now > _nextHeartGenerateTimestamp && 
					(numHeartToAdd + m_heartCount) < HEART_MAXIMUM)
			{
				_nextHeartGenerateTimestamp = _nextHeartGenerateTimestamp.AddMinutes(HEART_WAITING_TIME_IN_MINUTES);
				numHeartToAdd++;
			}
			_heartCount += numHeartToAdd;
            // Restarts the timer only when hearts are below the cap and the due time has passed.
            SetNewHeartTime();
        }

        /// <summary>
        /// Returns false and changes nothing when no hearts are left.
        /// </summary>
        public bool ConsumeHeart()
        {
            if (_heartCount <= 0)
            {
                return false;
            }

            _heartCount--;

            // A countdown that is already running is kept. An elapsed one, including the stale
            // time left while hearts were full, restarts at now plus 5 minutes.
            SetNewHeartTime();

            return true;
        }

        void SetNewHeartTime()
        {
            if(!IsHeartAtMax())
            {
                if (m_timeLeftTillNextHeart.TotalSeconds <= 0)
                {
                    _nextHeartGenerateTimestamp = DateTime.Now.AddMinutes(HEART_WAITING_TIME_IN_MINUTES);
                }
            }
        }

        /// <summary>
        /// Puts level, XP, stat levels, both wallet balances, the boost sets and hearts back to
        /// their defaults. Bike levels, tricks, login bonus data, the coin reservation and the ad
        /// reward boost are kept.
        /// </summary>
        public void Reset()
        {
            m_currentXP = 0;
            m_currentLevel = 1;
            m_currentEnergyLevel = 1;
            m_currentTrickTimeLevel = 1;
            m_currentScoreLevel = 1;
            _playerMoney.m_playerNutCoin = 0;
            _playerMoney.m_playerWrenchCoin = 0;
            _activatedBroosters.Clear();
            _selectedBroosters.Clear();
            _heartCount = HEART_MAXIMUM;
        }
        public void UnloadGameplayInfo()
        {
            m_userId = null;
            Reset();
        }
        

        /// <summary>
        /// XP is held per level, and the overflow past each threshold carries into the next.
        /// Example: at level 1 with 0 XP, adding 1000 passes the 900 threshold, giving level 2 with
        /// 100 XP; 1700 is then still needed, so the loop ends. An exact hit leaves 0 XP at the new
        /// level.
        /// </summary>
        public void AddXP(int xpValue, out bool leveledUp)
        {
            m_currentXP += xpValue;
            leveledUp = false;
            int leftToNextLevelXP = -1;
            while (leftToNextLevelXP < 0)
            {
                leftToNextLevelXP = PlayerProgressionInfo.GetXPLeftToNextLevel(m_currentLevel, m_currentXP);
                if (leftToNextLevelXP <= 0)
                {
                    m_currentLevel += 1;
                    m_currentXP = Mathf.Abs(leftToNextLevelXP);
                    leveledUp = true;
                }
            }
        }

        /// <summary>
        /// Releases the reservation made by BuyBroosterItem, stopping at zero, then logs an
        /// analytics event and drops the selection. The price tier must match the one used to buy
        /// for the reservation to balance.
        /// </summary>
        public void UnBuyBroosterItem(int priceTier, EBroosterType broosterType)
        {
            uint nutsPrice = VirtualEconomicManager.GetNutsPrice(priceTier);
            if (_pendingTransactionNutCoin >= nutsPrice)
            {
                _pendingTransactionNutCoin -= nutsPrice;
            }
            else
            {
                _pendingTransactionNutCoin = 0;
            }
            GA.API.Design.NewEvent("BoostUnCheck:" + broosterType);
            _selectedBroosters.Remove(broosterType);
        }

        /// <summary>
        /// Checks the spendable balance rather than the wallet, so earlier reservations count
        /// against it, and refuses a boost that is already selected. A successful call only
        /// reserves the price; the wallet is unchanged.
        /// </summary>
        public bool BuyBroosterItem(int priceTier, EBroosterType broosterType)
        {
            uint nutsPrice = VirtualEconomicManager.GetNutsPrice(priceTier);
            if (m_nutCoin < nutsPrice)
            {
                return false;
            }

            if (_selectedBroosters.Contains(broosterType))
            {
                return false;
            }

            GA.API.Design.NewEvent("BoostCheck:" + broosterType);
            _pendingTransactionNutCoin += nutsPrice;
            _selectedBroosters.Add(broosterType);

            return true;
        }

        public void SetBroosterReward(EBroosterType broosterType)
        {
            _rewardBrooster = broosterType;
        }

        public EBroosterType GetBroosterReward()
        {
            return _rewardBrooster;
        }

        /// <summary>
        /// If the wallet has dropped below the total reserved, all selections are cancelled
        /// together with the reservation.
        /// </summary>
        public void RecheckCoinsUsedForBrooster()
        {
            if (m_nutCoinWithoutPendingTransaction < _pendingTransactionNutCoin)
            {
                _selectedBroosters.Clear();
                _pendingTransactionNutCoin = 0;
            }
        }

        /// <summary>
        /// The cost is the price of the next level, for example 800 going from level 1 to 2. It is
        /// checked against the spendable balance but taken from the wallet, and purchase and level
        /// analytics events are sent.
        /// </summary>
        public bool UpgradeScoreItem()
        {
            int upgradeCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(m_currentScoreLevel + 1);
            if (upgradeCost <= m_nutCoin)
            {
                ConsumeCoins((uint)upgradeCost);
                m_currentScoreLevel++;
                GA.API.Business.NewEvent("Purchase:UpgradeScore", "Coin", upgradeCost);
                GA.API.Design.NewEvent("ScoreLevel:" + m_currentScoreLevel);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule as UpgradeScoreItem, applied to the energy level.
        /// </summary>
        public bool UpgradeEnergy()
        {
            int upgradeCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(m_currentEnergyLevel + 1);
            if (upgradeCost <= m_nutCoin)
            {
                ConsumeCoins((uint)upgradeCost);
                m_currentEnergyLevel++;
                GA.API.Business.NewEvent("Purchase:UpgradeEnergy", "Coin", upgradeCost);
                GA.API.Design.NewEvent("EnergyLevel:" + m_currentEnergyLevel);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule again for trick time, but sends no analytics events.
        /// </summary>
        public bool UpgradeTrickTime()
        {
            int upgradeCost = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(m_currentTrickTimeLevel + 1);
            if (upgradeCost <= m_nutCoin)
            {
                ConsumeCoins((uint)upgradeCost);
                m_currentTrickTimeLevel++;
                return true;
            }
            return false;
        }

        public void SetBikeLevel(string frameKey, int level)
        {
            _bikeLevelDict[frameKey] = level;
        }

        /// <summary>
        /// An unknown frame key is stored as 0, so it is included in the next SerializeJson.
        /// </summary>
        public int GetBikeLevel(string frameKey)
        {
            if (!_bikeLevelDict.ContainsKey(frameKey))
            {
                _bikeLevelDict[frameKey] = 0;
                return 0;
            }
            return _bikeLevelDict[frameKey];
        }

        /// <summary>
        /// Marks the boost as used for this run, after which IsBroosterAvailable returns false for
        /// it.
        /// </summary>
        public void OnActivatedBrooster(EBroosterType broosterType)
        {
            _activatedBroosters.Add(broosterType);
        }

        public void OnFinishedShowDailyBonus()
        {
			m_loginBonusDict.Clear ();
            m_loginBonusType = string.Empty;
        }

        /// <summary>
        /// Ends a run: it revalidates reservations, drops the ad reward if that boost was used, and
        /// clears activations. Selections and their reservation are kept.
        /// </summary>
        public void OnFinishScoreSummary()
        {
            RecheckCoinsUsedForBrooster();
            if(_activatedBroosters.Contains(_rewardBrooster))
            {
                _rewardBrooster = EBroosterType.EBT_NONE;
            }
            _activatedBroosters.Clear();
        }

        public void AddCoins(uint nutCoin, uint wrenchCoin)
        {
            _playerMoney.m_playerNutCoin += nutCoin;
            _playerMoney.m_playerWrenchCoin += wrenchCoin;
        }

        /// <summary>
        /// Clamps the wallet at zero instead of failing when it is short; reservations are ignored.
        /// </summary>
        public void ConsumeCoins(uint coinCount)
        {
            if (_playerMoney.m_playerNutCoin < coinCount)
            {
                _playerMoney.m_playerNutCoin = 0;
            }
            else
            {
                _playerMoney.m_playerNutCoin -= coinCount;
            }
        }

        public bool ConsumeWrenches(uint wrenchCoin)
        {
            // Clamps at zero in the same way as ConsumeCoins.
            if (_playerMoney.m_playerWrenchCoin < wrenchCoin)
            {
                _playerMoney.m_playerWrenchCoin = 0;
            }
            else
            {
                _playerMoney.m_playerWrenchCoin -= wrenchCoin;
            }

            return false;
        }

        #region AWS_COMMUNICATION_FUNCTION
        private void OnGetGamePlayInfo(AWSElasticReponse res)
        {
            // Reset runs first, so fields missing from the response keep their defaults. A failed
            // load leaves a reset profile, with the data flag still NONE as set by
            // LoadGamePlayInfoAWS.
            Reset();

            this.m_loadingStatus = EProfileLoadingFlag.NO_LOADING;

            // Only an empty error counts as success, and the data flag is set before the JSON is
            // parsed.
            if(string.IsNullOrEmpty(res.m_error))
            {
                this.m_awsDataStatus = EProfileAWSDataFlag.GAMEPLAY_INFO;
                Dictionary<string, object> jsonDict = JsonFx.Json.JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
                DeserializeJson(jsonDict);
            }

            if (me_onFinishLoadingGamePlayInfo != null)
            {
                me_onFinishLoadingGamePlayInfo(res.m_error,this.m_awsDataStatus, this.m_loadingStatus, this);
            }
        }

        private void OnFinishSaveGamePlayInfo(AWSElasticReponse res)
        {
            if(me_onFinishSaveGamePlayInfo != null)
            {
                string error = null;
                // The error text is null on success. When a code is given it is "ERR-CODE:" plus
                // the code, with the message appended if there is one; otherwise it is a generic
                // text. Nothing is built when no listener is attached.
                if (string.IsNullOrEmpty(res.m_error))
                {
                    error = null;
                }
                else if (res.m_errCode != null)
                {
                    error = "ERR-CODE:" + res.m_errCode;
                    if (res.m_errMsg != null)
                    {
                        error += ", ERR-MSG:" + res.m_errMsg;
                    }
                }
                else
                {
                    error = "Undertermine Error";
                }
                me_onFinishSaveGamePlayInfo(error);
            }
        }
        #endregion

        // * if isForLocalPlayer, it will call the login API function
        // * else will call the getPlayerProfile API function
        public void LoadGamePlayInfoAWS(string userId, bool isForLocalPlayer)
        {
            // The timestamp and flags mark a request in flight. The Facebook id and token identify
            // the caller, while profile_id selects whose data to load.
            this.m_userId = userId;
            this.m_loadingTimestamp = DateTime.Now;
            this.m_loadingStatus = EProfileLoadingFlag.LOADING_GAMEPLAY_INFO;
            this.m_awsDataStatus = EProfileAWSDataFlag.NONE;
            Dictionary<string, string> reqParam = new Dictionary<string, string>();
            reqParam["user_id"] = _facebookManager.m_UserID;
            reqParam["access_token"] = _facebookManager.m_AccessToken;
			reqParam["profile_id"] = m_userId;
			if(isForLocalPlayer)
			{
				_awsElasticBeanStalk.API("/login", reqParam, OnGetGamePlayInfo);
			}
			else
			{
				_awsElasticBeanStalk.API ("/getPlayerProfile", reqParam, OnGetGamePlayInfo);
			}
        }

        // Call save API only if user_id are the same as login one
        public void SaveGamePlayInfoAWS()
        {
            if (_facebookManager.m_UserID == m_userId)
            {
                Dictionary<string, string> reqParam = new Dictionary<string, string>();
                reqParam["user_id"] = m_userId;
                reqParam["access_token"] = _facebookManager.m_AccessToken;
                Dictionary<string, object> serializationJsonDict = SerializeJson();
                _awsElasticBeanStalk.API("/savePlayerProfile", reqParam, serializationJsonDict, OnFinishSaveGamePlayInfo);
            }
        }

        /// <summary>
        /// Coins are saved from the wallet without subtracting reservations. The heart due time is
        /// stored in UTC with milliseconds and a Z suffix. The bike dictionary and trick lists are
        /// added by reference, not copied.
        /// </summary>
        public Dictionary<string, object> SerializeJson()
        {
            Dictionary<string, object> outputDict = new Dictionary<string, object>();

            outputDict.Add("BikeLevelList",_bikeLevelDict);
            outputDict.Add("Level", m_currentLevel);
            outputDict.Add("XP", m_currentXP);
            outputDict.Add("Coin", m_nutCoinWithoutPendingTransaction);
            outputDict.Add("Diamond", m_wrenchCoin);

            outputDict.Add("ScoreLevel", m_currentScoreLevel);
            outputDict.Add("HealthLevel", m_currentEnergyLevel);
            outputDict.Add("TrickTimeLevel", m_currentTrickTimeLevel);
            outputDict.Add("HeartCount", m_heartCount);
            outputDict.Add("NextHeartTimestamp", m_nextHeartGenerateTimestamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            outputDict.Add("PurchaseInfo", _purchaseSerializeInfo.SerializeJson());
            outputDict.Add("TrickSlots", _usingTricks);
            outputDict.Add("OwnTricks", _ownTricks);
            if(_facebookManager!=null)
            outputDict.Add("ProfileName", _facebookManager.m_userProfileName);

            return outputDict;
        }

        /// <summary>
        /// Every key is optional, and a missing key leaves the current value in place. Player and
        /// stat levels are raised to at least 1, while XP is taken as is.
        /// </summary>
        public void DeserializeJson(Dictionary<string, object> jsonDict)
        {
            if (jsonDict.ContainsKey("BikeLevelList"))
            {
                Dictionary<string, object> bikeLevelJsonDict = jsonDict["BikeLevelList"] as Dictionary<string, object>;
                foreach (var keyValuePair in bikeLevelJsonDict)
                {
                    int level = System.Convert.ToInt32(keyValuePair.Value);
                    this.SetBikeLevel(keyValuePair.Key, level);
                }
            }
            if (jsonDict.ContainsKey("Level"))
            {
                int level = System.Convert.ToInt32(jsonDict["Level"]);
                m_currentLevel = Math.Max(level, 1);
            }
            if (jsonDict.ContainsKey("ScoreLevel"))
            {
                int level = System.Convert.ToInt32(jsonDict["ScoreLevel"]);
                m_currentScoreLevel = Math.Max(level, 1);
            }
            if (jsonDict.ContainsKey("HealthLevel"))
            {
                int level = System.Convert.ToInt32(jsonDict["HealthLevel"]);
                m_currentEnergyLevel = Math.Max(level, 1);
            }
            if (jsonDict.ContainsKey("TrickTimeLevel"))
            {
                int level = System.Convert.ToInt32(jsonDict["TrickTimeLevel"]);
                m_currentTrickTimeLevel = Math.Max(level, 1);
            }
            if (jsonDict.ContainsKey("XP"))
            {
                int xp = System.Convert.ToInt32(jsonDict["XP"]);
                m_currentXP = xp;
            }
            if (jsonDict.ContainsKey("Coin"))
            {
                m_nutCoin = Convert.ToUInt32(jsonDict["Coin"]);
            }
            if (jsonDict.ContainsKey("Diamond"))
            {
                m_wrenchCoin = Convert.ToUInt32(jsonDict["Diamond"]);
            }

            // A missing timestamp means the next heart is due now. A timestamp that is present but
            // cannot be parsed leaves DateTime.MinValue from TryParse, which counts as long past.
            // A "Z" string is read back as local time.
            DateTime heartGenerateTimestamp = DateTime.Now;
            if (jsonDict.ContainsKey("NextHeartTimestamp"))
            {
                string heartDateTimeStr = System.Convert.ToString(jsonDict["NextHeartTimestamp"]);
                DateTime.TryParse(heartDateTimeStr, out heartGenerateTimestamp);
            }

            // A missing count gives 0 hearts rather than the maximum; RefillHearts can restore
            // them from the timestamp.
            int heartCount = 0;
            if (jsonDict.ContainsKey("HeartCount"))
            {
                heartCount = System.Convert.ToInt32(jsonDict["HeartCount"]);
            }
			
			// The "type" entry sets the bonus type. Every other entry is an amount added to
			// m_loginBonusDict, which is kept for display until OnFinishedShowDailyBonus clears
			// it.
			if (jsonDict.ContainsKey("LoginBonus"))
			{
				Dictionary<string, object> bonusJsonDict = jsonDict["LoginBonus"] as Dictionary<string, object>;
				foreach (var keyValuePair in bonusJsonDict)
				{
					if(keyValuePair.Key == "type")
                    {
                        m_loginBonusType = Convert.ToString(keyValuePair.Value);
                    }
                    else
                    {
					    this.m_loginBonusDict.Add (keyValuePair.Key, System.Convert.ToInt32 (keyValuePair.Value));
                    }
				}
			}

            SetHeartInfo(heartCount, heartGenerateTimestamp);

            // Get PurchaseLevel and PurchaseHistory
            if (jsonDict.ContainsKey("PurchaseInfo") && jsonDict["PurchaseInfo"] is Dictionary<string, object>)
            {
                _purchaseSerializeInfo.DeserializeJson(jsonDict["PurchaseInfo"] as Dictionary<string, object>);
            }

            // The slots change only if the value is a string array with at least two names. Any
            // extra names are ignored, and Enum.Parse throws on an unknown name.
            if (jsonDict.ContainsKey("TrickSlots") && jsonDict["TrickSlots"] is string[])
            {
                string[] trickSlots = jsonDict["TrickSlots"] as string[];
                if (trickSlots != null && trickSlots.Length >= 2)
                {
                    _usingTricks.Clear();
                    _usingTricks.Add((ETrick)Enum.Parse(typeof(ETrick), trickSlots[0]));
                    _usingTricks.Add((ETrick)Enum.Parse(typeof(ETrick), trickSlots[1]));
                }
            }

            // The owned list is replaced as a whole whenever the value is a string array, even an
            // empty one.
            if (jsonDict.ContainsKey("OwnTricks") && jsonDict["OwnTricks"] is string[])
            {
                _ownTricks.Clear();
                string[] ownTricks = jsonDict["OwnTricks"] as string[];
                if (ownTricks != null)
                {
                    for (int i = 0; i < ownTricks.Length; ++i)
                    {
                        _ownTricks.Add((ETrick)Enum.Parse(typeof(ETrick), ownTricks[i]));
                    }
                }
            }

        }

    }
}
