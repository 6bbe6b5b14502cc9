/*
 * Deals face-down cards, in shuffled order, for every trick of the chosen rank that the profile
 * does not own, and sells the card the player picks. SetVisible stores the rank and prices and
 * activates the object, so OnEnable builds the cards. Picking a card moves it to the center. When
 * that move ends, the confirmation popup opens, and its answer reaches OnConfirmBuyTrick. A
 * confirmed purchase charges the currency, adds the trick, shows the get-trick popup, reveals the
 * other cards and saves; a refusal or failed charge sends the card back. Disabling destroys all
 * cards, so every opening deals a new set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenrivel.Trick;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.GameService;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class TrickLessonLearnPanel : MonoBehaviour
    {
        [SerializeField]
        private ButtonCallBack _backButtonCallback;

        [SerializeField]
        private GameObject _trickCardPrefab;

        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        private UIDraggablePanel _dragablePanel;

        [SerializeField]
        private TrickLearnConfirmPopup _confirmaionPopup;

        [SerializeField]
        private TrickGetPopUp _getTrickPopUp;


        private List<GameObject> _trickCardButtonPool;

        /// <summary>
        /// Guards OnEnable, which Unity runs before Start on the first activation, before the pool
        /// and callbacks exist.
        /// </summary>
        private bool _startCalled;

        private TrickDataManager _trickDataManager;

        /// <summary>
        /// Set only by SetVisible. For a given lesson, the price in the other currency is 0.
        /// </summary>
        private ETrickRank _trickRank;

        /// <summary>
        /// Stays NONE until a card is picked and is reset on each enable.
        /// </summary>
        private ETrick _selectedTrick;

        private INewMainMenu _newMainMenu;

        private uint _coinPrice;
        private uint _diamondPrice;

        void Awake()
        {
            _selectedTrick = ETrick.NONE;
            _trickDataManager = ApplicationFactory.GetTrickDataManager();
        }
        void Start()
        {
            _trickCardButtonPool = new List<GameObject>();
            _backButtonCallback.m_OnClick += new Action(OnBackButtonClick);
            // Subscribed once in Start, so re-enabling the panel adds no duplicate handlers.
            _confirmaionPopup.m_confirmCallback += new Action<bool>(OnConfirmBuyTrick);
            _startCalled = true;
            
            // The first build runs here, because the earlier OnEnable call was skipped by the
            // guard.
            OnEnable();
        }

        void OnDisable()
        {
            // Destroys every card rather than hiding it, so the next OnEnable instantiates a fresh
            // set and subscribes each new card.
            for (int i = 0; i < _trickCardButtonPool.Count; ++i)
            {
                Destroy(_trickCardButtonPool[i].gameObject);
            }
            _trickCardButtonPool.Clear();
        }

        void OnEnable()
        {
            _selectedTrick = ETrick.NONE;

            if (_startCalled)
            {
                PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
                Transform uiGridTransform = _grid.transform;

                List<GesturePattern> availableTricks = new List<GesturePattern>();
                var it = _trickDataManager.GesturePatternEumerator();
                while (it.MoveNext())
                {
                    GesturePattern pattern = it.Current.Value;
                    // Keeps only the tricks of the current rank that the profile does not own yet.
                    if (pattern.m_trickRank == _trickRank && !playerProfile.OwnThisTrick(pattern.m_trick))
                    {
                        availableTricks.Add(pattern);
                    }
                }

                //random arrangement of button position
                for (int i = 0; i < availableTricks.Count; ++i)
                {
                    // Performs one random swap per card, with both indices in [0, Count). For 3
                    // cards, that is 3 swaps, and a swap where a equals b leaves the order
                    // unchanged.
                    int a = UnityEngine.Random.Range(0, availableTricks.Count);
                    int b = UnityEngine.Random.Range(0, availableTricks.Count);
                    GesturePattern temp = availableTricks[a];
                    availableTricks[a] = availableTricks[b];
                    availableTricks[b] = temp;
                }

                int availableTrickIdx = 0;

                for (availableTrickIdx = 0; availableTrickIdx < availableTricks.Count; ++availableTrickIdx)
                {
                    // A card is created only when the pool is too small, and its select callback
                    // is attached at creation.
                    if (availableTrickIdx >= _trickCardButtonPool.Count)
                    {
                        GameObject newObj = Instantiate(_trickCardPrefab) as GameObject;
                        _trickCardButtonPool.Add(newObj);

                        Transform newTransform = newObj.transform;
                        newTransform.parent = uiGridTransform;
                        newTransform.localPosition = Vector3.zero;
                        newTransform.localRotation = Quaternion.identity;
                        newTransform.localScale = Vector3.one * 0.8f;
                        TrickCard card = newObj.GetComponent<TrickCard>();
                        card.m_onSelectCardCallback += new Action<ETrick>(OnSelectTrickCard);
                    }

                    GameObject obj = _trickCardButtonPool[availableTrickIdx];

                    obj.SetActive(true);

                    TrickCard button = obj.GetComponent(typeof(TrickCard)) as TrickCard;
                    // Each card is turned face down before its pattern is assigned.
                    button.ShowBack();
                    button.SetGesturePattern(availableTricks[availableTrickIdx]);
                }

                // Hides pooled cards beyond the available count; when the list is empty, every
                // card is hidden.
                for (; availableTrickIdx < _trickCardButtonPool.Count; ++availableTrickIdx)
                {
                    _trickCardButtonPool[availableTrickIdx].gameObject.SetActive(false);
                }


                _grid.Reposition();
                _dragablePanel.ResetPosition();
            }
        }

        public void OnEscapePressed()
        {
            // An open confirmation is cancelled through its No path, so the selected card returns
            // to its place. Other popups close one at a time, and with no popup open, escape
            // leaves the panel.
            if (_newMainMenu.GetPopupManager().IsShow(typeof(TrickLearnConfirmPopup)))
            {
                _confirmaionPopup.OnNoButtonPress();
            }
            else if (_newMainMenu.GetPopupManager().IsShowAnyPopup())
            {
                _newMainMenu.GetPopupManager().HideLastPopup();
            }
            else
            {
                OnBackButtonClick();
            }
        }

        void OnConfirmBuyTrick(bool confirm)
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            bool success = false;
            if (confirm)
            {
                GesturePattern pattern = _trickDataManager.GetGesturePattern(_selectedTrick);
                // If the selected trick has no pattern, nothing is charged, and the failure path
                // below finds no pattern either.
                if (pattern != null)
                {
                    

                    // Each rank is charged only in its own currency. Any other rank, such as FREE,
                    // leaves success false, and the card goes back.
                    if (_trickRank == ETrickRank.ADVANCE)
                    {
                        // The balance is checked again here, separately from the chooser's earlier
                        // check.
                        success = playerProfile.m_wrenchCoin >= _diamondPrice;
                        if (success)
                        {
                            playerProfile.ConsumeWrenches(_diamondPrice);
                            GA.API.Business.NewEvent("Purchase:AdvanceTrick:" + _selectedTrick, 
                                "Diamond", (int)_diamondPrice);
                        }
                        else
                        {
                            _newMainMenu.OnNotEnoughDiamonds();
                        }
                    }
                    else if (_trickRank == ETrickRank.BASIC)
                    {
                        success = playerProfile.m_nutCoin >= _coinPrice;
                        if (success)
                        {
                            playerProfile.ConsumeCoins(_coinPrice);
                            GA.API.Business.NewEvent("Purchase:BasicTrick:" + _selectedTrick,
                                "Coin", (int)_coinPrice);
                        }
                        else
                        {
                            _newMainMenu.OnNotEnoughCoins();
                        }
                    }

                    if (success)
                    {
                        playerProfile.AddOwnTrick(_selectedTrick);
                        GA.API.Design.NewEvent("TrickCount:" + _trickDataManager.GetOwnedTrickCount());

                        string trickName = GameLocalization.GameLocalizationManager.GetTranslateText(pattern.name);
                        _getTrickPopUp.Show();
                        // The popup gets the localized name and a 2 second auto-hide time.
                        _getTrickPopUp.Setting(trickName, 2.0f, pattern);


                        // The bought card is hidden, and every other card is turned face up.
                        for (int i = 0; i < _trickCardButtonPool.Count; ++i)
                        {
                            TrickCard card = _trickCardButtonPool[i].GetComponent<TrickCard>();
                            if (card.m_trick == _selectedTrick)
                            {
                                _trickCardButtonPool[i].SetActive(false);
                            }
                            else
                            {
                                card.RevealCard();
                            }
                        }

                        // The profile is saved after the trick is added and the currency taken;
                        // then achievements are tested against the local profile.
                        playerProfile.SaveProfile();
                        
                        AchievementTracker tracker = ApplicationFactory.GetAchievementTracker();
                        if (tracker != null)
                        {
                            tracker.TestWithLocalProfile();
                        }
                    }
                }
            }

            // Covers both a No answer and a failed charge: the selected card is found and moved
            // back from the center.
            if(!success)
            {
               GesturePattern pattern = _trickDataManager.GetGesturePattern(_selectedTrick);
                if (pattern != null)
                {
                    for (int i = 0; i < _trickCardButtonPool.Count; ++i)
                    {
                        TrickCard card = _trickCardButtonPool[i].GetComponent<TrickCard>();
                        if (card.m_trick == _selectedTrick)
                        {
                            card.EndMoveBackToOriginal();
                            break;
                        }
                    } 
                }

            }
        }


        void CardFinishedTween(TrickCard card)
        {
            // Passes the card's rank, so the popup shows the matching card back.
            _newMainMenu.GetPopupManager().ShowPopup(typeof(TrickLearnConfirmPopup), new object[] { card.m_rank});
        }

        void OnSelectTrickCard(ETrick trick)
        {
            _selectedTrick = trick;
            for (int i = 0; i < _trickCardButtonPool.Count; ++i)
            {
                GameObject obj = _trickCardButtonPool[i];
                TrickCard card = obj.GetComponent<TrickCard>();
                if (card.m_trick == trick)
                {
                    card.BeginMoveToCenter();
                    // The confirmation opens from CardFinishedTween once this card's move to the
                    // center ends.
                    card.m_finishedTween += new Action<TrickCard>(CardFinishedTween);
                    break;
                }
            }
        }

        public void SetINewMainMenu(INewMainMenu newMainMenu)
        {
            _newMainMenu = newMainMenu;
        }

        public void SetVisible(bool show, GameObject parentObject, ETrickRank trickRank, uint coinPrice, uint diamondPrice)
        {
            // The rank and prices must be stored before activation, because activating runs
            // OnEnable, which builds the cards for _trickRank.
            _coinPrice = coinPrice;
            _diamondPrice = diamondPrice;
            _trickRank = trickRank;
            gameObject.SetActive(true);
        }

        void OnBackButtonClick()
        {
            // Back returns to the deck-chooser state.
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
        }
    }
}
