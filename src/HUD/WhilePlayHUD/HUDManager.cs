/*
 * Owns the in-run HUD. It locates each child panel by GameObject name, hands the panels the shared
 * game information and Facebook managers, and shows or hides them in response to game events and
 * calls from gameplay code. SetHudInformation and SetFacebook must run before Initialize, because
 * Initialize passes those references to the panels once and ignores later calls. Pause, resume,
 * trick start and end, and game over each switch a set of panels. A released first touch becomes
 * an INPUT_TAP event, and Escape during a running or paused game sends GAME_PAUSE.
 */
using UnityEngine;

using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Facebook;
using Fenrivel.Trick;
using Fenrivel.BikePlayer;
using Fenrivel.Events;
using Fenrivel.PlayerInput;
using Fenrivel.Brooster;

namespace Fenrivel.HUD.WhilePlayHUD
{
    /// <summary>
    /// HUD manager manages all the UI when the game is in game
    /// </summary>
    public class HUDManager : EventMonoBehavior
    {
        #region PRIVATE FIELDS
        private struct FingerInfo
        {
            private int m_fingerID;
            private GameObject m_fingerSprite;
        }

        private IGameInformation _gameInformation;
        private FacebookLeaderboardManager _leaderboardManager;
        private FacebookManager _facebookManager;

        // Panels
        private GestureHUD _gestureHUD;
        private TrickButtonPanel _touchPanel;
        private CountDownPanel _countDownPanel;
        private InGameMenuPanel _inGameMenuPanel;
        private GameOverPanel _gameOverPanel;
        private PausePanel _pausePanel;
        private RetryPanel _retryPanel;
        private EnergyPanel _energyAndCoinsPanel;

        // Panels
        private UIPanel _whilePlayRacingSingleRankPanel;

        private WhilePlayBroosterButtonPanels _whilePlayBroosterButtonPanel;
        private WhilePlayRacingRank _whilePlayRacingRank;
        private PlayerPhoneHUDInput _playerPhoneHUDInput;
        private LocalPlayerScorePanel _playerScorePanel;

        /// <summary>
        /// Assigned in the inspector and initialized first in Initialize, before any event is
        /// registered.
        /// </summary>
        [SerializeField]
        private PopupManager _popupManager;

        // Camera dependency
        public UnityEngine.Camera m_uiCamera;

        private FingerInfo _firstFingerInfo;
        private FingerInfo _secondFingerInfo;

        public GameObject m_trickTarget;
        /// <summary>
        /// Guards Initialize so the panel search and event registration happen once, whether
        /// Initialize is first reached from Start or from another script.
        /// </summary>
        private bool _initialize;

        #endregion

        #region PUBLIC MEMBER FUNCTIONS

        /// <summary>
        /// Exposes the touch input component found in Initialize through the IPlayerInput
        /// interface. It is null until Initialize has run, or if no active PlayerPhoneHUDInput
        /// child exists.
        /// </summary>
        public IPlayerInput m_playerPhoneHUDInput
        {
            get
            {
                return _playerPhoneHUDInput;
            }
        }

