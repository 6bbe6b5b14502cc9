/*
 * Popup that sends a typed redeem code through the main menu's redeem-code notice and reacts to
 * the server's answer. Submit subscribes to the response event, sends the trimmed code, shows a
 * waiting message and hides itself. The response handler hides that message, then closes the popup
 * or shows a warning depending on the answer.
 */
using UnityEngine;

namespace Fenrivel.HUD.RedeemCode
{
	public class RedeemCodeSubmitPopup : Popup 
	{
		public NewMainMenuHUD.NewMainMenuHUD m_newMainMenuHUD;
		public UIInput m_uiInput;
		public ButtonCallBack m_submitButtonCallback;
		public ButtonCallBack m_cancelButtonCallback;
		private int _registerForCallbackCount;

		void Start()
		{
			this.m_submitButtonCallback.m_OnClick += this.OnSubmitButtonClick;
			this.m_cancelButtonCallback.m_OnClick += this.OnCancelButtonClick;
		}
		
		public override void Setting (params object[] setting)
		{
			this.m_uiInput.text = string.Empty;
		}
		
		/// <summary>
		/// Success hides the popup, and Used or Invalid shows a translated warning; any other
		/// answer only clears the waiting message.
		/// </summary>
		void OnRedeemCodeResponse(string response)
		{
			if (this.pm_popUpManager.IsShow(typeof(Facebook.FacebookMessagePopup)))
			{
				this.pm_popUpManager.HideLastPopup();
			}

			if (response == "Success")
			{
				this.Hide();
			}
			else if (response == "Used")
			{
				this.pm_popUpManager.ShowPopup(typeof(Facebook.FacebookWarningPopup), 
				                               Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("CodeHasBeenUsed"), null);
			}
			else if (response == "Invalid")
			{
				this.pm_popUpManager.ShowPopup(typeof(Facebook.FacebookWarningPopup), 
				                               Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("InvalidCode"), null);
			}

			// unregister call back
			if (this._registerForCallbackCount > 0)
			{
				// Counts outstanding requests so one subscription serves them all. Two submits
				// leave 2, and the handler unsubscribes when the second response brings the count
				// to 0.
				this._registerForCallbackCount--;
				
				if (this._registerForCallbackCount == 0)
				{
					this.m_newMainMenuHUD.m_redeemCodeNotice.m_OnRedeemCodeResponse -= this.OnRedeemCodeResponse;
				}
			}
		}

		void OnCancelButtonClick()
		{
			this.Hide();
		}

		void OnSubmitButtonClick()
		{
			// Subscribes only for the first pending request, so the handler is never attached
			// twice.
			if (this._registerForCallbackCount == 0)
			{
				this.m_newMainMenuHUD.m_redeemCodeNotice.m_OnRedeemCodeResponse += OnRedeemCodeResponse;
			}

			this._registerForCallbackCount++;

			// HACK: Weird Let try cache the callback =_=
			this.m_newMainMenuHUD.m_redeemCodeNotice.RequestRedeemCode(this.m_uiInput.text.Trim(), false);

			// Weird game flow again if the response never come displaying popup?
			this.m_newMainMenuHUD.GetPopupManager().ShowPopup(typeof(Facebook.FacebookMessagePopup));
			this.Hide();
			this.pm_popUpManager.ShowPopup(typeof(Facebook.FacebookMessagePopup));
		}

	}
}
