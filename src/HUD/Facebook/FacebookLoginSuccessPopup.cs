/*
 * Displays the logged-in user's picture and name. The OK button hides the popup, and a hide
 * callback runs once the hide tween completes. Setting expects a Texture2D, a name string and an
 * Action, in that order.
 */
using UnityEngine;
using System;
using System.Text;

namespace Fenrivel.HUD.Facebook {
    public class FacebookLoginSuccessPopup : Popup {
		public UITexture m_profilePicture;
		public UILabel m_profileName;
		public ButtonCallBack m_okButtonCallBack;
		
		#region private
		private Action _onHide;
		#endregion
		
		#region MethodOverride
		protected override void OnInitialize(){
			base.OnInitialize ();
			m_okButtonCallBack.m_OnPress = OnOKButtonPress;
		}

		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			m_profilePicture.mainTexture = setting[0] as Texture2D;
			
			m_profileName.text = setting[1] as string;
			// The ASCII round trip turns every non-ASCII character into '?', for example "José"
			// becomes "Jos?".
			m_profileName.text = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(m_profileName.text));
			
			_onHide = setting[2] as Action;
		}
		
		protected override void OnTweenScalePopupFinish (UITweener tweener){
			base.OnTweenScalePopupFinish (tweener);
			if (m_show == false){
				if (_onHide != null){
					_onHide();
				}
			}
		}
		#endregion
		
		#region private
		private void OnOKButtonPress(bool isPress){
			if (isPress == false){
				base.Hide();	
			}
		}
		#endregion
    }
}
