/*
 * Popup that shows one localized message, can close itself a second after its opening tween ends,
 * and can play the finish-upgrade sound.
 */
namespace Fenrivel.HUD
{
    using UnityEngine;
    using System;
    using System.Collections;
    using Fenrivel.GameLocalization;
    using Fenrivel.Audios;

    public class MessagePopUp : Popup
    {
        [SerializeField]
        private UILabel _messageLabel;

        private bool _autoHide;

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            // The one-second timer starts at the end of the tween while m_show is set, not in
            // Setting, so the message stays fully visible for about a second.
            if (m_show && _autoHide)
            {
                StartCoroutine(PendingHide());
            }

            base.OnTweenScalePopupFinish(tweener);
        }

        private IEnumerator PendingHide()
        {
            yield return new WaitForSeconds(1);
            Hide(true);
        }

        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
            // Arguments are the message key (required), an auto-hide flag (default true) and a
            // play-sound flag (default off); anything beyond three is ignored.
            String textKeyString = (String)setting[0];
            _autoHide = true;

            if (setting.Length > 1)
            {
                _autoHide = (bool)(setting[1]);
            }

            if (setting.Length > 2)
            {
                if ((bool)(setting[2]))
                {
                    // The audio manager is looked up by GameObject name on each call; if it is not
                    // found, the message still shows, without sound.
                    GameObject uiAudioManagerObject = GameObject.Find("UIAudioManager");
                    if (uiAudioManagerObject != null)
                    {
                        var uiAudioManager = uiAudioManagerObject.GetComponent(typeof(UIAudioManager)) as UIAudioManager;
                        if (uiAudioManager)
                        {
                            uiAudioManager.PlayFinishUpgrade();
                        }
                    }
                }
            }

            _messageLabel.text = GameLocalizationManager.GetTranslateText(textKeyString);
        }
    }
}
