using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Represents the client capable of providing Google Mobile Ads interstitials.
    internal interface IGoogleMobileAdsInterstitialClient
    {
        // Creates an interstitial.
        void CreateInterstitialAd(string adUnitId);

        // Loads an ad.
        void LoadAd(AdRequest request);

        // Determines if the interstitial ad has completed loading.
        bool IsLoaded();

        // Shows the interstitial on the screen.
        void ShowInterstitial();

        // Destroys the interstitial.
        void DestroyInterstitial();
    }
}
