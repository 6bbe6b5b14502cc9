/*
 * Shows a login prompt with login and cancel buttons. Setting stores a login callback and a cancel
 * callback. Releasing login runs its callback at once and then hides the popup. Releasing cancel
 * only sets a flag and hides, so the cancel callback runs later, once the hide tween has finished.
 */
using System;

namespace Fenrivel.HUD.Facebook {
	public class FacebookLoginPopup: Popup {
		public ButtonCallBack m_loginButtonCallback;
		public ButtonCallBack m_cancleButtonCallBack;
		
		#region private
		private Action _onLogin;
		private Action _onHideWhenCancle;
		private bool _isCancle;
		#endregion
		
		#region method from base class
		protected override void OnInitialize(){
			base.OnInitialize ();
			m_loginButtonCallback.m_OnPress = OnButtonLoginPress;
			m_cancleButtonCallBack.m_OnPress = OnCancleButtonPress;
		}
		
		public override void Setting (params object[] setting){
			base.Setting (setting);
			// setting[0] must be the login Action and setting[1] the cancel Action; any other type
			// becomes null through "as" and is then skipped.
			_onLogin = setting[0] as Action;
			_onHideWhenCancle = setting[1] as Action;
			_isCancle = false;
		}
		
		protected override void OnTweenScalePopupFinish (UITweener tweener){
			base.OnTweenScalePopupFinish (tweener);
			// This fires only when a hide tween ends after a cancel, so a hide started by login
			// never runs the cancel callback.
			if (m_show == false){
				if (_isCancle == true){
					if (_onHideWhenCancle != null){
						_onHideWhenCancle();
					}
				}
			}
		}
		#endregion
		
		#region private method
		private void OnButtonLoginPress(bool isPress){
			if (isPress == false){
				if (_onLogin != null){
					_onLogin();
				}
				base.Hide ();
			}
		}
		
		private void OnCancleButtonPress(bool isPress){
			if (isPress == false){
				_isCancle = true;
				base.Hide ();
			}
		}
		#endregion
	}
}
