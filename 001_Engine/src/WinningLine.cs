/*
 * A win on a payline, carrying the Payline and a list of symbols with their positions.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WinningLine : Winning
    {
		public WinningLine()
		{
		}

		private Payline _payline;

		public Payline Payline
		{
			get { return _payline;}
			set { _payline = value; }
		}
		private List<SymbolWithPosition> _symbols;

		public List<SymbolWithPosition> Symbols
		{
			get { return _symbols; }
			set { _symbols = value; }
		}
    }
}
