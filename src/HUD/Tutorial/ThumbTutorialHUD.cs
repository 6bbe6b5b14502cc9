/*
 * Thumbstick tutorial for turning left or right. It parents to the thumbstick HUD, moves its
 * TweenPosition toward that side's arrow and blinks the arrow. It hides itself once the pointer
 * animation has finished and the stick is pushed the same way. With no direction set, it destroys
 * itself at once.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.HUD.WhilePlayHUD;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.Tutorial
{
    public class ThumbTutorialHUD : TutorialHUDBase
    {
        [SerializeField]
        private EOffSetX _direction;
        [SerializeField]
        private Color _arrowBlinkingColor;
        [SerializeField]
        private UILabel _turnLabel;

        private ThumbstickHUD _thumbStickHUD;
        private TweenColor _arrowTweenColor;
        private bool _finishAnimation;

        protected override void OnValidate()
        {
            base.OnValidate();

            if (m_animationTweener != null)
            {
                // Start casts the animation tweener to TweenPosition, so any other tweener type is
                // cleared in the editor.
                if (m_animationTweener.GetType() != typeof(TweenPosition))
                {
                    m_animationTweener = null;
                }
            }
        } 

        protected override void Awake()
        {
            // Set before base.Awake so the flag is false before any tween can finish.
            _finishAnimation = false;

            base.Awake();
        }

        protected override void Start()
        {
            _thumbStickHUD = GameSceneFactory.GetThumbstickHUD();
            // A z offset of -1 places the HUD in front of the thumbstick.
            SetParentTransform(_thumbStickHUD.transform, -1);

            TweenPosition tweenPosition = m_animationTweener as TweenPosition;

            // Set direction of arrow animation tween to local arrow button.
            Transform arrowTransform = null;
            if (_direction == EOffSetX.LEFT)
            {
                arrowTransform = _thumbStickHUD.m_leftArrowTrans;
                if (_turnLabel != null)
                {
                    _turnLabel.text = GameLocalizationManager.GetTranslateText("TurnLeft");
                }
            }
            else if (_direction == EOffSetX.RIGHT)
            {
                arrowTransform = _thumbStickHUD.m_rightArrowTrans;
                if (_turnLabel != null)
                {
                    _turnLabel.text = GameLocalizationManager.GetTranslateText("TurnRight");
                }
            }
            else if (_direction == EOffSetX.NONE)
            {
                UnityEngine.Debug.LogWarning("ThumbTutorialHUD:" + gameObject.name + " don't have direction.");

                // Disabled as well as destroyed, because Destroy only takes effect at the end of
                // the frame and Update would otherwise still run.
                this.enabled = false;
                Destroy(gameObject);
                return;
            }

            // Set animation tween position to arrow.
            Vector3 toPosition = arrowTransform.localPosition;
            // The tween reaches the arrow's x and y but keeps this HUD's own depth.
            toPosition.z = transform.localPosition.z;
            tweenPosition.to = toPosition;

            // Prepare to blink arrow by using TweenColor.
            _arrowTweenColor = TweenColor.Begin(arrowTransform.gameObject, 0.5f, _arrowBlinkingColor);
            _arrowTweenColor.Reset();
            _arrowTweenColor.enabled = false;
            _arrowTweenColor.style = UITweener.Style.PingPong;

            m_animationTweener.onFinished = OnFinishAnimation;

            base.Start();
        }

        private void OnFinishAnimation(UITweener tweener)
        {
            _finishAnimation = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            Destroy(_arrowTweenColor);
        }

        protected override void OnPlay(float delay)
        {
            // Replaces the empty base OnPlay and starts the arrow blink after the fade-in delay.
            _arrowTweenColor.delay = delay;
            _arrowTweenColor.Play(true);
        }

        protected override void OnHideAndDestroy(float hideDuration)
        {
            _arrowTweenColor.delay = 0f;
            // Turns the blink into one tween from the arrow's present color back to the former
            // start color, lasting as long as the HUD's fade-out.
            _arrowTweenColor.to = _arrowTweenColor.from;
            _arrowTweenColor.from = _arrowTweenColor.color;
            _arrowTweenColor.style = UITweener.Style.Once;
            _arrowTweenColor.Reset();
            _arrowTweenColor.duration = hideDuration;
            _arrowTweenColor.Play(true);
        }

        protected override void Update()
        {
            base.Update();
            if (_thumbStickHUD != null)
            {
                // Both the matching direction and the finished pointer animation are needed, so
                // the stick cannot end the tutorial before the animation has shown where to push;
                // disabling stops repeat calls.
                if (_direction == _thumbStickHUD.m_moveDirection &&
                    _finishAnimation)
                {
                    this.enabled = false;
                    HideAndDestroy();
                }
            }
        }


    }
}
