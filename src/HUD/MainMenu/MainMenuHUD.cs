/*
 * Wires up the main menu screen. Awake builds the helpers for Facebook login, the weekly summary
 * popup and the new-version notice, and Update polls them every frame. The summary popup is shown
 * only when no popup is open and no scene is loading, and NewVersionNotice applies the same check,
 * so neither stacks over another popup. Profile panel login and logout taps are forwarded here,
 * where the Facebook manager is acted on. OnDestroy releases the Facebook popup helper and the
 * version checker component.
 */
using System;
using UnityEngine;
using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Scene;
using Fenrivel.HUD;
using Fenrivel.HUD.Setting;
using Fenrivel.HUD.Tutorial;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.HUD.Loading;
using Fenrivel.Version;
using Fenrivel.AWS;
using Fenrivel.Facebook;


namespace Fenrivel.HUD.MainMenu{
	public class MainMenuHUD : MonoBehaviour {
		public 	PopupManager		m_popupManager 	= null;
		public	ButtonCallBack 		m_setting;
		
		public MainMenuProfilePanel m_profilePanel = null;
		
		public LoadingSceneHUD m_loadingSceneHUD = null;
		public AudioClip m_popingUpAudioClip;
		
		private FacebookManager _facebookManager = null;
		
		private SummaryLastWeekFlag _summaryLastWeekFlag = null;
		private FacebookHUDPopupManager _facebookHUDPopupManager = null;
		private NewVersionNotice _newVersionNotice = null;
		
		private Fenrivel.Version.BundleVersionChecker _bundleVersionChecker = null; 
		
		#region MonoBehavior
		void Awake () {
			//Setting for all ButtonCallBack in scene
			m_setting.m_OnPress = OnSettingPress;
			
			// Initialized before it is handed to the helpers built below.
			m_popupManager.Initialize();
			
			_facebookManager = ApplicationFactory.GetFacebookManager();
			
			AWSElasticBeanStalk	awsElasticBeanStalk	= ApplicationFactory.GetAWSElasticBeanStalk();
			
			_summaryLastWeekFlag = new SummaryLastWeekFlag(_facebookManager, awsElasticBeanStalk);
			
			// The manager comes from a shared factory and may already be set up, so Initialize
			// runs only while its flag is still false.
			if(_facebookManager.m_isInitialize == false){
				_facebookManager.Initialize(awsElasticBeanStalk);
			}
			
			OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
			_facebookHUDPopupManager = new FacebookHUDPopupManager(otherSetting, m_popupManager, _facebookManager, awsElasticBeanStalk);
			
			//Looking for new version notice
			_bundleVersionChecker = null;
			// The checker is looked up by tag and may be absent. NewVersionNotice tolerates a null
			// checker and then never shows its popup.
			GameObject bundleVersionCheckerObject = GameObject.FindGameObjectWithTag(BundleVersionChecker.TAG);
			if(bundleVersionCheckerObject != null){
				_bundleVersionChecker = bundleVersionCheckerObject.GetComponent(typeof(BundleVersionChecker)) as BundleVersionChecker;
			}
			_newVersionNotice = new NewVersionNotice(_bundleVersionChecker, m_popupManager, m_loadingSceneHUD);
			
			//Initialize Profile Panel
			m_profilePanel.Initialize(_facebookManager);
			// The panel only reports taps; the decisions about login and logout are made in the
			// two handlers below.
			m_profilePanel.me_onLogin += OnFacebookLogin;
			m_profilePanel.me_onLogout += OnFacebookLogout;
		}
		
        private void OnSettingPress(bool isPress){
            if (isPress == false) {
                ShowSetting();
            }
        }
		
		private void PlayPopUpSound(){
			float volume = ApplicationFactory.GetAudioSetting().m_soundEffectVolume;
			NGUITools.PlaySound(m_popingUpAudioClip, volume, 1.0f);
		}
		
		private void ShowSetting(){
			m_popupManager.ShowPopup(typeof(SettingMainMenuPopup));
			PlayPopUpSound();
		}
		
		
		private void OnFacebookLogout(){
			_facebookManager.Logout();
		}
		
		private void OnFacebookLogin(){
			// Repeated login taps while already logged in do nothing.
			if(_facebookManager.m_isLogin == false){
				_facebookHUDPopupManager.StartFacebookLoginPopupSequence();
			}
		}
		
		void OnDestroy(){
			_facebookHUDPopupManager.OnDestroy();
			
			if(_bundleVersionChecker != null){
				// Destroys only the checker component, not the GameObject that carries it.
				Destroy(_bundleVersionChecker);
			}
		}
		
		/// <summary>
		/// Passed as the hide action of the summary popup; it sets the flag that should keep the
		/// summary from loading until next week.
		/// </summary>
		private void OnHideSummaryLastWeek(){
			_summaryLastWeekFlag.SetFlagDontLoadSummaryUntilNextWeek();
		}
		
		// Update is called once per frame
		void Update () {
			// Four conditions gate the summary: it is flagged to show, no other popup is open, no
			// scene is loading, and it is not already visible.
			if(_summaryLastWeekFlag.m_shouldWeShowSummary 
			&& m_popupManager.IsShowAnyPopup() == false
			&& m_loadingSceneHUD.m_isLoading == false 
			&& m_popupManager.IsShow(typeof(SummaryLastWeekWinnerHUD)) == false){
				//Show
				Action onHideAction = OnHideSummaryLastWeek;
				m_popupManager.ShowPopup(typeof(SummaryLastWeekWinnerHUD), onHideAction, ApplicationFactory.GetFacebookLeaderboardManager());
			}
			
			_newVersionNotice.Update();
			
			_facebookHUDPopupManager.Update();
		}
		#endregion
	}
}
