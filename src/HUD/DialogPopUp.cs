/*
 * A popup that hides itself when its close button is clicked. Start subscribes that button's click
 * to Hide, and OnInitialize only defers to the base class.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public class DialogPopUp : Popup
    {
        [SerializeField]
        private ButtonCallBack _closePopUpButtonCallBack;

        protected override void Start()
        {
            _closePopUpButtonCallBack.m_OnClick += OnCloseButtonClick;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        private void OnCloseButtonClick()
        {
            Hide();
        }
    }
}
