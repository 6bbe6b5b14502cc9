// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation): there is no ad network
// here, so no interstitial is ever cached and none shows; the events never fire.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        readonly string _name;
        CBLocation(string name) { _name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() { return _name; }
    }

    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;

        public static bool hasInterstitial(CBLocation location) { return false; }

        public static void cacheInterstitial(CBLocation location) { Debug.Log("Chartboost: no interstitial to cache at " + location); }

        public static void showInterstitial(CBLocation location) { Debug.Log("Chartboost: no interstitial to show at " + location); }
    }
}
