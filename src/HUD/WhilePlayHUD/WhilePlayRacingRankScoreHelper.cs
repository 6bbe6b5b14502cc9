/*
 * Answers the race HUD's leaderboard questions from the weekly Facebook scores and the live game
 * score. GetScore fetches the THIS_WEEK list once it is ready and keeps that collection for the
 * helper's lifetime instead of fetching again. The search treats the list as sorted from the
 * highest score down, with index 0 on top. FindNextScoreIndex picks the entry just above the
 * player, and GetNextFBScoreObj returns it or null.
 */
using Fenrivel.Facebook;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class WhilePlayRacingRankScoreHelper
    {
        private IGameInformation _gameInfo;
        private FacebookLeaderboardManager _leaderboardManager;
        private FacebookManager _facebookManager;
        private ReadOnlyCollection<FBScoreObj> _scores;

        public WhilePlayRacingRankScoreHelper(IGameInformation gameInfo,
                                              FacebookLeaderboardManager leadboardManager,
                                              FacebookManager facebookManager)
        {
            _gameInfo = gameInfo;
            _leaderboardManager = leadboardManager;
            _facebookManager = facebookManager;
        }

        private ReadOnlyCollection<FBScoreObj> GetScore()
        {
            if (_scores == null && _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK))
            {
                _scores = _leaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK);
            }
            return _scores;
        }

        public int GetCurrentUserScore()
        {
            return _gameInfo.m_score;
        }

        public Texture2D GetCurrentLeaderboardUserProfilePicture()
        {
            var currentScoreObj = _leaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK);
            if (currentScoreObj != null)
            {
                // When the player has no weekly entry, the Facebook user's own picture is used
                // instead.
                return ((FBScoreObj)currentScoreObj).m_profilePicture;
            }
            else
            {
                return _facebookManager.m_userProfilePicture;
            }
        }

        public bool DoesServerReturnEmptyScores()
        {
            var scores = GetScore();
            return IsScoreReadyToProcess() && scores.Count == 0;
        }

        public bool IsUserScoreReachNumberOneRank()
        {
            var scores = GetScore();
            // The player counts as number one when the list is empty, or when the top entry has
            // rank 1 and the player's score ties or beats it.
            return IsScoreReadyToProcess()
                   &&
                   (DoesServerReturnEmptyScores() ||
                    (scores[0].m_rank == 1 && (_gameInfo.m_score >= scores[0].m_score)));
        }

        public bool IsScoreReadyToProcess()
        {
            return _leaderboardManager.IsScoreReady(ELeaderboardTimestamp.THIS_WEEK);
        }

        public FBScoreObj? GetNextFBScoreObj()
        {
            if (IsScoreReadyToProcess())
            {
                var scores = GetScore();
                var nextScoreIndex = FindNextScoreIndex();
                return (nextScoreIndex >= 0) ? scores[nextScoreIndex] : (FBScoreObj?)null;

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Example: with scores [900, 700, 400], a player at 750 first matches at i = 1, which
        /// gives 0 (the 900 entry). At 950 it matches at i = 0, giving -1, so there is nobody
        /// above. At 100 nothing matches and it gives 2 (the 400 entry). An empty list gives -1.
        /// </summary>
        private int FindNextScoreIndex()
        {
            if (IsScoreReadyToProcess())
            {
                var scores = GetScore();
                for (int i = 0; i < scores.Count; i++)
                {
                    if (_gameInfo.m_score >=
                        scores[i].m_score)
                    {
                        return i - 1;
                    }
                }
                return scores.Count - 1;
            }
            return -1;
        }
    }
}
