/*
 * Asks for a character name, either for a new character in an empty slot or to rename a used one,
 * and blocks empty and duplicate names. Setting takes the SlotHUD, the SlotButton and the
 * PlayerProfile in that order, prefills the field for a used slot, and focuses the input on the
 * next Update. Each text change checks the name again and toggles the warning and the Yes button.
 * Yes hands the name to SlotHUD.OnNamePopupName; No either returns to the popup shown before this
 * one or closes.
 */
using UnityEngine;
using Fenrivel.BikePlayer.Profile;


namespace Fenrivel.HUD.Slot {
    /// <summary>
    /// Slot name popup.
    /// </summary>
    public class SlotNamePopup : Popup {
        public TextInputChangeCallback m_textInputChangeCallback;
        public UIInput m_inputText;

        public UILabel m_warningLabel;

        public UIImageButton m_yesImageButton;
        public ButtonCallBack m_yesButtonCalback;
        public ButtonCallBack m_noButtonCallback;

        private SlotHUD _slotHud;
        private SlotButton _slotButton;
        private PlayerProfile _playerProfile;

        private bool _setSelect;

        /// <summary>
        /// Reads the current text straight from the input field.
        /// </summary>
        public string m_characterName { 
            get {
                return m_inputText.text;
            } 
        }

        #region implemented abstract members of Popup
        public override void Setting (params object[] setting) {
            _slotHud = setting[0] as SlotHUD;
            _slotButton = setting[1] as SlotButton;
            _playerProfile = setting[2] as PlayerProfile;

            // A used slot starts with its own name, which counts as valid; an empty slot starts
            // blank with Yes disabled.
            if(_slotButton.m_usedButton) {
                m_inputText.text = _slotButton.m_characterName;
                m_yesImageButton.isEnabled = true; 
            } else {
                m_inputText.text = string.Empty;
                m_yesImageButton.isEnabled = false;
            }
            m_warningLabel.enabled = false;
            // Focus is deferred to the next Update instead of being set here.
            _setSelect = true;
            base.Setting (setting);
        }
        #endregion

        #region implemented abstract members of Popup
        protected override void OnInitialize () {
            base.OnInitialize ();
            m_yesButtonCalback.m_OnPress = OnPressYes;
            m_noButtonCallback.m_OnPress = OnPressNo;
            m_textInputChangeCallback.m_onInputChanged = OnInputTextChanged;
        }
        #endregion

        private void OnInputTextChanged(UIInput input) {
            // A used slot keeping its current name is always accepted, even though the profile
            // already has that name.
            if(!_slotButton.m_usedButton || _slotButton.m_characterName != input.text) {
                if(_playerProfile.HaveCharacter (input.text) || string.IsNullOrEmpty (input.text)) {
                    m_warningLabel.enabled = true;
                    m_yesImageButton.isEnabled = false;

                    // The duplicate test comes first, so if both conditions hold the warning
                    // reports the duplicate.
                    if(_playerProfile.HaveCharacter (input.text)) {
                        m_warningLabel.text = "Warning : Duplicate Name";
                    } else if(string.IsNullOrEmpty (input.text)) {
                        m_warningLabel.text = "Warning : Empty Name";
                    }
                    
                } else {
                    m_warningLabel.enabled = false;
                    m_yesImageButton.isEnabled = true;
                }
            } else {
                m_warningLabel.enabled = false;
                m_yesImageButton.isEnabled = true;
            }
        }

        private void OnPressYes(bool isPress) {
            // Empty names are refused here as well, whatever the state of the Yes button.
            if(!isPress && !string.IsNullOrEmpty (m_characterName)) {
                _slotHud.OnNamePopupName (m_characterName, _slotButton);
                pm_popUpManager.HideLastPopup ();
            }
        }

        private void OnPressNo(bool isPress) {
            if(!isPress) {
                // When this popup was opened from SlotEditPopup through Rename, the previous type
                // is SlotEditPopup, so No reopens it with the same three arguments; otherwise the
                // popup just closes.
                if(pm_popUpManager.m_previousShowPopupType != null
                 && pm_popUpManager.m_previousShowPopupType != typeof(SlotNamePopup)) {
                
                    pm_popUpManager.ShowPopup (pm_popUpManager.m_previousShowPopupType, _slotHud, _slotButton, _playerProfile);
                } else {
                    pm_popUpManager.HideLastPopup ();
                }
            }
        }

        private void Update() {
            if(_setSelect) {
                m_inputText.selected = true;
                _setSelect = false;
            }
        }
        
    }
}
