namespace GoogleMobileAds.Api
{
    // Gender definitions for Targeting.
    public enum Gender
    {
        // Unknown gender.
        Unknown = 0,

        // Male gender.
        Male = 1,

        // Female gender.
        Female = 2
    }
}
