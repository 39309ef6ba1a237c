/*
 * Lists the neutral, down and up modes a spin result can take.
 */
namespace Engine
{
    public enum SpinResultMode
    {
        Neutral,
        Down,
        Up
    }
}
