/*
 * Every frame, sets the label to the localized watch-ad text while the button is enabled and to
 * the localized no-ad text otherwise; both keys can be changed in the inspector.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
    using UnityEngine;
    using Fenrivel.GameLocalization;

    public class AdColonyLabel : MonoBehaviour
    {
        [SerializeField]
        private UILabel m_uiLabel;

        [SerializeField]
        private UIButton m_uiButton;

        [SerializeField]
        private string m_watchAdKey = "WatchAdColony";

        [SerializeField]
        private string m_noAdKey = "WatchAdColonyDisable";

        /// <summary>
        /// Polling lets the label follow the button's state without any event.
        /// </summary>
        private void Update()
        {
            if (m_uiButton.isEnabled)
            {
                m_uiLabel.text = GameLocalizationManager.GetTranslateText(m_watchAdKey);
            }
            else
            {
                m_uiLabel.text = GameLocalizationManager.GetTranslateText(m_noAdKey);
            }
        }
    }
}
