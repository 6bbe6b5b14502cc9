/*
 * Holds the player's two currency counters and keeps a cache of player profiles keyed by user id,
 * loading them from the AWS backend on demand. The ProfileManager constructor reads the local
 * profile from disk. On a Facebook login that profile is registered under the logged-in user id
 * and fully loaded, and logout removes it again. GetOrLoadProfile creates other profiles and
 * reloads cached ones when the requested data is missing or stale. A set of user ids tracks loads
 * in flight: an id is added when its load starts and removed when the profile's finish event
 * reaches OnFinishLoadProfile, which then raises me_onFinishLoadingEachProfile.
 */
using System;
using System.Collections.Generic;
using Fenrivel.Facebook;

namespace Fenrivel.BikePlayer.Profile
{
    /// <summary>
    /// This call centralizes all the player gems in application 
    /// </summary>
    public class PlayerVirtualMoney
    {
        public uint m_playerNutCoin;
        public uint m_playerWrenchCoin;

        public PlayerVirtualMoney(uint nutCoin, uint wrenchCoin)
        {
            m_playerNutCoin = nutCoin;
            m_playerWrenchCoin = wrenchCoin;
        }
    }

    /// <summary>
    /// When client want to load player profile, it call to ProfileManager
    /// Profile manager is the class that manage all the profile. Profile includes:
    /// 1. Player Local Profile.
    /// 
    /// It is responsible for loading playerprofile		
    /// </summary>
    public class ProfileManager
    {
        /// <summary>
        /// Cache of profiles keyed by user id; the local profile appears here only while a Facebook
        /// user is logged in.
        /// </summary>
        private Dictionary<string,PlayerProfile> _profileDict;
        private Action<string> _onFinishLoadAllProfile;
        private Dictionary<string, OnFinishLoadProfileAWS> _callBackDict;
        /// <summary>
        /// User ids whose AWS load has started and not yet reported back;
        /// m_isThereAnyProfileLoading is true while it is non-empty.
        /// </summary>
        private HashSet<string> _toLoadProfile;

        private PlayerVirtualMoney _appVirtualMoney;
        private FacebookManager _facebookManager;
        private Fenrivel.AWS.AWSElasticBeanStalk _awsElasticBeanstalk;
        Fenrivel.Utility.MonoCallback _monoCallback;

        PlayerProfile _localProfile;

        public ProfileManager(PlayerVirtualMoney appVirutalmoney, IGP.VirtualEconomic.PurchaseSerializeInfo purchaseSerializeInfo, FacebookManager facebookManager, Fenrivel.AWS.AWSElasticBeanStalk awsElasticBeanStalk, Fenrivel.Utility.MonoCallback monoCallback)
        {
            _appVirtualMoney = appVirutalmoney;
            _facebookManager = facebookManager;
            _awsElasticBeanstalk = awsElasticBeanStalk;

            _facebookManager.me_onFacebookLogin += OnFacebookLogin; 
            _facebookManager.me_onLogout += OnFacebookLogout;
            
            _localProfile = PlayerProfile.Deserialize(PlayerProfile.GetLocalProfileSavePath(), _appVirtualMoney, purchaseSerializeInfo, awsElasticBeanStalk, _facebookManager);
        
            _toLoadProfile = new HashSet<string>();
            _profileDict = new Dictionary<string, PlayerProfile>();
        }
		
		public event OnFinishLoadProfileAWS me_onFinishLoadingEachProfile;

        public PlayerProfile m_ownerProfile
        {
            get
            {
                return _localProfile;
            }
        }

        public bool m_isThereAnyProfileLoading
        {
            get
            {
                return _toLoadProfile.Count > 0;
            }
        }
		