        /// <summary>
        /// Awake
        /// </summary>
        private void Awake()
        {
            // Starts empty. SetHudInformation must run before Initialize for the panels to receive
            // a value.
            _gameInformation = null;
            _initialize = false;
            
        }

        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {
            // Initialize is public and guarded, so if another script has already called it, this
            // call does nothing.
            Initialize();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            if (!_initialize)
            {
                _popupManager.Initialize();
                InitializeEventClient();
                
                // Register for events
                RegisterCallBackForEvent(OnShowTrickTutorial, EMTBEventType.SHOW_TRICK_TUTORIAL);
                // Both the end and the success of a trick restore the normal HUD through the same
                // handler.
                RegisterCallBackForEvent(OnTrickEnd, EMTBEventType.END_TRICK_EVENT);
                RegisterCallBackForEvent(OnTrickEnd, EMTBEventType.TRICK_EVENT_SUCCESS);
                RegisterCallBackForEvent(OnGamePause, EMTBEventType.GAME_PAUSE);
                RegisterCallBackForEvent(OnGameResumeFromPause, EMTBEventType.GAME_RESUME_FROM_PAUSE);
                // When the continue offer times out, the game over panel is shown straight from
                // the event.
                RegisterCallBackForEvent(ShowGameOverPanel, EMTBEventType.GAME_CONTINUE_TIMEOUT);

                // Find all the panels
                Component[] panels = GetComponentsInChildren(typeof(UIPanel), true);
                // Passing true to GetComponentsInChildren includes inactive children, so hidden
                // panels are found too. Each panel is matched by GameObject name, and unlisted
                // names are ignored. If two children share a name, the later one in the array
                // overwrites the earlier reference.
                foreach (UIPanel panel in panels)
                {
                    switch (panel.name)
                    {
                        case "RetryPanel":
                            _retryPanel = panel.gameObject.GetComponent(typeof(RetryPanel)) as RetryPanel;
                            _retryPanel.SetGameInformation(_gameInformation);
                            break;

                        case "GesturePanel":
                            _gestureHUD = panel.gameObject.GetComponent(typeof(GestureHUD)) as GestureHUD;
                            break;

                        case "CountingDownPanel":
                            _countDownPanel = panel.gameObject.GetComponent(typeof(CountDownPanel)) as CountDownPanel;
                            if (_countDownPanel == null)
                            {
                                Debug.LogWarning("Missing Countdown panel.");
                            }
                            break;

                        case "GameOverPanel":
                            _gameOverPanel = panel.gameObject.GetComponent(typeof(GameOverPanel)) as GameOverPanel;
                            if (_gameOverPanel != null)
                            {
                                _gameOverPanel.SetGameInfo(_gameInformation);
                                // Activating and then immediately deactivating lets Unity run the
                                // panel's Awake now, which puts it in ES_INVALID, while leaving it
                                // hidden until ShowGameOverPanel.
                                _gameOverPanel.gameObject.SetActive(true);
                                _gameOverPanel.gameObject.SetActive(false);
                            }
                            else
                            {
                                Debug.LogWarning("Missing in game over panel.");
                            }
                            break;

                        case "EnergyAndCoinPanel":
                            _energyAndCoinsPanel = panel.gameObject.GetComponent(typeof(EnergyPanel)) as EnergyPanel;
                            if (_energyAndCoinsPanel != null)
                            {
                                _energyAndCoinsPanel.SetGameInfo(_gameInformation);
                            }

                            // The same GameObject carries both the energy component and the nuts
                            // component, so both get the game information.
                            NutsPanel nutsPanel = panel.gameObject.GetComponent(typeof(NutsPanel)) as NutsPanel;
                            if (nutsPanel != null)
                            {
                                nutsPanel.SetGameInfo(_gameInformation);
                            }
                            else
                            {
                                Debug.LogWarning("Missing NutsPanel.");
                            }
                            break;

                        case "PausePanel":
                            _pausePanel = panel.gameObject.GetComponent(typeof(PausePanel)) as PausePanel;
                            if (_pausePanel != null)
                            {
                                _pausePanel.SetGameInfo(_gameInformation);
                            }
                            else
                            {
                                Debug.LogWarning("Missing Pause panel.");
                            }
                            break;

                        case "WhilePlayRankPanel":
                            _whilePlayRacingRank = panel.gameObject.GetComponent(typeof(WhilePlayRacingRank)) as WhilePlayRacingRank;
                            _whilePlayRacingRank.Initialize(_gameInformation, _facebookManager, _leaderboardManager);
                            break;

                        case "WhilePlaySingleRankPanel":
                            // The panel itself is kept so HideHUDForTrickEvent can fade it through
                            // alpha.
                            _whilePlayRacingSingleRankPanel = panel;
                            WhilePlayRacingSingleRank singleRank = panel.gameObject.GetComponent(typeof(WhilePlayRacingSingleRank)) as WhilePlayRacingSingleRank;
                            singleRank.Initialize(_gameInformation, _facebookManager, _leaderboardManager);
                            break;

                        case "WhilePlayBroosterButtonsPanel":
                            _whilePlayBroosterButtonPanel = panel.GetComponent(typeof(WhilePlayBroosterButtonPanels)) as WhilePlayBroosterButtonPanels;
                            break;

                        case "LocalPlayerScorePanel":
                            _playerScorePanel = panel.gameObject.GetComponent(typeof(LocalPlayerScorePanel)) as LocalPlayerScorePanel;
                            _playerScorePanel.Initialize(_gameInformation, _facebookManager);
                            break;
                    }
                }

                // Find all the popups
                Component[] popups = GetComponentsInChildren(typeof(Popup), true);
                foreach (Popup popup in popups)
                {
                    switch (popup.name)
                    {
                        case "InGameMenuPanel":
                            _inGameMenuPanel = popup.gameObject.GetComponent(typeof(InGameMenuPanel)) as InGameMenuPanel;
                            if (_inGameMenuPanel != null)
                            {
                                _inGameMenuPanel.SetGameInfo(_gameInformation);
                            }
                            else
                            {
                                Debug.LogWarning("Missing in game menu panel.");
                            }
                            break;
                    }
                }

                // This searches all children rather than matching a name. Without the
                // include-inactive flag, GetComponentInChildren skips inactive objects.
                _playerPhoneHUDInput = gameObject.GetComponentInChildren(typeof(PlayerPhoneHUDInput)) as PlayerPhoneHUDInput;

                _initialize = true;
            }
        }

