/*
 * Shows one swatch per usable good color and keeps the color tabs, one per color mask, in step
 * with the model part being edited. Initialize builds the swatches and subscribes to the tab
 * manager and the shared customization data. It then runs the refresh that each later event
 * repeats: UpdateColorTabManager enables the tabs the part's masks need and loads their colors,
 * and UpdateColorHUD marks the swatch matching the active tab. Picking a swatch goes out through
 * me_onColorChanged, whose subscribers store the color before the same refresh reads it back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Fenrivel;

using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.HUD.IGP.VirtualEconomic.Tab;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class ColorPanel : MonoBehaviour
	{
		[SerializeField]
		private UIGrid m_colorGrid;

		[SerializeField]
		private CustomizeColorHUD _prefabCustomizeColorHud;

		[SerializeField]
		private ColorTabManager _colorTabManager;

		/// <summary>
		/// Raised for a usable color picked by the user, and also from UpdateColorTabManager when a
		/// tab falls back to the default free color.
		/// </summary>
		public event Action<Fenrivel.Customization.EModelType,
			Fenrivel.Customization.EPart,
			Fenrivel.Customization.EColorMask,
			VirtualGoodColor> me_onColorChanged;

		private VirtualEconomicManager _virtualEconomicManager;

		private List<CustomizeColorHUD> _listCustomizeColorHuds;

		private CustomizationHUDData _customizationHUDData;

		/// <summary>
		/// Guards Initialize so the swatches are built and the handlers are subscribed just once.
		/// </summary>
		private bool _initialize;

		private void Awake()
		{
			_initialize = false;
		}

		public void Initialize(CustomizationHUDData customizationHUDData,
			VirtualEconomicManager virtualEconomicManager)
		{
			// Later calls are ignored, so the first data and manager passed in are the ones kept.
			if (!_initialize)
			{
				_virtualEconomicManager = virtualEconomicManager;
				_listCustomizeColorHuds = new List<CustomizeColorHUD>();
				_customizationHUDData = customizationHUDData;

				// The swatches must exist before the first UpdateColorHUD, which walks
				// _listCustomizeColorHuds.
				InitializeColorHUD(
					_customizationHUDData.m_currentModelType,
					_customizationHUDData.m_currentModelPart,
					_colorTabManager.m_currentColorMask);

				// Register event
				_colorTabManager.me_onTabChanged += OnColorTabChanged;

				_customizationHUDData.me_onModelChanged += OnModelChanged;
				_customizationHUDData.me_onOutfitPartSelect += OnOutfitPartSelect;

				_customizationHUDData.me_onOutfitPartTabSelect += OnOutfitPartTabSelect;
				_customizationHUDData.me_onOutfitSetTabSelect += OnOutfitSetTabSelect;

				// The tabs are loaded before UpdateColorHUD because it reads the active tab's
				// color.
				UpdateColorTabManager(
					_customizationHUDData.m_currentModelCategory,
					_customizationHUDData.m_currentModelType,
					_customizationHUDData.m_currentModelPart);
				UpdateColorHUD(_colorTabManager);

				_initialize = true;
			}
		}

		public void OnSelectColor(VirtualGoodColor vgc)
		{
			// While a set tab is open, or for an unusable color, nothing is raised and nothing is
			// refreshed.
			if (_customizationHUDData.m_currentOutfitTabInfo.m_isSet || !vgc.m_canUsed)
				return;

			if (me_onColorChanged != null)
			{
				// CustomizationHUDData subscribed in its constructor and writes the color into
				// m_usedSerializeInfo, which the refresh below reads back.
				me_onColorChanged(_customizationHUDData.m_currentModelType,
					_customizationHUDData.m_currentModelPart,
					_colorTabManager.m_currentColorMask,
					vgc);
			}

			UpdateColorTabManager(
				_customizationHUDData.m_currentModelCategory,
				_customizationHUDData.m_currentModelType,
				_customizationHUDData.m_currentModelPart
				);
			UpdateColorHUD(_colorTabManager);
		}

		/// <summary>
		/// The handler reads the current mask from the tab manager rather than from the argument.
		/// </summary>
		private void OnColorTabChanged(Fenrivel.Customization.EColorMask colorMask)
		{
			UpdateColorHUD(_colorTabManager);
		}

		private void OnModelChanged(Fenrivel.Customization.EModelType modelType)
		{
			UpdateColorTabManager(
				_customizationHUDData.m_currentModelCategory,
				modelType,
				_customizationHUDData.m_currentModelPart);
			UpdateColorHUD(_colorTabManager);
		}

		private void OnOutfitPartSelect(Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part, VirtualGood vg)
		{
			UpdateColorTabManager(
				_customizationHUDData.m_currentModelCategory,
				modelType,
				part
				);
			UpdateColorHUD(_colorTabManager);
		}

		public void UpdateColorPanel(Tab.TabCustomizeInfo tabInfo,
			Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part)
		{
			// A set tab hides all color tabs; a part tab rebuilds them for the given model type
			// and part.
			if (tabInfo.m_isSet)
			{
				HideColor();
			}
			else
			{
				UpdateColorTabManager(
					_customizationHUDData.m_currentModelCategory,
					modelType,
					part);
				UpdateColorHUD(_colorTabManager);
			}
		}

		private void OnOutfitPartTabSelect(Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part, VirtualGood vg)
		{
			UpdateColorTabManager(
				_customizationHUDData.m_currentModelCategory,
				modelType,
				part);
			UpdateColorHUD(_colorTabManager);
		}

		/// <summary>
		/// Choosing a set tab hides colors, the same as UpdateColorPanel does for a set tab.
		/// </summary>
		private void OnOutfitSetTabSelect(Fenrivel.Customization.EModelType modelType, VirtualGoodSetInfo vgsi)
		{
			HideColor();
		}

		/// <summary>
		/// Returns the first selected swatch in creation order, or null when none is selected.
		/// </summary>
		private CustomizeColorHUD GetCurrentPreviewColorHUD()
		{
			for (int i = 0; i < _listCustomizeColorHuds.Count; i ++)
			{
				if (_listCustomizeColorHuds[i].m_select)
					return _listCustomizeColorHuds[i];
			}
			return null;
		}

		/// <summary>
		/// Turns off every tab except NONE, which is skipped here as in every other mask loop.
		/// </summary>
		private void HideColor()
		{
			var masks = Enum.GetValues(typeof(Fenrivel.Customization.EColorMask)) as Fenrivel.Customization.EColorMask[];
			for (int i = 0; i < masks.Length; i ++)
			{
				if (masks[i] == Fenrivel.Customization.EColorMask.NONE)
					continue;

				_colorTabManager.EnableColorTab(masks[i], false);
			}
			UpdateColorHUD(_colorTabManager);
		}

		/// <summary>
		/// For each mask except NONE, the tab is enabled only if the base customization gives the
		/// part that mask. Its color comes from the stored info, or else from the default free
		/// color, which is also raised as a change. For example, with a stored color for one mask
		/// and none for a second, the second gets the default and fires the event.
		/// </summary>
		private void UpdateColorTabManager(
			Fenrivel.Customization.EModelCategory modelCategory,
			Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part
		)
		{
			Fenrivel.Customization.BaseCustomization currentBaseCustomization
				= _customizationHUDData.m_currentBaseCustomization;
			// Indexing requires an entry for the category, so CustomizationHUDData must have
			// filled m_usedSerializeInfo first.
			Fenrivel.Customization.CustomSerializeInfo usedSerializeInfo
				= _customizationHUDData.m_usedSerializeInfo[modelCategory];

			foreach (Fenrivel.Customization.EColorMask cm
				in Enum.GetValues(typeof(Fenrivel.Customization.EColorMask))
					as Fenrivel.Customization.EColorMask[]
			)
			{
				if (cm == Fenrivel.Customization.EColorMask.NONE) continue;
					
				if (currentBaseCustomization.HasMask(part, cm))
				{
					_colorTabManager.EnableColorTab(cm, true);
					Color32 color;
					if (usedSerializeInfo.TryGetColor(part, cm, out color))
					{
						_colorTabManager.SetColorTab(cm, color);
					}
					else
					{
						VirtualGoodColor vgc = _virtualEconomicManager.m_defaultFreeGoodColor[cm];
							
						_colorTabManager.SetColorTab(cm, vgc.m_color);
						// Raising the default lets subscribers store it, so the next refresh finds
						// it through TryGetColor.
						me_onColorChanged(modelType, part, cm, vgc);
					}
				}
				else
				{
					_colorTabManager.EnableColorTab(cm, false);
				}
			}
		}

		/// <summary>
		/// Works on the _colorTabManager field.
		/// </summary>
		private void UpdateColorHUD(ColorTabManager colorTabManager)
		{
			Fenrivel.Customization.EColorMask colorMask = _colorTabManager.m_currentColorMask;

			if (colorMask != Fenrivel.Customization.EColorMask.NONE)
			{
				// Select the color HUD based on current color mask
				Color color = _colorTabManager.GetColorTab(colorMask);
				for (int i = 0; i < _listCustomizeColorHuds.Count; i ++)
				{
					// Exact equality: a swatch is marked only when its color equals the tab color,
					// and m_select and m_used always get the same value.
					bool result = (Color)_listCustomizeColorHuds[i].m_color == color;

					_listCustomizeColorHuds[i].m_select = result;
					_listCustomizeColorHuds[i].m_used = result;
					_listCustomizeColorHuds[i].gameObject.SetActive(true);
				}
			}
			else
			{
				// Mask NONE hides every swatch and clears their state.
				for (int i = 0; i < _listCustomizeColorHuds.Count; i ++)
				{
					_listCustomizeColorHuds[i].gameObject.SetActive(false);
					_listCustomizeColorHuds[i].m_select = false;
					_listCustomizeColorHuds[i].m_used = false;
				}
			}
		}

		/// <summary>
		/// A swatch's buy/use button is locked on every tab when the previewed color cannot be
		/// used. It is shown only on the active mask's tab, when a swatch is selected but not in
		/// use.
		/// </summary>
		private void UpdateUseBuyButton()
		{
			CustomizeColorHUD ccHud = GetCurrentPreviewColorHUD();
			Fenrivel.Customization.EColorMask currentMask = _colorTabManager.m_currentColorMask;
			var masks = Enum.GetValues(typeof(Fenrivel.Customization.EColorMask)) as Fenrivel.Customization.EColorMask[];

			// Tab Icon Lock
			for (int i = 0; i < masks.Length; i ++)
			{
				if (masks[i] == Fenrivel.Customization.EColorMask.NONE)
					continue;

				_colorTabManager.LockUseBuyButtonTab(masks[i], (ccHud != null && !ccHud.m_goodColor.m_canUsed));

				_colorTabManager.ShowUseBuyButton(masks[i], ccHud != null
					&& !ccHud.m_used
					&& (currentMask == masks[i]));
			}
		}

		/// <summary>
		/// The model type, part and mask are not read; swatches come only from the manager's color
		/// list.
		/// </summary>
		private void InitializeColorHUD(
			Fenrivel.Customization.EModelType modelType,
			Fenrivel.Customization.EPart part,
			Fenrivel.Customization.EColorMask colorMask)
		{
			VirtualGoodColor[] goodColors = _virtualEconomicManager.m_customizeVirtualGoodColor;

			Transform parentTransform = m_colorGrid.transform;
			for (int i = 0; i < goodColors.Length; i ++)
			{
				// Colors with m_canUsed false get no swatch, so UpdateColorHUD never shows them.
				if (!goodColors[i].m_canUsed)
					continue;

				// create panel
				CustomizeColorHUD colorHUD
					= UnityEngine.Object.Instantiate(_prefabCustomizeColorHud)
						as CustomizeColorHUD;

				Transform colorHUDTransform = colorHUD.transform;
				// Reparented with local position zero and scale one, so the grid alone decides
				// placement.
				colorHUDTransform.parent = parentTransform;
				colorHUDTransform.localPosition = Vector3.zero;
				colorHUDTransform.localScale = Vector3.one;

				colorHUD.m_colorPanel = this;
				colorHUD.m_goodColor = goodColors[i];

				_listCustomizeColorHuds.Add(colorHUD);
			}

			// The grid lays out once, after every swatch has been added.
			m_colorGrid.Reposition();
		}

		private void OnDestroy()
		{
			// Dropping all subscribers releases the handlers added through CustomizationHUDData.
			me_onColorChanged = null;
		}
	}
}
