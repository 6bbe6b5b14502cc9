/*
 * Warns that the player lacks nuts, wrenches or both, and offers to open the in-app purchase
 * scene. SlotBuyPopup opens it with the failing EBuyVirtualGoodErrorCode as its only setting. Yes
 * loads the purchase scene and No closes the popup.
 */
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;
using Fenrivel.Scene;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Slot {

	/// <summary>
	/// Slot go to in app popup.
	/// </summary>
	public class SlotGoToInAppPopup : Popup {

        public UILabel m_warningLabel;

        public ButtonCallBack m_yesButtonCallBack;
        public ButtonCallBack m_noButtonCallBack;

        #region implemented abstract members of Popup
        public override void Setting (params object[] setting)
        {
            base.Setting (setting);
            // setting[0] is unboxed to the error enum. Codes other than the three shortage codes
            // leave the label with the text it already had.
            EBuyVirtualGoodErrorCode error = (EBuyVirtualGoodErrorCode)setting[0];

            if(error == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN) {
                m_warningLabel.text = "Not enough nuts.\n" + "Go to in app-purchase scene to buy more.";
            } else if(error == EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN) {
                m_warningLabel.text = "Not enough wrenches.\n" + "Go to in app-purchase scene to buy more.";
            } else if(error == EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN) {
                m_warningLabel.text = "Not enough nuts and wrenches.\n" + "Go to in app-purchase scene to buy more.";
            }
        }
        #endregion

        #region implemented abstract members of Popup
        protected override void OnInitialize () {
            base.OnInitialize ();

            m_yesButtonCallBack.m_OnPress = OnYesButtonPress;
            m_noButtonCallBack.m_OnPress = OnNoButtonPress;
        }
        #endregion

        private void OnYesButtonPress(bool isPress) {
            if(!isPress) {
                // Loads the purchase scene directly, without hiding the popup first.
                Application.LoadLevel (SceneCollection.IAPScene);
            }
        }

        private void OnNoButtonPress(bool isPress) {
            if(!isPress) {
                pm_popUpManager.HideLastPopup ();
            }
        }
	}
}
