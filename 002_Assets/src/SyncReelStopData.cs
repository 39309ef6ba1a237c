/*
 * Holds the offsets that keep reel stop bounces in step. Its values count only once DataIsSet is
 * true.
 */
using Engine;

// This class acts essentially as a parameter list used to sync up the bounce of reels
public class SyncReelStopData
{
    public bool DataIsSet;  // If true, the other values are valid.
    public int UpwardsSearch;   // Offset from the current index to search
    public int DownwardSearch;  // Offset from the current index to search
    public int LandingZoneOffset;   // The "zero" position of the symbol, downward and upward search are going to be relative to this
}
