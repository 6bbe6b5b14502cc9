/*
 * Shows one of two booster buttons for a few seconds during play and broadcasts an activation
 * event when it is used. ShowBroosterButton enables the panel, shows only the button for the
 * requested type, and restarts a 3-second countdown that Update decrements until it hides the
 * panel. Releasing either button sends that booster's event and hides the panel.
 */
using Fenrivel.Brooster;
using Fenrivel.Events;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayBroosterButtonPanels : EventMonoBehavior
    {
        private const float BUTTON_DURATION = 3f;

        [SerializeField]
        private ButtonCallBack _fastStartBroosterButtonCallBack;

        [SerializeField]
        private ButtonCallBack _secondChanceBroosterButtonCallBack;

        private float _duration = BUTTON_DURATION;

        private void Start()
        {
            InitializeEventClient();

            // Subscribed once in Start; each handler receives the button's pressed state.
            _fastStartBroosterButtonCallBack.m_OnPress += OnPressUseFastStartBrooster;
            _secondChanceBroosterButtonCallBack.m_OnPress += OnPressUseSecondChanceBrooster;
        }

        public void ShowBroosterButton(BroosterInfo.EBroosterType broosterType)
        {
            print("ShowBroosterButton = ");
            gameObject.SetActive(true);
            // A type other than these two leaves both buttons as they were.
            switch (broosterType)
            {
                case BroosterInfo.EBroosterType.EBT_FAST_START:
                    _fastStartBroosterButtonCallBack.gameObject.SetActive(true);
                    _secondChanceBroosterButtonCallBack.gameObject.SetActive(false);
                    break;
                case BroosterInfo.EBroosterType.EBT_SECOND_CHANCE:
                    _fastStartBroosterButtonCallBack.gameObject.SetActive(false);
                    _secondChanceBroosterButtonCallBack.gameObject.SetActive(true);
                    break;
            }
            _duration = BUTTON_DURATION;
        }

        private void OnPressUseSecondChanceBrooster(bool pressed)
        {
            // The handler acts on release, when pressed is false, not on press down.
            if (!pressed)
            {
                SendEvent(EMTBEventType.BROOSTER_SECOND_CHANCE_ACTIVATE);
                gameObject.SetActive(false);
            }
        }

        private void OnPressUseFastStartBrooster(bool pressed)
        {
            if (!pressed)
            {
                SendEvent(EMTBEventType.BROOSTER_FAST_START_ACTIVATE);
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            // Update runs only while the object is active, so the countdown pauses while hidden,
            // and ShowBroosterButton restarts it at 3 seconds.
            _duration -= Time.deltaTime;
            if (_duration <= 0f)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
