/*
 * Groups anticipation results into three lists: reel indices, symbol positions as Point2, and
 * super-symbol results; each stays null until assigned.
 */
using System.Collections.Generic;

namespace Engine
{
    public class AnticipationResults
    {
		private List<int> reels;
		private List<Point2> symbols;
		private List<SuperSymbolAnticipationResult> superSymbols;
		
	    public AnticipationResults() {
	    }
	    
		public List<int> Reels
		{
			get => reels;
			set => reels = value;
		}
		
		public List<Engine.Point2> Symbols
		{
			get => symbols;
			set => symbols = value;
		}
		
		public List<SuperSymbolAnticipationResult> SuperSymbols
		{
			get => superSymbols;
			set => superSymbols = value;
		}
    }
}
