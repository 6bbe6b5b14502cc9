/*
 * Popup shown around a set purchase. It displays either a confirm step with the set's icon, or a
 * message about missing coins, missing diamonds or another error code. Setting stores the confirm
 * callback and set ID, then fills the view one frame later through a coroutine. Confirm passes the
 * stored set ID to the callback and hides; OK and cancel only hide. The callback is dropped once
 * the hide tween finishes.
 */
using UnityEngine;

using System;

using System.Collections;

using Fenrivel;
using Fenrivel.Factory;
using Fenrivel.Facebook;

using Fenrivel.HUD;
using Fenrivel.GameLocalization;

using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;

using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class OutfitInfoPopup : Popup
	{
		[SerializeField()]
		private ButtonCallBack _confirmButtonCallBack;
		[SerializeField()]
		private ButtonCallBack _okButtonCallBack;
		[SerializeField()]
		private ButtonCallBack _cancleButtonCallBack;
		
		[SerializeField()]
		private UILabel _textLabel;
		
		[SerializeField()]
		private UISprite _iconSprite;
		[SerializeField()]
		private UITexture _costumeIcon;
		
		[SerializeField()]
		[HideInInspector()]
		private string _coinSpriteName;
		[SerializeField()]
		[HideInInspector()]
		private string _gemSpriteName;
		
		
		
		private string _setID;
		private Action<string> _onConfirmClick;
		
		/// <summary>
		/// Hooks up the three buttons when the popup initializes.
		/// </summary>
		protected override void OnInitialize ()
		{
			base.OnInitialize();
			_confirmButtonCallBack.m_OnClick 	+= OnClickConfirmButton;
			_okButtonCallBack.m_OnClick 	+= OnClickOKButton;
			_cancleButtonCallBack.m_OnClick 	+= OnClickCancleButton;
		}
		
		/// <summary>
		/// Runs after each scale tween. Clearing only when the popup ended hidden keeps a callback
		/// from an earlier Setting from firing on a later showing.
		/// </summary>
		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			base.OnTweenScalePopupFinish(tweener);
	
			if(!m_show)
			{
				_onConfirmClick = null;
			}
		}
		
		/// <summary>
		/// Confirm later sends the set ID stored here to the callback stored here.
		/// </summary>
		public void Setting(Action<string> onConfirmClick, EBuyVirtualGoodErrorCode errorCode, Texture2D costumeIcon, string setID)
		{
			_onConfirmClick = onConfirmClick;
			_costumeIcon.mainTexture = costumeIcon;
			_setID = setID;
			StartCoroutine(DelayUpdateHUD(errorCode));
		}
		
		private IEnumerator DelayUpdateHUD(EBuyVirtualGoodErrorCode errorCode)
		{
			// Waits one frame before filling in the labels and buttons.
			yield return null;
			UpdateHUD(errorCode);
		}
		
		private void OnClickOKButton()
		{
			Hide();
		}
		
		private void OnClickCancleButton()
		{
			Hide();
		}
		
		private void OnClickConfirmButton()
		{
			if(_onConfirmClick != null)
			{
				_onConfirmClick(_setID);
			}
			Hide();
		}
		
		/// <summary>
		/// A shortage error shows the matching currency sprite with only OK.
		/// CAN_BUY_WITH_VIRTUAL_CURRENCY shows the costume icon with confirm and cancel. Any other
		/// code shows its enum name as text, with only OK and no icon.
		/// </summary>
		private void UpdateHUD(EBuyVirtualGoodErrorCode errorCode)
		{

			if(errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN)
			{
				_textLabel.text = GameLocalizationManager.GetTranslateText("NeedMoreCoins1");
				_costumeIcon.enabled = false;
				_iconSprite.enabled = true;
				_iconSprite.spriteName = _coinSpriteName;
				
				_confirmButtonCallBack.gameObject.SetActive(false);
				_cancleButtonCallBack.gameObject.SetActive(false);
				_okButtonCallBack.gameObject.SetActive(true);
			}
			else if(errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN)
			{
				_textLabel.text = GameLocalizationManager.GetTranslateText("NeedMoreDiamonds1");
				_costumeIcon.enabled = false;
				_iconSprite.enabled = true;
				_iconSprite.spriteName = _gemSpriteName;
				
				_confirmButtonCallBack.gameObject.SetActive(false);
				_cancleButtonCallBack.gameObject.SetActive(false);
				_okButtonCallBack.gameObject.SetActive(true);
			}
			else if(errorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY)
			{
				_textLabel.text = GameLocalizationManager.GetTranslateText("Please Confirm");
				_iconSprite.enabled = false;
				_costumeIcon.enabled = true;
				
				_confirmButtonCallBack.gameObject.SetActive(true);
				_cancleButtonCallBack.gameObject.SetActive(true);
				_okButtonCallBack.gameObject.SetActive(false);
			}
			else
			{
				_iconSprite.enabled = false;
				_costumeIcon.enabled = false;
				
				_textLabel.text = errorCode.ToString();
				
				_confirmButtonCallBack.gameObject.SetActive(false);
				_cancleButtonCallBack.gameObject.SetActive(false);
				_okButtonCallBack.gameObject.SetActive(true);
			}
		}
	}
}
