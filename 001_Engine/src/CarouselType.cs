/*
 * Lists the kinds of carousel entry, such as sales, next level and rate app.
 */
using Engine;

using Excel;

namespace Engine
{
	public enum CarouselType
	{
		XPromo,
		Sales,
		NextLevel,
		RateApp
    }

}
