/*
 * Shows the local player's two equipped tricks as cards, keeps one slot highlighted, previews that
 * slot's trick, and sends the slot buttons to the menu's trick inventory state. Start subscribes
 * the buttons, builds one card under each slot parent, clears both highlights and then runs the
 * refresh in OnEnable. That refresh fills the cards from the trick data manager and reselects a
 * slot. Later re-enables refresh the cards again and keep whichever slot was last highlighted.
 * SetINewMainMenu must run before any slot button is clicked, since those handlers call into the
 * stored menu.
 */
using UnityEngine;

using Fenrivel.Trick;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
   public class TrickSlotPanel : MonoBehaviour
   {
      /// <summary>
      /// These two open the inventory for their slot; the first/second trick slot buttons further
      /// down only change the highlight and preview.
      /// </summary>
      [SerializeField]
      private ButtonCallBack _slot1ButtonCallback = null;
      [SerializeField]
      private ButtonCallBack _slot2ButtonCallback = null;
      [SerializeField]
      private ButtonCallBack _learnNewTrickButtonCallback = null;

      /// <summary>
      /// OnEnable reads slot 2's checkbox to decide which slot to reselect, so that checkbox acts
      /// as the remembered selection.
      /// </summary>
      [SerializeField]
      private UICheckbox _slot1NameLightCheckBox = null;
      [SerializeField]
      private UISprite _slot1LightBG = null;
      [SerializeField]
      private UICheckbox _slot2NameLightCheckBox = null;
      [SerializeField]
      private UISprite _slot2LightBG = null;

      [SerializeField]
      private ButtonCallBack _firstTrickSlotButtonCallback = null;
      [SerializeField]
      private ButtonCallBack _secondTrickSlotButtonCallback = null;

      [SerializeField]
      private BikePlayer.PlayerTrickPreviewAnimation _trickPreviewAnimation = null;

      [SerializeField]
      private TrickCard _trickCardPrefab = null;

      [SerializeField]
      private GameObject _firstSlotParent = null;
      [SerializeField]
      private GameObject _secondSlotParent = null;

      /// <summary>
      /// Created in Start from the card prefab; null until Start has run.
      /// </summary>
      private TrickCard _firstSlotCard = null;
      private TrickCard _secondSlotCard = null;

      [SerializeField]
      private TrickInventoryPanel _trickInventoryPanel = null;
      [SerializeField]
      private TrickLessonChooserPanel _trickLessonChooserPanel = null;

      /// <summary>
      /// Guards OnEnable, which Unity runs before Start on first activation, when the cards do not
      /// exist yet.
      /// </summary>
      private bool _startCalled = false;

      INewMainMenu _newMainMenu;
      #region MonoBehavior

      void Start()
      {
         _slot1ButtonCallback.m_OnClick += OnSlot1Click;
         _slot2ButtonCallback.m_OnClick += OnSlot2Click;

         _firstTrickSlotButtonCallback.m_OnClick += OnFirstTrickSlotClick;
         _secondTrickSlotButtonCallback.m_OnClick += OnSecondTrickSlotClick;
         

         // Each card is reparented under its slot object, then its local position and scale are
         // reset so it sits at the slot's origin at unit size.
         GameObject card1 = Instantiate(_trickCardPrefab.gameObject) as GameObject;
         card1.transform.parent = _firstSlotParent.transform;
         card1.transform.localPosition = Vector3.zero;
         card1.transform.localScale = Vector3.one;
         _firstSlotCard = card1.GetComponent(typeof(TrickCard)) as TrickCard;

         GameObject card2 = Instantiate(_trickCardPrefab.gameObject) as GameObject;
         card2.transform.parent = _secondSlotParent.transform;
         card2.transform.localPosition = Vector3.zero;
         card2.transform.localScale = Vector3.one;
         _secondSlotCard = card2.GetComponent(typeof(TrickCard)) as TrickCard;

         _startCalled = true;

         // Clearing slot 2's checkbox makes the OnEnable call below select slot 1 by default.
         _slot1NameLightCheckBox.isChecked = false;
         _slot2NameLightCheckBox.isChecked = false;

         // Runs the refresh that the guarded first OnEnable skipped.
         OnEnable();
      }

      /// <summary>
      /// Stores the menu and passes it to both child panels, which use it for their own state
      /// changes.
      /// </summary>
      public void SetINewMainMenu(INewMainMenu newMainMenu)
      {
         _newMainMenu = newMainMenu;
         _trickLessonChooserPanel.SetINewMainMenu(newMainMenu);
         _trickInventoryPanel.SetNewMainMenu(newMainMenu);
      }

      void OnDisable()
      {
      }

      void OnEnable()
      {
         if (_startCalled == false)
         {
            return;
         }

         TrickDataManager trickManager = ApplicationFactory.GetTrickDataManager();
         PlayerProfile localPlayer = ApplicationFactory.GetLocalPlayerProfile();

         // If either lookup returns null, the cards keep whatever pattern they showed before.
         if (trickManager != null && localPlayer != null)
         {
            GesturePattern firstPattern = trickManager.GetGesturePattern(localPlayer.GetTrickAtSlot(0));

            _firstSlotCard.SetGesturePattern(firstPattern);
         

            GesturePattern secondPattern = trickManager.GetGesturePattern(localPlayer.GetTrickAtSlot(1));

            _secondSlotCard.SetGesturePattern(secondPattern);
         }

         if (_slot2NameLightCheckBox.isChecked)
         {
            OnSecondTrickSlotClick();
         }
         else
         {
            OnFirstTrickSlotClick();
         }
      }
      #endregion

      #region Button Callback
      /// <summary>
      /// Previews slot 0's trick, lights slot 1's background and checkbox, and turns slot 2's off;
      /// OnSecondTrickSlotClick is the mirror image for slot 1.
      /// </summary>
      private void OnFirstTrickSlotClick()
      {
         PlayerProfile localPlayer = ApplicationFactory.GetLocalPlayerProfile();
         _trickPreviewAnimation.SetPreviewTrick(localPlayer.GetTrickAtSlot(0));

         _slot1LightBG.gameObject.SetActive(true);
         _slot1NameLightCheckBox.isChecked = true;

         _slot2LightBG.gameObject.SetActive(false);
         _slot2NameLightCheckBox.isChecked = false;


      }

      private void OnSecondTrickSlotClick()
      {
         PlayerProfile localPlayer = ApplicationFactory.GetLocalPlayerProfile();
         _trickPreviewAnimation.SetPreviewTrick(localPlayer.GetTrickAtSlot(1));

         _slot2LightBG.gameObject.SetActive(true);
         _slot2NameLightCheckBox.isChecked = true;

         _slot1LightBG.gameObject.SetActive(false);
         _slot1NameLightCheckBox.isChecked = false;
      }

      private void OnLearnNewTrickClick()
      {
         _trickLessonChooserPanel.SetVisible(true, gameObject);
         _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
      }
      #endregion

      /// <summary>
      /// Passes slot index 0 with the trick currently held at slot 1 to the inventory panel, then
      /// switches the menu state; OnSlot2Click uses the reverse pairing.
      /// </summary>
      private void OnSlot1Click()
      {
         PlayerProfile localPlayer = ApplicationFactory.GetLocalPlayerProfile();
         _trickInventoryPanel.SetSelectedTrick(0, localPlayer.GetTrickAtSlot(1));
         _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
      }

      private void OnSlot2Click()
      {
         PlayerProfile localPlayer = ApplicationFactory.GetLocalPlayerProfile();
         _trickInventoryPanel.SetSelectedTrick(1, localPlayer.GetTrickAtSlot(0));
         _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
      }
   }
}
