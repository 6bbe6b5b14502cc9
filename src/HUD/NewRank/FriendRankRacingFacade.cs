/*
 * Wraps a friend's racing rank HUD and leaderboard score, so callers can read rank, score and
 * name, shift draw depth, and run the one-shot collision effect found on the same object.
 */
using Fenrivel.Facebook;
using Fenrivel.HUD.Friend;
using UnityEngine;

namespace Fenrivel.HUD.NewRank
{
   public class FriendRankRacingFacade
   {
      private FriendRacingRankHUD _racingRankHUD;
      private FriendCollisionEffect _collisionEffect;
      private FBScoreObj _score;
      private Transform _friendTransform;

      /// <summary>
      /// The collision effect is looked up once here; if the HUD object has none, CanCollide always
      /// returns false and TriggerCollisionEffect does nothing.
      /// </summary>
      public FriendRankRacingFacade(FriendRacingRankHUD racingRankHUD, FBScoreObj score)
      {
         _score = score;

         _racingRankHUD = racingRankHUD;
         _collisionEffect = racingRankHUD.GetComponent(typeof(FriendCollisionEffect)) as FriendCollisionEffect;
         _friendTransform = racingRankHUD.transform;
      }

      public FriendRacingRankHUD m_racingRankHUD
      {
         get{ return _racingRankHUD;}
      }

      public int m_rank
      {
         get { return _racingRankHUD.m_rank; }
         set { _racingRankHUD.m_rank = value; }
      }

      public int m_score
      {
         get { return _score.m_score; }
      }

      public string m_name
      {
         get { return _score.m_userName; }
      }

      public Transform transform
      {
         get { return _friendTransform; }
      }

      /// <summary>
      /// True only once, only for a friend scoring at least the old score and strictly below the
      /// current one, and only within range. With old 50 and current 120, a friend at 100 qualifies
      /// and one at 120 does not. The friend's local position is used, so playerUIPos must be in
      /// the same parent space.
      /// </summary>
      public bool CanCollide(float collisionRange, Vector3 playerUIPos, int playerCurrentScore, int playerOldScore)
      {
         if (_collisionEffect != null && !_collisionEffect.m_alreadyTrigger
            && m_score < playerCurrentScore && m_score >= playerOldScore
            && Vector3.Distance(playerUIPos, _friendTransform.localPosition) <= collisionRange)
         {
            return true;
         }
         return false;
      }

      public void TriggerCollisionEffect(Vector3 playerSpeed)
      {
         if (_collisionEffect != null && !_collisionEffect.m_alreadyTrigger)
         {
            _collisionEffect.TriggerCollisionEffect(playerSpeed);
         }
      }

      public void OffsetDepth(int depth)
      {
         _racingRankHUD.OffsetDepth(depth);
      }
   }
}
