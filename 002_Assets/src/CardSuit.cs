/// <summary>
/// The four playing-card suits, numbered from zero, Club through Diamond.
/// </summary>
public enum CardSuit
{
    Club = 0,
    Spade = 1,
    Heart = 2,
    Diamond = 3
}
