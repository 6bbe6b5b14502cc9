// Stand-in for Google Mobile Ads' Unity plug-in (GoogleMobileAds.Api BannerView, AdSize, AdRequest):
// the banner's platform client is one with no ad network, so a banner loads nothing and shows
// nothing. AdPosition and the client interface are the game's copies of the plug-in's.
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly IGoogleMobileAdsBannerClient _client = new NoAdBannerClient();

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { _client.CreateBannerView(adUnitId, adSize, position); }

        public void LoadAd(AdRequest request) { _client.LoadAd(request); }
        public void Show() { _client.ShowBannerView(); }
        public void Hide() { _client.HideBannerView(); }
    }

    class NoAdBannerClient : IGoogleMobileAdsBannerClient
    {
        string _adUnitId;

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) { _adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { Debug.Log("AdMob: no ad network, banner " + _adUnitId + " loads nothing"); }
        public void ShowBannerView() { }
        public void HideBannerView() { }
        public void DestroyBannerView() { }
    }
}
