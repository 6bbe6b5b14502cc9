/*
 * Shows one shop entry and reports which item the player chose to buy. One of the two Initialize
 * overloads fills the count label, price button, icon and bonus badge, and stores the item and a
 * purchase callback. Start hooks the buy button's click to OnClickBuy, which hands the stored
 * items to that callback. The first overload sets up a real-money price from a PurchasableItem.
 * The second sets up a diamond price and leaves the PurchasableItem null.
 */
using UnityEngine;
using Fenrivel.IGP.IAP;
using System.Globalization;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.NewMainMenuHUD.ItemShop
{
	public class ItemBuyHUD : MonoBehaviour
	{
		[SerializeField]
		private GameObject _extraBonusParent;

		[SerializeField]
		private UILabel _bonusLabel;

		[SerializeField]
		private OutfitBuyButtonHUD _buyButton;

		[SerializeField]
		private UILabel _itemNumLabel;

		[SerializeField]
		private UITexture _icon;

		/// <summary>
		/// Found on the buy button's own GameObject in Start. Any later lookup depends on that
		/// component being there.
		/// </summary>
		private ButtonCallBack _buyButtonCallback;

		/// <summary>
		/// Set only by Initialize. A click before Initialize runs does nothing, because OnClickBuy
		/// checks this for null.
		/// </summary>
		private System.Action<IAPShopItem, PurchasableItem> _callbackOnBuyItem;

		private IAPShopItem _iapShopItem;
		private PurchasableItem _purchasableItem;

		private void Start()
		{
			// Start subscribes once, so calling Initialize again only swaps the stored item and
			// callback and never adds duplicate handlers.
			_buyButtonCallback = _buyButton.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
			if(_buyButtonCallback != null)
			{
				_buyButtonCallback.m_OnClick += OnClickBuy;
			}
		}

		private void OnClickBuy()
		{
			if(_callbackOnBuyItem != null)
			{
				// Passes whatever the last Initialize stored. For the diamond overload the second
				// argument is null.
				_callbackOnBuyItem(_iapShopItem, _purchasableItem);
			}
		}

		public void Initialize(IAPShopItem shopItem, PurchasableItem purchasableItem
		                       , System.Action<IAPShopItem, PurchasableItem> onBuyItemCallback)
		{
			int itemCount = shopItem.m_itemCountWithBonus;
			// Always formats with en-US grouping whatever the device locale is, so 12500 shows as
			// "12,500".
			_itemNumLabel.text = itemCount.ToString("N0",CultureInfo.CreateSpecificCulture("en-US"));

			_purchasableItem = purchasableItem;

			_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.BUY_WITH_REAL_MONEY;
			_buyButton.SetPrice(purchasableItem.localizedPriceString);
			
			_icon.mainTexture = shopItem.m_icon;
			_icon.MakePixelPerfect();

			// Either a ratio or a flat count turns the badge on. m_bonusType alone decides which
			// of the two values is printed.
			if(shopItem.m_bonusRatio > 0f || shopItem.m_bonusItemCount > 0)
			{
				_extraBonusParent.gameObject.SetActive(true);
				if(shopItem.m_bonusType == IAPShopItem.EBonusType.EBT_PERCENT)
				{
					// The ratio is a fraction, so 0.25 becomes 25, and 0.333 rounds to 33.
					int percentBonus = Mathf.RoundToInt(shopItem.m_bonusRatio * 100f);
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraPercentBonus"), percentBonus);
				}
				else
				{
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraCountBonus"), shopItem.m_bonusItemCount);
				}
			}
			else
			{
				_extraBonusParent.gameObject.SetActive(false);
			}
			_iapShopItem = shopItem;
			_callbackOnBuyItem = onBuyItemCallback;
		}


		public void Initialize(IAPShopItem shopItem, System.Action<IAPShopItem, PurchasableItem> onBuyItemCallback)
		{
			// Cleared so a click on a reused entry cannot pass a stale real-money item.
			_purchasableItem = null;

			int itemCount = shopItem.m_itemCountWithBonus;
			_itemNumLabel.text = itemCount.ToString("N0",CultureInfo.CreateSpecificCulture("en-US"));

			// When m_diamondPrice is zero or less, the button type and price text are left as they
			// were.
			if(shopItem.m_diamondPrice > 0)
			{
				_buyButton.m_outfitBuyButton = EOutfitBuyButtonType.BUY_BY_DIAMOND;
				_buyButton.SetPrice(shopItem.m_diamondPrice.ToString());
			}
			_icon.mainTexture = shopItem.m_icon;
			_icon.MakePixelPerfect();

			if(shopItem.m_bonusRatio > 0f || shopItem.m_bonusItemCount > 0)
			{
				_extraBonusParent.gameObject.SetActive(true);
				if(shopItem.m_bonusType == IAPShopItem.EBonusType.EBT_PERCENT)
				{
					int percentBonus = Mathf.RoundToInt(shopItem.m_bonusRatio * 100f);
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraPercentBonus"), percentBonus);
				}
				else
				{
					_bonusLabel.text = string.Format(GameLocalizationManager.GetTranslateText("ExtraCountBonus"), shopItem.m_bonusItemCount);
				}
			}
			else
			{
				_extraBonusParent.gameObject.SetActive(false);
			}
			_iapShopItem = shopItem;
			_callbackOnBuyItem = onBuyItemCallback;
		}
	}
}
