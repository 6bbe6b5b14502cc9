/*
 * Lets the player choose HUD buttons or tilting as the input type, saves the choice, and reports
 * back once the popup has finished hiding. Setting expects the InputSetting and then an Action to
 * call after hiding. Each choice writes the setting, saves it to local storage and calls Hide.
 */
using UnityEngine;
using Fenrivel.Setting;
using Fenrivel.HUD;
using System;

namespace Fenrivel.HUD.SplashScreen
{
    public class InputTypePopup : Popup
    {
        [SerializeField]
        private ButtonCallBack _hudInputTypeButton;

        [SerializeField]
        private ButtonCallBack _tiltInputTypeButton;

        private Action _callbackOnHide;

        private InputSetting _inputSetting;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Handlers are added here and removed in OnDestroy. Removing a new delegate for the
            // same instance method matches the one added, because delegates compare by target and
            // method.
            _hudInputTypeButton.m_OnClick += new Action(this.OnPressHUDInputType);
            _tiltInputTypeButton.m_OnClick += new Action(this.OnPressTiltInputType);
        }

        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
            _inputSetting = setting[0] as InputSetting;
            _callbackOnHide = setting[1] as Action;
        }

        void OnDestroy()
        {
            _callbackOnHide = null;
            if (_hudInputTypeButton != null)
            {
                _hudInputTypeButton.m_OnClick -= new Action(this.OnPressHUDInputType);
            }
            if (_tiltInputTypeButton != null)
            {
                _tiltInputTypeButton.m_OnClick -= new Action(this.OnPressTiltInputType);
            }
        }

        /// <summary>
        /// The callback fires only when the scale tween ends with the popup hidden, so it runs
        /// after the hide animation rather than when a button is pressed.
        /// </summary>
        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            if (!m_show && _callbackOnHide != null)
            {
                _callbackOnHide();
            }
        }

        private void OnPressHUDInputType()
        {
            // Both choices set, save, then hide, so the saved value is in place before the hide
            // callback runs.
            _inputSetting.m_inputType = EInputType.HUD;
            _inputSetting.SaveSettingToLocalStorage();
            Hide();
        }

        private void OnPressTiltInputType()
        {
            _inputSetting.m_inputType = EInputType.TILTING;
            _inputSetting.SaveSettingToLocalStorage();
            Hide();
        }
    }
}
