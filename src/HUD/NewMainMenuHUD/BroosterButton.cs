/*
 * Booster button that shows whether a booster is selected, its price or a reward tag, and its
 * icon. SetBroosterInfo picks the look from the HUD type: USE and REWARD look selected, and any
 * other type looks unselected.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
    using UnityEngine;
    using Fenrivel.Brooster;
    using Fenrivel.IGP.VirtualEconomic;
    using Fenrivel.GameLocalization;

    public class BroosterButton : MonoBehaviour        
    {
        [SerializeField]
        private UILabel _countLabel;

        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UISprite _useSprite;

        [SerializeField]
        private UISprite _itemSprite;
        
        [SerializeField]
        private UISprite _buttonSprite;

        /// <summary>
        /// Sprite names for the unselected and selected button states.
        /// </summary>
        private string BUTTON_BOOST_NORMAL_NAME = "button_boost_normal";

        private string BUTTON_BOOST_SELECTED_NAME = "button_boost_select";
        
        private void Start()
        {
        }

        public void SetBroosterInfo(BroosterInfo info, EBroostInfoHUDType hudType)
        {
            if (hudType == EBroostInfoHUDType.USE || hudType == EBroostInfoHUDType.REWARD)
            {
                _useSprite.alpha = 1.0f;
                _countLabel.text = "1";
                _buttonSprite.spriteName = BUTTON_BOOST_SELECTED_NAME;
            }
            else
            {
                _useSprite.alpha = 0.5f;
                _countLabel.text = "0";
                _buttonSprite.spriteName = BUTTON_BOOST_NORMAL_NAME;
            }

            // REWARD looks selected, like USE, but shows the localized "Reward" text in place of a
            // price.
            if (hudType == EBroostInfoHUDType.REWARD)
            {
                _priceLabel.text = GameLocalizationManager.GetTranslateText("Reward");
            }
            else
            {
                // The "#" format turns a price of zero into an empty label.
                _priceLabel.text = VirtualEconomicManager.GetNutsPrice(info.m_priceTier).ToString("#");
            }

            _itemSprite.spriteName = info.m_iconSpriteName;
        }
    }
}
