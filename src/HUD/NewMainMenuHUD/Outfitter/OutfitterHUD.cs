/*
 * Drives the outfit and bike shop screen. A pool of OutfitBuyHUD entries is built once in Awake,
 * sized for the largest category. Each time the screen is enabled, the pool is refilled with the
 * sorted sets of the category that the OutfitterModelHUD is showing. Each entry reports buy,
 * preview, wear and upgrade clicks back here: previews only change the displayed model, wearing
 * saves the set to the profile, and buying or upgrading goes through the VirtualEconomicManager,
 * whose error codes open shortage popups that lead on to the coin and diamond shops. Initialize
 * must supply the PopupManager before any click that shows a popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.GameLocalization;
using Fenrivel.GameService;
using Fenrivel.Customization;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Factory;
namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class OutfitterHUD : MonoBehaviour
	{
	    [SerializeField]
	    private OutfitBuyHUD    _outfitBuyHUDPrefab;
	    [SerializeField]
	    private UIGrid     _uiGrid;
	    [SerializeField]
	    private OutfitterModelHUD  _outfitterModelHUD;
	    [SerializeField]
	    private UIDraggablePanel       _dragablePanel;
	    [SerializeField]
	    private ButtonCallBack    _backButtonCallback;
	    [SerializeField]
	    private UILabel  _headerLabel;

	    /// <summary>
	    /// Shared by every category; SetBuyHUD keeps the entries in use as an active prefix of the
	    /// array, which the highlight and wear loops depend on.
	    /// </summary>
	    private OutfitBuyHUD[]   _outfitBuyHUDPool;
	    private VirtualEconomicManager    _vem;
	    private bool    _isInitialized = false;
	    /// <summary>
	    /// Set by Start so OnEnable can tell the first enable, which Unity runs before Start, apart
	    /// from later ones.
	    /// </summary>
	    private bool    _start = false;
	    private PopupManager      _popupManager;

	    void Awake()
	    {
	        _vem = Factory.ApplicationFactory.GetVirtualEconomicManager();
	        // The pool is sized from the manager's category data here, so that data has to be
	        // loaded before this component wakes.
	        CreateOutfitBuyHUDPool();  

	        _backButtonCallback.m_OnClick += OnBackButtonPress;
	    }

	    void OnEnable()
	    {
	        // The list is rebuilt on every enable, so returning to the screen or switching
	        // category always shows the current sets and state.
	        SetBuyHUD(_outfitterModelHUD.m_currentModelCategory);
	        // The first enable happens before Start, so only later enables reset the scroll
	        // panel's position.
	        if (_start)
	        {
	            _dragablePanel.ResetPosition();
	        }   
	    }

	    public void Start()
	    {
	        _start = true;
	    }
	    
	    public void Initialize(PopupManager popupManager)
	    {
	        // Only the first call takes effect; later calls keep the PopupManager from the first
	        // one.
	        if (!_isInitialized)
	        {
	            _isInitialized = true;
	            _popupManager = popupManager;
	        }
	    }
	    
	    private void SetBuyHUD(EModelCategory modelCategory)
	    {

	        // Categories other than BIKE and HUMANOID leave the header text unchanged.
	        if (modelCategory == EModelCategory.BIKE)
	        {
	            _headerLabel.text = GameLocalizationManager.GetTranslateText("BikeShop");
	        }
	        else if (modelCategory == EModelCategory.HUMANOID)
	        {
	            _headerLabel.text = GameLocalizationManager.GetTranslateText("Outfitter");
	        }

	        // The indexer needs an entry for this category and throws KeyNotFoundException if the
	        // manager has none.
	        Dictionary<string, VirtualGoodSetInfo> setsOfCategory = _vem.m_modelSetGoodByCategory[modelCategory];
	        List<VirtualGoodSetInfo> vgsiList = new List<VirtualGoodSetInfo>();
	        foreach (VirtualGoodSetInfo vgsi in setsOfCategory.Values)
	        {
	            vgsiList.Add(vgsi);
	        }
	        // Dictionary order is not defined, so the values are copied into a list and sorted
	        // with VirtualGoodSetInfoOrderClass to fix the display order.
	        vgsiList.Sort(new VirtualGoodSetInfoOrderClass());

	        int i = 0;
	        foreach (VirtualGoodSetInfo vgsi in vgsiList)
	        {
	            // The pool is sized to the largest category, so this guard normally never trips;
	            // any surplus sets would simply not be shown.
	            if (i >= _outfitBuyHUDPool.Length)
	            {
	                break;
	            }
	            _outfitBuyHUDPool[i].gameObject.SetActive(true);
	            _outfitBuyHUDPool[i].SetVirtualGoodSetInfo(vgsi);
	            if (modelCategory == Customization.EModelCategory.BIKE)
	            {
	                _outfitBuyHUDPool[i].ChangeToBikeMode();
	            }
	            else if (modelCategory == Customization.EModelCategory.HUMANOID)
	            {
	                _outfitBuyHUDPool[i].ChangeToOutfitterMode();
	            }
	            ++i;
	        }
	        // Example: with a pool of 8 and 5 bike sets, entries 0 to 4 are filled and 5 to 7
	        // hidden, keeping the active entries as a prefix.
	        for (; i < _outfitBuyHUDPool.Length; ++i)
	        {
	            _outfitBuyHUDPool[i].gameObject.SetActive(false);
	        }
	        string currentModelSetID = _outfitterModelHUD.GetCurrentModelSetID();
	        VirtualGoodSetInfo vgsiu;

	        // A set is highlighted only if the model's current set ID is known to the manager and
	        // the whole set is usable; otherwise null is passed, which matches no entry holding a
	        // set.
	        if (currentModelSetID == null || !_vem.m_modelSetGood.TryGetValue(currentModelSetID, out vgsiu) || !vgsiu.m_canUseWholeSet)
	        {
	            vgsiu = null;
	        }
	        UpdateSelectHighlight(vgsiu);
	        UpdateHUDWear();
	    }
	    
	    private void CreateOutfitBuyHUDPool()
	    {
	        // Takes the largest set count over all enum values that have an entry; for example, 5
	        // bike sets and 8 humanoid sets give 8 entries.
	        int maxLength = int.MinValue;
	        EModelCategory[] modelCategoryArray = Enum.GetValues(typeof(EModelCategory)) as EModelCategory[];
	        Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> setsByCategory = _vem.m_modelSetGoodByCategory;
	        for (int i = 0; i < modelCategoryArray.Length; ++i)
	        {
	            Dictionary<string, VirtualGoodSetInfo> modelSet;
	            if (setsByCategory.TryGetValue(modelCategoryArray[i], out modelSet))
	            {
	                int length = modelSet.Count;
	                if (length > maxLength)
	                {
	                    maxLength = length;
	                }
	            }
	        }
	        _outfitBuyHUDPool = new OutfitBuyHUD[maxLength];

	        Transform parent = _uiGrid.transform;
	        for (int i = 0; i < _outfitBuyHUDPool.Length; ++i)
	        {
	            _outfitBuyHUDPool[i] = Instantiate(_outfitBuyHUDPrefab) as OutfitBuyHUD;
	            Transform trans = _outfitBuyHUDPool[i].transform;
	            // The local transform is reset after reparenting so each entry starts at the
	            // grid's origin with unit scale for the UIGrid to lay out.
	            trans.parent = parent;
	            trans.localPosition = Vector3.zero;
	            trans.localRotation = Quaternion.identity;
	            trans.localScale = Vector3.one;
	            // Every entry shares this manager and model HUD and calls back into the four
	            // button handlers below.
	            _outfitBuyHUDPool[i].Initialize(_vem, _outfitterModelHUD, OnBuyClick,OnFrameClick, OnOpenUpgradePopupButtonClick, OnWearClick);
	        }
	    }

	    private void UpdateSelectHighlight(VirtualGoodSetInfo vgsi)
	    {
	        // The loop stops at the first inactive entry, relying on SetBuyHUD having left the
	        // active entries as a prefix.
	        for (int i = 0; i < _outfitBuyHUDPool.Length && _outfitBuyHUDPool[i].gameObject.activeSelf; ++i)
	        {
	            _outfitBuyHUDPool[i].m_showSelectHighlight = (_outfitBuyHUDPool[i].m_virtualGoodSetInfo == vgsi);
	        }
	    }

	    private void UpdateHUDWear()
	    {
	        string modelSetID = _outfitterModelHUD.GetCurrentModelSetID();
	        for (int i = 0; i < _outfitBuyHUDPool.Length && _outfitBuyHUDPool[i].gameObject.activeSelf; ++i)
	        {
	            // Wear is decided by comparing set IDs with the displayed model's set ID rather
	            // than by comparing set objects.
	            _outfitBuyHUDPool[i].m_wear = (_outfitBuyHUDPool[i].m_virtualGoodSetInfo.m_setID == modelSetID);
	        }
	    }

	    #region Popup CallBack

	    private void OnShowGetOutfitterPopup(Texture2D icon, string itemDesc, float duration)
	    {
	        // Given to the item shop as its reward callback; shows the got-outfit popup with the
	        // icon, text and duration in seconds that the shop supplies.
	        GetOutfitPopup getOutfitPopup = _popupManager.ShowPopup(typeof(GetOutfitPopup))
	            as GetOutfitPopup;
	        getOutfitPopup.Setting(icon, itemDesc, duration);
	    }

	    private void OnOpenUpgradePopupButtonClick(VirtualGoodSetInfo vgsi)
	    {
	        int currentBikeLevel = 0;
	        string bikeFrameKey = string.Empty;
	        // The set's bike elements are scanned for the frame part, whose ID keys the profile's
	        // bike level. Without a frame, the level stays 0 and the key stays empty; with several
	        // frames, the last one visited wins.
	        Dictionary<string, PartCustomElement> bikeDict = vgsi.m_customizationSetInfo.m_customElementDict[EModelType.BIKE];
	        foreach (KeyValuePair<string, PartCustomElement> kvp in bikeDict)
	        {
	            PartCustomElement customElement = kvp.Value;

	            if (customElement.m_part == EPart.BIKE_FRAME)
	            {
	                bikeFrameKey = customElement.m_partId;

	                PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
	                currentBikeLevel = playerProfile.GetBikeLevel(bikeFrameKey);
	            }
	        }

	        // The list holds one entry per level, so the popup opens only when a next level
	        // exists. With 4 entries, a bike at level 3 shows nothing, while a bike at level 1
	        // compares entries 1 and 2.
	        if (currentBikeLevel < vgsi.m_customizationSetInfo.m_objectUpgradeInfoList.Length - 1)
	        {
	            int currentEnergy = 0;
	            List<string> currentSpecStirngList = new List<string>();
	            // Current level's specs; the energy (the popup's first number) is split out and every other
	            // element becomes a display string.
	            ObjectUpgradeInfo objectUpgradeInfo = vgsi.m_customizationSetInfo.m_objectUpgradeInfoList[
	                currentBikeLevel ];
	            for (int i = 0; i < objectUpgradeInfo.m_objectUpgradeElements.Length; i++)
	            {
	                ObjectUpgradeElement element = objectUpgradeInfo.m_objectUpgradeElements[i];
	                if (element.m_key == EUpgradeType.EUK_ENERGY)
	                {
	                    // The energy value is truncated to an int for display.
	                    currentEnergy = (int)element.m_value;
	                }
	                else
	                {
	                    currentSpecStirngList.Add(
	                        ObjectUpgradeInfo.GetUpgradeString(element.m_key, element.m_value)
	                        );
	                }
	            }

	            int nextEnergy = 0;
	            List<string> nextSpecStirngList = new List<string>();
	            objectUpgradeInfo = vgsi.m_customizationSetInfo.m_objectUpgradeInfoList[
	                currentBikeLevel + 1];
	            for (int i = 0; i < objectUpgradeInfo.m_objectUpgradeElements.Length; i++)
	            {
	                ObjectUpgradeElement element = objectUpgradeInfo.m_objectUpgradeElements[i];
	                if (element.m_key == EUpgradeType.EUK_ENERGY)
	                {
	                    nextEnergy = (int)element.m_value;
	                }
	                else
	                {
	                    nextSpecStirngList.Add(
	                        ObjectUpgradeInfo.GetUpgradeString(element.m_key, element.m_value)
	                    );
	                }
	            }

	            // The charge comes from the progression rules for the next level.
	            uint cost = PlayerProgressionInfo.GetCoinsRequiredForBikeUpgrade(
	                currentBikeLevel+1,vgsi.m_customizationSetInfo.m_objectUpgradeInfoList);
	            // Arguments in order are the current energy, current specs, next energy, next
	            // specs, cost, frame key and set name.
	            Popup popup = _popupManager.ShowPopup(typeof(BikeUpgradePopup),
	                currentEnergy,currentSpecStirngList,nextEnergy, nextSpecStirngList, cost, 
	                bikeFrameKey,vgsi.m_setName);
	            var bikeupgradePopup = popup as BikeUpgradePopup;
	            // The popup's upgrade button is routed to OnBikeUpgradeClick.
	            bikeupgradePopup.SetUpgradeButtonCallback(OnBikeUpgradeClick);
	        }
	    }

	    private void OnShowNotEnoughDiamondsPopup()
	    {
	        // This shortage popup's button leads to the diamond shop.
	        Action notEnoughCoinCallback = OnOpenDiamondsShop;
	        _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), ItemShop.ItemShopPopup.EItemShopType.EIST_DIAMONDS,
	            notEnoughCoinCallback);
	    }

	    private void OnOpenCoinsShop()
	    {
	        Action notEnoughCoinCallback = OnShowNotEnoughDiamondsPopup;
	        Action<Texture2D, string, float> getOutfitterCallback = OnShowGetOutfitterPopup;
	        // The coin tab of the item shop gets the popup manager plus both callbacks, so it can
	        // raise the diamond shortage popup and the got-outfit popup itself; the diamond
	        // variant below differs only in its tab.
	        _popupManager.ShowPopup(typeof(ItemShop.ItemShopPopup), ItemShop.ItemShopPopup.EItemShopType.EIST_COINS, _popupManager, 
	            notEnoughCoinCallback, getOutfitterCallback);
	    }

	    private void OnOpenDiamondsShop()
	    {
	        Action notEnoughCoinCallback = OnShowNotEnoughDiamondsPopup;
	        Action<Texture2D, string, float> getOutfitterCallback = OnShowGetOutfitterPopup;
	        _popupManager.ShowPopup(typeof(ItemShop.ItemShopPopup), ItemShop.ItemShopPopup.EItemShopType.EIST_DIAMONDS, _popupManager, 
	            notEnoughCoinCallback, getOutfitterCallback);
	    }

	    #endregion
	    #region Button CallBack

	    private void OnBuyClick(VirtualGoodSetInfo vgsi)
	    {
	        // Only three error codes are handled here; any other code shows no popup.
	        EBuyVirtualGoodErrorCode errorCode = _vem.BuyVirtualGood(vgsi.m_setID);
	        if (errorCode == EBuyVirtualGoodErrorCode.SUCCESS)
	        {
	            //show message
	            Texture2D icon;
	            // The icon is picked for the model type currently displayed, and the set name is
	            // translated before the popup shows it for 2 seconds.
	            vgsi.GetVirtualGoodSetIcon(_outfitterModelHUD.m_currentModelType, out icon);
	            string itemDesc = vgsi.m_setName;
	            GetOutfitPopup getOutfitPopup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
	            getOutfitPopup.Setting(icon, GameLocalization.GameLocalizationManager.GetTranslateText(itemDesc), 2.0f);

	            AchievementTracker achievementTracker = Factory.ApplicationFactory.GetAchievementTracker();
	            // Achievements are rechecked against the local profile only after a successful
	            // purchase, and only when a tracker exists.
	            if (achievementTracker != null)
	            {
	                achievementTracker.TestWithLocalProfile();
	            }
	        }
	        else if (errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN)
	        {
	            Action openCoinShopCallBack = OnOpenCoinsShop;
	            // A nut-coin shortage offers the coin shop; the wrench-coin shortage below offers
	            // the diamond shop.
	            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), 
	                NotEnoughCoinsPopUp.EPopupType.EPT_COINS, 
	                openCoinShopCallBack);
	        }
	        else if (errorCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN)
	        {
	            Action openDiamondShopCallBack = OnOpenDiamondsShop;
	            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp),
	                NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS,
	            openDiamondShopCallBack);
	        }
	        // Runs whatever the outcome, so the clicked set becomes highlighted even when the
	        // purchase failed.
	        UpdateSelectHighlight(vgsi);
	    }

	    private void OnWearClick(VirtualGoodSetInfo vgsi)
	    {
	        // Sets that are not wholly usable are ignored entirely: no event is sent, nothing is
	        // saved and nothing is refreshed.
	        if (vgsi.m_canUseWholeSet)
	        {
	            if (vgsi.m_modelCategory == Customization.EModelCategory.HUMANOID)
	            {
	                GA.API.Design.NewEvent("Use:Outfit:"+vgsi.m_setID);
	            }
	            else if (vgsi.m_modelCategory == Customization.EModelCategory.BIKE)
	            {
	                GA.API.Design.NewEvent("Use:Bike:" + vgsi.m_setID);
	            }
	            // SaveModel writes the profile and applies the set to the displayed model; the
	            // highlight and wear refreshes come after it so they read the model as just
	            // applied.
	            _outfitterModelHUD.SaveModel(vgsi);
	            UpdateSelectHighlight(vgsi);    
	            UpdateHUDWear();
	        }
	    }

	    private void OnBikeUpgradeClick(string bikeFrameKey)
	    {
	        // Every error code other than SUCCESS, not only a coin shortage, leads to the coin
	        // shortage popup in the else branch.
	        if (_vem.BuyBikeUpgrade(bikeFrameKey) == EBuyVirtualGoodErrorCode.SUCCESS)
	        {
	        _popupManager.HideLastPopup();
	        _popupManager.ShowPopup(typeof(MessagePopUp), new object[]{ "UpgradeCompleted", true, true });
	            
	            // Every pool entry is refreshed, including entries hidden for the current
	            // category.
	            for (int i = 0; i < _outfitBuyHUDPool.Length; ++i)
	            {
	                _outfitBuyHUDPool[i].UpdateHUD();
	            }
	            AchievementTracker achievementTracker = Factory.ApplicationFactory.GetAchievementTracker();
	            if (achievementTracker != null)
	            {
	                achievementTracker.TestWithLocalProfile();
	            }
	        }
	        else
	        {
	            Action openCoinShopCallBack = OnOpenCoinsShop;
	            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), 
	                NotEnoughCoinsPopUp.EPopupType.EPT_COINS,
	                openCoinShopCallBack);
	        }   
	    }

	    private void OnFrameClick(VirtualGoodSetInfo vgsi)
	    {
	        // Analytics events name the action, the category and the set ID, for example
	        // "Preview:Bike:" followed by the ID.
	        if (vgsi.m_modelCategory == Customization.EModelCategory.HUMANOID)
	        {
	            GA.API.Design.NewEvent("Preview:Outfit:" + vgsi.m_setID);
	        }
	        else if (vgsi.m_modelCategory == Customization.EModelCategory.BIKE)
	        {
	            GA.API.Design.NewEvent("Preview:Bike:" + vgsi.m_setID);
	        }
	        UpdateSelectHighlight(vgsi);
	        // SetModel only changes the displayed model; unlike OnWearClick, nothing is saved to
	        // the profile.
	        _outfitterModelHUD.SetModel(vgsi);
	    }

	    private void OnBackButtonPress()
	    {
	        // Leaving the screen reapplies the profile's saved customization through the model
	        // HUD; previews from OnFrameClick were never written there.
	        _outfitterModelHUD.SetModelToPlayerProfile();
	    }

	    #endregion
	}
}
