/*
 * Holds the progression tables and price formulas: XP thresholds per level, coin prices for stat
 * and bike upgrades, and the value each upgrade level yields. Every member is static, and only
 * CalculateFinalScoreWithBonus reads outside state, taking the local profile's level through
 * ApplicationFactory. Upgrade levels start at 1, and each formula adds a fixed step for every
 * level above that.
 */
using UnityEngine;
using Fenrivel.Trick;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.BikePlayer
{
    public class PlayerProgressionInfo
    {
        public const int TRICK_TIME_BASE = 4;

        private const float TRICK_TIME_INTERVAL = 0.3f;
        private const float HEALTH_UPGRADE_INTERVAL = 5f;

        private const int COINS_COUNT = 1500;
        private const int COINS_BASE_FOR_UPGRADE = 300;
        private const int COINS_MULTIPLY_FOR_UPGRADE = 500;

        private const int SCORE_ITEM_UPGRADE_INTERVAL = 5;

        public const int COIN_ITEM_SCORE = 250;

        private const int SCORE_ITEM_VALUE_BASE = 150;

        public const float ITEM_POWER_UP_DURATION = 5f;
        public const float ITEM_POWER_UP_DURATION_WITH_BROOST = 10f;

        private const float BASE_ENERGY_FOR_PRICE = 91f;
        private const int ENERGY_PRICE_PER_POINT = 75;
        private const int PRICE_PER_XP_BONUS_POINT = 600;
        private const int PRICE_PER_COIN_BONUS_POINT = 1000;
        private const int PRICE_PER_TIRE_BONUS_POINT = 900;
        private const int PRICE_PER_DAMAGE_BONUS_POINT = 250;
        private const int PRICE_PER_TRICK_BONUS_POINT = 100;

        /// <summary>
        /// Gives the XP needed to go from the previous level to this one. AddXP subtracts it and
        /// keeps only the overflow, so these are per-level amounts, not running totals. Levels 2 to
        /// 5 are fixed values; from level 6 on the amount grows by 3000 a level, so level 6 needs
        /// 6000 and level 8 needs 12000.
        /// </summary>
        public static int GetXPRequiredAtLevel(int level)
		{
            int xpToReachLevel = 0;
			switch (level)
			{
				case 2:
                    xpToReachLevel = 900;
					break;
				case 3:
					xpToReachLevel = 1800;
					break;
				case 4:
					xpToReachLevel = 3000;
					break;
				case 5:
					xpToReachLevel = 4200;
					break;
				default:
					xpToReachLevel = 6000 + 3000 * (level - 6);
					break;
			}
            return xpToReachLevel;
		}

        /// <summary>
        /// Prices the step from entry nextLevel-1 to entry nextLevel of the list, so nextLevel must
        /// be at least 1 and below the list length. The energy element of each entry is read as
        /// health, and any other element is taken as the bonus stat. The bonus kind that sets the
        /// price comes from the previous entry, using its last non-energy element.
        /// </summary>
        public static uint GetCoinsRequiredForBikeUpgrade(int nextLevel, ObjectUpgradeInfo[] objectUpgradeInfoList)
        {
            ObjectUpgradeInfo prevObjectUpgradeInfo = objectUpgradeInfoList[nextLevel - 1];
            float prevHealthLevel = 0f;
            float prevDamageLevel = 0f;
            EUpgradeType prevOtherUpgradeKey = EUpgradeType.EUK_INVALID;
            for (int i = 0; i < prevObjectUpgradeInfo.m_objectUpgradeElements.Length; i++)
            {
                ObjectUpgradeElement uprgradeElement = prevObjectUpgradeInfo.m_objectUpgradeElements[i];
                if (uprgradeElement.m_key == EUpgradeType.EUK_ENERGY)
                {
                    prevHealthLevel = uprgradeElement.m_value;
                }
                else
                {
                    prevDamageLevel = uprgradeElement.m_value;
                    prevOtherUpgradeKey = uprgradeElement.m_key;
                }
            }

            float nextHealthLevel = 0f;
            ObjectUpgradeInfo nextObjectUpgradeInfo = objectUpgradeInfoList[nextLevel];
            float nextDamageLevel = 0f;
            for (int i = 0; i < nextObjectUpgradeInfo.m_objectUpgradeElements.Length; i++)
            {
                ObjectUpgradeElement uprgradeElement = nextObjectUpgradeInfo.m_objectUpgradeElements[i];
                if (uprgradeElement.m_key == EUpgradeType.EUK_ENERGY)
                {
                    nextHealthLevel = uprgradeElement.m_value;
                }
                else
                {
                    nextDamageLevel = uprgradeElement.m_value;
                }
            }

            float price = 0f;
            // Each health point above 91 costs 75 times its distance from 91. Going from 90 to 93
            // charges 0 for 91, 75 for 92 and 150 for 93, which is 225 in total.
            for (float healthLevel = prevHealthLevel + 1; healthLevel <= nextHealthLevel; healthLevel += 1f)
            {
                price = price + Mathf.Max(0f, healthLevel - BASE_ENERGY_FOR_PRICE) * ENERGY_PRICE_PER_POINT;
            }

            float upgradePricePerPoint = 0f;
            // A bonus kind with no case here is priced at 0 per point. For example, an XP bonus
            // rising from 2 to 4 adds 2 * 600 = 1200, which brings the example above to 1425. A
            // bonus that drops adds nothing.
            switch (prevOtherUpgradeKey)
            {
                case EUpgradeType.EUK_XP:
                    upgradePricePerPoint = PRICE_PER_XP_BONUS_POINT;
                    break;
                case EUpgradeType.EUK_COIN:
                    upgradePricePerPoint = PRICE_PER_COIN_BONUS_POINT;
                    break;
                case EUpgradeType.EUK_TIRELESS:
                    upgradePricePerPoint = PRICE_PER_TIRE_BONUS_POINT;
                    break;
                case EUpgradeType.EUK_TRICK_TIME:
                    upgradePricePerPoint = PRICE_PER_TRICK_BONUS_POINT;
                    break;
                default: break;
            }
            price += Mathf.Max(nextDamageLevel - prevDamageLevel, 0f) * upgradePricePerPoint;

            return (uint)Mathf.FloorToInt(price);
        }

        /// <summary>
        /// Flat price for stat upgrades: level 2 costs 300 + 500 = 800 and level 3 costs 1300.
        /// Level 1 or below costs 0.
        /// </summary>
        public static int GetCoinsRequiredForUpgradeAtLevel(int level)
        {

            int coinsRequired = 0;
            if (level > 1)
            {
                coinsRequired = COINS_BASE_FOR_UPGRADE + (level - 1) * COINS_MULTIPLY_FOR_UPGRADE;
            }

            return coinsRequired;
        }

        /// <summary>
        /// Level 1 gives 4 and each further level adds 0.3, so level 3 gives 4.6.
        /// </summary>
        public static float GetTrickTimeFromUpgrade(int level)
        {
            return TRICK_TIME_BASE + TRICK_TIME_INTERVAL * (level - 1);
        }
        /// <summary>
        /// Level 1 gives 150 and each further level adds 5, so level 5 gives 170.
        /// </summary>
        public static int GetScoreItemScoreValueFromUpgrade(int level)
        {
            return SCORE_ITEM_VALUE_BASE + SCORE_ITEM_UPGRADE_INTERVAL * (level - 1);
        }

        /// <summary>
        /// Gives 0 at level 1, then 5 per level, so level 3 adds 10.
        /// </summary>
        public static float GetExtraHealthFromUpgrade(int level)
        {
            return (level - 1) * HEALTH_UPGRADE_INTERVAL;
        }

        /// <summary>
        /// Gives one percent per level above the first, so level 11 gives 0.1.
        /// </summary>
        public static float GetLevelBonusRatio(int level)
        {
            return (level - 1f) / 100f;
        }

        /// <summary>
        /// The result is negative when the XP already passes the next threshold; AddXP relies on
        /// this to level up more than once.
        /// </summary>
        public static int GetXPLeftToNextLevel(int currentLevel, int currentXP)
        {
            int xpRequiredToReachNextLevel = GetXPRequiredAtLevel(currentLevel + 1);
            return xpRequiredToReachNextLevel - currentXP;
        }

        /// <summary>
        /// The bonus is floored before it is added: a base of 1000 at profile level 11 gives 1000 +
        /// floor(100) = 1100.
        /// </summary>
        public static int CalculateFinalScoreWithBonus(int baseScore)
        {
            PlayerProfile localProfile = ApplicationFactory.GetLocalPlayerProfile();
            return baseScore + Mathf.FloorToInt(baseScore * GetLevelBonusRatio(localProfile.m_currentLevel));
        }

        /// <summary>
        /// Going from level 3 to level 5 gives 2 diamonds, 3000 coins, and the new level's ratio of
        /// 0.04.
        /// </summary>
        public static void GetLevelUpReward(int prevLevel, int nextLevel, out int diamondCount, out int coinsCount, out float levelBonusRatio)
        {
            int levelDifference = nextLevel - prevLevel;
            diamondCount = levelDifference;
            coinsCount = levelDifference * COINS_COUNT;
            levelBonusRatio = GetLevelBonusRatio(nextLevel);

        }

    }
}
