/*
 * Tutorial pinned to the jump or duck button chosen by _pressType. It labels the prompt, blinks
 * the button's tween target between its normal color and _blinkingColor, and hides itself on the
 * first press of that button. The blink tween is built before base.Start and started from OnPlay;
 * on hiding it becomes a single fade back to the normal color.
 */
using UnityEngine;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class PressJumpOrDuckTutorialHUD : TutorialHUDBase
    {
        private JumpAndDuckButtons _jumpAndDuckButtons;
        [SerializeField]
        private ETutorialButtonPressType _pressType;
        /// <summary>
        /// Null when the button has no UIButtonColor with a tween target; every later use checks
        /// for this.
        /// </summary>
        private TweenColor _tweenBlinkingColor;

        [SerializeField]
        private UILabel _descriptionLabel;
        [SerializeField]
        private Color _blinkingColor;
        [SerializeField]
        private float _blinkingFrequency;

        private Color _normalColor;


        protected override void Start()
        {
            _jumpAndDuckButtons = GameSceneFactory.GetJumpAndDuckButtons();

            Transform buttonTransform = null;
            if (_pressType == ETutorialButtonPressType.JUMP)
            {
                if (_descriptionLabel != null)
                {
                    _descriptionLabel.text = "Press to\nJump";
                }
                
                _jumpAndDuckButtons.me_onJumpButtonPress += OnPressButton;
                buttonTransform = _jumpAndDuckButtons.m_jumpButtonTransform;
            }
            else if (_pressType == ETutorialButtonPressType.DUCK)
            {
                if (_descriptionLabel != null)
                {
                    _descriptionLabel.text = "Press to\nDuck";
                }

                _jumpAndDuckButtons.me_onDuckButtonPress += OnPressButton;
                buttonTransform = _jumpAndDuckButtons.m_duckButtonTansform;
            }
            SetParentTransform(buttonTransform);

            // Prepare a blinking effect.
            UIButtonColor uiButtonColor = buttonTransform.GetComponent(typeof(UIButtonColor)) as UIButtonColor;
            if (uiButtonColor != null && uiButtonColor.tweenTarget != null)
            {
                _normalColor = uiButtonColor.defaultColor;
                _tweenBlinkingColor = TweenColor.Begin(
                    uiButtonColor.tweenTarget, _blinkingFrequency > 0 ? 1 / _blinkingFrequency : 0, _blinkingColor );
                // Kept disabled and reset so the button stays still until OnPlay starts the blink.
                _tweenBlinkingColor.enabled = false;
                _tweenBlinkingColor.Reset();
                _tweenBlinkingColor.style = UITweener.Style.PingPong;
            }
            else
            {
                UnityEngine.Debug.LogWarning("Cannot find ButtonColor to make a blinking effect.");
            }

            // Called last because the base Start calls Play, whose OnPlay override needs the blink
            // tween made above.
            base.Start();
        }

        protected override void OnPlay(float delay)
        {
            base.OnPlay(delay);

            if (_tweenBlinkingColor != null)
            {
                // Blinking waits for the same delay as the fade-in.
                _tweenBlinkingColor.delay = delay;
                _tweenBlinkingColor.Play(true);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_jumpAndDuckButtons != null)
            {
                _jumpAndDuckButtons.me_onJumpButtonPress -= OnPressButton;
                // Both handlers are removed because which one was added depends on _pressType;
                // removing one that was never added has no effect.
                _jumpAndDuckButtons.me_onDuckButtonPress -= OnPressButton;
            }

            if (_tweenBlinkingColor != null)
            {
                _tweenBlinkingColor = null;
            }
        }

        protected override void OnHideAndDestroy(float hideDuration)
        {
            base.OnHideAndDestroy(hideDuration);

            if (_tweenBlinkingColor != null)
            {
                // Starts from the current blink color so the return to the normal color has no
                // jump, and plays once instead of ping-ponging.
                _tweenBlinkingColor.from = _tweenBlinkingColor.color;
                _tweenBlinkingColor.to = _normalColor;
                _tweenBlinkingColor.delay = 0;
                _tweenBlinkingColor.style = UITweener.Style.Once;
                _tweenBlinkingColor.Play(true);
            }
        }

        private void OnPressButton(bool isPress)
        {
            // Only a press, not a release, ends the tutorial; the handler unsubscribes first so
            // later presses do nothing.
            if (isPress)
            {
                if (_pressType == ETutorialButtonPressType.JUMP)
                {
                    _jumpAndDuckButtons.me_onJumpButtonPress -= OnPressButton;
                }
                else if (_pressType == ETutorialButtonPressType.DUCK)
                {
                    _jumpAndDuckButtons.me_onDuckButtonPress -= OnPressButton;
                }
                HideAndDestroy();
            }
        }

    }
}
