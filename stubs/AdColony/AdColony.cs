// Stand-in for AdColony's Unity plug-in (AdColony, ADCVideoZoneType): there is no ad network here,
// so no video is ever available and none shows; the video events never fire.
using System;
using UnityEngine;

public enum ADCVideoZoneType { None, Interstitial, V4VC }

public static class AdColony
{
    public static event Action OnVideoStarted;
    public static event Action<bool> OnVideoFinished;
    public static event Action<bool, string, int> OnV4VCResult;

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        Debug.Log("AdColony: no ad network, zones " + string.Join(",", zoneIds) + " have no video");
    }

    public static bool IsV4VCAvailable(string zoneId) { return false; }

    public static bool ShowV4VC(bool popupResult, string zoneId) { return false; }
}
