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
	///   key KEYCODE [SECONDS]  hold a key for two frames, or that long, and let it go in the next
	///                 frame (e.g. key Escape, key LeftArrow 1)
	///   drag X,Y X,Y ...  put the pointer down at the first screen point, move it to one point a
	///                 frame and lift it after the last: the mouse's left button, a finger with --phone
	///   hold X,Y SECONDS  hold the pointer at a screen point for that long
	///   tilt X        tilt the phone: Input.acceleration is (X, 0, 0)
	///   type TEXT     type into the selected input
	///   run SECONDS   run the game for that many seconds
	///   show          print the active objects with their labels' text
	///   quit          quit the game
	/// Usage: Host DATA_FOLDER [--codes REDEEM_CODES_FILE] [--version SERVER_VERSION] [--phone]
	/// --phone starts the game as an Android phone: the touch screen and tilt controls.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
			int codes = Array.IndexOf(args, "--codes");
			string codesFile = codes >= 0 ? args[codes + 1] : Path.Combine(AppContext.BaseDirectory, "redeem-codes.json");
			if (args.Contains("--phone"))
			{
				Engine.Platform = RuntimePlatform.Android;
			}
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
					int n = 1;
					if (nth.Length > 1 && !int.TryParse(nth[1], out n))
					{
						return Commands;
					}
					for (int i = n; i > 1 && target != null; i--)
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
					string[] keyFor = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					KeyCode key;
					float seconds = 2 * Engine.FrameStep;
					if (keyFor.Length == 0 || keyFor.Length > 2 || !Enum.TryParse(keyFor[0], out key) || (keyFor.Length == 2 && !TryNumber(keyFor[1], out seconds)))
					{
						return Commands;
					}
					int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameStep));
					Input.PressKey(key, frames);
					Engine.Run((frames + 1) * Engine.FrameStep);
					return string.Empty;
				case "drag":
					return Drag(argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToArray());
				case "hold":
					string[] hold = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					float held;
					if (hold.Length != 2 || !TryNumber(hold[1], out held))
					{
						return Commands;
					}
					return Drag(Enumerable.Repeat(Point(hold[0]), Mathf.Max(1, Mathf.RoundToInt(held / Engine.FrameStep))).ToArray());
				case "tilt":
					float x;
					if (!TryNumber(argument, out x))
					{
						return Commands;
					}
					Input.acceleration = new Vector3(x, 0f, 0f);
					return string.Empty;
				case "type":
					Input.TypeText(argument);
					Engine.Step();
					return string.Empty;
				case "run":
					if (!TryNumber(argument, out seconds))
					{
						return Commands;
					}
					Engine.Run(seconds);
					return string.Empty;
				case "show":
					return Show();
				case "quit":
					Application.Quit();
					return string.Empty;
				case "":
					return string.Empty;
				default:
					return Commands;
			}
		}

		private const string Commands = "commands: tap NAME, key KEYCODE [SECONDS], drag X,Y X,Y ..., hold X,Y SECONDS, tilt X, type TEXT, run SECONDS, show, quit\n";

		private static bool TryNumber(string text, out float number)
		{
			return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
		}

		/// <summary>Moves the pointer through the points, one a frame, and lifts it in the frame after.</summary>
		private static string Drag(Vector2[] points)
		{
			if (points.Length == 0 || points.Any(p => float.IsNaN(p.x)))
			{
				return Commands;
			}
			Input.Drag(points);
			Engine.Run((points.Length + 1) * Engine.FrameStep);
			return string.Empty;
		}

		/// <summary>"X,Y" in screen pixels; NaN where it does not parse.</summary>
		private static Vector2 Point(string text)
		{
			string[] xy = text.Split(',');
			float x, y;
			return xy.Length == 2 && TryNumber(xy[0], out x) && TryNumber(xy[1], out y) ? new Vector2(x, y) : new Vector2(float.NaN, float.NaN);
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
			if (t.GetComponent<Rigidbody>() != null)
			{
				text.Append(' ').Append(t.position.ToString());
			}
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
