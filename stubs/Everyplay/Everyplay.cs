// Stand-in for the Everyplay SDK (Everyplay): recording is not supported here, so nothing records,
// plays or shows, and ReadyForRecording never fires.
using System;

public static class Everyplay
{
    public static event Action<bool> ReadyForRecording;

    public static bool IsSupported() { return false; }
    public static bool IsRecordingSupported() { return false; }
    public static bool IsRecording() { return false; }
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void PlayLastRecording() { }
    public static void ShowWithPath(string path) { }
    public static void SetMetadata(string key, object value) { }
}
