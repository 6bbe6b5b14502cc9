/*
 * Popup listing last week's Facebook leaderboard winners. Setting takes a hide callback and the
 * leaderboard manager, enables the component, and shows a loading message while last week's scores
 * are not ready. Update then polls the manager every frame; once the scores are ready, it disables
 * itself and fills the rows one time. Pressing OK stops polling, runs the hide callback at most
 * once and hides the popup.
 */
namespace Fenrivel.HUD.MainMenu
{
    using UnityEngine;
    using System;
    using System.Collections.ObjectModel;
    using Fenrivel.Facebook;
    using Fenrivel.GameLocalization;
    using Fenrivel.Audios;
    using Fenrivel.AWS;
    using Fenrivel.HUD.WhilePlayHUD;

    public class SummaryLastWeekWinnerHUD : Popup
    {
        [SerializeField]
        private ButtonCallBack _okButtonCallback;

        [SerializeField]
        private UILabel _messageLabel;

        [SerializeField]
        private Fenrivel.HUD.WhilePlayHUD.FacebookLeaderboardRowHUD[] _leaderboardRowHUDs;

        private System.Action _onHide;

        private FacebookLeaderboardManager _leaderboardManager;

        private bool _isSettingHUDYet = false;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Assignment replaces any handler already on the button rather than adding to it.
            _okButtonCallback.m_OnPress = OnPressOK;
            // Kept disabled until Setting supplies a manager, because Update dereferences it every
            // frame.
            enabled = false;
        }

        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
            _onHide = setting[0] as System.Action;
            _leaderboardManager = setting[1] as FacebookLeaderboardManager;

            enabled = true;

            // When scores are already ready, the rows are left untouched here and filled on the
            // first Update.
            if (_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
            {
                _messageLabel.gameObject.SetActive(false);
            }
            else
            {
                _messageLabel.gameObject.SetActive(true);
                _messageLabel.text = "Loading...";
                HideLeaderboardRows();
            }
        }

        private void HideLeaderboardRows()
        {
            for (int i = 0; i < _leaderboardRowHUDs.Length; i++)
            {
                _leaderboardRowHUDs[i].gameObject.SetActive(false);
            }
        }

        private void OnPressOK(bool isPress)
        {
            if (!isPress)
            {
                enabled = false;

                if (_onHide != null)
                {
                    _onHide();
                    // Cleared so that a second release before the popup closes does not run it
                    // again.
                    _onHide = null;
                }

                Hide();
            }
        }

        private void SetUpSummaryHUD(ReadOnlyCollection<FBScoreObj> scores)
        {
            // An empty result shows a fixed no-winners message and hides every row.
            if (scores.Count == 0)
            {
                _messageLabel.gameObject.SetActive(true);
                _messageLabel.text = "No lastweek winners.";

                HideLeaderboardRows();
                return;
            }

            _messageLabel.gameObject.SetActive(false);

            // Rows beyond the score count are hidden, and scores beyond the row count are not
            // shown. Example: with 5 rows and 3 scores, rows 0 to 2 are filled and rows 3 and 4
            // hidden.
            for (int i = 0; i < _leaderboardRowHUDs.Length; i++)
            {
                if (i < scores.Count)
                {
                    _leaderboardRowHUDs[i].gameObject.SetActive(true);
                    _leaderboardRowHUDs[i].SetHUDInfo(scores[i].m_profilePicture, scores[i].m_score, scores[i].m_rank, scores[i].m_userName);
                }
                else
                {
                    _leaderboardRowHUDs[i].gameObject.SetActive(false);
                }
            }
        }

        private void Update()
        {
            if (_leaderboardManager.IsScoreReady(ELeaderboardTimestamp.LAST_WEEK))
            {
                enabled = false;
                SetUpSummaryHUD(_leaderboardManager.GetScores(ELeaderboardTimestamp.LAST_WEEK));
            }
        }
    }
}
