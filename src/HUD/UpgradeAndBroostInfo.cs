/*
 * Asset data for one upgrade: the type picks the lower description, the icon names run per level,
 * and both keys are localization keys.
 */
using Fenrivel.Brooster;
using UnityEngine;

namespace Fenrivel.HUD
{
   public class UpgradeAndBroostInfo : ScriptableObject
   {
      public enum EUpgradeType
      {
         EUT_NONE,
         EUT_ENERGY,
         EUT_SCORE,
         EUT_TRICK_TIME
      }

      public EUpgradeType m_upgradeType;
      public string m_keyItemName;
      public string[] m_iconSpriteNames;
      public string m_descriptionKey;
   }
}
