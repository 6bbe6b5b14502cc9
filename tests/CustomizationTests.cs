/*
 * Drives the game in its own host process from a profile that owns the Racer Outfit, through to
 * the rider's customization screen. There it picks a colour swatch and the next item, then saves
 * or leaves, and checks both the printed screens and the localProfile.sav that the run left
 * behind. The second test runs the host twice on one data folder. The second launch relies on the
 * first having already chosen the language and declined sign-in.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Fenrivel.Tests
{
	public class CustomizationTests
	{
		/// <summary>
		/// Names of the prefab clones as `show` prints them; with "#2" the tap goes to the second
		/// item, which is the Racer shirt listed after the one worn.
		/// </summary>
		private const string Swatch = "_prefabCustomizeColorHud(Clone)", Item = "_prefabVirtualGoodHud(Clone)";
		// The rider's shirt as saved: its part (16 = SHIRT) and its red mask colour.
		private const string BlackRacerShirt = "\"16\":{\"E\":\"OutfitRacerSHIRTMALE\",\"R\":{\"R\":0,\"G\":0,\"B\":0}";
		/// <summary>
		/// The same shirt part with its red mask reset to white, which is what the reset in the
		/// second test leaves behind.
		/// </summary>
		private const string WhiteRacerShirt = "\"16\":{\"E\":\"OutfitRacerSHIRTMALE\",\"R\":{\"R\":255,\"G\":255,\"B\":255}";

		/// <summary>From a first launch to the customization screen, on the rider (the menu picks the model at random).</summary>
		private static readonly string[] FirstLaunchToRider = { "tap _englishButton", "run 4", "tap m_cancleButtonCallBack", "run 3", "tap EnterGameButton", "run 2", "tap m_humanCheckBox", "tap m_humanCheckBox", "tap NewMainMenuCustomizationButton", "run 2" };
		/// <summary>
		/// On a later launch the language and sign-in prompts were already answered, so the
		/// sequence starts at the splash and goes straight to EnterGameButton.
		/// </summary>
		private static readonly string[] NextLaunchToRider = { "run 4", "tap EnterGameButton", "run 2", "tap m_humanCheckBox", "tap m_humanCheckBox", "tap NewMainMenuCustomizationButton", "run 2" };

		/// <summary>A rider who owns the Racer Outfit, whose shirt the list shows after the one worn.</summary>
		private static string RacerOutfitOwner()
		{
			return MainMenu.Profile("\"PurchaseInfo\": {\"ModelSetGoods\": [\"OutfitRacer\"]}");
		}

		private static string Profile(string data)
		{
			string file = Path.Combine(data, "localProfile.sav");
			// Gives an empty string when the game never saved, so a Contains check then fails and
			// a DoesNotContain check passes.
			return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
		}

		[Fact]
		public void ARiderGetsABlackRacerShirtAndSavesIt()
		{
			string data = RacerOutfitOwner();
			string output = HostProcess.Run(data, FirstLaunchToRider.Concat(new[]
			{
				"show", "tap " + Swatch, "tap " + Item + "#2", "tap _saveCallback", "run 1", "show", "tap _actionButtonCallback", "run 1",
			}).ToArray());

			// The second `show` prints another scene header, so IndexOf("scene ", 1) marks where
			// the first screen of the customization scene ends.
			string screen = output.Substring(output.IndexOf("scene CustomizationScene"));
			Assert.Contains("_characterCustomization", screen.Substring(0, screen.IndexOf("scene ", 1)));
			// Exactly two swatch clones must be on that first screen.
			Assert.Equal(2, Regex.Matches(screen.Substring(0, screen.IndexOf("scene ", 1)), Regex.Escape(Swatch)).Count);
			Assert.Contains("_bodyMessage \"Save your changes?\"", screen);
			Assert.Contains(BlackRacerShirt, Profile(data));
		}

		[Fact]
		public void LeavingAsksAboutUnsavedChangesIgnoreKeepsTheOldLookAndResetUndoesTheColour()
		{
			string data = RacerOutfitOwner();
			string ignored = HostProcess.Run(data, FirstLaunchToRider.Concat(new[]
			{
				"tap " + Swatch, "tap " + Item + "#2", "tap _exitCallback", "run 1", "show", "tap _action2ButtonCallback", "run 2", "show",
			}).ToArray());
			// The first launch leaves with an unsaved change; Ignore, the dialog's second action,
			// returns to the main menu and writes no Racer shirt.
			Assert.Contains("_bodyMessage \"Your changes are not saved.\"", ignored);
			Assert.Contains("_secondActionButtonLabel \"Ignore\"", ignored);
			Assert.Contains("scene NewMainMenuScene", ignored.Substring(ignored.LastIndexOf("scene ")));
			Assert.DoesNotContain("OutfitRacerSHIRT", Profile(data));

			// The second launch resets the colour, confirms, picks the shirt again and leaves
			// through the dialog's first action, after which the shirt is saved in white.
			HostProcess.Run(data, NextLaunchToRider.Concat(new[]
			{
				"tap " + Swatch, "tap _resetCallback", "run 1", "tap _actionButtonCallback", "run 1",
				"tap " + Item + "#2", "tap _exitCallback", "run 1", "tap _action1ButtonCallback", "run 2",
			}).ToArray());
			Assert.Contains(WhiteRacerShirt, Profile(data));
		}
	}
}
