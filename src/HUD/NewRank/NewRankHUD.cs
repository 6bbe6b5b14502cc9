/*
 * Builds the new-rank screen. Start takes this week's leaderboard and the player's current and
 * previous score from the Facebook managers when logged in, or uses a fixed local list otherwise.
 * InitializeRankHUD uses GetRankIndex to find the range of entries lying between the two scores.
 * It spawns up to _totalShowFriends friend HUDs sampled across that range, places them at preset
 * positions and hands them, with the player's HUD, to the explosion manager. When the explosion
 * finishes, the screen shakes and the info panel appears; its Next button loads the main menu.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Facebook;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewRank
{
   public class NewRankHUD : MonoBehaviour
   {
      [SerializeField]
      private int _totalShowFriends = 5;
      [SerializeField]
      private Texture2D _defaultProfilePicture;
      [SerializeField]
      private Transform _parentTransform;
      [SerializeField]
      private PlayerNewRankHUD _rankHUDPrefab;
      [SerializeField]
      private PlayerNewRankHUD _playerRankHUD;
      [SerializeField]
      private RankDropDownExplosionManager _explosionManager;
      [SerializeField]
      private AnimationCurve _buttonScaleCurve;
      [SerializeField]
      private UIRoot _uiRoot;
      [SerializeField]
      private UnityEngine.Camera _camera;
      [SerializeField]
      private UIShake _shake;
      [SerializeField]
      private NewRankInfoHUD _newRankInfoHUD;
      [SerializeField]
      private Transform[] _friendPos;

      private FacebookLeaderboardManager _facebookLeaderboardManager;
      private FacebookManager _facebookManager;

      private System.Collections.ObjectModel.ReadOnlyCollection<FBScoreObj> _scores;
      private FBScoreObj _currentScore;
      private FBScoreObj _oldScore;


      // Use this for initialization
      void Start()
      {
         _facebookManager = ApplicationFactory.GetFacebookManager();
         _facebookLeaderboardManager = ApplicationFactory.GetFacebookLeaderboardManager();

         // When logged in, a weekly current-user score must exist, since .Value on an empty
         // nullable throws.
         if (_facebookManager.m_isLogin)
         {
            _currentScore = _facebookLeaderboardManager.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK).Value;
            _scores = _facebookLeaderboardManager.GetScores(ELeaderboardTimestamp.THIS_WEEK);

            FBScoreObj? oldScore = _facebookLeaderboardManager.GetPreviousUserScore(ELeaderboardTimestamp.THIS_WEEK);

            if (oldScore != null)
            {
               _oldScore = oldScore.GetValueOrDefault();
            }
            else
            {
               // Without a previous score, the old score is 0 with a rank equal to the score
               // count, so the range reaches every entry scoring 0 or more.
               _oldScore = new FBScoreObj(0, _scores.Count, _currentScore.m_userID,
                  _currentScore.m_userName, _currentScore.m_profilePicture);
            }
         }
         else
         {
            // Offline, a fixed seven-entry list is used, with the player as the second entry
            // (score 100) and an old score of 0.
            System.Collections.Generic.List<FBScoreObj> tempScore = new System.Collections.Generic.List<FBScoreObj>();
            tempScore.Add(new FBScoreObj(5000, 1, "Test1", "Test1", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(100, 2, "Test2", "Test2", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(5, 3, "Test3", "Test3", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(5, 4, "Test4", "Test4", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(5, 5, "Test5", "Test5", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(0, 6, "Test6", "Test6", _defaultProfilePicture));
            tempScore.Add(new FBScoreObj(0, 7, "Test7", "Test7", _defaultProfilePicture));
            _currentScore = tempScore[1];
            _oldScore = new FBScoreObj(0, 2, "Test2", "Test", _defaultProfilePicture);

            _scores = new System.Collections.ObjectModel.ReadOnlyCollection<FBScoreObj>(tempScore);
         }

         InitializeRankHUD(_currentScore, _oldScore, _scores, _parentTransform, _friendPos, _rankHUDPrefab, _playerRankHUD, _uiRoot, _camera, ref _newRankInfoHUD, ref _explosionManager);
         _newRankInfoHUD.me_NextButtonPress += OnNextButtonPress;
         _newRankInfoHUD.me_BragButtonPress += OnBragButtonPress;

         _explosionManager.StartPlay();
         _explosionManager.me_onFinishExplosion += OnFinishExplosion;
      }

      /// <summary>
      /// Acts on release only.
      /// </summary>
      private void OnNextButtonPress(bool isPress)
      {
         if (!isPress)
         {
            Application.LoadLevel(SceneCollection.NewMainMenuScene);
         }
      }

      private void OnBragButtonPress(bool isPress)
      {
         if (!isPress)
         {
         }
      }

      /// <summary>
      /// Unsubscribing first makes the shake and info panel run once, even if the event is raised
      /// again.
      /// </summary>
      private void OnFinishExplosion()
      {
         _explosionManager.me_onFinishExplosion -= OnFinishExplosion;
         _shake.Shake();
         _newRankInfoHUD.Show();
      }

      /// <summary>
      /// Compares scores, not ranks. With the offline list (5000, 100, 5, 5, 5, 0, 0), current 100
      /// and old 0: next is 0, the last entry at or above 0 is 6, the first below 100 is 2, and no
      /// entry lies below 0, so previous stays -1.
      /// </summary>
      private void GetRankIndex(FBScoreObj currentScore, FBScoreObj oldScore,
         System.Collections.ObjectModel.ReadOnlyCollection<FBScoreObj> scores,
         out int nextRankIndex, out int previousRankIndex, out int firstSurpassFriendRankIndex, out int lastSurpassFriendRankIndex)
      {
         nextRankIndex = -1;
         previousRankIndex = -1;
         firstSurpassFriendRankIndex = -1;
         lastSurpassFriendRankIndex = -1;

         // nextRankIndex becomes the highest index scoring above the current score, and
         // lastSurpassFriendRankIndex the highest index scoring at least the old score; the scan
         // stops once both are set.
         for (int loop = _scores.Count - 1; loop >= 0; loop--)
         {
            if (nextRankIndex == -1)
            {
               if (_currentScore.m_score < _scores[loop].m_score)
               {
                  nextRankIndex = loop;
               }
            }

            if (lastSurpassFriendRankIndex == -1)
            {
               if (_oldScore.m_score <= _scores[loop].m_score)
               {
                  lastSurpassFriendRankIndex = loop;
               }
            }

            if (lastSurpassFriendRankIndex != -1 && nextRankIndex != -1)
            {
               break;
            }
         }

         // previousRankIndex is the first index below the old score that belongs to another user;
         // firstSurpassFriendRankIndex is the first index below the current score.
         for (int loop = 0; loop < _scores.Count; loop++)
         {
            if (previousRankIndex == -1)
            {
               if (_oldScore.m_score > _scores[loop].m_score)
               {
                  if (_oldScore.m_userID != _scores[loop].m_userID)
                  {
                     previousRankIndex = loop;
                  }
               }
            }

            if (firstSurpassFriendRankIndex == -1)
            {
               if (_currentScore.m_score > _scores[loop].m_score)
               {
                  firstSurpassFriendRankIndex = loop;
               }
            }

            if (firstSurpassFriendRankIndex != -1 && previousRankIndex != -1)
            {
               break;
            }
         }
      }

      /// <summary>
      /// Places a fresh copy at the parent's origin with unit scale and copies the score's picture
      /// and rank onto it.
      /// </summary>
      private PlayerNewRankHUD CreateFriendNewRankHUD(PlayerNewRankHUD prefab, Transform parentTransform, FBScoreObj score)
      {
         PlayerNewRankHUD rankHUD = Instantiate(prefab) as PlayerNewRankHUD;
         Transform t = rankHUD.transform;

         t.parent = parentTransform;
         t.localPosition = Vector3.zero;
         t.localScale = Vector3.one;

         rankHUD.m_profilePicture = score.m_profilePicture;
         rankHUD.m_rank = score.m_rank;

         return rankHUD;
      }

      /// <summary>
      /// Friend i goes to friendPos[i]; the friend array is never longer than friendPos, so the
      /// index stays in range.
      /// </summary>
      private void AssignRandomPosition(PlayerNewRankHUD[] friendRankHUD, Transform[] friendPos)
      {
         for (int loop = 0; loop < friendRankHUD.Length; loop++)
         {
            Transform randomPos = friendPos[loop];
            Transform rankTransform = friendRankHUD[loop].m_cachTransform;
            rankTransform.localPosition = randomPos.localPosition;
         }
      }

      /// <summary>
      /// Replaces only z with depth, keeping x and y.
      /// </summary>
      private void AssignZ(Transform t, int depth)
      {
         Vector3 pos = t.localPosition;
         pos.z = depth;
         t.localPosition = pos;
      }

      private void InitializeRankHUD(FBScoreObj currentScore, FBScoreObj oldScore,
         System.Collections.ObjectModel.ReadOnlyCollection<FBScoreObj> scores,
         Transform parentT, Transform[] friendPos, PlayerNewRankHUD prefab, PlayerNewRankHUD playerNewRankHUD,
         UIRoot uiRoot, UnityEngine.Camera cam, ref NewRankInfoHUD newRankInfoHUD, ref RankDropDownExplosionManager explosionManager)
      {
         int nextIndex;
         int previousIndex;
         int friendLowerBound;
         int friendUpperBound;

         // The first index below the current score becomes the lower bound, and the last index at
         // or above the old score the upper bound.
         GetRankIndex(currentScore, oldScore, scores, out nextIndex, out previousIndex, out friendLowerBound, out friendUpperBound);

         // Count of the passed range, e.g. bounds 2..5 give 4; with no entry below the current
         // score no friend was passed.
         int totalFriend = (friendLowerBound == -1) ? 0 : friendUpperBound - friendLowerBound + 1;

         newRankInfoHUD.Setting(currentScore, totalFriend);

         // Segment width: 10 passed friends with 5 shown give 2, and fewer passed friends than
         // shown give 0.
         int segmentation = totalFriend / _totalShowFriends;

         // At most one HUD per passed friend, per allowed slot and per preset position; with no
         // passed friend the array is empty.
         PlayerNewRankHUD[] friendRankHUD = new PlayerNewRankHUD[Mathf.Min(totalFriend, Mathf.Min(_totalShowFriends, friendPos.Length))];

         // One HUD per shown friend, each drawn at random from its own segment; the last segment
         // runs to the upper bound to take the remainder.
         for (int loop = 0; loop < friendRankHUD.Length; loop++)
         {
            int rndIndex;

            if (loop == friendRankHUD.Length - 1)
            {
               // With bounds 3..12 and 5 shown, HUD 0 draws from 3-4, HUD 1 from 5-6, and the last
               // from 11-12, since Random.Range's int upper bound is exclusive.
               rndIndex = Random.Range(friendLowerBound + (loop) * segmentation, friendUpperBound+1);
            }
            else
            {
               rndIndex = Random.Range(friendLowerBound + (loop) * segmentation, friendLowerBound + (loop + 1) * segmentation);
            }

            friendRankHUD[loop] = CreateFriendNewRankHUD(prefab, parentT, scores[rndIndex]);
         }

         // The player's own HUD receives only the profile picture here.
         _playerRankHUD.m_profilePicture = currentScore.m_profilePicture;

         AssignRandomPosition(friendRankHUD, friendPos);

         // The explosion manager receives the friend HUDs and the player HUD; Start then begins
         // its playback.
         explosionManager.Initialize(friendRankHUD, playerNewRankHUD);
      }
   }
}
