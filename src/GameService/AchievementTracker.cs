/*
 * Checks player progress against a fixed table of achievement goals and asks GameServiceManager to
 * report the ones that are met. The constructor fills a list of goals, each with a kind, a target
 * amount and an achievement id. Each Test method picks the goals of its kind and turns the current
 * amount into a percentage of the target. ReportAchievement only unlocks an achievement once that
 * percentage reaches 100. TestWithLocalProfile covers the owned-item kinds (bikes, costumes,
 * tricks, full upgrades), while score, distance and coins come in as arguments to their own
 * methods.
 */
using System.Collections.Generic;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.GameService
{
    public class AchievementTracker
    {
        /// <summary>
        /// Kind of progress a goal measures; each Test method handles only the kinds it matches on.
        /// </summary>
        private enum EType
        {
            ET_SCORE,
            ET_DISTANCE,
            ET_COINS,
            ET_TRICK_COUNT,
            ET_COSTUME_COUNT,
            ET_BIKE_COUNT,
            ET_BIKE_FULL_UPGRADE
        }

        /// <summary>
        /// One goal: the amount m_value of kind m_type needed to earn the achievement named by
        /// m_id.
        /// </summary>
        private struct TrackerInfo
        {
            public TrackerInfo(EType type, float value, string idString)
            {
                m_type = type;
                m_value = value;
                m_id = idString;
            }

            public EType m_type;
            public float m_value;
            public string m_id; 
        }

        /// <summary>
        /// Goals in the order they are added; the same kind can appear more than once, with a
        /// different target and id each time.
        /// </summary>
        private List<TrackerInfo> _trackerInfoList;

        /// <summary>
        /// Sets up every goal at construction; to change a target or id, edit these entries.
        /// </summary>
        public AchievementTracker()
        {
            _trackerInfoList = new List<TrackerInfo>();

            _trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 100000, "ACHIEVEMENT_ID_01"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 500000, "ACHIEVEMENT_ID_02"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_SCORE, 1000000, "ACHIEVEMENT_ID_03"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 1000, "ACHIEVEMENT_ID_04"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 3000, "ACHIEVEMENT_ID_05"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_DISTANCE, 5000, "ACHIEVEMENT_ID_06"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_COUNT, 5, "ACHIEVEMENT_ID_07"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_FULL_UPGRADE, 1, "ACHIEVEMENT_ID_08"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_BIKE_FULL_UPGRADE, 3, "ACHIEVEMENT_ID_09"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_COSTUME_COUNT, 5, "ACHIEVEMENT_ID_10"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_COSTUME_COUNT, 10, "ACHIEVEMENT_ID_11"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_TRICK_COUNT, 5, "ACHIEVEMENT_ID_12"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_TRICK_COUNT, 10, "ACHIEVEMENT_ID_13"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_COINS, 100, "ACHIEVEMENT_ID_14"));
            _trackerInfoList.Add(new TrackerInfo(EType.ET_COINS, 500, "ACHIEVEMENT_ID_15"));
        }

        /// <summary>
        /// Reads the current owned counts once, then sends each owned-item goal's percentage to the
        /// game service. Nothing is reported if the profile, the economy manager or the game
        /// service manager is missing.
        /// </summary>
        public void TestWithLocalProfile()
        {
            PlayerProfile localProfile = ApplicationFactory.GetLocalPlayerProfile();
            VirtualEconomicManager vEconomic = ApplicationFactory.GetVirtualEconomicManager();
            GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
            if (localProfile != null && vEconomic != null && gameServiceManager != null)
            {
                int bikeCount = vEconomic.GetOwnBikeCount();
                int costumeCount = vEconomic.GetOwnCostumeCount();
                // The trick count used here is the owned count plus two. For example, 3 owned
                // tricks gives 5, which is 100% of the 5-trick goal and 50% of the 10-trick goal.
                int trickCount = localProfile.GetOwnTrickCount() + 2;
                int fullUpgradeBikeCount = vEconomic.GetFullUpgradeBikeCount();
                for (int i = 0; i < _trackerInfoList.Count; ++i)
                {
                    TrackerInfo trackerInfo = _trackerInfoList[i];
                    // The m_value > 0 test keeps a zero target from causing a division by zero.
                    // The percentage can go above 100, for example 7 bikes against a target of 5
                    // gives 140%.
                    if (trackerInfo.m_type == EType.ET_BIKE_COUNT && trackerInfo.m_value > 0)
                    {
                        gameServiceManager.ReportAchievement(trackerInfo.m_id, (float)bikeCount / trackerInfo.m_value * 100f);
                    }
                    else if (trackerInfo.m_type == EType.ET_COSTUME_COUNT && trackerInfo.m_value > 0)
                    {
                        gameServiceManager.ReportAchievement(trackerInfo.m_id, (float)costumeCount / trackerInfo.m_value * 100f);
                    }
                    else if (trackerInfo.m_type == EType.ET_TRICK_COUNT && trackerInfo.m_value > 0)
                    {
                        gameServiceManager.ReportAchievement(trackerInfo.m_id, (float)trickCount / trackerInfo.m_value * 100f);
                    }
                    else if (trackerInfo.m_type == EType.ET_BIKE_FULL_UPGRADE && trackerInfo.m_value > 0)
                    {
                        gameServiceManager.ReportAchievement(trackerInfo.m_id, (float)fullUpgradeBikeCount / trackerInfo.m_value * 100f);
                    }
                }
            }
        }

        /// <summary>
        /// Compares one distance against each distance goal. For example, 1500 gives 150%, 50% and
        /// 30% for the 1000, 3000 and 5000 goals, so only the first one is unlocked.
        /// </summary>
        public void TestDistance(float distance)
        {
            for (int i = 0; i < _trackerInfoList.Count; ++i)
            {
                TrackerInfo trackerInfo = _trackerInfoList[i];
                if (trackerInfo.m_type == EType.ET_DISTANCE && trackerInfo.m_value > 0)
                {
                    GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
                    gameServiceManager.ReportAchievement(trackerInfo.m_id, distance / trackerInfo.m_value * 100f);
                }
            }
        }

        /// <summary>
        /// Compares a coin count with the 100 and 500 coin goals. For example, 250 coins gives 250%
        /// and 50%, so only the 100-coin achievement is unlocked.
        /// </summary>
        public void TestCoin(float coinCount)
        {
            for (int i = 0; i < _trackerInfoList.Count; ++i)
            {
                TrackerInfo trackerInfo = _trackerInfoList[i];
                if (trackerInfo.m_type == EType.ET_COINS && trackerInfo.m_value > 0)
                {
                    GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
                    gameServiceManager.ReportAchievement(trackerInfo.m_id, coinCount / trackerInfo.m_value * 100f);
                }
            }
        }

        /// <summary>
        /// Compares one score with each score goal. For example, 600000 gives 600%, 120% and 60%,
        /// which unlocks the 100000 and 500000 goals but not the 1000000 one.
        /// </summary>
        public void TestScore(float score)
        {
            for (int i = 0; i < _trackerInfoList.Count; ++i)
            {
                TrackerInfo trackerInfo = _trackerInfoList[i];
                if (trackerInfo.m_type == EType.ET_SCORE && trackerInfo.m_value > 0)
                {
                    GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
                    gameServiceManager.ReportAchievement(trackerInfo.m_id, score / trackerInfo.m_value * 100f);
                }
            }
        }

    }

}
