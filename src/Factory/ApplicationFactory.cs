/*
 * Builds and holds the game's shared services as static singletons. They are created either in the
 * static constructor or lazily by Get methods on their first call. The constructor runs once,
 * before any member is first used, and fixes the start-up order: the Facebook object and
 * leaderboard, the profile manager, purchase manager and trick data, then the review manager, NGUI
 * helper, Chartboost, scene manager, AdColony and ad banner. The player's virtual money and
 * purchase info are created once and passed to both the profile and purchase managers, so those
 * managers share that state.
 */
using UnityEngine;
using System;
using Fenrivel.Setting;
using Fenrivel.IGP;
using Fenrivel.IGP.IAP;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Scene;
using Fenrivel.Trick;
using Fenrivel.AWS;
using Fenrivel.AdMob;
using Fenrivel.Facebook;
using Fenrivel.GameService;
using Fenrivel.GameReview;
using Fenrivel.Adcolony;
using Fenrivel.HUD;
using Fenrivel.Customization;
using Fenrivel.Utility;
using GoogleMobileAds.Api;

namespace Fenrivel.Factory {
    public static class ApplicationFactory {

		// customize asset
		private static CustomizeAssetCollection _customizeAssetCollection;
		private static ShopItemAssetCollection _shopItemAssetCollection;
		
		// Core module
		private static IRealTimeData _irealTimeData;
		private static InGamePurchaseManager _inGamePurchaseManager;
		private static ProfileManager _profileManager;
		private static SceneManager _sceneManager;

	    // Audio
	    private static MTBAudioSettingContainer _audioSetting;

	    // Setting
	    private static GameSettingManager _gameSettingManager;
   	    
		// commonly used utility class
		private static MonoCallback _monoCallBack;

		// Facebook 
		private static FacebookManager _facebookManager;
		private static FacebookLeaderboardManager _facebookLeaderboardManager;

		// AWS
		private static AWSConfig _awsConfig;
		private static GameServiceConfig _gameServiceConfig;
		private static AWSElasticBeanStalk _awsElasticBleanStalk;
		private static GameServiceManager _gameServiceManager;
		private static LocalScore _localScore;

		// Trick 
		private static TrickDataManager _trickDataManager;

	    // Game Review
	    private static GameReviewManager _gameReviewManager;

	    // Achievement Status Tracker
	    private static AchievementTracker _achievementTracker;

	    // AdColony
	    private static AdcolonyConfig _adColonyConfig;

        // NGUI Helper
        private static NGUIHelper _nguiHelper;

		// admob
	    private static BannerView _banner;

