/*
 * Shows the player's hearts on the main menu. Each frame it refills hearts once the timer has run
 * out, redraws five light sprites when the count changes, and sets a label to either the count or
 * the time until the next heart. The plus button fires m_onOpenHeartShop, which NewMainMenuHUD
 * subscribes to.
 */
using System;
using UnityEngine;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.GameLocalization;
namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuHeartBar : MonoBehaviour
    {
        #region Variables
        private PlayerProfile _playerProfile;

        [SerializeField] private UILabel _nextHeartTimeLeft;

        [SerializeField] private GameObject _nextHeartInfoGameObject;

        [SerializeField] private ButtonCallBack _plusButton;

        [SerializeField] public Action m_onOpenHeartShop;

        [SerializeField] private UISprite[] _countLightList;

        /// <summary>
        /// -1 never matches a real count, so the first Update always draws the lights.
        /// </summary>
        private int _prevCountHeart = -1;
        #endregion
        #region Monobehaviour
        private void Start()
        {
            _playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            _plusButton.m_OnClick += OnPlusClick;
        }

        private void Update()
        {
            TimeSpan timeSpan = _playerProfile.m_timeLeftTillNextHeart;
            if (!_playerProfile.IsHeartAtMax() && timeSpan.TotalSeconds <= 0)
            {
                _playerProfile.RefillHearts();
            }

            if (_prevCountHeart != _playerProfile.m_heartCount)
            {
                _prevCountHeart = _playerProfile.m_heartCount;
                // Always walks five lights, so _countLightList needs at least five entries. With a
                // count of 3, lights 0–2 are on and 3–4 are off.
                for (int i = 0; i < 5; i++)
                {
                    if (i < _playerProfile.m_heartCount)
                    {
                        _countLightList[i].spriteName = "light_on";
                    }
                    else
                    {
                        _countLightList[i].spriteName = "light_off";
                    }
                }
            }
            //Check is heart at max?
            if (_playerProfile.IsHeartAtMax())
            {
                _nextHeartTimeLeft.text = String.Format(GameLocalizationManager.GetTranslateText("ProteinBarAmount"), _playerProfile.m_heartCount);
            }
            else
            {
                // Only the Minutes and Seconds parts of the remaining time are shown.
                _nextHeartTimeLeft.text = String.Format(GameLocalizationManager.GetTranslateText("NextProteinBarTime"), timeSpan.Minutes, timeSpan.Seconds);
            }
        }
        #endregion
        #region Event Outside
        private void OnPlusClick()
        {
            m_onOpenHeartShop();
        }
        #endregion
    }
}
