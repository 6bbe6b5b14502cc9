/*
 * Configures one day cell of the daily bonus calendar. SetDayType first hides the count, the
 * target label, its background and the light animation. It then re-enables the parts each day type
 * uses and picks the item sprite. Finally it resizes the sprite to its native pixel size and
 * restores its earlier on-screen height.
 */
using UnityEngine;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD.DailyBonus
{
    public class DailyDayPanel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _dayNumberLabel;

        [SerializeField]
        private UILabel _itemCount;

        [SerializeField]
        private UISprite _itemSprite;

        [SerializeField]
        private UILabel _targetDayLabel;

        [SerializeField]
        private UISprite _targetDayBG;

        [SerializeField]
        private UISprite _lightAnimSprite;

        public enum EDayType
        {
            EDT_PAST,
            EDT_TODAY,
            EDT_TOMORROW,
            EDT_FUTURE,
        }

        /// <summary>
        /// Only EDT_TODAY looks at this value: EBT_DIAMOND selects the diamond sprite, and every
        /// other value, including EBT_CHECK and EBT_UNKNOWN, falls to the coin sprite.
        /// </summary>
        public enum EBonusType
        {
            EBT_DIAMOND,
            EBT_COINS,
            EBT_CHECK, //Nothing to show
            EBT_UNKNOWN
        }
        
        void Start()
        {
        }

        void Update()
        {
        }

        

        /// <summary>
        /// count is shown only for EDT_TODAY, and day is passed as the first format argument of the
        /// translated Day text.
        /// </summary>
        public void SetDayType( EDayType dayType, EBonusType bonusType, int day, int count = 0)
        {
            _itemCount.gameObject.SetActive(false);
            _dayNumberLabel.text = string.Format(GameLocalizationManager.GetTranslateText("Day"), day);
            _targetDayLabel.gameObject.SetActive(false);
            _targetDayBG.gameObject.SetActive(false);
            _lightAnimSprite.gameObject.SetActive(false);
            switch(dayType)
            {
                case EDayType.EDT_PAST:
                    _itemSprite.spriteName = "check_icon";
                    break;
                case EDayType.EDT_TODAY:
                    _targetDayLabel.text = GameLocalizationManager.GetTranslateText("Today");
                    if (bonusType == EBonusType.EBT_DIAMOND) // Diamond
                    {
                        _itemSprite.spriteName = "diamond_pack1";
                    }
                    else // Coin
                    {
                        _itemSprite.spriteName = "coin_pack1";
                    }
                    _lightAnimSprite.gameObject.SetActive(true);
                    _targetDayLabel.gameObject.SetActive(true);
                    _targetDayBG.gameObject.SetActive(true);
                    _itemCount.gameObject.SetActive(true);
                    _itemCount.text = count.ToString();
                    break;
                case EDayType.EDT_TOMORROW:
                    _itemSprite.spriteName = "item_bonus_icon";
                    _targetDayLabel.gameObject.SetActive(true);
                    _targetDayBG.gameObject.SetActive(true);
                    _targetDayLabel.text = GameLocalizationManager.GetTranslateText("Tomorrow");
                    break;
                case EDayType.EDT_FUTURE:
                    _itemSprite.spriteName = "item_bonus_icon";
                    break;
            }

            // MakePixelPerfect changes the local scale to the sprite's native size, so the old
            // height is saved and the new scale is multiplied by their ratio. For example, an old
            // y of 2 and a pixel-perfect y of 4 give an offset of 0.5, which brings y back to 2
            // while x and z keep the native proportions.
            Vector3 oldscale = _itemSprite.transform.localScale;
            _itemSprite.MakePixelPerfect();
            float scaleOffset = oldscale.y / _itemSprite.transform.localScale.y;
            _itemSprite.transform.localScale *= scaleOffset;
        }
    }
}
