/*
 * Names an ad throttle, holds its time, and builds a date key from the name.
 */
using Excel;

namespace Engine
{
    public class AdThrottle
    {
		private string name;
		private int throttleTime;
		
	    public AdThrottle() {
	    }
	    
		public string Name
		{
			get => name;
			set => name = value;
		}
		
		public int ThrottleTime
		{
			get => throttleTime;
			set => throttleTime = value;
		}
	    
	    /// <summary>
	    /// A Name of "Video" gives "AdThrottle_Video".
	    /// </summary>
	    public string GetThrottleDateKey()
	    {
		    return "AdThrottle_" + this.Name;
	    }
    }
}
