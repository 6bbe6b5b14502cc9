/*
 * Drives one outfit purchase button. It maps the current EOutfitBuyButtonType to a button sprite
 * and an optional currency icon, then shows either the stored price text or a localized action
 * label. The type can be set from the inspector, through m_outfitBuyButton, or refreshed with the
 * public UpdateOutfitBuyButton, and each path ends in the private UpdateOutfitBuyButton.
 * Initialize must supply the IModelInfo before an OWNED or WEAR type is shown, because the label
 * choice for those types reads its current model category.
 */
using UnityEngine;


using Fenrivel.BikePlayer.Profile;

using Fenrivel.HUD;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.GameLocalization;

using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class OutfitBuyButtonHUD : MonoBehaviour
	{
		#region Serialize variable
		[SerializeField]
		private EOutfitBuyButtonType _outfitBuyButton;
		
		/// <summary>
		/// Kept so that a price type can put the price back on the label after an OWNED, WEAR or
		/// UPGRADE state has hidden it.
		/// </summary>
		private string _priceText;
		[SerializeField]
		private UISprite _iconSprite;
		
		[SerializeField]
		private UIImageButton _imageButton;
		[SerializeField]
		private UILabel _priceLabel;
		[SerializeField]
		private UILabel _buttonTextLabel;
		
		[HideInInspector()]
		[SerializeField]
		private string _buyByCoinButtonSpriteName;
		[HideInInspector()]
		[SerializeField]
		private string _buyByDiamondButtonSpriteName;
		
		[SerializeField()]
		[HideInInspector()]
		private string _diamondSpriteName;
	
		[HideInInspector()]
		[SerializeField]
		private string _coinSpriteName;
		
		[SerializeField()]
		[HideInInspector()]
		private string _ownedSpriteName;
		
		[SerializeField()]
		[HideInInspector]
		private string _ownedButtonSpriteName;
		#endregion
		
		#region Private variable
		private IModelInfo _modelInfo;
		
		/// <summary>
		/// Makes Initialize take effect once; later calls keep the first model info.
		/// </summary>
		private bool _initialize = false;
		#endregion
		
		/// <summary>
		/// The setter refreshes the visuals only when the value changes, and passes the new value
		/// in before storing it. Setting the same type again does nothing.
		/// </summary>
		public EOutfitBuyButtonType m_outfitBuyButton
		{
			get { return _outfitBuyButton; }
			set
			{
				if(_outfitBuyButton != value)
				{
					UpdateOutfitBuyButton(value);
					_outfitBuyButton = value;
				}
			}
		}
		
		/// <summary>
		/// Writes the label at once, even while it is disabled. The stored text is applied again
		/// whenever a coin, diamond or real-money type is shown.
		/// </summary>
		public void SetPrice(string priceText)
		{
			_priceText = priceText;
			_priceLabel.text = priceText;
		}
		
		public void Initialize(IModelInfo modelInfo)
		{
			if(!_initialize)
			{
				_modelInfo = modelInfo;
				_initialize = true;
			}
		}
		
		/// <summary>
		/// Applies the serialized type at start, because the property setter does not run for
		/// inspector values.
		/// </summary>
		private void Start()
		{
			UpdateOutfitBuyButton(_outfitBuyButton);
		}
		
		/// <summary>
		/// Coin, real-money and upgrade types share the coin button sprite, and OWNED and WEAR
		/// share the owned button sprite. An empty icon name tells the caller to hide the icon.
		/// </summary>
		private void GetSpriteName(EOutfitBuyButtonType type, out string spriteButtonName, out string spriteIconName)
		{
			spriteButtonName = null;
			spriteIconName = null;
			
			switch(type)
			{
			case EOutfitBuyButtonType.BUY_BY_COIN:
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = _coinSpriteName;
				break;
			case EOutfitBuyButtonType.BUY_BY_DIAMOND:
				spriteButtonName = _buyByDiamondButtonSpriteName;
				spriteIconName = _diamondSpriteName;
				break;
			case EOutfitBuyButtonType.OWNED:
				spriteButtonName = _ownedButtonSpriteName;
				spriteIconName = string.Empty;
				break;
			case EOutfitBuyButtonType.WEAR:
				spriteButtonName = _ownedButtonSpriteName;
				spriteIconName = _ownedSpriteName;
				break;
			case EOutfitBuyButtonType.BUY_WITH_REAL_MONEY:
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = string.Empty;
				break;
			case EOutfitBuyButtonType.UPGRADE:
				spriteButtonName = _buyByCoinButtonSpriteName;
				spriteIconName = string.Empty;
				break;
			}
		}
		
		/// <summary>
		/// Public refresh that keeps the current type, for example after SetPrice or after the
		/// model category changed.
		/// </summary>
		public void UpdateOutfitBuyButton()
		{
			UpdateOutfitBuyButton(_outfitBuyButton);
		}
		
		private void UpdateOutfitBuyButton(EOutfitBuyButtonType type)
		{
			// Does nothing when the image button, its target sprite or the icon sprite is not
			// assigned.
			if(_imageButton != null && _imageButton.target != null && _iconSprite != null)
			{
				string spriteButtonName, spriteIconName;
				
				GetSpriteName(type, out spriteButtonName, out spriteIconName);
				
				// Normal, hover and disabled all get the same sprite, so the button looks the same
				// in every state.
				_imageButton.normalSprite = spriteButtonName;
				_imageButton.hoverSprite = spriteButtonName;
				_imageButton.disabledSprite = spriteButtonName;
				_imageButton.target.spriteName = spriteButtonName;
				if(spriteIconName != string.Empty)
				{
					_iconSprite.spriteName = spriteIconName;
					_iconSprite.gameObject.SetActive(true);
				}
				else
				{
					_iconSprite.gameObject.SetActive(false);
				}
				
				// OWNED and WEAR replace the price with text. On a humanoid, WEAR reads "PutOn";
				// on a bike it reads "Use"; OWNED reads "Owned" for both. Any other category
				// leaves both labels as they were.
				if(type == EOutfitBuyButtonType.OWNED || type == EOutfitBuyButtonType.WEAR)
				{
					if(_modelInfo.m_currentModelCategory == Fenrivel.Customization.EModelCategory.HUMANOID)
					{
						_priceLabel.enabled = false;
						_buttonTextLabel.enabled = true;
						
						if(type == EOutfitBuyButtonType.WEAR)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("PutOn");
						}
						else if(type == EOutfitBuyButtonType.OWNED)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Owned");
						}
					}
					else if(_modelInfo.m_currentModelCategory == Fenrivel.Customization.EModelCategory.BIKE)
					{
						_priceLabel.enabled = false;
						_buttonTextLabel.enabled = true;
						
						if(type == EOutfitBuyButtonType.WEAR)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Use");
						}
						else if(type == EOutfitBuyButtonType.OWNED)
						{
							_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Owned");
						}
					}
				}
				else if(type == EOutfitBuyButtonType.UPGRADE)
				{
					_priceLabel.enabled = false;
					_buttonTextLabel.enabled = true;
					
					_buttonTextLabel.text = GameLocalizationManager.GetTranslateText("Upgrade");
				}
				else
				{
					_buttonTextLabel.enabled = false;
					_priceLabel.enabled = true;
					_priceLabel.text = _priceText;
				}
			}
		}
	}
}
