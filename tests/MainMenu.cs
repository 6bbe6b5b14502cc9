using System;
using System.IO;
using System.Linq;

namespace Fenrivel.Tests
{
	/// <summary>
	/// Reaches the main menu as a player who declined the sign-in, from a local profile that holds
	/// the given gameplay values; splits what the host printed into its `show` screens.
	/// </summary>
	public static class MainMenu
	{
		public static readonly string[] Enter = { "tap _englishButton", "run 4", "tap m_cancleButtonCallBack", "run 3", "tap EnterGameButton", "run 2" };

		/// <summary>A new data folder whose saved profile holds these "GamePlayInfo" members.</summary>
		public static string Profile(string gamePlayInfo)
		{
			string data = HostProcess.NewDataFolder();
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "localProfile.sav"), "{\"GamePlayInfo\": {" + gamePlayInfo + "}}");
			return data;
		}

		/// <summary>The screens that `show` printed after entering the menu and running the commands.</summary>
		public static string[] Run(string data, params string[] commands)
		{
			string output = HostProcess.Run(data, Enter.Concat(commands).ToArray());
			return output.Split(new[] { "scene " }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The row of the shop list that shows this set.</summary>
		public static string Row(string shown, string setName)
		{
			return shown.Split("_outfitBuyHUDPrefab(Clone)").Single(row => row.Contains("_setLabel \"" + setName + "\""));
		}

		public static string Saved(string data)
		{
			return File.ReadAllText(Path.Combine(data, "localProfile.sav"));
		}
	}
}
