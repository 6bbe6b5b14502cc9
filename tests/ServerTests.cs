/*
 * Signs in and redeems the WELCOME code, then starts again on the same folder. It checks that the
 * coins come back from the server and that a second redemption is refused.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	public class ServerTests
	{
		private static readonly string[] SignInAndEnter = { "tap m_loginButtonCallback", "run 5", "tap m_okButtonCallBack", "run 3", "tap _okButtonCallback", "run 1", "tap DailyBonusPopup/_okButtonCallback", "run 1", "tap EnterGameButton", "run 3" };
		private static readonly string[] RedeemWelcome = { "tap _settingButtons", "run 1", "tap m_openRedeemCodeSubmitButton", "run 1", "tap m_uiInput", "type WELCOME", "tap m_submitButtonCallback", "run 3", "show" };

		[Fact]
		public void ARedeemedProfileReachesTheServerAndComesBackOnTheNextStartAndTheCodeCountsOnce()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"id\": \"1001\", \"first_name\": \"Ana\", \"last_name\": \"Rider\", \"access_token\": \"token-1001\"}");

			// The first login's bonus and the code each give 500 coins and 5 diamonds.
			string first = HostProcess.Run(data, new[] { "tap _englishButton", "run 4" }.Concat(SignInAndEnter).Concat(RedeemWelcome).ToArray());
			// Together the bonus and the code make 1,000 coins and 10 diamonds, with a comma
			// grouping the thousands.
			Assert.Contains("_coinLabel \"1,000\"", first);
			Assert.Contains("_diamondLabel \"10\"", first);

			string second = HostProcess.Run(data, new[] { "run 4" }.Concat(SignInAndEnter).Concat(new[] { "show" }).Concat(RedeemWelcome).ToArray());
			// Cuts from the main menu's header to the next header, searched from index 1 to skip
			// its own, so only the first main menu screen after signing in is checked.
			string loaded = second.Substring(second.IndexOf("scene NewMainMenuScene"));
			Assert.Contains("_coinLabel \"1,000\"", loaded.Substring(0, loaded.IndexOf("scene ", 1)));
			// The last screen, after the second redemption, keeps the same totals.
			string afterSecondUse = second.Substring(second.LastIndexOf("scene "));
			Assert.Contains("m_warningLabel \"This code has been used.\"", afterSecondUse);
			Assert.Contains("_coinLabel \"1,000\"", afterSecondUse);
			Assert.Contains("_diamondLabel \"10\"", afterSecondUse);
		}
	}
}
