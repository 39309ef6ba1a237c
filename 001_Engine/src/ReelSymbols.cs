/*
 * A named list of Symbol values with no added behavior.
 */
using System.Collections.Generic;

namespace Engine
{
	public class ReelSymbols : List<Symbol>
	{
		public ReelSymbols() : base()
		{
		}
	}
}
