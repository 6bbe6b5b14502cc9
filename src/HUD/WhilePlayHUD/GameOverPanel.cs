/*
 * Runs the end-of-run screen as a small state machine. OnGameOver fills the distance, nuts and
 * score labels from the game information given through SetGameInfo and opens the objectives tab.
 * Update then waits until the objective tab manager stops animating, counts down a one-second
 * delay, and swaps to the score result panel. The buttons act on release: restart hides the panel
 * and sends GAME_RESET, while exit, customization and shop save objective states, reset
 * Time.timeScale to 1 and load another scene. Objective states are also saved when the component
 * is destroyed.
 */
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.Scene;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class GameOverPanel : EventMonoBehavior
    {
        #region DEVELOPER FIELDS
        //button for restart game
        public ButtonCallBack m_resetButton;
        //button for game exit
        public ButtonCallBack m_exitButton;
        public ButtonCallBack m_shopButton;
        public ButtonCallBack m_customizationButton;
        public ButtonCallBack m_switchPanelButton;

        public UIPanel m_scoreResultPanel;

        public ObjectiveTabManager m_objectiveTabManager;
        public FacebookLeaderboardHUD m_facebookLeaderboardHUD;
        #endregion

        #region PRIVATE FIELDS

        private IGameInformation _gameInformation;
        public UILabel m_totalScore;
        public UILabel m_nutsCount;
        public UILabel m_distance;
        /// <summary>
        /// Seconds between the end of the objective animation and the automatic switch to the score
        /// panel. It is counted with Time.deltaTime, so it only elapses while Time.timeScale is
        /// above zero.
        /// </summary>
        private const float DELAY_TIME = 1.0f;

        #endregion

        #region PRIVATE MEMBER FUNCTIONS
        private void Awake()
        {
            // ES_INVALID keeps Update idle until OnGameOver starts the sequence.
            _state = EState.ES_INVALID;
        }
        #endregion

        #region PRIVATE FIELDS
        private float _delayTimeLeft;

        /// <summary>
        /// Update acts only on ES_OBJECTIVE_ANIMATING_STATE and ES_DELAY. ES_INVALID and
        /// ES_SCORE_STATE match no case, so the panel stays as it is.
        /// </summary>
        private enum EState
        {
            ES_INVALID = 0,
            ES_OBJECTIVE_ANIMATING_STATE = 1,
            ES_DELAY = 2,
            ES_SCORE_STATE = 3,
        }

        private EState _state = EState.ES_INVALID;
        #endregion


        // Use this for initialization
        private void Start()
        {
            InitializeEventClient();

            // Each handler receives the press flag and acts only when it is false, that is, when
            // the button is released.
            m_resetButton.m_OnPress += OnRestartClick;
            m_exitButton.m_OnPress += OnGameExitClick;
            m_customizationButton.m_OnPress += OnCustomizationClick;
            m_shopButton.m_OnPress += OnShopButtonClick;
            m_switchPanelButton.m_OnPress += OnSwitchPanelButtonClick;
        }

        private void Update()
        {
            switch (_state)
            {
                case EState.ES_OBJECTIVE_ANIMATING_STATE:
                {
                        if (!m_objectiveTabManager.IsStillAnimating())
                        {
                            // The manager is polled every frame, and the delay timer is armed on
                            // the first frame the animation is seen to be over.
                            _state = EState.ES_DELAY;
                            _delayTimeLeft = DELAY_TIME;
                        }
                } break;

             case EState.ES_DELAY:
                {
                    // Example: at 60 frames per second deltaTime is about 0.0167, so the swap
                    // happens roughly 60 frames after the timer is armed.
                    _delayTimeLeft -= Time.deltaTime;
                    if (_delayTimeLeft <= 0.0f)
                    {
                        // The objectives tab is active at this point, so the toggle hides it and
                        // shows the score results. ES_SCORE_STATE then stops Update from toggling
                        // again.
                        DoSwichPanel();
                        _state = EState.ES_SCORE_STATE;
                    }
                } break;
            }
        }

        /// <summary>
        /// On game over
        /// </summary>
        public void OnGameOver()
        {
            _state = EState.ES_OBJECTIVE_ANIMATING_STATE;
		
            if (_gameInformation != null)
            {
                // The cast truncates the distance, so 123.9 shows as 123.
                m_distance.text = string.Format("{0}", (int)_gameInformation.m_totalDistance);
                m_nutsCount.text = string.Format("{0}", _gameInformation.m_coinCount);
                m_totalScore.text = string.Format("{0}", _gameInformation.m_score);
            }

            // at beginning shows the objectives panel
            m_scoreResultPanel.gameObject.SetActive(false);
            m_objectiveTabManager.gameObject.SetActive(true);
            if (m_objectiveTabManager != null)
                m_objectiveTabManager.OnGameOver();
        }

        /// <summary>
        /// Save new objective states
        /// </summary>
        private void SaveNewObjectiveStates()
        {
            m_objectiveTabManager.m_objectiveDataManager.SaveNewObjectiveStates();
        }

        /// <summary>
        /// On destroy
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Runs after the base teardown, so objective progress is written even when the scene
            // unloads without a button press.
            SaveNewObjectiveStates();
        }
        #region PUBLIC MEMBER FUNCTIONS

        /// <summary>
        /// Set game information
        /// </summary>
        /// <param name="gameInfo">game information</param>
        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInformation = gameInfo;
        }

        #endregion		

        #region PRIVATE MEMBER FUNCTIONS

        private void OnGameExitClick(bool isPressed)
        {
            if (!isPressed)
            {
                // Objective states are saved before the scene load destroys this panel. timeScale
                // is set back to 1 so the next scene runs at normal speed.
                SaveNewObjectiveStates();
                Time.timeScale = 1.0f;
                // Load the menu scene
                Application.LoadLevel(SceneCollection.NewMainMenuScene);
            }
        }

        private void OnCustomizationClick(bool isPressed)
        {
            if (!isPressed)
            {
                SaveNewObjectiveStates();
                Time.timeScale = 1.0f;			
                Application.LoadLevel(SceneCollection.CustomizationScene);
            }
        }

        /// <summary>
        /// Update leader board
        /// </summary>
        private void UpdateLeaderboard()
        {
        }

        private void DoSwichPanel()
        {
            // After each call exactly one of the two views is active, and the score panel's
            // current active flag decides which way the swap goes.
            if (m_scoreResultPanel.gameObject.activeSelf)
            {
                m_scoreResultPanel.gameObject.SetActive(false);
                m_objectiveTabManager.gameObject.SetActive(true);
            }
            else
            {
                m_scoreResultPanel.gameObject.SetActive(true);
                m_objectiveTabManager.gameObject.SetActive(false);
            }
        }

        private void OnSwitchPanelButtonClick(bool isPressed)
        {
            if (!isPressed)
            {
                DoSwichPanel();
            }
        }

        private void OnShopButtonClick(bool isPressed)
        {
            // Load the shop scene
            if (!isPressed)
            {
                SaveNewObjectiveStates();
                Time.timeScale = 1.0f;
                Application.LoadLevel(SceneCollection.IAPScene);
            }
        }

        /// <summary>
        /// Restart stays in the current scene. The panel hides itself and GAME_RESET is sent after
        /// the save, so listeners reset the run with objective states already stored.
        /// </summary>
        private void OnRestartClick(bool isPressed)
        {
            if (!isPressed)
            {
                SaveNewObjectiveStates();
                gameObject.SetActive(false);
                SendEvent(EMTBEventType.GAME_RESET);
            }
        }
        #endregion

    }
}
