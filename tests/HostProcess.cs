using System;
using System.Diagnostics;
using System.IO;

namespace Fenrivel.Tests
{
	/// <summary>
	/// Starts the game as its README does, in a process of its own (the game keeps process-wide
	/// state), types the commands and returns what it printed.
	/// </summary>
	public static class HostProcess
	{
		public static string NewDataFolder()
		{
			return Path.Combine(Path.GetTempPath(), "fenrivel-tests", Guid.NewGuid().ToString("N"));
		}

		public static string Run(string dataFolder, params string[] commands)
		{
			return RunWith("", dataFolder, commands);
		}

		/// <summary>As Run, with the host's options after the data folder (e.g. "--phone").</summary>
		public static string RunWith(string options, string dataFolder, params string[] commands)
		{
			string host = typeof(Fenrivel.Host.Program).Assembly.Location;
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + host + "\" \"" + dataFolder + "\" " + options)
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (Process process = Process.Start(start))
			{
				process.ErrorDataReceived += (sender, e) => { };
				process.BeginErrorReadLine();
				process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
