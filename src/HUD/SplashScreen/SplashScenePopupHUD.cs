/*
 * Chains the start-up screens. When the splash finishes it shows InputTypePopup; once that popup
 * has hidden it starts the Facebook login popup sequence; any login result shows the loading
 * screen; and when the loading fade-in completes, the new main menu scene is loaded. Awake gathers
 * the settings and services from ApplicationFactory, builds a FacebookHUDPopupManager on the
 * shared PopupManager, and subscribes to the three events that drive the chain.
 */
using UnityEngine;
using Fenrivel.Setting;
using Fenrivel.HUD;
using Fenrivel.Factory;
using System;
using Fenrivel.Scene;
using Fenrivel.Facebook;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.Loading;

namespace Fenrivel.HUD.SplashScreen
{
    public class SplashScenePopupHUD : MonoBehaviour
    {
        [SerializeField]
        private SplashScreenHUD _splashScreenHUD;

        public PopupManager m_popupManager;

        [SerializeField]
        private LoadingSceneHUD _loadingSceneHUD;

        private InputSetting _inputSetting;
        private OtherSetting _otherSetting;
        private FacebookManager _facebookManager;
        private FacebookHUDPopupManager _fbHUDPopupManager;

        void Awake()
        {
            _inputSetting = ApplicationFactory.GetInputSetting();
            _otherSetting = ApplicationFactory.GetOtherSetting();
            _facebookManager = ApplicationFactory.GetFacebookManager();
            _fbHUDPopupManager = new FacebookHUDPopupManager(_otherSetting, m_popupManager, _facebookManager, ApplicationFactory.GetAWSElasticBeanStalk());
            
            _splashScreenHUD.me_onFinishSplash += OnSplashScreenHide;
            _fbHUDPopupManager.me_onFBLoginResult += OnFacebookFinishLogin;
            _loadingSceneHUD.me_onFinishFadeIn += OnFinishLoadFadeIn;
        }

        private void OnSplashScreenHide()
        {
            // Unsubscribes first, so the input type popup is shown only once.
            _splashScreenHUD.me_onFinishSplash -= OnSplashScreenHide;
            Action inputSettingHideCallback = this.OnInputSettingHide;
            // The callback travels through the popup's settings, and InputTypePopup invokes it
            // after its hide tween finishes.
            m_popupManager.ShowPopup(typeof(InputTypePopup), _inputSetting, inputSettingHideCallback);
        }

        private void OnInputSettingHide()
        {
            _fbHUDPopupManager.StartFacebookLoginPopupSequence();
        }

        /// <summary>
        /// Any login result, success or not, shows the loading screen.
        /// </summary>
        private void OnFacebookFinishLogin(EFBLoginResult loginResult)
        {
            _loadingSceneHUD.Show();
        }

        private void OnFinishLoadFadeIn()
        {
            // Unsubscribing before LoadLevel keeps a repeated fade-in event from requesting the
            // scene again.
            _loadingSceneHUD.me_onFinishFadeIn -= OnFinishLoadFadeIn;
            Application.LoadLevel(SceneCollection.NewMainMenuScene);
        }

    }

}
