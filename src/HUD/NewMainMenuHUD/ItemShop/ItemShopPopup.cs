/*
 * Shows a scrollable shop of coin, heart or diamond items and carries out a purchase when one is
 * picked. Setting takes the shop type, the popup manager and two callbacks, then fills a pool of
 * ItemBuyHUD rows sized for the largest catalogue list. Each row reports a pick to
 * OnBuyItemCallback. If Facebook reports a login, the pick is stored in _cachBuy and finished by
 * OnValidateLogin once the login check answers; otherwise BuyItem runs at once. BuyItem spends
 * wrench coins for coin and heart items directly, and hands diamond items to IAPManager, whose
 * complete, cancelled and failed events come back to this popup.
 */
using System;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Facebook;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.HUD.Facebook;
using Fenrivel.IGP;
using Fenrivel.IGP.IAP;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD.ItemShop
{
	public class ItemShopPopup : Popup
	{
		public enum EItemShopType
		{
			EIST_COINS,
			EIST_DIAMONDS,
			EIST_HEARTS
		}
		
		/// <summary>
		/// Holds the shop row picked while a Facebook login check is pending, so OnValidateLogin
		/// can finish that purchase; a default or reset instance holds nothing.
		/// </summary>
		private struct CachBuy
		{
			public IAPShopItem m_iapShopItem;
			public PurchasableItem m_purhcasableItem;

			public CachBuy(IAPShopItem iapShopItem, PurchasableItem purchaseableItem)
			{
				m_iapShopItem = iapShopItem;
				m_purhcasableItem = purchaseableItem;
			}

			/// <summary>
			/// True when either reference is set; OnValidateLogin uses this to ignore login results
			/// that this popup did not ask for.
			/// </summary>
			public bool m_hasCachData
			{
				get
				{
					return m_iapShopItem != null ||
					       m_purhcasableItem != null;
				}
			}
			
			public void Reset()
			{
				m_iapShopItem = null;
				m_purhcasableItem = null;
			}
		}

		EItemShopType _shopType;

		[SerializeField] private ItemBuyHUD _itemBuyHUDPrefab;
		[SerializeField] private UIGrid _uiGrid;
		[SerializeField] private UIDraggablePanel _dragablePanel;
		[SerializeField] private ButtonCallBack _closeButtonCallBack;
		[SerializeField] private UILabel _shopLabel;
		/// <summary>
		/// One row per index, built once by CreateOutfitBuyHUDPool and reused by every shop type;
		/// rows beyond the current list are deactivated.
		/// </summary>
		ItemBuyHUD[] _itemBuyHUDPool;

		IAPManager _iapManager;

		Action _onOpenDiamondsShopAction;
		/// <summary>
		/// Shows a reward popup with the item icon, its localized description and a float (2f at
		/// each call here); when null, purchases skip that popup.
		/// </summary>
		Action<Texture2D, string, float> _onOpenGetOutfittPopup;
		Action _onOpenConnectingServerPopup;
		PopupManager _popupManager;
		FacebookManager _facebookManager;

		CachBuy _cachBuy;

		/// <summary>
		/// OnDestroy removes these subscriptions, so both managers must still be reachable when the
		/// popup is destroyed.
		/// </summary>
		protected override void OnInitialize()
		{
			base.OnInitialize();
			CreateOutfitBuyHUDPool();

			_facebookManager = ApplicationFactory.GetFacebookManager();
			_facebookManager.me_onValidateLogin += OnValidateLogin;

			_closeButtonCallBack.m_OnPress = OnClosePopupClick;

			_iapManager = ApplicationFactory.GetIAPManager();
			_iapManager.m_onPurchaseComplete += OnPurchaseInAppPurchaseComplete;
			_iapManager.m_onPurchaseCancelled += OnPurchaseInAppPurchaseStop;
			_iapManager.m_onPurchaseFailed += OnPurchaseInAppPurchaseStop;
		}

		/// <summary>
		/// Runs for both a cancelled and a failed store purchase and reopens the shop with the last
		/// settings, so the player gets back the list that BuyItem hid.
		/// </summary>
		void OnPurchaseInAppPurchaseStop(PurchasableItem purchaseableItem)
		{
			_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
		}

		/// <summary>
		/// Closes the top popup (BuyItem leaves a PleaseWait message open while the store runs),
		/// then finds the diamond catalogue entry whose m_id matches the store item's Id. The
		/// bundle count goes to AddCoins' second argument with zero as the first, and the profile
		/// is saved; if no entry matches, nothing is granted.
		/// </summary>
		void OnPurchaseInAppPurchaseComplete(PurchasableItem purchaseableItem)
		{
			_popupManager.HideLastPopup();
				
			ShopItemAssetCollection shopItemAssetCollection = ApplicationFactory.GetShopItemAssetCollection();
			for (int index = 0; index < shopItemAssetCollection.m_shopDiamondItems.Length; index++)
			{
				IAPShopItem iapShopItem = shopItemAssetCollection.m_shopDiamondItems[index];
				if (iapShopItem.m_id == purchaseableItem.Id)
				{
					GA.API.Business.NewEvent(string.Format("Purchase:DiamondShop:{0}", iapShopItem.m_itemCountWithBonus),
					              "Money", 0);
					
					PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
					playerProfile.AddCoins(0, (uint)iapShopItem.m_itemCountWithBonus);
					playerProfile.SaveProfile();
					
					if (_onOpenGetOutfittPopup != null)
					{
						_onOpenGetOutfittPopup(iapShopItem.m_icon, LocalizeItemDesc(iapShopItem), 2f);
					}
					// Stops at the first match, so a duplicated id grants only once.
					break;
				}
			}
		}

		/// <summary>
		/// The translated text is used as a format string with the bundle count as {0}; e.g. a text
		/// of "{0} Coins" and a count of 500 give "500 Coins". An empty key gives an empty string.
		/// </summary>
		string LocalizeItemDesc(IAPShopItem shopItem)
		{
			string originalDesc = string.IsNullOrEmpty(shopItem.m_itemStringKey) ? string.Empty : GameLocalizationManager.GetTranslateText(shopItem.m_itemStringKey);
			return string.Format(originalDesc, shopItem.m_itemCountWithBonus);
		}

		/// <summary>
		/// While Facebook is logged in, the purchase waits for ValidateLogin to answer through
		/// OnValidateLogin, with the PleaseWait message open across the check.
		/// </summary>
		void OnBuyItemCallback(IAPShopItem shopItem, PurchasableItem purchasableItem)
		{
			if (_facebookManager.m_isLogin == false)
			{
				BuyItem(shopItem, purchasableItem);
				return;
			}

			_popupManager.ShowPopup(typeof(MessagePopUp), "PleaseWait", false);

			_cachBuy = new CachBuy(shopItem, purchasableItem);
			Debug.Log("Have Cach Data : " + _cachBuy.m_hasCachData);
			Debug.Log("Call ValidateLogin");
			_facebookManager.ValidateLogin();
		}
		
		/// <summary>
		/// Every branch needs m_wrenchCoin of at least m_diamondPrice; otherwise only the
		/// diamond-shop callback runs and this popup stays open. E.g. with 30 wrenches, an item
		/// priced 50 opens the diamond shop, while one priced 20 is bought and the popup hides.
		/// </summary>
		void BuyItem(IAPShopItem shopItem, PurchasableItem purchasableItem)
		{
			PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();			
			if (playerProfile.m_wrenchCoin >= shopItem.m_diamondPrice)
			{
				// Heart and coin items are paid in wrenches on the spot: consume the price, add
				// the bundle count, save, then show the reward popup.
				if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_HEART)
				{
					GA.API.Business.NewEvent(string.Format("Purchase:ProteinBarShop:{0}", shopItem.m_itemCountWithBonus), "Diamond", shopItem.m_diamondPrice);
					
					playerProfile.ConsumeWrenches((uint)shopItem.m_diamondPrice);					
					playerProfile.AddHearts(shopItem.m_itemCountWithBonus);
					playerProfile.SaveProfile();
					
					if (_onOpenGetOutfittPopup != null)
					{
						// The wait message is only up when the purchase came through
						// OnValidateLogin, so it is closed before the reward popup appears.
						if (_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.HideLastPopup();
						}
						
						_onOpenGetOutfittPopup(shopItem.m_icon, LocalizeItemDesc(shopItem), 2f);
					}			
					else if (_popupManager.IsShow(typeof(ItemShopPopup)) == false)
					{
						// Reached only without a reward callback and while no ItemShopPopup is
						// shown; it logs a not-enough-diamond event and reopens the shop.
						GA.API.Business.NewEvent("Purchase:ProteinBarShop:NotEnoughDiamond", "Diamond", 0);
						_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
					}
				}
				else if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_COIN)
				{
					GA.API.Business.NewEvent(string.Format("Purchase:CoinShop:{0}", shopItem.m_itemCountWithBonus), "Diamond", shopItem.m_diamondPrice);
					
					playerProfile.ConsumeWrenches((uint)shopItem.m_diamondPrice);					
					// Coins go to AddCoins' first argument, with zero as the second.
					playerProfile.AddCoins((uint)shopItem.m_itemCountWithBonus, 0);
					playerProfile.SaveProfile();
					
					if (_onOpenGetOutfittPopup != null)
					{
						if (_popupManager.IsShow(typeof(MessagePopUp)))
						{
							_popupManager.HideLastPopup();
						}
						
						_onOpenGetOutfittPopup(shopItem.m_icon, LocalizeItemDesc(shopItem), 2f);
					}			
					else if (_popupManager.IsShow(typeof(ItemShopPopup)) == false)
					{
						GA.API.Business.NewEvent("Purchase:CoinShop:NotEnoughDiamond", "Diamond", 0);
						_popupManager.ShowPopup(typeof(ItemShopPopup), _shopType, _popupManager, _onOpenDiamondsShopAction, _onOpenGetOutfittPopup);
					}
				}
				else if (shopItem.m_shopItemType == IAPShopItem.EShopItemType.ESIT_DIAMOND && purchasableItem != null)
				{					
					// Diamond items need a store item and are bought through IAPManager; the wait
					// message stays until the manager raises complete, cancelled or failed.
					if (_popupManager.IsShow(typeof(MessagePopUp)) == false)
					{
						_popupManager.ShowPopup(typeof(MessagePopUp), "PleaseWait", false);
					}
					
					GA.API.Business.NewEvent(string.Format("Purchase:DiamondShop:Try{0}", shopItem.m_itemCountWithBonus), "Money", 0);
					_iapManager.InitialPurchase(purchasableItem.Id);
				}
				
				// Hides the shop after any affordable pick, including a diamond pick without a
				// store item or a type matching no branch; OnPurchaseInAppPurchaseStop reopens it
				// if the store purchase does not finish.
				Hide();
			}
			else
			{
				// Setting must have supplied this action as its third entry before an unaffordable
				// pick reaches here.
				_onOpenDiamondsShopAction();
			}
		}

		/// <summary>
		/// Activates and initializes one pooled row per catalogue entry of the current shop type,
		/// sets the title and logs an open event, then deactivates the rest. E.g. with a pool of 6
		/// and 3 heart items, rows 0 to 2 show and rows 3 to 5 hide; a type matching no branch
		/// leaves usedItemCount at 0 and hides every row.
		/// </summary>
		void ShowItem()
		{
			// Builds the pool if it is still null; once it exists this returns at once.
			CreateOutfitBuyHUDPool();
			int usedItemCount = 0;
			ShopItemAssetCollection shopItemAssetCollection = ApplicationFactory.GetShopItemAssetCollection();
			if (_shopType == EItemShopType.EIST_HEARTS)
			{
				for (int i = 0; i < shopItemAssetCollection.m_shopHeartItems.Length; i++)
				{
					IAPShopItem shopItem = shopItemAssetCollection.m_shopHeartItems[i];
					_itemBuyHUDPool[i].gameObject.SetActive(true);
					_itemBuyHUDPool[i].Initialize(shopItem, OnBuyItemCallback);
				}
				
				usedItemCount = shopItemAssetCollection.m_shopHeartItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("ProteinBarShop");
				GA.API.Design.NewEvent("Open:ProteinBarShop");
			}
			else if (_shopType == EItemShopType.EIST_COINS)
			{
				for (int i = 0; i < shopItemAssetCollection.m_shopCoinItems.Length; i++)
				{
					IAPShopItem shopItem = shopItemAssetCollection.m_shopCoinItems[i];
					_itemBuyHUDPool[i].gameObject.SetActive(true);
					_itemBuyHUDPool[i].Initialize(shopItem, OnBuyItemCallback);
				}
				
				usedItemCount = shopItemAssetCollection.m_shopCoinItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("CoinShop");
				GA.API.Design.NewEvent("Open:CoinShop");
			}
			else if (_shopType == EItemShopType.EIST_DIAMONDS)
			{
				for (int i = 0; i < shopItemAssetCollection.m_shopDiamondItems.Length; i++)
				{
					IAPShopItem shopItem = shopItemAssetCollection.m_shopDiamondItems[i];
					_itemBuyHUDPool[i].gameObject.SetActive(true);
					// Diamond rows also get the store item for the same id, which BuyItem needs to
					// start a store purchase.
					PurchasableItem purchaseableItem = _iapManager.GetPurchasableById(shopItem.m_id);
					_itemBuyHUDPool[i].Initialize(shopItem, purchaseableItem, OnBuyItemCallback);
				}
				
				usedItemCount = shopItemAssetCollection.m_shopDiamondItems.Length;
				_shopLabel.text = GameLocalizationManager.GetTranslateText("DiamondShop");
				GA.API.Design.NewEvent("Open:DiamondShop");
			}

			for (int i = usedItemCount; i < _itemBuyHUDPool.Length; i++)
			{
				_itemBuyHUDPool[i].gameObject.SetActive(false);
			}
		}

		void HideItem()
		{
			// Does nothing while the pool is still null.
			if (_itemBuyHUDPool != null)
			{
				for (int i = 0; i < _itemBuyHUDPool.Length; i++)
				{
					_itemBuyHUDPool[i].gameObject.SetActive(false);
				}
			}	
		}

		/// <summary>
		/// Ignores results while no purchase is cached. SUCCESS and NOT_LOGIN both complete the
		/// cached purchase and clear the cache; ERROR stops game time and quits, after a
		/// FacebookWarningPopup when pm_popUpManager offers that type, otherwise at once. Any other
		/// value leaves the cache as is.
		/// </summary>
		void OnValidateLogin(EValidateLogin validate)
		{
			Debug.Log("Validating Login");

			if (_cachBuy.m_hasCachData == false)
			{
				return;
			}
			
			if (validate == EValidateLogin.SUCCESS || validate == EValidateLogin.NOT_LOGIN)
			{
				Debug.Log("Validate Login Buying Item Success.");
				
				BuyItem(_cachBuy.m_iapShopItem, _cachBuy.m_purhcasableItem);
				
				// Cleared after buying so a later login result does not repeat the purchase.
				_cachBuy.Reset();
			}
			else if (validate == EValidateLogin.ERROR)
			{
				// Game time is not restored afterwards, since both paths below end in Quit.
				Time.timeScale = 0f;
				
				if (pm_popUpManager != null && pm_popUpManager.HavePopupType(typeof(FacebookWarningPopup)))
				{
					Action action = new Action(OnHideWarning);
					pm_popUpManager.ShowPopup(typeof(FacebookWarningPopup), "Someone have login this account.", action);
				}
				else
				{
					Quit();
				}
			}
		}

		void Quit()
		{
			Application.Quit();
		}
		
		void OnHideWarning()
		{		
			Quit();
		}

		/// <summary>
		/// setting[0] must be an EItemShopType; later entries are optional. _popupManager and the
		/// reward callback become null when absent, while _onOpenDiamondsShopAction keeps any
		/// earlier value.
		/// </summary>
		public override void Setting(params object[] setting)
		{
			base.Setting(setting);

			_shopType = (EItemShopType)setting[0];
			_popupManager = null;

			if (setting.Length > 1)
			{
				_popupManager = (PopupManager)setting[1];
			}

			if (setting.Length > 2)
			{
				_onOpenDiamondsShopAction = (Action)setting[2];
			}

			_onOpenGetOutfittPopup = null;
			if (setting.Length > 3)
			{
				_onOpenGetOutfittPopup = (Action<Texture2D, string, float>)setting[3];
			}

			// Drops any purchase still waiting on a login check from an earlier opening.
			_cachBuy = new CachBuy(null, null);

			ShowItem();
		}
		/// <summary>
		/// Sizes the pool to the longest of the three catalogue lists, e.g. 4 coin, 3 heart and 6
		/// diamond items give 6 rows, so any shop type fits without new instances. Rows are
		/// parented to the grid with an identity local transform.
		/// </summary>
		void CreateOutfitBuyHUDPool()
		{
			if (_itemBuyHUDPool == null)
			{
				ShopItemAssetCollection shopItemAssetCollection = ApplicationFactory.GetShopItemAssetCollection();
				int poolCount = Mathf.Max(shopItemAssetCollection.m_shopCoinItems.Length, shopItemAssetCollection.m_shopHeartItems.Length);
				poolCount = Mathf.Max(poolCount, shopItemAssetCollection.m_shopDiamondItems.Length);
				
				_itemBuyHUDPool = new ItemBuyHUD[poolCount];

				Transform gridTransform = _uiGrid.transform;
				for (int i = 0; i < poolCount; i++)
				{
					_itemBuyHUDPool[i] = Instantiate(_itemBuyHUDPrefab) as ItemBuyHUD;
					Transform itemBuyHUDTransform = _itemBuyHUDPool[i].transform;

					itemBuyHUDTransform.parent = gridTransform;
					itemBuyHUDTransform.localPosition = Vector3.zero;
					itemBuyHUDTransform.localRotation = Quaternion.identity;
					itemBuyHUDTransform.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Resets the scroll panel once the open tween finishes, so the list starts at its reset
		/// position rather than where it was last dragged.
		/// </summary>
		protected override void OnTweenScalePopupFinish(UITweener tweener)
		{
			_dragablePanel.ResetPosition();
			base.OnTweenScalePopupFinish(tweener);
		}

		void OnDestroy()
		{
			_iapManager.m_onPurchaseComplete -= OnPurchaseInAppPurchaseComplete;
			_iapManager.m_onPurchaseCancelled -= OnPurchaseInAppPurchaseStop;
			_iapManager.m_onPurchaseFailed -= OnPurchaseInAppPurchaseStop;

			_facebookManager.me_onValidateLogin -= OnValidateLogin;
		}

		/// <summary>
		/// Hides on release (isPress false), not on press.
		/// </summary>
		void OnClosePopupClick(bool isPress)
		{
			if (!isPress)
			{
				Hide();
			}
		}
	}
}
