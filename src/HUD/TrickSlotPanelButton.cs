/*
 * Fills one trick entry from a GesturePattern: its icon as the texture, and its name and
 * description key each passed through localization.
 */
using Fenrivel.GameLocalization;
using UnityEngine;



namespace Fenrivel.HUD
{
   public class TrickSlotPanelButton : MonoBehaviour
   {
      [SerializeField]
      private UITexture _iconTexture = null;
      [SerializeField]
      private UILabel _nameLabel = null;
      [SerializeField]
      private UILabel _descriptionLabel = null;

      public void SetTrickInfo(GesturePattern pattern)
      {
         _iconTexture.mainTexture = pattern.m_icon;
         _nameLabel.text = GameLocalizationManager.GetTranslateText(pattern.name);
         _descriptionLabel.text = GameLocalizationManager.GetTranslateText(pattern._descriptionKey);
      }
   }
}
