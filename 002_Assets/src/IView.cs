/*
 * Marker interface for every view the game state machines drive: the slot machine screen
 * (ISlotMachineView) and the bonus round screens (IBonusView and its kinds).
 */
public interface IView
{
}
