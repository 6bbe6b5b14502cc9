/*
 * Confirmation popup for learning a trick. It shows a card back that matches the trick rank and
 * reports Yes or No through m_confirmCallback, hiding itself first.
 */
using UnityEngine;
using System;
using Fenrivel.Trick;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.GameService;

namespace Fenrivel.HUD.NewMainMenuHUD 
{
    public class TrickLearnConfirmPopup : Popup
    {
        [SerializeField]
        private UISprite _advanceBackCard;

        [SerializeField]
        private UISprite _basicBackCard;

        [SerializeField]
        private ButtonCallBack _noButtonCallback;

        [SerializeField]
        private ButtonCallBack _yesButtonCallback;

        public Action<bool> m_confirmCallback;

        /// <summary>
        /// The buttons are wired once at initialization, and the basic back card is shown by
        /// default until Setting chooses one.
        /// </summary>
        protected override void OnInitialize()
        {
            _noButtonCallback.m_OnClick += new Action(OnNoButtonPress);
            _yesButtonCallback.m_OnClick += new Action(OnYesButtonPress);

            _advanceBackCard.gameObject.SetActive(false);
            _basicBackCard.gameObject.SetActive(true);
        }

        public override void Setting(params object[] setting)
        {
            // setting[0] holds the rank as an integer value. FREE shares the basic card, and any
            // other rank besides ADVANCE hides both cards.
            ETrickRank rank = (ETrickRank) ((int)setting[0]);

            _advanceBackCard.gameObject.SetActive(rank == ETrickRank.ADVANCE);
            _basicBackCard.gameObject.SetActive(rank == ETrickRank.BASIC || rank == ETrickRank.FREE);
        }

        void OnYesButtonPress()
        {
            // The popup is hidden before the callback runs.
            Hide();
            m_confirmCallback(true);
        }

        /// <summary>
        /// Public so that escape handling elsewhere can cancel the same way the No button does.
        /// </summary>
        public void OnNoButtonPress()
        {

            Hide();
            m_confirmCallback(false);
        }
    }
}
