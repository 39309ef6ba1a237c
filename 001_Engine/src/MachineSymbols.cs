/*
 * A machine's reel symbols, one ReelSymbols per entry, as a plain list.
 */
using Engine;
using System.Collections.Generic;


namespace Engine
{
	public class MachineSymbols : List< ReelSymbols >
	{
		// default constructor
		public MachineSymbols()
		{
		}
	}
}
