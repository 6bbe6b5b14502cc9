/*
 * One entry in an outfit list, bound either to a single part (m_virtualGoodPart) or to a whole set
 * (m_virtualGoodSetInfo). Start shows it locked with a buy button or unlocked with an equip
 * button, depending on m_canEquip. A click reports the bound part or set to m_outfitPanel.
 */
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
	public class VirtualGoodHud : MonoBehaviour {
		public UISprite m_highlightSprite;
		public UILabel m_nutPriceLabel;
		public UILabel m_wrenchPriceLabel;
		public UILabel m_realPriceLabel;
		public UITexture m_icon;
		public UITexture m_equipTexture;
		public VirtualGoodHudEquipBuyButton m_equipBuyButton;
		public GameObject m_virtualPricePanel;
		public GameObject m_realPricePanel;

		[HideInInspector]
		public OutfitPanel m_outfitPanel;

		[HideInInspector]
		public VirtualGoodPart m_virtualGoodPart;

		[HideInInspector]
		public VirtualGoodSetInfo m_virtualGoodSetInfo;

		private Boolean _equip;

		private Transform _transform;

		public Boolean m_select {
			get {
				return m_highlightSprite.enabled;
			}
			set {
				m_highlightSprite.enabled = value;
			}
		}

		/// <summary>
		/// Only usable items can be marked equipped. Showing the equip mark disables the button and
		/// unequipping re-enables it; for an item that cannot be used, the setter does nothing.
		/// </summary>
		public Boolean m_equip {
			get {
				return m_canEquip && _equip;
			}
			set {
				if (m_canEquip) {
					m_equipTexture.gameObject.SetActive(value);
					m_equipBuyButton.EnableButton(!value);
					_equip = value;
				}
			}
		}

		/// <summary>
		/// True when the part can be used or when the set info allows using the whole set; either
		/// field alone can make it true.
		/// </summary>
		public Boolean m_canEquip {
			get {
				return m_virtualGoodPart != null && m_virtualGoodPart.m_canUsed || m_virtualGoodSetInfo != null && m_virtualGoodSetInfo.m_canUseWholeSet;
			}
		}

		public Boolean m_isLock {
			get;
			private set;
		}

		public Transform m_cachTransform {
			get {
				return _transform;
			}
		}

		/// <summary>
		/// Prefers the part's id over the set's id and returns null when neither is bound.
		/// </summary>
		public string m_id {
			get {
				if (m_virtualGoodPart != null) {
					return m_virtualGoodPart.m_id;
				}
				else if (m_virtualGoodSetInfo != null) {
					return m_virtualGoodSetInfo.m_setID;
				}
				else {
					return null;
				}
			}
		}
		/// <summary>
		/// Clears the highlight and equip state before Start reads the bindings.
		/// </summary>
		void Awake() {
			m_select = false;
			_equip = false;
			_transform = transform;
		}
		void Start() {
			if (m_canEquip) {
				Unlock();
			}
			else {
				Lock();
			}
		}
		/// <summary>
		/// Locking also re-enables the button and hides the equip mark, so the buy action can be
		/// pressed.
		/// </summary>
		public void Lock() {
			m_equipBuyButton.SwitchToBuyButton();
			m_equipBuyButton.EnableButton(true);
			m_equipTexture.gameObject.SetActive(false);
		}
		public void Unlock() {
			m_equipBuyButton.SwitchToEquipButton();
		}

		private void OnClick() {
			if (m_virtualGoodPart != null) {
				m_outfitPanel.OnVirtualGoodPartSelect(m_virtualGoodPart);
			}
			else if (m_virtualGoodSetInfo != null) {
				m_outfitPanel.OnVirtualGoodSetSelect(m_virtualGoodSetInfo);
			}
		}
	}
}
