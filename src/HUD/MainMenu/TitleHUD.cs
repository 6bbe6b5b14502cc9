/*
 * Drives the title screen. Awake builds the Facebook, version-notice and daily-bonus helpers
 * around one shared popup manager and hooks the profile panel and loading screen events; Update
 * then pumps those helpers every frame. The weekly summary, game-service sign-in and Escape
 * handling all depend on whether any popup is open. When a Facebook user is logged in, the loading
 * screen waits for the local profile's AWS load to report its end. The game logo appears only
 * after the loading screen has faded out.
 */
using System;
using UnityEngine;
using Fenrivel.HUD;
using Fenrivel.HUD.Setting;
using Fenrivel.Factory;
using Fenrivel.AWS;
using Fenrivel.Audios;
using Fenrivel.Scene;
using Fenrivel.Facebook;
using Fenrivel.HUD.Facebook;
using Fenrivel.Setting;
using Fenrivel.GameLocalization;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.HUD.Loading;
using Fenrivel.Version;
using Fenrivel.HUD.DailyBonus;
using Fenrivel.GameService;

namespace Fenrivel.HUD.MainMenu
{
    public class TitleHUD : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameLogo;
        /// <summary>
        /// Set once the game-service sign-in has been requested, so Update asks for it at most once
        /// per title screen, whatever the outcome.
        /// </summary>
        private bool _authenticateCalled = false;

        public PopupManager m_popupManager;
        public ButtonCallBack m_setting;
        public MainMenuProfilePanel m_profilePanel;
        public LoadingSceneHUD m_loadingSceneHUD;
        public AudioClip m_popingUpAudioClip;//For Setting popup

        private FacebookManager _facebookManager;
        private SummaryLastWeekFlag _summaryLastWeekFlag;
        private FacebookHUDPopupManager _facebookHUDPopupManager;
        private NewVersionNotice _newVersionNotice;
        private BundleVersionChecker _bundleVersionChecker;
        private DailyBonusNotice _dailyBonusNotice;
        private PlayerProfile _playerProfile;

        private void Awake()
        {
            m_setting.m_OnPress = OnSettingPress;
            // Initialized first because the Facebook popup helper and both notices built below are
            // handed this instance.
            m_popupManager.Initialize();

            _facebookManager = ApplicationFactory.GetFacebookManager();
            AWSElasticBeanStalk awsElasticBeanStalk = ApplicationFactory.GetAWSElasticBeanStalk();
            _summaryLastWeekFlag = new SummaryLastWeekFlag(_facebookManager, awsElasticBeanStalk);
            // The Facebook manager comes shared from the factory, so it is initialized here only
            // if no earlier scene has done so.
            if (!_facebookManager.m_isInitialize)
            {
                _facebookManager.Initialize(awsElasticBeanStalk);
            }

            OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
            _facebookHUDPopupManager = new FacebookHUDPopupManager(otherSetting,
                m_popupManager,
                _facebookManager,
                awsElasticBeanStalk);

            _bundleVersionChecker = null;
            // The version checker is found by tag and may be absent; NewVersionNotice is still
            // built and then receives null.
            GameObject bundleCheckerObj = GameObject.FindGameObjectWithTag(BundleVersionChecker.TAG);
            if (bundleCheckerObj != null)
            {
                _bundleVersionChecker = bundleCheckerObj.GetComponent(typeof(BundleVersionChecker)) as BundleVersionChecker;
            }
            _newVersionNotice = new NewVersionNotice(_bundleVersionChecker, m_popupManager, m_loadingSceneHUD);

            _dailyBonusNotice = new DailyBonusNotice(m_popupManager, m_loadingSceneHUD);

            m_profilePanel.Initialize(_facebookManager);
            m_profilePanel.me_onLogin += OnFacebookLogin;
            m_profilePanel.me_onLogout += OnFacebookLogout;

            m_loadingSceneHUD.me_onFinishFadeOut += OnLoadingFinished;

            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // With a logged-in Facebook user whose profile status is NO_LOADING, the loading
            // screen stays up until OnFinishLoadProfile sees the load end; in every other case it
            // is hidden at once.
            if (_facebookManager.m_isLogin && _playerProfile.m_loadingStatus == EProfileLoadingFlag.NO_LOADING)
            {
                _playerProfile.me_onFinishLoadProfileAWS += OnFinishLoadProfile;
            }
            else
            {
                m_loadingSceneHUD.Hide();
            }
        }

