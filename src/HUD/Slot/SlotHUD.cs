/*
 * Runs the character slot screen: builds one SlotButton per purchased slot from the player
 * profile, keeps one slot selected, and routes popup results back into the profile. Awake loads
 * the profile and the economy manager, takes the first SLOT virtual good, whose m_amount is the
 * slot count, and fills the grid. SlotButton clicks and the Slot popups call the public On methods
 * here. Those methods update the profile first and then the buttons and the customization preview.
 * The profile is saved when this object is destroyed.
 */
using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Customization;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Slot {
	/// <summary>
	/// Slot HUD.
	/// </summary>
	public class SlotHUD : MonoBehaviour {
        public SlotButton m_prefabSlotButton;

        public CharacterCustomization m_characterCustomization;
        public BikeCustomization m_bikeCustomization;

        public CustomizeSerialization m_customizeSerialization;

        public PopupManager m_popuManager;
        public UIDraggablePanel m_dragablePanel;

        public ButtonCallBack m_buySlotButton;
        public UIGrid m_uiGrid;

        public UILabel m_wrenchLabel;
        public UILabel m_nutLabel;

        private PlayerProfile _playerProfile;
        private VirtualEconomicManager _vem;
        private VirtualGood _slotGood;
        private List<SlotButton> _slotButtonsList;

        private void Awake() {
			_playerProfile = ApplicationFactory.GetLocalPlayerProfile ();
            _vem = ApplicationFactory.GetVirtualEconomicManager ();
            // Only the first good of type SLOT is used, both for the slot count and for purchases.
            _slotGood = _vem.m_allVirtualGoodByType[EVirtualGoodType.SLOT][0];
            m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile (_playerProfile);

            m_buySlotButton.m_OnPress = OnBuySlotButtonPress;

            // With no character yet, the character and bike previews stay hidden until
            // OnNamePopupName creates the first character.
            if(_playerProfile.m_characterCount == 0) {
                m_characterCustomization.gameObject.SetActive (false);
                m_bikeCustomization.gameObject.SetActive (false);
            }

            // Passing the field as an out argument lets the method fill _slotButtonsList directly,
            // and the method also refers to that field by name.
            InitializeSlotButtonsList (m_uiGrid, _slotGood, _playerProfile, out _slotButtonsList);

            m_popuManager.Initialize ();
            m_wrenchLabel.text = _vem.m_PlayerWrenchCoin.ToString ();
            m_nutLabel.text = _vem.m_PlayerNutCoin.ToString ();
        }		

        /// <summary>
        /// For a used slot, the previously selected slot goes back to plain used before this one is
        /// selected, which keeps a single selection. An empty slot opens SlotNamePopup instead, so
        /// the player can create a character.
        /// </summary>
        public void OnSelectCharacter(SlotButton slot) {
            if(slot.m_usedButton) {
                for(int i=0; i<_slotButtonsList.Count; i++) {
                    if(_slotButtonsList[i].m_select) {
                        _slotButtonsList[i].SetAsUsedButton (this, _slotButtonsList[i].m_characterName);
                        break;
                    }
                }
                slot.SetAsSelectButton (this, slot.m_characterName);
                _playerProfile.SelectCharacter (slot.m_characterName);
                m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile (_playerProfile);
            } else {
                m_popuManager.ShowPopup (typeof(SlotNamePopup), this, slot, _playerProfile);
            }
        }
        
        private void AddSlotButton(UIGrid m_uiGrid, VirtualGood slotGood, ref List<SlotButton> slotButtonList) {
            // Buttons are added only while their count is below the good's m_amount, so a purchase
            // that does not raise m_amount adds no button.
            if(slotButtonList.Count < slotGood.m_amount) {
                Transform gridT = m_uiGrid.transform;
                SlotButton slotButton = Instantiate (m_prefabSlotButton) as SlotButton;
                slotButton.m_cachTransform.parent = gridT;
                slotButton.m_cachTransform.localPosition = Vector3.zero;
                slotButton.m_cachTransform.localScale = Vector3.one;
                slotButton.SetAsUnusedButton (this);
                slotButtonList.Add (slotButton);

                m_uiGrid.Reposition ();
            }
        }

        /// <summary>
        /// Builds the current character's button first, then fills the remaining slots from
        /// m_characterList, skipping the current character so it appears only once. For example,
        /// with m_amount 5, list A, B, C and current B: B is selected, then A, C and two empty
        /// slots follow.
        /// </summary>
        private void InitializeSlotButtonsList(UIGrid m_uiGrid, VirtualGood slotGood, PlayerProfile playerProfile, out List<SlotButton> slotButtonList) {
            slotButtonList = new List<SlotButton> ();

            int slotAmount = slotGood.m_amount;

            string[] characterNameList = playerProfile.m_characterList;
            Transform gridT = m_uiGrid.transform;
            string currentCharacter = playerProfile.m_currentCharacter;

            if(!string.IsNullOrEmpty (currentCharacter)) {
                SlotButton currentCharacterSlot = Instantiate (m_prefabSlotButton) as SlotButton;
                currentCharacterSlot.m_cachTransform.parent = gridT;
                currentCharacterSlot.m_cachTransform.localPosition = Vector3.zero;
                currentCharacterSlot.m_cachTransform.localScale = Vector3.one;
                currentCharacterSlot.SetAsSelectButton (this, currentCharacter);
                // The current character's button uses up one of the slots in the total.
                slotAmount--;
                _slotButtonsList.Add (currentCharacterSlot);
            }

            int index = 0;
            for(int i=0; i<slotAmount; i++) {
                SlotButton charSlot = Instantiate (m_prefabSlotButton) as SlotButton;
                charSlot.m_cachTransform.parent = gridT;
                charSlot.m_cachTransform.localPosition = Vector3.zero;
                charSlot.m_cachTransform.localScale = Vector3.one;
                // index becomes 1 once the current character is found in the list, which shifts
                // later reads by one. When the shift runs past the end of the list, the slot is
                // left empty.
                if(i + index < characterNameList.Length) {
                    if(characterNameList[i + index] == currentCharacter)	{
                        index++;
                        if(i + index < characterNameList.Length) {
                            charSlot.SetAsUsedButton (this, characterNameList[i + index]);
                        } else {
                            charSlot.SetAsUnusedButton (this);
                        }
                    } else {
                        charSlot.SetAsUsedButton (this, characterNameList[i + index]);
                    }
                } else {
                    charSlot.SetAsUnusedButton (this);
                }
                
                _slotButtonsList.Add (charSlot);
            }
            m_uiGrid.Reposition ();
        }

        /// <summary>
        /// Profile changes made on this screen are saved only here.
        /// </summary>
        private void OnDestroy() {
            _playerProfile.SaveProfile ();
        }

        private void OnBuySlotButtonPress(bool isPress) {
            if(isPress) {
                return;
            }
            m_popuManager.ShowPopup (typeof(SlotBuyPopup), this, _slotGood, _vem);
        }

        public void OnEditButtonPressed(SlotButton slotButton) {
            m_popuManager.ShowPopup (typeof(SlotEditPopup), this, slotButton, _playerProfile);
        }

        /// <summary>
        /// Called by SlotNamePopup. For a used slot this is a rename, which runs only if the name
        /// changed; for an empty slot it creates a new character and selects it.
        /// </summary>
        public void OnNamePopupName(string name, SlotButton slotButton) {
            if(slotButton.m_usedButton) {
                if(slotButton.m_characterName != name) {
                    _playerProfile.RenameCharacter (slotButton.m_characterName, name);
                    slotButton.m_characterName = name;
                }
            } else {
                // The count check must come before CreateCharacter, because that call makes the
                // count nonzero.
                if(_playerProfile.m_characterCount == 0) {
                    m_characterCustomization.gameObject.SetActive (true);
                    m_bikeCustomization.gameObject.SetActive (true);
                }
                for(int i=0; i<_slotButtonsList.Count; i++) {
                    if(_slotButtonsList[i].m_select) {
                        _slotButtonsList[i].SetAsUsedButton (this, _slotButtonsList[i].m_characterName);
                        break;
                    }
                }
                slotButton.SetAsSelectButton (this, name);
                _playerProfile.CreateCharacter (name);
                _playerProfile.SelectCharacter (name);
                m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile (_playerProfile);
            }
        }

        /// <summary>
        /// After DeleteCharacter, m_currentCharacter holds the character the profile now reports as
        /// current, and the first button with that name is shown as selected.
        /// </summary>
        public void OnEditPopupDelete(SlotButton slotButton) {
            _playerProfile.DeleteCharacter (slotButton.m_characterName);
            slotButton.SetAsUnusedButton (this);
            string deleteSlotCharacterName = _playerProfile.m_currentCharacter;
            m_customizeSerialization.SetSkinToCurrentCharacterInPlayerProfile (_playerProfile);
            for(int i=0; i<_slotButtonsList.Count; i++) {
                if(_slotButtonsList[i].m_characterName == deleteSlotCharacterName) {
                    _slotButtonsList[i].SetAsSelectButton (this, _slotButtonsList[i].m_characterName);
                    break;
                }
            }
        }

        /// <summary>
        /// The purchase goes through the manager again here. Only SUCCESS adds a slot and refreshes
        /// both coin labels.
        /// </summary>
        public void OnBuySlotPopup() {
            EBuyVirtualGoodErrorCode error = _vem.BuyVirtualGood (_slotGood.m_id);
            if(error == EBuyVirtualGoodErrorCode.SUCCESS) {
                AddSlotButton (m_uiGrid, _slotGood, ref _slotButtonsList);
                m_nutLabel.text = _vem.m_PlayerNutCoin.ToString ();
                m_wrenchLabel.text = _vem.m_PlayerWrenchCoin.ToString ();
            }
        }
	}
}
