namespace GoogleMobileAds.Api
{
    // Controls where the AdView is positioned within its parent view.
    public enum AdPosition
    {
        // Positions AdView at the top of the screen.
        Top = 0,

        // Positions AdView at the bottom of the screen.
        Bottom = 1
    }
}
