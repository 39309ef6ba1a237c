/// <summary>
/// Kinds of game screen, with the main slot numbered zero.
/// </summary>
public enum ScreenType
{
    MainSlot=0,
    FreeSpinSlot,
    Bonus,
    Progressive,
    DoubleOrNothing
}
