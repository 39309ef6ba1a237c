using System;
using System.Collections.Generic;

namespace Engine
{
    public static class Extensions
    {
        public static string Ordinal (this float number)
        {
            return MakeOrdinal((int)number);
        }

        public static string Ordinal (this double number)
        {
            return MakeOrdinal((int)number);
        }

        public static string Ordinal(this int number)
        {
            return MakeOrdinal(number);
        }

        private static string MakeOrdinal (int number)
        {
            int ones = number%10;
            int tens = ((number/10)%10);
            string suff;
            if (tens == 1)
            {
                suff = "th";
            }
            else
            {
                switch (ones)
                {
                    case 1 : suff = "st"; break;
                    case 2 : suff = "nd"; break;
                    case 3 : suff = "rd"; break;
                    default : suff = "th"; break;
                }
            }
            return number + suff;
        }

        /// <summary>
        /// Performs shuffle 3 times
        /// </summary>
        /// <typeparam name="T">The type of the element</typeparam>
        /// <param name="list">The list to shuffle</param>
        /// <param name="random">The random number generator to use</param>
        public static void Shuffle<T>(this List<T> list, Random random = null)
        {
            if (random == null)
            {
                random = new Random();
            }

            // Perform shuffle 3 times
            for (int i = 0; i < 3; i++)
            {
                int n = list.Count;
                while (n > 1) {
                    n--;
                    int k = random.Next(n + 1);
                    T value = list[k];
                    list[k] = list[n];
                    list[n] = value;
                }
            }
        }
        
        #region Random related functions
        /// <summary>
        /// Returns an asymptotically normally distributed double with std of 1 and avg of 0
        /// </summary>
        /// <param name="r"></param>
        /// <returns>[-inf, inf] Where 68% of return is between [-1,1]</returns>
        public static double NextGaussian(this Random r)
        {
            Double u, v, S;
            do
            {
                u = 2.0 * r.NextDouble() - 1.0;
                v = 2.0 * r.NextDouble() - 1.0;
                S = u * u + v * v;
            }
            while (S >= 1.0);
            Double fac = Math.Sqrt(-2.0 * Math.Log(S) / S);
            return u * fac;
        }
        #endregion Random related functions
    }
}
