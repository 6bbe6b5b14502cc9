/*
 * Swaps the sprites of a UIImageButton between a buy look and an equip look, and passes press
 * events on to me_onPress. The sprite names are hidden in the inspector and are not set in this
 * class. Awake fetches the image button from the same GameObject when none is assigned.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
	[RequireComponent(typeof(UIImageButton))]
	public class VirtualGoodHudEquipBuyButton : MonoBehaviour {
		[HideInInspector]
		public VirtualGoodHud m_virtualGoodHud;

		[HideInInspector]
		public UIImageButton m_uiImageButton;

		[HideInInspector]
		public string m_buyButtonSprite;
		[HideInInspector]
		public string m_buyButtonHitSprite;
		[HideInInspector]
		public string m_equipButtonSprite;
		[HideInInspector]
		public string m_equipButtonHitSprite;
		[HideInInspector]
		public string m_equipButtonDisableSprite;
		public Action<Boolean> me_onPress;
		void Awake() {
			if (m_uiImageButton == null) {
				m_uiImageButton = this.GetComponent(typeof(UIImageButton)) as UIImageButton;
			}
		}

		/// <summary>
		/// The buy face uses one sprite for normal, hover and disabled, so disabling the button
		/// does not change how it looks.
		/// </summary>
		public void SwitchToBuyButton() {
			m_uiImageButton.normalSprite = m_buyButtonSprite;
			m_uiImageButton.hoverSprite = m_buyButtonSprite;
			m_uiImageButton.disabledSprite = m_buyButtonSprite;
			m_uiImageButton.pressedSprite = m_buyButtonHitSprite;
			m_uiImageButton.target.spriteName = m_buyButtonSprite;
		}
		public void SwitchToEquipButton() {
			m_uiImageButton.normalSprite = m_equipButtonSprite;
			m_uiImageButton.hoverSprite = m_equipButtonSprite;
			m_uiImageButton.disabledSprite = m_equipButtonDisableSprite;
			m_uiImageButton.pressedSprite = m_equipButtonHitSprite;
			// Picks the sprite for the current enabled state, so the shown image matches the new
			// equip names right away.
			if (m_uiImageButton.isEnabled) {
				m_uiImageButton.target.spriteName = m_equipButtonSprite;
			}
			else {
				m_uiImageButton.target.spriteName = m_equipButtonDisableSprite;
			}
		}

		public void EnableButton(Boolean enable) {
			m_uiImageButton.isEnabled = enable;
		}
		/// <summary>
		/// isDown is true on press and false on release, and it is passed on unchanged.
		/// </summary>
		private void OnPress(Boolean isDown) {
			if (me_onPress != null) {
				me_onPress(isDown);
			}
		}
	}
}
