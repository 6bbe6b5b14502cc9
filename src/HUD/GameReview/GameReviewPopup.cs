/*
 * A popup with three buttons. Each button forwards its click to the matching action supplied by
 * Setting and then hides the popup. OnInitialize hooks the serialized button components to the
 * click handlers. Setting must be called before any click, because each handler invokes its stored
 * action directly.
 */
using System;
using UnityEngine;
namespace Fenrivel.HUD.GameReview
{
    public class GameReviewPopup : Popup
    {
        private Action _onReview;
        private Action _onRemindLater;
        private Action _onDontShowAgain;

        [SerializeField]
        private ButtonCallBack _reviewCallback;
        [SerializeField]
        private ButtonCallBack _remindCallback;
        [SerializeField]
        private ButtonCallBack _dontShowAgainCallback;

        public override bool m_dontShowOtherUntilHideThis
        {
            get
            {
                // Always reports true for the base Popup's flag.
                return true;
            }
        }

        protected override void OnInitialize()
        {
            Debug.Log("GameReviewPopup Initialize");
            base.OnInitialize();
            // Handlers are added with +=, so initializing twice would run each handler twice per
            // click.
            this._reviewCallback.m_OnClick += this.OnReviewCallbackClick;
            this._remindCallback.m_OnClick += this.OnRemindCallbackClick;
            this._dontShowAgainCallback.m_OnClick += this.OnDontShowCallbackClick;
        }

        public void Setting(System.Action onReview, System.Action onRemindLater, System.Action onDontShowAgain)
        {
            this._onReview = onReview;
            this._onRemindLater = onRemindLater;
            this._onDontShowAgain = onDontShowAgain;
        }

        private void OnReviewCallbackClick()
        {
            // The action runs before Hide, so the manager's state and saved setting are updated
            // before the popup closes.
            this._onReview();
            this.Hide();
        }

        private void OnRemindCallbackClick()
        {
            this._onRemindLater();
            this.Hide();
        }

        private void OnDontShowCallbackClick()
        {
            this._onDontShowAgain();
            this.Hide();
        }
    }
}
