/*
 * One possible pick: its unscaled win, whether to multiply that win by the bet, and its draw
 * weight.
 */
namespace Engine
{
    public class PickRandomResult
    {
        public Resource UnscaledWin;
        public bool ScaleResult;
        public float Weight;
    }
}
