/*
 * A popup shown after a purchase fails. setting[0] must be an EBuyVirtualGoodErrorCode, and it
 * picks a message about missing wrenches, nuts or both. No simply hides the popup. Yes sets
 * _goToIAP and shrinks the popup to zero scale, and the IAP scene loads only when that scale tween
 * finishes.
 */
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Scene;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
	public class VirtualEconomicGoToIAPPopup : Popup {
		public UILabel m_label;
		public ButtonCallBack m_noButtonCallback;
		public ButtonCallBack m_yesButtonCallback;

		private Boolean _goToIAP;

		protected override void OnInitialize() {
			base.OnInitialize();
			m_noButtonCallback.m_OnPress = OnNoPress;
			m_yesButtonCallback.m_OnPress = OnYesPress;
		}
		public override void Setting(params object[] setting) {
			base.Setting(setting);
			// Reset on every Setting, so a reused popup does not jump to the IAP scene on its next
			// close.
			_goToIAP = false;
			EBuyVirtualGoodErrorCode errCode = (EBuyVirtualGoodErrorCode)setting[0];
			// Any other error code leaves the label empty.
			m_label.text = String.Empty;
			if (errCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN) {
				m_label.text = "Not enough wrenches and nuts.\nGo to in app-purchase scene to buy more.";
			}
			else if (errCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN) {
				m_label.text = "Not enough wrenches.\nGo to in app-purchase scene to buy more.";
			}
			else if (errCode == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN) {
				m_label.text = "Not enough nuts.\nGo to in app-purchase scene to buy more.";
			}
		}

		protected override void OnTweenScalePopupFinish(UITweener tweener) {
			base.OnTweenScalePopupFinish(tweener);
			// The flag stops scale tweens that end without a Yes press from loading the scene.
			if (_goToIAP) {
				Application.LoadLevel(SceneCollection.IAPScene);
				gameObject.SetActive(false);
			}
		}

		private void OnYesPress(Boolean isPress) {
			if (!isPress) {
				_goToIAP = true;
				BeginTweenScale(m_tweenDuration, Vector3.zero);
			}
		}

		private void OnNoPress(Boolean isPress) {
			if (!isPress) {
				Hide();
			}
		}
	}
}
