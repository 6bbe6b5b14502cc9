/*
 * Plays a first launch in a host process and checks the main menu's starting balances and the
 * saved language. It also checks that the next launch opens on the splash again.
 */
using System.IO;
using Xunit;

namespace Fenrivel.Tests
{
	public class FirstLaunchTests
	{
		[Fact]
		public void ANewPlayerPicksEnglishDeclinesSignInAndReachesTheMainMenuAndTheLanguageIsKept()
		{
			string data = HostProcess.NewDataFolder();
			string output = HostProcess.Run(data,
				"tap _englishButton", "run 4",
				"tap m_cancleButtonCallBack", "run 3",
				"tap EnterGameButton", "run 2", "show");

			Assert.Contains("scene NewMainMenuScene", output);
			Assert.Contains("_coinLabel \"0\"", output);
			Assert.Contains("_diamondLabel \"0\"", output);
			Assert.Contains("_nextHeartTimeLeft \"5 hearts\"", output);
			Assert.Contains("\"Language\":\"ENGLISH\"", File.ReadAllText(Path.Combine(data, "otherSetting.json")));

			// The second run on the same folder only calls `show`, so it prints the launch's first
			// scene.
			Assert.Contains("scene SplashScene", HostProcess.Run(data, "show"));
		}
	}
}
