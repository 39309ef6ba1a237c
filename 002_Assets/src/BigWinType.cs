/// <summary>
/// Win celebration kinds: none, big, mega, epic, five of a kind and double experience.
/// </summary>
public enum BigWinType 
{
    Not = 0,
    BigWin = 1,
    MegaWin = 2, 
    EpicWin = 3, 
    FiveOfAKind = 4,
    DoubleExp = 5
}