		void OnFinishLoadProfile (string error, EProfileAWSDataFlag dataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile)
		{
			// Clears the in-flight mark before forwarding, so handlers already see
			// m_isThereAnyProfileLoading updated for this profile.
			_toLoadProfile.Remove(playerProfile.m_userID);
			if(me_onFinishLoadingEachProfile != null)
			{
				me_onFinishLoadingEachProfile(error, dataStatus, loadingStatus, playerProfile);
			}
		}

        void OnFacebookLogin(ELoginResult loginResult, FBResult fbResult)
        {
            if (string.IsNullOrEmpty(fbResult.Error) && _facebookManager.m_isLogin)
            {
                UnityEngine.Debug.Log("Load Owner Profile : " + _facebookManager.m_UserID);
                // Indexer assignment replaces an existing entry, where Add would throw on the
                // repeated key.
                if (_profileDict.ContainsKey(_facebookManager.m_UserID))
                {
                    _profileDict[_facebookManager.m_UserID] = _localProfile;
                }
                else
                {
                    _profileDict.Add(_facebookManager.m_UserID, _localProfile);
                }

                _localProfile.me_onFinishLoadProfileAWS += OnFinishLoadProfile;
                _localProfile.LoadProfileFromAWS(_facebookManager.m_UserID, EProfileAWSDataFlag.ALL, true);
                _toLoadProfile.Add(_facebookManager.m_UserID);
            }
        }

        void OnFacebookLogout()
        {
            UnityEngine.Debug.Log("Unload Owner Profile : " + _localProfile.m_userID);
            _toLoadProfile.Remove(_localProfile.m_userID);
            _profileDict.Remove(_localProfile.m_userID);
            _localProfile.UnloadProfileFromAWS();
        }

        public PlayerProfile GetOrLoadProfile(string userId, EProfileAWSDataFlag dataFlag, int scheduleTimeLength)
        {
            PlayerProfile playerProfile;
            if (_profileDict.TryGetValue(userId, out playerProfile))
            {
                // Reloads when none of the requested flag bits are loaded, or when their load time
                // is older than scheduleTimeLength seconds: loaded 90 s ago with a length of 60,
                // it reloads; loaded 30 s ago, it returns the cached profile as is.
                if ((playerProfile.m_awsDataStatus & dataFlag) == 0 || (DateTime.Now - playerProfile.GetLoadTimestamp(dataFlag)).TotalSeconds > scheduleTimeLength)
                {
                    _toLoadProfile.Add(userId);
                    playerProfile.LoadProfileFromAWS(userId, dataFlag, false);
                }
            }
            else
            {
                // New profiles start with zero currency and default purchase info.
                playerProfile = new PlayerProfile(null, new PlayerVirtualMoney(0, 0), new global::Fenrivel.IGP.VirtualEconomic.PurchaseSerializeInfo(), _awsElasticBeanstalk, _facebookManager);
                _toLoadProfile.Add(userId);
                playerProfile.LoadProfileFromAWS(userId, dataFlag, false);
                playerProfile.me_onFinishLoadProfileAWS += OnFinishLoadProfile;
                _profileDict.Add(userId, playerProfile);
            }
            return playerProfile;
        }

        public bool IsProfileDataReady(string userId, EProfileAWSDataFlag dataFlag)
        {
            PlayerProfile playerProfile;
            if (_profileDict.TryGetValue(userId, out playerProfile))
            {
                // True when any bit of dataFlag is loaded, not necessarily all of them; unknown
                // user ids give false.
                return ((dataFlag & playerProfile.m_awsDataStatus) > 0);
            }
            return false;
        }

        public void UnloadProfile(string userId)
        {
            if (_profileDict.ContainsKey(userId))
            {
                _profileDict[userId].UnloadProfileFromAWS();
                // The logged-in user's entry is the local profile, so its finish-event
                // subscription is kept.
                if (_facebookManager.m_UserID != userId)
                {
                    _profileDict[userId].me_onFinishLoadProfileAWS -= OnFinishLoadProfile;
                }
                _profileDict.Remove(userId);
            }
        }
    }
}
