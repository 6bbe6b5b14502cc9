/*
 * Enters the signed-out main menu from prepared profiles and buys coins and hearts with diamonds,
 * checking the shop screens and the saved balances.
 */
using Xunit;

namespace Fenrivel.Tests
{
	public class ItemShopTests
	{
		[Fact]
		public void CoinsBoughtWithDiamondsComeWithTheirBonusAndAreSaved()
		{
			string data = MainMenu.Profile("\"Diamond\": 12, \"HeartCount\": 5");
			// With 12 diamonds, the coin shop offers 1,100 coins (with a +10% bonus) for 10
			// diamonds, so buying leaves 2 diamonds and 1,100 coins.
			string[] shown = MainMenu.Run(data, "tap _coinBar/_plusButton", "run 1", "show", "tap _buyButton", "run 1", "show");

			Assert.Contains("_shopLabel \"Coin Shop\"", shown[0]);
			Assert.Contains("_bonusLabel \"+10% Bonus\"", shown[0]);
			Assert.Contains("_itemNumLabel \"1,100\"", shown[0]);
			Assert.Contains("_priceLabel \"10\"", shown[0]);
			Assert.Contains("_itemDesc \"You got 1100 coins!\"", shown[1]);
			Assert.Contains("_coinLabel \"1,100\"", shown[1]);
			Assert.Contains("_diamondLabel \"2\"", shown[1]);
			Assert.Contains("\"Coin\":1100,\"Diamond\":2", MainMenu.Saved(data));
		}

		[Fact]
		public void HeartsCostDiamondsAndWithTooFewTheDiamondShopsUnpaidPurchaseLeavesTheBalances()
		{
			// The next-heart time lies far ahead, so no heart regrows during the run and the
			// counts come from purchases alone.
			string data = MainMenu.Profile("\"Diamond\": 3, \"HeartCount\": 1, \"NextHeartTimestamp\": \"2100-01-01T00:00:00.000Z\"");
			string[] shown = MainMenu.Run(data,
				"tap _heartBar/_plusButton", "run 1", "tap _buyButton", "run 1", "show", "run 3",
				"tap _heartBar/_plusButton", "run 1", "tap _buyButton", "run 1", "show",
				"tap m_yesButtonCallback", "run 1", "show", "tap _buyButton", "run 1", "show");

			// The first buy takes 2 of the 3 diamonds and adds 5 hearts to 1, giving 6. The second
			// buy, with 1 diamond left, asks for more; yes opens the Diamond Shop, and buying
			// there unpaid leaves 1 diamond and 6 hearts.
			Assert.Contains("_itemDesc \"5 hearts\"", shown[0]);
			Assert.Contains("_nextHeartTimeLeft \"6 hearts\"", shown[0]);
			Assert.Contains("_diamondLabel \"1\"", shown[0]);
			Assert.Contains("_textQuestionLabel \"You need more diamonds.\"", shown[1]);
			Assert.Contains("_shopLabel \"Diamond Shop\"", shown[2]);
			Assert.Contains("_priceLabel \"0.99 USD\"", shown[2]);
			Assert.Contains("_shopLabel \"Diamond Shop\"", shown[3]);
			Assert.Contains("_diamondLabel \"1\"", shown[3]);
			Assert.Contains("_nextHeartTimeLeft \"6 hearts\"", shown[3]);
			Assert.Contains("\"Diamond\":1,", MainMenu.Saved(data));
		}
	}
}
