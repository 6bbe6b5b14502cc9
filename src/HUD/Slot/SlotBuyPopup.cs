/*
 * Shows the nut and wrench prices of the slot good and lets the player confirm or cancel buying
 * one more slot. PopupManager passes the SlotHUD, the slot VirtualGood and the
 * VirtualEconomicManager to Setting in that order. Buy first asks the manager whether the player's
 * currency is enough, and only then lets SlotHUD carry out the purchase.
 */
using UnityEngine;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot buy popup.
    /// </summary>
    public class SlotBuyPopup : Popup {

        public UILabel m_nutLabel;
        public UILabel m_wrenchLabel;

        public ButtonCallBack m_buyButtonCallBack;
        public ButtonCallBack m_cancleCallBack;


        private SlotHUD _slotHUD;
        private VirtualGood _slotGood;
        private VirtualEconomicManager _vem;

        /// <summary>
        /// Expects setting[0] to be the SlotHUD, setting[1] the VirtualGood and setting[2] the
        /// VirtualEconomicManager; the labels show that good's two prices.
        /// </summary>
        public override void Setting (params object[] setting) {
            base.Setting (setting);
            _slotHUD = setting[0] as SlotHUD;
            _slotGood = setting[1] as VirtualGood;
            _vem = setting[2] as VirtualEconomicManager;

            m_nutLabel.text = _slotGood.m_nutCoinPrice.ToString ();
            m_wrenchLabel.text = _slotGood.m_wrenchCoinPrice.ToString ();
        }

        protected override void OnInitialize () {
            base.OnInitialize ();
            m_buyButtonCallBack.m_OnPress = OnBuyButtonPressed;
            m_cancleCallBack.m_OnPress = OnCancleButtonPressed;
        }

        private void OnBuyButtonPressed(bool isPress) {
            if(!isPress) {
                // Any code other than CAN_BUY_WITH_VIRTUAL_CURRENCY is passed on to
                // SlotGoToInAppPopup, which words its warning from it, and this popup stays open
                // underneath.
                EBuyVirtualGoodErrorCode error = _vem.CanBuyVirtualGood (_slotGood.m_id);
                if(error == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY) {
                    // SlotHUD.OnBuySlotPopup performs the actual purchase and adds a slot button
                    // only when the purchase reports SUCCESS.
                    _slotHUD.OnBuySlotPopup ();
                    pm_popUpManager.HideLastPopup ();
                } else {
                    pm_popUpManager.ShowPopup (typeof(SlotGoToInAppPopup), error);
                }
                
            }
        }

        private void OnCancleButtonPressed(bool isPress) {
            if(!isPress) {
                pm_popUpManager.HideLastPopup ();
            }
        }
    }
}
