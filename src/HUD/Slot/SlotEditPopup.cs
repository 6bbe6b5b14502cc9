/*
 * Offers rename, delete and cancel for one used slot, and is opened by
 * SlotHUD.OnEditButtonPressed. Setting takes the SlotHUD, the SlotButton and the PlayerProfile in
 * that order and shows the slot's character name. Rename stacks a SlotNamePopup with the same
 * three arguments, and that popup's No button can reopen this one. Delete hands the slot to
 * SlotHUD.OnEditPopupDelete and then closes this popup.
 */
using UnityEngine;

using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Scene;

namespace Fenrivel.HUD.Slot {
	/// <summary>
	/// Slot edit popup.
	/// </summary>
	public class SlotEditPopup : Popup {
        public UILabel m_nameLabel;

        public ButtonCallBack m_renameButtonCallBack;
        public ButtonCallBack m_deleteButtonCallBack;
        public ButtonCallBack m_cancleButtonCallBack;

        private SlotHUD _slotHUD;
        private SlotButton _slotButton;
        private PlayerProfile _playerProfile;

        #region implemented abstract members of Popup
        public override void Setting (params object[] setting)
        {
            base.Setting (setting);
            _slotHUD = setting[0] as SlotHUD;
            _slotButton = setting[1] as SlotButton;
            _playerProfile = setting[2] as PlayerProfile;

            m_nameLabel.text = _slotButton.m_characterName;
        }
        #endregion

        #region implemented abstract members of Popup
        protected override void OnInitialize () {
            base.OnInitialize ();

            m_renameButtonCallBack.m_OnPress = OnRenameButtonPressed;
            m_deleteButtonCallBack.m_OnPress = OnDeleteButtonPressed;
            m_cancleButtonCallBack.m_OnPress = OnCancleButtonPressed;
        }
        #endregion

        private void OnRenameButtonPressed(bool isPressed) {
            if(!isPressed) {
                // This popup is not hidden first, and SlotNamePopup receives the same arguments in
                // the same order it expects.
                pm_popUpManager.ShowPopup (typeof(SlotNamePopup), _slotHUD, _slotButton, _playerProfile);
            }
        }

        private void OnDeleteButtonPressed(bool isPressed) {
            if(!isPressed) {
                // SlotHUD removes the character from the profile and empties the slot before this
                // popup closes.
                _slotHUD.OnEditPopupDelete (_slotButton);
                pm_popUpManager.HideLastPopup ();
            }
        }

        private void OnCancleButtonPressed(bool isPressed) {
            if(!isPressed) {
                pm_popUpManager.HideLastPopup ();
            }
        }
        
	}
}
