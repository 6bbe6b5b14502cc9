/*
 * Popup that restarts its sprite animation and plays the EST_EAT_PROTIEN_BAR UI sound when Start
 * runs; its other overrides only call the base Popup.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
    using UnityEngine;
    using Fenrivel.Audios;

    public class AnimationPopup : Popup
    {
        [SerializeField]
        private UISpriteAnimation _spriteAnimation;

        protected override void Start()
        {
            base.Start();
            _spriteAnimation.Reset();

            // The sound is skipped when no GameObject named UIAudioManager is found; that object
            // is expected to carry a UIAudioManager component.
            GameObject uiAudioManagerObject = GameObject.Find("UIAudioManager");
            if (uiAudioManagerObject != null)
            {
                var uiAudioManager = uiAudioManagerObject.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                uiAudioManager.PlayUISound(UIAudioManager.ESoundType.EST_EAT_PROTIEN_BAR);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
        }
    }
}
