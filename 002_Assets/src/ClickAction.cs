/// <summary>
/// Actions a clicked control can request, with Close numbered zero.
/// </summary>
public enum ClickAction
{
    Close = 0,
    Purchase,
    Help,
    Map,
    Support,
    QuickAutospin
}
