/*
 * Defines the color and card suit choices for a double-or-nothing game.
 */
using Excel;

namespace Engine
{
public enum DoubleOrNothingColor{
	Red, 
	Black,
	None
}

public enum DoubleOrNothingCard{
	Heart,
	Club,
	Spade, 
	Diamond,
	None
}

}
