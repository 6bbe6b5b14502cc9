/*
 * Shows the top friend scores and the current user's row for the week chosen on the tab.
 * Initialize runs once. It starts the tab on this week, subscribes to tab changes and logout,
 * hides the rows and marks the UI for an update. Updates are deferred. MarkForUpdateUI only sets a
 * flag. Each frame, Update refreshes the status label and, once the user is logged in and both
 * weeks' scores are ready, fills the rows and clears the flag. Tab changes and logout set the flag
 * again.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;
using Fenrivel.Facebook;

namespace Fenrivel.HUD.Friend {
    public class FriendLeaderboardHUD : MonoBehaviour {
        public UILabel m_messageLabel;
        public Texture2D m_defaultProfilePicture;
        public Transform m_scoreboardBackgroundTrans;

        private bool _isInitialized;
        private bool _toUpdate;
        public FriendLeaderboardRowHUD[] m_topScoreRowHUDs;
        public FriendLeaderboardRowHUD m_userRowHUDs;
        public GameObject m_dividedBar;

        [SerializeField] private FriendLeaderboardTab _friendLeaderboardTab;

        private FacebookLeaderboardManager _leaderboardManager;
        private FacebookManager _facebookManager;

        private Transform _cachTransform;

        /// <summary>
        /// Adding or removing a handler here goes straight to the tab's event, so the tab calls
        /// subscribers directly with the new timestamp.
        /// </summary>
        public event Action<ELeaderboardTimestamp> me_onLeaderboardTimestampChanged {
            add { _friendLeaderboardTab.me_onLeaderboardTimestampChange += value; }
            remove { _friendLeaderboardTab.me_onLeaderboardTimestampChange -= value; }
        }
        /// <summary>
        /// The tab is the single source of which week is displayed.
        /// </summary>
        public ELeaderboardTimestamp m_leaderboardTimestamp { get { return _friendLeaderboardTab.m_timestamp; } }

        void Awake() {
            _cachTransform = transform;
        }

        public void Initialize(FacebookManager facebookManager, FacebookLeaderboardManager leaderboardManager) {
            if (_isInitialized == false) {
                _isInitialized = true;
                _leaderboardManager = leaderboardManager;
                _facebookManager = facebookManager;

                // The tab's Initialize does not raise its change event, so the MarkForUpdateUI
                // call below is what triggers the first fill.
                _friendLeaderboardTab.Initialize(ELeaderboardTimestamp.THIS_WEEK);
                _friendLeaderboardTab.me_onLeaderboardTimestampChange += OnTimestampTabChange;

                // The rows stay hidden until the scores are ready; UpdateLeaderboard shows them
                // again.
                Show(false);

                _facebookManager.me_onLogout += OnFacebookLogout;

                MarkForUpdateUI();
            }
        }

        private void Show(bool show) {
            for (int i = 0; i < m_topScoreRowHUDs.Length; ++i) {
                m_topScoreRowHUDs[i].gameObject.SetActive(show);
            }
            m_userRowHUDs.gameObject.SetActive(show);
            m_dividedBar.gameObject.SetActive(show);
            _friendLeaderboardTab.Show(show);
        }

        public void MarkForUpdateUI() {
            _toUpdate = true;
        }

        private void OnTimestampTabChange(ELeaderboardTimestamp timestamp) {
            MarkForUpdateUI();
        }

        private void AssignScoreToRow(FriendLeaderboardRowHUD row, FBScoreObj score) {
            // The name goes through the row's setter, which shortens long names.
            row.m_name = score.m_userName;
            row.m_rank = score.m_rank;
            row.m_score = score.m_score;
            row.m_profilePicture = score.m_profilePicture;
        }


        /// <summary>
        /// Rows are filled by index, and surplus rows are hidden. With 5 rows and 3 scores, rows
        /// 0–2 get data and rows 3–4 are hidden. The user row is shown only when the manager
        /// returns a value.
        /// </summary>
        private void UpdateLeaderboard() {
            Show(true);
            ReadOnlyCollection<FBScoreObj> scores = null;
            FBScoreObj? userScore = null;
            scores = _leaderboardManager.GetScores(m_leaderboardTimestamp);
            userScore = _leaderboardManager.GetCurrentUserScore(m_leaderboardTimestamp);

            for (int i = 0; i < m_topScoreRowHUDs.Length; ++i) {
                FriendLeaderboardRowHUD rowHud = m_topScoreRowHUDs[i];
                if (i < scores.Count) {
                    rowHud.gameObject.SetActive(true);
                    AssignScoreToRow(rowHud, scores[i]);
                }
                else {
                    rowHud.gameObject.SetActive(false);
                }
            }
            if (userScore.HasValue == true) {
                m_userRowHUDs.gameObject.SetActive(true);
                AssignScoreToRow(m_userRowHUDs, userScore.Value);
            }
            else {
                m_userRowHUDs.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// After logout the user is no longer logged in, so Update never fills the rows. The flag
        /// therefore stays set, and the label is checked again every frame until login.
        /// </summary>
        private void OnFacebookLogout() {
            Show(false);
            MarkForUpdateUI();
        }

        private void AssignLabel() {
            // The label is hidden once both weeks are ready, whether or not the user is logged in.
            // Otherwise it shows "Please Login..." when logged out and "Loading..." when logged
            // in.
            bool isScoreReady = _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) && _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK);
            if (isScoreReady == true) {
                m_messageLabel.enabled = false;
            }
            else {
                if (_facebookManager.m_isLogin == false) {
                    m_messageLabel.enabled = true;
                    m_messageLabel.text = "Please Login...";
                }
                else {
                    m_messageLabel.enabled = true;
                    m_messageLabel.text = "Loading...";
                }
            }
        }

        void Update() {
            // This runs before the initialization check, so the HUD follows the background's local
            // position from the very first frame.
            _cachTransform.localPosition = m_scoreboardBackgroundTrans.localPosition;
            if (_isInitialized == false) {
                return;
            }

            
            // The flag is cleared only after a successful fill. While the user is logged out or
            // the scores are loading, this check repeats every frame.
            if (_toUpdate == true) {
                AssignLabel();
                if (_facebookManager.m_isLogin == true) {
                    if (_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK) == true &&
                        _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK) == true) {
                        UpdateLeaderboard();
                        _toUpdate = false;
                    }
                }
            }
        }

        void OnDestroy() {
            _facebookManager.me_onLogout -= OnFacebookLogout;
        }
    }
}
