/*
 * Shows the login bonus popup at most once per construction, polled by an Update call each frame.
 * Nothing happens until the profile is logged in and a one-second delay has run down. Then, if the
 * profile holds bonus entries and no loading screen or other popup is showing, it passes the bonus
 * type name and entries to DailyBonusPopup and tells the profile the bonus was shown.
 */
using Fenrivel.HUD.Loading;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
using Fenrivel.Trick;
using Fenrivel.Audio;

namespace Fenrivel.HUD.DailyBonus
{
    public class DailyBonusNotice
    {
        private PopupManager _popupManager;
        private LoadingSceneHUD _loadingSceneHUD;
        private BikePlayer.Profile.PlayerProfile _playerProfile;
        /// <summary>
        /// Static, shared by all instances and reset by each constructor. An empty bonus dictionary
        /// at the first check also sets it, so a bonus that arrives later is not shown.
        /// </summary>
        private static bool _alreadyShowNotice = false;
        private float _delayLeft = 1.0f;

        public DailyBonusNotice(PopupManager popupManager, LoadingSceneHUD loadingSceneHUD)
        {
            _alreadyShowNotice = false;
            _popupManager = popupManager;
            _loadingSceneHUD = loadingSceneHUD;
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
        }

        /// <summary>
        /// The daily bonus notice is shown only once.
        /// </summary>
        public void Update()
        {
            if (!_playerProfile.m_isLogIn)
            {
                return;
            }

            float sec = UnityEngine.Time.deltaTime;
            if (_delayLeft > 0)
            {
                _delayLeft -= sec;
                return;
            }

            if (_alreadyShowNotice != true)
            {
                if (_playerProfile.m_loginBonusDict.Count > 0)
                {
                    if (_loadingSceneHUD == null || _loadingSceneHUD.m_isLoading == false)
                    {
                        if (_popupManager.IsShowAnyPopup() == false && _alreadyShowNotice == false)
                        {   
                            _alreadyShowNotice = true;

                            _popupManager.ShowPopup(typeof(DailyBonusPopup), _playerProfile.m_bonusTypeName,_playerProfile.m_loginBonusDict);

                            _playerProfile.OnFinishedShowDailyBonus();
                        }
                    }
                }
                else
                {
                    _alreadyShowNotice = true;
                }
            }
        }
    }
}
