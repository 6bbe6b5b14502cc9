/*
 * Lets the player switch between this week's and last week's leaderboard. Initialize runs once: it
 * sets the starting week, subscribes to both tab clicks and shows the matching background. A click
 * changes m_timestamp, swaps the backgrounds and raises the change event, but only when the week
 * actually changes. OnDestroy clears all subscribers and unsubscribes from the buttons.
 */
using System;
using Fenrivel.Facebook;
using UnityEngine;

namespace Fenrivel.HUD.Friend {
    public class FriendLeaderboardTab : MonoBehaviour {
        [SerializeField] private ButtonCallBack _thisWeekTab;
        [SerializeField] private ButtonCallBack _lastWeekTab;

        [SerializeField] private UISprite _thisWeekTabBackground;
        [SerializeField] private UISprite _lastWeekTabBackground;

        [SerializeField] private GameObject _thisWeekGO;
        [SerializeField] private GameObject _lastWeekGO;
        /// <summary>
        /// Only Initialize and the two click handlers change this value.
        /// </summary>
        public ELeaderboardTimestamp m_timestamp { get; private set; }
        private bool _isInitialize;

        public event Action<ELeaderboardTimestamp> me_onLeaderboardTimestampChange;
        public void Initialize(ELeaderboardTimestamp timestamp) {
            if (_isInitialize == false) {
                // The starting value is set without raising the event, so listeners must read it
                // themselves.
                m_timestamp = timestamp;

                _isInitialize = true;
                _thisWeekTab.m_OnClick += OnClickThisWeekTab;
                _lastWeekTab.m_OnClick += OnClickLastWeekTab;

                UpdateTabBackground();
            }
        }

        public void Show(bool Show) {
            _thisWeekGO.SetActive(Show);
            _lastWeekGO.SetActive(Show);
        }

        void OnDestroy() {
            // Setting the event to null drops every handler, including those added through
            // FriendLeaderboardHUD's forwarding event.
            me_onLeaderboardTimestampChange = null;
            _thisWeekTab.m_OnClick -= OnClickThisWeekTab;
            _lastWeekTab.m_OnClick -= OnClickLastWeekTab;
        }

        private void OnClickThisWeekTab() {
            // A click on the tab that is already active is ignored, so listeners get no redundant
            // refresh.
            if (m_timestamp != ELeaderboardTimestamp.THIS_WEEK) {
                m_timestamp = ELeaderboardTimestamp.THIS_WEEK;

                UpdateTabBackground();
                if (me_onLeaderboardTimestampChange != null) {
                    me_onLeaderboardTimestampChange(m_timestamp);
                }
            }
        }

        private void OnClickLastWeekTab() {
            if (m_timestamp != ELeaderboardTimestamp.LAST_WEEK) {
                m_timestamp = ELeaderboardTimestamp.LAST_WEEK;

                UpdateTabBackground();
                if (me_onLeaderboardTimestampChange != null) {
                    me_onLeaderboardTimestampChange(m_timestamp);
                }
            }
        }

        void UpdateTabBackground() {
            // Exactly one background is active for either week. Any other value of m_timestamp
            // would hide both.
            _lastWeekTabBackground.gameObject.SetActive(m_timestamp == ELeaderboardTimestamp.LAST_WEEK);
            _thisWeekTabBackground.gameObject.SetActive(m_timestamp == ELeaderboardTimestamp.THIS_WEEK);
        }
    }
}
