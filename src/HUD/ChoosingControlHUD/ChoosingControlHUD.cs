/*
 * Runs the control-type choice screen. Start wires the two choice buttons, the do-not-show
 * checkbox and the loading screen's fade-in event. Choosing either type saves it in the input
 * setting, fades the panel, records whether this screen should appear again and shows the loading
 * screen. The game scene loads only after that loading screen finishes fading in.
 */
using Fenrivel.Factory;
using Fenrivel.Scene;
using UnityEngine;

namespace Fenrivel.HUD.ChoosingControlHUD
{
    public class ChoosingControlHUD : MonoBehaviour
    {
        public PopupManager m_popupManager;
        public Fenrivel.HUD.Loading.LoadingSceneHUD m_loadingSceneHUD;
        
        [SerializeField]
        private UIPanel _gameControlPanel;
        [SerializeField]
        private ButtonCallBack _chooseGamePadButtonCallback;
        [SerializeField]
        private ButtonCallBack _chooseTiltAndTouchButtonCallback;
        [SerializeField]
        private UICheckbox _doNotShowScreenCheckBox;
        
        private Fenrivel.Setting.InputSetting _inputSetting;

        private void Start()
        {
            m_popupManager.Initialize();
            _inputSetting = ApplicationFactory.GetInputSetting();
            
            //hook up loading 
            m_loadingSceneHUD.me_onFinishFadeIn += OnFinishLoadingFadeIn;

            //hook up buttons
            _chooseGamePadButtonCallback.m_OnClick += OnClickHUDInputType;
            _chooseTiltAndTouchButtonCallback.m_OnClick += OnClickTiltInputType;

            //hook up check box
            ButtonCallBack doNotShowCheckbox = _doNotShowScreenCheckBox.GetComponent(typeof(ButtonCallBack)) as ButtonCallBack;
            if(doNotShowCheckbox != null)
                doNotShowCheckbox.m_OnClick += OnDoNotShowCheckBoxClick;
        }

        private void OnControlSelectFinished()
        {
            TweenAlpha tweenAlpha = _gameControlPanel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
            if (tweenAlpha != null)
            {
                // Resetting before Play(true) makes the fade start from the beginning even if it
                // has already run.
                tweenAlpha.Reset();
                tweenAlpha.Play(true);
            }
            // Stored as the inverse of the checkbox.
            _inputSetting.m_alwaysShowControlScreen = !_doNotShowScreenCheckBox.isChecked;
            // The setting is saved a second time here to store the checkbox flag; the input type
            // was already saved by the click handler.
            _inputSetting.SaveSettingToLocalStorage();
            m_loadingSceneHUD.Show();
        }

        private void OnFinishLoadingFadeIn()
        {
            // Unsubscribing first keeps this handler from loading the scene again if the loading
            // screen fades in later.
            m_loadingSceneHUD.me_onFinishFadeIn -= OnFinishLoadingFadeIn;
            Application.LoadLevel(SceneCollection.GameScene);
        }

        private void OnDoNotShowCheckBoxClick()
        {
            // The dialog is shown only when the box reads as checked at click time; unchecking it
            // shows nothing.
            if(_doNotShowScreenCheckBox.isChecked)
                m_popupManager.ShowPopup(typeof(DialogPopUp));
        }

        private void OnClickHUDInputType()
        {
            //this is default UI is just touch tablet
            _inputSetting.m_inputType = Fenrivel.Setting.EInputType.HUD;
            _inputSetting.SaveSettingToLocalStorage();
            OnControlSelectFinished();
        }

        private void OnClickTiltInputType()
        {
            //this is default UI is just tilt tablet
            _inputSetting.m_inputType = Fenrivel.Setting.EInputType.TILTING;
            _inputSetting.SaveSettingToLocalStorage();
            OnControlSelectFinished();
        }
    }
}
