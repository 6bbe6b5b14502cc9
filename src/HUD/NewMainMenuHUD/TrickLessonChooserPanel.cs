/*
 * Lets the player choose a basic lesson priced in m_nutCoin or an advanced lesson priced in
 * m_wrenchCoin. It checks the balance before switching to the learn panel for that rank. The
 * prices are constants, shown on the labels at Start and passed on to the learn panel, which
 * charges only after the player confirms a card. SetINewMainMenu must run before any click,
 * because it also hands the menu to the learn panel.
 */
using UnityEngine;
using System;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.Trick;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class TrickLessonChooserPanel : MonoBehaviour
    {
        /// <summary>
        /// The basic lesson costs 5000 m_nutCoin and the advanced lesson costs 10 m_wrenchCoin;
        /// analytics reports the latter as diamonds.
        /// </summary>
        private const uint _basicCoinPrice = 5000;
        private const uint _advanceDiamondPrice = 10;

        [SerializeField]
        private ButtonCallBack _basicLessonButtonCallback;

        [SerializeField]
        private ButtonCallBack _advanceLessonButtonCallback;

        [SerializeField]
        private ButtonCallBack _backButtonCallback;

        [SerializeField]
        private UILabel _basicPriceLabel;

        [SerializeField]
        private UILabel _advancePriceLabel;

        [SerializeField]
        private TrickLessonLearnPanel _lessonLearnPanel;

        [SerializeField]
        private NotEnoughCoinsPopUp _notEnoughCoinPopup;

        private INewMainMenu _newMainMenu;

        void Start()
        {
            _basicLessonButtonCallback.m_OnClick += new Action(OnBasicLessonClick);
            _advanceLessonButtonCallback.m_OnClick += new Action(OnAdvanceLessonClick);
            _backButtonCallback.m_OnClick += new Action(OnBackButtonClick);
            _basicPriceLabel.text = _basicCoinPrice.ToString();
            _advancePriceLabel.text = _advanceDiamondPrice.ToString();
        }

        public void SetINewMainMenu(INewMainMenu newMainMenu)
        {
            _newMainMenu = newMainMenu;
            // The learn panel uses the same menu for state changes, popups and not-enough-funds
            // messages.
            _lessonLearnPanel.SetINewMainMenu(_newMainMenu);
        }

        public void SetVisible(bool show, GameObject parentObject)
        {
            // Activating the panel runs Start on first use, which wires the buttons and fills the
            // price labels.
            gameObject.SetActive(true);

            GA.API.Design.NewEvent("Open:TrickShop:Chooser");
        }

        void OnBackButtonClick()
        {
            _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP);
        }

        void OnBasicLessonClick()
        {

            Fenrivel.BikePlayer.Profile.PlayerProfile profile = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();
            // If there is no profile, the click does nothing.
            if (profile != null)
            {
                // The balance is only checked here. The coins are spent in the learn panel after
                // confirmation, where the balance is checked again.
                if (profile.m_nutCoin >= _basicCoinPrice)
                {
                    GA.API.Design.NewEvent("Open:TrickShop:BasicLesson:Yes");
                    // The basic lesson passes the coin price and 0 diamonds, so only coins can be
                    // charged.
                    _lessonLearnPanel.SetVisible(true, this.gameObject, ETrickRank.BASIC, _basicCoinPrice, 0);
                    _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_LEARN_CARD);

                }
                else
                {
                    GA.API.Design.NewEvent("Open:TrickShop:BasicLesson:NoCoins");
                    _newMainMenu.OnNotEnoughCoins();
                }
            }
        }

        void OnAdvanceLessonClick()
        {
            Fenrivel.BikePlayer.Profile.PlayerProfile profile = Fenrivel.Factory.ApplicationFactory.GetLocalPlayerProfile();
            if (profile != null)
            {
                if (profile.m_wrenchCoin >= _advanceDiamondPrice)
                {
                    GA.API.Design.NewEvent("Open:TrickShop:AdvanceLesson:Yes");
                    // Mirrors the basic path with the prices swapped: 0 coins and 10 m_wrenchCoin.
                    _lessonLearnPanel.SetVisible(true, this.gameObject, ETrickRank.ADVANCE, 0, _advanceDiamondPrice);
                    _newMainMenu.ChangeState(ENewMainMenuState.TRICKSHOP_LEARN_CARD);
                }
                else
                {
                    GA.API.Design.NewEvent("Open:TrickShop:AdvanceLesson:NoDiamonds");
                    _newMainMenu.OnNotEnoughDiamonds();
                }
            }
        }
    }
}
