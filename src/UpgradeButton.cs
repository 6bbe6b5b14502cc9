/*
 * Shows an upgrade's icon and level on a button.
 */
using UnityEngine;
using Fenrivel.HUD;
using Fenrivel.HUD.NewMainMenuHUD;
using Fenrivel.GameLocalization;

public class UpgradeButton : MonoBehaviour
{
   public enum EUpgradeType
   {
      EUT_SCORE,
      EUT_TIME,
      EUR_ENERGY
   }

   [SerializeField]
   private UILabel _levelLabel;
   [SerializeField]
   private UISprite _itemSprite;

	void Start ()
   {
	
	}

   /// <summary>
   /// Here level is the level itself and picks icon level - 1, clamped to the last icon: 4 icons at
   /// level 6 use index 3. level must be at least 1. Given n, it shows the icon the info panel
   /// shows when given n - 1.
   /// </summary>
   public void SetUpgradeAndBroosterInfo(UpgradeAndBroostInfo info, int level)
   {
      int idx = level - 1;
      if(idx >= info.m_iconSpriteNames.Length)
      {
         idx = info.m_iconSpriteNames.Length - 1;
      }
      _itemSprite.spriteName = info.m_iconSpriteNames[idx];
      _levelLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), level);
   }
}
