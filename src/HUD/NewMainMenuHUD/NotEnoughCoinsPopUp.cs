/*
 * Shows a popup for a shortage of coins, diamonds or hearts. OnInitialize wires the no and ok
 * buttons to close the popup and the yes button to run the store callback. Setting reads the popup
 * type and a callback from its arguments and chooses which buttons and text to show. Both the yes
 * and no paths clear the stored callback afterwards.
 */
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NotEnoughCoinsPopUp : Popup
	{
		public enum EPopupType
		{
			EPT_COINS,
			EPT_DIAMONDS,
			EPT_HEARTS,
		}

		[SerializeField]
		private ButtonCallBack m_noButtonCallback;
		[SerializeField]
		private ButtonCallBack m_yesButtonCallback;
		
		[SerializeField]
		private ButtonCallBack m_okButtonCallback;

		private EPopupType _popupType;
		[SerializeField]
		private string _coinsTextStringKey;
		[SerializeField]
		private string _diamondsTextStringKey;
		[SerializeField]
		private string _heartsTextStringKey;
		
		[SerializeField]
		private UILabel _textQuestionLabel;
		
		public System.Action m_onItemStore;
		
		protected override void OnInitialize()
		{
			m_noButtonCallback.m_OnClick += OnNoButtonPress;
			m_okButtonCallback.m_OnClick += OnNoButtonPress;
			
			m_yesButtonCallback.m_OnClick += OnYesButtonPress;
		}

		/// <summary>
		/// setting[0] is the popup type as a boxed int, and setting[1] is an optional
		/// System.Action. A value of another type becomes null and adds nothing.
		/// </summary>
		public override void Setting (params object[] setting)
		{
			int tempInt = (int) setting[0];
			EPopupType popupType = (EPopupType) tempInt;
			if(popupType == EPopupType.EPT_COINS)		
			{
				m_noButtonCallback.gameObject.SetActive(true);
				m_yesButtonCallback.gameObject.SetActive(true);
				m_okButtonCallback.gameObject.SetActive(false);
				_textQuestionLabel.text = GameLocalizationManager.GetTranslateText( _coinsTextStringKey );
			}
			else if(popupType == EPopupType.EPT_DIAMONDS)		
			{
				m_noButtonCallback.gameObject.SetActive(true);
				m_yesButtonCallback.gameObject.SetActive(true);
				m_okButtonCallback.gameObject.SetActive(false);
				_textQuestionLabel.text = GameLocalizationManager.GetTranslateText( _diamondsTextStringKey );
			}
			else if(popupType == EPopupType.EPT_HEARTS)		
			{
				// Hearts only offer an OK button, which closes the popup. The text is filled with
				// the minutes and seconds until the next heart.
				m_noButtonCallback.gameObject.SetActive(false);
				m_yesButtonCallback.gameObject.SetActive(false);
				m_okButtonCallback.gameObject.SetActive(true);
				PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
				_textQuestionLabel.text = string.Format(GameLocalizationManager.GetTranslateText( _heartsTextStringKey ),
				                                      playerProfile.m_timeLeftTillNextHeart.Minutes,
				                                      playerProfile.m_timeLeftTillNextHeart.Seconds);
			}
			

			// Uses += so any callback still stored from an earlier call would run as well. The yes
			// and no handlers reset it to null.
			m_onItemStore += setting[1] as System.Action;
		}

		/// <summary>
		/// Runs the store callback but does not call Hide itself.
		/// </summary>
		private void OnYesButtonPress()
		{
			if(m_onItemStore != null)
			{
				m_onItemStore();
			}
			m_onItemStore = null;
		}

		private void OnNoButtonPress()
		{
			Hide();
		   	m_onItemStore = null;
		}
	}
}