        // constructor
        static ApplicationFactory() {
			// Both Facebook components are placed on one GameObject, so they share its lifetime
			// across scene loads.
			GameObject facebookManager = new GameObject("FacebookManager");
			_facebookManager = facebookManager.AddComponent(typeof(FacebookManager)) as FacebookManager;
			_facebookLeaderboardManager = facebookManager.AddComponent(typeof(FacebookLeaderboardManager)) as FacebookLeaderboardManager;


			// The getter creates the AWS client here if needed, and the later call in this
			// constructor gets that same instance.
			_facebookLeaderboardManager.Initialize(_facebookManager, GetAWSElasticBeanStalk());
			GameObject.DontDestroyOnLoad(facebookManager);

            uint nutsPrice = VirtualEconomicManager.GetNutsPrice(1);
            uint initialNut = 5;
            PlayerVirtualMoney playerVirtualMoney = new PlayerVirtualMoney(nutsPrice, initialNut);
            PurchaseSerializeInfo purchaseInfo = new PurchaseSerializeInfo();
            MonoCallback monoCallback = GetMonoCallback();
            AWSElasticBeanStalk awsBaneBeanStalk = GetAWSElasticBeanStalk();

			_profileManager = new ProfileManager(playerVirtualMoney, purchaseInfo, _facebookManager, awsBaneBeanStalk , monoCallback);
			
			// A purchase-manager object already in the scene under this tag is reused. Only when
			// none exists is a new one made and tagged, so later tag lookups find it.
			GameObject IGPManager = GameObject.FindGameObjectWithTag("InGamePurchaseManager");
			if (IGPManager != null) {
				_inGamePurchaseManager = IGPManager.GetComponent(typeof(InGamePurchaseManager)) as InGamePurchaseManager;	
			}
			else {
				IGPManager = new GameObject("InGamePurchaseManager", typeof(InGamePurchaseManager));
				IGPManager.tag = "InGamePurchaseManager";
				_inGamePurchaseManager = IGPManager.GetComponent(typeof(InGamePurchaseManager)) as InGamePurchaseManager;
			}
			_trickDataManager = new TrickDataManager();
			// This runs before TrickDataManager.Initialize, which reads m_virtualEconomicManager
			// from this manager.
			_inGamePurchaseManager.Initialize(playerVirtualMoney, purchaseInfo, _profileManager.m_ownerProfile, GetCustomizeAssetCollection());
			_trickDataManager.Initialize(_inGamePurchaseManager.m_virtualEconomicManager);
            // Review setup reads its settings through GetReviewSetting, which creates the settings
            // manager and MonoCallback on first use.
            SetUpGameReviewManager();
            SetUpNGUIHelper();
	        SetUpChartBoost();
	        // This is called only for its side effect of creating the scene manager now.
	        GetSceneManager();
	        SetUpAdColony();
			SetUpBanner();
        }

		private static void SetUpBanner() {
			// The placeholder is always replaced by the config's Android ID, on every platform.
			string adID = "unused";
			
			AdMobConfig admobConfig = Resources.Load("AdMob/AdMobConfig", typeof(AdMobConfig)) as AdMobConfig;

			adID = admobConfig.m_androidAdID;

			_banner = new BannerView(adID, AdSize.SmartBanner, AdPosition.Top);
	        AdRequest request = new AdRequest.Builder().Build();
	        _banner.LoadAd(request);
			// The banner is loaded but hidden; code that wants to show it gets it from
			// GetAdMobBanner.
			_banner.Hide();
		}

        private static void SetUpNGUIHelper() {
            GameObject nguiHelperGo = new GameObject("NGUIHelper");
            GameObject.DontDestroyOnLoad(nguiHelperGo);
            _nguiHelper = nguiHelperGo.AddComponent(typeof(NGUIHelper)) as NGUIHelper;
        }

        private static void SetUpAdColony() {
            _adColonyConfig = Resources.Load("Adcolony/AdcolonyConfig") as AdcolonyConfig;
            // Only the Android and iOS players configure AdColony, each with its own app version.
            // On other platforms the config is loaded but not applied.
            if (Application.platform == RuntimePlatform.Android){
                AdColony.Configure(_adColonyConfig.m_androidAppVersion, _adColonyConfig.m_appID, _adColonyConfig.m_adZoneIDs);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer){
                AdColony.Configure(_adColonyConfig.m_iosAppVersion, _adColonyConfig.m_appID, _adColonyConfig.m_adZoneIDs);
            }
        }

        private static void SetUpGameReviewManager() {
            GameObject gameReviewManagerGO = new GameObject("GameReviewManager", typeof(GameReviewManager));
            GameObject.DontDestroyOnLoad(gameReviewManagerGO);
            _gameReviewManager = gameReviewManagerGO.GetComponent(typeof(GameReviewManager)) as GameReviewManager;
            GameReviewConfig gameReviewConfig = Resources.Load("GameReview/GameReviewConfig") as GameReviewConfig;
            GameReviewSetting selfSetting = GetReviewSetting();
            // The review manager gets the loaded config asset together with the setting object
            // held inside the shared GameSetting.
            _gameReviewManager.Initialize(gameReviewConfig, selfSetting);
        }

