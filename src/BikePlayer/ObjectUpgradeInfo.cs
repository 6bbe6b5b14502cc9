/*
 * A serializable list of upgrade type and value pairs, with a helper that turns one pair into
 * display text through the localization manager.
 */
using UnityEngine;
using Fenrivel.UI;
using Fenrivel;
using Fenrivel.GameLocalization;

namespace Fenrivel.BikePlayer
{
    [System.Serializable]
    public class ObjectUpgradeElement
    {
        /// <summary>
        /// The upgrade kind, which GetUpgradeString maps to a localization key.
        /// </summary>
        public EUpgradeType m_key;
        public float m_value;
    }

    [System.Serializable]
    public class ObjectUpgradeInfo
    {
        public ObjectUpgradeElement[] m_objectUpgradeElements;

        /// <summary>
        /// Each known type fetches its localized format string and fills in the value with
        /// string.Format; any other type returns the translation for None and ignores the value.
        /// </summary>
        public static string GetUpgradeString(EUpgradeType upgradeType, float value)
        {
            switch (upgradeType)
            {
                case EUpgradeType.EUK_ENERGY:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialEnergy"), value);
                case EUpgradeType.EUK_COIN:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialCoin"), value);
                case EUpgradeType.EUK_XP:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialXP"), value);
                case EUpgradeType.EUK_TIRELESS:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialTire"), value);
                case EUpgradeType.EUK_TRICK_TIME:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialTrick"), value);
                case EUpgradeType.EUK_DAMAGE_REDUCTION:
                    return string.Format(GameLocalizationManager.GetTranslateText("SpecialDamageReduction"), value);
                default:
                    return GameLocalizationManager.GetTranslateText("None");
            }
        }
    }
}
