/*
 * Runs the pause menu popup. OnGamePause opens it or, if it is already open, resumes the game, and
 * the resume button hides the popup and sends GAME_RESUME_FROM_PAUSE. The exit button swaps the
 * button group for a quit confirmation, whose yes sends GAME_QUIT_REQUEST and whose no swaps back.
 * The music and sound checkboxes mirror the shared audio setting object by changing its mute flags
 * in memory. The settings are written to local storage on resume and on quit.
 */
using UnityEngine;

using Fenrivel.Events;
using Fenrivel.Factory;
using Fenrivel.Setting;
using Fenrivel.Utility;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class InGameMenuPanel : EventMonoBehavior
    {
        #region PUBLIC FIELDS

        public ButtonCallBack m_duringPauseResumeButton;
        public ButtonCallBack m_duringPauseExitButton;
        [SerializeField]
        private ButtonCallBack _quitYesButtonCallback;
        [SerializeField]
        private ButtonCallBack _quitNoButtonCallback;

        public UICheckbox m_musicCheckBox;
        public UICheckbox m_soundEffectCheckBox;
        public UILabel m_coinNumberLabel;

        #endregion

        #region PRIVATE FIELDS

        private IGameInformation _gameInfo;
        private UIPanel _uiPanel;

        [SerializeField]
        private UIPanel _quitQuestionGamePanel;
        [SerializeField]
        private UIPanel _ingameButtonsPanel;

        private MTBAudioSettingContainer _audioSetting;      

        #endregion

        #region PRIVATE MEMBER FUNCTIONS

        private void Awake()
        {
            // The audio setting is fetched here, not only in Start, because OnEnable runs after
            // Awake but before Start and reads it.
            _uiPanel = GetComponent(typeof(UIPanel)) as UIPanel;
            _audioSetting = ApplicationFactory.GetAudioSetting();          
        }

        private void OnEnable()
        {
            // The checkboxes show "on" while the setting stores "muted", so each value is
            // inverted. They are set before the handlers are attached, so this sync does not pass
            // through OnTurnOnMusic or OnTurnOnSoundEffect.
            m_musicCheckBox.isChecked = !_audioSetting.m_muteMusic;
            m_soundEffectCheckBox.isChecked = !_audioSetting.m_muteSoundEffect;

            m_musicCheckBox.onStateChange += OnTurnOnMusic;
            m_soundEffectCheckBox.onStateChange += OnTurnOnSoundEffect;

        }

        private void OnDisable()
        {
            // This detach pairs with the attach in OnEnable, so each enable leaves exactly one
            // handler per checkbox.
            m_musicCheckBox.onStateChange -= OnTurnOnMusic;
            m_soundEffectCheckBox.onStateChange -= OnTurnOnSoundEffect;
        }
        private void Start()
        {
            _audioSetting = ApplicationFactory.GetAudioSetting();
            m_duringPauseResumeButton.m_OnClick += OnResumeClick;
            m_duringPauseExitButton.m_OnClick += OnGameExitClick;
            _quitYesButtonCallback.m_OnClick += OnQuitYesClick;
            _quitNoButtonCallback.m_OnClick += OnQuitNoClick;

            InitializeEventClient();
        }

        #endregion     

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Set game info
        /// </summary>
        /// <param name="gameInfo">game info</param>
        public void SetGameInfo(IGameInformation gameInfo)
        {
            _gameInfo = gameInfo;
        }

        /// <summary>
        /// On bike dead
        /// </summary>
        public void OnBikeDead()
        {
            //show pause panel
            gameObject.SetActive(true);

            //set all state and show the menu
            m_coinNumberLabel.text = _gameInfo.m_coinCount.ToString();

            //set panel to transparent
            _uiPanel.alpha = 0;
        }

        /// <summary>
        /// On game pause
        /// </summary>
        public void OnGamePause()
        {
            // Works as a toggle: a pause request while the panel is already active is treated as a
            // resume.
            if (gameObject.activeSelf)
            {
                OnResumeClick();
            }
            else
            {
                // Show the panel
                gameObject.SetActive(true);
                var popup = gameObject.GetComponent(typeof(Popup)) as Popup;
                if(popup != null)
                {
                    popup.Show();
                }
                // The menu always reopens on the main buttons, even if the quit confirmation was
                // showing when it last closed.
                _ingameButtonsPanel.gameObject.SetActive(true);
                _quitQuestionGamePanel.gameObject.SetActive(false);
            }
        }

        private void OnQuitYesClick()
        {
            // Audio choices are saved before the quit request goes out.
            _audioSetting.SaveSettingToLocalStorage();
            var popup = gameObject.GetComponent(typeof(Popup)) as Popup;
            if(popup != null)
            {
                popup.Hide();
            }
            SendEvent(EMTBEventType.GAME_QUIT_REQUEST);
        }

        private void OnQuitNoClick()
        {
            _ingameButtonsPanel.gameObject.SetActive(true);
            _quitQuestionGamePanel.gameObject.SetActive(false);
        }

        private void OnGameExitClick()
        {
            // The confirmation replaces the buttons in place, and nothing is sent until yes or no
            // is clicked.
            _ingameButtonsPanel.gameObject.SetActive(false);
            _quitQuestionGamePanel.gameObject.SetActive(true);

            
        }

        /// <summary>
        /// On resume click
        /// </summary>
        private void OnResumeClick()
        {
             
            var popup = gameObject.GetComponent(typeof(Popup)) as Popup;
            if (popup != null)
            {
                 popup.Hide();
            }


            // HUDManager restores the game HUD and touch input on this event. The audio settings
            // are saved right after.
            SendEvent(EMTBEventType.GAME_RESUME_FROM_PAUSE);
            _audioSetting.SaveSettingToLocalStorage();
        }

        private void OnTurnOnMusic(bool turnOn)
        {
            // Only the in-memory setting changes here. It is persisted by OnResumeClick or
            // OnQuitYesClick.
            _audioSetting.m_muteMusic = !turnOn;
        }

        private void OnTurnOnSoundEffect(bool turnOn)
        {
            _audioSetting.m_muteSoundEffect = !turnOn;
        }
        #endregion

    }
}
