/*
 * Plain data pair of a Symbol and an integer count, with no logic.
 */
namespace Engine
{
    public class Anticipation
    {
		private Symbol symbol;
		private int count;
		
	    public Anticipation() {
	    }
	    
		public Symbol Symbol
		{
			get => symbol;
			set => symbol = value;
		}
		
		public int Count
		{
			get => count;
			set => count = value;
		}
    }
}
