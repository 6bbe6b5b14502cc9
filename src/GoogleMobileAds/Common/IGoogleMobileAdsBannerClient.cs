/*
 * Banner client contract: create the view from an ad unit id, size and position, then load, show,
 * hide or destroy it.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
		internal interface IGoogleMobileAdsBannerClient
		{
				void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

				void LoadAd(AdRequest request);

				void ShowBannerView();

				void HideBannerView();

				void DestroyBannerView();
		}
}
