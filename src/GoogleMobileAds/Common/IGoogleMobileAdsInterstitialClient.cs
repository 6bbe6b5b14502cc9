/*
 * Interstitial client contract: create from an ad unit id, load with a request, query IsLoaded,
 * show and destroy.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
		internal interface IGoogleMobileAdsInterstitialClient
		{
				void CreateInterstitialAd(string adUnitId);

				void LoadAd(AdRequest request);

				bool IsLoaded();

				void ShowInterstitial();

				void DestroyInterstitial();
		}
}