        private static void SetUpChartBoost() {
            GameObject chartBoostGO = new GameObject("CharBoostGOManager");
            GameObject.DontDestroyOnLoad(chartBoostGO);
            chartBoostGO.AddComponent(typeof(ChartboostSDK.Chartboost));
        }

        /// <summary>
        /// The AWS config asset is loaded once and cached; later calls return the cached object.
        /// </summary>
        private static AWSConfig GetAWSConfig() {
			if (_awsConfig == null) {
				_awsConfig = Resources.Load("AWS/AWSConfig", typeof(AWSConfig)) as AWSConfig;
			}
			return _awsConfig;
		}

        /// <summary>
        /// The tracker is created on first call and reused afterwards; the shop-item,
        /// customize-asset and local-score getters follow the same pattern.
        /// </summary>
        public static AchievementTracker GetAchievementTracker() {
            if (_achievementTracker == null) {
                _achievementTracker = new AchievementTracker();
            }
            return _achievementTracker;
        }

        public static TrickDataManager GetTrickDataManager() {
            return _trickDataManager;
        }

        public static GameServiceManager GetGameServiceManager() {
			if (_gameServiceManager == null) {
				_gameServiceConfig = Resources.Load("GameService/GameServiceConfig", typeof(GameServiceConfig)) as GameServiceConfig;
				_gameServiceManager = new GameServiceManager(_gameServiceConfig);
			}
			return _gameServiceManager;
		}

        public static AWSElasticBeanStalk GetAWSElasticBeanStalk() {
			if (_awsElasticBleanStalk == null) {
				// One object carries both AWS components: the MonoBehaviour handed to the bean
				// stalk client, and the error handler, which is initialized with that same client.
				GameObject awsGo = new GameObject("AWSGo", new Type[] { typeof(AWSMonoBehaviour), typeof(AWSAuthorizeErrorHandler) });
				GameObject.DontDestroyOnLoad(awsGo);
				AWSConfig awsConfig = GetAWSConfig();
				// create aws
				_awsElasticBleanStalk = new AWSElasticBeanStalk(awsConfig, awsGo.GetComponent(typeof(AWSMonoBehaviour)) as AWSMonoBehaviour);
				AWSAuthorizeErrorHandler handler = awsGo.GetComponent(typeof(AWSAuthorizeErrorHandler)) as AWSAuthorizeErrorHandler;
				handler.Initialize(_awsElasticBleanStalk);
			}
			return _awsElasticBleanStalk;
		}

        public static ShopItemAssetCollection GetShopItemAssetCollection() {
			if (_shopItemAssetCollection == null) {
				_shopItemAssetCollection = new ShopItemAssetCollection();
			}
			return _shopItemAssetCollection;
		}

        public static CustomizeAssetCollection GetCustomizeAssetCollection() {
			if (_customizeAssetCollection == null) {
				_customizeAssetCollection = new CustomizeAssetCollection();
			}
			return _customizeAssetCollection;
		}

        public static IRealTimeData GetIRealTimeData() {
			if (_irealTimeData == null) {
				// The object is built with IgnoreTimeScaleDecorator, and the field is filled by
				// looking up the IRealTimeData interface on it. The result is therefore whichever
				// component on that object implements the interface.
				GameObject irealTimeGO = new GameObject("IgnoreRealTimeGO", typeof(IgnoreTimeScaleDecorator));	
				_irealTimeData = irealTimeGO.GetComponent(typeof(IRealTimeData)) as IRealTimeData;
				GameObject.DontDestroyOnLoad(irealTimeGO);
				// DontSave keeps this object out of saved scenes, while DontDestroyOnLoad keeps it
				// across scene loads.
				irealTimeGO.hideFlags = HideFlags.DontSave;
			}
			return _irealTimeData;
		}
		
		private static InGamePurchaseManager GetIGPManager() {
			return _inGamePurchaseManager;
		}

