/*
 * Listens for authorization errors raised by an AWSElasticBeanStalk and responds by pausing the
 * game, showing a warning popup, and quitting once that popup is hidden. If no suitable popup is
 * available, it quits at once. Initialize must run first to subscribe, and Destroy unsubscribes.
 * The _isShowingPopup flag is never reset, so only the first qualifying error starts the quit
 * flow, and later errors are ignored.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.Facebook;

namespace Fenrivel.AWS
{
	public class AWSAuthorizeErrorHandler : MonoBehaviour
	{
		protected AWSElasticBeanStalk _elasticBeanStalk;
		private bool _isInitialize;
		private bool _isShowingPopup;
		
		public AWSAuthorizeErrorHandler ()
		{
		}
		
		public void Initialize(AWSElasticBeanStalk elasticBeanStalk)
		{
			// The guard makes repeated calls harmless, because only the first call subscribes and
			// the handler is never attached twice.
			if(!_isInitialize)
			{
				_isShowingPopup = false;
				_isInitialize = true;
				_elasticBeanStalk = elasticBeanStalk;
				_elasticBeanStalk.me_onAuthorizeError += OnAuthorizeError;
			}
		}
		
		protected virtual void OnAuthorizeError(string command, EAuthorizeError err)
		{
			// Failures on the login registration, unregistration and validation commands are
			// ignored, so those paths never pause or quit the game.
			if(_isShowingPopup || command == "/registerLogin" || command == "/unregisterLogin" || command == "/validateLogin")  return;
			
			Debug.Log ("Start quit process because : " + err);
			PopupManager popupManager = GameSceneFactory.GetScenePopupManager();
			
			
			if(popupManager != null && popupManager.HavePopupType(typeof (FacebookWarningPopup)))
			{
				_isShowingPopup = true;
				// A timeScale of 0 freezes time-scaled gameplay while the popup is open. The flag
				// above is also set in the unhandled-error branch, which quits directly.
				Time.timeScale = 0;
				if( err == EAuthorizeError.FB_TOKEN_ERROR)
				{
					System.Action Callback = OnHide;
					popupManager.ShowPopup(typeof (FacebookWarningPopup), "Someone have login this account", Callback);
				}
				else if(err == EAuthorizeError.DONT_HAVE_TOKEN_OR_ID)
				{
					System.Action Callback = OnHide;
					popupManager.ShowPopup(typeof (FacebookWarningPopup), "Don't have access token or userId. command:" + command,Callback);
				}
				else
				{
					Debug.LogWarning("Not handle error:" +  err);
					Quit();
				}
			}
			else
			{
				Debug.LogWarning("Don't have PopupManager. Cannot show Warning Popup to player.");	
				Quit();
			}
		}
		
		protected void Quit()
		{
			Application.Quit();
		}
		
		protected virtual void OnHide()
		{
			Quit();
		}
		
		protected virtual void Destroy()
		{
			if(_elasticBeanStalk != null)
			{
				_elasticBeanStalk.me_onAuthorizeError -= OnAuthorizeError;
			}
			_elasticBeanStalk = null;
		}
	}
}
