/*
 * Reward popup that shows a booster's icon and description, plays the new-item sound on Show, and
 * closes itself after a set number of seconds. The countdown in Update runs only after the opening
 * scale tween has finished, so the duration counts time spent fully shown.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
    using UnityEngine;
    using Fenrivel.Brooster;
    using Fenrivel.Audios;

    public class GetBroosterRewardPopup : Popup
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UILabel _itemDesc;

        private float _duration;

        private bool _finishShowing;

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// A typed overload, separate from the params Setting. It resets the shown flag so the
        /// timer waits for the next opening tween; a duration of zero or less never auto-hides.
        /// </summary>
        public void Setting(BroosterInfo broosterInfo, string broosterDesc, float duration)
        {
            _duration = duration;
            _itemDesc.text = broosterDesc;
            _icon.spriteName = broosterInfo.m_iconSpriteName;
            _finishShowing = false;
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            if (m_show)
            {
                _finishShowing = true;
            }
            else
            {
                _finishShowing = false;
            }
        }

        public override void Show()
        {
            base.Show();

            GameObject uiAudioManagerObject = GameObject.Find("UIAudioManager");
            if (uiAudioManagerObject != null)
            {
                var uiAudioManager = uiAudioManagerObject.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                uiAudioManager.PlayUISound(UIAudioManager.ESoundType.EST_DISPLAY_NEW_ITEM);
            }
        }

        private void Update()
        {
            if (_finishShowing && _duration > 0)
            {
                _duration -= Time.deltaTime;

                // Example: with a duration of 2 at 60 frames per second, Hide is called about 120
                // frames after the opening tween ends.
                if (_duration <= 0)
                {
                    Hide();
                }
            }
        }
    }
}
