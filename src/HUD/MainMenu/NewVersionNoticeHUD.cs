/*
 * A popup that shows the installed and latest version numbers, with buttons to open the store
 * listing or close. OnInitialize binds the two buttons. Setting expects the current version string
 * at index 0 and the new one at index 1.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.MainMenu{
	public class NewVersionNoticeHUD : Popup{
		[SerializeField]
		private ButtonCallBack _openStoreCallback;
		[SerializeField]
		private ButtonCallBack _closeCallback;
		[SerializeField]
		private UILabel _currentVersionNumber;
		[SerializeField]
		private UILabel _newVersionNumber;
		
		
		#region Popup
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			
			_openStoreCallback.m_OnPress = OnOpenStoreCallback;
			_closeCallback.m_OnPress = OnCloseCallback;
		}
		
		
		public override void Setting (params object[] setting)
		{
			base.Setting (setting);
			
			// The as cast yields null for a non-string argument, which leaves the label empty.
			_currentVersionNumber.text = setting[0] as String;
			_newVersionNumber.text = setting[1] as String;
		}
		#endregion
		
		#region NewVersionNoticeHUD
		private void OnCloseCallback(bool isPress){
			Hide();
		}
		
		private void OnOpenStoreCallback(bool isPress){
			// Acts only on release. On Android it opens the store listing before hiding; elsewhere
			// it just hides.
			if(isPress)
				return;
			if(Application.platform == RuntimePlatform.Android)
	        {
	            Application.OpenURL("market://details?id=com.lantalio.fenrivel");
				Hide();
	        }
	        else{
				Hide();
			}
		}
		#endregion
	}
}
