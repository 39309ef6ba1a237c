/*
 * Holds a weighted result as strings and parses them into integer lists on demand.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class WeightedResultString
    {
        public String ResultString;
        public float Weight;
        public float Multiple;

        public string ExtraData;

        /// <summary>
        /// "3,7,12" gives [3, 7, 12]; a piece that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        public List<int>GetReelPositions(){
            String resultReelString = ResultString;
            String[] splitDataUp = resultReelString.Split(',');

            List<int> reelPositions = new List<int>();
            for (int j = 0; j < splitDataUp.Length; j++)
                reelPositions.Add(Convert.ToInt32(splitDataUp[j]));

            return reelPositions;
        }

        /// <summary>
        /// ExtraData takes the form ints/secondary: only the part before the first '/' is split on
        /// '|', so "1|2|3/abc" gives [1, 2, 3].
        /// </summary>
        public List<int>GetExtraIntData(){
            String extraDataString = this.ExtraData;
            String[] firstClump = extraDataString.Split('/');
            String dataPart = firstClump[0];
            String[] splitDataUp = dataPart.Split('|');

            List<int> reelPositions = new List<int>();
            for (int j = 0; j < splitDataUp.Length; j++)
                reelPositions.Add(Convert.ToInt32(splitDataUp[j]));

            return reelPositions;
        }

        /// <summary>
        /// Returns the text between the first and second '/', so "1|2/abc" gives "abc", or null
        /// when the string has no '/'.
        /// </summary>
        public string GetExtraSecondaryData(){
            String extraDataString = ExtraData;
            String[] parts = extraDataString.Split(new char[]{'/'});
            if (parts.Length > 1)
            {
                return parts[1];
            }
            return null;
        }
    }
}
