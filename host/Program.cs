using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Fenrivel.AWS;
using Fenrivel.Scene;
using UnityEngine;
using UnityEngine.Internal;

namespace Fenrivel.Host
{
	/// <summary>
	/// The start: plays the Unity player's part. It starts the game's server stand-in on the port
	/// of the AWS/AWSConfig asset's URL, loads the first scene, and reads typed commands that stand
	/// in for the touch screen and keys:
	///   tap NAME      touch the active object of that name ("parent/name" where names repeat,
	///                 "NAME#2" for the second of that name)
	///   key KEYCODE   press a key for one frame and let it go in the next (e.g. key Escape)
	///   type TEXT     type into the selected input
	///   run SECONDS   run the game for that many seconds
	///   show          print the active objects with their labels' text
	///   quit          quit the game
	/// Usage: Host DATA_FOLDER [--codes REDEEM_CODES_FILE] [--version SERVER_VERSION]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
			int codes = Array.IndexOf(args, "--codes");
			string codesFile = codes >= 0 ? args[codes + 1] : Path.Combine(AppContext.BaseDirectory, "redeem-codes.json");
			int version = Array.IndexOf(args, "--version");
			Start(data);
			Uri server = new Uri(Resources.Load<AWSConfig>("AWS/AWSConfig").m_elasticBeanStalkURL);
			GameServer gameServer = new GameServer(server.Port, codesFile, Path.Combine(data, "server"), Path.Combine(AppContext.BaseDirectory, "login-bonus.json")) { Log = Console.Error.WriteLine };
			gameServer.Version = version >= 0 ? args[version + 1] : gameServer.Version;
			using (gameServer.Start())
			{
				Engine.LoadFirstLevel(SceneCollection.ChoosingLanguageScene);
				Engine.Step();
				string line;
				while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
				{
					Console.Write(Execute(line));
				}
			}
			return 0;
		}

		/// <summary>Sets up the player: the data folder and the scenes it can load.</summary>
		public static void Start(string dataFolder)
		{
			Engine.DataPath = dataFolder;
			Directory.CreateDirectory(dataFolder);
			Engine.LevelNames = Scenes.Names;
			Engine.SceneBuilder = Scenes.Build;
		}

		/// <summary>Runs one command; returns what it prints.</summary>
		public static string Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "tap":
					// "NAME#N": the N-th of the objects that bear the name, in the order they were made.
					string[] nth = argument.Split('#');
					IEnumerable<Transform> live = UnityEngine.Object.FindObjectsOfType<Transform>();
					GameObject target = SceneBuilder.FindIn(live, nth[0]);
					for (int i = nth.Length > 1 ? int.Parse(nth[1]) : 1; i > 1 && target != null; i--)
					{
						GameObject previous = target;
						live = live.SkipWhile(t => t.gameObject != previous).Skip(1);
						target = SceneBuilder.FindIn(live, nth[0]);
					}
					if (!UICamera.Tap(target))
					{
						return "no active object to tap: " + argument + "\n";
					}
					Engine.Step();
					return string.Empty;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument));
					Engine.Step();
					Engine.Step();
					return string.Empty;
				case "type":
					Input.TypeText(argument);
					Engine.Step();
					return string.Empty;
				case "run":
					Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
					return string.Empty;
				case "show":
					return Show();
				case "quit":
					Application.Quit();
					return string.Empty;
				case "":
					return string.Empty;
				default:
					return "commands: tap NAME, key KEYCODE, type TEXT, run SECONDS, show, quit\n";
			}
		}

		/// <summary>The scene's active objects as a tree, with the text of their labels.</summary>
		private static string Show()
		{
			StringBuilder text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			{
				Show(t, 1, text);
			}
			return text.ToString();
		}

		private static void Show(Transform t, int depth, StringBuilder text)
		{
			text.Append(' ', 2 * depth).Append(t.name);
			UILabel label = t.GetComponent<UILabel>();
			if (label != null)
			{
				text.Append(" \"").Append(label.text).Append('"');
			}
			text.Append('\n');
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf)
				{
					Show(child, depth + 1, text);
				}
			}
		}
	}
}
