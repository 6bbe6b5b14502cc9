/*
 * Starts the game on a fresh folder, optionally redeems the WELCOME code, then buys a trick and a
 * skill in the shop, checking the printed screens and the saved files. A second start on the same
 * folder checks that the purchases and balances were kept.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	public class ShopSceneTests
	{
		/// <summary>
		/// Chooses English, declines the sign-in and enters the main menu.
		/// </summary>
		private static readonly string[] FirstLaunch = { "tap _englishButton", "run 4", "tap m_cancleButtonCallBack", "run 3", "tap EnterGameButton", "run 2" };
		/// <summary>
		/// Closes two popups with OK taps after redeeming, before the shop sequence starts.
		/// </summary>
		private static readonly string[] RedeemWelcome = { "tap _settingButtons", "run 1", "tap m_openRedeemCodeSubmitButton", "run 1", "tap m_uiInput", "type WELCOME", "tap m_submitButtonCallback", "run 3", "tap _okButtonCallback", "run 1", "tap _okButtonCallback", "run 1" };
		private static readonly string[] BuyTrickThenSkill = { "tap NewMainMenuShopButton", "run 2", "tap TRICKTab", "run 1", "tap m_buyButton", "run 1", "show", "tap ABILITYTab", "run 1", "tap m_buyButton", "run 1", "show", "tap VirtualEconomicBackbutton", "run 2", "show" };

		/// <summary>
		/// An empty piece before the first header is dropped, so the screens count from 0.
		/// </summary>
		private static string[] Screens(string output)
		{
			return output.Split(new[] { "scene " }, System.StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void APlayerBuysATrickAndASkillWithCoinsAndKeepsBothAndTheChangeAtTheNextStart()
		{
			string data = HostProcess.NewDataFolder();
			string[] bought = Screens(HostProcess.Run(data, FirstLaunch.Concat(RedeemWelcome).Concat(BuyTrickThenSkill).ToArray()));
			Assert.Contains("m_itemName \"Tailwhip\"\n          m_itemPrice \"\"\n          m_description \"Owned\"", bought[0]);
			// The trick's price of 200 coins and 1 diamond, shown as nut and wrench, takes the
			// code's 500 and 5 down to 300 and 4.
			Assert.Contains("m_nutNumLabel \"300\"\n      m_wrenchNumLabel \"4\"", bought[0]);
			Assert.Contains("m_description \"The magnet lasts 5.25 s.\"", bought[1]);
			// The skill then costs 100 coins, leaving 200.
			Assert.Contains("m_nutNumLabel \"200\"", bought[1]);
			Assert.StartsWith("NewMainMenuScene", bought[2]);
			Assert.Contains("_coinLabel \"200\"", bought[2]);
			// The trick is the profile's own too, which the trick shop and a run's gestures read.
			Assert.Contains("\"OwnTricks\":[\"TRICK1\"]", File.ReadAllText(Path.Combine(data, "localProfile.sav")));

			// The second start reads the same folder, so the balances and owned items come from
			// what the first start saved.
			string[] next = Screens(HostProcess.Run(data, "run 4", "tap EnterGameButton", "run 2", "show", "tap NewMainMenuShopButton", "run 2", "tap TRICKTab", "run 1", "show", "tap ABILITYTab", "run 1", "show"));
			Assert.Contains("_coinLabel \"200\"", next[0]);
			Assert.Contains("_diamondLabel \"4\"", next[0]);
			Assert.Contains("m_itemName \"Tailwhip\"\n          m_itemPrice \"\"\n          m_description \"Owned\"", next[1]);
			Assert.Contains("m_description \"The magnet lasts 5.25 s.\"", next[2]);
		}

		[Fact]
		public void WithoutEnoughCoinsNothingIsBoughtAndAFreeTrickIsOwnedFromTheStart()
		{
			string data = HostProcess.NewDataFolder();
			// Without the code there are no coins, so neither purchase goes through; the free No
			// Hander is already owned, and the Tailwhip keeps its price of 200 and 1.
			string[] screens = Screens(HostProcess.Run(data, FirstLaunch.Concat(BuyTrickThenSkill).ToArray()));
			Assert.Contains("m_itemName \"No Hander\"\n          m_itemPrice \"\"\n          m_description \"Owned\"", screens[0]);
			Assert.Contains("m_itemName \"Tailwhip\"\n          m_itemPrice \"\"\n          m_description \"\"\n          m_coinPanel\n            m_nutPrice \"200\"\n            m_wrenchPrice \"1\"", screens[0]);
			Assert.Contains("m_description \"Make the magnet last 5.25 s.\"", screens[1]);
			Assert.Contains("m_nutNumLabel \"0\"\n      m_wrenchNumLabel \"0\"", screens[1]);
			// Every skill stays at level 1, and no trick is recorded as bought.
			Assert.Equal("{\"SkillTrick\":1,\"SkillCoin\":1,\"SkillMagnet\":1,\"SkillInvincible\":1,\"SkillFastForward\":1,\"PurchasedTricks\":[]}", File.ReadAllText(Path.Combine(data, "skills.json")).Trim());
		}
	}
}
