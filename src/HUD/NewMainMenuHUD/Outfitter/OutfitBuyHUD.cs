/*
 * Shows one virtual good set as a card in the outfitter: its icon and name, a lock or exclusive
 * notice, a frame that reflects selection and ownership, and a buy button whose type follows the
 * set's state. Initialize wires the economy manager and four click callbacks once.
 * SetVirtualGoodSetInfo and the selection and wear properties then trigger UpdateHUD, which
 * recomputes everything from the set and the local player profile. For bike sets it also shows the
 * bike level, the energy value and a rotating list of special bonuses, cycled by an alpha tween. A
 * purchase event from the manager refreshes the card when it names this set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Fenrivel.Factory;
using Fenrivel.BikePlayer;

using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.ContentLock;
using Fenrivel.Customization;
using Fenrivel.BikePlayer.Profile;

using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
	public class OutfitBuyHUD : MonoBehaviour
	{
		#region Serialize variable
		[SerializeField()]
		private OutfitBuyButtonHUD _outfitBuyButtonHUD;
		
		[SerializeField()]
		private ButtonCallBack _buyButtonCallback;
		[SerializeField()]
		private ButtonCallBack _frameButtonCallback;
		
		/// <summary>
		/// Selection highlight state; chooses the "select" variants of the frame sprites.
		/// </summary>
		private bool _select = false;
		/// <summary>
		/// For an owned set, chooses WEAR over OWNED as the button type.
		/// </summary>
		private bool _wear = false;
		
		[SerializeField()]
		private GameObject _lockInfoPanel;
		[SerializeField()]
		private GameObject _exclusivePanel;
		
		[SerializeField()]
		private UILabel _exclusiveLabel;
		
		[SerializeField()]
		private UISprite _frameSpriteLeft;
		[SerializeField()]
		private UISprite _frameSpriteRight;
		
		[SerializeField()]
		private UITexture _costumeSetIcon;
		
		[SerializeField()]
		private UITexture _bikeSetIcon;
		
		[SerializeField()]
		private UILabel _setLabel;
		
		[SerializeField()]
		private UILabel _lockInfoLabel;
		
		[SerializeField()]
		private UILabel _levelNumberLabel;
		[SerializeField()]
		private ButtonCallBack _upgradeButtonCallback;
		
		[SerializeField()]
		private UILabel _energyNumberLabel;
		
		[SerializeField()]
		private UILabel _specialSkillLabel;
		/// <summary>
		/// Fetched from the special skill label in Awake. Each finished fade advances the bonus
		/// that is shown.
		/// </summary>
		private TweenAlpha _specialLabelAlphaTween;
		
		[SerializeField()]
		private UISlider _levelSlider;
		
		[SerializeField()]
		private GameObject[] _bikeBuyModeObjects;
		#endregion
		
		#region Hidden serialize variable
		[SerializeField()]
		[HideInInspector]
		private string _buyFrameName;
		
		[HideInInspector()]
		[SerializeField]
		private string _ownedFrameName;
		
		[HideInInspector()]
		[SerializeField]
		private string _buyFrameSelectName;
		
		[SerializeField()]
		[HideInInspector]
		private string _ownedFrameSelectName;
		
		#endregion
		
		#region Private variable
		private bool _isInitialized = false;
		
		private VirtualGoodSetInfo _vgsi;
		/// <summary>
		/// Rebuilt on every UpdateHUD from the non-energy upgrades of the current bike level.
		/// </summary>
		private List<KeyValuePair<EUpgradeType, float>> _specialBonusList;
		/// <summary>
		/// Index into _specialBonusList of the bonus on screen. It is kept across refreshes, so
		/// UpdateHUD falls back to 0 when the list has shrunk below it.
		/// </summary>
		private int _specialBonusIdx;
		
		private VirtualEconomicManager _vem;
		
		private Action<VirtualGoodSetInfo> _callbackOnClickBuy;
		private Action<VirtualGoodSetInfo> _callbackOnClickWear;
		private Action<VirtualGoodSetInfo> _callbackOnClickFrame;
		private Action<VirtualGoodSetInfo> _callbackOnClickOpenUpgradePopup;
		
		private IModelInfo _modelInfo;
		#endregion	

		/// <summary>
		/// Proxies the child button's type; setting it refreshes the button visuals only when the
		/// value changes.
		/// </summary>
		public EOutfitBuyButtonType m_buyButtonType
		{
			get { return _outfitBuyButtonHUD.m_outfitBuyButton;	}
			private set
			{
				_outfitBuyButtonHUD.m_outfitBuyButton = value;
			}
		}
		
		public bool m_showSelectHighlight
		{
			get
			{
				return _select;
			}
			set
			{
				if(_select != value)
				{
					_select = value;
					
					UpdateHUD();
				}
			}
		}
		
		/// <summary>
		/// Ignored unless the set can be used as a whole, so only a fully owned set can be marked
		/// as worn. Reads m_virtualGoodSetInfo, so a set must be assigned first.
		/// </summary>
		public bool m_wear
		{
			get{ return _wear; }
			set
			{
				if(_wear != value && m_virtualGoodSetInfo.m_canUseWholeSet)
				{
					_wear = value;
					UpdateHUD();
				}
			}
		}
		
		public VirtualGoodSetInfo m_virtualGoodSetInfo
		{
			get {return _vgsi;}
		}
		
		/// <summary>
		/// The button hooks are attached here, before Initialize. Clicks reach the handlers, but
		/// the callbacks stay null until Initialize stores them.
		/// </summary>
		private void Awake()
		{
			_buyButtonCallback.m_OnClick  		+= OnClickBuyButton;
			_frameButtonCallback.m_OnClick		+= OnClickFrame;
			_upgradeButtonCallback.m_OnClick 	+= OnClickOpenUpgradePopup;
			
			_isInitialized = false;
			
			_specialBonusList = new List<KeyValuePair<EUpgradeType, float>>();
			
			_specialLabelAlphaTween = _specialSkillLabel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			_specialLabelAlphaTween.onFinished = OnAlphaTweenFinished;
		}
		
		/// <summary>
		/// Variant without a set; the card stays empty until SetVirtualGoodSetInfo is called.
		/// </summary>
		public void Initialize(VirtualEconomicManager vem, IModelInfo modelInfo, Action<VirtualGoodSetInfo> callbackOnClickBuy, Action<VirtualGoodSetInfo> callbackOnClickFrame, Action<VirtualGoodSetInfo> callbackOnClickOpenUpgradePopup, Action<VirtualGoodSetInfo> callbackOnClickWear)
		{
			Initialize(null, vem, modelInfo, callbackOnClickBuy, callbackOnClickFrame, callbackOnClickOpenUpgradePopup, callbackOnClickWear);
		}
		
		public void Initialize(VirtualGoodSetInfo vgsi, VirtualEconomicManager vem, IModelInfo modelInfo, Action<VirtualGoodSetInfo> callbackOnClickBuy, Action<VirtualGoodSetInfo> callbackOnClickFrame, Action<VirtualGoodSetInfo> callbackOnClickOpenUpgradePopup, Action<VirtualGoodSetInfo> callbackOnClickWear)
		{
			// Only the first call counts. The manager subscription is made once and removed in
			// OnDestroy.
			if(!_isInitialized)
			{
				_isInitialized = true;
				
				_vem = vem;
				_vem.me_onBuyVirtualGoodByVirtualCurrency += OnBuyVirtualGoodSet;
				
				_callbackOnClickBuy = callbackOnClickBuy;
				_callbackOnClickFrame = callbackOnClickFrame;
				_callbackOnClickOpenUpgradePopup = callbackOnClickOpenUpgradePopup;
				_callbackOnClickWear = callbackOnClickWear;
				
				_modelInfo = modelInfo;
				
				_outfitBuyButtonHUD.Initialize(_modelInfo);
				
				if(vgsi != null)
				{
					SetVirtualGoodSetInfo(vgsi);
				}
			}
		}
		
		/// <summary>
		/// Shows the bike-only objects; ChangeToOutfitterMode hides the same list.
		/// </summary>
		public void ChangeToBikeMode()
		{
			for(int i=0; i<_bikeBuyModeObjects.Length; i++)
			{
				_bikeBuyModeObjects[i].gameObject.SetActive(true);
			}
		}
		
		public void ChangeToOutfitterMode()
		{
			for(int i=0; i<_bikeBuyModeObjects.Length; i++)
			{
				_bikeBuyModeObjects[i].gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Steps to the next bonus with wraparound (with three bonuses, index 2 becomes 3 and
		/// resets to 0), then restarts the fade for it.
		/// </summary>
		public void OnAlphaTweenFinished(UITweener tweener)
		{
			_specialBonusIdx++;
			
			if(_specialBonusIdx >= _specialBonusList.Count)
			{
				_specialBonusIdx = 0;
			}
			
			KeyValuePair<EUpgradeType, float> kvp = _specialBonusList[_specialBonusIdx];
			
			_specialSkillLabel.text = ObjectUpgradeInfo.GetUpgradeString(kvp.Key, kvp.Value);
			
			tweener.Reset();
			tweener.Play(true);
		}
		
		/// <summary>
		/// Stops any running fade and makes the label fully opaque before the refresh, so a new set
		/// never starts mid-fade. UpdateHUD restarts the tween only when there are at least two
		/// bonuses.
		/// </summary>
		public void SetVirtualGoodSetInfo(VirtualGoodSetInfo virtualGoodSetInfo)
		{
			_specialLabelAlphaTween.Reset();
			_specialLabelAlphaTween.enabled = false;
			_specialSkillLabel.alpha = 1.0f;
			
			_vgsi = virtualGoodSetInfo;
			
			UpdateHUD();
		}
		
		/// <summary>
		/// UPGRADE opens the upgrade popup, OWNED asks to wear the set, and any other type goes to
		/// the buy callback. Each callback receives the current set.
		/// </summary>
		private void OnClickBuyButton()
		{
			if(m_buyButtonType == EOutfitBuyButtonType.UPGRADE)
			{
				OnClickOpenUpgradePopup();
			}
			else if(m_buyButtonType == EOutfitBuyButtonType.OWNED)
			{
				if(_callbackOnClickWear != null)
				{
					_callbackOnClickWear(_vgsi);
				}
			}
			else
			{
				if(_callbackOnClickBuy != null)
				{
					_callbackOnClickBuy(_vgsi);
				}
			}
		}
		
		private void OnClickOpenUpgradePopup()
		{
			if(_callbackOnClickOpenUpgradePopup != null)
			{
				_callbackOnClickOpenUpgradePopup(_vgsi);
			}
		}
		
		/// <summary>
		/// Toggling the highlight runs UpdateHUD before the frame callback is told.
		/// </summary>
		private void OnClickFrame()
		{
			m_showSelectHighlight = !m_showSelectHighlight;
			
			if(_callbackOnClickFrame != null)
			{
				_callbackOnClickFrame(_vgsi);
			}
		}
		
		/// <summary>
		/// The manager event carries a set ID, so cards ignore purchases of sets they don't show.
		/// </summary>
		private void OnBuyVirtualGoodSet(string id)
		{
			if(_vgsi != null && _vgsi.m_setID == id)
			{
				UpdateHUD();
			}
		}
		
		/// <summary>
		/// Clears the bonus list first, so a call with no set leaves the list empty.
		/// </summary>
		public void UpdateHUD()
		{
			_specialBonusList.Clear();
			
			if(_vgsi == null)
			{
				return;
			}
			
			PlayerProfile localProfile = ApplicationFactory.GetLocalPlayerProfile();
			
			// The lock status is recomputed from the profile before any lock field is read below.
			_vgsi.UpdateLockStatus(localProfile);
			
			
			if(_vgsi.GetContentLockInfo() != null)
			{
				ContentLockInfo contentLockInfo = _vgsi.GetContentLockInfo();
				
				// Each lock type picks its own localized goal text and fills in the unlock value.
				// Any other lock type leaves the label text as it was.
				switch(contentLockInfo.m_lockType)
				{
				case EContentLockType.ECLT_LEVEL:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachLevel"), contentLockInfo.m_unlockValue);
					break;
				case EContentLockType.ECLT_ENERGY_LEVEL:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachEnergyLevel"), contentLockInfo.m_unlockValue);
					break;
				case EContentLockType.ECLT_FRIEND_COUNT:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachFriendCount"), contentLockInfo.m_unlockValue);
					break;
				case EContentLockType.ECLT_OUTFIT_COUNT:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachOutfitCount"), contentLockInfo.m_unlockValue);
					break;
				case EContentLockType.ECLT_SCORE_LEVEL:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachScoreLevel"), contentLockInfo.m_unlockValue);
					break;
				case EContentLockType.ECLT_TRICK_COUNT:
					_lockInfoLabel.text = string.Format(GameLocalizationManager.GetTranslateText("GoalReachTrickCount"), contentLockInfo.m_unlockValue);
					break;
				}
			}
			Texture2D tex;
			// The icon depends on the current model type. A bike uses the bike texture slot; every
			// other type uses the costume slot.
			_vgsi.GetVirtualGoodSetIcon(_modelInfo.m_currentModelType, out tex);
			if(_modelInfo.m_currentModelType == EModelType.BIKE)
			{
				_costumeSetIcon.gameObject.SetActive(false);
				_bikeSetIcon.gameObject.SetActive(true);
				_bikeSetIcon.mainTexture = tex;
				_exclusiveLabel.text = GameLocalizationManager.GetTranslateText("ExclusiveBike");
			}
			else
			{
				_costumeSetIcon.gameObject.SetActive(true);
				_bikeSetIcon.gameObject.SetActive(false);
				_costumeSetIcon.mainTexture = tex;
				_exclusiveLabel.text = GameLocalizationManager.GetTranslateText("ExclusiveCostume");
			}
			
			_setLabel.text = GameLocalizationManager.GetTranslateText(_vgsi.m_setName);

			// A forever lock shows the exclusive panel instead of the lock info panel.
			_lockInfoPanel.SetActive(_vgsi.m_lock && !_vgsi.m_hasForeverLock);
			_exclusivePanel.SetActive(_vgsi.m_hasForeverLock);
			
			// Three states. A locked set is bought with diamonds at the unowned wrench price. An
			// unlocked but incomplete set is bought with coins at the unowned nut price. A
			// complete set shows the owned frame with WEAR or OWNED.
			if(_vgsi.m_lock)
			{
				uint totalWrenchPrice = _vgsi.m_unownedTotalWrenchPrice;
				
				_frameSpriteLeft.spriteName = _select ? _buyFrameSelectName : _buyFrameName;
				_frameSpriteRight.spriteName = _frameSpriteLeft.spriteName;
				
				_outfitBuyButtonHUD.gameObject.SetActive(true);
				_outfitBuyButtonHUD.SetPrice(totalWrenchPrice.ToString());
				m_buyButtonType = EOutfitBuyButtonType.BUY_BY_DIAMOND;
				_lockInfoLabel.gameObject.SetActive(true);
			}
			else if(!_vgsi.m_canUseWholeSet)
			{
				uint totalNutPrice = _vgsi.m_unownedTotalNutPrice;
				
				_frameSpriteLeft.spriteName = _select ? _buyFrameSelectName : _buyFrameName;
				_frameSpriteRight.spriteName = _frameSpriteLeft.spriteName;
				
				_outfitBuyButtonHUD.gameObject.SetActive(true);
				_outfitBuyButtonHUD.SetPrice(totalNutPrice.ToString());
				m_buyButtonType = EOutfitBuyButtonType.BUY_BY_COIN;
				_lockInfoLabel.gameObject.SetActive(false);
			}
			else
			{
				_frameSpriteLeft.spriteName = _select ? _ownedFrameSelectName : _ownedFrameName;
				_frameSpriteRight.spriteName = _frameSpriteLeft.spriteName;
				
				m_buyButtonType = _wear ? EOutfitBuyButtonType.WEAR : EOutfitBuyButtonType.OWNED;
				_outfitBuyButtonHUD.gameObject.SetActive(true);
				_lockInfoLabel.gameObject.SetActive(false);
			}

			if(_vgsi.m_modelCategory == EModelCategory.BIKE)
			{
				// Stays 0 when the set has no bike elements or no bike frame part. With several
				// frame parts, the last one enumerated wins.
				int bikeLevel = 0;
				if(_vgsi.m_customizationSetInfo.m_customElementDict.ContainsKey(EModelType.BIKE))
				{
					Dictionary<string, PartCustomElement> bikeCusterElementDict = _vgsi.m_customizationSetInfo.m_customElementDict[EModelType.BIKE];
					
					foreach(KeyValuePair<string, PartCustomElement> kvp in bikeCusterElementDict)
					{
						PartCustomElement pce = kvp.Value;
						
						if(pce.m_part == EPart.BIKE_FRAME)
						{
							string currentBikeId = pce.m_partId;
						
							bikeLevel = localProfile.GetBikeLevel(currentBikeId);
						}
					}
				}

				// The level is zero-based: level 0 fills 0.125 of the slider and shows "1", level
				// 3 fills 0.5, and level 7 fills 1.0.
				_levelSlider.sliderValue = 0.125f + 0.125f * bikeLevel;
				_levelNumberLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), bikeLevel + 1);

				// Indexes the upgrade list by level; a saved level past the list's end shows no
				// upgrade values, as Player.GetBaseEnergy falls back then.
				ObjectUpgradeInfo[] ouiList = _vgsi.m_customizationSetInfo.m_objectUpgradeInfoList;
				ObjectUpgradeElement[] ouiElements = bikeLevel < ouiList.Length ? ouiList[bikeLevel].m_objectUpgradeElements : new ObjectUpgradeElement[0];
				
				for(int i=0; i<ouiElements.Length; i++)
				{
					ObjectUpgradeElement upgradeElement = ouiElements[i];

					// Energy goes to its own label; every other upgrade becomes a bonus to rotate
					// through.
					if(upgradeElement.m_key == EUpgradeType.EUK_ENERGY)
					{
						_energyNumberLabel.text = ((int)upgradeElement.m_value).ToString();
					}
					else
					{
						_specialBonusList.Add(new KeyValuePair<EUpgradeType, float>(upgradeElement.m_key, upgradeElement.m_value));
					}
				}
				
				if(_specialBonusList.Count > 0)
				{
					KeyValuePair<EUpgradeType, float> pair;
					if(_specialBonusIdx < _specialBonusList.Count) 
					{
						pair = _specialBonusList[_specialBonusIdx];						
					}
					else
					{
						pair = _specialBonusList[0];
					}
					
					
					_specialSkillLabel.text = 
						ObjectUpgradeInfo.GetUpgradeString(pair.Key, pair.Value);
					
					// A single bonus is shown without fading; the fade runs only when there is
					// another bonus to cycle to.
					if(_specialBonusList.Count > 1)
					{
						_specialLabelAlphaTween.Play(true);
					}
				}
				else
				{
					_specialSkillLabel.text = GameLocalizationManager.GetTranslateText("None");
				}
				
				// The upgrade button appears only for an owned set that has a next level. With 8
				// levels, a set at level 6 shows it (7 < 8) and a set at level 7 hides it.
				if(_vgsi.m_canUseWholeSet && (bikeLevel+1 < _vgsi.m_customizationSetInfo.m_objectUpgradeInfoList.Length))
				{
					_upgradeButtonCallback.gameObject.SetActive(true);
					if(_wear)
					{
						m_buyButtonType = EOutfitBuyButtonType.WEAR;
					}
					else
					{
						m_buyButtonType = EOutfitBuyButtonType.OWNED;
					}
					
					_outfitBuyButtonHUD.gameObject.SetActive(true);
				}
				else
				{
					_upgradeButtonCallback.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Unsubscribes only when Initialize ran, since _vem is null otherwise. Clearing the
		/// callbacks drops the references to the caller's handlers.
		/// </summary>
		private void OnDestroy()
		{
			if(_isInitialized)
			{
				_vem.me_onBuyVirtualGoodByVirtualCurrency -= OnBuyVirtualGoodSet;
				
				_vgsi = null;
				_vem = null;
				
				_callbackOnClickBuy = null;
				_callbackOnClickFrame = null;
				_callbackOnClickOpenUpgradePopup = null;
				_callbackOnClickWear = null;
			}
		}
	}
}
