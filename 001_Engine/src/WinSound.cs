/*
 * Chooses a win sound by payout ratio band, picking one name at random.
 */
using System;

namespace Engine
{
    public class WinSound
    {
        public static Random rand = new Random();
        public double MinWin;
        public double MaxWin;
        public String[] SoundNames;

        public WinSound(){
            
        }

        /// <summary>
        /// MinWin is inclusive and MaxWin exclusive: a bet of 2 and a win of 10 give a ratio of 5,
        /// which lies inside [5, 10).
        /// </summary>
        public bool WithinRange(double win, double betAmount){
            double payoutRatio = win / betAmount;
            return payoutRatio >= MinWin && payoutRatio < MaxWin;
        }

        /// <summary>
        /// Gives a random name on each read from one shared generator, or null when the list is
        /// empty.
        /// </summary>
        public String SoundName {
            get{
                if (this.SoundNames.Length == 0)
                    return null;

                int index = WinSound.rand.Next (this.SoundNames.Length);
                return this.SoundNames [index];
            }
        }
    }
}
