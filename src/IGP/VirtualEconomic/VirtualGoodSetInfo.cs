/*
 * Groups the parts of one customization set with the colours shown on it and its unlock state. The
 * constructor builds one part per NewPartInfo, picking the costume or bike subclass from the set's
 * model category, then fills the display colours. UpdateLockStatus must be called with the
 * player's profile to refresh the lock. The price and usability properties recompute from the
 * parts' current state on every read.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Customization;
using Fenrivel.ContentLock;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.IGP.IAP;
using Fenrivel.Facebook;
using System.Collections.ObjectModel;

namespace Fenrivel.IGP.VirtualEconomic
{
    public class VirtualGoodSetInfo
    {
		/// <summary>
		/// Holds the parts in the same order as the set's NewPartInfo list.
		/// </summary>
		VirtualGoodPart[] _virtualGoodParts;
		//A collection for the VirtualGoodColors you want to show on a VirtualGoodSet. 
        Dictionary<EColorMask, VirtualGoodColor> _displayVirtualGoodColor;
        string _setID;
        EModelCategory _modelCategory;

		/// <summary>
		/// Both flags are written only by UpdateLockStatus and stay false until it first runs.
		/// </summary>
		bool _foreverLock;
		bool _lock;

        CustomizationSetInfo _customizationSetInfo;

		// Properties
		public VirtualGoodPart[] m_virtualGoodParts {
			get { return _virtualGoodParts; }
		}
		
		public Dictionary<EColorMask, VirtualGoodColor> m_displayVirtualGoodColor {
			get { return _displayVirtualGoodColor; }
		}

        public string m_setName
        {
			get { return _customizationSetInfo.m_name; }
        }

        public string m_setID
        {
			get { return _setID; }
        }

        public EModelCategory m_modelCategory
        {
            get { return _modelCategory; }
        }

		public bool m_canUseWholeSet {
			get {
				// Ends true only while every part's m_canUsed is true. The loop stops at the first
				// part that is not, and an empty set gives true.
				bool someVirtualGoodPartIsUnuseable = true;
				for(int i = 0; i < _virtualGoodParts.Length && someVirtualGoodPartIsUnuseable; i++)
				{
                    someVirtualGoodPartIsUnuseable = someVirtualGoodPartIsUnuseable && _virtualGoodParts[i].m_canUsed;
				}

				return someVirtualGoodPartIsUnuseable;
			}
		}

		public bool m_isThisSetFree {
			get {
				// Same all-parts check as m_canUseWholeSet, applied to m_free.
				bool virtualGoodPartIsFree = true;
				for(int i = 0; i < _virtualGoodParts.Length && virtualGoodPartIsFree; i++)
				{
					virtualGoodPartIsFree = virtualGoodPartIsFree && _virtualGoodParts[i].m_free;
				}

				return virtualGoodPartIsFree;
			}
		}

		public uint m_totalNutPrice {
			get {
				// Sums every part's nut price, whether owned or not.
				uint price = 0;

				for(int i = 0; i < _virtualGoodParts.Length; i++)
				{
					price += _virtualGoodParts[i].m_nutCoinPrice;
				}

				return price;
			}
		}

		public uint m_unownedTotalNutPrice {
			get{
				uint price = 0;

				// The nut and wrench totals exclude each other: an unlocked set is priced in nuts,
				// a locked one in wrenches, and only parts with m_canUsed false count. Example:
				// parts priced 100 and 200 nuts, with the second usable, give 100 when unlocked
				// and 0 when locked.
				if(m_lock == false)
				{
					for(int i = 0; i < _virtualGoodParts.Length; i++)
					{
						if(_virtualGoodParts[i].m_canUsed == false)
						{
							price += _virtualGoodParts[i].m_nutCoinPrice;
						}
					}
				}

				return price;
			}
		}

		public uint m_unownedTotalWrenchPrice {
			get{
				uint price = 0;

				if(m_lock == true)
				{
					for(int i = 0; i < _virtualGoodParts.Length; i++)
					{
						if(_virtualGoodParts[i].m_canUsed == false)
						{
							price += _virtualGoodParts[i].m_wrenchCoinPrice;
						}
					}
				}

				return price;
			}
		}

        public VirtualGoodSetInfo(CustomizationSetInfo customizationSetInfo, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allGoodColor, IAPManager iapManager)
        {
            ReadOnlyCollection<NewPartInfo> newPartInfoes = customizationSetInfo.m_newPartInfoes;
			_virtualGoodParts = new VirtualGoodPart[newPartInfoes.Count];

            _setID = customizationSetInfo.m_SetID;
            _modelCategory = customizationSetInfo.m_modelCategory;

			for(int i = 0; i < _virtualGoodParts.Length; i++)
			{
				// Humanoid sets get costume parts and bike sets get bike parts, each initialized
				// from the NewPartInfo at the same index.
				if (customizationSetInfo.m_modelCategory == EModelCategory.HUMANOID)
				{
					_virtualGoodParts[i] = ScriptableObject.CreateInstance(typeof(VirtualGoodCostumePart)) as VirtualGoodCostumePart;
				}
				else if (customizationSetInfo.m_modelCategory == EModelCategory.BIKE)
				{
					_virtualGoodParts[i] = ScriptableObject.CreateInstance(typeof(VirtualGoodBikePart)) as VirtualGoodBikePart;
				}

                _virtualGoodParts[i].Initialize(newPartInfoes[i],iapManager);
			}

            _customizationSetInfo = customizationSetInfo;
			Initialize(customizationSetInfo.m_displayDefaultColorInfoes, defaultFreeGoodColor, allGoodColor);
        }

		public bool ContainThisVirtualGoodPart(string goodID)
		{
			for(int i = 0; i < _virtualGoodParts.Length; i++)
			{
				// Matches by id, while the overload below matches by object reference.
				if(_virtualGoodParts[i].m_id == goodID)
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainThisVirtualGoodPart(VirtualGoodPart goodPart)
		{
			for(int i = 0; i < _virtualGoodParts.Length; i++)
			{
				if(_virtualGoodParts[i] == goodPart)
				{
					return true;
				}
			}

			return false;
		}

		public VirtualGoodPart GetVirtualGoodPart(EPart part)
		{
			// Returns the first part in the given slot, or null when the set has none.
			VirtualGoodPart goodPartFind = null;
			for(int i = 0; i < _virtualGoodParts.Length; i++)
			{
				if(_virtualGoodParts[i].m_part == part)
				{
					goodPartFind = _virtualGoodParts[i];
					break;
				}
			}

			return goodPartFind;
		}

		public bool m_hasForeverLock {
			get{ return _foreverLock; }
			private set{ _foreverLock = value; }
		}

		public bool m_lock {
			// A set whose parts are all usable reads as unlocked, whatever UpdateLockStatus
			// decided.
			get{ return _lock && !m_canUseWholeSet; }
			private set{ _lock = value; }
		}

        public CustomizationSetInfo m_customizationSetInfo
        {
            get { return _customizationSetInfo; }
        }

        public ContentLockInfo GetContentLockInfo()
        {
            return _customizationSetInfo.m_lockInfo;
        }

		public void UpdateLockStatus(PlayerProfile profile)
		{
			// Starts locked and clears the lock only when the rule's threshold is met. A lock type
			// not handled below, or ECLT_FOREVER, leaves it locked, and a set with no lock info is
			// unlocked. Example: an ECLT_LEVEL lock with m_unlockValue 10 unlocks at player level
			// 10 or higher.
			m_lock = true;
			m_hasForeverLock = false;
			if(_customizationSetInfo.m_lockInfo != null)
			{
				ContentLockInfo lockInfo = _customizationSetInfo.m_lockInfo;
				switch(_customizationSetInfo.m_lockInfo.m_lockType)
				{
					case EContentLockType.ECLT_LEVEL :
						if(profile.m_currentLevel >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;
						
					case EContentLockType.ECLT_OUTFIT_COUNT :
                        VirtualEconomicManager veManager = ApplicationFactory.GetVirtualEconomicManager();
						// If the manager is unavailable the set stays locked.
						if(veManager != null && veManager.GetOwnCostumeCount() >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;
						
					case EContentLockType.ECLT_ENERGY_LEVEL :
						if(profile.m_currentEnergyLevel >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;
						
					case EContentLockType.ECLT_FRIEND_COUNT :
                        FacebookLeaderboardManager facebookLeaderManager = ApplicationFactory.GetFacebookLeaderboardManager();
                        if (facebookLeaderManager.GetFriendCount() >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;
						
					case EContentLockType.ECLT_SCORE_LEVEL :
						if(profile.m_currentScoreLevel >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;

					case EContentLockType.ECLT_TRICK_COUNT :
						if(ApplicationFactory.GetTrickDataManager().GetOwnedTrickCount() >= lockInfo.m_unlockValue)
						{
							m_lock = false;
						}
						break;
						
					case EContentLockType.ECLT_FOREVER :
						// Forever locks keep _lock true and also raise m_hasForeverLock, which
						// every call resets first.
						m_hasForeverLock = true;
						break;
				}
			}
			else
			{
				m_lock = false;
			}
		}

		void Initialize(DefaultColorInfo[] displayColorInfoes, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allGoodColor) 
		{
			// Builds the display colours in two passes. Each DefaultColorInfo takes the first
			// allGoodColor entry whose m_color equals its own, then masks still empty are filled
			// from defaultFreeGoodColor. A mask listed twice in displayColorInfoes makes
			// Dictionary.Add throw, and a colour missing from allGoodColor leaves its mask to the
			// default.
			_displayVirtualGoodColor = new Dictionary<EColorMask, VirtualGoodColor>();
			if(displayColorInfoes != null)
			{
				for(int i = 0; i < displayColorInfoes.Length; i++)
				{
					for(int j = 0; j < allGoodColor.Length; j++)
					{
						if(allGoodColor[j].m_color == displayColorInfoes[i].m_customizationColorInfo.m_color)
						{
							_displayVirtualGoodColor.Add(displayColorInfoes[i].m_colorMask, allGoodColor[j]);
							break;
						}
					}
				}
			}

			foreach(KeyValuePair<EColorMask, VirtualGoodColor> valuePair in defaultFreeGoodColor)
			{
				if(!_displayVirtualGoodColor.ContainsKey(valuePair.Key))
				{
					_displayVirtualGoodColor.Add(valuePair.Key, valuePair.Value);
				}
			}
		}

        public void GetVirtualGoodSetIcon(EModelType modelType, out Texture2D icon)
        {
            _customizationSetInfo.GetCustomSetIcon(modelType, out icon);
        }
	}
}
