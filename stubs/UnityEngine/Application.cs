// Stand-in for UnityEngine.Application (Unity 4): the desktop player, or an Android phone when the
// host says so (Engine.Platform); levels load at the end of the frame through the player loop; the
// data folder is the one the host chose, made on first use.
using System;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WP8Player = 20
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Engine.Platform; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }

        public static void LoadLevel(string name) { Engine.RequestLevel(name); }
        public static void LoadLevel(int index) { Engine.RequestLevel(Engine.LevelNames[index]); }

        public static void Quit() { Engine.Quit(); }

        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }
}
