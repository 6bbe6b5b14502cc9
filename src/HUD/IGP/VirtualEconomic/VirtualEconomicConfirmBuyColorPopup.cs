/*
 * A popup that shows a color's wrench and nut prices. On a confirmed release it asks the virtual
 * economic manager to buy the color by id, then hides.
 */
using Fenrivel.IGP.VirtualEconomic;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic {
	public class VirtualEconomicConfirmBuyColorPopup : Popup {
		public UILabel m_wrenchPrice;
		public UILabel m_nutPrice;
		public ButtonCallBack m_buttonConfirmCallBack;
		public ButtonCallBack m_buttonCancleCallBack;

		private VirtualGoodColor _virtualGoodColor;
		protected override void OnInitialize() {
			m_buttonConfirmCallBack.m_OnPress = OnConfirmPressed;
			m_buttonCancleCallBack.m_OnPress = OnCanclePressed;
		}
		/// <summary>
		/// Only setting[1] is read, and it must be a VirtualGoodColor; the base receives an empty
		/// array instead of the given arguments.
		/// </summary>
		public override void Setting(params object[] setting) {
			base.Setting(new object[0]);
			_virtualGoodColor = setting[1] as VirtualGoodColor;

			m_wrenchPrice.text = _virtualGoodColor.m_wrenchCoinPrice.ToString();
			m_nutPrice.text = _virtualGoodColor.m_nutCoinPrice.ToString();
		}

		/// <summary>
		/// Acts only when the press is released (isPress false), and the purchase request comes
		/// before Hide.
		/// </summary>
		private void OnConfirmPressed(Boolean isPress) {
			if (!isPress) {
				VirtualEconomicManager om = Factory.ApplicationFactory.GetVirtualEconomicManager();
				om.BuyVirtualGood(_virtualGoodColor.m_id);
				Hide();
			}
		}
		private void OnCanclePressed(Boolean isPress) {
			if (!isPress) {
				Hide();
			}
		}
	}
}
