/*
 * Decides when to ask the player for a review. Initialize stores the config and the saved setting
 * and flags the current scene, and OnLevelWasLoaded refreshes those flags on each scene load.
 * Update adds frame time to _waitTime while in a countdown scene more than seven days after the
 * remind timestamp. It opens the popup once that time passes the configured limit in the popup
 * scene. The popup's three callbacks write the setting back to local storage, and the review and
 * don't-show-again choices set the flag that keeps the component disabled.
 */
using Fenrivel.Factory;
using Fenrivel.HUD;
using Fenrivel.HUD.GameReview;
using Fenrivel.Setting;
using System;
using System.Text;
using UnityEngine;
namespace Fenrivel.GameReview
{
    public class GameReviewManager : MonoBehaviour
    {
        private bool _initialize;
        private GameReviewConfig _config;
        private GameReviewSetting _gameReviewSetting;
        private float _waitTime;

        private bool _atShowPopupScene;
        private bool _atCountDownScene;
        private bool _isShowingPopup;

        /// <summary>
        /// Starts disabled because Update dereferences _config and _gameReviewSetting, which exist
        /// only after Initialize.
        /// </summary>
        private void Awake()
        {
            this.enabled = false;
            _initialize = false;
            _isShowingPopup = false;
        }

        public void Initialize(GameReviewConfig config, GameReviewSetting setting)
        {
            // Only the first call takes effect; later calls are ignored even with a different
            // config or setting.
            if (!_initialize)
            {
                _initialize = true;
                _config = config;
                _gameReviewSetting = setting;

                // A player who already opted out leaves the component disabled, so Update never
                // runs.
                this.enabled = !_gameReviewSetting.m_dontShowAgain;
                _waitTime = 0f;

                this.UpdateSceneBoolean(Application.loadedLevelName);
            }
        }

        private void OnLevelWasLoaded(int level)
        {
            this.UpdateSceneBoolean(Application.loadedLevelName);
        }

        private void UpdateSceneBoolean(string sceneName)
        {
            _atShowPopupScene = this._config.m_showingReviewPopupScene == sceneName;
            _atCountDownScene = false;
            // The loop stops at the first match; without the break, a later non-matching entry
            // would overwrite true with false. An empty array leaves the flag false.
            for (int i = 0; i < this._config.m_playingScenes.Length; i++)
            {
                string countdownScene = this._config.m_playingScenes[i];
                _atCountDownScene = countdownScene == sceneName;
                if (_atCountDownScene)
                { break; }
            }
        }

        /// <summary>
        /// TimeSpan.Days counts whole days, so more than seven means at least eight. For example, 7
        /// days 23 hours gives Days 7 and no counting, while 8 days gives Days 8 and counting
        /// starts.
        /// </summary>
        private bool shouldWeCountdownTime
        {
            get
            {
                return (!this._gameReviewSetting.m_dontShowAgain
                    && (DateTime.Now - this._gameReviewSetting.m_remindTimestamp).Days > 7
                    && this._atCountDownScene);
            }
        }

        /// <summary>
        /// _isShowingPopup keeps the popup from being reopened every frame while it is open. Time
        /// accrues only in countdown scenes, but the check happens in the popup scene. Scene loads
        /// change only the scene flags, not _waitTime.
        /// </summary>
        private bool shouldWeShowPopup
        {
            get
            {
                return (!this._gameReviewSetting.m_dontShowAgain
                    && this._waitTime > this._config.m_playTimeSecondCondition
                    && this._atShowPopupScene
                    && !this._isShowingPopup);
            }
        }

        private void ShowPopup()
        {
            // With no popup manager, _isShowingPopup stays false, so the next Update tries again
            // and logs the warning again.
            var popupManager = GameSceneFactory.GetScenePopupManager();
            if (popupManager != null)
            {
                // Set before showing so that shouldWeShowPopup is false from the next frame on.
                _isShowingPopup = true;
                // The popup is instantiated only when the manager doesn't already hold one. It is
                // parented under the manager with unit scale, local z of -1 and no rotation, then
                // registered so ShowPopup can find it by type.
                if (!popupManager.HavePopupType(typeof(GameReviewPopup)))
                {
                    var popup = Instantiate(this._config.m_popupPref) as GameReviewPopup;
                    var managerTransform = popupManager.transform;
                    var popupTransform = popup.transform;
                    popupTransform.parent = managerTransform;
                    popupTransform.localScale = Vector3.one;
                    popupTransform.localPosition = new Vector3(0, 0, -1);
                    popupTransform.localRotation = Quaternion.identity;
                    popupManager.AddPopup(popup);
                }

                var gameReviewPopup = popupManager.ShowPopup(typeof(GameReviewPopup)) as GameReviewPopup;
                // Callbacks are bound on every show, replacing any earlier ones.
                gameReviewPopup.Setting(OnReview, OnRemind, OnDontShowAgain);
            }
            else
            {
                Debug.LogWarning("Cannot find popupManager. So we cannot show GameReviewPopup.");
            }
        }

        private void OnDontShowAgain()
        {
            _isShowingPopup = false;
            // Persisted at once, so the opt-out holds in later sessions; Update then disables the
            // component on its next run.
            this._gameReviewSetting.m_dontShowAgain = true;
            this._gameReviewSetting.SaveSettingToLocalStorage();
        }

        private void OnRemind()
        {
            _isShowingPopup = false;
            // Starts the 7-day wait and the play time count again.
            _waitTime = 0f;
            // The new timestamp restarts the more-than-seven-days window in shouldWeCountdownTime.
            this._gameReviewSetting.m_remindTimestamp = System.DateTime.Now;
            this._gameReviewSetting.SaveSettingToLocalStorage();
        }

        /// <summary>
        /// Keeps only digits and dots and parses the result as System.Version. "iPhone OS 7.1.2"
        /// becomes 7.1.2, but digits from separate runs join, so "4.4.2 / API-19" becomes
        /// "4.4.219". A string without two to four numeric parts makes the Version constructor
        /// throw.
        /// </summary>
        private System.Version GetVersionFromOSString(string osStr)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < osStr.Length; i++)
            {
                var ch = osStr[i];
                if (('0' <= ch && ch <= '9') || ch == '.')
                {
                    sb.Append(ch);
                }
            }

            return new System.Version(sb.ToString());
        }

        private void OnReview()
        {
            this._gameReviewSetting.m_dontShowAgain = true;
            this._gameReviewSetting.SaveSettingToLocalStorage();
            _isShowingPopup = false;
        }

        /// <summary>
        /// Time is added before the show check, so the frame that crosses the limit also opens the
        /// popup.
        /// </summary>
        private void Update()
        {
            if (this.shouldWeCountdownTime)
            {
                _waitTime += Time.deltaTime;
            }

            if (this.shouldWeShowPopup)
            {
                this.ShowPopup();
            }

            // Once a callback has set m_dontShowAgain, this stops Update for good.
            this.enabled = !this._gameReviewSetting.m_dontShowAgain;
        }
    }
}
