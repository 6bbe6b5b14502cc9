/*
 * Runs the game host on scripted taps and waits against a data folder seeded with a stored
 * Facebook sign-in, and checks the scene text each run prints. Reusing one folder across starts
 * lets a later run see what an earlier one saved, including the server file that Server reads to
 * check credited coins.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	public class OnlineTests
	{
		/// <summary>
		/// Creates a fresh folder whose facebook.json holds user 1001, so the host starts signed
		/// up; callers keep the path to reuse it.
		/// </summary>
		internal static string SignedUp()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"id\": \"1001\", \"first_name\": \"Ana\", \"last_name\": \"Rider\", \"access_token\": \"token-1001\"}");
			return data;
		}

		[Fact]
		public void ASignInIsKeptAcrossStartsUntilLogout()
		{
			string data = SignedUp();
			HostProcess.Run(data, "tap _englishButton", "run 4", "tap m_loginButtonCallback", "run 5");

			// The second start finds the sign-in saved by the first: the title scene has a logout
			// button and no login popup.
			string second = HostProcess.Run(data, "run 4", "show", "tap m_logoutCallback", "run 2");
			Assert.Contains("scene TitleScene", second);
			Assert.Contains("m_logoutCallback", second);
			Assert.DoesNotContain("FacebookLoginPopup", second);

			// A third start shows the login popup again, so the logout was saved.
			Assert.Contains("FacebookLoginPopup\n        m_loginButtonCallback", HostProcess.Run(data, "run 4", "show"));
		}

		[Fact]
		public void AfterADeclinedSignInPromptTheMenusLoginButtonSignsIn()
		{
			string shown = HostProcess.Run(SignedUp(), MainMenu.Enter.Concat(new[] { "tap m_loginButton", "run 5", "show" }).ToArray());
			Assert.Contains("m_profileName \"Ana Rider\"", shown);
		}

		private static readonly string[] SignInAndShow = { "tap _englishButton", "run 4", "tap m_loginButtonCallback", "run 5", "tap m_okButtonCallBack", "run 3", "tap _okButtonCallback", "run 1", "show" };

		[Fact]
		public void TheLastWeeksSummaryClosedWithTheBackKeyStaysClosed()
		{
			// Index 0 is the text before the first scene header, so index 1 is the screen before
			// Escape and index 2 the one after it.
			string[] shown = HostProcess.Run(SignedUp(), "tap _englishButton", "run 4", "tap m_loginButtonCallback", "run 5", "tap m_okButtonCallBack", "run 3",
				"show", "key Escape", "run 2", "show").Split("scene ");

			Assert.Contains("SummaryLastWeekWinnerHUD", shown[1]);
			Assert.DoesNotContain("SummaryLastWeekWinnerHUD", shown[2]);
			Assert.Contains("DailyBonusPopup", shown[2]);
		}

		private static string Server(string data)
		{
			return File.ReadAllText(Path.Combine(data, "server", "gameserver.json"));
		}

		[Fact]
		public void AFirstSignInShowsTheFirstLoginBonusAndTheServerCreditsIt()
		{
			string data = SignedUp();
			string shown = HostProcess.Run(data, SignInAndShow);

			Assert.Contains("_bonusTitleLabel \"First Login Bonus\"\n        _prizeItemGotLabel \"Welcome! Here are 5 diamonds and 500 coins.\"", shown);
			// The [^}]* keeps the match inside user 1001's object.
			Assert.Matches("\"1001\": \\{[^}]*\"Coin\": 500,\\s*\"Diamond\": 5", Server(data));
		}

		[Fact]
		public void TheFirstSignInOfTheNextDayShowsTheDailyBonusOfTheThirdDayInARowAndTheServerCreditsIt()
		{
			string data = SignedUp();
			Directory.CreateDirectory(Path.Combine(data, "server"));
			// A login yesterday (UTC) with a two-day streak makes today day 3; its 300 coins take
			// the seeded 100 to 400, and the diamonds stay at 2.
			File.WriteAllText(Path.Combine(data, "server", "gameserver.json"), "{\"Profiles\": {\"1001\": {\"Level\": 2, \"Coin\": 100, \"Diamond\": 2}}, "
				+ "\"Logins\": {\"1001\": {\"Day\": \"" + DateTime.UtcNow.Date.AddDays(-1).ToString("yyyy-MM-dd") + "\", \"Days\": 2}}}");
			string shown = HostProcess.Run(data, SignInAndShow);

			Assert.Contains("_bonusTitleLabel \"Daily Bonus\"\n        _prizeItemGotLabel \"You got 300 coins!\"", shown);
			Assert.Contains("Day3\n          _dayNumberLabel \"Day 3\"\n          _itemCount \"300\"", shown);
			Assert.Matches("\"1001\": \\{[^}]*\"Coin\": 400,\\s*\"Diamond\": 2", Server(data));
		}
	}
}
