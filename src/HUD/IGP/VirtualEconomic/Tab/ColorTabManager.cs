/*
 * Runs the child ColorTabButtons as a single-selection tab group keyed by EColorMask flags. Awake
 * collects the buttons, keeps at most one active and wires their click callbacks; OnTabClick then
 * swaps the active tab and raises me_onTabChanged with its mask. The public setters take a mask
 * and act on every button whose mask shares any bit with it, except SetColorTab, which stops at
 * the first match. EnableColorTab also moves the selection to the first enabled tab when the
 * current one is disabled.
 */
using Fenrivel.Customization;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab {
	public class ColorTabManager : MonoBehaviour {

		public event Action<EColorMask> me_onTabChanged;
		[HideInInspector]
		public VirtualEconomicHUD m_virtualEconomicHUD;

		public EColorMask m_currentColorMask {
			get {
				if (_currentActiveColorTab != null) {
					return _currentActiveColorTab.m_colorMask;
				}
				else {
					return EColorMask.NONE;
				}
			}
		}

		private ColorTabButton[] _colorTabButtons;
		private ColorTabButton _currentActiveColorTab;

		private void Awake() {
			// The first child already marked active becomes current, and every other child is
			// forced inactive.
			object[] colorTabButtons = GetComponentsInChildren(typeof(ColorTabButton));
			_colorTabButtons = new ColorTabButton[colorTabButtons.Length];
			for (int i = 0; i < colorTabButtons.Length; i++) {
				_colorTabButtons[i] = colorTabButtons[i] as ColorTabButton;
				if (_currentActiveColorTab == null && _colorTabButtons[i].m_active) {
					_currentActiveColorTab = _colorTabButtons[i];
				}
				else {
					_colorTabButtons[i].m_active = false;
				}
				_colorTabButtons[i].me_OnBuyUseButtonClick = OnBuyUseButtonClick;
				_colorTabButtons[i].me_onClick = OnTabClick;
			}
			// With no active child, the first button found is enabled and activated; indexing [0]
			// needs at least one ColorTabButton child.
			if (_currentActiveColorTab == null) {
				_currentActiveColorTab = _colorTabButtons[0];
				_currentActiveColorTab.m_enable = true;
				_currentActiveColorTab.m_active = true;
			}
		}
		public void ShowUseBuyButton(EColorMask colorMask, Boolean show) {
			for (Int32 i = 0; i < _colorTabButtons.Length; ++i) {
				// A button matches when its mask and colorMask have any set bit in common, not
				// only on an exact match.
				if ((_colorTabButtons[i].m_colorMask & colorMask) > 0) {
					_colorTabButtons[i].m_showBuyUseButton = show;
				}
			}
		}
		public void LockUseBuyButtonTab(EColorMask colorMask, Boolean lockBoolean) {
			for (Int32 i = 0; i < _colorTabButtons.Length; ++i) {
				if ((_colorTabButtons[i].m_colorMask & colorMask) > 0) {
					_colorTabButtons[i].m_lock = lockBoolean;
				}
			}
		}
		public void EnableColorTab(EColorMask colorMask, Boolean enable) {
			for (Int32 i = 0; i < _colorTabButtons.Length; ++i) {
				if ((_colorTabButtons[i].m_colorMask & colorMask) > 0) {
					_colorTabButtons[i].m_enable = enable;
					if (!enable) {
						_colorTabButtons[i].m_showBuyUseButton = false;
					}
				}
			}
			// Reselection happens only when there is no current tab or the current one was just
			// disabled. It picks the lowest-index enabled button and deactivates all others, or
			// deactivates every button if none is enabled. This path does not raise
			// me_onTabChanged.
			if (_currentActiveColorTab == null || !_currentActiveColorTab.m_enable) {
				_currentActiveColorTab = null;
				for (int i = 0; i < _colorTabButtons.Length; i++) {
					if (_colorTabButtons[i].m_enable) {
						_currentActiveColorTab = _colorTabButtons[i];
						break;
					}
				}
				if (_currentActiveColorTab != null) {
					for (int i = 0; i < _colorTabButtons.Length; i++) {
						_colorTabButtons[i].m_active = false;
					}
					_currentActiveColorTab.m_active = true;
				}
				else {
					for (int i = 0; i < _colorTabButtons.Length; i++) {
						_colorTabButtons[i].m_active = false;
					}
				}
			}
		}
		/// <summary>
		/// Only the first matching button is recolored, unlike the other mask setters.
		/// </summary>
		public void SetColorTab(EColorMask colorMask, Color color) {
			for (Int32 i = 0; i < _colorTabButtons.Length; ++i) {
				if ((_colorTabButtons[i].m_colorMask & colorMask) > 0) {
					_colorTabButtons[i].m_color = color;
					break;
				}
			}
		}
		public Color GetColorTab(EColorMask colorMask) {
			for (Int32 i = 0; i < _colorTabButtons.Length; ++i) {
				if ((_colorTabButtons[i].m_colorMask & colorMask) > 0) {
					return _colorTabButtons[i].m_color;
				}
			}
			// With no match, a default-constructed Color is returned.
			return new Color();
		}

		private void OnBuyUseButtonClick() {
		}
		private void OnTabClick(ColorTabButton clickedTab) {
			// Clicking the tab that is already current does nothing and raises no event.
			if (_currentActiveColorTab != clickedTab) {
				for (int i = 0; i < _colorTabButtons.Length; i++) {
					if ( _colorTabButtons[i] != clickedTab ) {
						_colorTabButtons[i].m_active = false;
					}
				}
				clickedTab.m_active = true;
				_currentActiveColorTab = clickedTab;

				if (me_onTabChanged != null) {
					me_onTabChanged(_currentActiveColorTab.m_colorMask);
				}
			}
		}

		/// <summary>
		/// Clearing the event here leaves the delegate holding no listener references after
		/// destruction.
		/// </summary>
		private void OnDestroy() {
			me_onTabChanged = null;
		}
	}
}
