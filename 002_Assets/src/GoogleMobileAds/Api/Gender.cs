/*
 * Gender values for an ad request, numbered from zero: Unknown, Male, Female.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        // Values should match those in the Android com.google.android.gms.ads.AdRequest class.
        Unknown, Male, Female
    }
}
