/*
 * Seeds a main-menu profile through MainMenu, opens the outfitter or bike shop, and checks each
 * printed screen (taken in the order of the show commands), single shop rows found by item name,
 * and the saved profile.
 */
using Xunit;

namespace Fenrivel.Tests
{
	public class OutfitterTests
	{
		[Fact]
		public void AnOutfitBoughtWithCoinsIsPutOnAndBothAreSaved()
		{
			string data = MainMenu.Profile("\"Coin\": 1000, \"HeartCount\": 5");
			// The first tap on the second buy button buys the Racer Outfit for 600 of the 1000
			// coins, leaving 400; the second tap, three seconds later, puts it on, which swaps the
			// two rows' button labels.
			string[] shown = MainMenu.Run(data, "tap m_humanCheckBox", "run 1", "tap _outfitterButton", "run 1", "show",
				"tap _buyButtonCallback#2", "run 1", "show", "run 3", "tap _buyButtonCallback#2", "run 1", "show");

			Assert.Contains("_headerLabel \"Outfitter\"", shown[0]);
			Assert.Contains("_buttonTextLabel \"Put On\"", MainMenu.Row(shown[0], "Classic Outfit"));
			Assert.Contains("_priceLabel \"600\"", MainMenu.Row(shown[0], "Racer Outfit"));
			Assert.Contains("_itemDesc \"Racer Outfit\"", shown[1]);
			Assert.Contains("_coinLabel \"400\"", shown[1]);
			Assert.Contains("_buttonTextLabel \"Owned\"", MainMenu.Row(shown[1], "Racer Outfit"));
			Assert.Contains("_buttonTextLabel \"Put On\"", MainMenu.Row(shown[2], "Racer Outfit"));
			Assert.Contains("_buttonTextLabel \"Owned\"", MainMenu.Row(shown[2], "Classic Outfit"));
			string saved = MainMenu.Saved(data);
			Assert.Contains("\"Coin\":400", saved);
			Assert.Contains("\"ModelSetGoods\":[\"OutfitRacer\"]", saved);
			Assert.Contains("\"E\":\"OutfitRacerSHIRTMALE\"", saved);
		}

		[Fact]
		public void ABikeCostsTheCoinsOfItsPartsAndAnUpgradeTheCoinsOfItsGainsWhileCoinsLast()
		{
			// With 1850 coins, the Racer Bike costs 500, leaving 1350. The lower-case-b upgrade
			// tap shows an upgrade priced at all 1350, and the upper-case-B tap confirms it,
			// leaving 0. A second try on the Racer Bike then finds too few coins and leaves it at
			// Lv 1.
			string[] shown = MainMenu.Run(MainMenu.Profile("\"Coin\": 1850, \"HeartCount\": 5"),
				"tap m_bikeCheckBox", "run 1", "tap _bikeShopButton", "run 1", "show",
				"tap _buyButtonCallback#2", "run 3", "tap _upgradeButtonCallback", "run 1", "show",
				"tap _upgradeButtonCallBack", "run 1", "show", "run 2",
				"tap _upgradeButtonCallback", "run 1", "tap _upgradeButtonCallBack", "run 1", "show");

			Assert.Contains("_headerLabel \"Bike Shop\"", shown[0]);
			Assert.Contains("_priceLabel \"500\"", MainMenu.Row(shown[0], "Racer Bike"));
			// The coin label groups thousands with a comma, while the price label does not.
			Assert.Contains("_coinLabel \"1,350\"", shown[1]);
			Assert.Contains("_coinPrice \"1350\"", shown[1]);
			Assert.Contains("_nextLevelEnergyLabel \"95\"", shown[1]);
			Assert.Contains("_messageLabel \"Upgrade completed!\"", shown[2]);
			Assert.Contains("_coinLabel \"0\"", shown[2]);
			Assert.Contains("_levelNumberLabel \"Lv 2\"", MainMenu.Row(shown[2], "Classic Bike"));
			Assert.Contains("_specialSkillLabel \"+2% XP\"", MainMenu.Row(shown[2], "Classic Bike"));
			Assert.Contains("_buttonTextLabel \"Owned\"", MainMenu.Row(shown[2], "Racer Bike"));
			Assert.Contains("_textQuestionLabel \"You need more coins.\"", shown[3]);
			Assert.Contains("_levelNumberLabel \"Lv 1\"", MainMenu.Row(shown[3], "Racer Bike"));
		}
	}
}
