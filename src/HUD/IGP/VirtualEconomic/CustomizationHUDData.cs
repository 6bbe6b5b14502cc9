/*
 * Keeps the working copy of the player's customization, one serialize info per model category, and
 * is the hub the model, color and outfit panels share. The constructor subscribes to the panels'
 * events and builds the lists of usable part and set ids. Initialize must run before any handler
 * or query indexes the working copy, which stays null until UpdateUsedSerializeInfo fills it. The
 * color and outfit handlers write a usable pick into the current category's copy and raise
 * m_IsThereUnsavedChange. Reset reloads from the profile, RandomCustomization rolls new parts and
 * colors, and SaveCurrentCustomization stores clones to the profile.
 */
using System;
using System.Collections.Generic;

using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class CustomizationHUDData
	{
		private ModelPanel _modelPanel;
		private ColorPanel _colorPanel;
		private OutfitPanel _outfitPanel;

		/// <summary>
		/// This is the working copy the handlers edit, one entry per category; it is replaced whole
		/// by UpdateUsedSerializeInfo.
		/// </summary>
		private Dictionary<Fenrivel.Customization.EModelCategory, Fenrivel.Customization.CustomSerializeInfo> _usedSerializeInfo;

		/// <summary>
		/// Maps each part to the ids of usable model goods, used by RandomCustomization to pick
		/// from.
		/// </summary>
		private Dictionary<Fenrivel.Customization.EPart, List<string>> _availableGoodParts;
		/// <summary>
		/// Maps each category to the ids of sets whose whole set is usable.
		/// </summary>
		private Dictionary<Fenrivel.Customization.EModelCategory, List<string>> _availableGoodSets;


		private Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager _virtualEconomicManager;

		private Fenrivel.BikePlayer.Profile.PlayerProfile _playerProfile;
		private Fenrivel.Customization.CustomizeSerialization _customizeSerialization;
		private Fenrivel.Customization.CustomizeAssetCollection _cac;

		private bool _initialized;

		public CustomizationHUDData(
			Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager virtualEconomicManager,
			Fenrivel.BikePlayer.Profile.PlayerProfile playerProfile,
			Fenrivel.Customization.CustomizeAssetCollection cac,
			Fenrivel.Customization.CustomizeSerialization customizeSerialization,
			ModelPanel modelPanel,
			ColorPanel colorPanel,
			OutfitPanel outfirPanel)
		{
			_virtualEconomicManager = virtualEconomicManager;
			_playerProfile = playerProfile;
			_customizeSerialization = customizeSerialization;
			_cac = cac;

			// Get reference to panel instance
			_modelPanel  = modelPanel;
			_colorPanel  = colorPanel;
			_outfitPanel = outfirPanel;

			// Initialization
			_initialized = false;

			// These handlers run before any added later through the forwarding events, because a
			// multicast delegate calls in subscription order.
			_outfitPanel.me_onOutfitPartSelect += OnOutfitPartSelect;
			_outfitPanel.me_onOutfitSetSelect += OnOutfitSetSelect;

			_colorPanel.me_onColorChanged += OnColorChanged;

			_modelPanel.me_onModelChange += OnModelChanged;

			m_IsThereUnsavedChange = false;

			InitializeAvailableGoodParts(_virtualEconomicManager);
			InitializeAvailableGoodSets(_virtualEconomicManager);
		}

		/// <summary>
		/// The forwarding events hold no delegates here; add and remove go straight to the panel's
		/// event, so the panel invokes subscribers itself.
		/// </summary>
		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.Customization.EPart, Fenrivel.Customization.EColorMask,
			Fenrivel.IGP.VirtualEconomic.VirtualGoodColor>
		me_onColorChanged
		{
			add { _colorPanel.me_onColorChanged += value; }
			remove { _colorPanel.me_onColorChanged -= value; }
		}

		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.Customization.EPart, Fenrivel.IGP.VirtualEconomic.VirtualGoodPart>
		me_onOutfitPartSelect
		{
			add { _outfitPanel.me_onOutfitPartSelect += value; }
			remove { _outfitPanel.me_onOutfitPartSelect -= value; }
		}

		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo>
		me_onOutfitSetSelect
		{
			add { _outfitPanel.me_onOutfitSetSelect += value; }
			remove { _outfitPanel.me_onOutfitSetSelect -= value; }
		}

		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.Customization.EPart, Fenrivel.IGP.VirtualEconomic.VirtualGoodPart>
		me_onOutfitPartTabSelect
		{
			add { _outfitPanel.me_onSelectPartTab += value; }
			remove { _outfitPanel.me_onSelectPartTab -= value; }
		}

		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo>
		me_onOutfitSetTabSelect
		{
			add { _outfitPanel.me_onSelectSetTab += value; }
			remove { _outfitPanel.me_onSelectSetTab -= value; }
		}

		public event Action<Fenrivel.Customization.EModelType>
		me_onModelChanged
		{
			add { _modelPanel.me_onModelChange += value; }
			remove { _modelPanel.me_onModelChange -= value; }
		}

		/// <summary>
		/// These properties read the panels live on each call, so they follow the current
		/// selection.
		/// </summary>
		public Fenrivel.Customization.EPart m_currentModelPart
		{
			get { return _outfitPanel.m_currentPart; }
		}

		public Fenrivel.Customization.EModelType m_currentModelType
		{
			get { return _modelPanel.m_currentModelType; }
		}

		public Fenrivel.Customization.EModelCategory m_currentModelCategory
		{
			get { return _modelPanel.m_currentModelCategory; }
		}

		public Fenrivel.Customization.BikeCustomization m_bikeCustomization
		{
			get { return _modelPanel.m_bikeCustomization; }
		}

		public Fenrivel.Customization.CharacterCustomization m_characterCustomization
		{
			get { return _modelPanel.m_characterCustomization; }
		}

		public Fenrivel.Customization.BaseCustomization m_currentBaseCustomization
		{
			get { return _modelPanel.m_currentBaseCustomization; }
		}

		public Fenrivel.HUD.IGP.VirtualEconomic.Tab.TabCustomizeInfo m_currentOutfitTabInfo
		{
			get { return _outfitPanel.m_currentCustomTab; }
		}

		public Fenrivel.Customization.CustomSerializeInfo m_currentSerializeInfo
		{
			// Throws when the category has no entry, and fails before Initialize while the
			// dictionary is still null.
			get { return _usedSerializeInfo[m_currentModelCategory]; }
		}

		public Dictionary<Fenrivel.Customization.EModelCategory, Fenrivel.Customization.CustomSerializeInfo>
		m_usedSerializeInfo
		{
			get { return _usedSerializeInfo; }
		}

		public Dictionary<Fenrivel.Customization.EPart, List<string>> m_availableGoodParts
		{
			get { return _availableGoodParts; }
		}

		public Dictionary<Fenrivel.Customization.EModelCategory, List<string>> m_availableGoodSetInfo
		{
			get { return _availableGoodSets; }
		}

		public bool m_IsThereUnsavedChange { get; private set; }


		/// <summary>
		/// Only sets with m_canUseWholeSet are listed; a category's list is created on its first
		/// such set.
		/// </summary>
		private void InitializeAvailableGoodSets(
			Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vm)
		{
			_availableGoodSets
				= new Dictionary<Fenrivel.Customization.EModelCategory, List<string>>();

			foreach (Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo goodSetInfo in vm.m_modelSetGood.Values)
			{
				if (goodSetInfo.m_canUseWholeSet)
				{
					if (!_availableGoodSets.ContainsKey(goodSetInfo.m_modelCategory))
					{
						_availableGoodSets.Add(goodSetInfo.m_modelCategory, new List<string>());
					}

					_availableGoodSets[goodSetInfo.m_modelCategory].Add(goodSetInfo.m_setID);
				}
			}
		}

		/// <summary>
		/// Only usable MODEL goods are listed. Every list created here gets at least one id, so no
		/// list is empty.
		/// </summary>
		private void InitializeAvailableGoodParts(
			Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vm) 
		{
			_availableGoodParts
				= new Dictionary<Fenrivel.Customization.EPart, List<string>>();

			Fenrivel.IGP.VirtualEconomic.VirtualGood[] modelVirtualGoods
				= vm.m_allVirtualGoodByType[Fenrivel.IGP.VirtualEconomic.EVirtualGoodType.MODEL];
			
			for (int i = 0; i < modelVirtualGoods.Length; i ++)
			{
				if (!modelVirtualGoods[i].m_canUsed) continue;

				VirtualGoodSetInfo goodSetInfo
					= vm.GetVirtualGoodSetInfo(modelVirtualGoods[i]);
				// Goods with no set info are kept; goods in a set are kept only when the whole set
				// is usable.
				if (goodSetInfo != null && !goodSetInfo.m_canUseWholeSet)
					continue;

				VirtualGoodPart goodPart
					= modelVirtualGoods[i]
						as VirtualGoodPart;

				if (!_availableGoodParts.ContainsKey(goodPart.m_part))
				{
					_availableGoodParts.Add(goodPart.m_part, new List<string>());
				}
				_availableGoodParts[goodPart.m_part].Add(goodPart.m_id);
			}
		}

		/// <summary>
		/// Returns the set id shared by every element of the category, or null if two differ or
		/// there are no elements. For example, set ids X, X give X, while X, Y give null.
		/// </summary>
		public string GetUsedCustomizeSetID(
			Fenrivel.Customization.EModelCategory modelCategory)
		{
			string setID = null;

			Fenrivel.Customization.CustomSerializeInfo serializeInfo
				= _usedSerializeInfo[modelCategory];
			foreach (string s in serializeInfo.m_elementDict.Values)
			{
				VirtualGoodPart vgp = _virtualEconomicManager.GetVirtualGoodPartByElementID(s);

				if (setID == null)
				{
					setID = vgp.m_setID;
				}
				else if (setID != vgp.m_setID)
				{
					return null;
				}
			}
			return setID;
		}

		/// <summary>
		/// Returns true when every element's set id equals setID, including when the category has
		/// no elements.
		/// </summary>
		public bool IsUsingCustomizeSet(
			Fenrivel.Customization.EModelCategory modelCategory,
			string setID)
		{
			Fenrivel.Customization.CustomSerializeInfo serializeInfo
				= _usedSerializeInfo[modelCategory];
			foreach (string s in serializeInfo.m_elementDict.Values)
			{
				VirtualGoodPart vgp = _virtualEconomicManager.GetVirtualGoodPartByElementID(s);

				if (vgp.m_setID != setID)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The flag is set before loading, so later calls do nothing and keep unsaved edits.
		/// </summary>
		public void Initialize()
		{
			if (!_initialized)
			{
				_initialized = true;
				UpdateUsedSerializeInfo();
				m_IsThereUnsavedChange = false;
			}
		}

		/// <summary>
		/// Only a humanoid copy whose model type differs is converted, in place through
		/// ChangeGender; other model types leave it as it is.
		/// </summary>
		private void OnModelChanged(Fenrivel.Customization.EModelType modelType)
		{
			Fenrivel.Customization.CustomSerializeInfo serializeInfo = this.m_currentSerializeInfo;

			if (m_currentModelCategory == Fenrivel.Customization.EModelCategory.HUMANOID
				&& serializeInfo.m_modelType != modelType)
			{
				Fenrivel.Customization.CharacterSerializeInfo ch
					= serializeInfo as Fenrivel.Customization.CharacterSerializeInfo;

				if (modelType == Fenrivel.Customization.EModelType.FEMALE)
				{
					ch.ChangeGender(Fenrivel.Customization.EModelGender.FEMALE, _cac);
				}
				else if (modelType == Fenrivel.Customization.EModelType.MALE)
				{
					ch.ChangeGender(Fenrivel.Customization.EModelGender.MALE, _cac);
				}
				else
				{
					// Do nothing
				}
			}
		}

		private void OnColorChanged(Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part,
			Fenrivel.Customization.EColorMask mask,
			Fenrivel.IGP.VirtualEconomic.VirtualGoodColor vgc)
		{
			// Unusable colors change nothing.
			if (vgc.m_canUsed)
			{
				m_IsThereUnsavedChange = true;
				// The copy written is chosen by the current category, not by the modelType
				// argument.
				Fenrivel.Customization.EModelCategory modelCategory = m_currentModelCategory;
				Fenrivel.Customization.CustomSerializeInfo serializeInfo
					= _usedSerializeInfo[modelCategory];
				serializeInfo.SetColor(part, mask, vgc.m_color);
			}
		}

		private void OnOutfitSetSelect(Fenrivel.Customization.EModelType modelType,
			Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo vgsi)
		{
			// Every part of the set is written for the given model type; a set not usable as a
			// whole changes nothing.
			if (vgsi.m_canUseWholeSet)
			{
				m_IsThereUnsavedChange = true;
				Fenrivel.IGP.VirtualEconomic.VirtualGoodPart[] vgpArr
					= vgsi.m_virtualGoodParts;
				Fenrivel.Customization.CustomSerializeInfo serializeInfo
					= _usedSerializeInfo[m_currentModelCategory];

				for (int i = 0; i < vgpArr.Length; i ++)
				{
					string elementID = vgpArr[i].GetElementKey(modelType);
					serializeInfo.SetElementKey(vgpArr[i].m_part, elementID);
				}
			}
		}

		private void OnOutfitPartSelect(Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part,
			VirtualGoodPart vg)
		{
			// The element key depends on the model type; any other type leaves it null, and
			// nothing is written.
			string elementID = null;
			if (modelType == Fenrivel.Customization.EModelType.BIKE)
			{
				VirtualGoodBikePart vgbp = vg as VirtualGoodBikePart;
				elementID = vgbp.m_bikeElementKey;
			}
			else if (modelType == Fenrivel.Customization.EModelType.MALE)
			{
				VirtualGoodCostumePart vgmp = vg as VirtualGoodCostumePart;
				elementID = vgmp.m_maleElementKey;
			}
			else if (modelType == Fenrivel.Customization.EModelType.FEMALE)
			{
				VirtualGoodCostumePart vgfp = vg as VirtualGoodCostumePart;
				elementID = vgfp.m_femaleElementKey;
			}

			if (vg.m_canUsed && elementID != null)
			{
				m_IsThereUnsavedChange = true;
				Fenrivel.Customization.CustomSerializeInfo serializeInfo
					= _usedSerializeInfo[m_currentModelCategory];
				serializeInfo.SetElementKey(part, elementID);
			}
		}

		/// <summary>
		/// Discards unsaved edits: the profile is re-applied to the skin, the working copy is
		/// rebuilt, and then the outfit list and the colors are refreshed for the current tab.
		/// </summary>
		public void Reset()
		{
			m_IsThereUnsavedChange = false;

			// This runs before UpdateUsedSerializeInfo, which rebuilds the working copy from the
			// model panel.
			_modelPanel.AssignPlayerProfileToModelSkin(
				_playerProfile);

			this.UpdateUsedSerializeInfo();

			string id = null;
			Fenrivel.HUD.IGP.VirtualEconomic.Tab.TabCustomizeInfo currentTabInfo
				= m_currentOutfitTabInfo;

			if (currentTabInfo.m_isSet)
			{
				id = GetUsedCustomizeSetID(m_currentModelCategory);
				_outfitPanel.UpdateVirtualGoodList(id);
			}
			else
			{
				string elementID;
				// A part with no element key passes null to UpdateVirtualGoodList.
				if (_usedSerializeInfo[m_currentModelCategory].TryGetElementKey(
					m_currentModelPart,
					out elementID))
				{
					id = _virtualEconomicManager.GetVirtualGoodPartByElementID(elementID).m_id;
				}
				else // not found
				{
					id = null;
				}
				_outfitPanel.UpdateVirtualGoodList(id);
			}

			_colorPanel.UpdateColorPanel(currentTabInfo, m_currentModelType, m_currentModelPart);
		}

		/// <summary>
		/// Each listed part that belongs to the current category gets a random usable good; parts
		/// of the other category leave elementID null and are skipped.
		/// </summary>
		public void RandomCustomization() {
			m_IsThereUnsavedChange = true;

			Fenrivel.Customization.EModelCategory modelCategory = m_currentModelCategory;
			Fenrivel.Customization.EModelType modelType = m_currentModelType;

			// Select a random available outfit for every part of the current model
			foreach (var v in _availableGoodParts)
			{
				string elementID = null;
				if (modelCategory == Fenrivel.Customization.EModelCategory.BIKE
					&& _modelPanel.IsBikePart(v.Key))
				{
					// Random.Range with int arguments excludes the maximum, so a count of 3 yields
					// index 0, 1 or 2.
					string id
						= v.Value[UnityEngine.Random.Range(0, v.Value.Count)];

					VirtualGoodBikePart vgp
						= (_virtualEconomicManager.GetVirtualGoodPart(id))
							as VirtualGoodBikePart;

					elementID = vgp.m_bikeElementKey;
				}
				else if (modelCategory == Fenrivel.Customization.EModelCategory.HUMANOID
					&& _modelPanel.IsHumanoidPart(v.Key))
				{
					string id
						= v.Value[UnityEngine.Random.Range(0, v.Value.Count)];

					VirtualGoodCostumePart vgp
						= (_virtualEconomicManager.GetVirtualGoodPart(id))
							as VirtualGoodCostumePart;

					elementID = vgp.GetElementKey(modelType);
				}

				if (elementID != null)
				{
					_usedSerializeInfo[modelCategory].SetElementKey(v.Key, elementID);
				}
			}


			// Update Virtual Good Info
			if (!m_currentOutfitTabInfo.m_isSet)
			{
				string elementID;
				// The TryGetElementKey result is not checked; the key it outputs goes straight to
				// the lookup.
				_usedSerializeInfo[modelCategory].TryGetElementKey(
					m_currentModelPart,
					out elementID);
				string id = _virtualEconomicManager.GetVirtualGoodPartByElementID(elementID).m_id;
				_outfitPanel.UpdateVirtualGoodList(id);
			}
			else
			{
				string id = GetUsedCustomizeSetID(m_currentModelCategory);
				_outfitPanel.UpdateVirtualGoodList(id);
			}

			// Update Color
			List<Fenrivel.IGP.VirtualEconomic.VirtualGoodColor> canUsedColor;
			GetCanUsedVirtualGoodColor(out canUsedColor);

			// The colors are rolled before UpdateColorPanel so the tabs load the new colors, and
			// the model skin is updated last, with both parts and colors set.
			RandomUsedColor(m_currentBaseCustomization, canUsedColor);
			_colorPanel.UpdateColorPanel(
				m_currentOutfitTabInfo,
				this.m_currentModelType,
				m_currentModelPart);

			this._modelPanel.AssignCustomSerializeInfoToModelSkin(
				_usedSerializeInfo[modelCategory]);
		}

		/// <summary>
		/// Every part and mask pair the base customization has gets a color drawn uniformly from
		/// the usable colors.
		/// </summary>
		private void RandomUsedColor(
			Fenrivel.Customization.BaseCustomization baseCustomization,
			List<Fenrivel.IGP.VirtualEconomic.VirtualGoodColor> canUsedColor)
		{
			Fenrivel.Customization.CustomSerializeInfo serializeInfo
				= _usedSerializeInfo[baseCustomization.m_modelCategory];

			Fenrivel.Customization.EPart[] parts
				= Enum.GetValues(typeof(Fenrivel.Customization.EPart))
					as Fenrivel.Customization.EPart[];

			Fenrivel.Customization.EColorMask[] masks
				= Enum.GetValues(typeof(Fenrivel.Customization.EColorMask))
					as Fenrivel.Customization.EColorMask[];

			for (int i = 0; i < parts.Length; i ++)
			{
				for (int j = 0; j < masks.Length; j ++)
				{
					if (baseCustomization.HasMask(parts[i], masks[j]))
					{
						serializeInfo.SetColor(
							parts[i], masks[j],
							canUsedColor[UnityEngine.Random.Range(0, canUsedColor.Count)]
								.m_color);
					}
				}
			}
		}

		/// <summary>
		/// Collects the usable colors in the manager's order.
		/// </summary>
		private void GetCanUsedVirtualGoodColor(
			out List<Fenrivel.IGP.VirtualEconomic.VirtualGoodColor> canUsedColor)
		{
			Fenrivel.IGP.VirtualEconomic.VirtualGoodColor[] goodColors
				= _virtualEconomicManager.m_customizeVirtualGoodColor;

			canUsedColor
				= new List<Fenrivel.IGP.VirtualEconomic.VirtualGoodColor>();

			for (int i = 0; i < goodColors.Length; i ++)
			{
				if (goodColors[i].m_canUsed)
				{
					canUsedColor.Add(goodColors[i]);
				}
			}
		}

		/// <summary>
		/// Clones are saved so later edits to the working copy leave the saved data unchanged.
		/// </summary>
		public void SaveCurrentCustomization()
		{
			m_IsThereUnsavedChange = false;

			Dictionary<Fenrivel.Customization.EModelCategory,
				Fenrivel.Customization.CustomSerializeInfo> copyOfSerialize = new
				Dictionary<Fenrivel.Customization.EModelCategory,
					Fenrivel.Customization.CustomSerializeInfo>();

			foreach (var v in _usedSerializeInfo)
			{
				copyOfSerialize.Add(v.Key, v.Value.Clone());
			}

			_customizeSerialization.SaveCustomizeInfoToProfile(
				_playerProfile.m_currentCharacter,
				copyOfSerialize,
				_playerProfile);
		}


		private void UpdateUsedSerializeInfo()
		{
			// Creating Merged Serialize Information,
			// Used Serialize Information always complete with all of the parts that existing on Model
			_usedSerializeInfo
				= _modelPanel.GetCharacterModelSerializeInfo();

			Fenrivel.Customization.EColorMask[] masks
				= (Enum.GetValues(typeof(Fenrivel.Customization.EColorMask))
					as Fenrivel.Customization.EColorMask[]);

			Dictionary<Fenrivel.Customization.EColorMask, Fenrivel.IGP.VirtualEconomic.VirtualGoodColor>
				defaultFreeGoodColor
					= _virtualEconomicManager.m_defaultFreeGoodColor;

			foreach (var v in _usedSerializeInfo)
			{
				Fenrivel.Customization.CustomSerializeInfo serializeInfo
					= v.Value;

				// Fills in the default free color for every mask a part lacks, skipping NONE, so that
				// every part has a color for each of its masks.
				foreach (var partKvp in serializeInfo.m_elementDict)
				{
					for (int i = 0; i < masks.Length; i ++)
					{
						if (masks[i] == Fenrivel.Customization.EColorMask.NONE
						||  serializeInfo.HasMask(partKvp.Key, masks[i]))
							continue;

						// defaultFreeGoodColor needs an entry for every mask other than NONE, or
						// the indexer throws KeyNotFoundException.
						serializeInfo.SetColor(
							partKvp.Key,
							masks[i],
							defaultFreeGoodColor[masks[i]].m_color);
					}
				}
			}
		}
	}


}
