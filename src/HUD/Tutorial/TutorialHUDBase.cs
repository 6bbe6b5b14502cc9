/*
 * Shared behaviour for tutorial HUDs. Each one fades in with m_TweenAlpha, optionally runs
 * m_animationTweener, counts down _duration to set m_done, and fades out before destroying itself.
 * The static m_currentTutorialHUD holds the newest instance; a new one delays its start until the
 * previous animation ends and then hides the previous one. Pausing HUDs send TUTORIAL_PAUSE on
 * start and TUTORIAL_RESUME on tap, and success, bike death or a game reset hide any of them.
 */
using UnityEngine;
using Fenrivel.Events;
using Fenrivel.HUD;

namespace Fenrivel.HUD.Tutorial
{
    public class TutorialHUDBase : EventMonoBehavior
    {
        public TweenAlpha m_TweenAlpha;
        /// <summary>
        /// Shared by every tutorial HUD; OnDestroy clears it only from the instance it points to.
        /// </summary>
        public static TutorialHUDBase m_currentTutorialHUD;
        public UITweener m_animationTweener;
        public bool m_playAfterFinishFade;

        [SerializeField]
        private float _duration;
        /// <summary>
        /// Define this HUD will be pause the game until input something.
        /// </summary>
        [SerializeField]
        protected bool _pause;

        public bool m_done { get; private set; }

        protected virtual void OnValidate()
        {
        }


        protected virtual void Awake()
        {
            // Starts fully transparent and idle, so nothing shows before Play.
            m_TweenAlpha.alpha = 0f;
            m_TweenAlpha.enabled = false;

            if (m_animationTweener != null)
            {
                m_animationTweener.enabled = false;
            }

            m_done = false;
        }

        protected virtual void OnInputTap()
        {
            m_done = true;
            if (_pause)
            {
                SendEvent(EMTBEventType.TUTORIAL_RESUME);
            }
        }

        protected virtual void Start()
        {
            if (m_currentTutorialHUD != null)
            {
                UITweener animationTweener = m_currentTutorialHUD.m_animationTweener;
                if (animationTweener != null)
                {
                    // Waits for the rest of the previous animation plus 0.2 s: a duration of 2 at
                    // tween factor 0.25 gives 2 × 0.75 + 0.2 = 1.7 s.
                    float offset = animationTweener.duration * (1 - animationTweener.tweenFactor) + 0.2f;
                    // A duration of -1 or less stays endless; otherwise the delay is added because
                    // Update counts from now, so a 3 s HUD gets 4.7 s.
                    Play(offset, _duration <= -1 ? _duration : offset + _duration);
                }
                else
                {
                    Play(0, _duration);
                }
                m_currentTutorialHUD.HideAndDestroy();
            }
            else
            {
                Play(0, _duration);
            }

            m_currentTutorialHUD = this;

            InitializeEventClient();

            // Register an event to remove out of play scene.
            RegisterCallBackForEvent(OnTutorialSuccessful, EMTBEventType.TURTORIAL_SUCCESSFUL);
            RegisterCallBackForEvent(OnBikeFailed, EMTBEventType.BIKE_DEAD);
            RegisterCallBackForEvent(OnGameRestart, EMTBEventType.GAME_RESET);
            if (_pause)
            {
                RegisterCallBackForEvent(OnInputTap, EMTBEventType.INPUT_TAP);
                SendEvent(EMTBEventType.TUTORIAL_PAUSE);
            }
        }

        protected void SetParentTransform(Transform parentTransform, float zOffset = 0)
        {
            Transform transform = gameObject.transform;
            transform.parent = parentTransform;
            // Placed at the parent's origin, offset only in z, at unit scale.
            transform.localPosition = new Vector3(0, 0, zOffset);
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// If duration less than 0, HUDBase will not destroy self.
        /// </summary>
        protected void Play(float delay, float duration)
        {
            _duration = duration;

            m_TweenAlpha.delay = delay;
            m_TweenAlpha.Play(true);

            if (m_animationTweener != null)
            {
                if (m_playAfterFinishFade)
                {
                    // With m_playAfterFinishFade set, the animation also waits for the fade-in to
                    // end.
                    m_animationTweener.delay = delay + m_TweenAlpha.duration;
                }
                else
                {
                    m_animationTweener.delay = delay;
                }
                m_animationTweener.Play(true);
            }

            OnPlay(delay);
        }

        protected void Play(float delay)
        {
            Play(delay, -1);
        }

        protected virtual void OnPlay(float delay)
        {

        }

        protected virtual void OnHideAndDestroy(float hideDuration)
        {

        }

        private void OnTutorialSuccessful()
        {
            HideAndDestroy();
        }

        private void OnBikeFailed()
        {
            HideAndDestroy();
        }

        private void OnGameRestart()
        {
            HideAndDestroy();
        }

        protected virtual void Update()
        {
            // A value of -1 or less means no timeout; a running timer also stops here once it
            // falls to -1, with m_done already set.
            if (_duration <= -1)
            {
                return;
            }

            _duration -= Time.deltaTime;
            if (_duration < 0)
            {
                m_done = true;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (m_currentTutorialHUD == this)
            {
                m_currentTutorialHUD = null;
            }
        }

        public void HideAndDestroy()
        {
            // Destruction is scheduled 0.1 s after the fade-out ends, and subclasses receive the
            // fade length so they can time their own exit tweens.
            Destroy(gameObject, m_TweenAlpha.duration + 0.1f);
            m_TweenAlpha.delay = 0f;
            m_TweenAlpha.Play(false);

            OnHideAndDestroy(m_TweenAlpha.duration);
        }

    }
}
