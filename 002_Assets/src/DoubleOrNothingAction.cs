/*
 * The player's move in double or nothing: take the winnings, or bet them on a colour (double) or
 * on a suit (quadruple). A selection left at None is not the move taken.
 */
using Engine;

public class DoubleOrNothingAction
{
	public DoubleOrNothingAction()
	{
		DoubleSelection = DoubleOrNothingColor.None;
		QuadSelection = DoubleOrNothingCard.None;
	}

	public bool TakeWinnings { get; set; }
	public DoubleOrNothingColor DoubleSelection { get; set; }
	public DoubleOrNothingCard QuadSelection { get; set; }
}
