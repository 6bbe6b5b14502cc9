/*
 * Opens the brag popup with the final score, XP, coins, rank and name taken from the summary HUD.
 * It first makes sure the Facebook user is logged in and the profile is ready. If not, it runs the
 * login popup sequence and waits for the result before going on.
 */
namespace Fenrivel.HUD.NewSummaryScoreHUD {
	using Audios;
	using Fenrivel.Facebook;
	using Fenrivel.HUD.Facebook;
	using UnityEngine;

	public class BragManager {
		private FacebookHUDPopupManager _fbPopup;
		private PopupManager _popUpManager;
		private NewSummaryScoreHUD _summaryScoreHUD;
		private FacebookManager _facebookManager;

		public BragManager(NewSummaryScoreHUD summaryScoreHUD, FacebookHUDPopupManager fbPopup, FacebookManager fbManager, PopupManager popupManager)
		{
			this._summaryScoreHUD = summaryScoreHUD;
			this._fbPopup = fbPopup;
			this._popUpManager = popupManager;
			this._facebookManager = fbManager;
		}

		public void StartBrag()
		{
			if(this._facebookManager.m_isLogin && this._facebookManager.m_isProfileReadyYet)
			{
				this.InternalStartBrag();
			}
			else
			{
				// The handler is attached for this one login attempt only.
				this._fbPopup.me_onFBLoginResult += this.OnFBLoginResult;
				this._fbPopup.StartFacebookLoginPopupSequence();
			}
		}

		private void InternalStartBrag()
		{
			BragPopup bragHUD = this._popUpManager.ShowPopup(typeof(BragPopup)) as BragPopup;
			bragHUD.Setting(this._facebookManager, this._facebookManager.m_userProfilePicture, 
			                this._summaryScoreHUD.GetFinalScore(), this._summaryScoreHUD.GetFinalXPValue(), this._summaryScoreHUD.GetFinalCoinValue(), 
			                this._summaryScoreHUD.GetRank(), this._summaryScoreHUD.GetUserAsciiName());
		}

		private void OnFBLoginResult(EFBLoginResult result)
		{
			if(result == EFBLoginResult.SUCCESS)
			{
				this.InternalStartBrag();
			}

			// The handler detaches after any result, success or not, so a later StartBrag can
			// attach it again without handlers piling up.
			this._fbPopup.me_onFBLoginResult -= this.OnFBLoginResult;
		}
	}
}
