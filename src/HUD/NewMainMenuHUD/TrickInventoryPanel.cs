/*
 * Lists every trick in a scrollable grid of pooled buttons, with unlocked tricks first and locked
 * ones after, and lets the player preview, buy or assign a trick. The list is rebuilt from the
 * trick data manager on each enable. Each button reports select, buy and use through three
 * delegates, which are wired once when the button is created. A purchase unlocks the bought entry
 * and offers the buy button on the next entry, so locked tricks are sold in list order. Using a
 * trick writes it into the profile slot set through SetSelectedTrick, then returns to the
 * leaderboard state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.Factory;
using Fenrivel.Trick;

using Fenrivel.BikePlayer;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class TrickInventoryPanel : MonoBehaviour
    {
        [SerializeField]
        private ButtonCallBack _backButtonCallBack;

        [SerializeField]
        private UIPanel _trickSlotPanel;

        [SerializeField]
        private PlayerTrickPreviewAnimation _trickPreviewAnimation;

        [SerializeField]
        private ButtonCallBack _learnNewTrickButtonCallback;

        [SerializeField]
        private TrickLessonChooserPanel _trickLessonChooserPanel;


        [SerializeField]
        private UIGrid _uiGrid;

        [SerializeField]
        private UIDraggablePanel _dragablePanel;

        [SerializeField]
        private GameObject _trickInfoButtonPrefab;


        private TrickDataManager _trickDataManager;

        /// <summary>
        /// Grows to the largest combined trick count seen and is never shrunk. It is created in
        /// Start, so it is null before Start runs.
        /// </summary>
        private List<GameObject> _trickInfoButtonPool;

        /// <summary>
        /// Guards OnEnable, which Unity calls before Start on the first activation, when the pool
        /// does not exist yet.
        /// </summary>
        private bool _startCalled;

        /// <summary>
        /// Profile slot that OnUseNewTrick writes the chosen trick into; it stays 0 until
        /// SetSelectedTrick is called.
        /// </summary>
        private int _slotIdx;

        private INewMainMenu _newMainMenu;

        void Awake()
        {
            _trickDataManager = ApplicationFactory.GetTrickDataManager();
        }

        void OnDisable()
        {

        }

        void OnEnable()
        {
            if (_startCalled)
            {
                GA.API.Design.NewEvent("Open:TrickShop:Inventory");

                List<GesturePattern> unlockedTricks;
                _trickDataManager.GetUnlockedTricks(out unlockedTricks);

                List<GesturePattern> lockedTricks;
                _trickDataManager.GetLockedTricks(out lockedTricks);

                Transform uiGridTransform = _uiGrid.transform;
                // Creates only the missing buttons. With 3 pooled buttons and 4 unlocked plus 2
                // locked tricks, i runs from 3 to 5 and adds three. Callbacks are attached here
                // only, so reused buttons never get a second subscription.
                for (int i = _trickInfoButtonPool.Count; i < (unlockedTricks.Count + lockedTricks.Count); ++i)
                {
                    GameObject newObj = Instantiate(_trickInfoButtonPrefab) as GameObject;
                    _trickInfoButtonPool.Add(newObj);

                    Transform newTransform = newObj.transform;
                    // Parented to the grid so that Reposition lays it out; the local transform is
                    // reset to neutral values.
                    newTransform.parent = uiGridTransform;
                    newTransform.localPosition = Vector3.zero;
                    newTransform.localRotation = Quaternion.identity;
                    newTransform.localScale = Vector3.one;
                    TrickInventoryPanelButton button = newObj.GetComponent<TrickInventoryPanelButton>();
                    button.m_onUseTrickCallback += new Action<ETrick>(OnUseNewTrick);
                    button.m_onSelectTrickCallback += new Action<ETrick>(OnSelectTrick);
                    button.m_onBuyTrickCallback += new Action<ETrick>(OnBuyTrick);
                }

                for (int i = 0; i < unlockedTricks.Count; ++i)
                {
                    GameObject obj = _trickInfoButtonPool[i];
                    GesturePattern pattern = unlockedTricks[i];

                    TrickInventoryPanelButton button = obj.GetComponent<TrickInventoryPanelButton>();
                    // Unlocked entries use the normal frame and dim-light sprites, while the
                    // locked entries below use the in-use variants.
                    button.SetIsInUsedInAnotherSlot(false);
                    button.SetTrickInfo(pattern);
                }

                for (int i = 0; i < lockedTricks.Count; ++i)
                {
                    // Locked entries sit right after the unlocked ones in the pool, so their index
                    // is offset by unlockedTricks.Count.
                    GameObject obj = _trickInfoButtonPool[i + unlockedTricks.Count];
                    GesturePattern pattern = lockedTricks[i];

                    TrickInventoryPanelButton button = obj.GetComponent<TrickInventoryPanelButton>();
                    button.SetTrickInfo(pattern);
                    button.SetIsInUsedInAnotherSlot(true);
                    // Only the first locked trick is offered for sale; ShowBuyButton still checks
                    // that its pattern is locked.
                    if (i == 0)
                    {
                        button.ShowBuyButton();
                    }
                }

                // Highlights and previews the first unlocked trick. When no trick is unlocked, the
                // preview and highlights keep their previous state.
                if (unlockedTricks.Count > 0)
                {
                    OnSelectTrick(unlockedTricks[0].m_trick);
                }

                // Lays out the grid after all entries have changed and scrolls the draggable panel
                // back to its start.
                _uiGrid.Reposition();
                _dragablePanel.ResetPosition();
            }
        }

        void Start()
        {
            _trickInfoButtonPool = new List<GameObject>();
            _startCalled = true;

            // Subscribed in Start rather than OnEnable, so repeated enables add no extra handlers.
            _backButtonCallBack.m_OnClick += new Action(OnClickBack);
            // Runs the first population now that the pool exists, because the earlier OnEnable
            // call was skipped by the _startCalled guard.
            OnEnable();
        }

        public void SetNewMainMenu(INewMainMenu newMainMenu)
        {
            _newMainMenu = newMainMenu;
        }

        void OnBuyTrick(ETrick trick)
        {
            // Buy decides both affordability and unlocking; a false result is reported to the menu
            // as not enough diamonds.
            if (_trickDataManager.Buy(trick))
            {
                for (int i = 0; i < _trickInfoButtonPool.Count; ++i)
                {
                    GameObject obj = _trickInfoButtonPool[i];
                    TrickInventoryPanelButton button = obj.GetComponent<TrickInventoryPanelButton>();
                    if (button.m_trick == trick)
                    {
                        button.UnlockHUD();
                        // After the bought trick is unlocked, the next button in pool order is
                        // offered for sale. At the end of the pool, nothing more is offered.
                        if (i + 1 < _trickInfoButtonPool.Count)
                        {
                            obj = _trickInfoButtonPool[i + 1];
                            button = obj.GetComponent<TrickInventoryPanelButton>();
                            button.ShowBuyButton();
                        }
                    }
                }

                OnSelectTrick(trick);
            }
            else
            {
                _newMainMenu.OnNotEnoughDiamonds();
            }
        }

        void OnSelectTrick(ETrick trick)
        {
            _trickPreviewAnimation.SetPreviewTrick(trick);

            for (int i = 0; i < _trickInfoButtonPool.Count; ++i)
            {
                GameObject obj = _trickInfoButtonPool[i];
                TrickInventoryPanelButton button = obj.GetComponent<TrickInventoryPanelButton>();
                // Every pooled button is updated: a button is highlighted when its trick matches,
                // and all others are cleared.
                button.OnSelectTrick(button.m_trick == trick);
            }
        }

        void OnUseNewTrick(ETrick trick)
        {
            GA.API.Design.NewEvent("Use:Trick:" + trick);

            PlayerProfile localPlayerProfile = ApplicationFactory.GetLocalPlayerProfile();
            // The trick is saved into the slot before the panel is left.
            localPlayerProfile.SetTrickAtSlot(_slotIdx, trick);
            localPlayerProfile.SaveProfile();
            OnClickBack();
        }



        public void SetSelectedTrick(int slotIdx, ETrick trickUsedInAnotherSlot)
        {
            _slotIdx = slotIdx;
        }

        void OnClickLearnNewTrickButton()
        {
            _trickLessonChooserPanel.SetVisible(true, gameObject);
            gameObject.SetActive(false);
        }

        void OnClickBack()
        {
            // Requires SetNewMainMenu to have been called beforehand.
            _newMainMenu.ChangeState(ENewMainMenuState.LEADERBOARD);
        }
    }
}
