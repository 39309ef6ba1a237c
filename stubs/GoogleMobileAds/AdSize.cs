/*
 * Stand-in for the Google Mobile Ads AdSize. Only the project's banner client interface names it,
 * and nothing reads a size.
 */
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}
}