        /// <summary>
        /// Show while play broost button panel
        /// </summary>
        /// <param name="broosterType">type of booster</param>
        public void ShowWhilePlayBroosterButtonsPanel(BroosterInfo.EBroosterType broosterType)
        {
            // Relies on a child named WhilePlayBroosterButtonsPanel having been found during
            // Initialize.
            _whilePlayBroosterButtonPanel.ShowBroosterButton(broosterType);
        }

        /// <summary>
        /// Set facebook
        /// </summary>
        /// <param name="facebookManager">Facebook manager</param>
        /// <param name="leaderboardManager">Facebook leaderboard manager</param>
        public void SetFacebook(FacebookManager facebookManager, FacebookLeaderboardManager leaderboardManager)
        {
            _facebookManager = facebookManager;
            _leaderboardManager = leaderboardManager;
            
        }

        /// <summary>
        /// Set hud information
        /// </summary>
        /// <param name="gameInfo">game information</param>
        public void SetHudInformation(IGameInformation gameInfo)
        {
            // If this runs after Initialize, only this manager's own reads (OnFirstTouchReleased,
            // Update) see the new object; the panels keep the reference they were given.
            _gameInformation = gameInfo;
        }

        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            // Restores the energy, coin and pause panels that game over hid, then resets the rank
            // display.
            SetShowGameHUD(true);
            _whilePlayRacingRank.Reset();
        }

        /// <summary>
        /// Show game over panel
        /// </summary>
        public void ShowGameOverPanel()
        {
            //hide 
            SetShowGameHUD(false);

            // Show game over menu
            if (_gameOverPanel != null)
            {
                // The panel is activated before OnGameOver so its Update can drive the
                // objective-to-score sequence that OnGameOver starts.
                _gameOverPanel.gameObject.SetActive(true);

                _gameOverPanel.OnGameOver();
            }
            else
            {
                Debug.LogWarning("Missing In Game Menu Panel");
            }

       }

        /// <summary>
        /// Start count down
        /// </summary>
        /// <param name="countDownTime">count down time</param>
        public void StartGameStartCountDown(float countDownTime, bool showFinishedCountDownSprite)
        {
            // The flag is set before StartCountDown so the value is already in place when the
            // countdown begins.
            _countDownPanel.m_showFinishCountDownSprite = showFinishedCountDownSprite;
            _countDownPanel.StartCountDown(countDownTime);
        }

        public void StartRetryCountDown(float countDownTime)
        {
            if (_retryPanel != null)
                _retryPanel.StartCountDown(countDownTime);
        }

        public void EndRetryCountDown()
        {
            if (_retryPanel != null)
                _retryPanel.EndCountDown();
        }
        /// <summary>
        /// Is count down finished
        /// </summary>
        /// <returns>true if count down is finished, false otherwise</returns>
        public bool IsCountDownStartGameFinished()
        {
            return _countDownPanel.IsCountDownFinished();
        }

        public RetryPanel.EState GetRetryState()
        {
            return _retryPanel.m_state;
        }

        #endregion

        #region PRIVATE MEMBER FUNCTIONS

        private void SetShowGameHUD(bool enable)
        {
            // Only the energy/coin panel and the pause panel are toggled. Other panels keep
            // whatever state they have.
            _energyAndCoinsPanel.gameObject.SetActive(enable);
            _pausePanel.gameObject.SetActive(enable);
        }

