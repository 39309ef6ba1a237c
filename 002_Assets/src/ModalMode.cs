/// <summary>
/// Modal states, from Off through Dialog, UI and Machine to Blocked.
/// </summary>
public enum ModalMode
{
    Off,
    Dialog,
    UI,
    Machine,
    Blocked
}
