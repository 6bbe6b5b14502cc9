/*
 * Polled every frame by its owner to show the new-version popup at most once while the static flag
 * stays set. The checker reference is dropped after the popup is shown, so later polls fail on the
 * first condition.
 */
using System;
using UnityEngine;
using Fenrivel;
using Fenrivel.AWS;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.Loading;
using Fenrivel.Version;

namespace Fenrivel.HUD.MainMenu{
	public class NewVersionNotice {
		
		private Fenrivel.Version.BundleVersionChecker _bundleVersionChecker = null;
		
		private PopupManager _popupManager = null;
		private LoadingSceneHUD _loadingSceneHUD = null;
		
		/// <summary>
		/// Static, so it is shared by every instance and stays set when the menu is destroyed and
		/// built again.
		/// </summary>
		private static bool _alreadyShowNotice = false;
		
		public NewVersionNotice(Fenrivel.Version.BundleVersionChecker bundleVersionChecker, PopupManager popupManager, LoadingSceneHUD loadingSceneHUD){
			_bundleVersionChecker = bundleVersionChecker;
			_popupManager = popupManager;
			_loadingSceneHUD = loadingSceneHUD;
		}
		
		public void Update(){
			//If new version available, show notice.
			if(_bundleVersionChecker != null
				&& _loadingSceneHUD.m_isLoading == false
				&& _bundleVersionChecker.CheckNewVersion() == EVersionCheck.NEW_VERSION_IS_AVAILABLE
				&& _popupManager.IsShowAnyPopup() == false
				&& _alreadyShowNotice == false)
			{
				_alreadyShowNotice = true;
				// Current version first, latest second, matching the indices
				// NewVersionNoticeHUD.Setting reads.
				_popupManager.ShowPopup(typeof(NewVersionNoticeHUD), _bundleVersionChecker.m_currentVersion, _bundleVersionChecker.m_lastestVersion);
				_bundleVersionChecker = null;
			}
		}
	}
}
