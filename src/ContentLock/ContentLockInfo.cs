/*
 * Describes one content lock as a Unity asset: a lock kind plus a threshold number.
 * GetLockTypeInfo turns the pair into a localized goal text, and IsStillLockedAtLevel compares the
 * threshold with live game state fetched through ApplicationFactory, either the player profile,
 * the economy manager, the leaderboard manager or the trick manager, depending on the kind.
 * IsStillLocked is the usual entry point and passes the local profile's current level.
 */
using UnityEngine;


using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;
using Fenrivel.Facebook;

namespace Fenrivel.ContentLock
{
	public class ContentLockInfo : ScriptableObject 
	{
        public EContentLockType m_lockType;
        /// <summary>
        /// Threshold that the tracked value must reach or exceed to unlock, and the number inserted
        /// into the goal text.
        /// </summary>
        public int              m_unlockValue;

		/// <summary>
		/// Inserts m_unlockValue into the translated format string for the lock kind, so each
		/// translation must hold a {0} placeholder.
		/// </summary>
		public string GetLockTypeInfo()
		{
            switch (m_lockType)
            {
                case EContentLockType.ECLT_LEVEL:
					return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachLevel"), m_unlockValue);
                case EContentLockType.ECLT_ENERGY_LEVEL:
					return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachEnergyLevel"), m_unlockValue);
                case EContentLockType.ECLT_FRIEND_COUNT:
                    return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachFriendCount"), m_unlockValue);
                case EContentLockType.ECLT_OUTFIT_COUNT:
					return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachOutfitCount"), m_unlockValue);
                case EContentLockType.ECLT_SCORE_LEVEL:
					return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachScoreLevel"), m_unlockValue);
                case EContentLockType.ECLT_TRICK_COUNT:
					return string.Format(Fenrivel.GameLocalization.GameLocalizationManager.GetTranslateText("GoalReachTrickCount"), m_unlockValue);
            }

            // ECLT_FOREVER and any kind without a case here fall through to this literal.
            return "NONE";
		}

        /// <summary>
        /// The level argument is used only by ECLT_LEVEL; every other kind reads the current state
        /// from its manager, so this can test a level other than the player's own. For example,
        /// with m_unlockValue 10, level 9 returns true and level 10 returns false.
        /// </summary>
        public bool IsStillLockedAtLevel( int level)
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();

            // Despite its name, this holds the result "still locked". It starts true, so a kind
            // with no case below stays locked and only a met threshold clears it.
            bool unlocked = true;
            switch (m_lockType)
            {
                case EContentLockType.ECLT_LEVEL:
                    if ( level >= m_unlockValue)
                        unlocked = false;
                    break;
                case EContentLockType.ECLT_OUTFIT_COUNT:
                    VirtualEconomicManager vM = ApplicationFactory.GetVirtualEconomicManager();
                    // When no economy manager is available the content stays locked rather than
                    // failing.
                    if (vM != null)
                    {
                        if (vM.GetOwnCostumeCount() >= m_unlockValue)
                            unlocked = false;
                    }
                    break;
                case EContentLockType.ECLT_ENERGY_LEVEL:
                    if (playerProfile.m_currentEnergyLevel >= m_unlockValue)
                        unlocked = false;
                    break;
                case EContentLockType.ECLT_FRIEND_COUNT:
                    FacebookLeaderboardManager facebookManager = ApplicationFactory.GetFacebookLeaderboardManager();

                    if (facebookManager.GetFriendCount() >= m_unlockValue)
                        unlocked = false;
                    break;
                case EContentLockType.ECLT_SCORE_LEVEL:
                    if (playerProfile.m_currentScoreLevel >= m_unlockValue)
                        unlocked = false;
                    break;
                case EContentLockType.ECLT_TRICK_COUNT:
                    Trick.TrickDataManager tm = ApplicationFactory.GetTrickDataManager();
                    if (tm.GetOwnedTrickCount() >= m_unlockValue)
                        unlocked = false;
                    break;
                // Never unlocks, whatever the state.
                case EContentLockType.ECLT_FOREVER:
                    unlocked = true;
                    break;
            }

            return unlocked;
        }



        /// <summary>
        /// Uses the local player's current level from the profile.
        /// </summary>
        public bool IsStillLocked()
        {
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            return IsStillLockedAtLevel(playerProfile.m_currentLevel);
        }

        

		
	}
}