        public static SceneManager GetSceneManager() {
			if (_sceneManager == null) {
				// This covers both a missing tagged object and a tagged object without the
				// component. In either case a new tagged object gets a fresh SceneManager.
				GameObject sceneManagerGO = GameObject.FindGameObjectWithTag("SceneManager");
				if (sceneManagerGO != null) {
					_sceneManager = sceneManagerGO.GetComponent(typeof(SceneManager)) as SceneManager;
				}

				if (_sceneManager == null) {
					sceneManagerGO = new GameObject("SceneManager");
					sceneManagerGO.tag = "SceneManager";
					_sceneManager = sceneManagerGO.AddComponent(typeof(SceneManager)) as SceneManager;
				}
			}
			return _sceneManager;
		}

		public static MonoCallback GetMonoCallback() {
			if (_monoCallBack == null) {
				GameObject monoCallbackGO = new GameObject("MonoCallback");
				_monoCallBack = monoCallbackGO.AddComponent(typeof(MonoCallback)) as MonoCallback;
				GameObject.DontDestroyOnLoad(monoCallbackGO);
				// Hidden from the Hierarchy window, and kept across scene loads.
				monoCallbackGO.hideFlags = HideFlags.HideInHierarchy;
			}
			return _monoCallBack;
		}

        // These functions below retrieve data from components
        public static IAPManager GetIAPManager() {
			// Returns null when no purchase manager is held, so callers must check the result.
			InGamePurchaseManager IGPManager = GetIGPManager();
			if (IGPManager != null) {
				return IGPManager.m_iapManager;
			}
			return null;
		}
		
		public static VirtualEconomicManager GetVirtualEconomicManager() {
			InGamePurchaseManager IGPManager = GetIGPManager();
			if (IGPManager != null) {
				return IGPManager.m_virtualEconomicManager;
			}
			return null;
		}

	    public static BannerView GetAdMobBanner() {
		    return _banner;
	    }

		
		public static LocalScore GetLocalScore() {
			if (_localScore == null) {
				_localScore = new LocalScore();
			}
			return _localScore;
		}

		private static GameSettingManager GetGameSettingManager() {
			if (_gameSettingManager == null) {
				MonoCallback monoCallback = GetMonoCallback();
				// Settings are loaded lazily from the default settings folder. Every setting
				// getter below goes through here, so whichever one is called first creates the
				// manager.
				_gameSettingManager = new GameSettingManager(SettingDefaultSavePathInfo.m_settingFolderPath, monoCallback);
			}
			return _gameSettingManager;
		}

        public static InputSetting GetInputSetting() {
            // Each of these getters reads a member of the current GameSetting on every call rather
            // than caching it.
            return GetGameSetting().m_inputSetting;
        }

        public static GameSetting GetGameSetting() {
            return GetGameSettingManager().m_gameSetting;
        }
         
	    public static MTBAudioSettingContainer GetAudioSetting() {
            return GetGameSetting().m_audioSetting;
        } 

        public static GraphicsSetting GetGraphicSetting() {
            return GetGameSetting().m_graphicsSetting;
        }

        public static OtherSetting GetOtherSetting() {
            return GetGameSetting().m_otherSetting;
        }

        public static GameReviewSetting GetReviewSetting() {
            return GetGameSetting().m_gameReviewSetting;
        }

        public static GameReviewManager GetGameReviewManager() {
            return _gameReviewManager;
        }

        public static ProfileManager GetProfileManager() {
			// This and the other plain getters return fields set in the static constructor, which
			// finishes before any of them can run.
			return _profileManager;
		}

        public static PlayerProfile GetLocalPlayerProfile() {
			// Reads the owner profile from the profile manager on each call.
			return _profileManager.m_ownerProfile;
		}

        public static FacebookLeaderboardManager GetFacebookLeaderboardManager() {
            return _facebookLeaderboardManager;
        }

        public static FacebookManager GetFacebookManager() {
            return _facebookManager;
        }
        
        public static AdcolonyConfig GetAdColonyConfig() {
            return _adColonyConfig;
        }

        public static NGUIHelper GetNGUIHelper() {
            return _nguiHelper;
        }
    }
}
