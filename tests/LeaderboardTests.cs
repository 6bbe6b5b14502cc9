/*
 * Sets up a signed-in Facebook user and a local game server file with profiles and weekly scores.
 * It then checks the leaderboard tabs, one player's profile and the signed-out row after logout. A
 * second test checks heart regrowth against the menu's countdown.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	public class LeaderboardTests
	{
		/// <summary>
		/// Signs in, confirms the prompts and the daily bonus, then enters the menu.
		/// </summary>
		private static readonly string[] SignInAndEnter = { "tap _englishButton", "run 4", "tap m_loginButtonCallback", "run 5", "tap m_okButtonCallBack", "run 3", "tap _okButtonCallback", "run 1", "tap DailyBonusPopup/_okButtonCallback", "run 1", "tap EnterGameButton", "run 3" };

		[Fact]
		public void SignedInTheTabsShowThisAndLastWeeksScoresARowShowsItsPlayerAndLogoutLeavesTheLocalRow()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(Path.Combine(data, "server"));
			// Player 1001 is the one the game signs in as.
			File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"id\": \"1001\", \"first_name\": \"Ana\", \"last_name\": \"Rider\", \"access_token\": \"token-1001\"}");
			DateTime today = DateTime.UtcNow.Date;
			// Monday of the current week: on a Sunday, DayOfWeek 0 gives (0+6)%7 = 6 days back; on
			// a Monday, 1 gives 0.
			DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			// Scores are keyed by the week's Monday plus "/0": this week 1001 has 1,200 and 2002
			// has 3,400; last week 2002 has 900 and 3003 has 5,000.
			File.WriteAllText(Path.Combine(data, "server", "gameserver.json"), "{\"Profiles\": {\"1001\": {\"Level\": 2, \"ProfileName\": \"Ana Rider\"}, \"2002\": {\"Level\": 3, \"ProfileName\": \"Ben Racer\"}, \"3003\": {\"Level\": 7, \"ProfileName\": \"Cara Jumps\"}}, "
				+ "\"Scores\": {\"" + monday.ToString("yyyy-MM-dd") + "/0\": {\"1001\": 1200, \"2002\": 3400}, \"" + monday.AddDays(-7).ToString("yyyy-MM-dd") + "/0\": {\"2002\": 900, \"3003\": 5000}}}");

			// Each `show` screen starts with "scene ", so the split gives one element per show, in
			// order.
			string[] shown = HostProcess.Run(data, SignInAndEnter.Concat(new[] { "show", "tap _lastWeekButtonCallBack", "run 1", "show",
				"tap _thisWeekButtonCallBack", "run 1", "tap _buttonShowProfile", "run 2", "show",
				"tap _profileBackButton", "run 1", "tap _settingButtons", "run 1", "tap m_facebookLogoutButton", "run 2", "show" }).ToArray())
				.Split(new[] { "scene " }, StringSplitOptions.RemoveEmptyEntries);

			Assert.Contains("_nameLabel \"Ben Racer\"\n          _scoreLabel \"3,400\"\n          _rankLabel \"1\"", shown[0]);
			Assert.Contains("_nameLabel \"Ana Rider\"\n          _scoreLabel \"1,200\"\n          _rankLabel \"2\"", shown[0]);
			Assert.Contains("_nameLabel \"Cara Jumps\"\n          _scoreLabel \"5,000\"\n          _rankLabel \"1\"", shown[1]);
			Assert.Contains("_nameLabel \"Ben Racer\"\n          _scoreLabel \"900\"\n          _rankLabel \"2\"", shown[1]);
			Assert.DoesNotContain("Ana Rider", shown[1]);
			// Ben's profile, with his character name cut to "Ben R...".
			Assert.Contains("m_nameUILabel \"Ben Racer\"\n      m_scoreLabel \"3,400\"\n      m_charNameUILabel \"Ben R...'s", shown[2]);
			// After logout the board keeps only the local row, named "Player", and offers login
			// again.
			Assert.Contains("_nameLabel \"Player\"", shown[3]);
			Assert.Contains("m_loginButton", shown[3]);
			Assert.DoesNotContain("Ben Racer", shown[3]);
		}

		[Fact]
		public void HeartsUsedComeBackOneEveryFiveMinutesWhileTheMenuCountsDownToTheNext()
		{
			// The next heart was due 12 minutes ago, so hearts arrived at −12, −7 and −2 minutes:
			// 1 + 3 = 4, with the next due in about 3 minutes, shown as "02:". Buying 5 then gives
			// 9.
			string twelveMinutesAgo = DateTime.UtcNow.AddMinutes(-12).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
			string[] shown = MainMenu.Run(MainMenu.Profile("\"Diamond\": 2, \"HeartCount\": 1, \"NextHeartTimestamp\": \"" + twelveMinutesAgo + "\""),
				"show", "tap _heartBar/_plusButton", "run 1", "tap _buyButton", "run 1", "show");

			Assert.Contains("_nextHeartTimeLeft \"Next heart in 02:", shown[0]);
			Assert.Contains("_nextHeartTimeLeft \"9 hearts\"", shown[1]);
		}
	}
}
