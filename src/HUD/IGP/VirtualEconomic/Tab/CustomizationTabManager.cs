/*
 * Tracks which part or set tab is selected across two UITabManager groups, one for bikes and one
 * for characters; only one group is shown at a time. Initialize must be called first: it picks the
 * visible group and subscribes to tab changes in both groups. After that, OnTabChange stores the
 * clicked UIPartTabButton and republishes its TabCustomizeInfo through me_onCustomTabChange.
 * TabCustomizeInfo treats a tab as a whole set whenever its set type is not NONE, and then reports
 * no part.
 */
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab {
	public struct TabCustomizeInfo {
		private EPart _part;
		private ESetType _set;

		public TabCustomizeInfo(EPart part, ESetType set) {
			_part = part;
			_set = set;
		}
		/// <summary>
		/// A set tab hides its part, so callers can branch either on m_isSet or on m_part being
		/// NONE.
		/// </summary>
		public EPart m_part {
			get {
				if (m_isSet) {
					return EPart.NONE;
				}
				return _part;
			}
		}
		public ESetType m_set {
			get {
				return _set;
			}
		}
		public Boolean m_isSet {
			get {
				return _set != ESetType.NONE;
			}
		}
	}
	[Serializable]
	public class CustomizationTabManager {
		public UITabManager m_bikeTabManager;
		public UITabManager m_characterTabManager;

		public EModelCategory m_modelCategory { get; private set; }

		/// <summary>
		/// Gives NONE when no tab button is current, for example when the group's selected tab is
		/// not a UIPartTabButton.
		/// </summary>
		public EPart m_currentPart {
			get {
				if (_currentPartTabButton != null) {
					return _currentPartTabButton.m_tabCustomizeInfo.m_part;
				}
				else {
					return EPart.NONE;
				}
			}
		}

		public TabCustomizeInfo m_currentCustomTab {
			get {
				return _currentPartTabButton.m_tabCustomizeInfo;
			}
		}

		public event Action<TabCustomizeInfo> me_onCustomTabChange;

		private UIPartTabButton _currentPartTabButton = null;

		public void Initialize(EModelCategory modelCategory) {
			SwitchModelCategory(modelCategory);
			m_bikeTabManager.me_onTabChange += OnTabChange;
			m_characterTabManager.me_onTabChange += OnTabChange;
		}

		/// <summary>
		/// Any category other than HUMANOID or BIKE leaves the visible group, m_modelCategory and
		/// the current tab unchanged.
		/// </summary>
		public void SwitchModelCategory(EModelCategory modelCategory) {
			if (modelCategory == EModelCategory.HUMANOID) {
				m_modelCategory = modelCategory;
				m_characterTabManager.gameObject.SetActive(true);
				m_bikeTabManager.gameObject.SetActive(false);
				_currentPartTabButton = m_characterTabManager.m_currentSelectTab as UIPartTabButton;
			}
			else if (modelCategory == EModelCategory.BIKE) {
				m_modelCategory = modelCategory;
				m_characterTabManager.gameObject.SetActive(false);
				m_bikeTabManager.gameObject.SetActive(true);
				_currentPartTabButton = m_bikeTabManager.m_currentSelectTab as UIPartTabButton;
			}
		}

		private void OnTabChange(UITabButton tabButton) {
			_currentPartTabButton = tabButton as UIPartTabButton;
			if (me_onCustomTabChange != null) {
				me_onCustomTabChange(_currentPartTabButton.m_tabCustomizeInfo);
			}
		}
	}
}
