/*
 * Shows a Chartboost interstitial on the main menu once the player's play session count reaches a
 * threshold. Each time an ad is shown, the threshold moves up by _showAfterPlayGames. Start begins
 * a one-second countdown when an interstitial is already cached, and otherwise asks for one to be
 * cached; the cache event then starts the countdown. When the countdown ends, Update makes one
 * show attempt. While an ad is on screen the NGUI input mask is switched off, and it is switched
 * back on when the ad is dismissed.
 */
using UnityEngine;
using ChartboostSDK;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;


namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuChartBoostManager : MonoBehaviour {
        [SerializeField] private int _showAfterPlayGames = 1;
        private PlayerProfile _playerProfile;
        /// <summary>
        /// Static, so it survives reloading the menu within one run; 0 means unset. Start seeds it
        /// with _showAfterPlayGames and OnApplicationQuit resets it. For example, with the default
        /// of 1, an ad can show at session count 1, then at 2, then at 3.
        /// </summary>
        private static int _nextSessionForShowChartboost = 0;
        private NGUIHelper _nguiHelper;
        private float _chartBoostShowDelay;

		private void Start () {
            if (_nextSessionForShowChartboost == 0) {
                _nextSessionForShowChartboost = _showAfterPlayGames;
            }
            if (_playerProfile == null) {
                _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            }
            // Either branch leads to one show attempt. A cached ad starts the countdown here,
            // while a missing one starts it later through OnCachInterstitial.
            if (Chartboost.hasInterstitial (CBLocation.Default)) {
                _chartBoostShowDelay = 1f;
            } else {
                Debug.Log ("Chartboost don't have Interstitial yet. Wait for caching interstitial.");
                Chartboost.cacheInterstitial(CBLocation.Default);
            }
            _nguiHelper = ApplicationFactory.GetNGUIHelper();
		}

        private void OnApplicationQuit () {
            _nextSessionForShowChartboost = 0;
        }

        private void ShowChartBoost (CBLocation location) {
            MonoBehaviour.print ("_playerProfile.m_playSessionCount = " + _playerProfile.m_playSessionCount + "  nextSession = " + _nextSessionForShowChartboost);
            // If the count is still below the threshold, nothing happens and the countdown is not
            // restarted, so the next attempt needs another cache event or a fresh Start.
            if (_playerProfile.m_playSessionCount >= _nextSessionForShowChartboost) {
                Debug.Log ("Show chartboost");
                _nguiHelper.EnableUIRecieveMask(false);
                // The threshold moves up before the ad is shown, so a later attempt in the same
                // session count is refused.
                _nextSessionForShowChartboost += _showAfterPlayGames;
                Chartboost.showInterstitial (location);
            } else {
                Debug.Log ("Not enough session. Don't show chartboost");
            }
        }

        private void OnCachInterstitial (CBLocation location) {
            Debug.Log ("On chartboost cache Interstitial");
            _chartBoostShowDelay = 1f;
        }

        private void OnCloseInterstitial (CBLocation location) {
            _nguiHelper.EnableUIRecieveMask(true);
        }

        private void OnEnable () {
            // The handlers are attached only while the component is enabled, so cache and dismiss
            // events that arrive while it is disabled are missed.
            Chartboost.didCacheInterstitial += OnCachInterstitial;
            Chartboost.didDismissInterstitial += OnCloseInterstitial;
        }

        private void OnDisable () {
            Chartboost.didCacheInterstitial -= OnCachInterstitial;
            Chartboost.didDismissInterstitial -= OnCloseInterstitial;
        }

        private void Update () {
            // The countdown only runs while positive. Crossing zero triggers one ShowChartBoost
            // call, and the delay then stays at or below zero.
            if (_chartBoostShowDelay > 0f) {
                _chartBoostShowDelay -= Time.deltaTime;
                if (_chartBoostShowDelay <= 0f) {
                    ShowChartBoost(CBLocation.Default);
                }
            }
        }
    }
}
