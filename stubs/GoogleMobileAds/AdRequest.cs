/*
 * Stand-in for the Google Mobile Ads AdRequest and its Builder. A request carries nothing here:
 * no network will fill it.
 */
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}
}
