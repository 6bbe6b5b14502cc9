/*
 * Opens the settings popup from the main menu, changes sound, graphics and input, and checks the
 * JSON files each setting is saved to. The second test cancels its changes and checks that a later
 * OK saves the earlier values.
 */
using System.IO;
using Xunit;

namespace Fenrivel.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void TheSoundGraphicAndInputChosenInTheSettingsAreSavedAndTheCreditsShow()
		{
			string data = MainMenu.Profile("\"HeartCount\": 5");
			// Two LeftArrow presses take the music volume from 1.0 to 0.75; High saves as
			// GraphicLevel 2 and Game Pad as InputType 1.
			string[] shown = MainMenu.Run(data, "tap _settingButtons", "run 1",
				"tap m_musicVolume", "key LeftArrow", "key LeftArrow", "tap m_soundEffectCheckBox",
				"tap m_graphicSettingPopup", "tap High", "tap m_inputSettingPopup", "tap Game Pad", "tap _alwaysShowControlScreenCheckBox",
				"tap m_creditButtonPress", "run 1", "show", "tap m_okButtonPress", "run 1", "show");

			// The credits button shows the credits HUD, and by then the graphic choice popup is
			// closed.
			Assert.Contains("m_creditHUD", shown[0]);
			Assert.DoesNotContain("m_graphicSettingHUD", shown[0]);
			Assert.DoesNotContain("SettingMainMenuPopup", shown[1]);
			Assert.Contains("\"BaseMusicEffect\":0.75,\"MuteMusic\":false,\"MuteSoundEffect\":true", File.ReadAllText(Path.Combine(data, "audioSetting.json")));
			Assert.Contains("\"GraphicLevel\":2", File.ReadAllText(Path.Combine(data, "graphicSetting.json")));
			Assert.Contains("\"InputType\":1,\"IsSetInputForFirstTime\":true,\"IsSetAlwaysShowControlScreen\":false", File.ReadAllText(Path.Combine(data, "inputSetting.json")));
		}

		[Fact]
		public void CancelPutsBackWhatWasChangedSoTheNextOkSavesTheEarlierSettings()
		{
			string data = MainMenu.Profile("\"HeartCount\": 5");
			// Cancel drops the LeftArrow press, the music checkbox tap and Low, so the reopened
			// popup's OK saves 1.0, unmuted, and GraphicLevel 1.
			MainMenu.Run(data, "tap _settingButtons", "run 1",
				"tap m_musicVolume", "key LeftArrow", "tap m_musicCheckBox", "tap m_graphicSettingPopup", "tap Low",
				"tap m_cancleButtonPress", "run 1", "tap _settingButtons", "run 1", "tap m_okButtonPress", "run 1");

			Assert.Contains("\"BaseMusicEffect\":1.0,\"MuteMusic\":false", File.ReadAllText(Path.Combine(data, "audioSetting.json")));
			Assert.Contains("\"GraphicLevel\":1", File.ReadAllText(Path.Combine(data, "graphicSetting.json")));
		}
	}
}
