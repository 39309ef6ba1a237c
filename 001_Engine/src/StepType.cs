/*
 * Kinds of wheel move: Standard lands on an unused position, WithinDeath sets up the ending, and
 * Death ends the play.
 */
namespace Engine
{
    public enum StepType
    {
        Standard,
        WithinDeath,
        Death
    }
}
