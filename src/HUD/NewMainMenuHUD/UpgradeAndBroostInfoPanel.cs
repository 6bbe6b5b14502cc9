/*
 * Drives one info panel that is refilled in one of three modes: a free-boost ad offer, a booster
 * with its price or reward state, or an upgrade showing the next level. Each setter turns the
 * price block, level label, descriptions and action button on or off. It fills the labels from
 * localization keys and sets the icon sprite, so the panel shows only what the last setter
 * configured. The action button is shared by all modes, so handlers attached through
 * AddButtonPressedListener fire whichever mode is showing.
 */
using Fenrivel.BikePlayer;
using Fenrivel.Brooster;
using Fenrivel.GameLocalization;
using Fenrivel.IGP.VirtualEconomic;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
   public class UpgradeAndBroostInfoPanel : MonoBehaviour
   {
      [SerializeField]
      private UILabel _itemName;
      [SerializeField]
      private UILabel _priceLabel;
      [SerializeField]
      private GameObject _priceHUD;
      [SerializeField]
      private UILabel _descUnderItemName;
      [SerializeField]
      private UILabel _descUpper;
      [SerializeField]
      private UILabel _descLower;
      [SerializeField]
      private UILabel _levelLabel;
      [SerializeField]
      private UISprite _nextItemSprite;
      [SerializeField]
      private ButtonCallBack _buttonCallBack;
      [SerializeField]
      private string _adIconSpriteName;
      [SerializeField]
      private UIButton _uiButton;
      /// <summary>
      /// Local scales for the button's caption: normal for regular captions, small for the
      /// unavailable-ad caption.
      /// </summary>
      [SerializeField]
      private Vector3 _normalButtonTextSize = new Vector3(48, 48, 1);
      [SerializeField]
      private Vector3 _smallButtonTextSize = new Vector3(32, 32, 1);

      void Start()
      {

      }

      /// <summary>
      /// Handlers accumulate with +=, so adding the same callback twice makes it run twice per
      /// click.
      /// </summary>
      public void AddButtonPressedListener(System.Action callback)
      {
         _buttonCallBack.m_OnClick += callback;
      }

      /// <summary>
      /// Hides the price, the level and the line under the name. The button stays visible but is
      /// disabled when no ad is available, with its caption swapped and shrunk.
      /// </summary>
      public void SetWatchAdInfo(bool isAdAvailable)
      {
         _priceHUD.SetActive(false);
         _levelLabel.gameObject.SetActive(false);
         _descLower.gameObject.SetActive(true);
         _descUnderItemName.gameObject.SetActive(false);

         _itemName.text = GameLocalizationManager.GetTranslateText("FreeBoost");
         _descUpper.text = GameLocalizationManager.GetTranslateText("FreeBoostDescUp");
         _descLower.text = GameLocalizationManager.GetTranslateText("FreeBoostDescDown");
         _buttonCallBack.gameObject.SetActive(true);
         // Takes the first UILabel found under the button as its caption; this method assumes one
         // exists.
         UILabel buttonLabel = _buttonCallBack.GetComponentInChildren(typeof(UILabel)) as UILabel;
         if (isAdAvailable)
         {
            buttonLabel.text = GameLocalizationManager.GetTranslateText("WatchAd");
            buttonLabel.cachedTransform.localScale = _normalButtonTextSize;

            _uiButton.isEnabled = true;
         }
         else
         {
            buttonLabel.text = GameLocalizationManager.GetTranslateText("WatchAdColonyDisable");
            buttonLabel.cachedTransform.localScale = _smallButtonTextSize;

            _uiButton.isEnabled = false;
         }

         _nextItemSprite.spriteName = _adIconSpriteName;
      }

      /// <summary>
      /// REWARD shows the booster as free, with no price and no button; every other type shows the
      /// nuts price for the booster's tier and the action button.
      /// </summary>
      public void SetBroosterInfo(BroosterInfo info, EBroostInfoHUDType hudType)
      {
         _levelLabel.gameObject.SetActive(false);


         if (hudType != EBroostInfoHUDType.REWARD)
         {
            _priceHUD.SetActive(true);
            uint priceValue = VirtualEconomicManager.GetNutsPrice(info.m_priceTier);
            // The "#" format prints digits only, so a price of 1200 shows as 1200 and a price of 0
            // shows as an empty label.
            _priceLabel.text = priceValue.ToString("#");
            _descUnderItemName.gameObject.SetActive(false);
         }
         else
         {
            _priceHUD.SetActive(false);
            _descUnderItemName.gameObject.SetActive(true);
            _descUnderItemName.text = GameLocalizationManager.GetTranslateText("FreeBoost");
         }

         _nextItemSprite.spriteName = info.m_iconSpriteName;
         _itemName.text = GameLocalizationManager.GetTranslateText(info.m_broosterName);
         _descUpper.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey1);

         // Only an exactly empty key hides the lower line; a null key is not equal to string.Empty
         // and takes the translate branch.
         if (info.m_descriptionKey2 == string.Empty)
         {
            _descLower.gameObject.SetActive(false);
         }
         else
         {
            _descLower.gameObject.SetActive(true);
            _descLower.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey2);
         }

         if (hudType != EBroostInfoHUDType.REWARD)
         {
            _buttonCallBack.gameObject.SetActive(true);

            UILabel buttonLabel = _buttonCallBack.GetComponentInChildren(typeof(UILabel)) as UILabel;
            // A missing caption label is tolerated here: the button is still shown, but its
            // caption and enabled state stay as they were.
            if (buttonLabel != null)
            {
               string textKey = string.Empty;
               // Types other than USE and NOT_USE that reach this point pass an empty key to the
               // translator.
               if (hudType == EBroostInfoHUDType.USE)
               {
                  textKey = "Use";
               }
               else if (hudType == EBroostInfoHUDType.NOT_USE)
               {
                  textKey = "Unuse";
               }
               else
               {
                  textKey = string.Empty;
               }

               buttonLabel.text = GameLocalizationManager.GetTranslateText(textKey);
               buttonLabel.cachedTransform.localScale = _normalButtonTextSize;

               _uiButton.isEnabled = true;
            }
         }
         else
         {
            _buttonCallBack.gameObject.SetActive(false);
         }

      }

      /// <summary>
      /// The level argument is the current level, and everything shown is for level + 1. With level
      /// 2, the price is the coin cost at level 3, the label formats 3 and the name gets 3
      /// appended. level must be at least 0 and the icon array non-empty.
      /// </summary>
      public void SetUpgradeAndBroosterInfo(UpgradeAndBroostInfo info, int level)
      {
         _levelLabel.gameObject.SetActive(true);
         _descUnderItemName.gameObject.SetActive(false);
         _priceHUD.SetActive(true);
         

         int upgradePrice = PlayerProgressionInfo.GetCoinsRequiredForUpgradeAtLevel(level + 1);
         _priceLabel.text = upgradePrice.ToString("#");
         // The icon of level + 1 is at index level; past the array length the last icon is reused,
         // e.g. 3 icons at level 5 uses index 2.
         if (level + 1 <= info.m_iconSpriteNames.Length)
         {
            _nextItemSprite.spriteName = info.m_iconSpriteNames[level];
         }
         else
         {
            _nextItemSprite.spriteName = info.m_iconSpriteNames[info.m_iconSpriteNames.Length - 1];
         }

         _levelLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), level + 1);
         _itemName.text = GameLocalizationManager.GetTranslateText(info.m_keyItemName);
         _itemName.text += (level + 1);

         _descUpper.text = GameLocalizationManager.GetTranslateText(info.m_descriptionKey);
         // EUT_NONE matches no case, so the lower description keeps the visibility and text left
         // by the previous setter.
         switch (info.m_upgradeType)
         {
            case UpgradeAndBroostInfo.EUpgradeType.EUT_ENERGY:
               _descLower.gameObject.SetActive(true);
               _descLower.text = PlayerProgressionInfo.GetExtraHealthFromUpgrade(level + 1).ToString("#");
               break;
            case UpgradeAndBroostInfo.EUpgradeType.EUT_TRICK_TIME:
               _descLower.gameObject.SetActive(true);
               // "F2" gives two decimals, so a trick time of 1.5 shows as 1.50.
               _descLower.text = PlayerProgressionInfo.GetTrickTimeFromUpgrade(level + 1).ToString("F2");
               break;
            case UpgradeAndBroostInfo.EUpgradeType.EUT_SCORE:
               _descLower.gameObject.SetActive(false);
               break;
         }

         _buttonCallBack.gameObject.SetActive(true);

         UILabel buttonLabel = _buttonCallBack.GetComponentInChildren(typeof(UILabel)) as UILabel;
         buttonLabel.text = GameLocalizationManager.GetTranslateText("Upgrade");
         buttonLabel.cachedTransform.localScale = _normalButtonTextSize;

         _uiButton.isEnabled = true;
      }
   }
}
