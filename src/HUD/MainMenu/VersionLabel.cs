/*
 * Sets its label once at Start to the localized "Version" word, a space and the version string
 * loaded from the bundle version resource.
 */
namespace Fenrivel.HUD.MainMenu
{
    using UnityEngine;
    using Fenrivel.GameLocalization;
    using Fenrivel.Version;

    public class VersionLabel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _versionLabel;

        private void Start()
        {
            _versionLabel.text = (GameLocalizationManager.GetTranslateText("Version") + " " + BundleVersion.LoadBundleVersionFromResources().m_version);
        }
    }
}
