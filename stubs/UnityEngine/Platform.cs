// Stand-in for what UnityEngine offers of the device (Unity 4): the desktop player has no Java
// VM (an AndroidJavaClass cannot be made, as off Android), no signed-in game-center user, no
// asset bundles, and a fixed device id.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Space = 32, Escape = 27,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        C = 99, L = 108, N = 110, R = 114, Z = 122,
        Keypad1 = 257, Keypad2 = 258, Keypad3 = 259,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className) { throw new Exception("AndroidJavaObject: no Java VM on this platform (" + className + ")"); }
        public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AssetBundle : Object { }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Social
    {
        public static ILocalUser localUser { get { return _localUser; } }
        static readonly ILocalUser _localUser = new LocalUser();

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
