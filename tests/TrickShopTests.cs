/*
 * Drives the main menu through MainMenu.Run, which takes profile data and a script of taps and
 * frame steps and returns one text snapshot per "show", in script order. The tests then check
 * labels in those snapshots and the profile read back with MainMenu.Saved. One test learns a trick
 * with coins and equips it in the first slot. The other buys a locked trick with diamonds and is
 * refused both lessons.
 */
using Xunit;

namespace Fenrivel.Tests
{
	public class TrickShopTests
	{
		[Fact]
		public void ATrickLearntForCoinsIsSavedAndCanBeEquippedInASlot()
		{
			string data = MainMenu.Profile("\"Coin\": 6000, \"HeartCount\": 5");
			string[] shown = MainMenu.Run(data, "tap _trickShopButton", "run 1", "tap _trickCustomizeBackButton", "run 1",
				"tap _learnNewTrickButtonCallback", "run 1", "tap _basicLessonButtonCallback", "run 1", "show",
				"tap _backCardButtonCallback", "run 1", "tap _yesButtonCallback", "run 1", "show", "run 3",
				"tap _trickCustomizeBackButton", "run 1", "tap _trickCustomizeBackButton", "run 1",
				"tap _slot1ButtonCallback", "run 1", "tap _useButton#3", "run 1",
				"tap _trickShopButton", "run 1", "tap _trickCustomizeBackButton", "run 1", "show");

			Assert.Contains("_grid\n        _trickCardPrefab(Clone)\n          _backCardSprite", shown[0]);
			Assert.Contains("_itemName \"Tailwhip\"", shown[1]);
			// The label shows 6000 minus the 5000 basic lesson price, with a thousands separator,
			// while the saved value checked below has none.
			Assert.Contains("_coinLabel \"1,000\"", shown[1]);
			string firstSlot = shown[2].Substring(shown[2].IndexOf("_firstSlotParent"));
			Assert.Contains("_trickName \"Tailwhip\"", firstSlot.Substring(0, firstSlot.IndexOf("_secondSlotParent")));
			string saved = MainMenu.Saved(data);
			Assert.Contains("\"Coin\":1000", saved);
			Assert.Contains("\"OwnTricks\":[\"TRICK1\"]", saved);
		}

		[Fact]
		public void ALockedTrickCostsDiamondsAndLessonsNeedTheirPrice()
		{
			// 4999 coins is one short of the 5000 basic lesson, and the 3 diamonds exactly pay for
			// the locked trick, leaving none for the advanced lesson.
			string data = MainMenu.Profile("\"Coin\": 4999, \"Diamond\": 3, \"HeartCount\": 5");
			string[] shown = MainMenu.Run(data, "tap _trickShopButton", "run 1", "show",
				"tap _buyButton", "run 1", "show",
				"tap _learnNewTrickButtonCallback", "run 1", "tap _basicLessonButtonCallback", "run 1", "show",
				"tap m_noButtonCallback", "run 1", "tap _advanceLessonButtonCallback", "run 1", "show");

			Assert.Contains("_lockInfoLabel \"Reach level 5\"", shown[0]);
			Assert.Contains("_priceLabel \"3\"", shown[0]);
			Assert.DoesNotContain("_lockInfoLabel", shown[1]);
			Assert.Contains("_diamondLabel \"0\"", shown[1]);
			Assert.Contains("_basicPriceLabel \"5000\"", shown[2]);
			Assert.Contains("_textQuestionLabel \"You need more coins.\"", shown[2]);
			Assert.Contains("_textQuestionLabel \"You need more diamonds.\"", shown[3]);
			Assert.Contains("\"Diamond\":0,", MainMenu.Saved(data));
			Assert.Contains("\"OwnTricks\":[\"TRICK1\"]", MainMenu.Saved(data));
		}
	}
}
