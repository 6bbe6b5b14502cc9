/*
 * Runs the main menu as a state machine over ENewMainMenuState. Start wires the button and bar
 * callbacks, builds the Facebook popup manager and the notices, hands this object to the upgrade
 * and trick panels, then enters LEADERBOARD. ChangeState runs OnStateChange, which toggles the
 * per-state GameObject arrays and raises me_onNewMainMenuStateChange. Update polls the notices and
 * the leaderboard each frame and maps the Escape key onto popups or state steps. The play path
 * spends a heart, waits, then loads either the control-choice scene or, once the loading HUD fades
 * in, the game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Facebook;
using Fenrivel.Setting;
using Fenrivel.Scene;
using Fenrivel.Audios;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.Loading;
using Fenrivel.HUD.NewMainMenuHUD.Outfitter;
using Fenrivel.HUD.Setting;
using Fenrivel.HUD.NewMainMenuHUD.ItemShop;
using Fenrivel.HUD.DailyBonus;
using Fenrivel.HUD.ContentNoticeHUD;
using Fenrivel.GameLocalization;
using Fenrivel.ReedeemCode;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuHUD : MonoBehaviour, INewMainMenu
    {
        #region EVENT
        /// <summary>
        /// Raised at the end of OnStateChange with the new state, after visibility has been
        /// updated; cleared in OnDestroy.
        /// </summary>
        public event Action<ENewMainMenuState> me_onNewMainMenuStateChange;
        #endregion

        #region PROPERTIES
        [SerializeField]
        private PopupManager _popupManager;

        /// <summary>
        /// Serialized, but Start replaces it with a newly built FacebookHUDPopupManager before
        /// anything uses it.
        /// </summary>
        [SerializeField]
        private FacebookHUDPopupManager _facebookHUDPopupManager;

        [SerializeField]
        private NewMainMenuLeaderboardHUD _mainMenuLeaderboardHUD;

        [SerializeField]
        private OutfitterHUD _outfitterHUD;

        [SerializeField]
        private ButtonCallBack _settingButtons;

        [SerializeField]
        private ButtonCallBack _everyplayButton;

        [SerializeField]
        private ButtonCallBack _readyButton;

        [SerializeField]
        private NewMainMenuBroostAndUpgradeManager _broostAndUpgradePanel;

        [SerializeField]
        private TrickInventoryPanel _trickInventoryPanel;

        [SerializeField]
        private TrickLessonLearnPanel _trickLessonLearnPanel;

        [SerializeField]
        private NewMainMenuProfile _newMainMenuProfile;

        [SerializeField]
        private ButtonCallBack _upgradeBackButton;

        [SerializeField]
        private ButtonCallBack _outfitterBackButton;

        [SerializeField]
        private ButtonCallBack _profileBackButton;

        [SerializeField]
        private ButtonCallBack _outfitterButton;

        [SerializeField]
        private ButtonCallBack _trickCustomizeBackButton;

        [SerializeField]
        private ButtonCallBack _bikeShopButton;

        [SerializeField]
        private ButtonCallBack _trickShopButton;

        [SerializeField]
        private ButtonCallBack _playButton;

        [SerializeField]
        private ButtonCallBack _gameCenterButton;

        [SerializeField]
        private NewMainMenuHeartBar _heartBar;

        [SerializeField]
        private NewMainMenuCoinBar _coinBar;

        [SerializeField]
        private NewMainMenuDiamondBar _diamondBar;

        [SerializeField]
        private LoadingSceneHUD _loadingSceneHUD;

        [SerializeField]
        private NewMainMenuModelHUD _modelHUD;

        /// <summary>
        /// Each array lists the objects shown in one state. OnStateChange activates the current
        /// array and deactivates objects from the other arrays unless they also appear in the
        /// current one.
        /// </summary>
        [SerializeField]
        private GameObject[] _shownWithLeaderboardMode;

        [SerializeField]
        private GameObject[] _shownWithUpgradeMode;

        [SerializeField]
        private GameObject[] _showWithOutfitMode;

        [SerializeField]
        private GameObject[] _showWithProfileMode;

        [SerializeField]
        private GameObject[] _showWithTrickShopMode;

        [SerializeField]
        private GameObject[] _showWithTrickInventoryMode;

        [SerializeField]
        private GameObject[] _showWithTrickDeckMode;

        [SerializeField]
        private GameObject[] _showWithTrickLearnMode;

        /// <summary>
        /// These are created only after Start's one-frame yield, so they stay null during the
        /// earliest frames.
        /// </summary>
        private DailyBonusNotice _dailyBonusNotice;
        private ContentNotice _contentNotice;
        private RedeemCodeNotice _redeemCodeNotice;
        /// <summary>
        /// Null until Start has got past its yield.
        /// </summary>
        public RedeemCodeNotice m_redeemCodeNotice
        {
            get { return _redeemCodeNotice; }
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Changed only through ChangeState. Its starting value must differ from LEADERBOARD, or
        /// Start's first ChangeState would run no visibility pass.
        /// </summary>
        private ENewMainMenuState _state;
        public ENewMainMenuState m_state
        {
            get { return _state; }
        }
        #endregion

        #region MONO_BEHAVIOUR
        /// <summary>
        /// Runs as a coroutine. Subscriptions and the popup manager are set up first, while the
        /// leaderboard, notices and panels are set up after a one-frame yield, and the closing
        /// ChangeState applies the first layout.
        /// </summary>
        private IEnumerator Start()
        {
            _settingButtons.m_OnClick += OnClickSettingButtons;
            _readyButton.m_OnClick += OnClickReadyButton;
            // When Everyplay is unsupported, the button is hidden and never gets a handler.
            if (Everyplay.IsSupported())
            {
                _everyplayButton.m_OnClick += OnClickEveryplayButton;
            }
            else
            {
                _everyplayButton.gameObject.SetActive(false);
            }
            // All four back buttons share one handler, so where they lead depends only on the
            // current state (see BackToPreviousState).
            _upgradeBackButton.m_OnClick += OnClickBackButton;
            _outfitterBackButton.m_OnClick += OnClickBackButton;
            _trickCustomizeBackButton.m_OnClick += OnClickBackButton;
            _profileBackButton.m_OnClick += OnClickBackButton;
            _playButton.m_OnClick += OnClickPlayButton;
            _heartBar.m_onOpenHeartShop += OnOpenHeartShop;
            _coinBar.m_onOpenCoinShop += OnOpenCoinShop;
            _diamondBar.m_onOpenDiamondShop += OnOpenDiamondShop;
            _outfitterButton.m_OnClick += OnClickOutfitterButton;
            _bikeShopButton.m_OnClick += OnClickBikeShopButton;
            _trickShopButton.m_OnClick += OnClickTrickShopButton;
            _gameCenterButton.m_OnClick += OnClickGameCenterButton;
            // Initialized before the Facebook popups, the notices and the outfitter, which all
            // receive it.
            _popupManager.Initialize();
            OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
            FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();
            _facebookHUDPopupManager = new FacebookHUDPopupManager(otherSetting, _popupManager, facebookManager, ApplicationFactory.GetAWSElasticBeanStalk());
            FacebookLeaderboardManager leaderboardManager = ApplicationFactory.GetFacebookLeaderboardManager();
            yield return null;
            LocalScore localScore = ApplicationFactory.GetLocalScore();
            ProfileManager profileManager = ApplicationFactory.GetProfileManager();
            _mainMenuLeaderboardHUD.Initialize(facebookManager, leaderboardManager, _facebookHUDPopupManager, profileManager, localScore);
            _mainMenuLeaderboardHUD.me_onClickShowProfile += OnClickShowProfile;
            _dailyBonusNotice = new DailyBonusNotice(_popupManager, null);
            _contentNotice = new ContentNotice(_popupManager, null);
            _redeemCodeNotice = new RedeemCodeNotice(_popupManager, null);
            _broostAndUpgradePanel.SetINewMainMenu(this);
            // The trick slot panel is found in the scene rather than serialized. Like these two
            // panels, it receives this menu as its INewMainMenu.
            _trickInventoryPanel.SetNewMainMenu(this);
            (FindObjectOfType(typeof(TrickSlotPanel)) as TrickSlotPanel).SetINewMainMenu(this);
            _outfitterHUD.Initialize(_popupManager);
            // Called last so every panel and handler exists before the first visibility pass and
            // state event.
            ChangeState(ENewMainMenuState.LEADERBOARD);
        }

        private void PlayEscPressedAudio()
        {
            // Finds the audio manager by name on every call. If the object or its component is
            // missing, no sound plays.
            GameObject uiAudioManagerGO = GameObject.Find("UIAudioManager");
            if (uiAudioManagerGO != null)
            {
                UIAudioManager obj = uiAudioManagerGO.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                if (obj)
                {
                    obj.PlayButtonClick();
                }
            }
        }

        /// <summary>
        /// Update can run between Start's yield and the rest of its setup, hence the null checks on
        /// the notices.
        /// </summary>
        private void Update()
        {
            //Check daily bonus notice
            if (_dailyBonusNotice != null)
            {
                _dailyBonusNotice.Update();
            }
            //Check content notice
            if (_contentNotice != null)
            {
                _contentNotice.Update();
            }
            if (_redeemCodeNotice != null)
            {
                _redeemCodeNotice.Update();
            }
            //Everything should call update here
            _mainMenuLeaderboardHUD.Update();
            //Handle ESC BACK KEY
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // The learn-card panel takes Escape before any popup check, so an open popup does
                // not block it.
                if (m_state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
                {
                    PlayEscPressedAudio();
                    _trickLessonLearnPanel.OnEscapePressed();
                }
                else if (_popupManager.IsShowAnyPopup())
                {
                    // In other states, an open popup is closed (the last one first) before any
                    // state change happens.
                    _popupManager.HideLastPopup();
                    PlayEscPressedAudio();
                }
                else if(m_state == ENewMainMenuState.LEADERBOARD)
                {
                    // On LEADERBOARD, Escape opens the quit prompt instead of changing state, and
                    // it plays no click sound.
                    _popupManager.ShowPopup(typeof(QuitGameNowPopUp));
                }
                else if (m_state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK || m_state == ENewMainMenuState.TRICKSHOP_INVENTORY)
                {
                    // Trick sub-screens step back to TRICKSHOP. Every other state, TRICKSHOP
                    // itself included, falls through to LEADERBOARD.
                    ChangeState(ENewMainMenuState.TRICKSHOP);
                    PlayEscPressedAudio();
                }
                else
                {
                    ChangeState(ENewMainMenuState.LEADERBOARD);
                    PlayEscPressedAudio();
                }
            }
        }
        #endregion

        #region OUTSIDE FUNCTION

        /// <summary>
        /// Both not-enough helpers reuse NotEnoughCoinsPopUp with a different type, and its shop
        /// action opens the matching currency shop.
        /// </summary>
        public void OnNotEnoughCoins()
        {
            Action onclickShop = OnOpenCoinShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), NotEnoughCoinsPopUp.EPopupType.EPT_COINS, onclickShop);
        }

        public void OnNotEnoughDiamonds()
        {
            Action onclickShop = OnOpenDiamondShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, onclickShop);
        }

        /// <summary>
        /// Asking for the current state again does nothing: no visibility pass and no event. NONE
        /// or an unmapped state would give OnStateChange a null array.
        /// </summary>
        public void ChangeState(ENewMainMenuState state)
        {
            if (state != _state)
            {
                _state = state;
                OnStateChange(_state);
            }
        }

        public PopupManager GetPopupManager()
        {
            return _popupManager;
        }

        public void ShowPopupMessage(String stringKey) {
            // Passes the key and two flags to MessagePopUp, while OnShowConnectingServerPopup
            // passes a key with only one flag.
            _popupManager.ShowPopup(typeof(MessagePopUp), new object[]{stringKey, true, true});
        }
        #endregion

        #region EVENT_FROM_COMPONENT
        //FROM LEADER BOARD
        private void OnClickShowProfile(FBScoreObj scoreObj)
        {
            // The profile panel is filled from the clicked leaderboard entry before switching, so
            // the PROFILE layout opens with that player's data.
            GA.API.Design.NewEvent("Open:PlayerProfile");
            _newMainMenuProfile.SetProfileUsingScore(scoreObj);
            ChangeState(ENewMainMenuState.PROFILE);
        }

        /// <summary>
        /// Steps one level up. Top-level screens go to LEADERBOARD, the trick inventory and deck go
        /// to TRICKSHOP, and the learn card goes to CHOOSE_DECK. LEADERBOARD and any unlisted state
        /// stay unchanged.
        /// </summary>
        private void BackToPreviousState()
        {
            if (_state == ENewMainMenuState.OUTFITSHOP || _state == ENewMainMenuState.UPGRADE || _state == ENewMainMenuState.PROFILE || _state == ENewMainMenuState.TRICKSHOP)
            {
                ChangeState(ENewMainMenuState.LEADERBOARD);
            }
            else if (_state == ENewMainMenuState.TRICKSHOP_INVENTORY || _state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK)
            {
                ChangeState(ENewMainMenuState.TRICKSHOP);
            }
            else if (_state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
            {
                ChangeState(ENewMainMenuState.TRICKSHOP_CHOOSE_DECK);
            }
        }

        /// <summary>
        /// Maps each state to its serialized array. Any state not listed, such as NONE, gets null.
        /// </summary>
        private GameObject[] GetGameObjectArray(ENewMainMenuState state)
        {
            if (state == ENewMainMenuState.LEADERBOARD)
            {
                return _shownWithLeaderboardMode;
            }
            else if (state == ENewMainMenuState.OUTFITSHOP)
            {
                return _showWithOutfitMode;
            }
            else if (state == ENewMainMenuState.UPGRADE)
            {
                return _shownWithUpgradeMode;
            }
            else if (state == ENewMainMenuState.PROFILE)
            {
                return _showWithProfileMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP)
            {
                return _showWithTrickShopMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP_INVENTORY)
            {
                return _showWithTrickInventoryMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP_CHOOSE_DECK)
            {
                return _showWithTrickDeckMode;
            }
            else if (state == ENewMainMenuState.TRICKSHOP_LEARN_CARD)
            {
                return _showWithTrickLearnMode;
            }
            return null;
        }

        private void OnStateChange(ENewMainMenuState state)
        {
            //Check ready button and play button
            _playButton.gameObject.SetActive((state == ENewMainMenuState.UPGRADE));
            // The play button shows only in UPGRADE and the ready button only in LEADERBOARD.
            // Ready leads to UPGRADE, where play starts a run.
            _readyButton.gameObject.SetActive((state == ENewMainMenuState.LEADERBOARD));
            ENewMainMenuState[] stateAr = Enum.GetValues(typeof(ENewMainMenuState)) as ENewMainMenuState[];
            List<GameObject> gameObjectShown = new List<GameObject>();
            //Activate gameobjects that should be active
            GameObject[] gameObjectAr = GetGameObjectArray(state);
            // Shown objects are collected first so the hide loop can skip anything shared with the
            // new state. For example, an object listed for both LEADERBOARD and UPGRADE stays
            // active across that switch, while an object listed only for UPGRADE is hidden when
            // going back.
            for (int i = 0; i < gameObjectAr.Length; i++)
            {
                gameObjectAr[i].SetActive(true);
                gameObjectShown.Add(gameObjectAr[i]);
            }
            for (int i = 0; i < stateAr.Length; i++)
            {
                // NONE is skipped because GetGameObjectArray returns null for it. Any new
                // enum value also needs a mapping there, or this loop fails.
                if (stateAr[i] != state && stateAr[i] != ENewMainMenuState.NONE)
                {
                    //Hide stuff that not shown in this GUI
                    GameObject[] otherArray = GetGameObjectArray(stateAr[i]);
                    for (int j = 0; j < otherArray.Length; j++)
                    {
                        if (!gameObjectShown.Contains(otherArray[j]))
                        {
                            otherArray[j].SetActive(false);
                        }
                    }
                }
            }
            // Subscribers hear of the change only after every object has been toggled, so they see
            // the final layout.
            if (me_onNewMainMenuStateChange != null)
            {
                me_onNewMainMenuStateChange(state);
            }
        }

        private void OnShowGetOutfitterPopup(Texture2D icon, String itemLocalizeKey, float duration)
        {
            // The result is cast to GetOutfitPopup so that Setting can pass it the icon, key and
            // duration.
            GetOutfitPopup popup = _popupManager.ShowPopup(typeof(GetOutfitPopup)) as GetOutfitPopup;
            popup.Setting(icon, itemLocalizeKey, duration);
        }

        private void OnShowConnectingServerPopup()
        {
            _popupManager.ShowPopup(typeof(MessagePopUp), new object[]{"PleaseWait", false});
        }

        private void OnShowNotEnoughDiamonds()
        {
            Action callback = OnOpenDiamondShop;
            _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), NotEnoughCoinsPopUp.EPopupType.EPT_DIAMONDS, callback);
        }

        private void OnOpenHeartShop()
        {
            // The heart and coin shops get the not-enough-diamonds callback, and the diamond shop
            // gets null in that slot. All three get the get-outfit callback.
            Action<Texture2D, String, float> onShowGetOutfitPopup = OnShowGetOutfitterPopup;
            Action onShowNotEnoughDiamondShop = OnShowNotEnoughDiamonds;
            _popupManager.ShowPopup(typeof(ItemShopPopup), ItemShopPopup.EItemShopType.EIST_HEARTS, _popupManager, onShowNotEnoughDiamondShop, onShowGetOutfitPopup);
        }

        private void OnOpenDiamondShop()
        {
            Action<Texture2D, String, float> onShowGetOutfitPopup = OnShowGetOutfitterPopup;
            _popupManager.ShowPopup(typeof(ItemShopPopup), ItemShopPopup.EItemShopType.EIST_DIAMONDS, _popupManager, null, onShowGetOutfitPopup);
        }

        private void OnOpenCoinShop()
        {
            Action onShowNotEnoughDiamondShop = OnShowNotEnoughDiamonds;
            Action<Texture2D, String, float> onShowGetOutfitPopup = OnShowGetOutfitterPopup;
            _popupManager.ShowPopup(typeof(ItemShopPopup), ItemShopPopup.EItemShopType.EIST_COINS, _popupManager, onShowNotEnoughDiamondShop, onShowGetOutfitPopup);
        }

        private void OnClickOutfitterButton()
        {
            // The outfitter and bike shop buttons both lead to OUTFITSHOP; only the analytics
            // event differs.
            GA.API.Design.NewEvent("Open:Outfitter");
            ChangeState(ENewMainMenuState.OUTFITSHOP);
        }

        private void OnClickBikeShopButton()
        {
            GA.API.Design.NewEvent("Open:BikeShop");
            ChangeState(ENewMainMenuState.OUTFITSHOP);
        }

        private void OnClickGameCenterButton()
        {
            GA.API.Design.NewEvent("Open:GoogleGameService");
            _popupManager.ShowPopup(typeof(GameCenterPopUp));
        }
        
        private void OnClickTrickShopButton()
        {
            GA.API.Design.NewEvent("Open:TrickShop:Slot");
            // Opens TRICKSHOP_INVENTORY directly, so Back or Escape from there goes to TRICKSHOP
            // and not straight to the leaderboard.
            ChangeState(ENewMainMenuState.TRICKSHOP_INVENTORY);
        }

        private void OnClickReadyButton()
        {
            ChangeState(ENewMainMenuState.UPGRADE);
        }

        private void OnFinishedFadeInLoadingToPlayGame()
        {
            // Unsubscribes first so that a later fade-in of the loading HUD cannot load the game
            // scene a second time.
            _loadingSceneHUD.me_onFinishFadeIn -= OnFinishedFadeInLoadingToPlayGame;
            Application.LoadLevel(SceneCollection.GameScene);
        }
        /// <summary>
        /// Waits for the delay (1 second from the play button). A null InputSetting or the
        /// always-show flag then sends the player to the control-choice scene. Otherwise the game
        /// scene loads once the loading HUD finishes fading in.
        /// </summary>
        private IEnumerator StartGame(float delay)
        {
            yield return new WaitForSeconds(delay);

            //Turn on the control scene if setting is null
            InputSetting inputSetting = ApplicationFactory.GetInputSetting();
            if (inputSetting == null || inputSetting.m_alwaysShowControlScreen)
            {
                Application.LoadLevel(SceneCollection.ChoosingControlScene);
            }
            else
            {
                _loadingSceneHUD.me_onFinishFadeIn += OnFinishedFadeInLoadingToPlayGame;
                _loadingSceneHUD.Show();
            }
        }

        private void OnClickOpenHeartShop()
        {
            Action showNotEnoughDiamondShop = OnShowNotEnoughDiamonds;
            // Unlike OnOpenHeartShop, this passes no get-outfit callback.
            _popupManager.ShowPopup(typeof(ItemShopPopup), ItemShopPopup.EItemShopType.EIST_HEARTS, _popupManager, showNotEnoughDiamondShop);
        }

        private void OnClickPlayButton()
        {
            PlayerProfile local = ApplicationFactory.GetLocalPlayerProfile();
            // A heart is spent only when ConsumeHeart returns true, and the run then starts after
            // one second. With no heart left, the hearts variant of the not-enough popup offers
            // the heart shop instead.
            if (local.ConsumeHeart())
            {
                _popupManager.ShowPopup(typeof(AnimationPopup));
                StartCoroutine(StartGame(1f));
            }
            else
            {
                Action onclickShop = OnClickOpenHeartShop;
                _popupManager.ShowPopup(typeof(NotEnoughCoinsPopUp), NotEnoughCoinsPopUp.EPopupType.EPT_HEARTS, _popupManager, onclickShop);
            }
        }

        private void OnClickBackButton()
        {
            BackToPreviousState();
        }

        private void OnClickEveryplayButton()
        {
            if (Everyplay.IsSupported())
            {
                Everyplay.ShowWithPath("/feed/game");
            }
        }

        private void OnClickSettingButtons()
        {
            _popupManager.ShowPopup(typeof(SettingMainMenuPopup));
        }
        
        #endregion

        private void OnDestroy()
        {
            // Dropping all subscribers means none is called or kept referenced after this menu is
            // gone. The leaderboard HUD is driven from here, so its OnDestroy is forwarded too.
            me_onNewMainMenuStateChange = null;
            _mainMenuLeaderboardHUD.OnDestroy();
        }
    }
}
