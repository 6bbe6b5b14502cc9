/*
 * Sets up the friend panel. Start fetches the Facebook and leaderboard managers, initializes the
 * leaderboard HUD before the rank racing view that subscribes to it, and wraps the popup manager
 * in a Facebook login popup flow. The login and logout buttons and the background tint mirror the
 * login state. Presses act on release: logout updates the view at once, while a login updates it
 * through two separate result events. The component disables itself at the end of Start.
 */
using UnityEngine;
using Fenrivel.Facebook;
using Fenrivel.HUD.Facebook;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Friend{

	public class FriendRootHUD : MonoBehaviour {
		public PopupManager m_popUpManager;
		public FriendLeaderboardHUD m_friendLeaderboardHUD;
		public FriendAddButton m_friendAddButton;
		public FriendRankRacing m_friendRankRacing;
		public ButtonCallBack m_facebookLoginCallback;
		public UIImageButton m_facebookLoginImageButton;
		public ButtonCallBack m_facebookLogoutCallback;
		public UIImageButton m_facebookLogoutImageButton;
		public UIWidget m_background;
		public Color32 m_backgroundLogoutColor = new Color32(128,128,128,255);
		public Color32 m_backgroundLoginColor = new Color32(255,255,255,255);

		private FacebookLeaderboardManager _leaderboardManager;
		private FacebookManager _facebookManager;
		private FacebookHUDPopupManager _facebookHUDPopupManager;
		
		#region MonoBehaviour messages
		private void Start () {
			_facebookManager = ApplicationFactory.GetFacebookManager();
			_leaderboardManager = ApplicationFactory.GetFacebookLeaderboardManager();
			m_friendLeaderboardHUD.Initialize(_facebookManager, _leaderboardManager);
			m_friendAddButton.Initialize(_facebookManager);
			m_friendRankRacing.Initialize(_facebookManager, m_friendLeaderboardHUD, _leaderboardManager);	
			m_popUpManager.Initialize();
			// Built only after m_popUpManager.Initialize, because it takes that popup manager as
			// an argument.
			_facebookHUDPopupManager = new FacebookHUDPopupManager(ApplicationFactory.GetOtherSetting(), m_popUpManager, _facebookManager, ApplicationFactory.GetAWSElasticBeanStalk());	
			
			m_facebookLoginImageButton.gameObject.SetActive(!_facebookManager.m_isLogin);
			m_facebookLogoutImageButton.gameObject.SetActive(_facebookManager.m_isLogin);

			if(_facebookManager.m_isLogin){
				m_background.color = m_backgroundLoginColor;
			}else{
				m_background.color = m_backgroundLogoutColor;
			}
			
			m_facebookLoginCallback.m_OnPress += OnFacebookLoginPress;
			m_facebookLogoutCallback.m_OnPress += OnFacebookLogoutPress;
			_facebookManager.me_onFacebookLogin += OnFacebookLoginResult;
			_facebookHUDPopupManager.me_onFBLoginResult += OnFacebookLoginHUDResult;
			// The event subscriptions made above stay in place after the component is disabled.
			this.enabled = false;
		}
		
		private void OnFacebookLogoutPress(bool isPress){
			// Acts on release, when the press callback reports false.
			if(!isPress){
				_facebookManager.Logout();
				m_facebookLoginImageButton.gameObject.SetActive(true);
				m_facebookLogoutImageButton.gameObject.SetActive(false);
				m_background.color = m_backgroundLogoutColor;
			}
		}
		
		private void OnFacebookLoginPress(bool isPress){
			if(!isPress){
				_facebookHUDPopupManager.StartFacebookLoginPopupSequence();
			}
		}

		private void OnFacebookLoginResult(ELoginResult loginResult, FBResult result){
			// Only the login button is hidden here; the logout button and the background color
			// wait for the popup flow's SUCCESS result.
			if(_facebookManager.m_isLogin){
				m_facebookLoginImageButton.gameObject.SetActive(false);
			}
		}

		private void OnFacebookLoginHUDResult(EFBLoginResult loginResult){
			if(loginResult == EFBLoginResult.SUCCESS){
				m_facebookLogoutImageButton.gameObject.SetActive(true);
				m_background.color = m_backgroundLoginColor;
			}
		}
		
		private void OnDestroy(){
			// The popup flow is a plain object created with new in Start, so it is told about
			// destruction explicitly.
			_facebookHUDPopupManager.OnDestroy();
		}
		
		#endregion
	}
}
