using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Fenrivel.Tests
{
	public class RunTests
	{
		private static readonly string[] FirstLaunch = { "tap _englishButton", "run 4" };
		private static readonly string[] Declined = { "tap m_cancleButtonCallBack", "run 3", "tap EnterGameButton", "run 2" };
		private static readonly string[] SignedIn = { "tap m_loginButtonCallback", "run 5", "tap m_okButtonCallBack", "run 3", "tap _okButtonCallback", "run 1", "tap DailyBonusPopup/_okButtonCallback", "run 1", "tap EnterGameButton", "run 3" };
		private static readonly string[] ToTheGame = { "tap _readyButton", "run 1", "tap _playButton", "run 2" };

		private static string[] Commands(params string[][] parts)
		{
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(parts, part => part));
		}

		private static string Label(string output, string name)
		{
			return Regex.Match(output, name + " \"([^\"]*)\"").Groups[1].Value;
		}

		[Fact]
		public void ARunThatEndsOnTheFatalObstacleShowsTheGameOverPanelThenTheSummaryWhoseScoreAndDistanceLevelTheRiderUpWithItsReward()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			// A returning rider 600 XP short of level 2: the tutorial is done and the distance objective is active.
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			File.WriteAllText(Path.Combine(data, "objective_data.json"), "{\"ObjectiveStatus\":{\"1\":{\"state\":1,\"intProgressValue\":0}}}");
			File.WriteAllText(Path.Combine(data, "localProfile.sav"), "{\"GamePlayInfo\":{\"Level\":1,\"XP\":300,\"HeartCount\":5}}");
			// The second stage's first obstacle block, after the first trick area: a rock takes energy, then a log ends
			// the run, about 84 s in (the game over panel shows 2.5 s sooner after a fast-forward power-up).
			string[] output = HostProcess.Run(data, Commands(FirstLaunch, Declined, ToTheGame, new[]
			{
				"tap _doNotShowScreenCheckBox", "run 1", "tap _closePopUpButtonCallBack", "run 1", "tap _chooseGamePadButtonCallback",
				"run 83.5", "show", "run 2.5", "show", "run 8", "show", "tap m_closeButton", "run 1", "tap _onNextButtonCallBack", "run 2", "show",
			})).Split("scene ");

			string gameOver = output[1].Contains("GameOverPanel") ? output[1] : output[2];
			Assert.StartsWith("Game", gameOver);
			Assert.Contains("GameOverPanel", gameOver);
			Assert.Contains("Name \"Trail Rider\"", gameOver);
			Assert.DoesNotContain("EnergyAndCoinPanel", gameOver);
			Assert.StartsWith("NewScoreSummary", output[3]);
			Assert.True(int.Parse(Label(output[3], "_scoreNumberLabel").Replace(",", "")) > 0);
			int coins = int.Parse(Label(output[3], "_coinNutNumberLabel"), System.Globalization.NumberStyles.AllowThousands);
			// The XP count ends with the free bike's first-level bonus (1% of the distance's XP, floored).
			int xp = int.Parse(Label(output[3], "_xpNumberLabel"), System.Globalization.NumberStyles.AllowThousands);
			Assert.True(xp > 600);
			Assert.Equal("1", Label(output[3], "m_diamondCountLabel"));
			Assert.Equal("1500", Label(output[3], "m_coinCountLabel"));
			Assert.StartsWith("NewMainMenuScene", output[4]);
			Assert.Equal("2", Label(output[4], "_levelLabel"));
			Assert.Equal((1500 + coins).ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Label(output[4], "_coinLabel"));
			Assert.Equal("1", Label(output[4], "_diamondLabel"));
			// The next heart counts five minutes of real time from the run's start.
			Assert.StartsWith("Next heart in 04:", Label(output[4], "_nextHeartTimeLeft"));

			string profile = File.ReadAllText(Path.Combine(data, "localProfile.sav"));
			Assert.Contains("\"Level\":2,\"XP\":" + (300 + xp - 900) + ",\"Coin\":" + (1500 + coins) + ",\"Diamond\":1,", profile);
			Assert.Contains("\"HeartCount\":4,", profile);
			Assert.Contains("\"1\":{\"state\":2", File.ReadAllText(Path.Combine(data, "objective_data.json")));
			Assert.Contains("\"IsSetAlwaysShowControlScreen\":false", File.ReadAllText(Path.Combine(data, "inputSetting.json")));
		}

		[Fact]
		public void ARiderWhoTapsNextAsSoonAsItShowsAfterANewHighScoreStillGetsTheRunsXP()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			// The run ends on the fatal obstacle, about 84 s in; Next is tapped every fifth of a second from then on.
			string[] next = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(System.Linq.Enumerable.Range(0, 75), i => new[] { "tap _onNextButtonCallBack", "run 0.2" }));
			HostProcess.Run(data, Commands(FirstLaunch, Declined, ToTheGame, new[] { "tap _chooseGamePadButtonCallback", "run 86" }, next));

			Assert.Matches("\"Level\":1,\"XP\":[1-9]", File.ReadAllText(Path.Combine(data, "localProfile.sav")));
		}

		[Fact]
		public void ObjectivesSavedWithOneThatIsNoLongerDefinedStayActiveAfterARun()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			// Saved by an older version: objective 99 is no longer defined.
			File.WriteAllText(Path.Combine(data, "objective_data.json"), "{\"ObjectiveStatus\":{\"99\":{\"state\":1,\"intProgressValue\":0},\"1\":{\"state\":1,\"intProgressValue\":0}}}");
			HostProcess.Run(data, Commands(FirstLaunch, Declined, ToTheGame, new[]
			{
				"tap _chooseGamePadButtonCallback", "run 7", "key Escape", "run 1", "tap m_duringPauseExitButton", "run 1", "tap _quitYesButtonCallback", "run 3",
			}));

			Assert.Contains("\"1\":{\"state\":1", File.ReadAllText(Path.Combine(data, "objective_data.json")));
		}

		/// <summary>A returning rider with 500 coins (no tutorial) who books the booster of that button and plays.</summary>
		private static string[] Booked(string data, string boosterButton, params string[] commands)
		{
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			File.WriteAllText(Path.Combine(data, "localProfile.sav"), "{\"GamePlayInfo\":{\"Level\":1,\"XP\":0,\"Coin\":500,\"HeartCount\":5}}");
			return HostProcess.Run(data, Commands(FirstLaunch, Declined, new[]
			{
				"tap _readyButton", "run 1", "tap " + boosterButton, "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "tap _playButton", "run 2",
			}, commands)).Split("scene ");
		}

		[Fact]
		public void ABookedDoubleXPBoosterIsChargedAfterTheRunAndTheSummaryCountsTheDoubledXP()
		{
			string data = HostProcess.NewDataFolder();
			string[] output = Booked(data, "_broosterDoubleXPButton", "tap _doNotShowScreenCheckBox", "run 1", "tap _closePopUpButtonCallBack", "run 1",
				"tap _chooseGamePadButtonCallback", "run 108", "tap m_closeButton", "run 2", "show", "tap _onNextButtonCallBack", "run 2");

			Assert.StartsWith("NewScoreSummary", output[1]);
			Assert.Contains("DoubleXP", output[1]);
			int coins = int.Parse(Label(output[1], "_coinNutNumberLabel"), System.Globalization.NumberStyles.AllowThousands);
			int xp = int.Parse(Label(output[1], "_xpNumberLabel"), System.Globalization.NumberStyles.AllowThousands);
			// Level 2 takes 900 XP and rewards 1500 coins; the booster costs 300.
			Assert.Contains("\"Level\":2,\"XP\":" + (xp - 900) + ",\"Coin\":" + (500 + coins + 1500 - 300) + ",", File.ReadAllText(Path.Combine(data, "localProfile.sav")));
		}

		[Fact]
		public void ABookedFastStartShowsOnlyItsButtonAndOnlyOnceTheCountdownHasEnded()
		{
			string[] output = Booked(HostProcess.NewDataFolder(), "_broosterFastStartButton", "tap _chooseGamePadButtonCallback", "run 1", "show", "run 5.5", "show");

			Assert.DoesNotContain("WhilePlayBroosterButtonsPanel", output[1]);
			Assert.Contains("_fastStartBroosterButtonCallBack", output[2]);
			Assert.DoesNotContain("_secondChanceBroosterButtonCallBack", output[2]);
		}

		[Fact]
		public void ANewRidersFirstRunEndsItsTutorialAndTheNextRunHasNone()
		{
			// On the phone: the game pad that the tutorial's hints point at is the phone's alone.
			string[] output = HostProcess.RunWith("--phone", HostProcess.NewDataFolder(), Commands(FirstLaunch, Declined, ToTheGame, new[]
			{
				"tap _chooseGamePadButtonCallback", "run 11", "show", "run 59", "key Escape", "run 1", "tap m_duringPauseExitButton", "run 1",
				"tap _quitYesButtonCallback", "run 7", "show", "tap _onNextButtonCallBack", "run 4",
			}, ToTheGame, new[] { "tap _chooseGamePadButtonCallback", "run 5", "show" })).Split("scene ");

			Assert.Contains("TutorialStraight(Clone)", output[1]);
			// The tutorial's turning step shows its hint on the thumbstick.
			Assert.Contains("Label \"Turn left\"", output[1]);
			// The distance counts once the tutorial has ended, and the road goes on past the ten blocks laid before.
			Assert.StartsWith("NewScoreSummary", output[2]);
			Assert.True(int.Parse(Label(output[2], "_xpNumberLabel")) > 300);
			Assert.StartsWith("Game", output[3]);
			Assert.DoesNotContain("TutorialStraight(Clone)", output[3]);
		}

		[Fact]
		public void ASignedInRiderWhoQuitsFromThePauseMenuPostsTheRunsScoreAndTheLeaderboardRanksItFirst()
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "facebook.json"), "{\"id\": \"1001\", \"first_name\": \"Ana\", \"last_name\": \"Rider\", \"access_token\": \"token-1001\"}");
			string[] output = HostProcess.Run(data, Commands(FirstLaunch, SignedIn, ToTheGame, new[]
			{
				"tap _chooseGamePadButtonCallback", "run 7", "key Escape", "run 1", "tap m_duringPauseExitButton", "run 1",
				"tap _quitYesButtonCallback", "run 7", "show", "tap _onNextButtonCallBack", "run 4", "show",
			})).Split("scene ");

			Assert.StartsWith("NewScoreSummary", output[1]);
			Assert.Equal("0", Label(output[1], "_scoreNumberLabel"));
			Assert.StartsWith("NewMainMenuScene", output[2]);
			Assert.Equal("Ana Rider", Label(output[2], "_nameLabel"));
			Assert.Equal("0", Label(output[2], "_scoreLabel"));
			Assert.Equal("1", Label(output[2], "_rankLabel"));
			string server = File.ReadAllText(Path.Combine(data, "server", "gameserver.json"));
			Assert.Matches("\"Scores\": \\{\\s*\"[0-9-]+/0\": \\{\\s*\"1001\": 0", server);
		}

		/// <summary>A returning rider (no tutorial) in a run, with the host's options, after the control choice.</summary>
		private static string[] Run(string options, string control, params string[] commands)
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "global.json"), "{\"PlayTutorialTilt\":false,\"PlayTutorialHUD\":false}");
			return HostProcess.RunWith(options, data, Commands(FirstLaunch, Declined, ToTheGame, new[] { "tap " + control, "run 7" }, commands)).Split("scene ");
		}

		[Fact]
		public void ATrickPlayedByKeyEndsAndTheGameGoesBackToFullSpeedSoTheRunEndsOutOfEnergyInItsUsualTime()
		{
			// Left at the trick's quarter speed, the run would still be going.
			string[] output = Run("", "_chooseGamePadButtonCallback", "key Alpha1", "run 100", "show");
			Assert.StartsWith("NewScoreSummary", output[1]);
		}

		[Fact]
		public void OnThePhoneAGestureDrawnInTheTrickAreaPlaysATrickThenTheGameGoesBackToFullSpeed()
		{
			// The first trick area, 72 s in: the rider hangs over the jump while the grid shows. The finger goes through
			// the grid's points 0, 2, 4, 6 and 8, so through either free trick's pattern (0-4-8, 2-4-6) in its order.
			string[] output = Run("--phone", "_chooseGamePadButtonCallback", "run 65", "show", "drag 447,531 833,531 640,357 447,183 833,183",
				"run 5", "show", "run 4.5", "show", "run 1", "show");
			Assert.Contains("m_prefabGesturePoint(Clone)", output[1]);
			// The trick plays at a quarter of the speed: still in the air, its bonus counted, and no grid.
			Assert.DoesNotContain("m_prefabGesturePoint(Clone)", output[2]);
			Assert.Matches("Player \\([^,]*, [1-9]", output[2]);
			Assert.True(int.Parse(Label(output[2], "m_scoreNumberLabel")) > int.Parse(Label(output[1], "m_scoreNumberLabel")));
			// Landed, the rider rides on at full speed (about 9 units a second).
			Assert.True(Z(output[4]) - Z(output[3]) > 8f);
		}

		private static float Z(string output)
		{
			return float.Parse(Regex.Match(output, "Player \\([^,]*, [^,]*, ([^)]*)\\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		[Theory]
		[InlineData("", "_chooseGamePadButtonCallback", "key LeftArrow 1")]
		[InlineData("--phone", "_chooseGamePadButtonCallback", "hold 100,160 1")]
		[InlineData("--phone", "_chooseTiltAndTouchButtonCallback", "tilt -0.3")]
		public void TheRiderIsSteeredLeftByTheArrowKeysByTheThumbstickOnThePhonesLeftHalfAndByTilt(string options, string control, string steer)
		{
			string[] output = Run(options, control, "show", steer, "run 1", "show");
			Assert.Contains("Player (0.0, 0.0, ", output[1]);
			Assert.Matches("Player \\(-[1-9]", output[2]);
		}
	}
}
