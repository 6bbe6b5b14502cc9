/*
 * Shows the Facebook profile area of the main menu: a login button, a loading placeholder, or the
 * user's picture with a shortened name. Initialize must be called with the Facebook manager first.
 * It subscribes to logout and profile-loaded events and draws the starting state through SetPanel,
 * which every later change also goes through. Button taps are not acted on here; they are
 * forwarded through me_onLogin and me_onLogout to the owning screen.
 */
using System;
using System.Text;
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.MainMenu
{
	public class MainMenuProfilePanel : MonoBehaviour {
		
		public GameObject m_loadingPanel = null;
		public GameObject m_pictureAndNamePanel = null;
		public GameObject m_profilePanel = null;
		public UILabel m_profileLabel = null;
		public UITexture m_profilePicture = null;
		
		public ButtonCallBack m_loginCallback = null;
		public ButtonCallBack m_logoutCallback = null;
		
		public int m_nameLength = 15;
		
		//Login Callback
		public Action me_onLogin = null;
		/// <summary>
		/// Invoked only on button release, and only if the owner has assigned a handler.
		/// </summary>
		public Action me_onLogout = null;
		
		private FacebookManager _facebookManager = null;
		
		//Helper
		private string GetASCIIString(string msg){
			// Round-trips the text through ASCII encoding, which replaces each non-ASCII character
			// with a question mark.
			return Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(msg));
		}
		
		public void Initialize(FacebookManager facebookManager){			
			//FacebookManager
			_facebookManager = facebookManager;
			_facebookManager.me_onLogout += OnLogout;
			_facebookManager.me_onFacebookLoadCurrentUserProfile += OnLoadProfile;
			
			//Set inital Panel
			SetPanel(_facebookManager.m_isLogin, _facebookManager.m_isProfileReadyYet);
			
			//UI
			if(m_loginCallback != null){
				m_loginCallback.m_OnPress += OnPressLogin;
			}
			
			if(m_logoutCallback != null){
				m_logoutCallback.m_OnPress += OnPressLogout;
			}
		}
		
		private void SetPanel(bool isLogin, bool isProfileReady){
			// The profile area is visible exactly when logged in, and the login button exactly
			// when not.
			m_profilePanel.SetActive(isLogin);
			
			if(m_loginCallback != null){
				m_loginCallback.gameObject.SetActive(!isLogin);
			}
			
			//Setup Profile
			if(isLogin == true){
				if(isProfileReady == true){
					m_pictureAndNamePanel.SetActive(true);
					m_loadingPanel.SetActive(false);
					
					string profileName = GetASCIIString(_facebookManager.m_userProfileName);
					// Names longer than m_nameLength keep m_nameLength - 3 characters plus "...",
					// so the result is exactly m_nameLength long. With the default 15, a
					// 20-character name becomes 12 characters plus the ellipsis. m_nameLength must
					// be at least 3, or Substring throws.
					if(profileName.Length > m_nameLength){
						profileName = profileName.Substring(0, m_nameLength - 3) + "...";
					}
					m_profileLabel.text = profileName;
					m_profilePicture.mainTexture = _facebookManager.m_userProfilePicture;
				}
				else{
					m_pictureAndNamePanel.SetActive(false);
					m_loadingPanel.SetActive(true);
					
					//Setup event
					_facebookManager.me_onFacebookLoadCurrentUserProfile -= OnLoadProfile;
					_facebookManager.me_onFacebookLoadCurrentUserProfile += OnLoadProfile;
				}
			}
		}
		
		private void OnPressLogin(bool isPress){
			if(isPress == false && me_onLogin != null){
				me_onLogin();		
			}
		}
		
		private void OnPressLogout(bool isPress){
			if(isPress == false && me_onLogout != null){
				me_onLogout();
			}
		}
		
		private void OnLogout(){
			SetPanel(false, false);
		}
		
		private void OnLoadProfile(FBRequestError? error, string userID, Texture2D profilePicture, string profileName){
			// Only an error-free load for the current user's ID shows the profile. An error, or a
			// result for a different user, falls back to the logged-out view.
			if(error.HasValue == false && userID == _facebookManager.m_UserID){
				SetPanel(true, true);
			}
			else{
				SetPanel(false, false);
			}
		}
		
		//Clean up
		void OnDestroy(){
			// Null when Initialize was never called, so there is nothing to unsubscribe.
			if(_facebookManager != null){
				_facebookManager.me_onLogout -= OnLogout;
				_facebookManager.me_onFacebookLoadCurrentUserProfile -= OnLoadProfile;
			}
			
			// Drops the owner's handlers so this panel no longer references them.
			me_onLogin = null;
			me_onLogout = null;
		}
	}
}
