/*
 * Popup that opens the platform game service's achievement or leaderboard screen. Each of its
 * three buttons hides the popup; the achievement and leaderboard buttons then ask the game service
 * manager from ApplicationFactory to open the matching screen.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
    using UnityEngine;
    using Fenrivel.GameService;
    using Fenrivel.Factory;

    public class GameCenterPopUp : Popup
    {
        [SerializeField]
        private ButtonCallBack _backButtonCallback;

        [SerializeField]
        private ButtonCallBack _achievementButtonCallback;

        [SerializeField]
        private ButtonCallBack _leaderboardButtonCallback;

        /// <summary>
        /// Hooks m_OnClick rather than m_OnPress, so each handler runs once per click and takes no
        /// press flag.
        /// </summary>
        protected override void OnInitialize()
        {
            _backButtonCallback.m_OnClick += OnBackButtonClicked;
            _achievementButtonCallback.m_OnClick += OnAchievemntButtonClicked;
            _leaderboardButtonCallback.m_OnClick += OnLeaderboardButtonClicked;
        }

        /// <summary>
        /// Nothing to configure; any arguments are ignored.
        /// </summary>
        public override void Setting(params object[] setting)
        {
        }

        private void OnBackButtonClicked()
        {
            Hide();
        }

        private void OnLeaderboardButtonClicked()
        {
            Hide();
            GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
            gameServiceManager.OpenLeaderboard();
        }

        private void OnAchievemntButtonClicked()
        {
            Hide();
            GameServiceManager gameServiceManager = ApplicationFactory.GetGameServiceManager();
            gameServiceManager.OpenAchievement();
        }
    }
}
