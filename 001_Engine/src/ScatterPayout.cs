/*
 * A scatter payout that matches when the total count of its symbol, compared by name across all
 * reels, equals Count exactly.
 */
namespace Engine
{
    public class ScatterPayout : Payout
    {
        public ScatterPayout() : base() { }

        public bool ScatterMatches(MachineSymbols symbols)
        {
            int scatterCount = 0;
            foreach (var reel in symbols)
            {
                for (int i = 0; i < reel.Count; i++)
                {
                    if (reel[i].Name == Symbol.Name)
                    {
                        scatterCount++;
                    }
                }
            }
            // Exact equality means a spin with more scatters than Count does not match this
            // payout.
            return (scatterCount == Count);
        }
    }
}
