namespace GoogleMobileAds.Common
{
    // An ad listener that listens for events like OnAdClosed or OnAdFailedToLoad.
    internal interface IAdListener
    {
        // Called when an ad is received from the server.
        void FireAdLoaded();

        // Called when an ad failed to load.
        void FireAdFailedToLoad(string message);

        // Called when a banner becomes visible as a result of the user
        // tapping it. This method can be a useful place to pause or mute the
        // application.
        void FireAdOpened();

        // Called when an interstitial ad is closed.
        void FireAdClosing();

        // Called when an ad was closed and control was returned to the
        // application.
        void FireAdClosed();

        // Called when an ad leaves the application (e.g., to go to the browser).
        void FireAdLeftApplication();
    }
}
