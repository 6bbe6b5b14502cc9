/*
 * Presents one character slot as an NGUI button in one of three looks: empty, holding a character,
 * or holding the selected character. SlotHUD creates these buttons and drives their look through
 * the SetAs methods, which write the backing fields directly and then redraw through
 * UpdateSlotButton. The selected state is stored as the image button being disabled. Clicks go to
 * SlotHUD.OnSelectCharacter and releases of the attached edit button go to
 * SlotHUD.OnEditButtonPressed, so _slotHUD must be set by a SetAs call before any input arrives.
 */
using UnityEngine;

namespace Fenrivel.HUD.Slot {
	/// <summary>
	/// Slot button.
	/// </summary>
	public class SlotButton : MonoBehaviour {
        public UISprite m_spriteButton;
        public UIImageButton m_imageButton;
        public UILabel m_label;
        public SlotEditButton m_slotEditButton;
        public UISprite m_highlightSprite;
        public ButtonCallBack m_editButtonCallback;

        /// <summary>
        /// Horizontal local offset for the label while the slot holds a character; an empty slot
        /// puts the label back at the origin.
        /// </summary>
        public float m_offsetLabelWhenUsed = 30;

        /// <summary>
        /// In each sprite pair the plain name serves normal and hover and the hit name serves
        /// pressed. For a used slot the hit name also serves disabled, which is how the selected
        /// slot shows its pressed look.
        /// </summary>
        [HideInInspector]
        public string m_usedSpriteName;
        [HideInInspector]
        public string m_usedHitSpriteName;

        [HideInInspector]
        public string m_unusedSpriteName;
        [HideInInspector]
        public string m_unusedHitSpriteName;

        [HideInInspector]
        public SlotHUD _slotHUD;

        // Variable for Unity
        [HideInInspector]
        [SerializeField]
        private bool _usedButton;

        [SerializeField]
        private string _unusedMessage = "Unused slot";
        /// <summary>
        /// Setting the message rewrites the label only while the slot is empty, because a used
        /// slot's label shows the character name.
        /// </summary>
        public string m_unusedMessage {
            get {
                return _unusedMessage;
            }
            set {
                _unusedMessage = value;
                if(!m_usedButton) {
                    m_label.text = _unusedMessage;
                }
            }
        }

        [SerializeField]
        private string _characterName = "Raider 01";
        /// <summary>
        /// Setting the name rewrites the label only for a used slot; the SetAs methods write
        /// _characterName directly instead and let UpdateSlotButton refresh the label.
        /// </summary>
        public string m_characterName {
            get {
                return _characterName;
            }
            set {
                _characterName = value;
                if(m_usedButton) {
                    m_label.text = value;
                }
            }
        }

        public bool m_usedButton {
            get {
                return _usedButton;
            }
            // Redraws only on an actual change, and passes the current selection so a selected
            // slot keeps its highlight.
            private set {
                if(_usedButton != value) {
                    _usedButton = value;
                    UpdateSlotButton(value, m_select);
                }
            }
        }

        

        /// <summary>
        /// A slot counts as selected when it is used and its image button is disabled. The setter
        /// has no effect on an empty slot.
        /// </summary>
        public bool m_select {
            get {
                return m_usedButton && !m_imageButton.isEnabled;
            }
            private set {
                if(m_usedButton) {
                    m_imageButton.isEnabled = !value;
                }
            }
        }

        private Transform _cachTransform;
		public Transform m_cachTransform {
            get {
                return _cachTransform;
            }
        }

        #region Set via function
        /// <summary>
        /// This method does not touch other slots, so SlotHUD first reverts the previously selected
        /// slot with SetAsUsedButton before calling it.
        /// </summary>
        public void SetAsSelectButton(SlotHUD slotHUD, string characterName) {
            _characterName = characterName;
            _slotHUD = slotHUD;
            _usedButton = true;
            m_imageButton.isEnabled = false;
            UpdateSlotButton(_usedButton, true);
        }

        public void SetAsUsedButton(SlotHUD slotHUD, string characterName) {
            _characterName = characterName;
            _slotHUD = slotHUD;
            _usedButton = true;
            m_imageButton.isEnabled = true;
            UpdateSlotButton(_usedButton, false);
        }

        /// <summary>
        /// Leaves _characterName as it was; only the label switches to the unused message.
        /// </summary>
        public void SetAsUnusedButton(SlotHUD slotHUD) {
            _slotHUD = slotHUD;
            _usedButton = false;
            m_imageButton.isEnabled = true;
            UpdateSlotButton(_usedButton, false);
        }
        #endregion

        /// <summary>
        /// The transform is cached in Awake because SlotHUD reads m_cachTransform right after
        /// Instantiate, which runs Awake on an active instance.
        /// </summary>
        private void Awake() {
            _cachTransform = transform;
            m_editButtonCallback.m_OnPress = OnEditButtonPress;
        }

        /// <summary>
        /// Redraws from serialized state, so a button that was never set up through a SetAs call
        /// still shows the matching look.
        /// </summary>
        private void Start () {
            UpdateSlotButton(_usedButton, m_select);
        }

        /// <summary>
        /// For example, usedButton true and select false shows the used sprite, hides the highlight
        /// and moves the edit button to its inactive spot.
        /// </summary>
        private void UpdateSlotButton(bool usedButton, bool select) {
            if(usedButton) {
                if(select) {
                    m_highlightSprite.enabled = true;
                    m_spriteButton.spriteName = m_usedHitSpriteName;
                    m_slotEditButton.m_isActive = true;
                } else {
                    m_highlightSprite.enabled = false;
                    m_spriteButton.spriteName = m_usedSpriteName;
                    m_slotEditButton.m_isActive = false;
                }

                m_imageButton.normalSprite = m_usedSpriteName;
                m_imageButton.hoverSprite = m_usedSpriteName;
                m_imageButton.pressedSprite = m_usedHitSpriteName;
                // The disabled sprite is the hit sprite because the selected state is represented
                // by a disabled image button.
                m_imageButton.disabledSprite = m_usedHitSpriteName;

                

                m_label.text = m_characterName;

                m_label.cachedTransform.localPosition = new Vector3(m_offsetLabelWhenUsed, 0, 0);
            } else {
                m_highlightSprite.enabled = false;
                m_slotEditButton.m_isActive = false;

                m_spriteButton.spriteName = m_unusedSpriteName;

                m_imageButton.normalSprite = m_unusedSpriteName;
                m_imageButton.hoverSprite = m_unusedSpriteName;
                m_imageButton.pressedSprite = m_unusedHitSpriteName;
                m_imageButton.disabledSprite = m_unusedSpriteName;

                m_label.text = m_unusedMessage;
                m_label.cachedTransform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Reacts on release only, like the other buttons in these screens.
        /// </summary>
        private void OnEditButtonPress(bool isPress) {
            if(!isPress) {
                _slotHUD.OnEditButtonPressed(this);
            }
        }

        /// <summary>
        /// Both used and empty slots report clicks, and SlotHUD decides whether to select the
        /// character or open the naming popup.
        /// </summary>
        private void OnClick() {
            _slotHUD.OnSelectCharacter(this);
        }
    }
}
