/*
 * Names the application's scenes as string constants and answers whether a given name is one of
 * them.
 */
using System.Collections.Generic;

namespace Fenrivel.Scene
{
	public static class SceneCollection
	{
		/// <summary>
		/// Filled by the static constructor, which runs after the static field initializers above,
		/// so every name is set before it is added.
		/// </summary>
		static readonly HashSet<string> _scenes;
		public static readonly string IAPScene = "IAPScene";
        public static readonly string GameScene = "Game";
        public static readonly string CustomizationScene = "CustomizationScene";
        public static readonly string GameMainMenuScene = "GameMainMenu";
		public static readonly string SlotScene = "SlotScene";
        /// <summary>
        /// Same text as IAPScene, so adding both leaves one entry in the set.
        /// </summary>
        public static readonly string ShopScene = "IAPScene";
		public static readonly string SplashScene = "SplashScene";

        public static readonly string FriendScene = "FriendScene";

        public static readonly string ChoosingControlScene = "ChoosingControlScene";
        public static readonly string NewScoreSummary = "NewScoreSummary";
        public static readonly string NewRankScene = "NewRankScene";
        public static readonly string NewMainMenuScene = "NewMainMenuScene";
        public static readonly string TitleScene = "TitleScene";
        public static readonly string ChoosingLanguageScene = "ChoosingLanguageScene";

		static SceneCollection()
		{
			_scenes = new HashSet<string>();
			_scenes.Add(IAPScene);
            _scenes.Add(GameScene);
            _scenes.Add(CustomizationScene);
            _scenes.Add(GameMainMenuScene);
			_scenes.Add(SlotScene);
            _scenes.Add(ShopScene);
			_scenes.Add(SplashScene);
            _scenes.Add(FriendScene);
            _scenes.Add(ChoosingControlScene);
            _scenes.Add(NewScoreSummary);
            _scenes.Add(NewRankScene);
            _scenes.Add(NewMainMenuScene);
            _scenes.Add(TitleScene);
            _scenes.Add(ChoosingLanguageScene);
		}
		
		/// <summary>
		/// Exact, case-sensitive match against the set; a null name gives false.
		/// </summary>
		public static bool IsSceneExits(string scene)
		{
			return _scenes.Contains(scene);
		}
	}
}