        /// <summary>
        /// On game resume from pause
        /// </summary>
        private void OnGameResumeFromPause()
        {
            // Show the game HUD
            SetShowGameHUD(true);
            // The touch input object is re-enabled here and disabled in OnGamePause, so it stops
            // reacting to touches while the game is paused.
            if (_playerPhoneHUDInput != null)
            {
                _playerPhoneHUDInput.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// On game pause
        /// </summary>
        private void OnGamePause()
        {
            // Hide the game HUD
            SetShowGameHUD(false);

            if (_playerPhoneHUDInput != null)
            {
                _playerPhoneHUDInput.gameObject.SetActive(false);
            }

            if (_inGameMenuPanel != null)
            {
                // InGameMenuPanel.OnGamePause resumes instead of opening when its panel is already
                // active, so a second GAME_PAUSE closes the menu.
                _inGameMenuPanel.OnGamePause();
            }
            else
            {
                Debug.LogWarning("Missing In Game Menu Panel");
            }
        }

        private void HideHUDForTrickEvent(bool hide)
        {
            if (_playerPhoneHUDInput != null)
            {
                // Hiding deactivates the touch input object but only fades the single rank panel
                // to alpha 0, leaving that panel active.
                _playerPhoneHUDInput.gameObject.SetActive(!hide);
            }

            if (_whilePlayRacingSingleRankPanel != null)
            {
                _whilePlayRacingSingleRankPanel.alpha = (hide)? 0 : 1;
            }

        }
        /// <summary>
        /// On trick start
        /// </summary>
        /// <param name="trickType">trick type</param>
        public void OnTrickStart(ETrick trickType)
        {
            // Shows the gesture for the given trick and hides the normal HUD until OnTrickEnd.
            // OnTrickEnd is triggered by both the trick end event and the trick success event.
            _gestureHUD.ShowHUD(trickType);
            HideHUDForTrickEvent(true);
        }

        public void OnTrickStart()
        {
            _gestureHUD.ShowHUD();
            HideHUDForTrickEvent(true);
        }
        /// <summary>
        /// On show trick tutorial
        /// </summary>
        private void OnShowTrickTutorial()
        {
            _gestureHUD.ShowTutorial();
        }
        /// <summary>
        /// On trick end
        /// </summary>
        private void OnTrickEnd()
        {
            _gestureHUD.HideHUD();
            HideHUDForTrickEvent(false);
        }

        private void SetFingerOffScreenPosition(GameObject fingerFX)
        {
            // Viewport coordinates run from 0 to 1 across the camera, so (2, 2) lies outside the
            // view, beyond its top-right corner.
            Vector3 offScreenPos = m_uiCamera.ViewportToWorldPoint(new Vector3(2.0f, 2.0f, 0.0f));
            fingerFX.transform.position = offScreenPos;
        }

        public void OnFirstTouchPressed(Vector3 pos)
        {
            
        }

        public void OnFirstTouchReleased()
        {
            // A tap is sent only while the game is not paused by the in-game menu, and
            // _gameInformation must already be set when this runs.
            if (!_gameInformation.m_isPausedByInGameMenu)
            {
                SendEvent(EMTBEventType.INPUT_TAP);
            }
        }

        public void OnFirstTouchDragged(Vector3 pos)
        {
            // Make sure we don't drag off the screen
            Vector3 screenPos = pos;
            // Dividing by the screen size gives viewport coordinates, which are clamped to 0..1.
            // For example, x = 1500 on a 1080-wide screen gives 1.39, which clamps to 1. The z
            // value is kept from pos and serves as depth for ViewportToWorldPoint.
            screenPos.x = Mathf.Clamp01(pos.x / Screen.width);
            screenPos.y = Mathf.Clamp01(pos.y / Screen.height);
            screenPos = m_uiCamera.ViewportToWorldPoint(screenPos);

            
        }
        #endregion
     
        private void Update()
        {
            // KeyCode.Escape also reports the Android back button. In the PAUSE state the event is
            // sent again, and InGameMenuPanel.OnGamePause treats it as a resume while its panel is
            // showing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_gameInformation.m_gameManagerState == GameManager.EState.RUN
                   || _gameInformation.m_gameManagerState == GameManager.EState.PAUSE)
                {
                    SendEvent(EMTBEventType.GAME_PAUSE);
                }
            }
        }

    }
}
