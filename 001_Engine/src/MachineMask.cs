/*
 * A machine's reel masks, one ReelMask per entry, as a plain list.
 */
using Engine;
using System.Collections.Generic;


namespace Engine
{
	public class MachineMask : List< ReelMask >
	{
		// default constructor
		public MachineMask()
		{
		}
	}
}
