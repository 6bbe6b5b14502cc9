/*
 * Popup that shows a login bonus, built by Setting from a bonus type string and a dictionary of
 * string keys to integer amounts. For the daily type it reads the streak count, picks the today
 * cell, marks earlier cells as past, the next cell as tomorrow and the rest as future, and shows
 * the coin or diamond prize. For the firstLogin type it shows both amounts and marks the first
 * cell as the next bonus day. The OK button, wired up in OnInitialize, hides the popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.HUD.DailyBonus;
using Fenrivel.GameLocalization;

namespace Fenrivel.HUD
{
    public class DailyBonusPopup : Popup
    {
        [SerializeField]
        private ButtonCallBack _okButtonCallback;

        [SerializeField]
        private UILabel _bonusTitleLabel;

        [SerializeField]
        private UILabel _prizeItemGotLabel;

        [SerializeField]
        private UISprite _prizeGotSprite;

        [SerializeField]
        private UILabel _congratLabel;

        [SerializeField]
        private DailyDayPanel[] _dailyDayPanelList; 

        public DailyBonusPopup()
            : base()
        {
            
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _okButtonCallback.m_OnClick += OnOkButtonClick;
        }

        /// <summary>
        /// setting[0] must be a string and setting[1] a Dictionary&lt;string,int&gt;; otherwise the
        /// casts throw InvalidCastException, and a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public override void Setting(params object[] setting)
        {
            base.Setting(setting);
            string loginBonusType = (string)setting[0];
            var dictinfo = (System.Collections.Generic.Dictionary<string, int>)setting[1];

            // A missing count key counts as day one.
            int dayCount = 1;
            if (dictinfo.ContainsKey("count"))
            {
                dayCount = dictinfo["count"];
            }

            // Caps the day at five, so a longer streak keeps showing the fifth cell as today. For
            // example, count 7 gives 5, so with five cells, cells 1 to 4 show as past and cell 5
            // as today.
            dayCount = Mathf.Min(dayCount, 5);

            // Daily Bonus
            if (loginBonusType == "daily")
            {
                _bonusTitleLabel.text = GameLocalizationManager.GetTranslateText("DailyBonus");
                // Cells are classified by index against dayCount: with dayCount 3, index 2 is
                // today, index 3 is tomorrow, indexes 0 and 1 are past, and 4 and above are
                // future.
                for (int i = 0; i < _dailyDayPanelList.Length; ++i)
                {
                    if (i == dayCount - 1)  // check = Today
                    {
                        // Coins win when both keys are present. With neither key, the today cell
                        // is not set up and the prize sprite and text keep their previous values.
                        if (dictinfo.ContainsKey("coins")) // Give Coins
                        {
                            _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_TODAY, DailyDayPanel.EBonusType.EBT_COINS, i + 1, dictinfo["coins"]);
                            _prizeGotSprite.spriteName = "coin_pack1";
                            _prizeItemGotLabel.text = string.Format(GameLocalizationManager.GetTranslateText("PrizeCoinCongrat"), dictinfo["coins"]);
                        }
                        else if (dictinfo.ContainsKey("diamonds")) // Give Diamonds
                        {
                            _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_TODAY, DailyDayPanel.EBonusType.EBT_DIAMOND, i + 1, dictinfo["diamonds"]);
                            _prizeGotSprite.spriteName = "diamond_pack1";
                            _prizeItemGotLabel.text = string.Format(GameLocalizationManager.GetTranslateText("PrizeGemCongrat"), dictinfo["diamonds"]);
                        }

                        // Same size-keeping rescale as in DailyDayPanel, but based on the x scale:
                        // the width before MakePixelPerfect divided by the width after gives the
                        // factor that restores the old on-screen width.
                        float scaleOffset = _prizeGotSprite.transform.localScale.x;
                        _prizeGotSprite.MakePixelPerfect();
                        scaleOffset = scaleOffset / _prizeGotSprite.transform.localScale.x;
                        _prizeGotSprite.transform.localScale *= scaleOffset;
                    }
                    else if (i == dayCount) // check - 1 = Tomorrow
                    {
                        _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_TOMORROW, DailyDayPanel.EBonusType.EBT_UNKNOWN, i + 1);
                    }
                    else if (i < dayCount - 1) // other day before = past
                    {
                        _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_PAST, DailyDayPanel.EBonusType.EBT_CHECK, i + 1);
                    }
                    else
                    {
                        _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_FUTURE, DailyDayPanel.EBonusType.EBT_UNKNOWN, i + 1);
                    }
                }
            }
            else if (loginBonusType == "firstLogin")
            {
                _bonusTitleLabel.text = GameLocalizationManager.GetTranslateText("FirstLoginBonus");
                _prizeGotSprite.spriteName = "diamond_coin";
                // Both the diamonds and coins keys are required here; the Dictionary indexer
                // throws KeyNotFoundException if either is missing.
                _prizeItemGotLabel.text = string.Format(GameLocalizationManager.GetTranslateText("FirstLoginBonusInfo"), dictinfo["diamonds"], dictinfo["coins"]);
                _prizeGotSprite.MakePixelPerfect();
                for (int i = 0; i < _dailyDayPanelList.Length; ++i)
                {
                    if (i == 0)  // first day is shown as the next bonus day
                    {
                        _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_TOMORROW, DailyDayPanel.EBonusType.EBT_UNKNOWN, i + 1);
                    }
                    else // other day = future
                    {
                        _dailyDayPanelList[i].SetDayType(DailyDayPanel.EDayType.EDT_FUTURE, DailyDayPanel.EBonusType.EBT_UNKNOWN, i + 1);
                    }
                }
                float scaleOffset = _prizeGotSprite.transform.localScale.x;
                _prizeGotSprite.MakePixelPerfect();
                scaleOffset = scaleOffset / _prizeGotSprite.transform.localScale.x;
                _prizeGotSprite.transform.localScale *= scaleOffset;
            }
        }

        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
        }

        private void OnOkButtonClick()
        {
            Hide();
        }
    }
}
