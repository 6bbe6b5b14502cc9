/*
 * Plays the ready panel through MainMenu.Run, where each "show" adds one snapshot, and checks
 * upgrade and booster prices, the coin balance and refusals. One test reruns the same profile data
 * through HostProcess.Run to see that an upgrade persists. Boosters hold their price while booked
 * and return it when removed, and a logout shows the signed-out balance instead.
 */
using Xunit;

namespace Fenrivel.Tests
{
	public class UpgradeTests
	{
		[Fact]
		public void AnUpgradeCostsCoinsAndRaisesItsLevelAndTheNextOneCostsMore()
		{
			// 1000 coins pay the 800 Lv.2 score upgrade and leave 200, which is short of the 1300
			// the Lv.3 upgrade then costs, so the second tap shows the coin message and the
			// balance stays at 200.
			string[] shown = MainMenu.Run(MainMenu.Profile("\"Coin\": 1000, \"HeartCount\": 5"),
				"tap _readyButton", "run 1", "show", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show",
				"run 2", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show");

			Assert.Contains("_itemName \"Score Lv.2\"", shown[0]);
			Assert.Contains("_priceLabel \"800\"", shown[0]);
			Assert.Contains("_messageLabel \"Upgrade completed!\"", shown[1]);
			Assert.Contains("_coinLabel \"200\"", shown[1]);
			Assert.Contains("_upgradeScoreButton\n        _levelLabel \"Lv 2\"", shown[1]);
			Assert.Contains("_itemName \"Score Lv.3\"", shown[1]);
			Assert.Contains("_priceLabel \"1300\"", shown[1]);
			Assert.Contains("_textQuestionLabel \"You need more coins.\"", shown[2]);
			Assert.Contains("_coinLabel \"200\"", shown[2]);
		}

		[Fact]
		public void AnUpgradeBoughtInThePanelIsStillThereAfterARestart()
		{
			string data = MainMenu.Profile("\"Coin\": 1000, \"HeartCount\": 5");
			MainMenu.Run(data, "tap _readyButton", "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1");
			// The second process reuses the same data string after the first run, and the asserted
			// 200 coins and Lv 2 reflect the purchase made in that earlier run.
			string next = HostProcess.Run(data, "run 4", "tap EnterGameButton", "run 2", "tap _readyButton", "run 1", "show");

			Assert.Contains("_coinLabel \"200\"", next);
			Assert.Contains("_upgradeScoreButton\n        _levelLabel \"Lv 2\"", next);
		}

		[Fact]
		public void ABoosterReservesItsPriceUntilItIsRemovedAndOneTooDearIsRefused()
		{
			// Out of 500 coins, booking double XP reserves 300 and shows 200, too few for fast
			// start. Tapping the panel button again on the booked double XP removes it, and the
			// balance returns to 500.
			string[] shown = MainMenu.Run(MainMenu.Profile("\"Coin\": 500, \"HeartCount\": 5"),
				"tap _readyButton", "run 1", "tap _broosterDoubleXPButton", "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show",
				"tap _broosterFastStartButton", "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show",
				"tap m_noButtonCallback", "run 1", "tap _broosterDoubleXPButton", "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show");

			Assert.Contains("_coinLabel \"200\"", shown[0]);
			Assert.Contains("_broosterDoubleXPButton\n        _countLabel \"1\"", shown[0]);
			Assert.Contains("_buttonLabel \"Remove\"", shown[0]);
			Assert.Contains("_textQuestionLabel \"You need more coins.\"", shown[1]);
			Assert.Contains("_broosterFastStartButton\n        _countLabel \"0\"", shown[1]);
			Assert.Contains("_coinLabel \"500\"", shown[2]);
			Assert.Contains("_broosterDoubleXPButton\n        _countLabel \"0\"", shown[2]);
			Assert.Contains("_buttonLabel \"Use\"", shown[2]);
		}

		[Fact]
		public void ABoosterBookedWhileSignedInLeavesNoCoinsToSpendAfterALogout()
		{
			string[] shown = MainMenu.Run(OnlineTests.SignedUp(), "tap m_loginButton", "run 5", "tap m_okButtonCallBack", "run 3", "tap _okButtonCallback", "run 1",
				"tap _readyButton", "run 1", "tap _broosterDoubleXPButton", "run 1", "tap _upgradeAndBroostInfoPanel/_buttonCallBack", "run 1", "show",
				"tap _settingButtons", "run 1", "tap m_facebookLogoutButton", "run 2", "show");

			Assert.Contains("_coinLabel \"200\"", shown[0]);
			// The signed-out rider has no coins of its own; the 300 that the booking holds are not taken from them.
			Assert.Contains("_coinLabel \"0\"", shown[1]);
		}
	}
}