        private void OnFinishLoadProfile(string err,
            EProfileAWSDataFlag dataAWSStatus,
            EProfileLoadingFlag loadingStatus,
            PlayerProfile playerProfile)
        {
            // Only a NO_LOADING report ends the wait; other statuses keep the handler subscribed.
            if (loadingStatus == EProfileLoadingFlag.NO_LOADING)
            {
                _playerProfile.me_onFinishLoadProfileAWS -= OnFinishLoadProfile;
                m_loadingSceneHUD.Hide();
            }
        }


        /// <summary>
        /// Runs when the loading screen finishes fading out, so the logo never shows beneath it.
        /// </summary>
        private void OnLoadingFinished()
        {
            _gameLogo.SetActive(true);
        }

        /// <summary>
        /// The settings popup opens on release (isPress false), not on press.
        /// </summary>
        private void OnSettingPress(bool isPress)
        {
            if (!isPress)
            {
                ShowSetting();
            }
        }

        private void PlayPopUpSound()
        {
            MTBAudioSettingContainer setting = ApplicationFactory.GetAudioSetting();
            float playVolume = setting.m_soundEffectVolume;
            
            NGUITools.PlaySound(m_popingUpAudioClip, playVolume, 1.0f);
        }

        private void ShowSetting()
        {
            m_popupManager.ShowPopup(typeof(SettingMainMenuPopup));

            PlayPopUpSound();
        }

        private void OnFacebookLogout()
        {
            _facebookManager.Logout();
        }

        private void OnFacebookLogin()
        {
            if (!_facebookManager.m_isLogin)
            {
                _facebookHUDPopupManager.StartFacebookLoginPopupSequence();
            }
        }

        private void OnDestroy()
        {
            _facebookHUDPopupManager.OnDestroy();

            if (_bundleVersionChecker != null)
            {
                // Destroy on a component removes only the checker component, leaving its tagged
                // GameObject in place.
                Destroy(_bundleVersionChecker);
            }
        }

        /// <summary>
        /// Keeps the weekly summary from loading again until next week; used both as the summary
        /// popup's close callback and after Escape closes it.
        /// </summary>
        private void OnHideSummaryLastWeek()
        {
            _summaryLastWeekFlag.SetFlagDontLoadSummaryUntilNextWeek();
        }

        private void PlayEscPressedAudio()
        {
            GameObject uiAudioManagerGO = GameObject.Find("UIAudioManager");
            if (uiAudioManagerGO != null)
            {
                UIAudioManager uiAudioManager =
                        (UIAudioManager)uiAudioManagerGO.GetComponent(typeof(UIAudioManager));
                if (uiAudioManager)
                    uiAudioManager.PlayButtonClick();
            }
        }

        private void Update()
        {
            // The weekly summary waits until its flag is set, no popup is open, loading is done
            // and it is not already showing; OnHideSummaryLastWeek is passed as its close callback
            // along with the leaderboard manager.
            if (_summaryLastWeekFlag.m_shouldWeShowSummary &&
                !m_popupManager.IsShowAnyPopup() &&
                !m_loadingSceneHUD.m_isLoading &&
                !m_popupManager.IsShow(typeof(SummaryLastWeekWinnerHUD)))
            {
                var manager = ApplicationFactory.GetFacebookLeaderboardManager();
                System.Action action = OnHideSummaryLastWeek;
                m_popupManager.ShowPopup(typeof(SummaryLastWeekWinnerHUD), action, manager);
            }

            _dailyBonusNotice.Update();
            _newVersionNotice.Update();

            _facebookHUDPopupManager.Update();
            // Sign-in is requested only while no popup is open; the flag is set before the call,
            // so it is never repeated even if it fails.
            if (!m_popupManager.IsShowAnyPopup() &&
                !Social.localUser.authenticated &&
                !_authenticateCalled)
            {

                _authenticateCalled = true;
                GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
                gameServiceManager.Authenticate();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape closes only the topmost popup; with none open it offers the quit popup
                // instead.
                if (m_popupManager.IsShowAnyPopup())
                {
                    PlayEscPressedAudio();
                    // Read before hiding, because closing the summary with Escape must set the
                    // same weekly flag that its callback would.
                    bool wasSummaryShown = m_popupManager.IsShow(typeof(SummaryLastWeekWinnerHUD));
                    m_popupManager.HideLastPopup();
                    if (wasSummaryShown && !m_popupManager.IsShow(typeof(SummaryLastWeekWinnerHUD)))
                    {
                        OnHideSummaryLastWeek();
                    }
                }
                else
                {
                    m_popupManager.ShowPopup(typeof(Fenrivel.HUD.NewMainMenuHUD.QuitGameNowPopUp));
                }
                
            }
        }
    }
}
